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
            // deux passes sur la même instance, Dispose entre les deux : la seconde écrit ses journaux dans d
            for (int i = 0; i < 2; i++) { ctl.Traitement(); ctl.Dispose(); }

            // lignes 1 et 2 (même RHA, UCD et date) sommées : 3 unités, 2000 ; 29/01/2013 est à 15 jours de l'entrée
            Assert.Equal(new[] { "123456789072013040000001001" + "9000001  " + "0000000003" + "0000002000" + "012013" + "0015" },
                         File.ReadAllLines(d + @"\123456789.2013.4.med"));
            Assert.Equal(new[] {
                "123456789;04;2013;              ADM001;        9999999;3;1;F108",
                "123456789;04;2013;              ADM001;        9000001;4;1;F103",
                "123456789;04;2013;              ADM001;        9999999;6;2;F103;F108",
                "123456789;04;2013;              ADM999;        9000001;5;1;F106" },
                File.ReadAllLines(d + @"\123456789.2013.4.med.err.txt"));
            string general = File.ReadAllText(d + @"\123456789.2013.4.med.log.txt");
            // la ligne 6 (F103 et F108) compte pour un enregistrement
            Assert.Contains("NB D'ENREGISTREMENTS LUS                                                    : 6", general);
            Assert.Contains("NB D'ENREGISTREMENTS EN ERREUR                                              : 4", general);

            // 2016 dépasse les tables de semaines (2011 à 2015) : erreur, et non toutes les lignes hors période
            ctl.Year = "2016";
            Assert.Contains("ANNEE 2016", Assert.Throws<Exception>(() => ctl.Traitement()).Message);
        }
    }
}
