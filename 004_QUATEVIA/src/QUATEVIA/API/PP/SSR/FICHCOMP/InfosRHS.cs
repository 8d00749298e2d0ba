/*
 * Parses a variable-length record made of a fixed part read at set offsets, then a run of
 * diagnosis entries and a run of CdArr entries whose counts are stored in the line itself. Parse
 * reads both counts first, works out where the CdArr run starts and how long it is, checks that
 * the line is long enough, and passes that run to InfosCdArr.Parse. Each successful parse takes
 * the next value of a static counter as its Ligne, and Init sets that counter back to 1. Two
 * helpers convert a seven-character presence mask to and from a list of weekdays.
 */
using System;
using System.Collections.Generic;

using QUATEVIA.API.PP.SSR.FICHCOMP;
using QUATEVIA.API.PP.COMMUN.CtlFichComp;

namespace QUATEVIA.API.PP.SSR.FICHCOMP
{
    public class InfosRHS
    {
        /// <summary>
        /// Position des informations NbDiag
        /// </summary>
        private const int iPOS_NBDIAG = 173;
        /// <summary>
        /// Taille des informations NbDiag
        /// </summary>
        private const int iTAILLE_NBDIAG = 02;
        /// <summary>
        /// Taille des informations sur les codes diagnostics
        /// </summary>
        private const int iTAILLE_INFOSDIAG = 08;

        /// <summary>
        /// The three-digit CdArr count directly follows the two-digit diagnosis count, at 173 + 2 =
        /// 175.
        /// </summary>
        private const int iPOS_NBCDARR = 175;
        private const int iTAILLE_NBCDARR = 03;
        /// <summary>
        /// Taille des informations CDArr
        /// </summary>
        private const int iTAILLE_INFOSCDARR = 29;
        /// <summary>
        /// Taille fixe de taille faible
        /// </summary>
        private const int iTAILLE_FIXE = 180;


        #region Constructeur
        public InfosRHS()
        {
        }
        #endregion

        #region Propriétés

        private string _sNumSej = null;

        public string sNumSej
        {
            get { return _sNumSej; }
            set { _sNumSej = value; }
        }

        private string _sSexe = null;

        public string sSexe
        {
            get { return _sSexe; }
            set { _sSexe = value; }
        }

        private DateTime _dDateNaissance = DateTime.MinValue;

        public DateTime dDateNaissance
        {
            get { return _dDateNaissance; }
            set { _dDateNaissance = value; }
        }

        private string _sTypeHospit = null;

        public string sTypeHospit
        {
            get { return _sTypeHospit; }
            set { _sTypeHospit = value; }
        }

        private int _iNumSem = 0;

        public int iNumSem
        {
            get { return _iNumSem; }
            set { _iNumSem = value; }
        }

        private string _sAnneeSem = null;

        public string sAnneeSem
        {
            get { return _sAnneeSem; }
            set { _sAnneeSem = value; }
        }

        private DateTime _dDateEntSej = DateTime.MinValue;

        public DateTime dDateEntSej
        {
            get { return _dDateEntSej; }
            set { _dDateEntSej = value; }
        }

        private DateTime _dDateSorSej = DateTime.MinValue;

        public DateTime dDateSorSej
        {
            get { return _dDateSorSej; }
            set { _dDateSorSej = value; }
        }
        
        /// <summary>
        /// Filled from the presence mask by ReturnJourneesPresList, in Monday-to-Sunday order.
        /// </summary>
        private List<DayOfWeek> _lJoursPres = null;

        public List<DayOfWeek> lJoursPres
        {
            get { return _lJoursPres; }
            set { _lJoursPres = value; }
        }

        private DateTime _dDateEntUm = DateTime.MinValue;

        public DateTime dDateEntUm
        {
            get { return _dDateEntUm; }
            set { _dDateEntUm = value; }
        }

        private DateTime _dDateSorUm = DateTime.MinValue;

        public DateTime dDateSorUm
        {
            get { return _dDateSorUm; }
            set { _dDateSorUm = value; }
        }

        private string _sMvtEnt = null;

        public string sMvtEnt
        {
            get { return _sMvtEnt; }
            set { _sMvtEnt = value; }
        }

        private string _sMvtSor = null;

        public string sMvtSor
        {
            get { return _sMvtSor; }
            set { _sMvtSor = value; }
        }
        
        /// <summary>
        /// Get-only and set only by Parse; it stays null on the empty object returned for short
        /// lines.
        /// </summary>
        private List<InfosCdArr> _lCdArr = null;

        public List<InfosCdArr> lCdArr
        {
            get { return _lCdArr; }            
        }        

        private long _ligne = 0;

        public long Ligne
        {
            get { return _ligne; }
            set { _ligne = value; }
        }

        #endregion

        #region Méthodes
        /// <summary>
        /// Methode permettant de parser la chaine de caractère en en objet InfosRHS
        /// </summary>
        /// <returns>un objet InfosRHS initialisé</returns>
        public static InfosRHS Parse(string sChaine)
        {
            try
            {

                // Both counts are read before the length check, so a line under 178 characters
                // throws here, and the exception leaves through the catch below.
                int iNbDiag = Utils.SafeConvert<int>(sChaine.Substring(iPOS_NBDIAG, iTAILLE_NBDIAG), 99);

                // The fallbacks 99 and 999 are passed to Utils.SafeConvert for unreadable counts.
                // With 99 diagnoses the CdArr run would start at 180 + 99 × 8 = 972.
                int iNbCdArr = Utils.SafeConvert<int>(sChaine.Substring(iPOS_NBCDARR, iTAILLE_NBCDARR), 999);                

                // The fixed part is 180 characters and each diagnosis takes 8. For example, 3
                // diagnoses and 2 CdArr entries give a start of 180 + 3 × 8 = 204 and a run of 2 ×
                // 29 = 58 characters, so the line must be at least 262 long.
                int iPositionCdArr = iTAILLE_FIXE + (iNbDiag * iTAILLE_INFOSDIAG);

                int iTailleUtile = iNbCdArr * iTAILLE_INFOSCDARR;

                // A shorter line returns an object with null strings and lists and
                // DateTime.MinValue dates, and the counter does not advance.
                if (sChaine.Length >= (iPositionCdArr + iTailleUtile))
                {
                    // Entry dates pass Utils.DATE_DEB_DEFAUT as the fallback, while exit and birth
                    // dates pass Utils.DATE_FIN_DEFAUT. The entry movement code at 103 sits
                    // between the two unit dates at 95 and 105. count++ is evaluated last, so the
                    // counter does not advance if an earlier slice throws. It hands out the
                    // current value and then increments, so the first parse after Init gets Ligne
                    // 1.
                    return new InfosRHS()
                                  {
                                      _sNumSej = sChaine.Substring(25, 7).Trim(),
                                      _sSexe = sChaine.Substring(88, 1),
                                      _dDateNaissance = Utils.Parse2DateTimeOrDefault(sChaine.Substring(80, 8), Utils.DATE_FIN_DEFAUT),
                                      _sTypeHospit = sChaine.Substring(94, 1),
                                      _iNumSem = Utils.SafeConvert<int>(sChaine.Substring(115, 2), 99),
                                      _sAnneeSem = sChaine.Substring(117, 4),
                                      _dDateEntSej = Utils.Parse2DateTimeOrDefault(sChaine.Substring(64, 8), Utils.DATE_DEB_DEFAUT),
                                      _dDateSorSej = Utils.Parse2DateTimeOrDefault(sChaine.Substring(72, 8), Utils.DATE_FIN_DEFAUT),
                                      _lJoursPres = ReturnJourneesPresList(sChaine.Substring(121, 7)),
                                      _dDateEntUm = Utils.Parse2DateTimeOrDefault(sChaine.Substring(95, 8), Utils.DATE_DEB_DEFAUT),
                                      _dDateSorUm = Utils.Parse2DateTimeOrDefault(sChaine.Substring(105, 8), Utils.DATE_FIN_DEFAUT),
                                      _sMvtEnt = sChaine.Substring(103, 2),
                                      _sMvtSor = sChaine.Substring(113, 2),
                                      _lCdArr = InfosCdArr.Parse(sChaine.Substring(iPositionCdArr, iTailleUtile), iTAILLE_INFOSCDARR),
                                      _ligne = count++,
                                  };
                }
                else
                    return new InfosRHS();

            }
            catch (Exception e)
            {
                // Any exception, including slicing errors on short lines, is passed on to the
                // caller, unlike InfosFichComp.Parse, which returns null.
                throw e;
            }

        }

        /// <summary>
        /// Character i of the mask maps to Monday for 0 through Sunday for 6, and only '1' marks a
        /// day as present, so "1010000" gives Monday and Wednesday. A mask shorter than seven
        /// characters throws IndexOutOfRangeException.
        /// </summary>
        public static List<DayOfWeek> ReturnJourneesPresList(string sChaine)
        {
            List<DayOfWeek> lJourPresCurr = new List<DayOfWeek>();
            for (int ijour = 0; ijour < 7; ijour++)
            {
                switch (ijour)
                {
                    case 0:
                        {
                            if (sChaine[ijour] == '1')
                                lJourPresCurr.Add(DayOfWeek.Monday);
                        }
                        break;
                    case 1:
                        {
                            if (sChaine[ijour] == '1')
                                lJourPresCurr.Add(DayOfWeek.Tuesday);
                        }
                        break;
                    case 2:
                        {
                            if (sChaine[ijour] == '1')
                                lJourPresCurr.Add(DayOfWeek.Wednesday);
                        }
                        break;
                    case 3:
                        {
                            if (sChaine[ijour] == '1')
                                lJourPresCurr.Add(DayOfWeek.Thursday);
                        }
                        break;
                    case 4:
                        {
                            if (sChaine[ijour] == '1')
                                lJourPresCurr.Add(DayOfWeek.Friday);
                        }
                        break;
                    case 5:
                        {
                            if (sChaine[ijour] == '1')
                                lJourPresCurr.Add(DayOfWeek.Saturday);
                        }
                        break;
                    case 6:
                        {
                            if (sChaine[ijour] == '1')
                                lJourPresCurr.Add(DayOfWeek.Sunday);
                        }
                        break;
                }
            }
            return lJourPresCurr;
        }

        /// <summary>
        /// Reverses ReturnJourneesPresList: Convert.ToInt32 turns each Contains result into 1 or 0,
        /// Monday first, so [Wednesday, Monday] gives "1010000", and duplicates change nothing.
        /// After a round trip, any mask character other than '0' or '1' comes back as '0'.
        /// </summary>
        public static string ReturnJourPresString(List<DayOfWeek> lJourPresCurr)
        {
            string sJourChaine = string.Empty;
            sJourChaine += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Monday));
            sJourChaine += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Tuesday));
            sJourChaine += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Wednesday));
            sJourChaine += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Thursday));
            sJourChaine += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Friday));
            sJourChaine += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Saturday));
            sJourChaine += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Sunday));
            return sJourChaine;
        }

        #endregion

        /// <summary>
        /// Shared by every Parse call in the process, and it only grows until Init is called.
        /// </summary>
        private static int count = 1;
        /// <summary>
        /// Resets the numbering so the next successful parse receives Ligne 1.
        /// </summary>
        public static void Init()
        {
            count = 1;
        }
    }

}
