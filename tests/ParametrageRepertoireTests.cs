/*
 * Checks the directory settings. Export writes the unsaved working-directory setting and the ini
 * file into a zip, and import restores both after they have changed. A non-archive is refused on
 * import. FrmParam stays open and leaves the setting unchanged when the directory box is empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Quatevia.Commun.ParametrageRepertoire;
using Quatevia.Commun.ParametrageRepertoire.Properties;
using Xunit;

namespace AgrafSsr.Tests
{
    public class ParametrageRepertoireTests
    {
        // L'hôte des tests n'a pas d'assembly d'entrée : Mono range son user.config sous
        // LocalApplicationData/<société>/AgrafSsr.Tests_...; l'appli y est "AgrafSsr.Tests".
        private const string APPLI = "AgrafSsr.Tests";

        [Fact]
        public void ExportPuisImportRestaureLeProfil()
        {
            string sRep = Path.Combine(Path.GetTempPath(), "paramrep");
            Directory.CreateDirectory(sRep);
            string sIni = Path.Combine(sRep, "agrafssr.tests.ini");
            File.WriteAllText(sIni, "[Param]\nAnnee=2013\n");
            Settings.Default.RepertoireTravail = "/tmp/autre";
            Settings.Default.Save();
            // The saved value and the in-memory value differ, so a correct restore proves the
            // export took the unsaved sRep.
            Settings.Default.RepertoireTravail = sRep;      // comme le repli d'OFrmPp : non enregistré
            string sZip = Path.Combine(Path.GetTempPath(), "export.zip");
            Assert.True(ParamRepertoire.ExporterParametre(APPLI, sZip));

            Settings.Default.RepertoireTravail = "/tmp/autre";
            Settings.Default.Save();
            File.WriteAllText(sIni, "[Param]\nAnnee=2014\n");
            string sLocal = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Takes the first folder under LocalApplicationData that contains a folder whose name
            // starts with APPLI. First throws if there is none.
            string sSociete = Directory.GetDirectories(sLocal).First(d => Directory.GetDirectories(d, APPLI + "*").Length > 0);
            Assert.True(ParamRepertoire.ImporterParametre(sZip, sSociete));

            Assert.Equal(sRep, Settings.Default.RepertoireTravail);
            Assert.Equal("[Param]\nAnnee=2013\n", File.ReadAllText(sIni));
            // An ini file is not an export archive, so import returns false.
            Assert.False(ParamRepertoire.ImporterParametre(sIni, sSociete));
        }

        [Fact]
        public void FrmParamRefuseUnRepertoireVide()
        {
            string sAvant = Settings.Default.RepertoireTravail;
            string sMessage = null;
            using (var frm = new FrmParam())
            using (var tmMessage = new Timer { Interval = 200 })
            {
                frm.Show();
                ((TextBox)frm.Controls["tbRepTravail"]).Text = "";
                // The handler is attached after Show, so only a box opened by the Valider click is
                // recorded.
                tmMessage.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != frm).ToList())
                    {
                        sMessage = f.Text;
                        f.Close();
                    }
                };
                tmMessage.Start();
                ((Button)frm.Controls["btValider"]).PerformClick();
                // Stopped before the using blocks dispose the form and the timer.
                tmMessage.Stop();

                Assert.Equal("Paramétrage des répertoires", sMessage);
                Assert.True(frm.Visible);
                Assert.Equal(sAvant, Settings.Default.RepertoireTravail);
            }
        }
    }
}
