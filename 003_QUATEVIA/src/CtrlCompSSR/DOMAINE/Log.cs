/*
 * Writes two text reports from the SSR error and alert lists: a summary file that counts entries
 * per control code and a semicolon-separated detail file with one line per stay sequence.
 * GenereLog is the entry point and runs the summary writer before the detail writer, so a failure
 * in the summary means the detail file is not written. Before calling it, set both lists and both
 * file paths through the properties; LINQ throws ArgumentNullException on a null list. The private
 * filters pick entries whose code belongs to a code family in GENRHACodesErreurs, and both output
 * files are overwritten on each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using CtrlCompSSR.COMMUN;

namespace CtrlCompSSR.DOMAINE
{
    /// <summary>
    /// Holds the context written on every detail line (Finess, period, year), the error and alert
    /// lists, and the two output paths.
    /// </summary>
    public class Log
    {
        #region Attributs
        /// <summary>
        /// Numéro de Finess
        /// </summary>
        string _sFiness = string.Empty;

        /// <summary>
        /// Période du RHS
        /// </summary>
        int _iPeriode;

        /// <summary>
        /// Année du RHS
        /// </summary>
        string _sAnnee = string.Empty;

        /// <summary>
        /// Liste des erreurs
        /// </summary>
        List<ErreurSSR> _OlstErr;

        /// <summary>
        /// Liste des alertes
        /// </summary>
        List<ErreurSSR> _OlstAlerte;

        /// <summary>
        /// Nom du fichier de log général
        /// </summary>
        string _sNomLogGeneral = string.Empty;

        /// <summary>
        /// Nom du fichier de log détaillé
        /// </summary>
        string _sNomLogDetaille = string.Empty;
        #endregion

        #region Accesseurs
        /// <summary>
        /// Finess
        /// </summary>
        public string sFiness
        {
            get { return _sFiness; }
            set { _sFiness = value; }
        }

        /// <summary>
        /// Période du RHS
        /// </summary>
        public int iPeriode
        {
            // The detail file writes the period zero-padded to two digits, so 3 becomes "03" while
            // 11 stays "11".
            get { return _iPeriode; }
            set { _iPeriode = value; }
        }

        /// <summary>
        /// Année du RHS
        /// </summary>
        public string sAnnee
        {
            get { return _sAnnee; }
            set { _sAnnee = value; }
        }

        /// <summary>
        /// Nom du fichier de log général
        /// </summary>
        public string sNomLogGeneral
        {
            get { return _sNomLogGeneral; }
            set { _sNomLogGeneral = value; }
        }

        /// <summary>
        /// Nom du fichier de log détaillé
        /// </summary>
        public string sNomLogDetaile
        {
            // Path of the detail file; GenereLogDetaille creates it or overwrites it.
            get { return _sNomLogDetaille; }
            set { _sNomLogDetaille = value; }
        }

        /// <summary>
        /// Liste des erreurs
        /// </summary>
        public List<ErreurSSR> OLstErr
        {
            // Both report writers read this list, so it must be non-null before GenereLog is
            // called.
            get { return _OlstErr; }
            set { _OlstErr = value; }
        }

        /// <summary>
        /// Liste des alertes
        /// </summary>
        public List<ErreurSSR> OLstAlerte
        {
            // Only the summary report reads alerts; they never appear in the detail file.
            get { return _OlstAlerte; }
            set { _OlstAlerte = value; }
        }
        #endregion

        #region Méthodes
        public void GenereLog()
        {
            // Any exception from either writer is wrapped with the report heading, and the stack
            // is kept as the inner exception.
            try
            {
                // Runs first, so the summary is written even if the detail file fails later.
                this.GenereLogGeneral();
                this.GenereLogDetaille();
            }
            catch (Exception ex)
            {
                // The original message is carried into the new exception, which keeps the caught
                // exception as its inner exception.
                throw new Exception("CONTROLES COMPLEMENTAIRES"
                    + Environment.NewLine + "RAPPORTS"
                    + Environment.NewLine + ex.Message,
                    ex);
            }
        }

        /// <summary>
        /// Writes a header and then four counted blocks in a fixed order: stay-coherence errors,
        /// stay-coherence alerts, inter-stay errors and inter-stay alerts. Each block has a total,
        /// a "DONT :" line when it is non-empty, and one line per code that has at least one entry.
        /// </summary>
        private void GenereLogGeneral()
        {
            StreamWriter OSW = null;
            List<ErreurSSR> LstA = null;
            List<ErreurSSR> LstB = null;

            try
            {
                // With append set to false, an existing summary file is replaced. The text is
                // written in the platform default encoding.
                OSW = new StreamWriter(_sNomLogGeneral, false, Encoding.Default);

                OSW.WriteLine("------------------------------------------------------------------------");
                OSW.WriteLine("\t\t\tCONTROLES COMPLEMENTAIRES DES RHS");
                OSW.WriteLine();
                // The timestamp is formatted with the current culture.
                OSW.WriteLine("  Date du traitement: {0}", DateTime.Now.ToString());
                OSW.WriteLine("  Version           : {0}", OConfig.AssemblyVersion);
                OSW.WriteLine("------------------------------------------------------------------------");
                OSW.WriteLine();

                LstA = OLstErreurCohSej();

                OSW.WriteLine("[Contrôles de cohérence dans le séjour]");
                // The printed error total is the number of error entries minus the number of alert
                // entries in the same code family. For example, 10 errors and 3 alerts print 7.
                OSW.WriteLine("NB DE RHS EN ERREUR                                                     : {0}", LstA.Count - OLstAlerteCtrlSej().Count);
                // Keeps the unadjusted entry count, which only decides whether a blank separator
                // line follows the block.
                int iCptErrsCtrl = LstA.Count;

                if (LstA.Count > 0)
                {
                    OSW.WriteLine("DONT :");
                }

                // Each code line counts entries, not distinct records; a code with zero entries
                // gets no line.
                LstB = LstA.Where(f => f.sCode_Err == "R800").ToList();
                if (LstB.Count > 0)
                {
                    OSW.WriteLine("   - [R800 - Sauts dans les n° de semaine]                              : {0}", LstB.Count);
                }

                LstB = LstA.Where(f => f.sCode_Err == "R801").ToList();
                if (LstB.Count > 0)
                {
                    OSW.WriteLine("   - [R801 - Journées communes durant la même semaine]                  : {0}", LstB.Count);
                }

                LstB = LstA.Where(f => f.sCode_Err == "R802").ToList();
                if (LstB.Count > 0)
                {
                    OSW.WriteLine("   - [R802 - Journées cochées avant la date d'entrée UM]                : {0}", LstB.Count);
                }

                LstB = LstA.Where(f => f.sCode_Err == "R803").ToList();
                if (LstB.Count > 0)
                {
                    OSW.WriteLine("   - [R803 - Journées cochées après la date de sortie UM]               : {0}", LstB.Count);
                }

                LstB = LstA.Where(f => f.sCode_Err == "R806").ToList();
                if (LstB.Count > 0)
                {
                    OSW.WriteLine("   - [R806 - Date de fin de séjour et n° de semaine incohérents]        : {0}", LstB.Count);
                }

                if (iCptErrsCtrl != 0)
                {
                    OSW.WriteLine();
                }

                // LstA is a fresh list built by ToList, so clearing it does not alter _OlstErr.
                LstA.Clear();
                // The alerts are filtered with the same stay-coherence family as the errors, then
                // split by R804 and R805 below.
                LstA = OLstAlerteCtrlSej();

                OSW.WriteLine("NB DE RHS EN ALERTE                                                     : {0}", LstA.Count);

                if (LstA.Count > 0)
                {
                    OSW.WriteLine("DONT :");
                }

                LstB = LstA.Where(f => f.sCode_Err == "R804").ToList();
                if (LstB.Count > 0)
                {
                    OSW.WriteLine("   - [R804 - Absence de plus de 48 heures]                              : {0}", LstB.Count);
                }

                LstB = LstA.Where(f => f.sCode_Err == "R805").ToList();
                if (LstB.Count > 0)
                {
                    OSW.WriteLine("   - [R805 - Présence la semaine complète en HDJ (L-D)]                 : {0}", LstB.Count);
                }

                OSW.WriteLine();
                OSW.WriteLine();
                LstA.Clear();
                // Same pattern for the inter-stay family, starting with the errors.
                LstA = OLstErreurInter();

                OSW.WriteLine("[Contrôles de cohérence inter-séjours");
                // Same subtraction as for stay coherence: alert entries in the inter-stay family
                // are deducted from the error total.
                OSW.WriteLine("NB DE RHS EN ERREUR                                                     : {0}", LstA.Count - OLstAlerteCtrlInter().Count);
                iCptErrsCtrl = LstA.Count;

                if (LstA.Count > 0)
                {
                    OSW.WriteLine("DONT :");
                }

                // Grouping A901 entries by sNumSeqRHA makes the group count the number of distinct
                // stays. For example, five entries with RHA numbers X, X, Y, Y, Y print 5 entries
                // for 2 stays.
                LstB = LstA.Where(e => e.sCode_Err == "A901").ToList();
                var lstGroup = LstB.GroupBy(f => f.sNumSeqRHA).
                                    Select(g => g).
                                    Distinct();

                if (LstB.Count > 0)
                {
                    OSW.WriteLine("   - [A901 - Doublons sur N°administratif/N° de séjour SSR]             : {0}(soit {1} séjour(s)",
                                    LstB.Count,
                                    lstGroup.Distinct().Count().ToString());
                }

                if (iCptErrsCtrl != 0)
                {
                    OSW.WriteLine();
                }

                LstA.Clear();
                // The inter-stay alerts are read again here; the total above already used them for
                // the subtraction.
                LstA = OLstAlerteCtrlInter();

                OSW.WriteLine("NB DE RHS EN ALERTE                                                     : {0}", LstA.Count);

                if (LstA.Count > 0)
                {
                    OSW.WriteLine("DONT :");
                }

                // A900 alerts are grouped the same way to report entries alongside distinct stays.
                LstB = LstA.Where(e => e.sCode_Err == "A900").ToList();
                lstGroup = LstB.GroupBy(f => f.sNumSeqRHA).
                                     Select(g => g).
                                     Distinct();

                if (LstB.Count > 0)
                {
                    OSW.WriteLine("   - [A900 - Séjours simultanés]                                        : {0}(soit {1} séjour(s))",
                                    LstB.Count,
                                    lstGroup.Distinct().Count().ToString());
                }

                OSW.WriteLine();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closing in finally releases the file handle even after a failure, so a partly
                // written summary stays on disk.
                if (OSW != null)
                {
                    OSW.Close();
                    OSW.Dispose();
                }
                if (LstA != null)
                {
                    LstA.Clear();
                    LstA = null;
                }
                if (LstB != null)
                {
                    LstB.Clear();
                    LstB = null;
                }
            }
        }

        /// <summary>
        /// Recherche des erreurs stab
        /// </summary>
        /// <returns>La liste des erreurs stab</returns>
        private List<ErreurSSR> OLstErreurStab()
        {
            // Returns a new list of errors whose code is in the OLstErrStab family.
            return _OlstErr.
                                                        Where(f => QUATEVIA.API.PP.SSR.GENRHACodesErreurs.OLstErrStab.Contains(f.sCode_Err)).
                                                        ToList();
        }

        /// <summary>
        /// Recherche des erreurs de cohérence séjour
        /// </summary>
        /// <returns>La liste des erreurs de cohérence séjour</returns>
        private List<ErreurSSR> OLstErreurCohSej()
        {
            // Returns a new list of errors whose code is in the stay-coherence family. The summary
            // counts it per code and offsets it by the matching alerts.
            return _OlstErr.
                                                                    Where(f => QUATEVIA.API.PP.SSR.GENRHACodesErreurs.OLstErrCohSej.Contains(f.sCode_Err)).                                                                    
                                                                    ToList();
        }

        /// <summary>
        /// Recherche des alertes de cohérence séjour
        /// </summary>
        /// <returns>La liste des alertes de cohérence séjour</returns>
        private List<ErreurSSR> OLstAlerteCtrlSej()
        {
            // Filters alerts with the same family as OLstErreurCohSej so that the two counts can
            // be subtracted.
            return _OlstAlerte.
                                                                        Where(f => QUATEVIA.API.PP.SSR.GENRHACodesErreurs.OLstErrCohSej.Contains(f.sCode_Err)).                                                                        
                                                                        ToList();
        }

        /// <summary>
        /// Recherche des erreurs inter-séjour
        /// </summary>
        /// <returns>La liste des erreurs inter-séjour</returns>
        private List<ErreurSSR> OLstErreurInter()
        {
            // Returns a new list of errors in the inter-stay family.
            return _OlstErr.
                                                            Where(f => QUATEVIA.API.PP.SSR.GENRHACodesErreurs.OLstErrCohInter.Contains(f.sCode_Err)).
                                                            ToList();
        }

        /// <summary>
        /// Recherche des alertes inter-séjour
        /// </summary>
        /// <returns>La liste des alertes inter-séjour</returns>
        private List<ErreurSSR> OLstAlerteCtrlInter()
        {
            // Returns a new list of alerts in the inter-stay family, used both as an offset and in
            // the alert block.
            return _OlstAlerte.
                                                                        Where(f => QUATEVIA.API.PP.SSR.GENRHACodesErreurs.OLstErrCohInter.Contains(f.sCode_Err)).
                                                                        ToList();
        }

        /// <summary>
        /// Génération du fichier du log à plat
        /// </summary>
        private void GenereLogDetaille()
        {
            // Writes one line per group of errors that share stay number, RHS sequence and RHA
            // sequence. Each line holds the context fields, the error count and then every code of
            // the group.
            StreamWriter OSW = null;

            try
            {
                // Overwrites any existing detail file.
                OSW = new StreamWriter(_sNomLogDetaille, false, Encoding.Default);

                // Anonymous-type keys compare by value, so entries with equal sNumSej, iNumSeqRHS
                // and sNumSeqRHA fall into one group. Groups are sorted by stay number with the
                // default string ordering, then by RHS sequence. sNumSeqRHA splits groups but is
                // not written.
                var LstSlctHRS = _OlstErr.  
                    GroupBy(g => new { 
                        sNumSej = g.sNumSej,
                        iNumSeqRHS = g.iNumSeqRHS,
                        sNumSeqRHA = g.sNumSeqRHA }).
                        Select(g => g).
                        Distinct().
                        OrderBy(g => g.Key.sNumSej).
                        ThenBy(g => g.Key.iNumSeqRHS);

                foreach (var ErrsTri in LstSlctHRS)
                {
                    // The stay number is right-aligned to width 7, so "1234" becomes "   1234". A
                    // group of two errors gives finess;03;year;   1234;1;2 followed by its codes.
                    OSW.Write("{0};{1};{2};{3};{4};{5}", _sFiness,
                                                    _iPeriode.ToString().PadLeft(2, '0'),
                                                    _sAnnee,
                                                    ErrsTri.Key.sNumSej.PadLeft(7,' '),
                                                    ErrsTri.Key.iNumSeqRHS.ToString(),
                                                    ErrsTri.Count().ToString());

                    // Codes are sorted as strings, and duplicates are kept, so each code appears
                    // once per entry.
                    var LstErreurUHCSejour = ErrsTri.
                                                    OrderBy(f => f.sCode_Err);

                    foreach (var e in LstErreurUHCSejour)
                    {
                        OSW.Write(";{0}", e.sCode_Err);
                    }

                    // Ends the line after the last code; the file gets no header line.
                    OSW.WriteLine();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The writer is closed even on failure, leaving any lines already written in the
                // file.
                if (OSW != null)
                {
                    OSW.Close();
                    OSW.Dispose();
                }
            }
        }
        #endregion
    }
}
