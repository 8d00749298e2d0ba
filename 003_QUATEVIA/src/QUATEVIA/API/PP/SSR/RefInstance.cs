using System;

namespace QUATEVIA.API.PP.SSR
{
    /// <summary>
    /// Semaine calendaire d'une date, comparée au n° de semaine des RHS.
    /// </summary>
    public class RefInstance
    {
        /// <summary>
        /// ISO week number of the date (nosem.dll gives YYYYWW, only WW is returned): 27/01/2012
        /// gives 4.
        /// </summary>
        public int getNumSemaine(DateTime dDate)
        {
            return commun.AppelDllExternes.CalculNumSem(dDate.Day.ToString("00") + dDate.Month.ToString("00") + dDate.Year.ToString("0000")) % 100;
        }
    }
}
