/*
 * Runs stay-level stability and coherence checks on SSR records and appends each finding as an
 * ErreurSSR to the shared _INFOS_ERR list. Two checks join per-week rows in _REF_INFOS_STAB with
 * stay rows in _REF_INFOS_SEJ and flag a differing hospitalisation type (S604) or year (S605).
 * Three others walk _REF_INFOS_COH_SEJ sorted by stay and then week number, looking for gaps
 * between weeks (R800), overlapping present days within one week number (R801), and present days
 * outside the entry and exit dates (R802, R803). The last of these hands the day-by-day test to
 * Debut and Fin. Each check wraps any failure in an exception whose message names the check and
 * keeps the original as the inner exception.
 */
#region "USING"
using System;
using System.Collections.Generic;
using System.Linq;
using QUATEVIA.API.PP.SSR.CONTROLECOMP;
using CtrlCompSSR.COMMUN;
#endregion
namespace QUATEVIA.API.PP.SSR
{
    public partial class CtrlCompSSR
    {
        #region "Méthodes"
        /// <summary>
        /// The join is an inner join, so a week whose stay has no row in _REF_INFOS_SEJ yields no
        /// error. A stay with several rows there yields one S604 per matching row for each
        /// differing week.
        /// </summary>
        private void CtrlStabilAnHOP()
        {
            try
            {
                // Each RHS week is paired with its stay's last week; an S604 is added for each week
                // whose hospitalisation type differs from the last one.
                var lErrS604 = from s in _REF_INFOS_STAB
                            join r in _REF_INFOS_SEJ on s.sNumSej equals r.sNumSej
                            where s.sTypeHosp != r.sTypeHosp
                            select new ErreurSSR() { sNumSej = s.sNumSej, sNumSeqRHA = s.sNumSeqRHA, iNumSeqRHS = s.iNumSeqRHS, sCode_Err = "S604" };

                // The query is deferred, so the join actually runs during AddRange. A failure in
                // it is caught below and rethrown under this check's heading.
                _INFOS_ERR.AddRange(lErrS604);
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, and its message is
                // appended after a line break.
                throw new Exception("ERREUR Stabilité type d'hospitalisation" + System.Environment.NewLine + ex.Message, ex);
            }

        }
        /// <summary>
        /// Works like CtrlStabilAnHOP but compares sAnnee and produces S605, with the same
        /// inner-join behaviour for unmatched or repeated stay rows.
        /// </summary>
        private void CtrlStabilAn()
        {
            try
            {
                // The join is on the stay number, so one S605 is added for each RHS week whose
                // year differs from the year of the stay's last week.
                var lErrS605 = from s in _REF_INFOS_STAB
                            join r in _REF_INFOS_SEJ on s.sNumSej equals r.sNumSej
                            where s.sAnnee != r.sAnnee
                            select new ErreurSSR() { sNumSej = s.sNumSej, sNumSeqRHA = s.sNumSeqRHA, iNumSeqRHS = s.iNumSeqRHS, sCode_Err = "S605" };
                _INFOS_ERR.AddRange(lErrS605);
            }
            catch (Exception ex)
            {
                throw new Exception("ERREUR Stabilité année" + System.Environment.NewLine + ex.Message, ex);
            }

        }
        /// <summary>
        /// Cohérence de la semaine dans le même séjour
        /// </summary>
        private void CtrlCohInterSem()
        {
            try
            {
                int i;
                i = 0;
                // defNum holds the stay number of the previous line. Its starting value only needs
                // to differ from every real stay number, so that the first line opens a new group.
                string defNum = "@@@@@@@";
                // Only valid stays (all weeks of one year) are checked for gaps. A coherence line
                // whose stay number matches several valid stay records is visited once per match.
                var lSejValides = from s in _REF_INFOS_SEJ
                            where s.bValide == true
                            select s;
                // Inner join: coherence lines whose stay has no valid record are not checked at
                // all.
                var lCohSej = from c in _REF_INFOS_COH_SEJ
                              join s in lSejValides on c.sNumSej equals s.sNumSej
                              select c;
                // Sorting by stay and then week puts each stay's lines together in ascending week
                // order, which the gap test below depends on.
                foreach (RefInfosCohSej infos in lCohSej.OrderBy(s => s.sNumSej).ThenBy(s => s.iNumSem))
                {
                    if (defNum != infos.sNumSej)
                    {
                        // The first line of a stay only sets the baseline week and is never
                        // flagged.
                        defNum = infos.sNumSej;
                        i = infos.iNumSem;
                    }
                    else
                    {
                        // Example: weeks 3, 4 and 6 give R800 on the week-6 line only. A repeated
                        // week number (4 then 4) does not count as a gap.
                        if (infos.iNumSem > i + 1)
                        {
                            _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R800", sNumSej = infos.sNumSej });
                        }
                        // The baseline always advances to the current week, so each gap is
                        // reported once, on the line just after it.
                        i = infos.iNumSem;

                    }

                }
            }
            catch (Exception ex)
            {
                throw new Exception("ERREUR Cohérence numéro de semaine" + System.Environment.NewLine + ex.Message, ex);
            }
        }
        /// <summary>
        /// Cohérence des numéros de semaine dans le même séjour
        /// </summary>
        private void CtrlCohInterNumSem()
        {
            // Unlike CtrlCohInterSem, this check covers every coherence line, whether or not its
            // stay is valid.
            try
            {
                int i;
                i = 0;
                string defNum = "@@@@@@@";
                int numSeqRHS = 0;
                // i, numSeqRHS and mJour describe the previous line of the same stay. mJour refers
                // to that line's own day list.
                List<DayOfWeek> mJour = new List<DayOfWeek>();
                // Lines with the same stay and week keep their input order, because OrderBy and
                // ThenBy are stable sorts.
                foreach (RefInfosCohSej infos in _REF_INFOS_COH_SEJ.OrderBy(s => s.sNumSej).ThenBy(s => s.iNumSem))
                {
                    if (defNum != infos.sNumSej)
                    {
                        defNum = infos.sNumSej;
                        i = infos.iNumSem;
                        mJour = infos.lJoursPres;
                        numSeqRHS = infos.iNumSeqRHS;
                    }
                    else
                    {
                        // Only consecutive lines with the same week number are compared. Example:
                        // two week-12 lines with Mon, Tue and Tue, Wed share Tuesday, so R801 is
                        // raised for both RHS numbers.
                        if (infos.iNumSem == i)
                        {
                            bool bErr = true;
                            foreach (DayOfWeek j in mJour)
                            {
                                if (infos.lJoursPres.Contains(j))
                                {
                                    if (bErr)
                                    {
                                        // The pair flags the previous line's RHS (numSeqRHS) and
                                        // the current one, both under the current line's
                                        // sNumSeqRHA. bErr limits this to one pair per comparison,
                                        // however many days overlap.
                                        _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = numSeqRHS, sCode_Err = "R801", sNumSej = infos.sNumSej });
                                        _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R801", sNumSej = infos.sNumSej });
                                        bErr = false;
                                    }

                                }
                            }
                        }
                        // With three lines in the same week, the comparisons run in sequence: the
                        // first against the second, then the second against the third.
                        i = infos.iNumSem;
                        numSeqRHS = infos.iNumSeqRHS;
                        mJour = infos.lJoursPres;

                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ERREUR Cohérence numéro de semaine" + System.Environment.NewLine + ex.Message, ex);
            }
        }
        /// <summary>
        /// Each line's entry and exit dates are tested against its week independently, so one line
        /// can receive both R802 and R803.
        /// </summary>
        private void CtrlCohInterDtEsJp()
        {
            try
            {
                foreach (RefInfosCohSej infos in _REF_INFOS_COH_SEJ.OrderBy(s => s.sNumSej).ThenBy(s => s.iNumSem))
                {
                    // Each date is passed as a zero-padded day, month and four-digit year string
                    // (ddMMyyyy), together with the RHS week number and year. Only the results 0,
                    // -1 and 1 are acted on; any other value adds nothing.
                    int iCmpSemEnt = ComparerSemaineDateEsAvecSemaineRHS(infos.dDate_Ent_UM.Day.ToString("00") + infos.dDate_Ent_UM.Month.ToString("00") + infos.dDate_Ent_UM.Year.ToString("0000"), infos.iNumSem, infos.sAnnee);
                    int iCmpSemSor = ComparerSemaineDateEsAvecSemaineRHS(infos.dDate_Sor_UM.Day.ToString("00") + infos.dDate_Sor_UM.Month.ToString("00") + infos.dDate_Sor_UM.Year.ToString("0000"), infos.iNumSem, infos.sAnnee);
                    // On result 0, the entry weekday decides which earlier days must be absent.
                    // Debut returns the line's own list, so lJoursPres keeps the same list object.
                    if (iCmpSemEnt == 0)
                    {
                        DayOfWeek dJourEnt;

                        dJourEnt = infos.dDate_Ent_UM.DayOfWeek;
                        infos.lJoursPres = Debut(dJourEnt, infos);
                    }
                    else if (iCmpSemEnt == -1)
                    {
                        // Result -1 adds R802 directly, without looking at the present days.
                        _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R802", sNumSej = infos.sNumSej });
                    }
                    // On result 0, the exit weekday drives Fin. Result 1 adds R803 directly, and
                    // no other value leads to a check.
                    if (iCmpSemSor == 0)
                    {
                        DayOfWeek dJourSor;
                        dJourSor = infos.dDate_Sor_UM.DayOfWeek;
                        infos.lJoursPres = Fin(dJourSor, infos);
                    }
                    else if (iCmpSemSor == 1)
                    {
                        _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R803", sNumSej = infos.sNumSej });
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ERREUR Cohérence entre les date d'entrée et journées de présences " + System.Environment.NewLine + ex.Message, ex);
            }
        }
        /// <summary>
        /// Each case tests the day after its own and then jumps by goto to that day's case. So an
        /// exit on a given day checks every later day through Sunday; for example, Thursday checks
        /// Friday, Saturday and Sunday. Sunday has no case and checks nothing, while Monday checks
        /// Tuesday through Sunday. bErr keeps it to one R803 per call.
        /// </summary>
        private List<DayOfWeek> Fin(DayOfWeek dJourSor, RefInfosCohSej infos)
        {
            try
            {
                bool bErr = true;
                switch (dJourSor)
                {
                    case DayOfWeek.Monday:
                        {
                            if (infos.lJoursPres.Contains(DayOfWeek.Tuesday))
                            {
                                if (bErr)
                                {
                                    _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R803", sNumSej = infos.sNumSej });
                                    bErr = false;
                                }

                            }
                        }
                        goto case DayOfWeek.Tuesday;
                    case DayOfWeek.Tuesday:
                        {
                            if (infos.lJoursPres.Contains(DayOfWeek.Wednesday))
                            {
                                if (bErr)
                                {
                                    _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R803", sNumSej = infos.sNumSej });
                                    bErr = false;
                                }

                            }
                        }
                        goto case DayOfWeek.Wednesday;
                    case DayOfWeek.Wednesday:
                        {
                            if (infos.lJoursPres.Contains(DayOfWeek.Thursday))
                            {
                                if (bErr)
                                {
                                    _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R803", sNumSej = infos.sNumSej });
                                    bErr = false;
                                }

                            }
                        }
                        goto case DayOfWeek.Thursday;
                    case DayOfWeek.Thursday:
                        {
                            if (infos.lJoursPres.Contains(DayOfWeek.Friday))
                            {
                                if (bErr)
                                {
                                    _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R803", sNumSej = infos.sNumSej });
                                    bErr = false;
                                }

                            }
                        }
                        goto case DayOfWeek.Friday;
                    case DayOfWeek.Friday:
                        {
                            if (infos.lJoursPres.Contains(DayOfWeek.Saturday))
                            {
                                if (bErr)
                                {
                                    _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R803", sNumSej = infos.sNumSej });
                                    bErr = false;
                                }

                            }
                        }
                        goto case DayOfWeek.Saturday;

                    case DayOfWeek.Saturday:
                        {
                            if (infos.lJoursPres.Contains(DayOfWeek.Sunday))
                            {
                                if (bErr)
                                {
                                    _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R803", sNumSej = infos.sNumSej });
                                    bErr = false;
                                }

                            }
                        }
                        // Saturday's case ends the chain, so Sunday is treated as the last day of
                        // the week.
                        break;

                }

                // The list is returned unchanged; the method only records errors.
                return infos.lJoursPres;
            }
            catch (Exception ex)
            {
                // Inside CtrlCohInterDtEsJp this exception is wrapped again, so the final message
                // carries both headings.
                throw new Exception("CTRL SORTIE" + System.Environment.NewLine + ex.Message, ex);
            }
        }
        /// <summary>
        /// Mirrors Fin: an entry on a given day checks every earlier day back to Monday, with
        /// Sunday treated as the week's last day. For example, Thursday checks Wednesday, Tuesday
        /// and Monday, and Sunday checks Saturday through Monday. Monday has no case because no day
        /// precedes it. At most one R802 is added per call.
        /// </summary>
        private List<DayOfWeek> Debut(DayOfWeek dJourEnt, RefInfosCohSej infos)
        {
            try
            {
                bool bErr = true;
                switch (dJourEnt)
                {
                    case DayOfWeek.Sunday:
                        {
                            if (infos.lJoursPres.Contains(DayOfWeek.Saturday))
                            {
                                if (bErr)
                                {
                                    _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R802", sNumSej = infos.sNumSej });
                                    bErr = false;
                                }

                            }
                        }
                        goto case DayOfWeek.Saturday;
                    case DayOfWeek.Saturday:
                        {
                            if (infos.lJoursPres.Contains(DayOfWeek.Friday))
                            {
                                if (bErr)
                                {
                                    _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R802", sNumSej = infos.sNumSej });
                                    bErr = false;
                                }

                            }
                        }
                        goto case DayOfWeek.Friday;
                    case DayOfWeek.Friday:
                        {
                            if (infos.lJoursPres.Contains(DayOfWeek.Thursday))
                            {
                                if (bErr)
                                {
                                    _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R802", sNumSej = infos.sNumSej });
                                    bErr = false;
                                }

                            }
                        }
                        goto case DayOfWeek.Thursday;
                    case DayOfWeek.Thursday:
                        {
                            if (infos.lJoursPres.Contains(DayOfWeek.Wednesday))
                            {
                                if (bErr)
                                {
                                    _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R802", sNumSej = infos.sNumSej });
                                    bErr = false;
                                }

                            }
                        }
                        goto case DayOfWeek.Wednesday;
                    case DayOfWeek.Wednesday:
                        {
                            if (infos.lJoursPres.Contains(DayOfWeek.Tuesday))
                            {
                                if (bErr)
                                {
                                    _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R802", sNumSej = infos.sNumSej });
                                    bErr = false;
                                }

                            }
                        }
                        goto case DayOfWeek.Tuesday;

                    case DayOfWeek.Tuesday:
                        {
                            if (infos.lJoursPres.Contains(DayOfWeek.Monday))
                            {
                                if (bErr)
                                {
                                    _INFOS_ERR.Add(new ErreurSSR() { sNumSeqRHA = infos.sNumSeqRHA, iNumSeqRHS = infos.iNumSeqRHS, sCode_Err = "R802", sNumSej = infos.sNumSej });
                                    bErr = false;
                                }

                            }
                        }
                        // Tuesday's case ends the chain after testing Monday.
                        break;

                }

                return infos.lJoursPres;
            }
            catch (Exception ex)
            {
                // Like Fin, the heading is added here and then wrapped again by the caller's own
                // heading.
                throw new Exception("CTRL ENTREE" + System.Environment.NewLine + ex.Message, ex);
            }
        }
        #endregion
    }

}
