/*
 * Reads fixed-column values from one line into an object that cannot be changed afterwards: only
 * Parse assigns the backing fields, and every property only reads them. An instance made with new
 * InfosANO() keeps empty strings throughout.
 */
using QUATEVIA.API.PP.COMMUN.CtlFichComp;

namespace QUATEVIA.API.PP.SSR.CONTROLECOMP
{
    public class InfosANO
    {
        #region Variables Locales

        private string _sNumANO = string.Empty;
        private string _sCR_Sexe = string.Empty;
        private string _sCR_SS = string.Empty;
        private string _sCR_DateN = string.Empty;
        private string _sCR_NumAdmin = string.Empty;
        private string _sNumRHA = string.Empty;
        private string _sRgBeneficiaire = string.Empty;
        private string _sRgNaissance = string.Empty;

        #endregion

        #region Properties

        public string sNumANO { get { return _sNumANO; } }
        public string sCR_Sexe { get { return _sCR_Sexe; } }
        public string sCR_SS { get { return _sCR_SS; } }
        public string sCR_DateN { get { return _sCR_DateN; } }
        public string sCR_NumAdmin { get { return _sCR_NumAdmin; } }
        public string sNumRHA { get { return _sNumRHA; } }
        public string sRgBeneficiaire { get { return _sRgBeneficiaire; } }
        public string sRgNaissance { get { return _sRgNaissance; } }

        #endregion

        #region Accessors

        /// <summary>
        /// Offsets are zero-based, and the four one-character flags sit in consecutive columns 21
        /// to 24. The line must reach column 239 (236 + 3), otherwise Substring throws
        /// ArgumentOutOfRangeException. Nothing is trimmed, so padding spaces stay in the values.
        /// The 7-character number at 52 uses the same position as InfosRHA.iPOS_NUMSEQRHA.
        /// </summary>
        public static InfosANO Parse(string sChaine)
        {
            return new InfosANO
            {
                _sNumANO = sChaine.Substring(30, 17),
                _sCR_SS = sChaine.Substring(21, 1),
                _sCR_DateN = sChaine.Substring(22, 1),
                _sCR_Sexe = sChaine.Substring(23, 1),
                _sCR_NumAdmin = sChaine.Substring(24, 1),
                _sNumRHA = sChaine.Substring(52, 7),
                _sRgBeneficiaire = sChaine.Substring(236, 3),
                _sRgNaissance = sChaine.Substring(235, 1)
            };
        }

        #endregion

    }
}
