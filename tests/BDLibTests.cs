using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using QUATEVIA.API.PP.UTILS.BD;
using Xunit;

namespace AgrafSsr.Tests
{
    // The chaining database as OGestAdmin.CreaHOSP_REF / CreaFACT_REF build it, through BDLib and the
    // Jet stand-in (stubs/OleDb). The SQL strings are OGestAdmin's, as written there.
    public class BDLibTests : IDisposable
    {
        private static readonly string sData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testdata");
        private readonly string sDir = Path.Combine(Path.GetTempPath(), "bdlib" + Guid.NewGuid().ToString("N"));
        private readonly string sWks, sCnx;

        public BDLibTests()
        {
            sWks = Path.Combine(sDir, "wks");
            Directory.CreateDirectory(sWks);
            foreach (string sFic in Directory.GetFiles(Path.Combine(sData, "bd")))
                File.Copy(sFic, Path.Combine(sWks, Path.GetFileName(sFic)));
            File.Copy(Path.Combine(sData, "install/sys/bd/agraf-ssr.mdb"), Path.Combine(sDir, "agraf-ssr.mdb"));
            sCnx = @"Provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + sDir + @"\agraf-ssr.mdb";
        }

        public void Dispose() { Directory.Delete(sDir, true); }

        // As OGestAdmin.ImporterFichier: schema.ini = "[file name]" + the .sch of the install data.
        private void Importer(BDLib LogBase, string sFic, string sSch, string sTable)
        {
            File.WriteAllText(Path.Combine(sWks, "schema.ini"), "[" + sFic + "]" + Environment.NewLine
                + File.ReadAllText(Path.Combine(sData, "install/sys/ref/" + sSch)));
            LogBase.ImporterFichier(sWks + @"\" + sFic, sTable, 1);
        }

        // As OGestAdmin: reader on one connection; for each row, SupprimerHospFact's "?" delete on another.
        private List<string> Lire(string sRequete, string sColonne, string sSuppr = null)
        {
            var lRes = new List<string>();
            OleDbConnection MaCnx = new OleDbConnection(sCnx);
            OleDbCommand MaReqSql = new OleDbCommand(sRequete, MaCnx);
            try
            {
                MaCnx.Open();
                OleDbDataReader ResReq = MaReqSql.ExecuteReader();
                while (ResReq.Read())
                {
                    lRes.Add(ResReq[sColonne].ToString());
                    if (sSuppr == null) continue;
                    OleDbConnection CnxSuppr = new OleDbConnection(sCnx);
                    OleDbCommand ReqSuppr = new OleDbCommand(sSuppr, CnxSuppr);
                    ReqSuppr.Parameters.AddWithValue("?", ResReq[sColonne].ToString().Trim());
                    CnxSuppr.Open();
                    ReqSuppr.ExecuteNonQuery();
                    CnxSuppr.Dispose();
                }
                ResReq.Close();
            }
            finally
            {
                MaReqSql.Dispose();
                MaCnx.Dispose();
            }
            lRes.Sort(StringComparer.Ordinal);
            return lRes;
        }

        private List<string> Colonne(DataTable dt, string sColonne)
        {
            return dt.Rows.Cast<DataRow>().Select(r => r[sColonne].ToString()).OrderBy(s => s, StringComparer.Ordinal).ToList();
        }

        private BDLib CreaHOSP_REF()
        {
            BDLib LogBase = new BDLib(sCnx);
            Assert.Equal(-1, LogBase.doREQ_ACT("DROP TABLE HOSP_PMSI"));
            LogBase.doREQ_ACT("DROP TABLE SRHAB_REF");
            Importer(LogBase, "hosppmsi.$$$.srt.txt", "hosp_pmsi.sch", "HOSP_PMSI");
            Importer(LogBase, "srhab.tmp.txt", "srhab.sch", "SRHAB_REF");
            LogBase.doREQ_ACT("UPDATE HOSP_PMSI SET NUMSEJ = TRIM(NUMSEJ)");
            LogBase.doREQ_ACT("UPDATE HOSP_PMSI SET NUMADMIN = TRIM(NUMADMIN)");
            LogBase.doREQ_ACT("UPDATE SRHAB_REF SET NUMSEJ = TRIM(NUMSEJ)");
            LogBase.doREQ_ACT("CREATE INDEX IDXNS ON SRHAB_REF(NUMSEJ)");
            LogBase.doREQ_ACT("CREATE INDEX IDXNS1 ON HOSP_PMSI(NUMSEJ)");
            LogBase.doREQ_ACT("CREATE INDEX IDXNA ON HOSP_PMSI(NUMADMIN)");
            LogBase.doREQ_ACT("DELETE * FROM HOSP_PMSI WHERE NUMSEJ IN (SELECT HOSP_PMSI.NUMSEJ FROM HOSP_PMSI LEFT JOIN SRHAB_REF ON HOSP_PMSI.NUMSEJ = SRHAB_REF.NUMSEJ WHERE (((SRHAB_REF.NUMSEQ) Is Null)))");
            return LogBase;
        }

        [Fact]
        public void CreaHOSP_REF_GardeLesSejoursDeSRHABEtTrouveLesDoublons()
        {
            BDLib LogBase = CreaHOSP_REF();

            // Stay 0000009 has no SRHAB_REF row: deleted.
            Assert.Equal(new[] { "0000001", "0000002", "0000003", "0000004", "0000004", "0000005" },
                Colonne(LogBase.doREQ_SEL_DT("SELECT NUMSEJ FROM HOSP_PMSI", "T"), "NUMSEJ"));
            Assert.Equal(new[] { "A002" }, Lire(@"SELECT NUMADMIN " + "FROM (SELECT DISTINCT NUMADMIN, NUMSEJ FROM HOSP_PMSI WHERE NUMADMIN <> '') " + "GROUP BY NUMADMIN HAVING COUNT(*)>1", "NUMADMIN"));
            Assert.Equal(new[] { "0000004" }, Lire(@"SELECT NUMSEJ " + "FROM (SELECT DISTINCT NUMSEJ, NUMADMIN FROM HOSP_PMSI) " + "GROUP BY NUMSEJ HAVING COUNT(*)>1", "NUMSEJ"));
            // A blank admin number is imported as Null, as Jet's text driver does.
            Assert.Equal(new[] { "0000005" }, Lire(@"SELECT NUMSEJ FROM HOSP_PMSI " + "WHERE NUMADMIN IS NULL OR NUMADMIN = ''", "NUMSEJ"));

            DataTable dt = LogBase.doREQ_SEL_DT(@"SELECT HOSP_PMSI.NUMSEJ,HOSP_PMSI.NUMADMIN, SRHAB_REF.NUMSEQ FROM HOSP_PMSI, SRHAB_REF WHERE HOSP_PMSI.NUMSEJ = SRHAB_REF.NUMSEJ", "DTTEMP");
            Assert.Equal("DTTEMP", dt.TableName);
            Assert.Equal("0000011", dt.Select("NUMSEJ = '0000001'").Single()["NUMSEQ"]);
            Assert.Equal(new[] { "A004", "A005" }, Colonne(LogBase.doREQ_SEL_DT(@"SELECT NUMADMIN FROM HOSP_PMSI WHERE NUMSEJ IN (SELECT NUMSEJ FROM (SELECT DISTINCT NUMSEJ, NUMADMIN FROM HOSP_PMSI) GROUP BY NUMSEJ HAVING COUNT(*)>1)", "DTTEMP"), "NUMADMIN"));
        }

        [Fact]
        public void CreaFACT_REF_SupprimeLesFacturesSansSejourEtLesDoublons()
        {
            BDLib LogBase = CreaHOSP_REF();
            LogBase.doREQ_ACT("DROP TABLE HOSP_FACT");
            LogBase.doREQ_ACT("DROP TABLE FACT_REF");
            Importer(LogBase, "hosp_fact.$$$.txt", "hosp_fact.sch", "HOSP_FACT");
            Importer(LogBase, "fact_ref.tmp.txt", "hosp_fact.sch", "FACT_REF");
            LogBase.doREQ_ACT("UPDATE HOSP_FACT SET NUMADMIN = TRIM(NUMADMIN)");
            LogBase.doREQ_ACT("UPDATE HOSP_FACT SET NUMENTREE = TRIM(NUMENTREE)");
            LogBase.doREQ_ACT("CREATE INDEX IDXNA ON HOSP_FACT(NUMADMIN)");
            LogBase.doREQ_ACT("CREATE INDEX IDXNE ON HOSP_FACT(NUMENTREE)");
            LogBase.doREQ_ACT("UPDATE FACT_REF SET NUMENTREE = TRIM(NUMENTREE)");
            LogBase.doREQ_ACT("DELETE * FROM HOSP_FACT WHERE NUMADMIN  IN (SELECT HOSP_FACT.NUMADMIN FROM HOSP_FACT LEFT JOIN HOSP_PMSI ON HOSP_PMSI.NUMADMIN = HOSP_FACT.NUMADMIN WHERE (((HOSP_PMSI.NUMSEJ) Is Null)))");

            // A009 (stay deleted from HOSP_PMSI) is gone; E00000004 has two admin numbers, then A001 two entries.
            Assert.Equal(new[] { "E00000004" }, Lire(@"SELECT NUMENTREE " + @"FROM (SELECT DISTINCT NUMENTREE, NUMADMIN FROM HOSP_FACT) " + @"GROUP BY NUMENTREE HAVING COUNT(*)>1", "NUMENTREE", "DELETE * FROM HOSP_FACT WHERE TRIM(NUMENTREE) = ?"));
            Assert.Equal(new[] { "A001" }, Lire(@"SELECT NUMADMIN " + @"FROM (SELECT DISTINCT NUMADMIN, NUMENTREE FROM HOSP_FACT) " + @"GROUP BY NUMADMIN HAVING COUNT(*)>1", "NUMADMIN", "DELETE * FROM HOSP_FACT WHERE NUMADMIN = ?"));
            DataTable dt = LogBase.doREQ_SEL_DT("SELECT NUMADMIN,NUMENTREE FROM HOSP_FACT", "DTTEMP");
            Assert.Equal("A002 E00000002", string.Join("|", dt.Rows.Cast<DataRow>().Select(r => r["NUMADMIN"] + " " + r["NUMENTREE"])));

            // OGestAdmin:442 and 456 name HOSP_PMSI outside the derived table that reads it: Jet
            // knows the derived table by that name.
            Assert.Equal(new[] { "", "A001", "A004", "A005" }, Lire("SELECT NUMADMIN FROM (SELECT DISTINCT NUMADMIN FROM HOSP_PMSI,SRHAB_REF WHERE HOSP_PMSI.NUMSEJ = SRHAB_REF.NUMSEJ) WHERE NOT EXISTS(SELECT NUMADMIN FROM HOSP_FACT WHERE HOSP_FACT.NUMADMIN = HOSP_PMSI.NUMADMIN)", "NUMADMIN"));
            Assert.Equal(new[] { "A001" }, Lire("SELECT NUMADMIN FROM (SELECT DISTINCT NUMADMIN FROM HOSP_PMSI,SRHAB_REF WHERE HOSP_PMSI.NUMSEJ = SRHAB_REF.NUMSEJ AND SRHAB_REF.TYPSEJ IN ('1','2')) WHERE NOT EXISTS(SELECT NUMADMIN FROM HOSP_FACT WHERE HOSP_FACT.NUMADMIN = HOSP_PMSI.NUMADMIN)", "NUMADMIN"));
            Assert.Throws<OleDbException>(() => Lire("SELECT NUMADMIN FROM HOSP_FACT WHERE INCONNU = 1", "NUMADMIN"));

            Assert.Equal(new[] { "E00000001", "E00000003" }, Lire(@"SELECT FACT_REF.NUMENTREE " + @"FROM FACT_REF LEFT JOIN HOSP_FACT ON HOSP_FACT.NUMENTREE = FACT_REF.NUMENTREE " + @"WHERE HOSP_FACT.NUMENTREE Is Null", "NUMENTREE"));
            Assert.Equal(new[] { "E00000002" }, Lire(@"SELECT HOSP_FACT.NUMENTREE " + "FROM HOSP_FACT LEFT JOIN FACT_REF ON HOSP_FACT.NUMENTREE = FACT_REF.NUMENTREE " + "WHERE FACT_REF.NUMENTREE Is Null", "NUMENTREE"));
        }
    }
}
