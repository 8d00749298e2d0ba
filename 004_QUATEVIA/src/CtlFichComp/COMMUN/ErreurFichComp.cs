using System;

namespace CtlFichComp.COMMUN
{
    /// <summary>
    /// Classe concernant les erreurs FichierComp
    /// </summary>
    public class ErreurFichComp
    {
        /// <summary>
        /// N°Administratif
        /// </summary>
        public String sNumAdmin;

        /// <summary>
        /// Code UCD
        /// </summary>
        public String sCodeUCD;
        
        /// <summary>
        /// N° de ligne dans le fichier
        /// </summary>
        public Int32 iNumLigne;

        /// <summary>
        /// Code Erreur Fiche Complémentaire
        /// </summary>
        public String sCode_Err;

    }
}
