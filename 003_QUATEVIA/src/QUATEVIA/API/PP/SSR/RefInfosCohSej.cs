/*
 * Holder of public fields with no logic, whose types match InfosRHS properties of similar names;
 * lJoursPres starts null and the DateTime fields hold their default value.
 */
using System;
using System.Collections.Generic;

namespace QUATEVIA.API.PP.SSR
{
    public class RefInfosCohSej
    {
        public string sNumSeqRHA;
        public int iNumSeqRHS;
        public string sNumSej;
        public int iNumSem;
        public string sAnnee;
        public List<DayOfWeek> lJoursPres;
        public string sTypHosp;
        public string sMvtEnt;
        public string sMvtSor;
        public DateTime dDate_Ent_UM;
        public DateTime dDate_Sor_UM;
        public int iLigne;

    }
}
