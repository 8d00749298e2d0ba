using System;


namespace commun
{
    /*******************************************
    * OColonneTab                               *
    ********************************************/
    /// <summary>
    /// Class that describes a column in a base table
    /// </summary>
    public class OColonneTab
    {
        /// <summary>
        /// constructor of the class OColonneTab
        /// </summary>
        /// <param name="sNames">column name </param>
        /// <param name="sType">type column </param>
        /// <param name="iLong">storage length in bytes </param>
        /// <param name="iLongAf">display length</param>
        /// <param name="iDecal">offset from the beginning of the line in a file </param>
        /// <returns>Constructor of the class OColonneTab</returns>
        public OColonneTab(string sNames, string sType, uint iLong, uint iLongAf, uint iDecal)
        {
            _sName = sNames;
            _sType = sType;
            _iLong = iLong;
            _iLongAf = iLongAf;
            _iDecal = iDecal;
        }
        /// <summary>
        /// Method to extract a substring
        /// </summary>
        /// <param name="sInput">String containing the chain data</param>
        /// <returns>substring extracted</returns>
        public string ExtraitValeur(string sInput)
        {
                try
                {
                    _sValeur = sInput.Substring((int)_iDecal, (int)_iLong);
                    return _sValeur;
                }
                catch (System.Exception monException)
                {
                    // Passes on the caught exception's inner exception, not the caught one itself,
                    // so the original cause is often lost.
                    throw new OException("OColonneTab()"+Environment.NewLine+monException.Message, monException.InnerException);
                }
        }

        /// <summary>
        /// column name 
        /// </summary>
        /// <value>CInfoNames column name constants </value>
        private string _sName;
        public string sName
        {
            get{return _sName;}
            set{_sName = value;}
        }

        /// <summary>
        /// storage length in bytes 
        /// </summary>
        /// <value>type CInfo long integer 32 bits, long storage length in bytes </value>
        private uint _iLong;
        public uint iLong
        {
            get{return _iLong;}
            set{_iLong = value;}
        }

        /// <summary>
        /// offset from the beginning of the line in a file
        /// </summary>
        /// <value>integer CInfo, offset from the beginning of the line in a file </value>
        private uint _iDecal;
        public uint iDecal
        {
            get { return _iDecal; }
            set { _iDecal = value; }
        }

        /// <summary>
        /// display length
        /// </summary>
        /// <value>type CInfo long integer 32 bits, long display length</value>
        private uint _iLongAf;
        public uint iLongAf
        {
            get{return _iLongAf;}
            set{_iLongAf = value;}
        }
      
        /// <summary>
        /// type column 
        /// </summary>
        /// <value>Constants CInfoTypes type column </value>
        private string _sType;
        public string sType
        {
            get{return _sType;}
            set{_sType = value;}
        }
      
        /// <summary>
        ///Substring extracted 
        /// </summary>
        /// <value>string containing the data value </value>
        private string _sValeur;
        public string sValeur
        {
            get { return _sValeur; }
            set { _sValeur = value; }
        }

        /// <summary>
        /// Column name right-padded with spaces to the display width; a longer name is left as it
        /// is, not cut.
        /// </summary>
        public string sEnTeteLong
        {
            get
            {
                string sEnTeteLong = _sName;
                while (sEnTeteLong.Length < _iLongAf)
                {
                    sEnTeteLong = sEnTeteLong.Insert(sEnTeteLong.Length, " ");
                }
                return sEnTeteLong;
            }
        }
        /// <summary>
        /// Value padded or cut to exactly iLongAf characters. Example: width 5 turns "AB" into "AB
        /// " and "ABCDEFG" into "ABCDE". Throws if sValeur has never been set.
        /// </summary>
        public string sValeurLongFixe
        {
            get
            {
                string sValeurLongFixe = _sValeur;
                if (sValeurLongFixe.Length < _iLongAf)
                {
                    while (sValeurLongFixe.Length < _iLongAf)
                    {
                        sValeurLongFixe = sValeurLongFixe.Insert(sValeurLongFixe.Length, " ");
                    }
                }
                else
                {
                    sValeurLongFixe = sValeurLongFixe.Substring(0, (int)_iLongAf );
                }
                return sValeurLongFixe;
            }
        }
  }
}
