/*
 * Plain public-field container grouping identifiers, birth date, hospitalisation type, year, sex
 * and stay dates, with no behaviour.
 */
using System;

namespace QUATEVIA.API.PP.SSR.FICHCOMP
{
    public class RefInfosStabilite
    {
        public string sNumSeqRHA;
        public int    iNumSeqRHS;
        public string sNumSej;
        public DateTime dDateNaiss;
        public string sTypeHosp;
        public string sAnnee;
        public string sSexe;
        public DateTime dDate_Ent_Sej;
        public DateTime dDate_Sor_Sej;
    }
}
