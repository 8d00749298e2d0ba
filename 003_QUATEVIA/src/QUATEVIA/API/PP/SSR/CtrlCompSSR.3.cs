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
        /// Links transmission and anomaly records on a shared key and groups the matches on a
        /// five-part key. Each group is then joined to the stay reference data, and the rows the
        /// filter keeps are stored in _REF_INFOS_COH_INTER.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NMOfMMSKI()
        {
            InfosTRA[] _TRA_local1 = _TRA;
            InfosANO[] _ANO_local1 = _ANO;
            // Each cached delegate is built on first use and reused afterwards. The fields are not
            // locked, so two threads may each build one, which is harmless.
            IEnumerable<v<InfosTRA, InfosANO>> source = Enumerable.Join(_TRA_local1, _ANO_local1, bn ?? (bn = new Func<InfosTRA, string>(QECYMrTRsA)), bo ?? (bo = new Func<InfosANO, string>(FeEYkjFS5r)), bp ?? (bp = new Func<InfosTRA, InfosANO, v<InfosTRA, InfosANO>>(gx)));

            // Only the InfosTRA element of each joined pair goes into a group, so anomaly data
            // past the join key is dropped at this point.
            var group = Enumerable.GroupBy(
                source, 
                bq ?? (bq = new Func<v<InfosTRA, InfosANO>, w<string, string, string, string, string>>(wpFYrP2VbU)),
                br ?? (br = new Func<v<InfosTRA, InfosANO>, InfosTRA>(he3YfgwhQD)));
            var select1 = Enumerable.Select(group, bs ?? (bs = new Func<IGrouping<w<string, string, string, string, string>, InfosTRA>, x<string, string, string, string, string>>(Q7GY4WeHLo)));
            var source2 = Enumerable.Join(
                select1,
                _REF_INFOS_SEJ,
                bt ?? (bt = new Func<x<string, string, string, string, string>, string>(Ty3YAP414C)),
                bu ?? (bu = new Func<RefInfosStabilite, string>(gy)),
                bv ?? (bv = new Func<x<string, string, string, string, string>, RefInfosStabilite, y<x<string, string, string, string, string>, RefInfosStabilite>>(TjZYjfkJSO)));
            var where = Enumerable.Where(source2, bw ?? (bw = new Func<y<x<string, string, string, string, string>, RefInfosStabilite>, bool>(x9IY6BLS15)));
            var select2 = Enumerable.Select(where, bx ?? (bx = new Func<y<x<string, string, string, string, string>, RefInfosStabilite>, RefInfosCohInter>(joYYZEGKSE)));
            // ToArray forces the whole lazy chain to run here, so the result is fixed as of this
            // call.
            _REF_INFOS_COH_INTER = Enumerable.ToArray(select2);
        }

        /// <summary>
        /// Joins summary records with transmission records, keeps the pairs the filter accepts, and
        /// stores them in _REF_INFOS_CTRL_CDARR. A summary that matches several transmissions
        /// yields one row per match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EsJ4Nspmg()
        {
            InfosRHS[] _RHS_local1 = _RHS;
            InfosTRA[] _TRA_local1 = _TRA;
            IEnumerable<u<InfosRHS, InfosTRA>> source = Enumerable.Join(_RHS_local1, _TRA_local1, bz ?? 
                
                (bz = new Func<InfosRHS, string>(gz)), ca ?? 
                
                (ca = new Func<InfosTRA, string>(jmxYvAtg3w)), cb ?? 
                
                (cb = new Func<InfosRHS, InfosTRA, u<InfosRHS, InfosTRA>>(DPpYm9KM2N)));

            var aggregate = Enumerable.Where(source, cc ?? 
                (cc = new Func<u<InfosRHS, InfosTRA>, bool>(ha))); 
            
            var select = Enumerable.Select(aggregate, cd ?? 

                (cd = new Func<u<InfosRHS, InfosTRA>, RefInfosCtrlCdArr>(hb)));

            _REF_INFOS_CTRL_CDARR = Enumerable.ToArray(select);
        }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ScUAFFtVu()
    {
            // ReadAllLines loads the whole legend file at once and decodes it with the system's
            // default ANSI code page, so the file must be written in that encoding.
            var _Select1 =
                        Enumerable.Select(File.ReadAllLines(LegFile,
                        Encoding.Default), ce ?? (ce = new Func<string, z<string, string[]>>(o4MYeTXs3y)));
            foreach (z<string, string[]> local_1 in
                      _Select1)
            {
                // ID is sliced at fixed offsets: characters 18 to 24 are kept as the RHA sequence
                // number and characters 26 to 28 as the RHS sequence number, so every legend line
                // must be at least 29 characters long or Substring throws
                // ArgumentOutOfRangeException.
                var _LocalAA3b = new b(){sNumSeqRHALocal=local_1.ID.Substring(18, 7)};
                // Convert.ToInt32 throws FormatException if those three characters are not digits,
                // which stops processing of the remaining legend lines.
                int iNumSeqRHS = Convert.ToInt32(local_1.ID.Substring(26, 3));
                var _Where3 = 
                Enumerable.Where(_TRA, _LocalAA3b.hx);

                var _Select44 = 
                Enumerable.Select<InfosTRA, aa<string>>(_Where3, cf ?? 
                (cf = new Func<InfosTRA, aa<string>>(hc)));
                // One error entry is added per code in the line's list, all sharing the same stay
                // and sequence numbers.
                foreach (string _Foreach in local_1.LOF)
                {
                    // Errors already added for earlier lines stay in _INFOS_ERR when a later line
                    // fails, because nothing here rolls them back.
                    _INFOS_ERR.Add(new ErreurSSR()
                    {
                        iNumSeqRHS = iNumSeqRHS,
                        sNumSej = 
                        Enumerable.First(_Select44).sNumSej,
                        sNumSeqRHA = _LocalAA3b.sNumSeqRHALocal,
                        sCode_Err = _Foreach.Trim()
                    });
                }
            }
    }
    /// <summary>
    /// Joins the stability records to the stay records and adds an error for each pair the filter
    /// selects, here for the sex code. The three following methods use the same steps for birth
    /// date, entry date and exit date.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void cP7LlxFDH()
    {
      try
      {
        RefInfosStabilite[] infosStabilites = _REF_INFOS_STAB;
        RefInfosStabilite[] infosSej = _REF_INFOS_SEJ;


                if (cg == null) { cg = new Func<RefInfosStabilite, string>(c4qYojJ383); }

                var unknow_lk = cg;


                if (ch == null) 
                { ch = new Func<RefInfosStabilite, string>(G05YhQO14W); }

                var unknow_ll = ch;
                

                if (ci == null)
                {
                    ci = new Func<RefInfosStabilite, RefInfosStabilite, ab<RefInfosStabilite, RefInfosStabilite>>(FIrYCK4rFp);
                }

                var unknow_lm = ci;
                // Enumerable.Join is lazy, so the join, filter and projection only run inside
                // AddRange below. Any exception they raise is therefore still caught by this try
                // block.
                var result = Enumerable.Join<RefInfosStabilite, RefInfosStabilite, string, ab<RefInfosStabilite, RefInfosStabilite>>(infosStabilites, infosSej, 
                
                unknow_lk, unknow_ll , unknow_lm);


                if (cj == null)
                {
                    cj = new Func<ab<RefInfosStabilite, RefInfosStabilite>, bool>(KOqYdEOiHV);
                }
                var unknow_lo = cj;

                var where =
                    Enumerable.Where(result, unknow_lo);

                if (ck == null) { ck = new Func<ab<RefInfosStabilite, RefInfosStabilite>, ErreurSSR>(hd); }
                var unknow_lp = ck;

                var select =
                    Enumerable.Select(where, unknow_lp);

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
        /// Birth date check. Stability records with no stay record on the same key produce nothing,
        /// because Join discards unmatched keys.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void plfjHD4kF()
        {
            try
            {
                RefInfosStabilite[] infosStabilites = _REF_INFOS_STAB;
                RefInfosStabilite[] infosSej = _REF_INFOS_SEJ;


                if (cl == null) {
                    cl = new Func<RefInfosStabilite, string>(MD0YX5mhGZ); 
                }
                var t = cl;


                if (cm == null) {
                    cm = new Func<RefInfosStabilite, string>(MxSYOWVyfn);
                }
                var t2 = cm;


                if (cn == null) {
                    cn = new Func<RefInfosStabilite,
                        RefInfosStabilite, ab<RefInfosStabilite, RefInfosStabilite>>(rM0YxBQOsw);
                }
                var t3 = cn;




                var temp = Enumerable.Join(
                infosStabilites, infosSej, 
                t,t2,t3);

                if (co == null) {
                    co = new 
                        Func<ab<RefInfosStabilite, 
                RefInfosStabilite>, bool>(G4wYWUgemf);
                }

                var t4 = co;
                var where = Enumerable.Where(temp, t4);

                if (cp == null) {
                    cp = new 
                    Func<ab<RefInfosStabilite, 
                RefInfosStabilite>, ErreurSSR>(s8gY2Oe8s7);
                }
                var t5 = cp;
                var select = Enumerable.Select(where, t5);
                _INFOS_ERR.AddRange(select);
            }
            catch (Exception ex)
            {
                // Same wrapping as for the sex code, with the label naming the birth date check.
                throw new Exception("ERREUR Stabilité date de naissance" + 
                
                Environment.NewLine + ex.Message, ex);
            }
        }

            /// <summary>
            /// Entry date check, using the same join, filter and error-building steps.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void nxn6DjWKi()
            {
                try
                {
                    RefInfosStabilite[] infosStabilites = _REF_INFOS_STAB;
                    RefInfosStabilite[] infosSej = _REF_INFOS_SEJ;


                    if (cq == null) { cq = new Func<RefInfosStabilite, string>(dZZY9bFRsX); }

                    var t = cq;


                    if (cr == null) { cr = new Func<RefInfosStabilite, string>(tXsYJmEKYq); }

                    var t2 = cr;
                    if (cs == null)
                    {
                        cs = new Func<RefInfosStabilite,
                            RefInfosStabilite, ab<RefInfosStabilite, RefInfosStabilite>>
                        (exCYyDGFZk);
                    }
                    var t3 = cs;

                    var join =
                        Enumerable.Join(infosStabilites, infosSej, t, t2, t3);

                    if (ct == null) { ct = new Func<ab<RefInfosStabilite, RefInfosStabilite>, bool>(he); }

                    var t4 = ct;

                    var where =
                        Enumerable.Where(join, t4);

                    if (cu == null) { cu = new Func<ab<RefInfosStabilite, RefInfosStabilite>, ErreurSSR>(OlsYI7xPbk); }

                    var t5 = cu;

                    var select =
                        Enumerable.Select(where, t5);

                    _INFOS_ERR.AddRange(select);
                }
                

                    catch (Exception ex)
                {
                    throw new Exception("ERREUR Stabilité date d'entrée du séjour" + 
                    
                    Environment.NewLine + ex.Message, ex);
                }

            }
            /// <summary>
            /// Exit date check. Errors are appended after those from the earlier checks, so
            /// _INFOS_ERR keeps them in the order the checks were run.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void C1pZBwOan()
            {
                try
                {
                    RefInfosStabilite[] infosStabilites = _REF_INFOS_STAB;
                    RefInfosStabilite[] infosSej = _REF_INFOS_SEJ;


                    if (cv == null) { cv = new Func<RefInfosStabilite, string>(yKDYuZleLA); }

                    var t = cv;


                    if (cw == null) { cw = new Func<RefInfosStabilite, string>(VmOY8r0O2i); }

                    var t2 = cw;
                    if (cx == null)
                    {
                        cx = new Func<RefInfosStabilite,
                            RefInfosStabilite, ab<RefInfosStabilite, RefInfosStabilite>>
                        (uMdY0b1Qie);
                    }
                    var t3 = cx;

                    var join = Enumerable.Join(infosStabilites, infosSej, t, t2, t3);

                    if (cy == null) { cy = new Func<ab<RefInfosStabilite, RefInfosStabilite>, bool>(L7PYFQvv6P); }

                    var t4 = cy;
                    var where = Enumerable.Where(join, t4);

                    if (cz == null) { cz = new Func<ab<RefInfosStabilite, RefInfosStabilite>, ErreurSSR>(FNkYSkq2E5); }

                    var t5 = cz;
                    var select = Enumerable.Select(where, t5);

                    _INFOS_ERR.AddRange(select);
                }
                catch (Exception ex)
                {
                    throw new Exception("ERREUR Stabilité date de sortie du séjour" + Environment.NewLine + ex.Message, ex);
                }

            }
    }
}
