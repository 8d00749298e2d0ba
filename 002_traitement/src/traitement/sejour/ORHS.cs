/*
 * Runs a preliminary format check of an RHS input file for one set of parameters and writes a
 * report. The caller sets the configuration first, then the dotted parameter string, then the
 * input file, which is saved as a copy at once. ControleFormat converts the file to ANSI and
 * checks it with CtlRHS. It then rewrites each line so that all lines carry the group prefix and
 * the mapped activity type, sorts them into the .rhs.rtt.txt file, and merges both logs into the
 * report. Error counters stay on the instance for the caller, and SupprimerFichiersTemp clears the
 * work-directory files afterwards.
 */
using System;
using System.Text;
using QUATEVIA.API.PP.SSR.GENRHA;
using configuration;
using commun;
using System.IO;

namespace traitement.sejour
{
    class ORHS
    {
        /// <summary>
        /// Must be set before any path getter is called, since every path is built from its
        /// directories and nothing here checks it for null.
        /// </summary>
        private OConfig _OConfCurr;
        /// <summary>
        /// Raw dotted parameter string; it is also the base name of every per-run file, so it must
        /// be set before SetFicRHSOri or any per-run path is built.
        /// </summary>
        private string _sParametres = String.Empty;
        private string _sFiness = String.Empty;
        private string _sTrimestre = String.Empty;
        private string _sAnnee = String.Empty;
        private string _sFicRHSOri = String.Empty;
        private string _sFicRHSOriSvg = String.Empty;
        /// <summary>
        /// Error count returned through the last out parameter of ctlCoherRHS, kept apart from the
        /// two counters read from CtlRHS properties.
        /// </summary>
        private long _lNbErrFmt;
        private long _lNbErrformat;
        private long _lNbErrhorsperiode;
        #region Accesseurs

        /// <summary>
        /// Rejects null with a plain Exception rather than an OException, leaving the field null.
        /// </summary>
        public void SetOConfCurr(OConfig oConfig)
        {
            _OConfCurr = null;
            if (oConfig != null)
            {
                _OConfCurr = oConfig;
            }
            else
            {
                throw new Exception("Valeur null pour OConfig invalide");
            }
            return;
        }

        public OConfig GetOConfCurr()
        {
            return _OConfCurr;
        }

        /// <summary>
        /// Splits on dots with the second part taken as year and the third as quarter: "A.B.C"
        /// gives finess A, année B, trimestre C. Null or empty input is ignored and keeps the
        /// previous values, and fewer than three parts throws IndexOutOfRangeException.
        /// </summary>
        public void SetParametres(string sParametres)
        {
            if((sParametres != null) && (sParametres!=String.Empty))
            {
                _sParametres = sParametres;
                string[] sTbParams = _sParametres.Split('.');
                _sFiness = sTbParams[0];
                _sTrimestre = sTbParams[2];
                _sAnnee = sTbParams[1];
            }
        }

        /// <summary>
        /// Copies the input into the save directory under the parameter-based name, overwriting any
        /// earlier copy, and records that path. An empty name throws OException before anything is
        /// copied.
        /// </summary>
        public void SetFicRHSOri(string sFicRHSOri)
        {
            if (sFicRHSOri != String.Empty)
            {
                _sFicRHSOri = sFicRHSOri;
                System.IO.File.Copy(_sFicRHSOri,
                                    _OConfCurr.sDirSauvIn + @"\" + _sParametres + ".rhs.ori.txt",
                                    true);
                _sFicRHSOriSvg = _OConfCurr.sDirSauvIn + @"\" + _sParametres + ".rhs.ori.txt";
            }
            else
            {
                throw new OException("Fichier de RHS d'entrée invalide, veuillez le modifier");
            }
        }

        public string GetFicRHSOri()
        {
            return _sFicRHSOri;
        }

        public string GetFicRHSOriSvg()
        {
            return _sFicRHSOriSvg;
        }

        /// <summary>
        /// Sorted output file produced by TrierFichier; unlike the other getters it refuses to
        /// build a name when the parameters are empty.
        /// </summary>
        public string GetFicRHSRtt()
        {
            if ((_sParametres != null) && (_sParametres != String.Empty))
            {
                return _OConfCurr.sDirWks + @"\" + _sParametres + ".rhs.rtt.txt";
            }
            else
            {
                throw new OException("Paramètres invalides");
            }
        }

        public string GetFicLogFmt()
        {
            return _OConfCurr.sDirLog + @"\" + _sParametres + ".fmt.log.txt";
        }

        string GetFicLogFmtTmp()
        {
            return _OConfCurr.sDirWks + @"\" + _sParametres + ".fmt.log.tmp";
        }

        public string GetFicErrFmt()
        {
            return _OConfCurr.sDirLog + @"\" + _sParametres + ".fmt.err.txt";
        }

        public string GetFicErrFmtTmp()
        {
            return _OConfCurr.sDirWks + @"\" + _sParametres + ".fmt.err.tmp";
        }

        public string GetFicLogCtlSej()
        {
            return _OConfCurr.sDirLog + @"\" + _sParametres + ".ctlsej.log.txt";
        }

        public long GetNbErrFmt()
        {
            return _lNbErrFmt;
        }

        public long GetNbErrFormat()
        {
            return _lNbErrformat;
        }

        public void SetNbErrFormat(long lNbErrFormat)
        {
            _lNbErrformat = lNbErrFormat;
        }

        public long GetNbErrHorsPeriode()
        {
            return _lNbErrhorsperiode;
        }

        public void SetNbErrHorsPeriode(long lNbErrHorsPeriode)
        {
            _lNbErrhorsperiode = lNbErrHorsPeriode;
        }

        /// <summary>
        /// These three names do not include the parameters, so every instance that uses the same
        /// work directory writes to the same files.
        /// </summary>
        string GetFicTri()
        {
            return _OConfCurr.sDirWks + @"\tri.ssp";
        }

        string GetFicRHSTemp()
        {
            return _OConfCurr.sDirWks + "\\rhs_temp.txt";
        }

        string GetFicLogAnsi()
        {
            return _OConfCurr.sDirWks + @"\rhs_ansi.log.txt";
        }
        #endregion

        public void ControleFormat()
        {
            CtlRHS Ocheckcoher = new CtlRHS();
            OAnyToAnsi OConvANSI = new OAnyToAnsi();
            // Filled by ctlCoherRHS; a zero séjour count is treated below as an input with no
            // record.
            long iERR_SEJOURS = 0;
            long iERR_SEMAINES = 0;
            long lNbErrFmt = 0;
            try
            {
                // convert file to ansi
                OConvANSI.CreaAny2Ansi(_sFicRHSOri,
                                       GetFicRHSTemp(), // os_filename
                                       GetFicLogAnsi(), // os_LogFileName
                                       10,
                                       32000);

                // Reads the ANSI temp file and writes the accepted lines to the .tmp file beside
                // it, the errors to the final error file and the messages to the temp log. An
                // empty or non-numeric quarter or year makes Convert.ToInt32 throw here, which the
                // catch below wraps.
                if (Ocheckcoher.ctlCoherRHS(GetFicRHSTemp(), // filenA
                                                  GetFicRHSTemp() + ".tmp",     // filenS
                                                  GetFicErrFmt(), // errorfiledta
                                                  GetFicLogFmtTmp(), // errorfile
                                                  _sFiness,
                                                  Convert.ToInt32(_sTrimestre),
                                                  Convert.ToInt32(_sAnnee),
                                                  out iERR_SEJOURS,
                                                  out iERR_SEMAINES,
                                                  out lNbErrFmt) == false)
                    throw new OException("Aucun enregistement exploitable" + Environment.NewLine);
                // Counters are stored before the empty-input test so the caller can still read
                // them when that test throws.
                _lNbErrformat = Ocheckcoher.NB_RHS_ERRFORMAT;
                _lNbErrhorsperiode = Ocheckcoher.NB_RHS_HORSPERIODE;
                _lNbErrFmt = lNbErrFmt;
                //if in file in is ok
                if (iERR_SEJOURS == 0)
                    throw new OException("Aucun enregistement dans le fichier d'entrée" + Environment.NewLine);
                // retraiter fichier pour le tri (type du séjour en fonction de gap et passage de ville en 5 caractéres en 3 )
                RetraiterFichier(GetFicRHSTemp() + ".tmp", GetFicRHSTemp());
                // trier le fichier RHS
                TrierFichier(GetFicRHSTemp());
                // create report
                CreerRapport();
            }
            catch (Exception ex)
            {
                // The report is written on failure too, so that errors found up to that point are
                // kept. If the temp log or the ANSI log does not exist yet, no report is written
                // and the first error is still the one passed on, as inner exception.
                try
                {
                    CreerRapport();
                }
                catch
                {
                }
                throw new OException("Contrôle de format des RHS" + Environment.NewLine + ex.Message, ex, "ControlFmt");
            }
            finally
            {
                Ocheckcoher = null;
                OConvANSI = null;
            }
        }

        /// <summary>
        /// Each deletion is guarded by File.Exists, so it can run after a failed or partial check.
        /// The sorted output, the saved original and the logs in the log directory are kept.
        /// </summary>
        public void SupprimerFichiersTemp()
        {
            if (File.Exists(GetFicRHSTemp()))
                File.Delete(GetFicRHSTemp());
            if (File.Exists(GetFicRHSTemp() + ".tmp"))
                File.Delete(GetFicRHSTemp() + ".tmp");
            if (File.Exists(GetFicLogAnsi()))
                File.Delete(GetFicLogAnsi());
            if (File.Exists(GetFicLogFmtTmp()))
                File.Delete(GetFicLogFmtTmp());
            if (File.Exists(GetFicTri()))
                File.Delete(GetFicTri());
            if (File.Exists(GetFicErrFmtTmp()))
                File.Delete(GetFicErrFmtTmp());

        }

        /// <summary>
        /// Writes to sFicOut with the default ANSI code page, which overwrites the ANSI temp file
        /// that ControleFormat passes as output. Any failure, including a line too short for
        /// ConvertirTypeSejour, is replaced by a generic OException without the original error.
        /// </summary>
        private void RetraiterFichier(string sFicIn, string sFicOut)
        {
            StreamReader OSRreader = new StreamReader(sFicIn, System.Text.Encoding.Default);
            StreamWriter OSWriter = new StreamWriter(sFicOut, false, System.Text.Encoding.Default);
            traitement.chainage.format.OFmtRHS OFmt = new traitement.chainage.format.OFmtRHS();
            string sLine = String.Empty;
            try
            {
                while ((sLine = OSRreader.ReadLine()) != null)
                {
                    // Typage sets iOffGrp and sFmtGp for this line; a zero offset marks a line
                    // that lacks the group-information prefix.
                    OFmt.Typage(sLine);
                    sLine = ConvertirTypeSejour(sLine, OFmt.iOffGrp);
                    if (OFmt.iOffGrp == 0)
                    {
                        // Prepends LG_INFO_GRP minus LG_VER_FMT spaces and then sFmtGp, so that
                        // lines without a prefix line up with prefixed ones; TrierFichier relies
                        // on this shift by LG_INFO_GRP.
                        OSWriter.WriteLine(String.Empty.PadRight(traitement.chainage.format.OFmtRHS.LG_INFO_GRP - traitement.chainage.format.OFmtRHS.LG_VER_FMT, ' ') + OFmt.sFmtGp + sLine);
                    }
                    else
                    {
                        OSWriter.WriteLine(sLine);
                    }
                }
            }
            catch
            {
                throw new OException("Problème de retraitement du fichier" + Environment.NewLine);
            }
            finally
            {
                OSRreader.Close();
                OSWriter.Close();
                OFmt = null;
            }
        }

        /// <summary>
        /// Replaces the activity-type digit 5, 6, 7 or 8 with 1, 2, 3 or 4; for example a "6" at
        /// that position becomes "2". Any other character leaves the line unchanged. The position
        /// is shifted by LG_INFO_GRP when the line already has the group prefix.
        /// </summary>
        private string ConvertirTypeSejour(string sLine, int iOffGrp)
        {
            int iPos = 0;
            try
            {
                switch (iOffGrp)
                {
                    case 0:
                        iPos = traitement.chainage.format.OFmtRHS.POS_TYPE_ACTIVITE;
                        break;
                    default:
                        iPos = traitement.chainage.format.OFmtRHS.POS_TYPE_ACTIVITE + traitement.chainage.format.OFmtRHS.LG_INFO_GRP;
                        break;
                }
                // A line shorter than iPos + 1 characters makes Substring throw
                // ArgumentOutOfRangeException, which the catch passes on.
                switch (sLine.Substring(iPos,1))
                {
                    case "5":
                        sLine = sLine.Substring(0, iPos) + "1" + sLine.Substring(iPos + 1);
                        break;
                    case "6":
                        sLine = sLine.Substring(0, iPos) + "2" + sLine.Substring(iPos + 1);
                        break;
                    case "7":
                        sLine = sLine.Substring(0, iPos) + "3" + sLine.Substring(iPos + 1);
                        break;
                    case "8":
                        sLine = sLine.Substring(0, iPos) + "4" + sLine.Substring(iPos + 1);
                        break;
                }
                return sLine;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Must run after RetraiterFichier, because every key position adds LG_INFO_GRP on the
        /// assumption that each line now carries the group prefix. It sorts into the file given by
        /// GetFicRHSRtt.
        /// </summary>
        private void TrierFichier(string sFicIn)
        {
            CTrier OTriier = new CTrier();
            UInt64 iLinesTrier;
            UInt64 iLinesBin;
            // Arguments for the sort spec: input file, output file, then five column positions in
            // key order: séjour number, the position two after the week field, the week field,
            // entry date and exit date.
            string[] sArgs = new string[7];
            try
            {
                iLinesBin = iLinesTrier = 0;
                sArgs[0] = sFicIn;
                sArgs[1] = GetFicRHSRtt();
                sArgs[2] = (traitement.chainage.format.OFmtRHS.POS_NUM_SEJ+ traitement.chainage.format.OFmtRHS.LG_INFO_GRP).ToString(); // num séjour
                sArgs[3] = (traitement.chainage.format.OFmtRHS.POS_NUM_SEM + 2 + traitement.chainage.format.OFmtRHS.LG_INFO_GRP).ToString(); // + - date semaine
                sArgs[4] = (traitement.chainage.format.OFmtRHS.POS_NUM_SEM + traitement.chainage.format.OFmtRHS.LG_INFO_GRP).ToString(); //  date semaine
                sArgs[5] = (traitement.chainage.format.OFmtRHS.POS_DATE_ENT + traitement.chainage.format.OFmtRHS.LG_INFO_GRP).ToString(); // date entrée
                sArgs[6] = (traitement.chainage.format.OFmtRHS.POS_DATE_SOR + traitement.chainage.format.OFmtRHS.LG_INFO_GRP).ToString(); // date sortie
                EcrireFichierTri(AGRAF_SSR.service.Ssp_fichier.RHS, sArgs);
                // A non-zero return from LanceTri is reported as a failed sort; the line counts it
                // returns are not used.
                if (OTriier.LanceTri(GetFicTri(), out iLinesTrier, out iLinesBin) != 0)
                    throw new OException("Problème dans le tri du fichier RHS");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Overwrites the sort spec file by using sFormat as a composite format whose placeholders
        /// take the string array as the argument list.
        /// </summary>
        private void EcrireFichierTri(string sFormat, string[] sArgs)
        {
            StreamWriter OSWriter = new StreamWriter(GetFicTri(), false, System.Text.Encoding.Default);
            try
            {
                OSWriter.Write(sFormat, sArgs);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                OSWriter.Close();
            }
        }

        /// <summary>
        /// Needs both the temp coherence log and the ANSI conversion log. The first reader is
        /// opened outside the try, so when that log is missing its file error passes on as is
        /// instead of as an OException. The report overwrites the final format log.
        /// </summary>
        private void CreerRapport()
        {
            StreamReader OSRreader1 = new StreamReader(GetFicLogFmtTmp(), System.Text.Encoding.Default);
            StreamReader OSRreader2 = null;
            StreamWriter OSWriter = null;
            string sLine = String.Empty;
            try
            {
                OSRreader2 = new StreamReader(GetFicLogAnsi(), System.Text.Encoding.Default);
                OSWriter = new StreamWriter(GetFicLogFmt(), false, System.Text.Encoding.Default);
                OSWriter.WriteLine("------------------------------------------------------------------------");
                OSWriter.WriteLine("\t\t\tCONTROLE PREALABLE DES RHS");
                OSWriter.WriteLine();
                OSWriter.WriteLine("  Date du traitement: {0}", DateTime.Now.ToString());
                OSWriter.WriteLine("  Fichier d'entrée  : {0}", GetFicRHSOri());
                OSWriter.WriteLine("------------------------------------------------------------------------");
                OSWriter.WriteLine();
                // recuperer les erreurs de longueur invalide
                while ((sLine = OSRreader2.ReadLine()) != null)
                {
                    // Lines from the ANSI conversion log are tagged as length errors and come
                    // before the coherence-check messages, which are copied verbatim.
                    OSWriter.WriteLine("[LONGUEUR INVALIDE] :" + sLine);
                }
                while ((sLine = OSRreader1.ReadLine()) != null)
                {
                    OSWriter.WriteLine(sLine);
                }
            }
            catch
            {
                throw new OException("Problème dans l'écriture du rapport" + Environment.NewLine);
            }
            finally
            {
                // Closed here as well when opening the second reader or the writer fails; the null
                // checks cover those cases.
                OSRreader1.Close();
                if (OSRreader2 != null)
                    OSRreader2.Close();
                if (OSWriter != null)
                    OSWriter.Close();
                sLine = null;
            }
        }
    }
}
