/*
 * Holder of public fields with no logic; DateTime fields hold DateTime.MinValue and strings hold
 * null until assigned.
 */
using System;

namespace QUATEVIA.API.PP.SSR
{
    public class RefInfosStabilite
    {
        public string sNumSeqRHA;
        public int iNumSeqRHS;
        public string sNumSej;
        public DateTime dDateNaiss;
        public string sTypeHosp;
        public string sAnnee;
        public string sSexe;
        public DateTime dDate_Ent_Sej;
        public DateTime dDate_Sor_Sej;
    }
}
