using System;
using System.Collections;
using System.IO;
using System.Linq;
using Xunit;

namespace AgrafSsr.Tests
{
    public class CtrlCompSSRTests
    {
        // Jeu tests/data/ctrlcomp : séjour 1000001 (semaines 2, 3, 5), 1000002 (entrée UM un
        // mercredi, lundi et mardi cochés), 1000003 (même patient que 1000001, en même temps).
        static QUATEVIA.API.PP.SSR.CtrlCompSSR Traiter(string sDir, string sLog = null)
        {
            string F(string ext) => Path.Combine(sDir, "ctrlcomp." + ext);
            var ctrl = new QUATEVIA.API.PP.SSR.CtrlCompSSR
            {
                Finess = "750000001", Year = "2012", Period = 3,
                RHSFile = F("rhs"), RHAFile = F("rha"), TraFile = F("tra"), AnoFile = F("ano"), SHAFile = F("sha"),
                LegFile = F("leg"), LegDefFile = F("leg"),
                LstExclusAdmin = new ArrayList { "ADM0003" }, LstExclusSej = new ArrayList(),
                sNomLogD = sLog ?? sDir, sNomLogG = sLog ?? sDir
            };
            ctrl.Traitement();
            ctrl.Dispose();
            return ctrl;
        }

        static string Prepare()
        {
            string sDir = Path.Combine(Path.GetTempPath(), "ctrlcomp_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            foreach (string f in Directory.GetFiles(Path.Combine("testdata", "ctrlcomp")))
                File.Copy(f, Path.Combine(sDir, Path.GetFileName(f)));
            return sDir;
        }

        [Fact]
        public void TraitementEcritLesJournauxEtReecritRhaShaLeg()
        {
            string sDir = Prepare();
            string F(string ext) => Path.Combine(sDir, "ctrlcomp." + ext);
            var ctrl = Traiter(sDir);

            Assert.Equal(sDir + "\\750000001.2012.3.leg.log.txt", ctrl.sNomLogG);
            string[] log = File.ReadAllLines(ctrl.sNomLogG);
            string Val(string debut) => string.Join(",", log.Where(l => l.StartsWith(debut)).Select(l => l.Substring(l.LastIndexOf(": ") + 2)));
            // erreurs / alertes dans le séjour, puis inter-séjours (A900 : une alerte par ligne TRA)
            Assert.Equal("2,0,1,4", Val("NB DE RHS"));
            Assert.Equal("1", Val("   - [R800"));
            Assert.Equal("1", Val("   - [R802"));
            Assert.Equal("1(soit 1 séjour(s)", Val("   - [A901"));
            Assert.Equal("4(soit 2 séjour(s))", Val("   - [A900"));
            Assert.Equal(new[] {
                "750000001;03;2012;1000001;3;4;A900;A900;A900;R800",
                "750000001;03;2012;1000002;1;1;R802",
                "750000001;03;2012;1000002;2;1;C201",
                "750000001;03;2012;1000003;1;2;A900;A901" }, File.ReadAllLines(ctrl.sNomLogD));

            // Le LEG (même fichier que LegDef) est réécrit avec le n° RHA et le RHS sur 3 chiffres.
            Assert.Equal(new[] {
                "750000001;03;2012;0000001;003;4;A900;A900;A900;R800",
                "750000001;03;2012;0000002;001;1;R802",
                "750000001;03;2012;0000002;002;1;C201",
                "750000001;03;2012;0000003;001;2;A900;A901" }, File.ReadAllLines(F("leg")));

            // RHA : GME 9096Z0, code retour tiré de la 1re erreur, indicateur X ; les lignes sans erreur restent.
            Assert.Equal(new[] { "0801A1000 ", "0801A1000 ", "9096Z0800X", "9096Z0802X", "9096Z0201X", "9096Z0901X" },
                File.ReadAllLines(F("rha")).Select(l => l.Substring(29, 10)).ToArray());
            // SHA : 42 premiers caractères, nb de CM et de GME, puis jours de présence par CM et par GME.
            Assert.Equal(new[] { "020201408007900140801A10079096Z0", "0101012900129096Z0", "0101007900079096Z0" },
                File.ReadAllLines(F("sha")).Select(l => l.Substring(42)).ToArray());
            Assert.False(File.Exists(F("rha") + ".tmp.txt"));
            Directory.Delete(sDir, true);
        }

        // Lignes du journal détaillé du séjour 1000002 dont les RHS sont réécrits par fLigne.
        static string[] LegSejour1000002(Func<string, string> fLigne)
        {
            string sDir = Prepare();
            string sRhs = Path.Combine(sDir, "ctrlcomp.rhs");
            File.WriteAllLines(sRhs, File.ReadAllLines(sRhs).Select(l => l.Substring(25, 7) != "1000002" ? l : fLigne(l)));
            string[] leg = File.ReadAllLines(Traiter(sDir).sNomLogD).Where(l => l.Contains(";1000002;")).ToArray();
            Directory.Delete(sDir, true);
            return leg;
        }

        [Fact]
        public void HdjSortieHorsDesSemainesDonneR804R805R806()
        {
            // Séjour 1000002 en hospitalisation de jour, sorti le 03/02/2012 (semaine 5, sans RHS),
            // présent lundi et mardi seulement en semaine 4.
            Assert.Equal(new[] { "750000001;03;2012;1000002;1;2;R802;R805", "750000001;03;2012;1000002;2;3;C201;R804;R806" },
                LegSejour1000002(l => l.Substring(0, 72) + "03022012" + l.Substring(80, 14) + "2" + l.Substring(95, 10) + "03022012" + l.Substring(113, 8)
                + (l.Substring(115, 2) == "04" ? "1100000" : l.Substring(121, 7)) + l.Substring(128)));
        }

        [Fact]
        public void HdjAChevalSurLAnneeDonneR804EtR806SurLaDerniereSemaine()
        {
            // Séjour 1000002 en HDJ du 26/12/2011 au 10/01/2012 (semaine 2, sans RHS) : semaine
            // 52/2011 sans samedi ni dimanche, puis semaine 01/2012 sans lundi (trois jours de suite).
            Assert.Equal(new[] { "750000001;03;2012;1000002;1;1;R804", "750000001;03;2012;1000002;2;3;C201;R804;R806" },
                LegSejour1000002(l => l.Substring(0, 64) + "2612201110012012" + l.Substring(80, 14) + "226122011" + l.Substring(103, 2) + "10012012"
                + l.Substring(113, 2) + (l.Substring(115, 2) == "03" ? "5220111111100" : "0120120111111") + l.Substring(128)));
        }

        [Fact]
        public void EchecDuRapportGardeLExceptionDOrigine()
        {
            // Dossier des journaux absent : l'erreur d'écriture reste l'exception interne.
            string sDir = Prepare();
            Exception ex = Assert.ThrowsAny<Exception>(() => Traiter(sDir, Path.Combine(sDir, "absent")));
            Assert.IsType<DirectoryNotFoundException>(ex.InnerException);
            Directory.Delete(sDir, true);
        }
    }
}
