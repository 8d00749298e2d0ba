using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using GestionArchivePop;
using Xunit;

namespace AgrafSsr.Tests
{
    public class EpopArchiveTests
    {
        [Fact]
        public void LArchiveContientLeZipDesFichiersEtSaDescription()
        {
            // Chemins écrits avec '\' comme dans l'application (MONO_IOMAP=all)
            string sRep = Path.Combine(Path.GetTempPath(), "epop_test");
            if (Directory.Exists(sRep)) Directory.Delete(sRep, true);
            Directory.CreateDirectory(sRep + "/temp_epop");
            File.WriteAllText(sRep + "\\123456789.2013.3.ano", "ANO");
            File.WriteAllText(sRep + "\\123456789.2013.3.rha", "RHA");
            File.WriteAllText(sRep + "\\temp_epop\\data.zip", "reste d'un export precedent");

            var oArchive = new ePOPArchive { Annee = "2013", Finess = "123456789", Periode = "3", TypeArchive = "ano-rha-sha-rsfa",
                ArchiveID = "sgn", DatafileName = "data.zip", RepertoireTemporaire = sRep + "\\temp_epop\\", ArchiveFilePath = sRep + "\\export.zip" };
            oArchive.ajoutFichier(sRep + "\\123456789.2013.3.ano");
            oArchive.ajoutFichier(sRep + "\\123456789.2013.3.rha");
            oArchive.construitArchive();

            using (var oZip = ZipFile.OpenRead(sRep + "/export.zip"))
            {
                Assert.Equal(new[] { "data.zip", "description.xml" }, oZip.Entries.Select(e => e.FullName).OrderBy(n => n));
                var oDesc = XElement.Load(oZip.GetEntry("description.xml").Open());
                Assert.Equal("123456789", (string)oDesc.Element("Finess"));
                Assert.Equal("2013", (string)oDesc.Element("Annee"));
                Assert.Equal("sgn", (string)oDesc.Element("ArchiveID"));
                using (var oData = new ZipArchive(oZip.GetEntry("data.zip").Open()))
                {
                    Assert.Equal(new[] { "123456789.2013.3.ano", "123456789.2013.3.rha" }, oData.Entries.Select(e => e.FullName).OrderBy(n => n));
                    Assert.Equal("RHA", new StreamReader(oData.GetEntry("123456789.2013.3.rha").Open()).ReadToEnd());
                }
            }
        }
    }
}
