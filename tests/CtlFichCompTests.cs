using System;
using System.IO;
using Xunit;

namespace AgrafSsr.Tests
{
    public class CtlFichCompTests
    {
        [Fact]
        public void LeControleMEDExporteLesLignesValidesEtJournaliseLesCodesF()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testdata", "med");
            string d = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testrun", "med");
            if (Directory.Exists(d)) Directory.Delete(d, true);
            Directory.CreateDirectory(d);

            var ctl = new CtlFichComp.CtlFichComp()
            {
                Finess = "123456789",
                Year = "2013",
                Period = 4,
                RHSFile = Path.Combine(data, "rhs.txt"),
                TraFile = Path.Combine(data, "tra.txt"),
                sDossWks = d,
                sNomLogD = d,
                sNomLogG = d,
                sTYPfichier = "07",
                sNomTYPfichier = "MED",
                MEDFile = d + @"\123456789.2013.4.med",
                sMedFileEnt = Path.Combine(data, "med.txt"),
                sMEDRef = Path.Combine(data, "ref_mon.txt")
            };
            ctl.Traitement();
            ctl.Dispose();

            // lignes 1 et 2 (même RHA, UCD et date) sommées : 3 unités, 2000 ; 29/01/2013 est à 15 jours de l'entrée
            Assert.Equal(new[] { "123456789072013040000001001" + "9000001  " + "0000000003" + "0000002000" + "012013" + "0015" },
                         File.ReadAllLines(d + @"\123456789.2013.4.med"));
            Assert.Equal(new[] {
                "123456789;04;2013;              ADM001;        9999999;3;1;F108",
                "123456789;04;2013;              ADM001;        9000001;4;1;F103",
                "123456789;04;2013;              ADM999;        9000001;5;1;F106" },
                File.ReadAllLines(d + @"\123456789.2013.4.med.err.txt"));
            string general = File.ReadAllText(d + @"\123456789.2013.4.med.log.txt");
            Assert.Contains("NB D'ENREGISTREMENTS LUS                                                    : 5", general);
            Assert.Contains("NB D'ENREGISTREMENTS EN ERREUR                                              : 3", general);
        }
    }
}
