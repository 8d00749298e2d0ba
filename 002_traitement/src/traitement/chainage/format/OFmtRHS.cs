using commun;
using System;
using System.Runtime.CompilerServices;

namespace traitement.chainage.format {
    public class OFmtRHS {

        #region  >>> Désignation des positions selon le formatage

        /// <summary>
        /// Positions are zero-based character offsets into one fixed-width line. They are public
        /// and writable, so any change affects every reader.
        /// </summary>
        public static int POS_NO_FINESS = 0;
        public static int POS_VER_FMT = 9;
        public static int POS_NUM_SEJ = 12;
        public static int POS_NUM_ADMIN = 19;
        public static int POS_DATE_ENT = 51;
        public static int POS_DATE_SOR = 59;
        public static int POS_DATE_ENT_UM = 82;
        public static int POS_DATE_SOR_UM = 92;
        public static int POS_NUM_SEM = 102;
        public static int POS_JOUR_PRES = 108;
        // rajout version 2011
        public static int POS_TYPE_ACTIVITE = 81;
        public static int POS_MODE_SORTIE = 100;
        public static int POS_DESTINATION = 101;
        // fin rajout version 2011


        #endregion

        #region  >>> Désignation des Longueurs

        public static int LG_NUM_SEJ = 7;
        public static int LG_NUM_ADMIN = 20;
        public static int LG_NO_FINESS = 9;
        public static int LG_INFO_GRP = 13;
        public static int LG_VER_FMT = 3;
        public static int LG_JOUR_PRES = 7;
        public static int LG_DATE = 8;
        public static int LG_NUM_SEM = 6;
        // rajout version 2011
        public static int LG_TYPE_ACTIVITE = 1;
        public static int LG_MODE_SORTIE = 1;
        public static int LG_DESTINATION = 1;
        // fin rajout version 2011

        #endregion

        #region  >>> Déclaration  des variables

        public string sFmtNgp = "M07";
        public string sFmtGp = "M17";
        public int iOffGrp;
        #endregion

        #region >>> Méthodes
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Typage(string sLig) {

            // Reads the three characters at position 9. Substring throws if the line is shorter
            // than 12 characters.
            string sFmtVersion = sLig.Substring(POS_VER_FMT, LG_VER_FMT).ToUpper();
            // Same field shifted one character to the right, for lines whose version code starts
            // at position 10. The line needs at least 13 characters.
            string sFmtVersionAdm = sLig.Substring((POS_VER_FMT + 1), LG_VER_FMT).ToUpper(); // off set 1 sur "M" pour la version admin du cta

            // Si version admin CTA, pas d'information de groupage > pas de décalage
            if (sFmtVersion.StartsWith("M0")) {
                if (sFmtVersion.EndsWith("8")) {
                    sFmtGp = "M18";
                }
                else {
                    sFmtGp = "M17";
                }

                // ajout auto groupage
                iOffGrp = 0; // 13 - 13 : le groupage a été rajouté en blanc, donc on se positionne au même endroit pour la globalité.
                // ajout auto groupage
                return;
            }

            // Si version admin UM, calcul OFF PSET sur 1 car off set retrouver sur la value "M"
            if (sFmtVersionAdm.StartsWith("M1")) {
                // ajout auto groupage
                iOffGrp = LG_INFO_GRP;
                // ajout auto groupage
                return;
            }


            // Any other version gives offset 0 and leaves sFmtGp at its previous value.
            iOffGrp = 0;
        }
        #endregion
    }


}
