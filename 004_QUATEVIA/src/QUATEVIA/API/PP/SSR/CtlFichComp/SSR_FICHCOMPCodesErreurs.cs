using System; 
using System.Collections.Generic; 

namespace  QUATEVIA.API.PP.SSR.CtlFichComp
{
   /// <summary>
   /// Classe des codes erreurs du fichier FICHCOMP SSR
   /// </summary>
   public static class SSR_FICHCOMPCodesErreurs
   {
      /// <summary>
        /// Problème dans le finess extension du fichier
      /// </summary>
      public const string PB_FINESS = "F101";

      /// <summary>
        /// Administratif exclus des traitements
      /// </summary>
      public const string PB_ADMIN_EXCLUS = "F102";

      /// <summary>
        /// l'item dépense est hors période, la liste est alors tronquée sur la période de PMSI
      /// </summary>
      public const string PB_HORS_PERIODE = "F103";

      /// <summary>
        /// longueur invalide (chaîne supérieure à 74)
      /// </summary>
      public const string PB_LONGUEUR_INVALIDE = "F104";

      /// <summary>
        /// type de prestation invalide (lettre inconnue dans le référentiel)
      /// </summary>
      public const string PB_TYP_PREST_INVALIDE = "F105";

      /// <summary>
        /// date incohérente
      /// </summary>
      public const string PB_DATE_ERRONEE = "F106";

      /// <summary>
        /// la date d'administration n'est pas renseignée
      /// </summary>
      public const string PB_DATE_NON_RENSEIGNEE = "F107";

      /// <summary>
        /// code UCD non trouvé dans la table des nomenclatures par mode PMSI
      /// </summary>
      public const string PB_CODE_INEXISTANT = "F108";

      /// <summary>
        /// non numérique ou stritcement inférieur à 0 ; ce contrôle est appliqué pour l'acquisition et la vérification IHS
      /// </summary>
      public const string PB_TYPE_NOMBRE = "F109";

      /// <summary>
        /// date d'entrée du séjour, quand elle est renseignée, incohérente
      /// </summary>
      public const string PB_DATE_ENTESEJ_ERR = "F110";

      /// <summary>
      /// Liste des codes d'erreur FICHCOMP
      /// </summary>
      public static List<String> OLstErrFichComp
        {
            get
            {
                List<String> l_OLst = new List<String>();
                l_OLst.Add(PB_FINESS);
                l_OLst.Add(PB_ADMIN_EXCLUS);
                l_OLst.Add(PB_HORS_PERIODE);
                l_OLst.Add(PB_LONGUEUR_INVALIDE);
                l_OLst.Add(PB_TYP_PREST_INVALIDE);
                l_OLst.Add(PB_DATE_ERRONEE);
                l_OLst.Add(PB_DATE_NON_RENSEIGNEE);
                l_OLst.Add(PB_CODE_INEXISTANT);
                l_OLst.Add(PB_TYPE_NOMBRE);
                l_OLst.Add(PB_DATE_ENTESEJ_ERR);

                return l_OLst;
            }
        }
   }
}
