/*
 * Turns one fixed-width RHS line into an InfosRHS. The line has a fixed header of scalar fields,
 * followed by a variable area whose size comes from two counts in the header. Parse skips the
 * diagnosis entries and hands the act-code area to InfosCdArr.Parse, which splits it into
 * eight-character entries. A static counter numbers fully parsed lines in Ligne and keeps running
 * across calls until Init resets it. ReturnJourneesPresList and ReturnJourPresString convert
 * between the seven-character flag string and a list of DayOfWeek.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUATEVIA.API.PP.COMMUN;

namespace QUATEVIA.API.PP.SSR
{
    public class InfosRHS
    {
        /// <summary>
        /// The diagnosis count sits at indexes 173–174 and the act-code count at 175–177; each
        /// diagnosis entry is eight characters long and is skipped, not parsed.
        /// </summary>
        private const int iPOS_NBDIAG = 173;
        private const int iTAILLE_NBDIAG = 2;
        private const int iTAILLE_INFOSDIAG = 8;

        private const int iPOS_NBCDARR = 175;
        private const int iTAILLE_NBCDARR = 3;
        private const int iTAILLE_INFOSCDARR = 8;

        /// <summary>
        /// The variable area starts at index 180: diagnosis entries come first, then act-code
        /// entries.
        /// </summary>
        private const int iTAILLE_FIXE = 180;

        /// <summary>
        /// This counter is shared by all Parse calls and is incremented only for lines that pass
        /// the length check, so rejected lines leave no gap in the numbering.
        /// </summary>
        static int count = 1;


        private string _sNumSej;
        public string sNumSej
        {
            get { return _sNumSej; }
            set { _sNumSej = value; }
        }

        private string _sSexe;
        public string sSexe
        {
            get { return _sSexe; }
            set { _sSexe = value; }
        }
        private DateTime _dDateNaissance;
        public DateTime dDateNaissance
        {
            get { return _dDateNaissance; }
            set { _dDateNaissance = value; }
        }

        private string _sTypeHospit;
        public string sTypeHospit
        {
            get { return _sTypeHospit; }
            set { _sTypeHospit = value; }
        }


        private int _iNumSem;
        public int iNumSem
        {
            get { return _iNumSem; }
            set { _iNumSem = value; }
        }

        private string _sAnneeSem;
        public string sAnneeSem
        {
            get { return _sAnneeSem; }
            set { _sAnneeSem = value; }
        }

        private DateTime _dDateEntSej;
        public DateTime dDateEntSej
        {
            get { return _dDateEntSej; }
            set { _dDateEntSej = value; }
        }

        private DateTime _dDateSorSej;
        public DateTime dDateSorSej
        {
            get { return _dDateSorSej; }
            set { _dDateSorSej = value; }
        }

        private List<DayOfWeek> _lJoursPres;
        public List<DayOfWeek> lJoursPres
        {
            get { return _lJoursPres; }
            set { _lJoursPres = value; }
        }

        private DateTime _dDateEntUm;
        public DateTime dDateEntUm
        {
            get { return _dDateEntUm; }
            set { _dDateEntUm = value; }
        }

        private DateTime _dDateSorUm;
        public DateTime dDateSorUm
        {
            get { return _dDateSorUm; }
            set { _dDateSorUm = value; }
        }

        private string _sMvtEnt;
        public string sMvtEnt
        {
            get { return _sMvtEnt; }
            set { _sMvtEnt = value; }
        }

        private string _sMvtSor;
        public string sMvtSor
        {
            get { return _sMvtSor; }
            set { _sMvtSor = value; }
        }

        private List<InfosCdArr> _lCdArr;
        public List<InfosCdArr> lCdArr
        {
            get { return _lCdArr; }
        }

        
        private int _ligne;
        public int Ligne
        {
            get { return _ligne; }
            set { _ligne = value; }
        }


        /// <summary>
        /// Méthode permettant de parser une ligne RHS afin de remplir un objet InfosRHS
        /// </summary>
        public static InfosRHS Parse(string sChaine)
        {
            try
            {
                // Both counts are read before the length check, so a line shorter than 178
                // characters throws from Substring here.
                int iNbDiag = Utils.SafeConvert<int>(sChaine.Substring(iPOS_NBDIAG, iTAILLE_NBDIAG), 99);
                int iNbCdArr = Utils.SafeConvert<int>(sChaine.Substring(iPOS_NBCDARR, iTAILLE_NBCDARR), 999);
                // Example: 2 diagnoses and 3 act codes give a start of 180 + 2 × 8 = 196 and a
                // length of 3 × 8 = 24, so the line needs at least 220 characters.
                int iStartParseCdArr = iTAILLE_FIXE + (iNbDiag * iTAILLE_INFOSDIAG);
                int iTailleParseCdArr = iNbCdArr * iTAILLE_INFOSCDARR;

                // With non-negative counts, the required length is at least 180, which also covers
                // every header field read below; the last one ends at index 127.
                if (sChaine.Length >= (iStartParseCdArr + iTailleParseCdArr))
                {
                    // Each date is an eight-character slice passed to
                    // Utils.Parse2DateTimeOrDefault, with DATE_DEB_DEFAUT for entry dates and
                    // DATE_FIN_DEFAUT for exit and birth dates.
                    return new InfosRHS()
                    {
                        _sNumSej = sChaine.Substring(25, 7),
                        _sSexe = sChaine.Substring(88, 1),
                        _dDateNaissance = Utils.Parse2DateTimeOrDefault(sChaine.Substring(80, 8),Utils.DATE_FIN_DEFAUT),
                        _sTypeHospit = sChaine.Substring(94, 1),
                        _iNumSem = Utils.SafeConvert<int>(sChaine.Substring(115, 2), 99),
                        _sAnneeSem = sChaine.Substring(117, 4),
                        _dDateEntSej = Utils.Parse2DateTimeOrDefault(sChaine.Substring(64, 8),Utils.DATE_DEB_DEFAUT),
                        _dDateSorSej = Utils.Parse2DateTimeOrDefault(sChaine.Substring(72, 8), Utils.DATE_FIN_DEFAUT),
                        _lJoursPres = ReturnJourneesPresList(sChaine.Substring(121, 7)),
                        _dDateEntUm = Utils.Parse2DateTimeOrDefault(sChaine.Substring(95, 8), Utils.DATE_DEB_DEFAUT),
                        _dDateSorUm = Utils.Parse2DateTimeOrDefault(sChaine.Substring(105, 8), Utils.DATE_FIN_DEFAUT),
                        _sMvtEnt = sChaine.Substring(103, 2),
                        _sMvtSor = sChaine.Substring(113, 2),
                        _lCdArr = InfosCdArr.Parse(sChaine.Substring(iStartParseCdArr, iTailleParseCdArr), iTAILLE_INFOSCDARR),
                        _ligne = count++

                    };
                }
                else
                {
                    // A line too short for its declared entries yields an empty object: strings
                    // and lists stay null, dates keep their default value, Ligne stays 0, and the
                    // counter does not advance.
                    return new InfosRHS();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Cette méthode sert à récupérer les jours de présence.
        /// </summary>
        /// <param name="sChaine">Paramètre chaine de caractères correspond au contenu de jours de présence</param>
        /// <returns>Retourne la liste des jours de période</returns>
        public static List<DayOfWeek> ReturnJourneesPresList(string sChaine)
        {
            // Position 0 is Monday and position 6 is Sunday; only the character '1' adds a day.
            // For example, "1100001" gives Monday, Tuesday and Sunday. Fewer than seven characters
            // makes indexing throw.
            List<DayOfWeek> lReturn = new List<DayOfWeek>();
            for (int i = 0; i < 7; i++)
            {
                switch (i)
                {
                    case 0:
                        if (sChaine[i] == '1') { lReturn.Add(DayOfWeek.Monday); } break;
                    case 1:
                        if (sChaine[i] == '1') { lReturn.Add(DayOfWeek.Tuesday); } break;
                    case 2:
                        if (sChaine[i] == '1') { lReturn.Add(DayOfWeek.Wednesday); } break;
                    case 3:
                        if (sChaine[i] == '1') { lReturn.Add(DayOfWeek.Thursday); } break;
                    case 4:
                        if (sChaine[i] == '1') { lReturn.Add(DayOfWeek.Friday); } break;
                    case 5:
                        if (sChaine[i] == '1') { lReturn.Add(DayOfWeek.Saturday); } break;
                    case 6:
                        if (sChaine[i] == '1') { lReturn.Add(DayOfWeek.Sunday); } break;
                    default:
                        break;
                }
            }
            return lReturn;
        }

        /// <summary>
        /// Cette méthode sert à retourner la chaine de jour de présene à insérer au niveau du fichier RHA
        /// </summary>
        public static string ReturnJourPresString(List<DayOfWeek> lJourPresCurr)
        {
            // This reverses ReturnJourneesPresList: each day appends 1 when present and 0 when
            // absent, always producing seven characters, so Monday plus Sunday gives "1000001".
            string sReturn = string.Empty;

            sReturn += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Monday));
            sReturn += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Tuesday));
            sReturn += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Wednesday));
            sReturn += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Thursday));
            sReturn += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Friday));
            sReturn += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Saturday));
            sReturn += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Sunday));
            return sReturn;
        }

        /// <summary>
        /// Restarts numbering so that the next fully parsed line gets Ligne 1.
        /// </summary>
        public static void Init()
        {
            count = 1;
        }
    }
}
