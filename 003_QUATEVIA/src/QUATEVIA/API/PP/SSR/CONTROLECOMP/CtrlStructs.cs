/*
 * Plain containers with public fields and no behavior that group the per-record values each kind
 * of check works on. Each one carries the RHA sequence number and the stay number as keys, and all
 * except RefInfosCohInter also carry the RHS sequence number.
 */
using System;
using System.Collections.Generic;

namespace QUATEVIA.API.PP.SSR.CONTROLECOMP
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
        public bool hospitBool;
        public bool bValide;
    }

    public class RefInfosCohSej
    {
        public string sNumSeqRHA;
        public int iNumSeqRHS;
        public string sNumSej;
        public string sNumAdmin;
        public int iNumSem;
        public string sAnnee;
        /// <summary>
        /// Same List&lt;DayOfWeek&gt; shape that InfosRHS.ReturnJourneesPresList returns; it stays
        /// null until it is assigned.
        /// </summary>
        public List<DayOfWeek> lJoursPres;
        public string sTypHosp;
        public string sMvtEnt;
        public string sMvtSor;
        public DateTime dDate_Ent_UM;
        public DateTime dDate_Sor_UM;
        public DateTime dDate_Sor_Sej;
        /// <summary>
        /// Declared long, matching the Int64 line numbers held by InfosRHS.Ligne and
        /// InfosTRA.iNumLigne.
        /// </summary>
        public long iLigne;
        public bool bDernierActeFinSej;
    }

    public class RefInfosCohInter
    {
        public string sNumSeqRHA;
        public string sNumSej;
        public string sNumANO;
        public bool bCRSexe;
        public bool bCRSS;
        public bool bCRDateN;
        public string sNumAdmin;
        public string sTypHosp;
        public DateTime dDate_Ent_Sej;
        public DateTime dDate_Sor_Sej;
        public string sCmd_BTDG;
        public int iNumSortSPE;
    }

    public class RefInfosCtrlCdArr
    {
        public string sNumSeqRHA;
        public int iNumSeqRHS;
        public string sNumSej;
        public string sTypeHosp;
        /// <summary>
        /// Holds entries shaped like InfosCdArr.Parse output; null until assigned, since the field
        /// has no initializer.
        /// </summary>
        public List<InfosCdArr> OlstCdArr;
    }
}
