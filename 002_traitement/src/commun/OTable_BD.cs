/*
 * Builds and holds one instance of each table helper type and exposes each one through a
 * read/write property. The constructor first calls OTabCreateBD, which creates every helper with
 * default arguments. It then replaces the export helper with one built from the two signature
 * strings, and the DatIm helper with a fresh instance. Calling OTabCreateBD again later rebuilds
 * all of them, so the export helper goes back to its parameterless form and loses the signatures.
 */
using System.Data.SqlClient;

namespace commun
{
    /// <summary>
    /// Classe représenant les interactions et interrogations des tables de la base de données agrafv2_ssr
    /// </summary>
    public class OTable_BD
    {
        /// <summary>
        /// Constructeur de la classe OTable_BD
        /// </summary>
        /// <param name="pSgnAppli"></param>
        /// <param name="pSgnCNAM"></param>
        /// <returns></returns>
        public OTable_BD(string pSgnAppli, string pSgnCNAM)
        {
            // OTabCreateBD must run first: it also assigns _ExpCurr and _DatimCurr, and the two
            // lines after it overwrite those with the export object that carries the signatures.
            OTabCreateBD();
            _ExpCurr = new OCommun_BD._Export(pSgnAppli, pSgnCNAM);
            _DatimCurr = new OCommun_BD._DatIm();
        }

        /// <summary>
        /// Création des tables nécessaires au programme de traitement
        /// </summary>
        public void OTabCreateBD()
        {
            _FmtCol = new OFmtCol();
            _HprCurr = new OHpr();
            _LegCurr = new OLeg();
            _ExpCurr = new OCommun_BD._Export();
            _RhaCurr = new ORha();
            _DatimCurr = new OCommun_BD._DatIm();
            _TransCurr = new OTra();
            _SHCurr = new OSta();
        }

        /// <summary>
        /// The fields are protected and every property setter replaces the instance without checks,
        /// so a caller can swap in its own helper.
        /// </summary>
        protected OFmtCol _FmtCol;
        public OFmtCol OFmtColCurr
        {
            get { return _FmtCol; }
            set { _FmtCol = value; }
        }

        protected OHpr _HprCurr;
        public OHpr OHprCurr
        {
            get { return _HprCurr; }
            set { _HprCurr = value; }
        }

        protected OCommun_BD._Export _ExpCurr;
        public OCommun_BD._Export OExpCurr
        {
            get { return _ExpCurr; }
            set { _ExpCurr = value; }
        }

        protected ORha _RhaCurr;
        public ORha ORhaCurr
        {
            get { return _RhaCurr; }
            set { _RhaCurr = value; }
        }

        protected OCommun_BD._DatIm _DatimCurr;
        public OCommun_BD._DatIm ODatimCurr
        {
            get { return _DatimCurr; }
            set { _DatimCurr = value; }
        }

        protected OSta _SHCurr;
        public OSta OStaCurr
        {
            get { return _SHCurr; }
            set { _SHCurr = value; }
        }

        protected OTra _TransCurr;
        public OTra OTraCurr
        {
            get { return _TransCurr; }
            set { _TransCurr = value; }
        }

        protected OLeg _LegCurr;
        public OLeg OLegCurr
        {
            get { return _LegCurr; }
            set { _LegCurr = value; }
        }
    }
}
