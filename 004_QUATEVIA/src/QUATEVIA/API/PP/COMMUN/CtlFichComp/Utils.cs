/*
 * Shared helpers for the FICHCOMP checks: date constants and a culture, a simple random draw of
 * distinct indexes, ddMMyyyy date parsing, the last day of a month period, and a string conversion
 * with a fallback. The parsing, period and conversion helpers catch any exception and return a
 * fallback value instead, so callers never see the failure itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CtlFichComp.COMMUN;

namespace QUATEVIA.API.PP.COMMUN.CtlFichComp
{
    public static class Utils
    {
        #region Constantes publiques
        public static string DATE_FORMAT = "dd/MM/yyyy";
        public static string DATE_FORMAT_4_TEXTFILE = "ddMMyyyy";
        /// <summary>
        /// Fallback bounds used in place of missing dates; LastDayOfPeriod returns the end value
        /// when it cannot build a date.
        /// </summary>
        public static DateTime DATE_DEB_DEFAUT = new DateTime(1880, 1, 1);
        public static DateTime DATE_FIN_DEFAUT = new DateTime(2099, 12, 31);
        public static CultureInfo DATE_PROVIDER = CultureInfo.InvariantCulture;
        #endregion


        #region random membre
        /// <summary>
        /// One generator shared by every TAS call, seeded with the millisecond part of the time the
        /// class is first used.
        /// </summary>
        private static Random random = new Random(DateTime.Now.Millisecond);
        #endregion

        #region méthodes publiques
        /// <summary>
        /// get une liste de nombres différents [0; TaillePopu[, son count() = TailleEchantillon
        /// TAS = Tirage Aléatoire Simple
        /// </summary>
        public static IEnumerable<int> TAS(int TailleEchan, int TaillePopu)
        {
            List<int> l_ListRandom = new List<int>();
            int i_NbOccurrence = TailleEchan;

            IEnumerable<int> lst_Liste = null;

            // A draw is made only when the population is larger than the sample; otherwise the
            // whole range 0..TaillePopu-1 is returned.
            if (TaillePopu > TailleEchan)
            {
                // With TailleEchan equal to 0, this loop never runs and the method returns null.
                while (i_NbOccurrence != 0)
                {
                    // Draws as many numbers as are still missing, and duplicates are removed by
                    // Distinct below. For example, TAS(3, 10) drawing 4, 7, 4 gives {4, 7}, so one
                    // more number is drawn on the next pass.
                    for (int i = 0; i < i_NbOccurrence; i++)
                    {
                        l_ListRandom.Add(random.Next(0, TaillePopu));
                    }

                    lst_Liste = l_ListRandom.Distinct().OrderBy(o => o);
                    i_NbOccurrence = TailleEchan - lst_Liste.Count();
                }
            }
            else
            {
                lst_Liste = Enumerable.Range(0, TaillePopu);
            }

            return lst_Liste;
        }

        /// <summary>
        /// parse une chaine en datetime
        /// </summary>
        /// <param name="default_datime">retourne cette date en cas d'échec</param>
        public static DateTime Parse2DateTimeOrDefault(string str2parse, DateTime default_datime)
        {
            try
            {
                // Reads ddMMyyyy by position: characters 0-1 are the day, 2-3 the month and 4-7
                // the year. A null, short, non-numeric or impossible value throws, and the default
                // is returned.
                return new DateTime(int.Parse(str2parse.Substring(4, 4)), int.Parse(str2parse.Substring(2, 2)), int.Parse(str2parse.Substring(0, 2)));
            }
            catch
            {
                return default_datime;
            }
        }

        /// <summary>
        /// get la date de fin de période selon l'année de l'enregistrement
        /// </summary>
        public static DateTime LastDayOfPeriod(int period, int year)
        {
            try
            {
                int d = 31, m = period;
                switch (period)
                {
                    case 1:
                    case 3:
                    case 5:
                    case 7:
                    case 8:
                    case 10:
                    case 12:
                        d = 31;
                        break;
                    case 4:
                    case 6:
                    case 9:
                    case 11:
                        d = 30;
                        break;
                    case 2:
                        // Period 2 gives 29 days in a leap year and 28 otherwise.
                        d = DateTime.IsLeapYear(year) ? 29 : 28;
                        break;
                    // Any period outside 1-12 gives month 12 and day 31, the last day of the year.
                    default:
                        m = 12;
                        break;
                }

                // A year outside the range DateTime accepts makes this constructor throw, and
                // DATE_FIN_DEFAUT is returned instead.
                return new DateTime(
                          year,
                          m,
                          d
                          );
            }
            catch
            {
                // on retourne la date théorique de fin de PMSI
                return Utils.DATE_FIN_DEFAUT;
            }
        }

        /// <summary>
        /// cast safe
        /// </summary>
        public static T SafeConvert<T>(String s, T defaultValue)
        {
            // Null or empty input returns the default without trying a conversion. For example,
            // SafeConvert<int>("ab", 99) fails inside ChangeType and also returns 99.
            if (String.IsNullOrEmpty(s)) return defaultValue;
            try
            {
                // Convert.ChangeType reads numbers and dates using the current culture.
                return (T)Convert.ChangeType(s, typeof(T));
            }
            catch
            {
                return defaultValue;
            }
        }
        #endregion
    }
}
