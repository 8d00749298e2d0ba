/*
 * Parses one line by fixed position: characters 28–44 go to sNumANO and 50–56 to sNumRHA, both
 * read-only afterwards; a line shorter than 57 characters makes Substring throw.
 */
namespace QUATEVIA.API.PP.SSR
{
    public class InfosANO
    {
        private string _sNumANO = string.Empty;
        public string sNumANO
        {
            get { return _sNumANO; }
        }

        private string _sNumRHA = string.Empty;
        public string sNumRHA
        {
            get { return _sNumRHA; }
        }

        public static InfosANO Parse(string sChaine)
        {
            return new InfosANO()
            {
                _sNumANO = sChaine.Substring(28, 17),
                _sNumRHA = sChaine.Substring(50, 7)
                
            };
        }



    }
}
