/*
 * Reads only the seven-character sequence number at zero-based column 15. The line must have at
 * least 22 characters or Substring throws ArgumentOutOfRangeException, and the value is kept
 * untrimmed.
 */
using QUATEVIA.API.PP.COMMUN.CtlFichComp;

namespace QUATEVIA.API.PP.SSR.CONTROLECOMP
{
    public class InfosSHA
    {
        #region Variables Locales

        public const int iPOS_NUMSEQRHA = 15;
        public const int iTAILLE_NUMSEQRHA = 7;
        public const int iPOS_NB_CM = 42;
        public const int iTAILLE_NB_CM = 2;

        public const int iPOS_NB_GME = 44;
        public const int iTAILLE_NB_GME = 2;

        #endregion

        #region Fields

        private string _sNumSeqRHA;

        #endregion

        #region Properties

        /// <summary>
        /// Settable, so the number can be replaced after parsing.
        /// </summary>
        public string sNumSeqRHA { get { return _sNumSeqRHA; } set { _sNumSeqRHA = value; } }
        
        #endregion

        #region Methods

        public static InfosSHA Parse(string sChaine)
        {
            return new InfosSHA
            {
                _sNumSeqRHA = sChaine.Substring(iPOS_NUMSEQRHA, iTAILLE_NUMSEQRHA)
                };           
        }

        #endregion

    }
}
