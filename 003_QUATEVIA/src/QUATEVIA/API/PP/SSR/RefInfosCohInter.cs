/*
 * Holder of public fields with no logic; nothing is set or checked here, so string fields start
 * null.
 */
using System;

namespace QUATEVIA.API.PP.SSR
{
    public class RefInfosCohInter
    {
        public string sNumSeqRHA;
        public string sNumSej;
        public string sNumANO;
        public string sNumAdmin;
        public string sTypHosp;
        public DateTime dDate_Ent_Sej;
        public DateTime dDate_Sor_Sej;
    }
}
