/*
 * Parses one fixed-column line into an InfosRHS, including its variable-length tail of CdARR
 * entries, and converts seven-character presence flags to and from a Monday-first list of days.
 * Parse numbers each line it builds from a static counter shared by every caller in the process.
 * Init puts that counter back to 1, so it must run before a new series for numbering to restart
 * there. ReturnJourneesPresList is also used by InfosRHA.Parse, and ReturnJourPresString turns
 * such a list back into flags.
 */
using System;
using System.Collections.Generic;
using QUATEVIA.API.PP.COMMUN.CtlFichComp;

namespace QUATEVIA.API.PP.SSR.CONTROLECOMP
{
    public class InfosRHS
    {
        #region Variables Locales

        /// <summary>
        /// Next value handed to Ligne. It is advanced only when Parse reaches its last initializer,
        /// so a line whose parse throws consumes no number.
        /// </summary>
        private static int count = 1;

        private const int iPOS_NBDIAG = 173;
        private const int iTAILLE_NBDIAG = 2;
        private const int iTAILLE_INFOSDIAG = 8;

        /// <summary>
        /// The entry count is read from columns 175 to 177, right after the two-character diagnosis
        /// count at 173. The diagnoses themselves follow the 180-character fixed part.
        /// </summary>
        private const int iPOS_NBCDARR = 175;
        private const int iTAILLE_NBCDARR = 3;
        private const int iTAILLE_INFOSCDARR = 29;

        private const int iTAILLE_INFOSCSARR = 35;
        private const int iTAILLE_FIXE = 180;

        #endregion

        #region Fields

        // RHS obl
        private string _sNumSej;
        private string _sSexe;
        private DateTime _dDateNaissance;
        private string _sTypeHospit;
        private int _iNumSem;
        private string _sAnneeSem;
        private DateTime _dDateEntSej;
        private DateTime _dDateSorSej;
        private List<DayOfWeek> _lJoursPres;
        private DateTime _dDateEntUm;
        private DateTime _dDateSorUm;
        private string _sMvtEnt;
        private string _sMvtSor;

        // CD ARR
        private List<InfosCdArr> _lCdArr;

        // Ligne
        private Int64 _ligne;

        #endregion

        #region Properties

        public string sNumSej { get { return _sNumSej; } set { _sNumSej = value; } }
        public string sSexe { get { return _sSexe; } set { _sSexe = value; } }
        public DateTime dDateNaissance { get { return _dDateNaissance; } set { _dDateNaissance = value; } }

        public string sTypeHospit { get { return _sTypeHospit; } set { _sTypeHospit = value; } }
        public int iNumSem { get { return _iNumSem; } set { _iNumSem = value; } }
        public string sAnneeSem { get { return _sAnneeSem; } set { _sAnneeSem = value; } }
        public DateTime dDateEntSej { get { return _dDateEntSej; } set { _dDateEntSej = value; } }
        public DateTime dDateSorSej { get { return _dDateSorSej; } set { _dDateSorSej = value; } }
        public List<DayOfWeek> lJoursPres { get { return _lJoursPres; } set { _lJoursPres = value; } }
        public DateTime dDateEntUm { get { return _dDateEntUm; } set { _dDateEntUm = value; } }
        public DateTime dDateSorUm { get { return _dDateSorUm; } set { _dDateSorUm = value; } }
        public string sMvtEnt { get { return _sMvtEnt; } set { _sMvtEnt = value; } }
        public string sMvtSor { get { return _sMvtSor; } set { _sMvtSor = value; } }
        
        // CD ARR

        public List<InfosCdArr> lCdArr { get { return _lCdArr; } }
        // Ligne
        public Int64 Ligne { get { return _ligne; } set { _ligne = value; } }

        #endregion

        #region Methods

        public static InfosRHS Parse(string sChaine)
        {
            try
            {
                // The counts place the CdARR acts after the fixed part and the diagnoses; a
                // non-numeric field yields 99 or 999 through SafeConvert.
                int nbDiag = Utils.SafeConvert(sChaine.Substring(iPOS_NBDIAG, iTAILLE_NBDIAG), 99);
                int nbCdArr = Utils.SafeConvert(sChaine.Substring(iPOS_NBCDARR, iTAILLE_NBCDARR), 999);

                return new InfosRHS
                {
                    _sNumSej = sChaine.Substring(25, 7).Trim(),
                    _sSexe = sChaine.Substring(88, 1),
                    _dDateNaissance = Utils.Parse2DateTimeOrDefault(sChaine.Substring(80, 8), Utils.DATE_FIN_DEFAUT),
                    _sTypeHospit = sChaine.Substring(94, 1),
                    _iNumSem = Utils.SafeConvert(sChaine.Substring(115, 2), 99),
                    _sAnneeSem = sChaine.Substring(117, 4),
                    _dDateEntSej = Utils.Parse2DateTimeOrDefault(sChaine.Substring(64, 8), Utils.DATE_DEB_DEFAUT),
                    _dDateSorSej = Utils.Parse2DateTimeOrDefault(sChaine.Substring(72, 8), Utils.DATE_FIN_DEFAUT),
                    _lJoursPres = ReturnJourneesPresList(sChaine.Substring(121, 7)),
                    _dDateEntUm = Utils.Parse2DateTimeOrDefault(sChaine.Substring(95, 8), Utils.DATE_DEB_DEFAUT),
                    _dDateSorUm = Utils.Parse2DateTimeOrDefault(sChaine.Substring(105, 8), Utils.DATE_FIN_DEFAUT),
                    _sMvtEnt = sChaine.Substring(103, 2),
                    _sMvtSor = sChaine.Substring(113, 2),
                    _lCdArr = InfosCdArr.Parse(sChaine.Substring(iTAILLE_FIXE + nbDiag * iTAILLE_INFOSDIAG, nbCdArr * iTAILLE_INFOSCDARR), iTAILLE_INFOSCDARR),
                    _ligne = count++
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }           
        }

        /// <summary>
        /// Position 0 maps to Monday through position 6 to Sunday, independent of DayOfWeek's
        /// numeric order, where Sunday is 0. Only the character '1' counts as present, so "1010000"
        /// gives [Monday, Wednesday]. The input needs at least seven characters or indexing throws
        /// IndexOutOfRangeException; extra characters are ignored.
        /// </summary>
        public static List<DayOfWeek> ReturnJourneesPresList(string sChaine)
        {
            List<DayOfWeek> lJoursPresLocal = new List<DayOfWeek>();

            for (int i = 0; i < 7; ++i)
            {
                switch (i)
                {
                    case 0:
                        if (sChaine[i] == '1') lJoursPresLocal.Add(DayOfWeek.Monday);
                        break;
                    case 1:
                        if (sChaine[i] == '1') lJoursPresLocal.Add(DayOfWeek.Tuesday);
                        break;
                    case 2:
                        if (sChaine[i] == '1') lJoursPresLocal.Add(DayOfWeek.Wednesday);
                        break;
                    case 3:
                        if (sChaine[i] == '1') lJoursPresLocal.Add(DayOfWeek.Thursday);
                        break;
                    case 4:
                        if (sChaine[i] == '1') lJoursPresLocal.Add(DayOfWeek.Friday);
                        break;
                    case 5:
                        if (sChaine[i] == '1') lJoursPresLocal.Add(DayOfWeek.Saturday);
                        break;
                    case 6:
                        if (sChaine[i] == '1') lJoursPresLocal.Add(DayOfWeek.Sunday);
                        break;
                }
            }

            return lJoursPresLocal;
        }

        /// <summary>
        /// Inverse of ReturnJourneesPresList: Convert.ToInt32 of each Contains result appends '1'
        /// or '0' in Monday-to-Sunday order, so [Wednesday, Monday] gives "1010000". A round trip
        /// turns any flag character other than '1' into '0', and duplicates in the list have no
        /// effect.
        /// </summary>
        public static string ReturnJourPresString(List<DayOfWeek> lJourPresCurr)
        {
            string sJourPres = string.Empty;

            sJourPres += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Monday));
            sJourPres += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Tuesday));
            sJourPres += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Wednesday));
            sJourPres += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Thursday));
            sJourPres += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Friday));
            sJourPres += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Saturday));
            sJourPres += Convert.ToInt32(lJourPresCurr.Contains(DayOfWeek.Sunday));

            return sJourPres;
        }

        public static void Init()
        {
            count = 1;
        }

        #endregion
    }
}
