/*
 * Reads the RHA sequence number from characters 15–21 of a line into sNumSeqRHA, and exposes the
 * layout offsets as public constants. A line shorter than 22 characters makes Substring throw.
 */
namespace QUATEVIA.API.PP.SSR
{
    public class InfosSHA
    {
        public const int iPOS_NUMSEQRHA = 15;
        public const int iTAILLE_NUMSEQRHA = 7;

        public const int iPOS_NB_CMC = 42;
        public const int iTAILLE_NB_CMC = 2;
        public const int iPOS_NB_GMD = 44;
        public const int iTAILLE_NB_GMD = 2;


        private string _sNumSeqRHA;
        public string sNumSeqRHA
        {
            get { return _sNumSeqRHA;  }
            set { _sNumSeqRHA = value; }
        }

        public static InfosSHA Parse(string sChaine)
        {
            return new InfosSHA()
            {
                _sNumSeqRHA = sChaine.Substring(InfosSHA.iPOS_NUMSEQRHA, InfosSHA.iTAILLE_NUMSEQRHA)
            };
        }
    }
}
