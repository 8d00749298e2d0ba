using System;
using QUATEVIA.API.PP.COMMUN.CtlFichComp;

namespace QUATEVIA.API.PP.SSR.FICHCOMP
{
    /// <summary>
    /// Classe portant les informations pour les codes SSR
    /// </summary>
    public class InfosCdArr
    {
        private int _iNbReal;

        /// <summary>
        /// double code attendu = _CodeSejour + _sCodeIntervenant
        /// </summary>
        public String sDblCodeEtIntervenant
        {
            get
            {
                return _sDblCodeEtIntervenant;
            }
        }

        /// <summary>
        /// _sCodeIntervenant
        /// </summary>
        public string sCodeIntervenant
        {
            get
            {
                return _sCodeIntervenant;
            }
        }

        /// <summary>
        /// sCode = 1er code de la zone (doit se trouver dans le séjour ou être une prest externe)
        /// </summary>
        public string sCode
        {
            get
            {
                return _sCode;
            }
        }
        
        public int iNbReal
        {
            get
            {
                return _iNbReal;
            }
        }

        private String _sDblCodeEtIntervenant = String.Empty;
        private string _sCodeIntervenant = String.Empty;
        private string _sCode = String.Empty;

        /// <summary>
        /// Needs at least 21 characters: code at 0-6, participant at 16-17, count at 19-20.
        /// </summary>
        private static InfosCdArr ParseOne(string sChaine)
        {
            InfosCdArr a_Obj = new InfosCdArr();
            a_Obj._sCodeIntervenant = sChaine.Substring(16, 2);
            a_Obj._sCode = sChaine.Substring(0, 7);
            // Example: code "ABC1234" with participant "07" gives "ABC123407".
            a_Obj._sDblCodeEtIntervenant = sChaine.Substring(0, 7) + sChaine.Substring(16, 2);
            // A blank or non-numeric count becomes 99.
            a_Obj._iNbReal = Utils.SafeConvert<int>(sChaine.Substring(19, 2), 99);// défaut
            return a_Obj;
        }
        
        /// <summary>
        /// parse une chaine pour en sortir plusieurs codes
        /// </summary>
        public static System.Collections.Generic.List<InfosCdArr> Parse(string sChaine, int iTailleCdArr)
        {
            System.Collections.Generic.List<InfosCdArr> a_List = new System.Collections.Generic.List<InfosCdArr>();

            for (int i = 0; i < sChaine.Length; i = i + iTailleCdArr)
            {
                a_List.Add(ParseOne(sChaine.Substring(i, iTailleCdArr)));
            }

            return a_List;
        }
    }
}
