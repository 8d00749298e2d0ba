using System.Collections.Generic;

using QUATEVIA.API.PP.COMMUN;

namespace QUATEVIA.API.PP.SSR
{
    public class InfosCdArr
    {
        /// <summary>
        /// La propriété sDblCodeEtIntervenant de l'objet InfosCdArr correspond aux champs Code actes remboursés + code intervenant concaténés.
        /// 
        /// Le champs Code actes remboursés correspond au code des actes mentionnés dans le tableau des codes prestations inscrits dans le RIHS.
        /// </summary>
        public string sDblCodeEtIntervenant
        {
            get { return _sDblCodeEtIntervenant; }
        }
        /// <summary>
        /// La propriété sCodeintervenant de l'objet InfosCdArr correspond au code intervenant.
        /// </summary>
        public string sCodeIntervenant
        {
            get { return _sCodeIntervenant; }
        }
        /// <summary>
        /// La propriété sCode de l'objet InfosCdArr correspond au code des actes remboursés.
        /// </summary>
        public string sCode
        {
            get { return _sCode; }
        }

        /// <summary>
        /// La propriété iNbReal de l'objet InfosCdArr correspond au nombre de passages pour l'intervenant identifié par son code.
        /// Il peut y avoir plusieurs passages dans la semaine pour le même intervenant.
        /// </summary>
        public int iNbReal
        {
            get { return _iNbReal; }
        }

        private string _sDblCodeEtIntervenant = string.Empty;
        private string _sCodeIntervenant = string.Empty;
        private string _sCode = string.Empty;
        private int _iNbReal= 0;

        /// <summary>
        /// cette méthode sert à parser un code intervenant à partir de la première occurance d'un code intervenant/prestation contenu dans
        /// le fichier RIHS.
        /// </summary>
        /// <param name="sChaine">Chaine de caractères correspond à une occurence de code intervenant/prestation</param>
        /// <returns>Retourne l'objet InfosCdArr parsé à partir de la chaine de caractères en paramètre</returns>
        private static InfosCdArr ParseOne(string sChaine)
        {
            // The entry string must hold at least 8 characters: 2 for the intervenant code, 4 for
            // the act code and 2 for the count.
            return new InfosCdArr()
            {
                _sDblCodeEtIntervenant = sChaine.Substring(0, 6),
                _sCodeIntervenant = sChaine.Substring(0, 2),
                _sCode = sChaine.Substring(2, 4),
                _iNbReal = Utils.SafeConvert<int>(sChaine.Substring(6, 2),999)
            
            };
        }
        /// <summary>
        /// Méthode permettant de parser tous les codes intervenants/prestation de la semaine contenus dans le RIHS à partir de la position en paramètre.
        /// </summary>
        /// <param name="sChaine">paramètre correspond à la chaine de caractères dans lequel on va piocher les informations à parser</param>
        /// <param name="iTailleCdArr">paramètre correspond à la taille pour un code intervenant prestation</param>
        public static List<InfosCdArr> Parse(string sChaine, int iTailleCdArr)
        {
            List<InfosCdArr> lReturn = new List<InfosCdArr>();
            int i=0;
            // The string is cut into fixed slices of iTailleCdArr characters, so its length should
            // be a multiple of that size; a shorter final slice makes Substring throw.
            while (i < sChaine.Length)
            {
                lReturn.Add(ParseOne(sChaine.Substring(i, iTailleCdArr)));
                i += iTailleCdArr;
            }
            return lReturn;
        }
    }
}
