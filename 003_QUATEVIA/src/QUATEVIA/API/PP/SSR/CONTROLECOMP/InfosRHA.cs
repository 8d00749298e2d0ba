/*
 * Reads one fixed-column line at the positions given by the public constants. The seven presence
 * flags are turned into a day list through InfosRHS.ReturnJourneesPresList. Every property has a
 * setter, so callers can change values after Parse.
 */
using System;
using System.Collections.Generic;
using QUATEVIA.API.PP.COMMUN.CtlFichComp;

namespace QUATEVIA.API.PP.SSR.CONTROLECOMP
{
    public class InfosRHA
    {
        #region Variables Locales

        public const int iPOS_NUMSEQRHA = 52;
        public const int iTAILLE_NUMSEQRHA = 7;

        public const int iPOS_NUMSEQRHS = 59;
        public const int iTAILLE_NUMSEQRHS = 3;

        /// <summary>
        /// CM and GME start at the same column, so CM is the first two characters of the
        /// six-character GME.
        /// </summary>
        public const int iPOS_CM = 29;
        public const int iTAILLE_CM = 2;

        public const int iPOS_GME = 29;
        public const int iTAILLE_GME = 6;

        public const int iPOS_CODERET = 35;
        public const int iTAILLE_CODERET = 3;

        public const int iPOS_INDICERR = 38;
        public const int iTAILLE_INDICERR = 1;

        public const int iPOS_JOURSPRES = 101;
        public const int iTAILLE_JOURSPRES = 7;

        #endregion

        #region Fields

        private string _sNumSeqRHA;
        private string _sNumSeqRhs;
        private string _sCM;
        private string _sGME;
        private List<DayOfWeek> _lJoursPres;
        private string _sCodeRetour;
        private string _sIndicErr;

        #endregion

        #region Properties

        public string sNumSeqRHA { get { return _sNumSeqRHA; } set { _sNumSeqRHA = value; } }
        public string sNumSeqRhs { get { return _sNumSeqRhs; } set { _sNumSeqRhs = value; } }
        /// <summary>
        /// Recomputed on each read rather than stored. For example, "003" gives 3; the text goes
        /// through SafeConvert with 999 as its fallback argument.
        /// </summary>
        public int iNumSeqRHS { get { return Utils.SafeConvert(_sNumSeqRhs, 999); } }
        public string sCM { get { return _sCM; } set { _sCM = value; } }
        public string sGME { get { return _sGME; } set { _sGME = value; } }
        public List<DayOfWeek> lJoursPres { get { return _lJoursPres; } set { _lJoursPres = value; } }
        public string sCodeRetour { get { return _sCodeRetour; } set { _sCodeRetour = value; } }
        public string sIndicErr { get { return _sIndicErr; } set { _sIndicErr = value; } }
        #endregion

        #region Methods

        /// <summary>
        /// The line needs at least 108 characters (101 + 7); shorter input makes Substring throw
        /// ArgumentOutOfRangeException. Text values are kept untrimmed.
        /// </summary>
        public static InfosRHA Parse(string sChaine)
        {
            return new InfosRHA
            {
                _sNumSeqRHA = sChaine.Substring(iPOS_NUMSEQRHA, iTAILLE_NUMSEQRHA),
                _sNumSeqRhs = sChaine.Substring(iPOS_NUMSEQRHS, iTAILLE_NUMSEQRHS),
                _sCM = sChaine.Substring(iPOS_CM, iTAILLE_CM),
                _sGME = sChaine.Substring(iPOS_GME, iTAILLE_GME),
                _sCodeRetour = sChaine.Substring(iPOS_CODERET, iTAILLE_CODERET),
                _sIndicErr = sChaine.Substring(iPOS_INDICERR, iTAILLE_INDICERR),
                _lJoursPres = InfosRHS.ReturnJourneesPresList(sChaine.Substring(iPOS_JOURSPRES, iTAILLE_JOURSPRES)),
            };           
        }

        #endregion

    }
}
