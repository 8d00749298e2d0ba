/*
 * Holds the identifiers read from one fixed-column line and renders three of them as a
 * semicolon-separated identity through ToString and sIdent. The constructor fills bracketed
 * placeholder labels, which Parse then overwrites through its object initializer. Placeholders
 * therefore remain only on instances built directly with new InfosTRA().
 */
using System;
using QUATEVIA.API.PP.COMMUN.CtlFichComp;

namespace QUATEVIA.API.PP.SSR.CONTROLECOMP
{
    public class InfosTRA
    {
        #region Variables Locales
        private string _sNumSeqRHA = string.Empty;
        private string _sNumSej = string.Empty;
        private int _iNumSeqRHS;
        private string _sNumAdmin = string.Empty;
        private Int64 _iNumLigne;

        #endregion

        #region Properties

        public string sNumSeqRHA { get { return _sNumSeqRHA; } set { _sNumSeqRHA = value; } }
        public string sNumSej { get { return _sNumSej; } set { _sNumSej = value; } }
        public int iNumSeqRHS { get { return _iNumSeqRHS; } set { _iNumSeqRHS = value; } }
        public string sNumAdmin { get { return _sNumAdmin; } set { _sNumAdmin = value; } }
        public Int64 iNumLigne {get {return _iNumLigne;} set {_iNumLigne = value;}}
        public string sIdent { get { return ToString(); } }

        #endregion

        #region Methods

        public InfosTRA()
        {
            _sNumSeqRHA = "[N°SEQUENTIEL SEJOUR]";
            _sNumSej = "[N°SEJOUR SSR]";
            _sNumAdmin = "[N°ADMINISTRATIF DE SEJOUR]";
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Columns 37 to 42 are skipped, and the line needs at least 53 characters (43 + 10). The
        /// stay and administrative numbers are trimmed, but the sequence number is not.
        /// </summary>
        public static InfosTRA Parse(string sChaine)
        {
            return new InfosTRA
            {
                _sNumSeqRHA = sChaine.Substring(0, 7),
                _sNumSej = sChaine.Substring(7, 7).Trim(),
                _iNumSeqRHS = Utils.SafeConvert(sChaine.Substring(14, 3), 999),
                _sNumAdmin = sChaine.Substring(17, 20).Trim(),
                _iNumLigne = Utils.SafeConvert(sChaine.Substring( 43,10), 9999999999)
            };
        }

        #endregion

        /// <summary>
        /// Example: sequence "0000001", stay "ABC" and administrative "XYZ" give "0000001;ABC;XYZ".
        /// The RHS number and the line number are left out.
        /// </summary>
        public override string ToString()
        {
            return this._sNumSeqRHA + ";" + 
                this._sNumSej + ";" +
                this._sNumAdmin;

        }
    }
}
