/*
 * Holder pairing sequence and stay identifiers with a list of InfosCdArr; OlstCdArr starts null.
 */
using System.Collections.Generic;

namespace QUATEVIA.API.PP.SSR
{
    public class RefInfosCtrlCdArr
    {
        public string sNumSeqRHA;
        public int iNumSeqRHS;
        public string sNumSej;
        public string sTypeHosp;
        public List<InfosCdArr> OlstCdArr;
    }
}
