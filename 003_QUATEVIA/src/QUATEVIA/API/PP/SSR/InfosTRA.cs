/*
 * Splits one fixed-width line into five fields: sNumSeqRHA from indexes 0–6, sNumSej from 7–13,
 * iNumSeqRHS from 14–16, sNumAdmin from 17–36 with spaces trimmed, and iNumLigne from 43–52.
 */
using System;

using QUATEVIA.API.PP.COMMUN;


namespace QUATEVIA.API.PP.SSR
{
    public class InfosTRA
    {
        private string _sNumSeqRHA = string.Empty;
        public string sNumSeqRHA
        {
            get { return _sNumSeqRHA; }
            set { _sNumSeqRHA = value; }
        }

        private string _sNumSej = string.Empty;
        public string sNumSej
        {
            get { return _sNumSej; }
            set { _sNumSej = value; }
        }

        private int _iNumSeqRHS=0;
        public int iNumSeqRHS
        {
            get { return _iNumSeqRHS; }
            set { _iNumSeqRHS = value; }
        }

        private string _sNumAdmin= string.Empty;
        public string sNumAdmin
        {
            get { return _sNumAdmin; }
            set { _sNumAdmin = value; }
        }

        private int _iNumLigne = 0;
        public int iNumLigne
        {
            get { return _iNumLigne; }
            set { _iNumLigne = value; }
        }



        /// <summary>
        /// Characters 37–42 are not read. The line needs at least 53 characters or Substring
        /// throws; the two numeric slices go through Utils.SafeConvert, with 999 and 999999999 as
        /// second arguments.
        /// </summary>
        public static InfosTRA Parse(string sChaine)
        {
            return new InfosTRA()
            {
                _sNumSeqRHA = sChaine.Substring(0,7),
                _sNumSej = sChaine.Substring(7,7),
                _iNumSeqRHS = Utils.SafeConvert<int>(sChaine.Substring(14,3),999),
                _sNumAdmin = sChaine.Substring(17,20).Trim(),
                _iNumLigne = Utils.SafeConvert<int>(sChaine.Substring(43,10),999999999)
            };
        }
    }
}
