using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using QUATEVIA.API.PP.SSR.CONTROLECOMP;
using CtrlCompSSR.COMMUN;

namespace QUATEVIA.API.PP.SSR
{
    public partial class CtrlCompSSR
    {
        #region Alertes R804 Cohérence sur les permissions du patient 

        /// <summary>
        ///  #R804 ==> CTRLCOMP 10.1.8.8.1
        ///  # R804 Cohérence sur les permissions du patient.
        ///  #R804#C1 = Journées RHS non couvertes par l'activité (SEJ sup 1jr)
        ///  regle = 
        /// SI (SEJ_RHS sup à 1jr oui sans hebergement) et (le jour d'entree n'est pas = RHA.activite) 
        ///    ou (le jour de sortie n'est pas = RHA.activité) ET (ce n'est pas un séjour ambu) ALORS le séjour global est en rejet
        ///    
        /// </summary>
        private void fMaj_Alerte_R804()
        {
            // Only stays whose _REF_INFOS_SEJ entry has hospitBool set are checked; the join
            // repeats a week row once per matching stay entry.
            try
            {
                // sur les sejours.

                var lstCohSejHDJ = from refCohSej in _REF_INFOS_COH_SEJ
                               join infoSej in _REF_INFOS_SEJ.Where(x => x.hospitBool == true) on refCohSej.sNumSej equals infoSej.sNumSej
                               select refCohSej;

                ErreurSSR TStrsInfoSejourErr = null;
                ErreurSSR TStrsInfoSejourErrPrev = null;

                List<bool> lstCurr = null;
                List<bool> lstPrev = null;

                // Sentinel previous row. Its stay number and week -1 never match a real row, so
                // the first row always starts with no previous week.
                RefInfosCohSej TRefCohSejPrev = new RefInfosCohSej()
                {
                    sNumSej = "@@@@@@@",
                    iNumSem = -1
                };

                int iMemoireNombreDeJoursManquants;

                // on boucle par sejour pour determiner si il ya des pb de coherences dans les jours couverts. Ce sont des alertes
                foreach (RefInfosCohSej row in lstCohSejHDJ.OrderBy(x => x.sNumSej).ThenBy(y => y.sAnnee).ThenBy(y => y.iNumSem))
                {
                    // The run of missing days restarts on every week row. Runs crossing a week
                    // boundary are carried only by replaying the previous week's Saturday and
                    // Sunday below.
                    iMemoireNombreDeJoursManquants = 0;

                    TStrsInfoSejourErr = new ErreurSSR()
                    {
                        sNumSeqRHA = row.sNumSeqRHA,
                        iNumSeqRHS = row.iNumSeqRHS,
                        sCode_Err = "R804",
                        sNumSej = row.sNumSej,
                    };

                    // Flags, indexed Monday = 0 to Sunday = 6, of the days of this week that fall
                    // inside the stay.
                    lstCurr = GetJourAControler(row);

                    // The previous week's days count only for the same stay and the next week: the
                    // week number exactly one higher, or week 1 after the last week of the year
                    // before (the week of 28 December). Any other gap restarts the run.
                    if (row.sNumSej != TRefCohSejPrev.sNumSej)
                        lstPrev = null;
                    else if (row.iNumSem != (TRefCohSejPrev.iNumSem + 1) && !(row.iNumSem == 1 && TRefCohSejPrev.iNumSem == commun.AppelDllExternes.CalculNumSem("2812" + TRefCohSejPrev.sAnnee) % 100))
                        lstPrev = null;

                    // Replays the previous week's weekend to seed the counter. Any alert found
                    // here goes to the previous week's error, not the current one.
                    if (lstPrev != null)
                    {
                        if (lstPrev[5]) //SAMEDI
                            iMemoireNombreDeJoursManquants = Controle_PERMISSION(DayOfWeek.Saturday, TRefCohSejPrev, iMemoireNombreDeJoursManquants, TStrsInfoSejourErrPrev, null);

                        if (lstPrev[6])  //DIMANCHE
                            iMemoireNombreDeJoursManquants = Controle_PERMISSION(DayOfWeek.Sunday, TRefCohSejPrev, iMemoireNombreDeJoursManquants, TStrsInfoSejourErrPrev, null);
                    }

                    // Monday and Tuesday also pass the previous week's error, because a run of
                    // three can start in the previous week. Example: Saturday and Sunday missing,
                    // then Monday missing, reaches the third day on Monday. So does Sunday, Monday
                    // and Tuesday missing.
                    if (lstCurr[0])
                        iMemoireNombreDeJoursManquants = Controle_PERMISSION(DayOfWeek.Monday, row, iMemoireNombreDeJoursManquants, TStrsInfoSejourErr, TStrsInfoSejourErrPrev);

                    if (lstCurr[1])
                        iMemoireNombreDeJoursManquants = Controle_PERMISSION(DayOfWeek.Tuesday, row, iMemoireNombreDeJoursManquants, TStrsInfoSejourErr, TStrsInfoSejourErrPrev);

                    // From Wednesday on, three missing days in a row all fall in the current week,
                    // so the previous week's error is not passed.
                    if (lstCurr[2])
                        iMemoireNombreDeJoursManquants = Controle_PERMISSION(DayOfWeek.Wednesday, row, iMemoireNombreDeJoursManquants, TStrsInfoSejourErr, null);

                    // From Thursday on, the days are skipped once this week's error is already in
                    // _ALERTES.
                    if (lstCurr[3] && !_ALERTES.Contains(TStrsInfoSejourErr))
                        iMemoireNombreDeJoursManquants = Controle_PERMISSION(DayOfWeek.Thursday, row, iMemoireNombreDeJoursManquants, TStrsInfoSejourErr, null);

                    if (lstCurr[4] && !_ALERTES.Contains(TStrsInfoSejourErr))
                        iMemoireNombreDeJoursManquants = Controle_PERMISSION(DayOfWeek.Friday, row, iMemoireNombreDeJoursManquants, TStrsInfoSejourErr, null);

                    if (lstCurr[5] && !_ALERTES.Contains(TStrsInfoSejourErr))
                        iMemoireNombreDeJoursManquants = Controle_PERMISSION(DayOfWeek.Saturday, row, iMemoireNombreDeJoursManquants, TStrsInfoSejourErr, null);

                    if (lstCurr[6] && !_ALERTES.Contains(TStrsInfoSejourErr))
                        iMemoireNombreDeJoursManquants = Controle_PERMISSION(DayOfWeek.Sunday, row, iMemoireNombreDeJoursManquants, TStrsInfoSejourErr, null);

                    // reconstruction du seej precedent pour la fonction Controle_PERMISSION
                    TStrsInfoSejourErrPrev = TStrsInfoSejourErr;

                    // reconstruction des jours du sejour precedent pour la fonction Controle_PERMISSION
                    lstPrev = lstCurr;

                    // reconstruction des refs les sejour precedent pour la fonction Controle_PERMISSION
                    TRefCohSejPrev = row;
                }

            }
            catch (Exception ex)
            {
                throw new Exception("ALERTE Cohérence sur les permissions du patient" + Environment.NewLine + ex.Message, ex);
            }

        }






        /// <summary>
        /// All seven days start as checked. Days before the entry and after the exit are cleared
        /// only when that date falls in the row's week.
        /// </summary>
        private List<bool> GetJourAControler(RefInfosCohSej TRefCohSej)
        {
            List<bool> lstBoolCurr;
            try
            {
                lstBoolCurr = new List<bool>()
                {
                    true, true, true, true, true, true, true
                };

                //  est ce que la date d'entree a eut lieu dans la semaine de prise en charge à controler= => TRUE 
                if (ComparerSemaineJourAControler(TRefCohSej.dDate_Ent_UM.Day.ToString("00") + TRefCohSej.dDate_Ent_UM.Month.ToString("00") + TRefCohSej.dDate_Ent_UM.Year.ToString("0000"),
                    TRefCohSej.iNumSem, TRefCohSej.sAnnee) == 0)
                    lstBoolCurr = InitJourACtrl_ENTREE(lstBoolCurr, TRefCohSej.dDate_Ent_UM.DayOfWeek);

                //  est ce que la date de sortie a eut lieu dans la semaine de prise en charge à controler= => TRUE 
                if (ComparerSemaineJourAControler(TRefCohSej.dDate_Sor_UM.Day.ToString("00") + TRefCohSej.dDate_Sor_UM.Month.ToString("00") + TRefCohSej.dDate_Sor_UM.Year.ToString("0000"),
                    TRefCohSej.iNumSem, TRefCohSej.sAnnee) == 0)
                    lstBoolCurr = InitJourACtrl_SORTIE(lstBoolCurr, TRefCohSej.dDate_Sor_UM.DayOfWeek);
            }
            catch (Exception ex)
            {
                throw new Exception("CTR PERMISSION InitJourACtrl" + Environment.NewLine + ex.Message, ex);
            }
            return lstBoolCurr;
        }

        /// <summary>
        /// controler si la journee couverte existe repectivement dans l'admi ou dans le sejour.
        /// si non , incrementer l'erreur. 
        /// si oui , remettre l'erreur a 0.
        /// 
        /// </summary>
        private int Controle_PERMISSION(DayOfWeek tJour, RefInfosCohSej TRefCohSej, int iNombreJourManquants, ErreurSSR tErrSej, ErreurSSR tErrSejPrev)
        {
            try
            {
                if (!TRefCohSej.lJoursPres.Contains(tJour))
                {
                    if (iNombreJourManquants >= 2)
                    {
                        if (!this._ALERTES.Contains(tErrSej))
                            _ALERTES.Add(tErrSej);

                        if (tErrSejPrev != null)
                            if (!this._ALERTES.Contains(tErrSejPrev))
                                _ALERTES.Add(tErrSejPrev);
                    }
                    // The count keeps growing past 2, so every further missing day in the same run
                    // finds the error already present.
                    iNombreJourManquants++;
                }
                else
                    iNombreJourManquants = 0;
            }
            catch (Exception ex)
            {
                throw new Exception("CTR PERMISSION Controle_PERMISSION" + Environment.NewLine + ex.Message, ex);
            }

            return iNombreJourManquants;
        }

        /// <summary>
        /// Clears every day before the entry day, using Monday = 0, not DayOfWeek numbering where
        /// Sunday is 0. For example, a Wednesday entry clears Monday and Tuesday. The list is
        /// changed in place and also returned.
        /// </summary>
        private List<bool> InitJourACtrl_ENTREE(List<bool> lstBoolCurr, DayOfWeek tJourEntree)
        {
            try
            {
                if (tJourEntree != DayOfWeek.Monday)
                {
                    lstBoolCurr[0] = false;

                    if (tJourEntree != DayOfWeek.Tuesday)
                    {
                        lstBoolCurr[1] = false;

                        if (tJourEntree != DayOfWeek.Wednesday)
                        {
                            lstBoolCurr[2] = false;

                            if (tJourEntree != DayOfWeek.Thursday)
                            {
                                lstBoolCurr[3] = false;

                                if (tJourEntree != DayOfWeek.Friday)
                                {
                                    lstBoolCurr[4] = false;

                                    if (tJourEntree != DayOfWeek.Saturday)
                                    {
                                        lstBoolCurr[5] = false;

                                        if (tJourEntree != DayOfWeek.Sunday)
                                        {
                                            lstBoolCurr[6] = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CTR PERMISSION Journees_a_controlerENTREE" + Environment.NewLine + ex.Message, ex);
            }

            return lstBoolCurr;
        }
        /// <summary>
        /// Mirror of the entry rule: clears every day after the exit day. For example, a Thursday
        /// exit clears Friday, Saturday and Sunday. A Sunday exit clears nothing.
        /// </summary>
        private List<bool> InitJourACtrl_SORTIE(List<bool> lstBoolCurr, DayOfWeek tJourSortie)
        {
            try
            {
                if (tJourSortie != DayOfWeek.Sunday)
                {
                    lstBoolCurr[6] = false;

                    if (tJourSortie != DayOfWeek.Saturday)
                    {
                        lstBoolCurr[5] = false;

                        if (tJourSortie != DayOfWeek.Friday)
                        {
                            lstBoolCurr[4] = false;

                            if (tJourSortie != DayOfWeek.Thursday)
                            {
                                lstBoolCurr[3] = false;

                                if (tJourSortie != DayOfWeek.Wednesday)
                                {
                                    lstBoolCurr[2] = false;

                                    if (tJourSortie != DayOfWeek.Tuesday)
                                    {
                                        lstBoolCurr[1] = false;

                                        if (tJourSortie != DayOfWeek.Monday)
                                        {
                                            lstBoolCurr[0] = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CTR PERMISSION Journees_a_controlerSORTIE" + Environment.NewLine + ex.Message, ex);
            }
            return lstBoolCurr;
        }


        #endregion
        #region Alertes R805 Cohérence sur la présence du patient en HDJ
        /// <summary>
        /// 
        /// #R805 ==> CTRLCOMP 10.1.8.8.2
        /// # R805 | Cohérence sur la présence du patient en HDJ : #alerte
        /// regle :
        /// rechercher le  firstsem ( @numSem du sejour)
        /// rechercher le  lastsem ( @numSem du sejour)
        /// rechercher si il ya des actes thèrapeutiques RHA non effectués sur les journées du sejour
        /// SI A EXECUTE POUR TT LES JOURS DU SEJOURS comme 0 alors ERREUR R805
        /// </summary>
        private void fMaj_Alerte_805()
        {
            try
            {
                var lstCohSejHDJ = from refCohSej in _REF_INFOS_COH_SEJ
                                join infoSej in _REF_INFOS_SEJ.Where(x => x.hospitBool == true) on refCohSej.sNumSej equals infoSej.sNumSej
                                select refCohSej;

                foreach (RefInfosCohSej row in lstCohSejHDJ)
                {
                    // The alert is raised when the week's lJoursPres holds seven entries. No check
                    // for an existing entry is made, so duplicate rows give duplicate alerts.
                    if (row.lJoursPres.Count == 7)
                    {
                        _ALERTES.Add(new ErreurSSR()
                        {
                            sNumSeqRHA = row.sNumSeqRHA,
                            iNumSeqRHS = row.iNumSeqRHS,
                            sCode_Err = "R805",
                            sNumSej = row.sNumSej,
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ALERTE Cohérence sur la présence du patient en HDJ" + Environment.NewLine + ex.Message, ex);
            }

        }
        #endregion
        #region Alertes R806 Cohérence entre la date de sortie et le n° de semaine

        /// <summary>
        /// #R806 ==> ALERTE FIGEE CTRLCOMP 12.1.1.8.1
        /// # R806 | Cohérence entre la date de sortie et le n° de semaine du dernier acte du séjour dans l'année considérée : #alerte
        /// 
        ///  110.1	Dernier RHA de fin de séjour
        ///  si la semaine en cours n'est pas egale a la semaine de sortie. notification d'alerte
        ///  
        ///  
        /// </summary>
        private void fMaj_Alerte_806()
        {
            List<string> lstSejSemSortie;
            IEnumerable<ErreurSSR> rowsRESULT;
            RefInstance refInst;

            try
            {
                refInst = new RefInstance();


                lstSejSemSortie = new List<string>();


                // Collects the stays having at least one row whose iNumSem equals the value
                // refInst derives from that row's exit date. A stay collected here raises no R806.
                lstSejSemSortie.AddRange((from TcohSejour in _REF_INFOS_COH_SEJ
                                        where TcohSejour.iNumSem == refInst.getNumSemaine(TcohSejour.dDate_Sor_UM)
                                        select TcohSejour.sNumSej)
                                             .ToList<string>());


                // The query is deferred and is evaluated by AddRange. One R806 is made for each
                // last-act row of a stay that has no matching week and is not in LstExclusSej. It
                // goes to _INFOS_ERR, not _ALERTES.
                rowsRESULT = from TcohSejour in _REF_INFOS_COH_SEJ
                             where TcohSejour.bDernierActeFinSej == true
                             where !lstSejSemSortie.Contains(TcohSejour.sNumSej) == true
                             where !LstExclusSej.Contains(TcohSejour.sNumSej) == true
                             select new ErreurSSR()
                             {
                                 iNumSeqRHS = TcohSejour.iNumSeqRHS,
                                 sNumSej = TcohSejour.sNumSej,
                                 sNumSeqRHA = TcohSejour.sNumSeqRHA,
                                 sCode_Err = "R806",
                             };

                this._INFOS_ERR.AddRange(rowsRESULT);
            }
            catch (Exception ex)
            {
                throw new Exception("ALERTE Cohérence entre la date de sortie et le n° de semaine" + Environment.NewLine + ex.Message, ex);
            }
        }

        #endregion

        #region Données administratives en doublon

        private void fMaj_Erreur_Donnees_Administratives_En_Doublon()
        {
            try
            {
                // Joins coherence rows with _TRA on the stay number, so each pair of coherence row
                // and admission row is a separate result.
                var lstCohSejTRA = from TCohSej in _REF_INFOS_COH_SEJ
                                join TAdmi in _TRA on TCohSej.sNumSej equals TAdmi.sNumSej
                                select new
                                {
                                    TCohSej.sNumSej,
                                    TCohSej.iNumSeqRHS,
                                    TCohSej.sNumSeqRHA,
                                    TAdmi.sNumAdmin
                                };

                foreach (var row in lstCohSejTRA)
                {
                    // An A901 is made for each joined row whose stay or admission number is
                    // excluded. A stay with several rows or admissions therefore gives several
                    // errors.
                    if (this.LstExclusSej.Contains(row.sNumSej) ||
                        this.LstExclusAdmin.Contains(row.sNumAdmin))
                    {
                        _INFOS_ERR.Add(new ErreurSSR()
                        {
                            iNumSeqRHS = row.iNumSeqRHS,
                            sNumSej = row.sNumSej,
                            sNumSeqRHA = row.sNumSeqRHA,
                            sCode_Err = "A901"
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ERREUR Doublons sur données administratives" + Environment.NewLine + ex.Message, ex);
            }
        }
        #endregion
    }
}
