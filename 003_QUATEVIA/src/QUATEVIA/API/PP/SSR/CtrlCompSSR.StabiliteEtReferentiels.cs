/*
 * Builds two cross-reference arrays and adds control errors to _INFOS_ERR, using LINQ pipelines of
 * inner joins, filters and projections over the shared arrays _TRA, _ANO, _RHS, _REF_INFOS_SEJ and
 * _REF_INFOS_STAB. Each key, filter and projection method is turned into a delegate on first use
 * and kept in a field, so later calls reuse the same instance. InitREF_INFOS_COH_INTER reads
 * _REF_INFOS_SEJ, so that array must be filled before it runs. GetErrControlesCompFinaux turns
 * each line of the LegFile legend into one error per listed code. The four CtrlStabil methods each
 * match _REF_INFOS_STAB with _REF_INFOS_SEJ on one field and add one error for each pair their
 * filter keeps.
 */
using QUATEVIA.API.PP.SSR.CONTROLECOMP;
using CtrlCompSSR.COMMUN;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;


namespace QUATEVIA.API.PP.SSR
{
  public partial class CtrlCompSSR
  {
        /// <summary>
        /// Pairs TRA entries with ANO entries that share the CleTraCohInter/CleAnoCohInter key.
        /// Enumerable.Join is an inner join, so entries without a partner are dropped. A key shared
        /// by two TRA entries and three ANO entries gives six pairs. Elements whose key is null
        /// never match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitREF_INFOS_COH_INTER()
        {
            IEnumerable<TraAno<InfosTRA, InfosANO>> source = Enumerable.Join(_TRA, _ANO, dlgCleTraCohInter ?? (dlgCleTraCohInter = new Func<InfosTRA, string>(CleTraCohInter)), dlgCleAnoCohInter ?? (dlgCleAnoCohInter = new Func<InfosANO, string>(CleAnoCohInter)), dlgTraAnoCohInter ?? (dlgTraAnoCohInter = new Func<InfosTRA, InfosANO, TraAno<InfosTRA, InfosANO>>(TraAnoCohInter)));

            // Groups the pairs by a five-part key and keeps only the TRA side of each pair. A TRA
            // entry matched by several ANO entries therefore appears that many times in its group.
            var group = Enumerable.GroupBy(
                source, 
                dlgCleGroupeCohInter ?? (dlgCleGroupeCohInter = new Func<TraAno<InfosTRA, InfosANO>, CleTraAno<string, string, string, string, string>>(CleGroupeCohInter)),
                dlgTraDuGroupeCohInter ?? (dlgTraDuGroupeCohInter = new Func<TraAno<InfosTRA, InfosANO>, InfosTRA>(TraDuGroupeCohInter)));
            // InfosGroupeCohInter reduces each group to one InfosTraAno record, so there is one
            // record per distinct five-part key.
            var select1 = Enumerable.Select(group, dlgInfosGroupeCohInter ?? (dlgInfosGroupeCohInter = new Func<IGrouping<CleTraAno<string, string, string, string, string>, InfosTRA>, InfosTraAno<string, string, string, string, string>>(InfosGroupeCohInter)));
            // Second inner join, this time with _REF_INFOS_SEJ. Records with no matching stay
            // entry vanish, and a key that matches several stay entries yields one row for each.
            var source2 = Enumerable.Join(
                select1,
                _REF_INFOS_SEJ,
                dlgCleInfosCohInter ?? (dlgCleInfosCohInter = new Func<InfosTraAno<string, string, string, string, string>, string>(CleInfosCohInter)),
                dlgCleSejCohInter ?? (dlgCleSejCohInter = new Func<RefInfosStabilite, string>(CleSejCohInter)),
                dlgInfosSejCohInter ?? (dlgInfosSejCohInter = new Func<InfosTraAno<string, string, string, string, string>, RefInfosStabilite, TraAnoSej<InfosTraAno<string, string, string, string, string>, RefInfosStabilite>>(InfosSejCohInter)));
            var where = Enumerable.Where(source2, dlgFiltreCohInter ?? (dlgFiltreCohInter = new Func<TraAnoSej<InfosTraAno<string, string, string, string, string>, RefInfosStabilite>, bool>(FiltreCohInter)));
            var select2 = Enumerable.Select(where, dlgResultatCohInter ?? (dlgResultatCohInter = new Func<TraAnoSej<InfosTraAno<string, string, string, string, string>, RefInfosStabilite>, RefInfosCohInter>(ResultatCohInter)));
            // None of the steps above has run yet. ToArray runs the whole chain once and stores
            // the result, so later changes to _TRA, _ANO or _REF_INFOS_SEJ only show after this
            // method is called again.
            _REF_INFOS_COH_INTER = Enumerable.ToArray(select2);
        }

        /// <summary>
        /// Fills _REF_INFOS_CTRL_CDARR with the same pattern: an inner join of _RHS with _TRA on
        /// the CdArr keys, then the FiltreCdArr filter and the ResultatCdArr projection. ToArray at
        /// the end runs them once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitREF_INFOS_CTRL_CDARR()
        {
            IEnumerable<RhsTra<InfosRHS, InfosTRA>> source = Enumerable.Join(_RHS, _TRA, dlgCleRhsCdArr ?? 
                
                (dlgCleRhsCdArr = new Func<InfosRHS, string>(CleRhsCdArr)), dlgCleTraCdArr ?? 
                
                (dlgCleTraCdArr = new Func<InfosTRA, string>(CleTraCdArr)), dlgRhsTraCdArr ?? 
                
                (dlgRhsTraCdArr = new Func<InfosRHS, InfosTRA, RhsTra<InfosRHS, InfosTRA>>(RhsTraCdArr)));

            var where = Enumerable.Where(source, dlgFiltreCdArr ?? 
                (dlgFiltreCdArr = new Func<RhsTra<InfosRHS, InfosTRA>, bool>(FiltreCdArr))); 
            
            var select = Enumerable.Select(where, dlgResultatCdArr ?? 

                (dlgResultatCdArr = new Func<RhsTra<InfosRHS, InfosTRA>, RefInfosCtrlCdArr>(ResultatCdArr)));

            _REF_INFOS_CTRL_CDARR = Enumerable.ToArray(select);
        }

    /// <summary>
    /// Reads the legend file LegFile and records one ErreurSSR per code listed on each line. Each
    /// error is linked to the stay number of the first TRA entry that belongs to the line's RHA.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void GetErrControlesCompFinaux()
    {
            // ReadAllLines loads the whole file at once with Encoding.Default. The Select is lazy,
            // so DecoupeLigneLeg splits each line only when the loop reaches it.
            var lstLignesLeg =
                        Enumerable.Select(File.ReadAllLines(LegFile,
                        Encoding.Default), dlgDecoupeLigneLeg ?? (dlgDecoupeLigneLeg = new Func<string, LigneLeg<string, string[]>>(DecoupeLigneLeg)));
            foreach (LigneLeg<string, string[]> ligneLeg in
                      lstLignesLeg)
            {
                // sLigne is sliced at fixed offsets: characters 18 to 24 are kept as the RHA sequence
                // number and characters 26 to 28 as the RHS sequence number, so every legend line
                // must be at least 29 characters long or Substring throws
                // ArgumentOutOfRangeException.
                var oFiltreRHA = new FiltreNumSeqRHA(){sNumSeqRHALocal=ligneLeg.sLigne.Substring(18, 7)};
                // Convert.ToInt32 throws FormatException when the three characters are not an
                // integer. Leading and trailing spaces are accepted, so " 12" gives 12.
                int iNumSeqRHS = Convert.ToInt32(ligneLeg.sLigne.Substring(26, 3));
                // Lazy filter. EstDuRHA works with the RHA number stored in oFiltreRHA, and a new
                // filter object is made for each line, so each query stays tied to its own line's
                // number.
                var lstTraRHA = 
                Enumerable.Where(_TRA, oFiltreRHA.EstDuRHA);

                // Still lazy: nothing is read from _TRA until First is called in the loop below.
                var lstNumSejRHA = 
                Enumerable.Select<InfosTRA, NumSejTra<string>>(lstTraRHA, dlgNumSejDuTra ?? 
                (dlgNumSejDuTra = new Func<InfosTRA, NumSejTra<string>>(NumSejDuTra)));
                // When lstCodes is empty, no error is added and the TRA query is never run.
                foreach (string sCode in ligneLeg.lstCodes)
                {
                    // First runs the query again for every code, scanning _TRA up to the first
                    // entry of the RHA. It throws InvalidOperationException when no TRA entry
                    // belongs to that RHA. Codes are trimmed, so " A1 " is stored as "A1".
                    _INFOS_ERR.Add(new ErreurSSR()
                    {
                        iNumSeqRHS = iNumSeqRHS,
                        sNumSej = 
                        Enumerable.First(lstNumSejRHA).sNumSej,
                        sNumSeqRHA = oFiltreRHA.sNumSeqRHALocal,
                        sCode_Err = sCode.Trim()
                    });
                }
            }
    }
    /// <summary>
    /// Adds an error for each stability/stay pair, matched on the sex keys, that FiltreSexe keeps.
    /// The query is lazy, so the join, the filter and ErreurSexe all run inside AddRange, which
    /// sits in the try block; any failure in them is wrapped below.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CtrlStabilSexe()
    {
      try
      {
        RefInfosStabilite[] infosStabilites = _REF_INFOS_STAB;
        RefInfosStabilite[] infosSej = _REF_INFOS_SEJ;


                if (dlgCleStabSexe == null) { dlgCleStabSexe = new Func<RefInfosStabilite, string>(CleStabSexe); }



                if (dlgCleSejSexe == null) 
                { dlgCleSejSexe = new Func<RefInfosStabilite, string>(CleSejSexe); }

                

                if (dlgStabSejSexe == null)
                {
                    dlgStabSejSexe = new Func<RefInfosStabilite, RefInfosStabilite, StabSej<RefInfosStabilite, RefInfosStabilite>>(StabSejSexe);
                }

                // _REF_INFOS_STAB is the outer side of the join, so errors follow its order, then
                // the order of the matching stay entries. Entries with no partner under the sex
                // keys produce no error from this control.
                var result = Enumerable.Join<RefInfosStabilite, RefInfosStabilite, string, StabSej<RefInfosStabilite, RefInfosStabilite>>(infosStabilites, infosSej, 
                
                dlgCleStabSexe, dlgCleSejSexe , dlgStabSejSexe);


                if (dlgFiltreSexe == null)
                {
                    dlgFiltreSexe = new Func<StabSej<RefInfosStabilite, RefInfosStabilite>, bool>(FiltreSexe);
                }

                var where =
                    Enumerable.Where(result, dlgFiltreSexe);

                if (dlgErreurSexe == null) { dlgErreurSexe = new Func<StabSej<RefInfosStabilite, RefInfosStabilite>, ErreurSSR>(ErreurSexe); }

                var select =
                    Enumerable.Select(where, dlgErreurSexe);

                _INFOS_ERR.AddRange(select);
        }
      catch (Exception ex)
      {
        // The caught exception is kept as inner exception; its message is appended to the label.
        throw new Exception("ERREUR Stabilité code sexe" + 
        
        Environment.NewLine + ex.Message, ex);
      }
    }

        /// <summary>
        /// Same control as CtrlStabilSexe, but using the birth-date key, filter and error
        /// functions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CtrlStabilDateNaiss()
        {
            try
            {
                RefInfosStabilite[] infosStabilites = _REF_INFOS_STAB;
                RefInfosStabilite[] infosSej = _REF_INFOS_SEJ;


                if (dlgCleStabDateNaiss == null) {
                    dlgCleStabDateNaiss = new Func<RefInfosStabilite, string>(CleStabDateNaiss); 
                }


                if (dlgCleSejDateNaiss == null) {
                    dlgCleSejDateNaiss = new Func<RefInfosStabilite, string>(CleSejDateNaiss);
                }


                if (dlgStabSejDateNaiss == null) {
                    dlgStabSejDateNaiss = new Func<RefInfosStabilite,
                        RefInfosStabilite, StabSej<RefInfosStabilite, RefInfosStabilite>>(StabSejDateNaiss);
                }




                var join = Enumerable.Join(
                infosStabilites, infosSej, 
                dlgCleStabDateNaiss,dlgCleSejDateNaiss,dlgStabSejDateNaiss);

                if (dlgFiltreDateNaiss == null) {
                    dlgFiltreDateNaiss = new 
                        Func<StabSej<RefInfosStabilite, 
                RefInfosStabilite>, bool>(FiltreDateNaiss);
                }

                var where = Enumerable.Where(join, dlgFiltreDateNaiss);

                if (dlgErreurDateNaiss == null) {
                    dlgErreurDateNaiss = new 
                    Func<StabSej<RefInfosStabilite, 
                RefInfosStabilite>, ErreurSSR>(ErreurDateNaiss);
                }
                var select = Enumerable.Select(where, dlgErreurDateNaiss);
                // Enumerating the query here runs the join and the filter, so their exceptions are
                // raised inside this try block.
                _INFOS_ERR.AddRange(select);
            }
            catch (Exception ex)
            {
                // The label names which of the four stability controls failed. For example, an
                // inner message "X" becomes this label, then a newline, then "X".
                throw new Exception("ERREUR Stabilité date de naissance" + 
                
                Environment.NewLine + ex.Message, ex);
            }
        }

            /// <summary>
            /// Stay entry date variant: _REF_INFOS_STAB and _REF_INFOS_SEJ are matched with the
            /// DateEnt key functions, and each pair kept by FiltreDateEnt becomes an ErreurSSR.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void CtrlStabilDateEnt()
            {
                try
                {
                    RefInfosStabilite[] infosStabilites = _REF_INFOS_STAB;
                    RefInfosStabilite[] infosSej = _REF_INFOS_SEJ;


                    if (dlgCleStabDateEnt == null) { dlgCleStabDateEnt = new Func<RefInfosStabilite, string>(CleStabDateEnt); }



                    if (dlgCleSejDateEnt == null) { dlgCleSejDateEnt = new Func<RefInfosStabilite, string>(CleSejDateEnt); }

                    if (dlgStabSejDateEnt == null)
                    {
                        dlgStabSejDateEnt = new Func<RefInfosStabilite,
                            RefInfosStabilite, StabSej<RefInfosStabilite, RefInfosStabilite>>
                        (StabSejDateEnt);
                    }

                    var join =
                        Enumerable.Join(infosStabilites, infosSej, dlgCleStabDateEnt, dlgCleSejDateEnt, dlgStabSejDateEnt);

                    if (dlgFiltreDateEnt == null) { dlgFiltreDateEnt = new Func<StabSej<RefInfosStabilite, RefInfosStabilite>, bool>(FiltreDateEnt); }


                    var where =
                        Enumerable.Where(join, dlgFiltreDateEnt);

                    if (dlgErreurDateEnt == null) { dlgErreurDateEnt = new Func<StabSej<RefInfosStabilite, RefInfosStabilite>, ErreurSSR>(ErreurDateEnt); }


                    var select =
                        Enumerable.Select(where, dlgErreurDateEnt);

                    // Errors are added after those of earlier controls. _INFOS_ERR is not cleared
                    // here, so running a control twice adds its errors twice.
                    _INFOS_ERR.AddRange(select);
                }
                

                    catch (Exception ex)
                {
                    throw new Exception("ERREUR Stabilité date d'entrée du séjour" + 
                    
                    Environment.NewLine + ex.Message, ex);
                }

            }
            /// <summary>
            /// Stay exit date variant, built like CtrlStabilDateEnt but with the DateSor key,
            /// filter and error functions.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void CtrlStabilDateSor()
            {
                try
                {
                    RefInfosStabilite[] infosStabilites = _REF_INFOS_STAB;
                    RefInfosStabilite[] infosSej = _REF_INFOS_SEJ;


                    if (dlgCleStabDateSor == null) { dlgCleStabDateSor = new Func<RefInfosStabilite, string>(CleStabDateSor); }



                    if (dlgCleSejDateSor == null) { dlgCleSejDateSor = new Func<RefInfosStabilite, string>(CleSejDateSor); }

                    if (dlgStabSejDateSor == null)
                    {
                        dlgStabSejDateSor = new Func<RefInfosStabilite,
                            RefInfosStabilite, StabSej<RefInfosStabilite, RefInfosStabilite>>
                        (StabSejDateSor);
                    }

                    var join = Enumerable.Join(infosStabilites, infosSej, dlgCleStabDateSor, dlgCleSejDateSor, dlgStabSejDateSor);

                    if (dlgFiltreDateSor == null) { dlgFiltreDateSor = new Func<StabSej<RefInfosStabilite, RefInfosStabilite>, bool>(FiltreDateSor); }

                    var where = Enumerable.Where(join, dlgFiltreDateSor);

                    if (dlgErreurDateSor == null) { dlgErreurDateSor = new Func<StabSej<RefInfosStabilite, RefInfosStabilite>, ErreurSSR>(ErreurDateSor); }

                    var select = Enumerable.Select(where, dlgErreurDateSor);

                    _INFOS_ERR.AddRange(select);
                }
                catch (Exception ex)
                {
                    // The generic Exception keeps the original as InnerException, so a caller
                    // looking for a specific exception type must check InnerException.
                    throw new Exception("ERREUR Stabilité date de sortie du séjour" + Environment.NewLine + ex.Message, ex);
                }

            }
    }
}
