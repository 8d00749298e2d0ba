/*
 * Drives the main window OFrmPp and several processing classes as a first start on a fresh machine
 * would. Each test runs inside a Session, which points the working-directory setting at a missing
 * folder and XDG_CONFIG_HOME at a per-test folder. A WinForms timer in Session closes every other
 * form that appears and records its title, so tests check the list of message box titles instead
 * of blocking on them. Private fields and handlers of OFrmPp are reached by reflection through
 * Champ and Appel. Dispose closes all open forms and restores the setting and the environment
 * variable. Some tests skip the window: they build OConfig with Config, or write fixed-width
 * inputs with Ligne into a folder that Dossier clears for each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AGRAF_SSR;
using Quatevia.Commun.ParametrageRepertoire;
using Xunit;
using Reglages = Quatevia.Commun.ParametrageRepertoire.Properties.Settings;

namespace AgrafSsr.Tests
{
    /// <summary>
    /// The settings and XDG_CONFIG_HOME are process-wide, so each test depends on Session putting
    /// them back before the next one starts.
    /// </summary>
    public class DemarrageTests
    {
        // Poste neuf : RepertoireTravail désigne un dossier absent, ApplicationData (XDG_CONFIG_HOME) est
        // un dossier d'essai. Les boîtes de message sont fermées et leur titre noté ; les réglages et
        // l'environnement sont rendus à la fin. Le dossier d'installation est out/ (voir test.sh).
        sealed class Session : IDisposable
        {
            /// <summary>
            /// Titles of the forms the timer closed, in closing order. Tests compare this with an
            /// exact list, so any unexpected box makes them fail.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            public readonly string Base;
            /// <summary>
            /// Field initializers run before the constructor body, so this holds the value from
            /// before the test changed it, and Dispose can restore it.
            /// </summary>
            readonly string sRepAvant = Reglages.Default.RepertoireTravail;
            /// <summary>
            /// May be null when the variable was unset; passing null back in Dispose removes the
            /// variable again.
            /// </summary>
            readonly string sXdgAvant = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            /// <summary>
            /// Ticks on the UI thread every 200 ms. A modal message box runs its own message loop,
            /// so the tick still fires while the code under test waits on the box.
            /// </summary>
            readonly Timer tmMessage = new Timer { Interval = 200 };
            public OFrmPp Frm;
            /// <summary>
            /// When null, the ?? false sends every form other than OFrmPp and FrmParam to the
            /// default handling: record the title, then close.
            /// </summary>
            public Func<Form, bool> Reponse;     // rend vrai pour une boîte qu'il a traitée lui-même

            /// <summary>
            /// CallerMemberName supplies the calling test's name, so a plain new Session() works in
            /// that test's own folder.
            /// </summary>
            public Session([CallerMemberName] string sNom = "")
            {
                Base = Dossier(sNom);
                tmMessage.Tick += (s, e) =>
                {
                    // ToList takes a snapshot because Close removes forms from
                    // Application.OpenForms during the loop. OFrmPp and FrmParam stay open because
                    // tests inspect them; a first start shows FrmParam.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !(f is OFrmPp) && !(f is FrmParam) && !(Reponse?.Invoke(f) ?? false)).ToList())
                    {
                        Messages.Add(f.Text);
                        f.Close();
                    }
                };
                tmMessage.Start();
                // W assumes the application creates QUATEVIA/AGRAF_SSR under this folder once
                // ApplicationData resolves here.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Base);
                // Session never creates the "absent" subfolder, so the window finds a missing
                // working directory.
                Reglages.Default.RepertoireTravail = Path.Combine(Base, "absent");
            }

            /// <summary>
            /// Expected working directory after a first start. It is also used as a ready-made
            /// directory by Config.
            /// </summary>
            public string W => Path.Combine(Base, "QUATEVIA", "AGRAF_SSR");

            /// <summary>
            /// Show returns after the form's Load handler has run, so assertions can follow at
            /// once. The instance is kept in Frm, where Champ and Appel find it.
            /// </summary>
            public OFrmPp Demarrer()
            {
                Frm = new OFrmPp();
                Frm.Show();
                return Frm;
            }

            // Répertoire de travail avec sys\ seul, pour les traitements qui ne passent pas par la fenêtre.
            public configuration.OConfig Config()
            {
                // Only sys is created. The setting is changed before OConfig is built, and Dispose
                // undoes the change.
                Directory.CreateDirectory(Path.Combine(W, "sys"));
                Reglages.Default.RepertoireTravail = W;
                return new configuration.OConfig(Application.ExecutablePath);
            }

            /// <summary>
            /// Reads a private instance field of the current Frm. A wrong name makes GetField
            /// return null, so the call throws NullReferenceException; a wrong T throws
            /// InvalidCastException.
            /// </summary>
            public T Champ<T>(string sNom) => (T)typeof(OFrmPp).GetField(sNom, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Frm);

            public object Appel(string sNom, params object[] tArgs)
            {
                // Reflection wraps exceptions raised by the target. Rethrowing the inner one lets
                // tests assert on the method's own exception and message.
                try { return typeof(OFrmPp).GetMethod(sNom, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Frm, tArgs); }
                catch (TargetInvocationException ex) { throw ex.InnerException; }
            }

            public void Dispose()
            {
                // Forms are closed first, including OFrmPp. The timer is disposed next so it
                // cannot act on a later test's forms. Only after that are the environment and the
                // setting restored, and Save writes the restored value to disk.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    f.Close();
                tmMessage.Dispose();
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", sXdgAvant);
                Reglages.Default.RepertoireTravail = sRepAvant;
                Reglages.Default.Save();
            }
        }

        /// <summary>
        /// A first start must raise no box and keep the window open with FrmParam shown. It must
        /// also move the setting from the missing folder to the profile folder and copy the
        /// reference files there.
        /// </summary>
        [Fact]
        public void PremierDemarrageRemplitLeRepertoireEtChargeLaFenetre()
        {
            using (var s = new Session())
            {
                OFrmPp frm = s.Demarrer();

                Assert.Empty(s.Messages);
                Assert.True(frm.Visible && !frm.IsDisposed);
                Assert.Contains(Application.OpenForms.Cast<Form>(), f => f is FrmParam);
                // The expected value uses backslash separators, unlike W, so this checks the exact
                // string the window stores.
                Assert.Equal(s.Base + "\\QUATEVIA\\AGRAF_SSR", Reglages.Default.RepertoireTravail);
                // Each relative name is the assertion message, so a failure names the missing
                // file. caracrrf.tab is expected both under tables and at the root.
                foreach (string sFic in new[] { "sys/ref/finess.ref", "sys/bd/agraf-ssr.mdb", "tables/caracrrf.tab", "caracrrf.tab", "doc/agraf-ssr.pdf" })
                    Assert.True(File.Exists(Path.Combine(s.W, sFic)), sFic);
                Assert.Equal("AGRAF-SSR 1.0.0", frm.Text);
                ComboBox cbAnnee = s.Champ<ComboBox>("cbAnnee"), cbPeriode = s.Champ<ComboBox>("cbPeriode");
                // The count is the current year plus one minus 2010, while the first entry is
                // 2011. With a current year of 2013 the list would hold 4 entries.
                Assert.Equal(DateTime.Now.Year + 1 - 2010, cbAnnee.Items.Count);
                Assert.Equal("2011", cbAnnee.Items[0]);
                // Index 0 is M2 and index 6 is the test period M0; the 2011 period test relies on
                // both indexes.
                Assert.Equal(7, cbPeriode.Items.Count);
                Assert.Equal("Période de test (M0)", cbPeriode.Items[6]);
                // The .sig file is read by a relative path, so it resolves against the current
                // directory. sSignature must appear in it as the signature attribute.
                Assert.Contains("signature=\"" + s.Champ<string>("sSignature") + "\"", File.ReadAllText("sys/agraf-ssr.sig"));
            }
        }

        /// <summary>
        /// An empty file named QUATEVIA takes the place of the profile folder, so creating that
        /// folder fails in the constructor. Exactly one Avertissement box is expected, and Dispose
        /// must succeed on the half-built window.
        /// </summary>
        [Fact]
        public void UnProfilQuiNePeutEtreCreeEstSignaleEtLaFenetreSeLibere()
        {
            using (var s = new Session())
            {
                File.WriteAllText(Path.Combine(s.Base, "QUATEVIA"), "");     // un fichier à la place du dossier du profil
                // The window is never shown, so only the constructor runs. The timer closes the
                // box it raises because the box's modal loop keeps ticking.
                var frm = new OFrmPp();                                      // échec avant OCnfTt et OGstTt
                frm.Dispose();
                Assert.Equal(new[] { "Avertissement" }, s.Messages);
            }
        }

        /// <summary>
        /// The upload handler gets a prepared export file and a filled login box. The file must
        /// arrive unchanged under outbox/demarrage, which matches the text the test types into each
        /// login box.
        /// </summary>
        [Fact]
        public void LEnvoiEPMSIDeposeLePanierDansLeDossierDeEpopClientCfg()
        {
            using (var s = new Session())
            {
                s.Demarrer();
                string sExp = Path.Combine(s.Base, "999999001.2013.4.ano_rha_rsfa.zip"), sDepot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "outbox", "demarrage");
                File.WriteAllText(sExp, "zip");
                // Sets the private export path directly, so the upload runs without a processing
                // run having produced a file.
                typeof(OFrmPp).GetField("sFicExport", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(s.Frm, sExp);
                // Only the EPMSILoginForm is handled here. Returning false for any other form
                // leaves it to be recorded and closed, which Assert.Empty then rejects.
                s.Reponse = f =>
                {
                    if (!(f is Quatevia.ePOP3.Interface.Client.EPMSILoginForm)) return false;
                    foreach (TextBox tb in f.Controls.OfType<TextBox>()) tb.Text = "demarrage";
                    // BeginInvoke defers the OK click until this tick has returned. The login
                    // box's own modal loop then processes the click.
                    f.BeginInvoke((Action)(() => f.Controls.OfType<Button>().First().PerformClick()));     // OK
                    return true;
                };
                // Calls the private click handler with the window as sender, as a real button
                // click would.
                s.Appel("btEnvoiEPop_Click", s.Frm, EventArgs.Empty);
                Assert.Empty(s.Messages);
                Assert.Equal("zip", File.ReadAllText(Path.Combine(sDepot, Path.GetFileName(sExp))));     // Outbox=outbox lu par LoadFromFile
                // Removes the outbox folder so the deposited file does not remain for a later run.
                Directory.Delete(sDepot, true);
            }
        }

        /// <summary>
        /// A MED path typed into the box, without the browse button, must be kept both in the
        /// sFicMED field and in the FichierMED ini variable.
        /// </summary>
        [Fact]
        public void UnCheminMEDSaisiEstCeluiQueLeLancementRetient()
        {
            using (var s = new Session())
            {
                s.Demarrer();
                // The input files come from testdata/run next to the test binaries.
                string sRun = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testdata", "run");
                s.Champ<TextBox>("ztPathRhs").Text = Path.Combine(sRun, "rhs.txt");
                s.Champ<TextBox>("ztPathRsf").Text = Path.Combine(sRun, "rsf.txt");
                s.Champ<TextBox>("tbFicMED").Text = Path.Combine(sRun, "med.txt");     // saisi, sans le bouton
                s.Appel("btLant_Click", s.Frm, EventArgs.Empty);                        // arrêté à la boîte des UM, fermée
                Assert.Equal(Path.Combine(sRun, "med.txt"), s.Champ<string>("sFicMED"));
                Assert.Equal(Path.Combine(sRun, "med.txt"), s.Champ<configuration.OGestionInterface>("OGstTt").RenvoiVariableIni("FichierMED"));
            }
        }

        /// <summary>
        /// Once StatutMED is 1 and the window is reopened, the MED group starts collapsed, so the
        /// window is shorter by the group's height. A click on the header restores the full height.
        /// </summary>
        [Fact]
        public void LeGroupeMEDRestitueRepliRaccourcitLaFenetreEtUnClicLaRendEntiere()
        {
            using (var s = new Session())
            {
                OFrmPp frm = s.Demarrer();
                // Both heights come from the first window, where the group is expanded. The
                // expected collapsed height is therefore iHauteur - iGroupe.
                int iHauteur = frm.Height, iGroupe = s.Champ<Quatevia.Windows.Forms.XPGroupBox>("xpGroupBox1").HeightXPGroup;
                s.Champ<configuration.OGestionInterface>("OGstTt").EcritVariableIni("StatutMED", "1");     // écrit par Lancement, groupe replié
                // A new window reads StatutMED again. Demarrer replaces Frm, so Champ now reads
                // from the new instance.
                frm.Close();
                frm = s.Demarrer();
                var gb = s.Champ<Quatevia.Windows.Forms.XPGroupBox>("xpGroupBox1");
                Assert.Equal(iHauteur - iGroupe, frm.Height);
                // The cursor is also placed on the header, besides the coordinates in the event
                // arguments, so the click lands on the header whichever position the control
                // reads.
                Cursor.Position = gb.PointToScreen(new System.Drawing.Point(10, 5));     // clic sur l'en-tête
                // OnMouseUp is protected, so reflection on Control raises the mouse-up a left
                // click at (10, 5) would deliver.
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gb, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 5, 0) });
                Assert.Equal(iHauteur, frm.Height);
            }
        }

        // Ligne de iLg espaces, les valeurs posées à leur position.
        static string Ligne(int iLg, params (int, string)[] tChamps)
        {
            // Positions are zero-based. CopyTo throws ArgumentOutOfRangeException when a value
            // would run past iLg. For example, Ligne(5, (1, "ab")) gives " ab  ".
            char[] t = new string(' ', iLg).ToCharArray();
            foreach (var (iPos, sVal) in tChamps)
                sVal.CopyTo(0, t, iPos, sVal.Length);
            return new string(t);
        }

        /// <summary>
        /// Deletes and recreates testrun/&lt;name&gt; beside the test binaries, so every caller
        /// starts from an empty folder named after its test.
        /// </summary>
        static string Dossier([CallerMemberName] string sNom = "")
        {
            string sDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testrun", sNom);
            if (Directory.Exists(sDir))
                Directory.Delete(sDir, true);
            Directory.CreateDirectory(sDir);
            return sDir;
        }

        /// <summary>
        /// One appended character in a copied table must change the computed signature and make
        /// VerifSig refuse it. A deleted reference file must make the computation itself fail.
        /// </summary>
        [Fact]
        public void LaSignatureRefuseUnFichierModifieOuAbsent()
        {
            using (var s = new Session())
            {
                s.Demarrer();
                File.AppendAllText(Path.Combine(s.W, "tables", "tarbregn.tab"), "x");
                // The recomputed value is compared with sSignature, which the window computed at
                // startup before the table was changed.
                string sSig = (string)s.Appel("CalculVersionAGRAF");
                Assert.NotEqual(s.Champ<string>("sSignature"), sSig);
                Assert.Contains("Signature de l'application incorrecte",
                    Assert.Throws<commun.OException>(() => s.Champ<configuration.OConfig>("OCnfTt").VerifSig(sSig)).Message);
                File.Delete(Path.Combine(s.W, "sys", "ref", "srhab.sch"));
                // Deleting srhab.sch produces an exception from the computation itself, with a
                // message different from the mismatch above.
                Assert.StartsWith("Signature de l'application erronée", Assert.Throws<commun.OException>(() => s.Appel("CalculVersionAGRAF")).Message);
            }
        }

        [Fact]
        public void InitialisationFinessLitLeFinessSelonLeFormatEtLeControleDansLeReferentiel()
        {
            using (var s = new Session())
            {
                s.Demarrer();
                var oGst = s.Champ<configuration.OGestionInterface>("OGstTt");
                // Writes a one-line RHS file, runs InitialisationFiness on it and returns either
                // the stored Finess or the exception message. One helper therefore covers success
                // and each refusal.
                string Lire(string sLigne)
                {
                    string sFic = Path.Combine(s.Base, "rhs.txt");
                    File.WriteAllText(sFic, sLigne + "\r\n");
                    try { s.Appel("InitialisationFiness", sFic); }
                    catch (Exception ex) { return ex.Message; }
                    return oGst.RenvoiVariableIni("Finess");
                }
                // The 30 spaces make the line long enough to read. The last case drops them and
                // gets the unreadable-FINESS message.
                string sCorps = "M07" + new string(' ', 30);
                Assert.Equal("999999001", Lire("999999001" + sCorps));                        // M0x : FINESS en 0
                // Clears the stored FINESS, so the M17 case has to set it again rather than
                // inherit it.
                oGst.EcritVariableIni("Finess", "");
                // Here M17 sits at position 10, right after a 10-character prefix and right before
                // the FINESS.
                Assert.Equal("999999001", Lire("GGGGGG000 M17999999001" + sCorps));           // M1x : FINESS en 13
                Assert.StartsWith("Le Finess d'inscription PMSI inscrit dans le fichier de RHS 123456789 est inconnu", Lire("123456789" + sCorps));
                // 999999101 differs from the known FINESS by one digit, so the lookup must compare
                // the whole number.
                Assert.StartsWith("Le Finess d'inscription PMSI inscrit dans le fichier de RHS 999999101 est inconnu", Lire("999999101" + sCorps));
                Assert.StartsWith("Seuls les formats de RHS M07, M17", Lire("999999001X07" + sCorps));
                Assert.Equal("Impossible de lire le n°FINESS PMSI dans le fichier de séjour", Lire("999999001M07"));
                // The refusals leave the ini variable at the last accepted value.
                Assert.Equal("999999001", oGst.RenvoiVariableIni("Finess"));
            }
        }

        /// <summary>
        /// Choosing M2 in 2011 raises one PERIODE DE TRAITEMENT box and puts the period back to 6.
        /// M0 and the periods of other years are accepted without a box.
        /// </summary>
        [Fact]
        public void UnePeriodeDe2011AvantM6EstRefuseeAvecSonMessage()
        {
            using (var s = new Session())
            {
                OFrmPp frm = s.Demarrer();
                var oGst = s.Champ<configuration.OGestionInterface>("OGstTt");
                ComboBox cbAnnee = s.Champ<ComboBox>("cbAnnee"), cbPeriode = s.Champ<ComboBox>("cbPeriode");
                oGst.EcritVariableIni("Finess", "999999001");
                cbAnnee.SelectedItem = "2011";
                cbPeriode.SelectedIndex = 0;                                   // M2 : refusée, retour en M6
                Assert.Equal(new[] { "PERIODE DE TRAITEMENT" }, s.Messages);
                Assert.Equal("6", oGst.RenvoiVariableIni("Periode"));
                // The title carries FINESS, period label and year in brackets. Index 2 is the
                // label of the period 6 that the refusal switched back to.
                Assert.Equal("AGRAF-SSR 1.0.0  [999999001]  [" + cbPeriode.Items[2] + "]  [2011]", frm.Text);
                cbPeriode.SelectedIndex = 6;                                   // période de test M0 : acceptée
                Assert.Equal("0", oGst.RenvoiVariableIni("Periode"));
                cbAnnee.SelectedItem = "2012";
                cbPeriode.SelectedIndex = 0;                                   // M2 d'une autre année : acceptée
                Assert.Equal("2", oGst.RenvoiVariableIni("Periode"));
                // Only the first, refused choice produced a box.
                Assert.Single(s.Messages);
            }
        }

        [Fact]
        public void LeChargeurDUMLitLesFormatsM0xEtM1x()
        {
            // RHS : année en 104, UM en 115, autorisation en 119 (13 de plus en M1x). Une UM par code et
            // année, l'autorisation de la première ligne.
            string[] tRhs = { Ligne(135, (0, "999999001M07"), (104, "2013"), (115, "1001501")),
                Ligne(135, (0, "999999001M07"), (104, "2013"), (115, "1001502")),
                Ligne(135, (0, "999999001M07"), (104, "2013"), (115, "1002503")),
                Ligne(135, (0, "999999001M07"), (104, "2012"), (115, "1001501")) };
            // Dossier called without an argument names the folder after this test.
            string sDir = Dossier(), sM0 = Path.Combine(sDir, "m0.txt"), sM1 = Path.Combine(sDir, "m1.txt");
            File.WriteAllLines(sM0, tRhs);
            // Both files hold the same records, the second with the M1x prefix, and both must
            // yield the same UM list.
            File.WriteAllLines(sM1, tRhs.Select(l => "GGGGGG000 M17" + l));
            // Formats each UM as code/autorisation/year so a single string comparison covers the
            // whole list.
            string Liste(List<traitement.GestionUM.UM> l) => string.Join(",", l.Select(u => u.CodeUM + "/" + u.Autorisation + "/" + u.Annee));
            var oCtrlUM = new traitement.GestionUM.OCtrlUM();
            foreach (string sFic in new[] { sM0, sM1 })
            {
                // comme btLant_Click
                var oChUM = new ChargementUM.OChargeurUM();
                oChUM.AffecterCle("999999001.2013.4");
                oChUM.AffecterFichierSejour(sFic);
                oChUM.Charger();
                oCtrlUM.lstUMRef = oChUM.RenvoiListeUM();
                // Four lines give three UMs. 1001501 and 1001502 share code 1001 in 2013, so only
                // the first line's 501 is kept. 1001 in 2012 is a separate entry that the 2013 key
                // does not filter out.
                Assert.Equal("1001/501/2013,1002/503/2013,1001/501/2012", Liste(oCtrlUM.lstUMRef));
            }
        }

        [Fact]
        public void LaConversionAnsiEcarteEtJournaliseLesLignesHorsBornes()
        {
            string sDir = Dossier();
            string F(string sNom) => Path.Combine(sDir, sNom);
            // Output and log always go to the test folder; iMin and iMax bound the accepted line
            // length.
            void Convertir(string sEntree, int iMin, int iMax) => new commun.OAnyToAnsi().CreaAny2Ansi(F(sEntree), F("ansi.txt"), F("ansi.log"), iMin, iMax);
            File.WriteAllText(F("rhs.txt"), "0123456789AB\r\ncourt\r\n0123456789\r\n");
            Convertir("rhs.txt", 10, 32000);                                   // comme ORHS
            // The 5-character "court" line falls below 10 and is dropped. The 10-character line is
            // kept, so the minimum is inclusive.
            Assert.Equal(new[] { "0123456789AB", "0123456789" }, File.ReadAllLines(F("ansi.txt")));
            Assert.Equal(new[] { "ligne 2 : 5 caractères, hors de [10-32000]" }, File.ReadAllLines(F("ansi.log")));
            File.WriteAllText(F("vide.txt"), "");
            File.WriteAllText(F("rsf.txt"), new string('A', 4001) + "\r\n");
            // A single 4001-character line exceeds the maximum of 4000 and leaves no usable
            // record, which raises an error instead of producing an empty output.
            Assert.Contains("Aucun enregistrement exploitable", Assert.ThrowsAny<Exception>(() => Convertir("rsf.txt", 1, 4000)).Message);   // comme OTtPrelimFact
            // An empty input and a missing input each fail with their own message.
            Assert.Contains("Aucun enregistement dans le fichier d'entrée", Assert.ThrowsAny<Exception>(() => Convertir("vide.txt", 1, 4000)).Message);
            Assert.Contains("Problème d'ouverture du fichier d'entrée", Assert.ThrowsAny<Exception>(() => Convertir("absent.txt", 1, 4000)).Message);
        }

        [Fact]
        public void LAnonymisationDonneLeMemeNumeroAuMemePatientEtJournaliseLesCodes()
        {
            using (var s = new Session())
            {
                // Config gives an OConfig on a working directory holding only sys. MajParam then
                // takes the FINESS.year.quarter key.
                var oAno = new traitement.chainage.OAnonymisation { OConfCur = s.Config() };
                oAno.MajParam("999999001.2013.4");
                oAno.Initialise(new traitement.facture.OTtPrelimFact());   // décalage 29, N° administratif présent
                // RSF rtt : N° administratif en 9, puis l'enregistrement A : entrée en 10, sexe 19, NIR 21, naissance 53.
                string Rsf(string sAdmin, string sEntree, string sSexe, string sNir) =>
                    Ligne(160, (0, "000000001"), (9, sAdmin.PadLeft(20)), (29, "A"), (39, sEntree), (48, sSexe), (50, sNir), (82, "01011950"));
                string sFic = Path.Combine(s.Base, "rsf.rtt.txt");
                // The first two lines are identical. The third has another administrative number
                // but the same patient. The fourth has sex 3 and an all-X NIR.
                File.WriteAllLines(sFic, new[] { Rsf("ADM1", "000000001", "1", "1500175123456"), Rsf("ADM1", "000000001", "1", "1500175123456"),
                    Rsf("ADM2", "000000002", "1", "1500175123456"), Rsf("ADM3", "000000003", "3", "XXXXXXXXXXXXX") });
                oAno.CreaAnoInter(sFic);
                string[] tAno = File.ReadAllLines(oAno.sFicAnoTemp);       // trié sur le N° administratif
                string sLog = File.ReadAllText(oAno.sFicLog);
                oAno.Dispose();

                // Four input lines give three output lines and a read count of 3, so the two
                // identical ADM1 lines count once.
                Assert.Equal(3, tAno.Length);
                Assert.Equal("0000", tAno[0].Substring(4, 4));
                Assert.DoesNotContain("X", tAno[0].Substring(8, 17));
                // ADM1 and ADM2 share NIR, sex and birth date, so the 17 characters at offset 8
                // match and contain no X.
                Assert.Equal(tAno[0].Substring(8, 17), tAno[1].Substring(8, 17));
                // ADM3's missing NIR and illicit sex give a line filled with X, and both defects
                // are logged under its entry number.
                Assert.Equal("2020XXXXXXXXXXXXXXXXX                ADM3", tAno[2].Substring(4));
                Assert.Contains("Nombre d'enregistrements lus      : 3", sLog);
                Assert.Contains("000000003;[N°SECURITE SOCIALE];renseigné avec la valeur manquante", sLog);
                Assert.Contains("000000003;[SEXE]              ;valeur illicite", sLog);
            }
        }

        [Fact]
        public void LaSauvegardeSigneUnFichierAbsentParLeMD5Vide()
        {
            using (var s = new Session())
            {
                var oSvg = new sauvegarde.OSauvegarde { OConfCurr = s.Config() };
                oSvg.MajParam("999999001.2013.4");
                // The same folder receives the written file and the backup outputs.
                string sOut = oSvg.OConfCurr.sDirSauvOut;
                File.WriteAllText(Path.Combine(sOut, "999999001.2013.4.rha.txt"), "abc");
                // Only the rha file exists; the rhs file named at tSig[0] was never written.
                oSvg.CreaSauvegarde(oSvg.OConfCurr.sDirSauvIn, sOut);
                string[] tSig = File.ReadAllLines(Path.Combine(sOut, "999999001.2013.4.sig.txt"));
                // The first entry is the hash written for the absent file, then a tab, then the
                // file name.
                Assert.Equal("d41d8cd98f00b204e9800998ecf8427e\t999999001.2013.4.rhs.txt.ori.txt", tSig[0]);     // absent
                // The third entry is the hash of the three bytes written above, and the rha name
                // ends it.
                Assert.StartsWith("900150983cd24fb0d6963f7d28e17f72\t", tSig[2]);                                 // "abc"
                Assert.EndsWith("999999001.2013.4.rha.txt", tSig[2]);
            }
        }
    }
}
