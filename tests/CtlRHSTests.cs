/*
 * Runs CtlRHS.ctlCoherRHS on two input files from testdata/rhs with FINESS 123456789, period 4 and
 * year 2013. It checks the out counters, the NB_RHS_ERRFORMAT and NB_RHS_HORSPERIODE properties,
 * and the kept-lines, log and summary files written.
 */
using System;
using System.IO;
using System.Linq;
using QUATEVIA.API.PP.SSR.GENRHA;
using Xunit;

namespace AgrafSsr.Tests
{
    public class CtlRHSTests
    {
        static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testdata", "rhs");

        /// <summary>
        /// Deleting and recreating the folder means ReadAllLines and File.Exists see only this
        /// run's output.
        /// </summary>
        static string Dossier(string nom)
        {
            string d = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testrun", nom);
            if (Directory.Exists(d)) Directory.Delete(d, true);
            Directory.CreateDirectory(d);
            return d;
        }

        [Fact]
        public void LeControleGardeLesLignesValidesEtCompteLesRejets()
        {
            string d = Dossier("rhs"), res = d + @"\res.txt", log = d + @"\log.txt", err = d + @"\err.txt";
            string[] rhs = File.ReadAllLines(Path.Combine(Data, "rhs.txt"));
            var ctl = new CtlRHS();
            long lu, ignore, nbErr;

            Assert.True(ctl.ctlCoherRHS(Path.Combine(Data, "rhs.txt"), res, log, err, "123456789", 4, 2013, out lu, out ignore, out nbErr));

            // The two errors split into one format error and one out-of-period line, the same two
            // reasons that appear in the log below.
            Assert.Equal(new long[] { 5, 1, 2 }, new[] { lu, ignore, nbErr });
            Assert.Equal(1, ctl.NB_RHS_ERRFORMAT);
            Assert.Equal(1, ctl.NB_RHS_HORSPERIODE);
            // semaine 05/2013 et 52/2012 du même séjour gardées ; 20/2013 dépasse la limite 201317 de la période 4
            Assert.Equal(new[] { rhs[0], rhs[1] }, File.ReadAllLines(res));
            // Each log line puts the reason before the raw input line in brackets. rhs[3] is
            // neither kept nor logged, which fits the single ignored line.
            Assert.Equal(new[] { "[HORS PERIODE]:[" + rhs[2] + "]", "[FORMAT INVALIDE]:[" + rhs[4] + "]" }, File.ReadAllLines(log));
            string[] resume = File.ReadAllLines(err);
            // The summary counts 4 read, which is the 5 returned minus the 1 ignored, and 2
            // usable, which is those 4 minus the 2 errors.
            Assert.Equal("NB ENREGISTREMENTS LUS           :4", resume[0]);
            Assert.Equal("NB ENREGISTREMENTS EXPLOITABLES  :2", resume[1]);
            Assert.Contains("   - [FORMAT INVALIDE]         :1", resume);
            Assert.Contains("   - [HORS PERIODE]            :1", resume);
            Assert.False(File.Exists(res + ".tmp.txt"));
        }

        [Fact]
        public void LaSecondePasseEcarteLesSejoursSansSemaineDansLAnneeEtLesTypes234DeLAnneePrecedente()
        {
            string d = Dossier("rhs2"), res = d + @"\res.txt";
            string[] rhs = File.ReadAllLines(Path.Combine(Data, "rhs_passe2.txt"));
            var ctl = new CtlRHS();
            long lu, ignore, nbErr;

            Assert.True(ctl.ctlCoherRHS(Path.Combine(Data, "rhs_passe2.txt"), res, d + @"\log.txt", d + @"\err.txt", "123456789", 4, 2013, out lu, out ignore, out nbErr));

            // Only the third input line is kept. Both rejections count as out of period, none as a
            // format error, and each writes one [HORS PERIODE] log line.
            Assert.Equal(new[] { rhs[2] }, File.ReadAllLines(res));
            Assert.Equal(0, ctl.NB_RHS_ERRFORMAT);
            Assert.Equal(2, ctl.NB_RHS_HORSPERIODE);
            Assert.Equal(2, File.ReadAllLines(d + @"\log.txt").Count(l => l.StartsWith("[HORS PERIODE]:")));
        }
    }
}
