/*
 * Parses one fixed-width line into an InfosRHA, using the public position and width constants
 * below. Parse is the only code here that fills the fields from text, but every property has a
 * public setter, so callers can overwrite values afterwards. Presence days are decoded by
 * InfosRHS.ReturnJourneesPresList, so this layout's seven-character day flags follow the same
 * Monday-to-Sunday rule as RHS lines.
 */
using System;
using System.Collections.Generic;

using QUATEVIA.API.PP.COMMUN;

namespace QUATEVIA.API.PP.SSR
{
    public class InfosRHA
    {
        /// <summary>
        /// Each iPOS_ value is a zero-based start index passed straight to Substring, and each
        /// iTAILLE_ value is a length; for example, the RHA sequence number spans indexes 52 to 58.
        /// </summary>
        public const int iPOS_NUMSEQRHA = 52;
        public const int iTAILLE_NUMSEQRHA = 7;
        public const int iPOS_NUMSEQRHS = 59;
        public const int iTAILLE_NUMSEQRHS = 3;
        public const int iPOS_GMD = 27; // même position pour les trois informations (cmc,gmd modifiés et gmd proversible)
        public const int iTAILLE_GMD = 5;
        public const int iPOS_CODERET = 32;
        public const int iTAILLE_CODERET = 3;
        public const int iPOS_IVA = 35;
        public const int iTAILLE_IVA = 5;
        public const int iPOS_JOURSPRES = 101;
        public const int iTAILLE_JOURSPRES = 7;

        private string _sNumSeqRHA;
        public string sNumSeqRHA
        {
            get { return _sNumSeqRHA;  }
            set { _sNumSeqRHA = value; }
        }
        private string _sNumSeqRhs;
        public string sNumSeqRhs
        {
            get { return _sNumSeqRhs; }
            set { _sNumSeqRhs = value; }
        }

        private string _sCMC;
        public string sCMC
        {
            get { return _sCMC; }
            set { _sCMC = value; }
        }

        private string _sGMD;
        public string sGMD
        {
            get { return _sGMD; }
            set { _sGMD = value; }
        }

        private List<DayOfWeek> _lJoursPres;
        public List<DayOfWeek> lJoursPres
        {
            get { return _lJoursPres; }
            set { _lJoursPres = value; }
        }

        private string _sCodeRetour;
        public string sCodeRetour
        {
            get { return _sCodeRetour; }
            set { _sCodeRetour = value; }
        }


        private string _sIVA;
        public string sIVA
        {
            get { return _sIVA; }
            set { _sIVA = value; }
        }

        /// <summary>
        /// The line must be at least 108 characters long, since the day flags end at 101 + 7; a
        /// shorter line makes Substring throw. sCMC is the first two characters of the same
        /// five-character slice that fills sGMD.
        /// </summary>
        public static InfosRHA Parse(string sChaine)
        {
            return new InfosRHA()
            {
                _sNumSeqRHA = sChaine.Substring(InfosRHA.iPOS_NUMSEQRHA, InfosRHA.iTAILLE_NUMSEQRHA),
                _sNumSeqRhs = sChaine.Substring(InfosRHA.iPOS_NUMSEQRHS,InfosRHA.iTAILLE_NUMSEQRHS),
                _sCMC = sChaine.Substring(InfosRHA.iPOS_GMD, 2),
                _sGMD = sChaine.Substring(InfosRHA.iPOS_GMD, InfosRHA.iTAILLE_GMD),
                _sCodeRetour = sChaine.Substring(InfosRHA.iPOS_CODERET, InfosRHA.iTAILLE_CODERET),
                _sIVA = sChaine.Substring(InfosRHA.iPOS_IVA, InfosRHA.iTAILLE_IVA),
                _lJoursPres = InfosRHS.ReturnJourneesPresList(sChaine.Substring(InfosRHA.iPOS_JOURSPRES, InfosRHA.iTAILLE_JOURSPRES))   
            };
        }

    }
}
