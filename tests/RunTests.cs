/*
 * Runs the whole processing chain on the testdata/run files without the main window. Preparer
 * builds a fresh working directory from the shipped sys, tables and doc folders, configures
 * Traitement_AgrafSSR, and loads and checks the UMs. Lancer then shows the UM box and runs the
 * processing, the complementary file checks, the backup and the export. A WinForms timer answers
 * every box: it validates the UM box without the copy and closes any other form, optionally
 * collecting its title. Tests read the export zip and its nested data.zip, or the logs, then
 * delete the directory the setting points to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Quatevia.Commun.ParametrageRepertoire;
using Quatevia.Commun.ParametrageRepertoire.Properties;
using traitement;
using Xunit;

namespace AgrafSsr.Tests
{
    // Le lancement comme OFrmPp.btLant_Click l'enchaîne, sur un dossier de travail neuf rempli comme
    // CopierRefVersNouveauRepertoire ; la boîte des UM (OGestionUM) est validée (Valider) sans changement.
    // Jeu tests/data/run : FINESS 999999001, 2013, M4 ; séjours 0000001 et 0000003 du même patient.
    public class RunTests
    {
        /// <summary>
        /// Folder of the test binaries. It holds the shipped sys, tables, doc and testdata folders
        /// and is the folder given to OConfig for the executable.
        /// </summary>
        static readonly string sExe = AppDomain.CurrentDomain.BaseDirectory;
        static string Donnee(string sNom) { return Path.Combine(sExe, "testdata", "run", sNom); }

        // L'utilisateur : Valider dans la boîte des UM (sans la copie), Fermer toute autre boîte (message).
        static Traitement_AgrafSSR Lancer(string sRhs, string sHosp, string sMed, string sMedAtu, string sOption, List<string> lsMessages = null)
        {
            // A hidden owner for the dialogs. The timer keeps ticking inside their modal loops,
            // and both are disposed after the run.
            using (var frm = new Form())
            using (var tm = new Timer { Interval = 100 })
            {
                tm.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != frm).ToList())
                    {
                        // The copy box is unchecked and Valider is clicked, so the bValidation
                        // assertion in Lancer holds.
                        if (f is traitement.GestionUM.OGestionUM)
                        {
                            ((CheckBox)f.Controls["cbCopieUM"]).Checked = false;
                            ((Button)f.Controls["btValider"]).PerformClick();
                        }
                        else
                        {
                            // lsMessages is optional; when null the title is not kept but the box
                            // is still closed.
                            lsMessages?.Add(f.Text);
                            f.Close();
                        }
                    }
                };
                tm.Start();
                return Lancer(frm, sRhs, sHosp, sMed, sMedAtu, sOption);
            }
        }

        // Le lancement jusqu'à la boîte des UM : références chargées, UM lues des RHS et contrôlées (GestionUM).
        static Traitement_AgrafSSR Preparer(string sRhs, string sHosp, string sUM, string sFinessRef = null)
        {
            // Each call gets a new GUID-named folder. Because the setting points there, tests
            // later delete it through Settings.Default.RepertoireTravail.
            string sW = Path.Combine(Path.GetTempPath(), "run_" + Guid.NewGuid().ToString("N"));
            foreach (string sDos in new[] { "sys", "tables", "doc" })
            {
                Directory.CreateDirectory(Path.Combine(sW, sDos));
                ParamRepertoire.CopierVersRepertoire(Path.Combine(sExe, sDos), Path.Combine(sW, sDos));
            }
            // The tables are copied a second time, to the root of the working directory.
            ParamRepertoire.CopierVersRepertoire(Path.Combine(sExe, "tables"), sW);
            Settings.Default.RepertoireTravail = sW;
            // Built after the setting points at sW. RefreshDossiers is called before any folder
            // path is used.
            var OCnfTt = new configuration.OConfig(Path.Combine(sExe, "AGRAF-SSR.exe"));
            OCnfTt.RefreshDossiers();
            GestionUM.GestionErr.InitialiserErr();

            // FINESS, year and quarter 4 make the key 999999001.2013.4 that names every output
            // file.
            var OTt = new Traitement_AgrafSSR { OCnfCurr = OCnfTt, sFiness = "999999001", sAnnee = "2013", sTrimestre = "4",
                sVersion = OCnfTt.RenvoiVersionLogiciel(), sSignApp = "sgnappli", sSignCNAM = "sgncnam" };
            OTt.MajParam();
            OTt.Initialise();
            OTt.sFicSejEnt = sRhs;
            OTt.sFicFctEnt = Donnee("rsf.txt");
            OTt.sFicHpfEnt = sHosp;
            OTt.sFicImportUMOri = sUM;
            OTt.sFichierReference = OCnfTt.sDirRef + "\\ref_autormed.txt";
            // sFinessRef lets a test supply its own FINESS reference in place of the shipped
            // finess.ref.
            OTt.sFichierReferenceFINESS = sFinessRef ?? OCnfTt.sDirRef + "\\finess.ref";
            OTt.InitialiseReference();
            OTt.InitialiseFINESSReference();

            // The same loading as in the window: UMs read from the RHS file become the reference
            // list checked by GestionUM.
            var OChUM = new ChargementUM.OChargeurUM();
            OChUM.AffecterConfiguration(OCnfTt);
            OChUM.AffecterCle(OTt.sFiness + "." + OTt.sAnnee + "." + OTt.sTrimestre);
            OChUM.AffecterFichierSejour(OTt.sFicSejEnt);
            OChUM.Charger();
            OTt.OCtrlUMCurr.lstUMRef = OChUM.RenvoiListeUM();
            OTt.GestionUM();
            // Writes lstUM in import format to sFicImportUMRtt before the box is shown.
            OTt.CreationFichierUMFmtImport(OTt.sFicImportUMRtt, OTt.lstUM);
            return OTt;
        }

        /// <summary>
        /// Builds the UM box on the lists Preparer left in OTt, with the backup paths taken from
        /// the configuration; it is not shown here.
        /// </summary>
        static traitement.GestionUM.OGestionUM BoiteUM(Traitement_AgrafSSR OTt)
        {
            return new traitement.GestionUM.OGestionUM { sFichierSauvegarde = OTt.OCnfCurr.sFicUMSvg, sFichierSauvegardeMnf = OTt.OCnfCurr.sFicUMSvgMnf,
                lstUMCurr = OTt.lstUM, lstAutorRef = OTt.lstAutorisationRef, lstFinessRef = OTt.lstFinessRef };
        }

        static Traitement_AgrafSSR Lancer(Form frm, string sRhs, string sHosp, string sMed, string sMedAtu, string sOption)
        {
            // The shipped um.txt is always the UM file for a full run.
            Traitement_AgrafSSR OTt = Preparer(sRhs, sHosp, Donnee("um.txt"));
            var OGrUMCurr = BoiteUM(OTt);
            OGrUMCurr.ShowDialog(frm);
            // The run stops here if the box was closed without validation.
            Assert.True(OGrUMCurr.bValidation);
            // Takes the list back from the box, which may have replaced it.
            OTt.lstUM = OGrUMCurr.lstUMCurr;
            OTt.CreationFichierIUM();

            OTt.Traitement();
            // The MED paths are set after Traitement and before CtlFichComp, which runs with the
            // chosen option.
            OTt.sFicMEDOri = sMed;
            OTt.sFicMEDATUOri = sMedAtu;
            OTt.CtlFichComp(sOption);
            OTt.Sauvegarde();
            OTt.Exportation();
            return OTt;
        }

        static string[] Lignes(ZipArchive oZip, string sExt)
        {
            // Reads the single entry whose name ends with sExt and splits it on CRLF or LF,
            // dropping empty lines. Single throws when zero or several entries match.
            using (var sr = new StreamReader(oZip.Entries.Single(e => e.Name.EndsWith(sExt)).Open()))
                return sr.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void LeLancementProduitLArchiveDExportEtLesRapports()
        {
            // Option 2 with no MEDATU file.
            Traitement_AgrafSSR OTt = Lancer(Donnee("rhs.txt"), Donnee("hospfact.txt"), Donnee("med.txt"), "", "2");

            // Le même patient (NIR, naissance, sexe) sur les séjours 1 et 3 : deux numéros anonymes.
            Assert.Equal(2, OTt.nbNumerosAnonymes);
            // Each log path is the assertion message, so a failure names the missing report.
            foreach (string sLog in new[] { OTt.sLogTtPrelSej, OTt.sLogCtlNumSej, OTt.sLogTtPrelFact, OTt.sLogTtPrelHosp,
                OTt.sLogCtlHpf, OTt.sLogAnoSej, OTt.sLogChainage, OTt.sLogAnoFact, OTt.sLogSeqSej, OTt.sLogDifGrp, OTt.sLogCtrlUM })
                Assert.True(File.Exists(sLog), sLog);
            string sExp = OTt.sFicExp;
            OTt.Dispose();

            // The export zip holds description.xml next to data.zip, which is opened as a nested
            // archive from its entry stream.
            using (var oZip = ZipFile.OpenRead(sExp))
            using (var oData = new ZipArchive(oZip.GetEntry("data.zip").Open()))
            {
                // Description de l'archive e-PMSI (ePOPArchive) à côté de data.zip.
                Assert.Contains("  <Finess>999999001</Finess>", Lignes(oZip, "description.xml"));
                string[] tsExt = { ".ano", ".sha", ".rsfa", ".ctlf", ".sig.datim.txt", ".rha", ".leg", ".sta", ".ium", ".med", ".medatu", ".medthrombo" };
                // Both name lists are sorted, so the check is on the exact set of twelve files
                // whatever their order in the archive.
                Assert.Equal(tsExt.Select(s => "999999001.2013.4" + s).OrderBy(s => s), oData.Entries.Select(e => e.Name).OrderBy(s => s));
                string[] tsAno = Lignes(oData, ".ano");
                Assert.Equal(3, tsAno.Length);
                Assert.Equal(tsAno[0].Substring(30, 17), tsAno[2].Substring(30, 17));
                Assert.NotEqual(tsAno[0].Substring(30, 17), tsAno[1].Substring(30, 17));
                // Identifiant de séjour (CalcIdSej, dates lues jj/mm/aaaa) : 5 chiffres, pas XXXXX.
                Assert.Matches("^[0-9]{5}$", tsAno[0].Substring(47, 5));
                // This data set yields 7 RHA lines and 2 IUM lines.
                Assert.Equal(7, Lignes(oData, ".rha").Length);
                Assert.Equal(2, Lignes(oData, ".ium").Length);
                // Option "2" : 9000001/9000002 restent MED, 9100001 part en ATU, 9200001 en THROMBO.
                Assert.Equal(new[] { "9000001", "9000002" }, Lignes(oData, ".med").Select(l => l.Substring(27, 9).Trim()));
                Assert.Equal("9100001", Lignes(oData, ".medatu").Single().Substring(27, 9).Trim());
                Assert.Equal("9200001", Lignes(oData, ".medthrombo").Single().Substring(27, 9).Trim());
            }
            Directory.Delete(Settings.Default.RepertoireTravail, true);
        }

        [Fact]
        public void LesUMGardentLeurDeclarationSSREtUneAutorisationInconnueResteAChoisir()
        {
            string sDir = Path.Combine(Path.GetTempPath(), "run_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            string sRef = Path.Combine(sDir, "finess.ref"), sUM = Path.Combine(sDir, "um.txt"), sRhs = Path.Combine(sDir, "rhs.txt");
            // Référentiel FINESS par année (sans 9999) ; l'UM 0001 est d'abord déclarée sous un FINESS étranger (A105, effacé).
            File.WriteAllLines(sRef, new[] { "Finess_PMSI;NoFinessEta;RaiSocEt;Ssr;Annee", "999999001;999999002;CENTRE SSR TEST;O;2013" });
            // The extra UM line comes before the lines of the shipped UM file.
            File.WriteAllLines(sUM, new[] { "0001999999102501C" }.Concat(File.ReadAllLines(Donnee("um.txt"))));
            Traitement_AgrafSSR OTt = Preparer(Donnee("rhs.txt"), Donnee("hospfact.txt"), sUM, sRef);
            // The UM takes its geographic FINESS from the reference, not from its own line.
            Assert.Equal("999999002", OTt.lstUM.Single(u => u.CodeUM == "0001").FinessGeographique);
            // Each Preparer call creates a new working directory, so this one is removed before
            // the next call.
            Directory.Delete(Settings.Default.RepertoireTravail, true);

            // Sans fichier d'UM ni sauvegarde, les UM viennent des RHS : l'autorisation 599 (UM 0001) est hors référence.
            string[] tsRhs = File.ReadAllLines(Donnee("rhs.txt"));
            // Overwrites positions 132 to 134 of the first line: 132 characters are kept, "599" is
            // inserted, and the line resumes at 135.
            tsRhs[0] = tsRhs[0].Substring(0, 132) + "599" + tsRhs[0].Substring(135);
            File.WriteAllLines(sRhs, tsRhs);
            var OGrUM = BoiteUM(Preparer(sRhs, Donnee("hospfact.txt"), ""));
            string[] tsAutor = null;
            using (var frm = new Form())
            using (var tm = new Timer { Interval = 100 })
            {
                // The first tick reads the Autorisations column and closes the box, so ShowDialog
                // returns.
                tm.Tick += (s, e) =>
                {
                    tsAutor = ((DataGridView)OGrUM.Controls["dgvGestionUM"]).Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Autorisations"].Value.ToString()).ToArray();
                    OGrUM.Close();
                };
                tm.Start();
                OGrUM.ShowDialog(frm);
            }
            // The unknown autorisation shows as an empty cell, while the other UM keeps its label.
            Assert.Equal(new[] { "", "SSR affections de l appareil locomoteur" }, tsAutor);
            Directory.Delete(Settings.Default.RepertoireTravail, true);
            Directory.Delete(sDir, true);
        }

        [Fact]
        public void UnFichierDeRHSVideArreteLeTraitementSurLErreurDeConversion()
        {
            // Le contrôle de format échoue avant d'écrire ses journaux : le rapport manque, l'erreur et sa cause restent.
            string sRhs = Path.GetTempFileName();
            Exception ex = Assert.ThrowsAny<Exception>(() => Lancer(sRhs, Donnee("hospfact.txt"), "", "", "1"));
            // The outer message is the converter's; the inner exception names the ANSI preliminary
            // step.
            Assert.Contains("Aucun enregistement dans le fichier d'entrée", ex.Message);
            Assert.Contains("Traitement préliminaire ANSI", ex.InnerException.Message);
            // Preparer had already set the working directory, so it is removed even though the run
            // failed.
            Directory.Delete(Settings.Default.RepertoireTravail, true);
            File.Delete(sRhs);
        }

        [Fact]
        public void UneErreurDeFormatEtLesDoublonsDuChainageSontComptesEtLeMEDATUVientDeSonFichier()
        {
            string sDir = Path.Combine(Path.GetTempPath(), "run_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            string sRhs = Path.Combine(sDir, "rhs.txt"), sHosp = Path.Combine(sDir, "hospfact.txt");
            // RHS : une ligne au caractère illicite, une coupée à 100 caractères ; un 4e séjour sous le n° administratif 000000002.
            string[] tsRhs = File.ReadAllLines(Donnee("rhs.txt"));
            // Appends three lines: one with M*7 in place of M07, a copy cut to 100 characters, and
            // a copy of the seventh line with its stay and administrative numbers replaced.
            File.WriteAllLines(sRhs, tsRhs.Concat(new[] { tsRhs[1].Replace("M07", "M*7"), tsRhs[2].Substring(0, 100), tsRhs[6].Replace("0000003ADM0003  ", "0000004000000002") }));
            // HOSP-FACT : l'entrée 000000001 sous deux n° administratifs, 000000002 sous deux entrées.
            File.WriteAllLines(sHosp, File.ReadAllLines(Donnee("hospfact.txt")).Concat(new[] { "ADM0003             000000001", "000000002           000000009" }));
            var lsMessages = new List<string>();

            Traitement_AgrafSSR OTt = Lancer(sRhs, sHosp, Donnee("med.txt"), Donnee("medatu.txt"), "3", lsMessages);

            // The two errors are the illicit character and the cut line; the cut line is logged as
            // an invalid length.
            Assert.Equal(2, OTt.lNbErrRHS);
            Assert.Contains("[LONGUEUR INVALIDE]", File.ReadAllText(OTt.sLogTtPrelSej));
            // Exactly one box, ATTENTION, appears during the whole run.
            Assert.Equal(new[] { "ATTENTION" }, lsMessages);
            Assert.Contains("plusieurs N° de séjour SSR : 1", File.ReadAllText(OTt.sLogCtlNumSej));
            // Doublons supprimés de HOSP_FACT, puis n° administratifs du PMSI absents de HOSP-FACT
            // (requêtes à table dérivée) et n° d'entrée des RSF absents de HOSP-FACT.
            Assert.Equal(new[] { "[ENTREE_DBL];000000001;", "[ADMIN_DBL];000000002;", "[ADMIN_PMSI_PAS_HF];000000001;",
                "[ADMIN_PMSI_PAS_HF];000000002;", "[ENTREE_RSF_PAS_HF];000000001;", "[ENTREE_RSF_PAS_HF];000000002;" },
                File.ReadAllLines(OTt.sLogCtlHpfErr));
            string sExp = OTt.sFicExp;
            OTt.Dispose();
            using (var oZip = ZipFile.OpenRead(sExp))
            using (var oData = new ZipArchive(oZip.GetEntry("data.zip").Open()))
            {
                // Seule l'entrée 000000003 reste chaînée à un RSF ; le MEDATU est celui du fichier ATU.
                Assert.Equal(new[] { "0000003A", "0000003B" }, Lignes(oData, ".rsfa").Select(l => l.Substring(0, 8)));
                // With option 3 and a MEDATU file, the single medatu line is the one for 9100002
                // from medatu.txt.
                Assert.Equal("9100002", Lignes(oData, ".medatu").Single().Substring(27, 9).Trim());
            }
            Directory.Delete(Settings.Default.RepertoireTravail, true);
            Directory.Delete(sDir, true);
        }
    }
}
