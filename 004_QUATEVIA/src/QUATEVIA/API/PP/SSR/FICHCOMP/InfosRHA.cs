/*
 * Holds three fixed-width line readers: InfosRHA only lists zero-based offsets and widths,
 * InfosTRA slices out identifiers and a line number, and InfosANO slices out a number, three
 * one-character flags and a sequence number. Neither Parse checks the length, so a line too short
 * for its last slice throws ArgumentOutOfRangeException.
 */
using System;

using QUATEVIA.API.PP.SSR.FICHCOMP;
using QUATEVIA.API.PP.COMMUN.CtlFichComp;

namespace QUATEVIA.API.PP.SSR.FICHCOMP
{
    public class InfosRHA
    {

        #region Constructeur
        public InfosRHA()
        { }
        #endregion

        #region CONSTANTES
        //positions et Taille des arguments heterogenes scrutes

        // num seq RHA
        public const int iPOS_NUMSEQRHA = 52;
        /// <summary>
        /// Offsets are zero-based, and the leading zero in 07 is still decimal 7. The next field
        /// starts at 52 + 7 = 59, right where this one ends.
        /// </summary>
        public const int iTAILLE_NUMSEQRHA = 07;

        // num seq RHS
        public const int iPOS_NUMSEQRHS = 59;
        public const int iTAILLE_NUMSEQRHS = 03;

        // GME
        public const int iPOS_GME = 29;
        /// <summary>
        /// Covers offsets 29..34, so it ends exactly where the three-character return code at 35
        /// begins.
        /// </summary>
        public const int iTAILLE_GME = 06;

        // code retour RSA
        public const int iPOS_CODERET = 35;
        public const int iTAILLE_CODERET = 03;

        // Jours de Presence
        public const int iPOS_JOURSPRES = 101;
        public const int iTAILLE_JOURSPRES = 07;

        #endregion
    }

    public class InfosTRA
    {

        #region Constructeur
        public InfosTRA()
        {
            // These bracketed labels let a default-constructed instance print readable headings
            // through ToString. Parse overwrites them because the object initializer runs after
            // this constructor.
            _sNumSeqRHA = "[N°SEQUENTIEL SEJOUR]";
            _sNumSej = "[N°SEJOUR SSR]";
            _sNumAdmin = "[N°ADMINISTRATIF DE SEJOUR]";
        }
        #endregion

        #region Propriétés

        //n° sequentiel RHA (séjour de référence QUATEVIA)
        private string _sNumSeqRHA = string.Empty;

        public string sNumSeqRHA
        {
            get { return _sNumSeqRHA; }
            set { _sNumSeqRHA = value; }
        }

        //n° sejour
        private string _sNumSej = string.Empty;

        public string sNumSej
        {
            get { return _sNumSej; }
            set { _sNumSej = value; }
        }

        private int _iNumSeqRHS = 0;

        public int iNumSeqRHS
        {
            get { return _iNumSeqRHS; }
            set { _iNumSeqRHS = value; }
        }

        // num administratif sejour
        private string _sNumAdmin = string.Empty;

        public string sNumAdmin
        {
            get { return _sNumAdmin; }
            set { _sNumAdmin = value; }
        }

        private long _iNumLigne = 0;

        public long iNumLigne
        {
            get { return _iNumLigne; }
            set { _iNumLigne = value; }
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Methode permettant de parser la chaine de caractère en en objet InfoTRA
        /// </summary>
        /// <returns>un objet InfosTRA initialisé</returns>
        public static InfosTRA Parse(string sChaine)
        {

            // Needs at least 53 characters (43 + 10), and characters 37..42 are skipped. Only the
            // first slice keeps its padding, since the other strings are trimmed. SafeConvert gets
            // the fallbacks 999 and 9999999999; the second is beyond int range, which the long
            // type of iNumLigne allows.
            return new InfosTRA()
            {
                _sNumSeqRHA = sChaine.Substring(0, 7),
                _sNumSej = sChaine.Substring(7, 7).Trim(),
                _iNumSeqRHS = Utils.SafeConvert<int>(sChaine.Substring(14, 3), 999),
                _sNumAdmin = sChaine.Substring(17, 20).Trim(),
                _iNumLigne = Utils.SafeConvert<long>(sChaine.Substring(43, 10), 9999999999)
            };

        }

        /// <summary>
        /// Joins three identifiers with semicolons and leaves out iNumSeqRHS and iNumLigne, so
        /// "0000012", "S1" and "A9" give "0000012;S1;A9".
        /// </summary>
        public override string ToString()
        {
            return _sNumSeqRHA + ";" + _sNumSej + ";" + _sNumAdmin;
        }

        #endregion

    }

    /// <summary>
    /// Every property is get-only, so Parse is the only way to fill the fields.
    /// </summary>
    public class InfosANO
    {
        #region Proprietes

        private string _sNumANO = string.Empty;

        public string sNumANO
        {
            get { return _sNumANO; }
        }

        private string _sCR_Sexe = string.Empty;

        public string sCR_Sexe
        {
            get { return _sCR_Sexe; }
        }

        private string _sCR_SS = string.Empty;

        public string sCR_SS
        {
            get { return _sCR_SS; }
        }

        private string _sCR_DateN = string.Empty;

        public string sCR_DateN
        {
            get { return _sCR_DateN; }
        }

        //n° sequentiel RHA
        private string _sNumRHA = string.Empty;

        public string sNumRHA
        {
            get { return _sNumRHA; }
        }

        #endregion

        public static InfosANO Parse(string sChaine)
        {
            // Needs at least 57 characters (50 + 7). The three one-character flags sit at 21, 22
            // and 23, and no slice is trimmed.
            return new InfosANO()
                         {
                             _sNumANO = sChaine.Substring(28, 17),
                             _sCR_SS = sChaine.Substring(21, 1),
                             _sCR_DateN = sChaine.Substring(22, 1),
                             _sCR_Sexe = sChaine.Substring(23, 1),
                             _sNumRHA = sChaine.Substring(50, 7)
                         };            
        }
    }
}
