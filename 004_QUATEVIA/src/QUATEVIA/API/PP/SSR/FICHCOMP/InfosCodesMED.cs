/*
 * Parses a semicolon-separated line into a code by keeping only its first field, trimmed and
 * upper-cased, so " ab12 ;x" gives "AB12".
 */
using System;

namespace QUATEVIA.API.PP.SSR.FICHCOMP
{
    public class InfosCodesMED
    {

        #region Proprietes
        private string _sCodeUCD = string.Empty;

        public string sCodeUCD
        {
            get { return _sCodeUCD; }
            set { _sCodeUCD = value; }
        }

        #endregion

        public static string Parse(string sChaine)
        {
            string[] TabValeurs = sChaine.Split(';');

            return TabValeurs[0].Trim().ToUpper();
        }

    }
}
