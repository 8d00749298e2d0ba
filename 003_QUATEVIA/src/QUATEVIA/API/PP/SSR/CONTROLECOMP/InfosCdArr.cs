/*
 * Splits a run of fixed-size CdARR entries into InfosCdArr objects. Parse cuts the run into
 * consecutive slices, and ParseToCdArr reads the code, the intervenant and the count from each
 * slice.
 */
using System.Collections.Generic;
using QUATEVIA.API.PP.COMMUN.CtlFichComp;

namespace QUATEVIA.API.PP.SSR.CONTROLECOMP
{
    public class InfosCdArr
    {
        #region Fields

        // Champ CD ARR
	    private string _sDblCodeEtIntervenant = string.Empty;
        private string _sCodeIntervenant = string.Empty;
        private string _sCode = string.Empty;

        // Champ CD ARR Obl
        private int _iNbReal;

        #endregion

        #region Properties
        public string sDblCodeEtIntervenant { get {return _sDblCodeEtIntervenant;} }
        public string sCodeIntervenant { get { return _sCodeIntervenant; } }
        public string sCode { get { return _sCode; } }
        public int iNbReal { get { return _iNbReal; } }

        #endregion

        #region Methods

        /// <summary>
        /// Each slice needs at least 21 characters. The combined key appends the 2-character
        /// intervenant to the 7-character code, so code XXXXXXX with intervenant YY gives
        /// XXXXXXXYY.
        /// </summary>
        private static InfosCdArr ParseToCdArr(string f)
        {
            return new InfosCdArr { _sCodeIntervenant = f.Substring(16, 2),
                                                        _sCode = f.Substring(0, 7),
                                                       _sDblCodeEtIntervenant = f.Substring(0, 7) + f.Substring(16, 2),
                                                       _iNbReal = Utils.SafeConvert(f.Substring(19, 2), 99)};
        }

        /// <summary>
        /// iTailleCdArr must be positive and divide sChaine.Length exactly, as nbCdArr × 29 does
        /// when InfosRHS.Parse calls this. An empty string yields an empty list.
        /// </summary>
        public static List<InfosCdArr> Parse(string sChaine, int iTailleCdArr)
        {
            List<InfosCdArr> lCdArrLocal = new List<InfosCdArr>();

            for (int i = 0; i < sChaine.Length; i += iTailleCdArr)
            {
                lCdArrLocal.Add(ParseToCdArr(sChaine.Substring(i, iTailleCdArr)));
            }

            return lCdArrLocal;
        }

        #endregion
    }
}
