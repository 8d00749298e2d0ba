/*
 * Raises A900 alerts for repeated stays whose intervals or presence days clash with another stay,
 * using collections shared across the partial class. Both methods take the entries of
 * _REF_INFOS_COH_INTER whose sNumSej occurs more than once and compare each with the entries of
 * every other stay. They collect the sNumSej values of each conflicting pair in an ArrayList. They
 * then join _REF_INFOS_COH_INTER with _TRA on sNumSej and add an ErreurSSR coded A900 to _ALERTES
 * for each joined row whose stay was collected. Any exception is rethrown wrapped with a coherence
 * message.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;


using CtrlCompSSR.COMMUN;

using QUATEVIA.API.PP.SSR;

using QUATEVIA.API.PP.SSR.CONTROLECOMP;

namespace QUATEVIA.API.PP.SSR
{
    public partial class CtrlCompSSR
    {
        /// <summary>
        /// Pairs an entry of hospitalisation type 1 with a type 2, 3 or 4 entry of another stay, in
        /// either direction. Both stays are flagged when the other stay enters inside the
        /// reference's stay, or enters on its exit date with both showing presence on that weekday.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ctrlInterRHA()
        {
          //1.3.0 - C210 - Intervalle hors d'un jour thérapeutique SSR - episode TM = 04
          //MR-003 [DM 9] du 16/10/2019 : C210=04 → A900
          try
          {


              // GROUPEMENT SELON LES NUMERO DE DEBUT DE SEJOUR
              IEnumerable<string> lstRefCohInter = _REF_INFOS_COH_INTER.GroupBy(i => i.sNumSej)
                                                .Select(i => new { NumSej = i.Key, qty = i.Count() })
                                                .Where(x => x.qty > 1)
                                                .Select(s => s.NumSej);

              // The group join followed by a from over the group acts as an inner join, keeping
              // each entry once when its sNumSej is repeated, so single-entry stays drop out. The
              // query is deferred and is evaluated again each time it is enumerated.
              IEnumerable<RefInfosCohInter> cohEntre = from ci in _REF_INFOS_COH_INTER
                                                       join le in lstRefCohInter
                                                       on ci.sNumSej equals le into table1
                                                       from le in table1 select ci;

              List<RefInfosCohInter> lstCohIntervalle = new List<RefInfosCohInter>();

              // The inner loop filters this materialised copy rather than the deferred join.
              foreach (RefInfosCohInter c in cohEntre) { lstCohIntervalle.Add(c); }

              // The same sNumSej may be added many times; it is only read back through Contains,
              // so duplicates do not multiply alerts.
              ArrayList lstR20N = new ArrayList();

              foreach (RefInfosCohInter rhsRef in cohEntre.OrderBy(r => r.sNumSej).ThenBy(r => r.dDate_Sor_Sej))
              {

                  // Only entries of a different stay are compared, in entry date order, so each
                  // pair of entries is visited once from each side.
                  foreach (RefInfosCohInter rhsCurr in lstCohIntervalle.Where(r => r.sNumSej != rhsRef.sNumSej).OrderBy(r => r.dDate_Ent_Sej))
                  {
                      // En hospit partielle ou en hospit complète controle uniquement le TM 3 (séances) et 4 (chirurgie ambulatoire)
                      if (("1".Contains(rhsRef.sTypHosp) && "234".Contains(rhsCurr.sTypHosp)) || ("1".Contains(rhsCurr.sTypHosp) && "234".Contains(rhsRef.sTypHosp)))
                      {
                          //petits séjours en chirurgie ambulatoire le même jour
                          if (rhsCurr.dDate_Ent_Sej >= rhsRef.dDate_Ent_Sej)
                          {
                              // Example: the reference enters on day 10 and exits on day 14, and
                              // the current entry is on day 12; 12 >= 10 and 12 < 14, so both
                              // stays are flagged. An entry on day 14 goes to the same-day branch
                              // instead.
                              if (rhsCurr.dDate_Ent_Sej < rhsRef.dDate_Sor_Sej)//R201 ou R213
                              {
                                  lstR20N.Add(rhsCurr.sNumSej);
                                  lstR20N.Add(rhsRef.sNumSej);
                              }
                              else if (rhsCurr.dDate_Ent_Sej == rhsRef.dDate_Sor_Sej)
                              {
                                  // These placeholders stand in when no weekly record is found,
                                  // and the sNumSej test below decides whether both lookups
                                  // produced usable records.
                                  RefInfosCohSej cohCurrSrt = new RefInfosCohSej();
                                  RefInfosCohSej cohCurr = new RefInfosCohSej();

                                  // This default weekday is kept when the reference has no weekly
                                  // record.
                                  DayOfWeek dow = DayOfWeek.Monday;

                                  var AllSrt = _REF_INFOS_COH_SEJ.Where(s => s.iRHSeq == rhsRef.iNumSeqRHS).ToList();
                                  if (AllSrt.Count != 0)
                                  {
                                      // The reference's last weekly record gives the weekday of
                                      // its exit date.
                                      cohCurrSrt = AllSrt.Last();
                                      dow = cohCurrSrt.dDate_Sor_Sej.DayOfWeek;
                                  }

                                  var All = _REF_INFOS_COH_SEJ.Where(s => s.iRHSeq == rhsCurr.iNumSeqRHS).ToList();
                                  if (All.Count != 0)
                                  {
                                      // The current entry's first weekly record holds its presence
                                      // days for the entry week.
                                      cohCurr = All.First();
                                  }
                                  if (cohCurrSrt.sNumSej != null && cohCurr.sNumSej != null)
                                  {
                                      // Both stays must list the exit weekday as present. For
                                      // example, the reference exits on a Wednesday and both
                                      // weekly records include Wednesday.
                                      if (cohCurrSrt.lJoursPres.Contains(dow) && cohCurr.lJoursPres.Contains(dow))
                                      {
                                          lstR20N.Add(rhsCurr.sNumSej);
                                          lstR20N.Add(rhsRef.sNumSej);
                                      }
                                  }
                              }
                          }
                      }
                  }
              }

              // This yields one row per matching _TRA line, so a stay with several _TRA rows or
              // several entries produces several alerts.
              var MesRejetTY = (from h in _REF_INFOS_COH_INTER
                                join t in _TRA on h.sNumSej equals t.sNumSej
                                select new { iNumSeqRHS = h.iNumSeqRHS, sNumSej = h.sNumSej, sNumSeqRHA = t.sNumSeqRHA });

              foreach (var h in MesRejetTY)
              {
                  if (lstR20N.Contains(h.sNumSej))
                      _ALERTES.Add(new ErreurSSR() { iNumSeqRHS = h.iNumSeqRHS, sNumSej = h.sNumSej, sNumSeqRHA = h.sNumSeqRHA, sCode_Err = "A900" });
              }



          }
          catch (Exception ex)
          {
              // The failure is wrapped with a message plus the original text, and ex is kept as
              // the inner exception.
              throw new Exception("ERREUR Cohérence entre les date de sortie et journées de présences " + Environment.NewLine + ex.Message, ex);
          }
        }
        /// <summary>
        /// Flags two stays of type 2, 3 or 4 when, in the same week number, a current weekly record
        /// shares at least one presence day with a reference weekly record of type 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ctrlInterRHS()
        {
          //1.3.0 - C210 - Intervalle hors d'un jour thérapeutique SSR - episode TM = 04
          //MR-003 [DM 9] du 16/10/2019 : C210=04 → A900
          try
          {


              // GROUPEMENT SELON LES NUMERO DE DEBUT DE SEJOUR
              IEnumerable<string> lstRefCohInter = _REF_INFOS_COH_INTER.GroupBy(i => i.sNumSej)
                                                .Select(i => new { NumSej = i.Key, qty = i.Count() })
                                                .Where(x => x.qty > 1)
                                                .Select(s => s.NumSej);

              IEnumerable<RefInfosCohInter> cohEntre = from ci in _REF_INFOS_COH_INTER
                                                       join le in lstRefCohInter
                                                       on ci.sNumSej equals le into table1
                                                       from le in table1 select ci;

              List<RefInfosCohInter> lstCohIntervalle = new List<RefInfosCohInter>();

              foreach (RefInfosCohInter c in cohEntre) { lstCohIntervalle.Add(c); }

              ArrayList lstR20N = new ArrayList();

              foreach (RefInfosCohInter rhsRef in cohEntre.OrderBy(r => r.sNumSej).ThenBy(r => r.dDate_Sor_Sej))
              {
                  // This list is overwritten by each reference weekly record; the initial empty
                  // list only serves until then.
                  List<DayOfWeek> listJourRef = new List<DayOfWeek>();

                  foreach (RefInfosCohInter rhsCurr in lstCohIntervalle.Where(r => r.sNumSej != rhsRef.sNumSej))
                  {
                      // These are the reference entry's weekly records whose own sTypHosp is "1";
                      // the lookup depends only on rhsRef.
                      var all = _REF_INFOS_COH_SEJ.Where(s => s.iRHSeq == rhsRef.iNumSeqRHS && s.sTypHosp == "1").ToList();
                      foreach (RefInfosCohSej premiereWeekRef in all)
                      {
                          listJourRef = premiereWeekRef.lJoursPres;
                          // petits séjours en hospitalisation PARTIELLE Ou EN HOSPIT COMPLETE
                          if ("234".Contains(rhsRef.sTypHosp) && "234".Contains(rhsCurr.sTypHosp))
                          {

                              var allWeek = _REF_INFOS_COH_SEJ.Where(s => s.iRHSeq == rhsCurr.iNumSeqRHS).ToList();
                              foreach (RefInfosCohSej cohCurr in allWeek)
                              {
                                  // Weeks are matched by iNumSem alone.
                                  if (cohCurr.iNumSem == premiereWeekRef.iNumSem)
                                  {
                                      // lPremier limits each week match to one pair, however many
                                      // days are shared. For example, both weeks listing Monday
                                      // and Tuesday add the pair once.
                                      Boolean lPremier = true;
                                      foreach (DayOfWeek a in listJourRef)
                                      {
                                          if (cohCurr.lJoursPres.Contains(a))
                                          {
                                              if (lPremier == true)
                                              {
                                                  // The sNumSej values are taken from the weekly
                                                  // records, not from the interval entries.
                                                  lstR20N.Add(premiereWeekRef.sNumSej);
                                                  lstR20N.Add(cohCurr.sNumSej);
                                                  lPremier = false;//R201 ou R213
                                              }
                                          }
                                      }

                                  }
                              }

                          }
                      }
                  }
              }

              // The filter on collected stays is applied inside the query, unlike in ctrlInterRHA,
              // and the alerts match that method's row-per-join behaviour.
              var MesRejetTY = (from h in _REF_INFOS_COH_INTER
                         join t in _TRA
                         on h.sNumSej equals t.sNumSej
                         where lstR20N.Contains(h.sNumSej)
                         select new { iRHSeq = h.iNumSeqRHS, sNumSej = h.sNumSej, sNumSeqRHA = t.sNumSeqRHA });
              foreach (var h in MesRejetTY)
              {
                  _ALERTES.Add(new ErreurSSR() { iNumSeqRHS = h.iRHSeq, sNumSej = h.sNumSej, sNumSeqRHA = h.sNumSeqRHA, sCode_Err = "A900" });
              }

          }
          catch (Exception ex)
          {
              throw new Exception("ERREUR Cohérence entre les date de sortie et journées de présences " + Environment.NewLine + ex.Message, ex);
          }
        }
    }
}
