/*
 * Runs the SSR complementary-control pipeline and writes its results. Traitement calls
 * Initialisation and a fixed series of controls; ControleSejoursIntercalaires among them adds to
 * the shared _ALERTES list. GenereFichiers then rewrites the RHA file and then the SHA file in
 * place, and Log writes the error and alert lists whatever happened. Each rewrite copies its file
 * to a ".tmp.txt" copy, reads the copy line by line, writes new content over the original and
 * deletes the copy in its finally block. The SHA rewrite reads the RHA file after Gr has rewritten
 * it, so its GME counts use the GME codes Gr substituted.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO;
using System.Resources;

using QUATEVIA.API.PP.SSR.CONTROLECOMP;
using QUATEVIA.API.PP.COMMUN.CtlFichComp;
using DOMAINE = CtrlCompSSR.DOMAINE;
using CtrlCompSSR.COMMUN;

namespace QUATEVIA.API.PP.SSR
{
    public partial class CtrlCompSSR
    {

        /// <summary>
        /// Flags overlapping stays among reference records whose entry date lies between
        /// Utils.DATE_DEB_DEFAUT and Utils.DATE_FIN_DEFAUT and differs from the exit date. It
        /// groups them by sCmd_BTDG and keeps groups holding more than one record with a non-null
        /// sNumSej, counted after Distinct, which uses the type's own equality. Stays that overlap
        /// within such a group get an A900 alert.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ControleSejoursIntercalaires()
        {
            try
            {
                IEnumerable<RefInfosCohInter> IEInfosJ =
                    _REF_INFOS_COH_INTER.Where<RefInfosCohInter>(
                        (l) => l.dDate_Ent_Sej >= Utils.DATE_DEB_DEFAUT && l.dDate_Ent_Sej <= Utils.DATE_FIN_DEFAUT && l.dDate_Ent_Sej != l.dDate_Sor_Sej);


                var infosCmdMultiples =
                    from l in IEInfosJ
                    group l by l.sCmd_BTDG into groupe
                    let DistinctDt = (
                        from infos in groupe
                        where infos.sNumSej != null
                        select infos).Distinct().Count()
                    where DistinctDt > 1
                    select new { sCmd_BTDG = groupe.Key };


                IEnumerable<RefInfosCohInter> IEInfosCmd = from l in IEInfosJ
                                                           join cmd in infosCmdMultiples
                                                               on l.sCmd_BTDG equals cmd.sCmd_BTDG
                                                           select l;


                // Materialized copy of the matched records, so the inner loop filters this list
                // instead of re-running the grouping and join query for each outer record.
                List<RefInfosCohInter> lstFinal = new List<RefInfosCohInter>();
                foreach (RefInfosCohInter RefInfos in IEInfosCmd)
                {
                    lstFinal.Add(RefInfos);
                }


                ArrayList lstErrSej = new ArrayList();

                //1) sejours intercalaires
                foreach (RefInfosCohInter rhsRef in IEInfosCmd.OrderBy(a => a.sCmd_BTDG).ThenBy(a => a.dDate_Ent_Sej))
                {
                    // hs includes rhsRef itself; the sNumSej inequality below keeps a stay from
                    // matching itself.
                    IEnumerable<RefInfosCohInter> hs = lstFinal.Where(a => a.sCmd_BTDG == rhsRef.sCmd_BTDG);

                    foreach (RefInfosCohInter rhsAutre in hs.OrderBy(a => a.dDate_Ent_Sej))
                    {
                        // Only forward overlaps match. With S1 (1 to 10 March) as reference, S2
                        // entering on 5 March matches, but with S2 as reference, S1 entering on 1
                        // March does not. Both bounds are inclusive, so entry on the reference's
                        // exit date also matches. Repeated pairs only add duplicate numbers, which
                        // Contains below does not care about.
                        if (rhsAutre.sNumSej != rhsRef.sNumSej && rhsAutre.dDate_Ent_Sej >= rhsRef.dDate_Ent_Sej && rhsAutre.dDate_Ent_Sej <= rhsRef.dDate_Sor_Sej)
                        {
                            lstErrSej.Add(rhsAutre.sNumSej);
                            lstErrSej.Add(rhsRef.sNumSej);
                        }
                    }
                }

                // Alerts come from the whole _REF_INFOS_COH_INTER list, not only the filtered
                // records. The join yields one row per matching _TRA entry, so a stay with several
                // _TRA rows gets one A900 alert per row; iNumSeqRHS carries iNumSortSPE here.
                var IEErreurs = from a in _REF_INFOS_COH_INTER
                                join v in _TRA on a.sNumSej equals v.sNumSej
                                select new
                                {
                                    sNumSej = a.sNumSej,
                                    iNumSeqRHS = a.iNumSortSPE,
                                    sNumSeqRHA = a.sNumSeqRHA,
                                    sIdent = v.sIdent
                                };

                foreach (var ma in IEErreurs)
                {
                    if (lstErrSej.Contains(ma.sNumSej))
                    {
                        _ALERTES.Add(new ErreurSSR
                        {
                            iNumSeqRHS = ma.iNumSeqRHS,
                            sNumSej = ma.sNumSej,
                            sNumSeqRHA = ma.sNumSeqRHA,
                            sCode_Err = "A900"
                        });
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("ERREUR Cohérence entre les date de sortie et journées de présences " + Environment.NewLine + ex.Message, ex);
            }
        }

        /// <summary>
        /// Traitement
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Traitement()
        {
            // The controls run after Initialisation and in this fixed order, and GenereFichiers
            // comes last so it sees every error and alert they produced. Log runs in finally, so
            // it records whatever the lists hold even when a step throws.
            try
            {
                Initialisation();
                ControleR800();
                ControleR801();
                ControleR802R803();
                AlertesR804();
                ControleSejoursIntercalaires();
                AlertesR805();
                ControleR806();
                ControleA901();
                GenereFichiers();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                Log();
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GenereFichiers()
        {
            // Gr runs before _ALERTES is appended to _INFOS_ERR, so alerts do not change the GME,
            // return code or error flag of RHA lines. After the append, the error list handed to
            // the log also holds the alerts.
            try
            {
                Gr();
                _INFOS_ERR.AddRange(_ALERTES);
                GrGlb();
                GenereLegDef();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GrGlb()
        {
            // Overwrites any leftover temporary copy; the copy becomes the input, and SHAFile
            // itself is truncated and rewritten below.
            File.Copy(SHAFile, SHAFile + ".tmp.txt", true);
            StreamReader objStreamReader = null;
            StreamWriter objStreamWriter = null;
            String strLigne = String.Empty;


            StringBuilder objLigneSHA = new StringBuilder();
            InfosRHA[] RHARecord = null;
            try
            {
                // Loads every RHA line, as already rewritten by Gr, into memory once; each SHA
                // line is matched against this array on sNumSeqRHA.
                RHARecord = File.ReadAllLines(RHAFile, Encoding.Default)
                            .Select<String, InfosRHA>(l => InfosRHA.Parse(l))
                            .OfType<InfosRHA>()
                            .ToArray<InfosRHA>();


                objStreamReader = new StreamReader(SHAFile + ".tmp.txt", System.Text.Encoding.Default);
                objStreamWriter = new StreamWriter(SHAFile, false, System.Text.Encoding.Default);

                while ((strLigne = objStreamReader.ReadLine()) != null)
                {
                    // Blank lines are not written back, so they disappear from the rewritten file.
                    if (strLigne.Trim().Length != 0)
                    {
                        InfosSHA OSHACurr = InfosSHA.Parse(strLigne);


                        IEnumerable<InfosRHA> IRHARecordU = RHARecord
                                                            .Where(RHARecordCurr => RHARecordCurr.sNumSeqRHA == OSHACurr.sNumSeqRHA)
                                                            .Select(RHARecordCurr => RHARecordCurr);

                        // Keeps the first 42 characters of the SHA line and rebuilds everything
                        // after them; a line shorter than 42 characters throws here.
                        objLigneSHA.Append(strLigne.Substring(0, 42));
                        // Two-digit counts of distinct sCM and distinct sGME values for this
                        // sequence; more than 99 would widen the field.
                        objLigneSHA.Append(IRHARecordU.Select(x => new { CmcCurr = x.sCM }).Distinct().Count().ToString("00"));
                        objLigneSHA.Append(IRHARecordU.Select(x => new { GmdCurr = x.sGME }).Distinct().Count().ToString("00"));

                        // Anonymous types compare by value, so Distinct drops repeated sCM values
                        // while keeping the sorted first-seen order. Each block is the three-digit
                        // total of lJoursPres entries over the sequence's records with that sCM,
                        // followed by the sCM itself. For example, two records with sCM "08"
                        // holding 4 and 3 days give "00708".
                        var cmcGroup = IRHARecordU.Select(x => new { CmcCurr = x.sCM }).OrderBy(x => x.CmcCurr).Distinct();
                        foreach (var CmcGroupe in cmcGroup)
                        {
                            objLigneSHA.Append(IRHARecordU
                                .Where(x => x.sCM == CmcGroupe.CmcCurr && x.sNumSeqRHA == OSHACurr.sNumSeqRHA)
                                .Select(x => new { iNbJourPresenceRHA = x.lJoursPres.Count })
                                .Sum(x => x.iNbJourPresenceRHA).ToString("000") + CmcGroupe.CmcCurr);
                        }

                        // GME blocks use the same layout and follow all the sCM blocks, in the
                        // order of the two counts written above. For example, one record with GME
                        // X and 12 days appends "012" then X.
                        var gmdGroup = IRHARecordU.Select(x => new { GmdCurr = x.sGME }).OrderBy(x => x.GmdCurr).Distinct();
                        foreach (var GmdGroupe in gmdGroup)
                        {
                            objLigneSHA.Append(IRHARecordU
                                .Where(x => x.sGME == GmdGroupe.GmdCurr && x.sNumSeqRHA == OSHACurr.sNumSeqRHA)
                                .Select(x => new { iNbJours = x.lJoursPres.Count })
                                .Sum(x => x.iNbJours).ToString("000") + GmdGroupe.GmdCurr);
                        }

                        objStreamWriter.WriteLine("{0}", objLigneSHA.ToString());
                        // Clears the builder so the next SHA line starts empty.
                        objLigneSHA.Remove(0, objLigneSHA.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GENERATION FICHIER DEFINITIF SHA" + Environment.NewLine + ex.Message, ex);
            }
            finally
            {
                // Reader and writer are closed before the temporary copy is deleted, because the
                // reader still holds it open.
                if (objStreamReader != null)
                {
                    objStreamReader.Close();
                }
                if (objStreamWriter != null)
                {
                    objStreamWriter.Close();
                }
                //on supprime le fichier de travail
                if (File.Exists(SHAFile + ".tmp.txt"))
                {
                    File.Delete(SHAFile + ".tmp.txt");
                }
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Gr()
        {
            // Rewrites the RHA file. Each line whose RHA and RHS sequence numbers match a coded
            // error gets GME 9096Z0 unless its GME already starts with "90". It also takes its
            // return code from that error when its own is "000", and gets an error flag. Other
            // lines keep their GME, return code and flag.
            File.Copy(RHAFile, RHAFile + ".tmp.txt", true);
            StreamReader objStreamReader = null;

            StreamWriter objStreamWriter = null;

            // These starting values are never written out, because both branches below set all
            // three before the line is rebuilt.
            string sGME = "@@@@@@";
            string sCodeRetourOrigine = "000";
            string sCodeErreurOrigine = "0";
            string strLigne = String.Empty;
            StringBuilder objLigneRHA = new StringBuilder();
            try
            {
                objStreamReader = new StreamReader(RHAFile + ".tmp.txt", System.Text.Encoding.Default);

                objStreamWriter = new StreamWriter(RHAFile, false, System.Text.Encoding.Default);

                // Only errors with a code count; they are grouped by RHA and RHS sequence to give
                // one error count per RHA line.
                List<ErreurSSR> lstErreurs = _INFOS_ERR.FindAll(e => !String.IsNullOrEmpty(e.sCode_Err));

                // Deferred query: the grouping is evaluated again each time erreurEnum is
                // enumerated, once or more per RHA line. The matching below only checks whether a
                // group exists for the line's key.
                IEnumerable<CodeErreurRHA> erreurEnum = lstErreurs.GroupBy(e => new
                {
                    sNumSeqRHA = e.sNumSeqRHA,
                    iNumSeqRHS = e.iNumSeqRHS
                }).Select(l => new CodeErreurRHA
                {
                    sNumSeqRHA = l.Key.sNumSeqRHA,
                    iNumSeqRHS = l.Key.iNumSeqRHS,
                    sIndicateur = "E",
                    iNbErreur = l.Count()
                });


                while ((strLigne = objStreamReader.ReadLine()) != null)
                {
                    if (strLigne.Trim().Length != 0)
                    {
                        InfosRHA RHACurr = InfosRHA.Parse(strLigne);

                        IEnumerable<CodeErreurRHA> matchErreur = erreurEnum.Where(e => e.sNumSeqRHA == RHACurr.sNumSeqRHA && e.iNumSeqRHS == RHACurr.iNumSeqRHS);

                        if (matchErreur.Count<CodeErreurRHA>() > 0)
                        {
                            // For example, an erroneous line with GME 0801A1 is written with
                            // 9096Z0, while one already holding 9012B3 keeps it.
                            if (!RHACurr.sGME.StartsWith("90"))
                            {
                                sGME = "9096Z0";
                            }
                            else
                            {
                                sGME = RHACurr.sGME;
                            }
                            //code 000, test series indique erreur
                            if (RHACurr.sCodeRetour == "000")
                            {
                                // Takes characters 1 to 3 of the first matching error that has a code;
                                // a code shorter than 4 characters throws here.
                                sCodeRetourOrigine = (lstErreurs.Find(it => it.sNumSeqRHA == RHACurr.sNumSeqRHA && it.iNumSeqRHS == RHACurr.iNumSeqRHS).sCode_Err).Substring(1, 3);
                            }
                            else
                            {
                                // A return code other than "000" already on the line is kept even
                                // when errors match.
                                sCodeRetourOrigine = RHACurr.sCodeRetour;
                            }
                            // Sets "X" only when a matching error has an RHA number starting with
                            // neither "T" nor "R"; otherwise the flag is a blank.
                            IEnumerable<CodeErreurRHA> notDupli = erreurEnum.Where(ev => ev.sNumSeqRHA == RHACurr.sNumSeqRHA && !ev.sNumSeqRHA.StartsWith("T"));
                            IEnumerable<CodeErreurRHA> onlyDupli = notDupli.Where(ev => ev.iNumSeqRHS == RHACurr.iNumSeqRHS && !ev.sNumSeqRHA.StartsWith("R"));

                            if (onlyDupli.Count<CodeErreurRHA>() > 0)
                            {
                                sCodeErreurOrigine = "X";
                            }
                            else
                            {
                                sCodeErreurOrigine = " ";
                            }
                        }
                        else
                        {
                            sGME = RHACurr.sGME;
                            sCodeRetourOrigine = RHACurr.sCodeRetour;
                            sCodeErreurOrigine = RHACurr.sIndicErr;
                        }


                        // Columns 29 to 38 are replaced: sGME (6 chars), the return code (3) and
                        // the error flag (1), where InfosRHA reads them.
                        objLigneRHA.Append(strLigne.Substring(0, 29));
                        objLigneRHA.Append(sGME);
                        objLigneRHA.Append(sCodeRetourOrigine);
                        objLigneRHA.Append(sCodeErreurOrigine);
                        // Everything from column 39 onward is copied unchanged.
                        objLigneRHA.Append(strLigne.Substring(39));
                        objStreamWriter.WriteLine("{0}", objLigneRHA.ToString());
                        objLigneRHA.Remove(0, objLigneRHA.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GENERATION FICHIER DEFINITIF RHA" + Environment.NewLine + ex.Message, ex);
            }
            finally
            {
                if (objStreamReader != null)
                {
                    objStreamReader.Close();
                }
                if (objStreamWriter != null)
                {
                    objStreamWriter.Close();
                }
                //on supprime le fichier de travail
                if (File.Exists(RHAFile + ".tmp.txt"))
                {
                    File.Delete(RHAFile + ".tmp.txt");
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Log()
        {
            // Builds a DOMAINE.Log from the establishment identifiers, year, period, the two log
            // names and both lists, then lets it write the logs. Any exception is rethrown to
            // Traitement, which calls this from its finally block.
            try
            {
                DOMAINE.Log OLog = new DOMAINE.Log
                {
                    sFiness = _finess,
                    sAnnee = _year,
                    iPeriode = _period,
                    sNomLogGeneral = _sNomLogG,
                    sNomLogDetaile = _sNomLogD,
                    OLstErr = _INFOS_ERR,
                    OLstAlerte = _ALERTES
                };


                OLog.GenereLog();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

    }
}
