using System;
using System.Collections.Generic;

namespace QUATEVIA.API.PP.SSR
{
    /// <summary>
    /// Classe contenant tt les codes d'erreurs du Rhappel et du Rimp, utilisée par les controles SSR lors de l'exécution des méthodes de contrôle 
    /// dépendant des modes d'exécution
    /// </summary>
    public static class GENRHACodesErreurs
    {
        /// <summary>
        ///  2.1 CHAINAGE SERVICES / FACTURES
        /// </summary>

        /// <summary>
        /// STA_SEJ : Séjour erroné ou WARNING ou ANO ou REJET SEJOUR sur donnée stablière.
        /// </summary>

        public const string PB_STA_SEJ_SEXE = "S600";
        public const string PB_STA_SEJ_DAT_NAISS = "S601";
        public const string PB_STA_SEJ_DATENT = "S602";
        public const string PB_STA_SEJ_DATSOR = "S603";
        public const string PB_STA_SEJ_TYP_HOSP = "S604";
        public const string PB_STA_SEJ_ANNEE = "S605";

        /// <summary>
        /// Expression-bodied property: every read builds a new list, so callers may modify the
        /// result without affecting later reads or the constants.
        /// </summary>
        public static List<string> OLstErrStab => new List<string>() {
                                                                                PB_STA_SEJ_SEXE, PB_STA_SEJ_DAT_NAISS, PB_STA_SEJ_DATENT, PB_STA_SEJ_DATSOR, PB_STA_SEJ_TYP_HOSP, PB_STA_SEJ_ANNEE};

        /// <summary>
        /// Nombre de jours de présence pour le sejour inconsistants entre trio et rimp
        /// </summary>
        public const string PB_COH_SEJ_NUM_SEM = "R800";

        /// <summary>
        /// Nbrés de jours / présence
        /// </summary>
        public const string PB_COH_SEJ_JOURS_COM = "R801";
        /// <summary>
        /// Codes share the R8xx range with the other stay-consistency codes; a new code in this
        /// group must also be added to OLstErrCohSej or the group and total lists will miss it.
        /// </summary>
        public const string PB_COH_SEJ_JOURS_ENT  = "R802";
        public const string PB_COH_SEJ_JOURS_SOR= "R803";
        public const string PB_COH_SEJ_PERMISSION = "R804";
        public const string PB_COH_SEJ_PRESENCE_HDJ = "R805";

        public const string PB_COH_SEJ_DAT_SOR_SEJ_NUM_SEM = "R806";

        public static List<string> OLstErrCohSej => new List<string>() {
            PB_COH_SEJ_NUM_SEM, 
            PB_COH_SEJ_JOURS_COM, 
            PB_COH_SEJ_JOURS_ENT, 
            PB_COH_SEJ_JOURS_SOR, 
            PB_COH_SEJ_PERMISSION, 
            PB_COH_SEJ_PRESENCE_HDJ, 
            PB_COH_SEJ_DAT_SOR_SEJ_NUM_SEM };

        /// <summary>
        /// 2.1 Incohérences inter-séjours
        /// </summary>

        public const string PB_INTER_SEJ_SEJOURS_SIMUL = "A900";

        /// <summary>
        /// Same rule for A9xx codes: add them to OLstErrCohInter.
        /// </summary>
        public const string PB_INTER_SEJ_DOUBL = "A901";

        public static List<string> OLstErrCohInter => new List<string>() { 
            PB_INTER_SEJ_SEJOURS_SIMUL, 
            PB_INTER_SEJ_DOUBL};

        /// <summary>
        /// Toutes erreurs confondues.
        /// </summary>
        public static List<string> oLstTotErr => new Func<List<string>>(() => { var aggregate = new  List<string>();
                                                                                // Order of the combined list is inter-stay codes
                                                                                // first, then stay-consistency codes, then
                                                                                // patient-data codes; anything relying on index
                                                                                // positions depends on this order.
                                                                                aggregate.AddRange(OLstErrCohInter);
                                                                                aggregate.AddRange(OLstErrCohSej);
                                                                                aggregate.AddRange(OLstErrStab); return aggregate; })();

    }
}
