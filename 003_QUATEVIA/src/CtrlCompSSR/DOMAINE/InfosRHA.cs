/*
 * Holds one fixed-width RHA line as public fields. Parse cuts the line at fixed zero-based offsets
 * and trims each piece. Four pieces become integers and the rest stay as trimmed strings, so a
 * blank zone gives an empty string rather than null.
 */
using System;


namespace CtrlCompSSR.DOMAINE
{
    public class InfosRHA
    {
        public String sCodeUO;


        public String sAtu;


        public String sCatyp;


        public String sLibCatyp;

        public String sMois;



        public String sAnnee;


        /// <summary>
        /// Read from columns 15 to 19 with Int32.Parse, so a blank or non-numeric zone makes Parse
        /// throw.
        /// </summary>
        public int iNumSeqRHS;


        public String sNumSeqRHA;


        /// <summary>
        /// Three-character zone at columns 29 to 31, which must hold a number; for example " 12"
        /// trims to "12" and gives 12.
        /// </summary>
        public int iNbJourPresenceRHA;

        public String sGME;

        public String sIndicErr;

        public String sCmdRHA;


        public String sDPA;


        public String sIndicDPA;


        public String sDAS;


        public String sIndicDAS;

        public String sActes;


        public String sIndicateurGMS;

        /// <summary>
        /// Single character at column 78 parsed with Int32.Parse; a blank there throws, unlike
        /// iForFactSej.
        /// </summary>
        public int iForM;


        public String sForS;


        public String sCodeRetour;


        public String sOrigine;


        public String sCmd;


        /// <summary>
        /// Column 86: a blank character gives 0 instead of throwing, and any other character goes
        /// through Convert.ToInt32.
        /// </summary>
        public int iForFactSej;


        public String sIndicSej;


        public String sNumSej;

        /// <summary>
        /// Read from column 176; Parse reads nothing from columns 142 to 175.
        /// </summary>
        public string sIndic_Stat_Sup;

        public String sTransfert;


        public String sCdeCentreFinancier;

        public String sSousDPA;



        public String sPsyEnfant;


        public String sIndicErrPsy;


        public String sIndicateurErreurRHA;




        /// <summary>
        /// The last zone, sLibCatyp, starts at 190 with length 38 and so ends at 228. Any line
        /// shorter than 228 characters makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public static InfosRHA Parse(String pLigne)
        {
            return new InfosRHA
            {
                sCodeUO = pLigne.Substring(0, 8).Trim(),
                sAtu = pLigne.Substring(8, 1).Trim(),
                sMois = pLigne.Substring(9, 2).Trim(),
                sAnnee = pLigne.Substring(11, 4).Trim(),
                iNumSeqRHS = Int32.Parse(pLigne.Substring(15, 5).Trim()),
                sNumSeqRHA = pLigne.Substring(20, 9).Trim(),
                iNbJourPresenceRHA = Int32.Parse(pLigne.Substring(29, 3).Trim()),
                sGME = pLigne.Substring(32, 6).Trim(),
                sIndicErr = pLigne.Substring(38, 1).Trim(),
                sCmdRHA = pLigne.Substring(39, 2).Trim(),
                sDPA = pLigne.Substring(41, 7).Trim(),
                sIndicDPA = pLigne.Substring(48, 1).Trim(),
                sDAS = pLigne.Substring(49, 7).Trim(),
                sIndicDAS = pLigne.Substring(56, 1).Trim(),
                sActes = pLigne.Substring(57, 20).Trim(),
                sIndicateurGMS = pLigne.Substring(77, 1).Trim(),
                iForM = Int32.Parse(pLigne.Substring(78, 1).Trim()),
                sForS = pLigne.Substring(79, 1).Trim(),
                sCodeRetour = pLigne.Substring(80, 3).Trim(),
                sOrigine = pLigne.Substring(83, 1).Trim(),
                sCmd = pLigne.Substring(84, 2).Trim(),
                iForFactSej = (String.IsNullOrEmpty(pLigne.Substring(86, 1).Trim()) ? 0 : Convert.ToInt32(pLigne.Substring(86, 1).Trim())),
                sIndicSej = pLigne.Substring(87, 1).Trim(),
                sNumSej = pLigne.Substring(88, 20).Trim(),
                sTransfert = pLigne.Substring(108, 1).Trim(),
                sCdeCentreFinancier = pLigne.Substring(109, 17).Trim(),
                sSousDPA = pLigne.Substring(126, 6).Trim(),
                sPsyEnfant = pLigne.Substring(132, 5).Trim(),
                sIndicErrPsy = pLigne.Substring(137, 5).Trim(),
                sIndic_Stat_Sup = pLigne.Substring(176, 1).Trim(),
                sCatyp = pLigne.Substring(177, 13).Trim(),
                sLibCatyp = pLigne.Substring(190, 38).Trim()
            };
        }
    }
}
