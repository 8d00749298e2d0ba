/*
 * Parses an 84-character fixed-width line into an InfosFichComp, cutting each field at a set
 * offset, and compares two instances by line number alone. Parse has three outcomes: a filled
 * object, an empty object for short lines, or null when a slice cannot be converted.
 */
using System;

using QUATEVIA.API.PP.COMMUN.CtlFichComp;

namespace QUATEVIA.API.PP.SSR.FICHCOMP
{
    public class InfosFichComp
    {
        /// <summary>
        /// Minimum line length, equal to the end of the last field read: it starts at 74 and is 10
        /// characters long, so 74 + 10 = 84.
        /// </summary>
        public const int iLONGUEUR_ENRGT = 84;

        #region Propriétés

        private string _sFiness = null;

        public string sFiness
        {
            get { return _sFiness; }
            set { _sFiness = value; }
        }
        
        private string _sTypePrest = null;

        public string sTypePrest
        {
            get { return _sTypePrest; }
            set { _sTypePrest = value; }
        }

        private string _sNumAdmin = null;

        public string sNumAdmin
        {
            get { return _sNumAdmin; }
            set { _sNumAdmin = value; }
        }

        private DateTime _dDateAdmin = DateTime.MinValue;

        public DateTime dDateAdmin
        {
            get { return _dDateAdmin; }
            set { _dDateAdmin = value; }
        }

        private string _sCodeUCD = null;

        public string sCodeUCD
        {
            get { return _sCodeUCD; }
            set { _sCodeUCD = value; }
        }

        private int _iNb = 0;

        public int iNb
        {
            get { return _iNb; }
            set { _iNb = value; }
        }

        private int _iPrixAchat = 0;

        public int iPrixAchat
        {
            get { return _iPrixAchat; }
            set { _iPrixAchat = value; }
        }

        private int _iNumLigne = 0;

        public int iNumLigne
        {
            get { return _iNumLigne; }
            set { _iNumLigne = value; }
        }
        #endregion

        #region Méthodes
        /// <summary>
        /// Methode permettant de parser la chaine de caractère en en objet InfosFichComp
        /// </summary>
        /// <returns>un objet InfosFichComp initialisé</returns>
        public static InfosFichComp Parse(string sChaine)
        {
            try
            {
                // A line shorter than 84 characters gives an object with null strings, zero
                // numbers and DateTime.MinValue rather than null, so a caller has to tell an empty
                // result from a parsed one.
                if (sChaine.Length >= iLONGUEUR_ENRGT)
                {
                    return new InfosFichComp
                    {
                        _sFiness = sChaine.Substring(0, 9),
                        _sTypePrest = sChaine.Substring(9, 2),
                        _sNumAdmin = sChaine.Substring(11, 20).Trim().ToUpper(),
                        _dDateAdmin = Utils.Parse2DateTimeOrDefault(sChaine.Substring(31, 8), Utils.DATE_FIN_DEFAUT),
                        _sCodeUCD = sChaine.Substring(39, 15).Trim().ToUpper(),
                        _iNb = Convert.ToInt32(sChaine.Substring(54, 10)),
                        _iPrixAchat = Convert.ToInt32(sChaine.Substring(64, 10)),
                        _iNumLigne = Convert.ToInt32(sChaine.Substring(74, 10)),
                    };
                }
                else
                    return new InfosFichComp();

            }
            catch
            {
                // Reached when a numeric slice, such as the count at 54..63, holds non-digits or
                // blanks, or when sChaine is null. This null differs from the empty object given
                // for short lines.
                return null;
            }
        }


        /// <summary>
        /// Two instances are equal whenever iNumLigne matches, whatever the other fields hold.
        /// Because it is an overload taking InfosFichComp, it is chosen only when the argument's
        /// static type is InfosFichComp.
        /// </summary>
        public bool Equals(InfosFichComp OInfoCurr)
        {
            try
            {
                if (iNumLigne == OInfoCurr.iNumLigne)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                // A null argument raises NullReferenceException on the field access, and that
                // exception is replaced here by this generic one.
                throw new System.Exception("Problème lors de la comparaison de deux objets InfosFichComp");
            }
        }

        #endregion
    }
}
