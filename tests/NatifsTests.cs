/*
 * Runs three processing classes on the fixed inputs in testdata/natifs, each in a fresh working
 * folder under testrun, and compares fixed-column slices of the files they write with expected
 * text. Config writes the folder path into the shared RepertoireTravail setting and only then
 * builds OConfig, so each test must call Config before giving OConfCurr to a processing class. UM
 * lines come from Um, which lets a test set the year of each UM.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using traitement.GestionUM;
using Xunit;

namespace AgrafSsr.Tests
{
    // genrha, trific et leclcssr (stubs/native) au travers du code de 002 qui les appelle.
    public class NatifsTests
    {
        static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string Data = Path.Combine(Base, "testdata", "natifs");
        /// <summary>
        /// The same parameter string goes to every processing class, through sParametres or
        /// MajParam.
        /// </summary>
        const string PARAM = "999999001.2013.2";

        // Dossier de travail neuf (sys et tables présents), comme le lit OConfig.
        static configuration.OConfig Config(string nom)
        {
            string d = Path.Combine(Base, "testrun", nom);
            // Deleting the folder first means leftover output from an earlier run cannot satisfy
            // the assertions.
            if (Directory.Exists(d)) Directory.Delete(d, true);
            Directory.CreateDirectory(Path.Combine(d, "sys"));
            Directory.CreateDirectory(Path.Combine(d, "tables"));
            Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail = d;
            return new configuration.OConfig(Path.Combine(Base, "AGRAF-SSR.exe"));
        }

        static UM Um(string sLig, string sAnnee)
        {
            // UM.Parse reads from position n, passed by reference; the position it leaves behind
            // is not used.
            int n = 0;
            UM um = UM.Parse(sLig, ref n);
            // Annee replaces whatever year the line carried, so one UM code can appear with
            // several years.
            um.Annee = sAnnee;
            return um;
        }

        [Fact]
        public void AnoRHSEcritLesRhaAvecLesUMEtLeRapportDif()
        {
            var ano = new traitement.sejour.OAnoSej();
            ano.sParametres = PARAM;
            ano.OConfCurr = Config("natifs_ano");
            ano.sTypTt = "1";
            ano.sFicRHSEnt = Path.Combine(Data, "rhs.rtt.txt");
            // UM 1002 : la ligne de 2012 ne sert pas aux RHS de 2013.
            ano.lstUM = new List<UM> { Um("10029999990035032", "2012"), Um("10019999990025011", "9999"), Um("10029999990025022", "2013") };
            // The same RHS file is given both as sFicRHSEnt and as the argument.
            ano.AnoRHS(Path.Combine(Data, "rhs.rtt.txt"));

            // Autorisation et type de l'UM de l'année, n° RHA anonyme, FINESS géographique de l'UM.
            Assert.Equal(new[] {
                "5011         |0000001|999999002",
                "5011         |0000001|999999002",
                "5022         |0000002|999999002",
                "5022         |0000002|999999002" },
                File.ReadAllLines(ano.sFicRHA).Select(l => l.Substring(39, 13) + "|" + l.Substring(52, 7) + "|" + l.Substring(85, 9)).ToArray());
            string[] dif = File.ReadAllLines(ano.sLogDIFF);
            Assert.Equal("\t\t\tDIFFERENCE DE GROUPAGE ", dif[1]);
            Assert.Equal("00000020620130802B009096Z01", dif.Last());
            // Exactly one line of the DIF report starts with "0000".
            Assert.Equal(1, dif.Count(l => l.StartsWith("0000")));

            // Sans l'UM 1002 de 2013, l'erreur remonte et le RHA de genrha garde ses quatre lignes.
            ano.lstUM = new List<UM> { Um("10029999990035032", "2012"), Um("10019999990025011", "9999") };
            // Running again without the 2013 UM 1002 throws; the next line checks that the RHA
            // written before the failure still has four lines.
            Assert.ThrowsAny<Exception>(() => ano.AnoRHS(Path.Combine(Data, "rhs.rtt.txt")));
            Assert.Equal(4, File.ReadAllLines(ano.sFicRHA).Length);
        }

        [Fact]
        public void ControlprelTrieSurLaCleEtEcarteLesDoublons()
        {
            var chain = new traitement.chainage.OTtPrelimChain();
            chain.OConfCurr = Config("natifs_tri");
            chain.MajParam(PARAM);
            // Référence : les N° d'entrée des RSF (2, 1, 1, 2).
            string sRsf = Path.Combine(Base, "testrun", "natifs_tri", "rsf.txt");
            // Dropping the first 29 characters of each RSF line gives the reference file that
            // Controlprel reads.
            File.WriteAllLines(sRsf, File.ReadAllLines(Path.Combine(Data, "rsf.rtt.txt")).Select(l => l.Substring(29)));
            chain.Controlprel(Path.Combine(Data, "hpf.txt"), sRsf);

            // Each reference line holds the entry number right-aligned in 20 characters and then
            // the number again, once per distinct number.
            Assert.Equal(new[] { "000000001".PadLeft(20) + "000000001", "000000002".PadLeft(20) + "000000002" }, File.ReadAllLines(chain.sFicRefFact));
            // Clé (0,20) seule, tri stable ; l'enregistrement répété n'est écrit qu'une fois.
            Assert.Equal(new[] { "ADM001000000001", "ADM001000000000", "ADM003000000003" },
                File.ReadAllLines(chain.sHospDef).Select(l => l.Trim()).ToArray());
            // Assert.Contains on an array checks for a whole line equal to "ADM9".
            Assert.Contains("ADM9", File.ReadAllLines(chain.sFicErr));
            chain.Dispose();
        }

        [Fact]
        public void ControlFactTrieLesRsfEtRapporteLesErreurs()
        {
            var ctl = new traitement.facture.OControl();
            ctl.OConfCurr = Config("natifs_fact");
            ctl.MajParam(PARAM);
            // Initialise runs after MajParam and before ControlFact.
            ctl.Initialise();
            ctl.ControlFact(Path.Combine(Data, "rsf.rtt.txt"));

            // Triés sur le N° d'entrée (39,9) puis le N° de ligne.
            Assert.Equal(new[] { "000000002", "000000003", "000000001", "000000004" },
                File.ReadAllLines(ctl.sFicFactInter).Select(l => l.Substring(0, 9)).ToArray());
            // Characters 9 to 28 are trimmed, and the rest of each line is kept after the bar.
            Assert.Equal(new[] { "ADM001|000000003B002", "ADM002|000000004Z001" },
                File.ReadAllLines(ctl.sFicLstErrFact).Select(l => l.Substring(9, 20).Trim() + "|" + l.Substring(29)).ToArray());
            Assert.Equal("\t\t\tCONTROLE SUR RSF", File.ReadAllLines(ctl.sFicLog)[1]);
            ctl.Dispose();
        }
    }
}
