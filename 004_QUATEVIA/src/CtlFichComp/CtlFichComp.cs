/*
 * Checks a supplementary fixed-width record file against RHS and TRA files and writes the records
 * that pass as an aggregated export. A caller sets the file paths, Finess, Year, Period and type
 * values, then calls Traitement. Traitement checks the paths, parses the RHS and TRA files,
 * filters the input into a work copy and parses it. It then runs a fixed series of checks that all
 * add to one shared error list. Export writes only records whose line number never appears in that
 * list, and a log is generated last even when a step fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using CtlFichComp.COMMUN;
using QUATEVIA.API.PP.COMMUN;
using QUATEVIA.API.PP.SSR.CtlFichComp;

namespace CtlFichComp
{
    public class CtlFichComp
    {
        #region "ATTRIBUTS"
        private string _finess = String.Empty;
        private String _year = String.Empty;
        /// <summary>
        /// Compared with the period switch in VerifNoSem: 2, 4, 6, 8 and 10 pick their own table,
        /// and any other value uses the table for 12.
        /// </summary>
        private int _period;
        private string _rhsfile = String.Empty;
        /// <summary>
        /// Input record file, set through the write-only sMedFileEnt property; VerifParams requires
        /// it to exist.
        /// </summary>
        private string _sMedFileEnt = String.Empty;
        private string _sTYP;
        private string _sNomTYP;
        private string _sDossWks = String.Empty;
        /// <summary>
        /// Work copy of the input, built under _sDossWks by Initialise; both CTL_ methods that take
        /// a path rewrite it in place before it is parsed.
        /// </summary>
        private string _sMedFileRtt = String.Empty;
        private string _trafile = String.Empty;
        private string _medfile = String.Empty;
        private string _medLst = String.Empty;
        /// <summary>
        /// Administrative numbers to drop; CTL_ADMIN_EXCLUS compares each against the trimmed 20
        /// characters at offset 11 of each line.
        /// </summary>
        private ArrayList _lstexclusadmin;
        private string _sNomLogG;
        private string _sNomLogD;
        private string _sDossLogG;
        private string _sDossLogD;
        /// <summary>
        /// Lines shorter than 54 characters still present in the work copy, counted by
        /// CTL_LONGUEUR_INVALIDE; they get no entry in the error list because they carry no
        /// readable number.
        /// </summary>
        private int _iErrNonId;
        /// <summary>
        /// Count of every line read from the input file, excluded ones included, passed to the log
        /// as the number of lines read.
        /// </summary>
        private int _iNbLignFichComp;

        /// <summary>
        /// Parsed files held between calls: Initialise reads TRA and RHS only while these are null,
        /// so a second Traitement reuses them unless Dispose has cleared them.
        /// </summary>
        private QUATEVIA.API.PP.SSR.FICHCOMP.InfosTRA[] _TRA;
        private QUATEVIA.API.PP.SSR.FICHCOMP.InfosRHS[] _RHS;
        private QUATEVIA.API.PP.SSR.FICHCOMP.InfosFichComp[] _FICHCOMP;
        private string[] _CODE_UCD_REF;
        private QUATEVIA.API.PP.SSR.FICHCOMP.RefInfosStabilite[] _REF_INFOS_SEJ;
        private QUATEVIA.API.PP.SSR.FICHCOMP.RefInfosStabilite[] _REF_INFOS_STAB;
        /// <summary>
        /// Shared error list filled by every check; Export uses the line numbers in it to decide
        /// which records to leave out.
        /// </summary>
        private List<ErreurFichComp> _INFOS_ERR;
        /// <summary>
        /// Set by Initialise from whether sMEDRef is empty; when false _CODE_UCD_REF stays unloaded
        /// and Traitement skips the code check.
        /// </summary>
        private Boolean _ListeRefExiste = true;
        #endregion
        #region "PROPRIETE"
        public String Finess
        {
            get { return _finess; }
            set { _finess = value; }
        }
        public int Period
        {
            get { return _period; }
            set { _period = value; }
        }
        public String Year
        {
            get { return _year; }
            set { _year = value; }
        }
        public String RHSFile
        {
            get { return _rhsfile; }
            set { _rhsfile = value; }
        }
        /// <summary>
        /// Write-only; VerifParams checks that this path exists.
        /// </summary>
        public String sMedFileEnt
        {
            set { _sMedFileEnt = value;}
        }
        public String sTYPfichier
        {
            get { return _sTYP; }
            set { _sTYP = value; }
        }
        public String sNomTYPfichier
        {
            get { return _sNomTYP; }
            set { _sNomTYP = value; }
        }
        /// <summary>
        /// Write-only folder in which Initialise builds the work copy path.
        /// </summary>
        public String sDossWks
        {
            set { _sDossWks = value; }
        }
        public String TraFile
        {
            get { return _trafile; }
            set { _trafile = value; }
        }
        public String MEDFile
        {
            get { return _medfile; }
            set { _medfile = value; }
        }
        public String sMEDRef
        {
            get { return _medLst; }
            set { _medLst = value; }
        }
        /// <summary>
        /// Created empty on first read, so CTL_ADMIN_EXCLUS can call Contains even when no caller
        /// ever set a list.
        /// </summary>
        public ArrayList LstExclusAdmin { get { if (_lstexclusadmin == null) { _lstexclusadmin = new ArrayList(); } return _lstexclusadmin; } set { _lstexclusadmin = value; } }
        /// <summary>
        /// The value is stored both as the name and as the folder; Initialise later replaces the
        /// name with a file name built inside that folder from Finess, Year, Period and the type
        /// name.
        /// </summary>
        public String sNomLogG { get { return _sNomLogG; } set { _sNomLogG = _sDossLogG = value; } }
        public String sNomLogD { get { return _sNomLogD; } set { _sNomLogD = _sDossLogD = value; } }
        #endregion
        #region "METHODES"
        /// <summary>
        /// Fails on the first path that is empty or does not exist, in the order RHS, TRA, then
        /// input file, so later inputs are never parsed when an earlier one is missing.
        /// </summary>
        void VerifParams()
        {
            try
            {
                //Fichier RHS
                if (String.IsNullOrEmpty(RHSFile) || !File.Exists(RHSFile))
                {
                    throw new FileNotFoundException("Fichier RHS non trouvé", RHSFile);
                }
                //Fichier TRA
                if (String.IsNullOrEmpty(TraFile) || !File.Exists(TraFile))
                {
                    throw new FileNotFoundException("Fichier TRA non trouvé", TraFile);
                }
                //Fichier FICHCOMP
                if (String.IsNullOrEmpty(_sMedFileEnt) || !File.Exists(_sMedFileEnt))
                {
                    throw new FileNotFoundException("Fichier complémentaire non trouvé", _sMedFileEnt);
                }
            }
            catch (Exception e)
            {
                // The new message puts the stage label above the caught message; as in every
                // wrapper here, the caught exception's own inner exception is passed on, not the
                // caught exception.
                throw new Exception("PARAMETRES" + System.Environment.NewLine + e.Message, e.InnerException);
            }
        }
        /// <summary>
        /// Must run after VerifParams and before any check, because it creates the error list and
        /// the parsed arrays they all read.
        /// </summary>
        void Initialise()
        {
            try
            {
                if (_TRA == null)
                {
                    // OfType keeps only non-null results of the target type, so a line for which
                    // Parse gives null is silently left out.
                    _TRA = File.ReadAllLines(TraFile, Encoding.Default).Select(c => QUATEVIA.API.PP.SSR.FICHCOMP.InfosTRA.Parse(c)).OfType<QUATEVIA.API.PP.SSR.FICHCOMP.InfosTRA>().ToArray();
                }
                if (_RHS == null)
                {
                    // Runs before the RHS lines are parsed, and only when the RHS array is loaded.
                    QUATEVIA.API.PP.SSR.FICHCOMP.InfosRHS.Init();
                    _RHS = File.ReadAllLines(RHSFile, Encoding.Default).Select(c => QUATEVIA.API.PP.SSR.FICHCOMP.InfosRHS.Parse(c)).OfType<QUATEVIA.API.PP.SSR.FICHCOMP.InfosRHS>().ToArray();
                }
                // Throws when sNomTYPfichier was never set, since ToLower is called on null; the
                // wrapper below then reports it as an initialisation failure.
                _sNomLogD = _sDossLogD + @"\" + _finess + "." + _year + "." + _period + "." + _sNomTYP.ToLower() + ".err.txt";
                _sNomLogG = _sDossLogG + @"\" + _finess + "." + _year + "." + _period + "." + _sNomTYP.ToLower() + ".log.txt";
                _sMedFileRtt = _sDossWks + @"\" + _sNomTYP.ToLower() + ".tmp.txt";
                // Must exist before CTL_ADMIN_EXCLUS, which adds to it.
                _INFOS_ERR = new List<ErreurFichComp>();
                // The order matters: the first pass appends a 10-digit line number to each long
                // line, and the second pass reads that number back to report errors and keep valid
                // lines.
                CTL_ADMIN_EXCLUS(_sMedFileEnt, _sMedFileRtt);
                CTL_LONGUEUR_INVALIDE(_sMedFileRtt);
                // Parsed only after both passes, so the records see the appended line numbers, and
                // lines removed by either pass are never checked again.
                _FICHCOMP = File.ReadAllLines(_sMedFileRtt, Encoding.Default).Select(c => QUATEVIA.API.PP.SSR.FICHCOMP.InfosFichComp.Parse(c)).OfType<QUATEVIA.API.PP.SSR.FICHCOMP.InfosFichComp>().ToArray();
                //Si la liste de réference existe
                _ListeRefExiste = _medLst != String.Empty;
                // Each reference line goes through InfosCodesMED.Parse, and only string results
                // are kept as known codes.
                if (_ListeRefExiste) { _CODE_UCD_REF = File.ReadAllLines(_medLst, Encoding.Default).Select(c => QUATEVIA.API.PP.SSR.FICHCOMP.InfosCodesMED.Parse(c)).OfType<string>().ToArray(); }
            }
            catch (Exception e)
            {
                throw new Exception("INITIALISATION DES REFERENCES" + System.Environment.NewLine + e.Message, e.InnerException);
            }
        }
        /// <summary>
        /// Nulls every parsed array and the error list, so the next Initialise reloads TRA and RHS
        /// from disk.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _TRA = null;
                _RHS = null;
                _FICHCOMP = null;
                _CODE_UCD_REF = null;
                _REF_INFOS_SEJ = null;
                _REF_INFOS_STAB = null;
                _INFOS_ERR = null;
            }
            catch (Exception e)
            {
                throw new Exception("CONTROLES FICHCOMP DES RHS" + Environment.NewLine + "DISPOSE" + Environment.NewLine + e.Message, e.InnerException);
            }
        }
        /// <summary>
        /// For each stay number, finds the highest week number among its RHS rows, takes the RHS
        /// rows at that week, and pairs them with the TRA row of the same stay and line. The result
        /// goes to _REF_INFOS_SEJ. If two rows of one stay share the top week, both are kept.
        /// </summary>
        private void InitRefInfosSej()
        {
            //Séjour maxi par rhs
            var m = from rhs in _RHS
                    group rhs by rhs.sNumSej
                    into res
                    select new { sNumSej = res.Key, iNumSemMax = res.Max(f => f.iNumSem) };
            // Holds text copies of each intermediate step; it is cleared between steps, and none
            // of its content reaches the result.
            var x = new List<String>();
            foreach (var mm in m) { x.Add(mm.sNumSej + ";" + mm.iNumSemMax); }
            //Recup des infos du rhs max
            var g = from c in m
                    join rhstot in _RHS on c.sNumSej equals rhstot.sNumSej
                    where rhstot.iNumSem == c.iNumSemMax
                    select new
                    {
                        sAnnee = rhstot.sAnneeSem,
                        dDate_Ent_Sej = rhstot.dDateEntSej,
                        dDate_Sor_Sej = rhstot.dDateSorSej,
                        dDateNaiss = rhstot.dDateNaissance,
                        sNumSej = rhstot.sNumSej,
                        sSexe = rhstot.sSexe,
                        sTypeHosp = RenvoiTypHosp(rhstot.sTypeHospit),
                        iNumSeq = c.iNumSemMax,
                        iLigne = rhstot.Ligne
                    };

            x.Clear();
            foreach (var gg in g) { x.Add(gg.sNumSej + ";" + gg.iNumSeq.ToString()); }
            //Jointure TRA/RHS
            var h = from c in g
                    join tra in _TRA on c.sNumSej equals tra.sNumSej
                    where c.iLigne == tra.iNumLigne
                    select new QUATEVIA.API.PP.SSR.FICHCOMP.RefInfosStabilite()
                    {
                        sAnnee = c.sAnnee,
                        dDate_Ent_Sej = c.dDate_Ent_Sej,
                        dDate_Sor_Sej = c.dDate_Sor_Sej,
                        dDateNaiss = c.dDateNaiss,
                        sNumSej = c.sNumSej,
                        sSexe = c.sSexe,
                        sTypeHosp = c.sTypeHosp,
                        iNumSeqRHS = tra.iNumSeqRHS,
                        sNumSeqRHA = tra.sNumSeqRHA
                    };
            x.Clear();
            foreach (var hh in h) { x.Add(hh.sNumSej + ";" + hh.iNumSeqRHS.ToString()); }
            //FIN
            _REF_INFOS_SEJ = h.ToArray<QUATEVIA.API.PP.SSR.FICHCOMP.RefInfosStabilite>();
        }
        /// <summary>
        /// Pairs every RHS row with the TRA row that has the same stay number and line number,
        /// whatever the week, and stores the result in _REF_INFOS_STAB.
        /// </summary>
        private void InitRefInfosStab()
        {
            //Jointure TRA/RHS
            var g = from rhs in _RHS                    
                    join tra in _TRA on rhs.sNumSej equals tra.sNumSej
                    where rhs.Ligne == tra.iNumLigne
                    select new QUATEVIA.API.PP.SSR.FICHCOMP.RefInfosStabilite()
                    {
                        iNumSeqRHS = tra.iNumSeqRHS,
                        sAnnee = rhs.sAnneeSem,
                        dDate_Ent_Sej = rhs.dDateEntSej,
                        dDate_Sor_Sej = rhs.dDateSorSej,
                        dDateNaiss = rhs.dDateNaissance,
                        sNumSej = rhs.sNumSej,
                        sNumSeqRHA = tra.sNumSeqRHA,
                        sSexe = rhs.sSexe,
                        sTypeHosp = RenvoiTypHosp(rhs.sTypeHospit)
                    };
            //FIN
            _REF_INFOS_STAB = g.ToArray<QUATEVIA.API.PP.SSR.FICHCOMP.RefInfosStabilite>();
        }

        /// <summary>
        /// Copies the input to the work file one line at a time, with the counter starting at 1. A
        /// line of 54 characters or more whose administrative number is in LstExclusAdmin is
        /// dropped and reported. Any other long line is written with its input line number appended
        /// as 10 digits. Shorter lines are written unchanged.
        /// </summary>
        private void CTL_ADMIN_EXCLUS(String sMedFileIni, String sMedFileRtt)
        {
            StreamReader _fDep = null;
            StreamWriter _fArr = null;
            String _sLigne = String.Empty;
            int iIndex = 0;
            try
            {
                _fDep = new StreamReader(sMedFileIni, Encoding.Default);
                _fArr = new StreamWriter(sMedFileRtt, false, Encoding.Default);
                while( (_sLigne = _fDep.ReadLine() ) != null )
                {
                    iIndex++;
                    if (_sLigne.Length >= 54)
                    {
                        if (!LstExclusAdmin.Contains(_sLigne.Substring(11, 20).Trim()))
                        {
                            // For example, the third line of the input is written with
                            // "0000000003" added to its end; later steps read this back as the
                            // record's line number.
                            _fArr.WriteLine(_sLigne + iIndex.ToString("0000000000"));
                        }
                        else
                        {
                            //INFOS ERREUR
                            _INFOS_ERR.Add(new ErreurFichComp() { sNumAdmin = _sLigne.Substring(11, 20), sCodeUCD = _sLigne.Substring(39, 15).Trim(), iNumLigne = iIndex, sCode_Err = SSR_FICHCOMPCodesErreurs.PB_ADMIN_EXCLUS });
                        }
                    }
                    else
                    {
                        // Written without a line number; CTL_LONGUEUR_INVALIDE counts and then
                        // drops these lines.
                        _fArr.WriteLine(_sLigne);
                    }
                }
                // Set only after the whole file has been read; a failure partway through leaves
                // the count from any earlier run.
                _iNbLignFichComp = iIndex;
                
            }
            catch (Exception e)
            {
                throw new Exception("CONTROLE N°ADMINISTRATIFS" + System.Environment.NewLine + e.Message, e.InnerException);
            }
            finally
            {
                if (_fDep != null) { _fDep.Close(); }
                if (_fArr != null) { _fArr.Close(); }
            }
        }
        /// <summary>
        /// Filters the work file in place. A temporary copy is written with only the lines that
        /// pass, and the finally block copies it back over the work file. Short lines are counted,
        /// wrong-length lines and lines with a minus sign in either number field are reported, and
        /// every other line is kept.
        /// </summary>
        private void CTL_LONGUEUR_INVALIDE(String sMedFileRtt)
        {
            StreamReader _fDep = null;
            StreamWriter _fArr = null;
            String _sLigne = String.Empty;
            // For example, a work file named x.tmp.txt gets a temporary file named
            // x.tmp.txt.tmp.txt beside it.
            String _sMedTmp = sMedFileRtt + ".tmp.txt";
            // Reset each run, so the count covers only this pass.
            _iErrNonId = 0; 
            try
            {
                // Creates the temporary file before reading, so the finally block finds it and
                // restores the work file even if the writer is never opened.
                File.Copy(sMedFileRtt, _sMedTmp, true);
                _fDep = new StreamReader(sMedFileRtt, Encoding.Default);
                _fArr = new StreamWriter(_sMedTmp, false, Encoding.Default);
                while ((_sLigne = _fDep.ReadLine()) != null)
                {
                    if (_sLigne.Length < 54)
                    {
                        // Dropped without an error entry; only this counter reports it.
                        _iErrNonId++;
                    }
                    else if (_sLigne.Length != QUATEVIA.API.PP.SSR.FICHCOMP.InfosFichComp.iLONGUEUR_ENRGT)
                    {
                        // The line number is read from the last 10 characters, where
                        // CTL_ADMIN_EXCLUS appended it, because a wrong-length line has no fixed
                        // position for it.
                        _INFOS_ERR.Add(new ErreurFichComp() { sNumAdmin = _sLigne.Substring(11, 20), sCodeUCD = _sLigne.Substring(39, 15).Trim(), iNumLigne = Convert.ToInt32(_sLigne.Substring(_sLigne.Length - 10, 10)), sCode_Err = SSR_FICHCOMPCodesErreurs.PB_LONGUEUR_INVALIDE });
                    }
                    else if (_sLigne.Substring(54, 10).Contains('-') || _sLigne.Substring(64, 10).Contains('-'))
                    {
                        _INFOS_ERR.Add(new ErreurFichComp() { sNumAdmin = _sLigne.Substring(11, 20), sCodeUCD = _sLigne.Substring(39, 15).Trim(), iNumLigne = Convert.ToInt32(_sLigne.Substring(74, 10)), sCode_Err = SSR_FICHCOMPCodesErreurs.PB_TYPE_NOMBRE });
                    }
                    else
                    {
                        _fArr.WriteLine(_sLigne);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("CONTROLE LONGUEUR" + System.Environment.NewLine + e.Message, e.InnerException);
            }
            finally
            {
                if (_fDep != null) { _fDep.Close(); }
                if (_fArr != null) { _fArr.Close(); }
                // Replaces the work file with the filtered copy and removes the copy; this runs on
                // failure too.
                if (File.Exists(_sMedTmp)) { File.Copy(_sMedTmp, sMedFileRtt, true); File.Delete(_sMedTmp); }
            }
        }
        /// <summary>
        /// Reports every record whose Finess differs from the configured value; the comparison is
        /// exact and case-sensitive.
        /// </summary>
        private void CTL_FINESS()
        {
            try
            {
                var x = from fichcomp in _FICHCOMP
                        where fichcomp.sFiness != _finess
                        select new ErreurFichComp() { sNumAdmin = fichcomp.sNumAdmin, sCodeUCD = fichcomp.sCodeUCD, iNumLigne = fichcomp.iNumLigne, sCode_Err = SSR_FICHCOMPCodesErreurs.PB_FINESS };

                _INFOS_ERR.AddRange(x);
            }
            catch (Exception e)
            {
                throw new Exception("CONTROLE FINESS" + System.Environment.NewLine + e.Message, e.InnerException);
            }
        }
        /// <summary>
        /// Reports every record whose prestation type differs from sTYPfichier.
        /// </summary>
        private void CTL_TYPE_PRESTATION()
        {
            try
            {
                var x = from fichcomp in _FICHCOMP
                        where fichcomp.sTypePrest != _sTYP
                        select new ErreurFichComp() { sNumAdmin = fichcomp.sNumAdmin, sCodeUCD = fichcomp.sCodeUCD, iNumLigne = fichcomp.iNumLigne, sCode_Err = SSR_FICHCOMPCodesErreurs.PB_TYP_PREST_INVALIDE };

                _INFOS_ERR.AddRange(x);
            }
            catch (Exception e)
            {
                throw new Exception("CONTROLE TYPE PRESTATION" + System.Environment.NewLine + e.Message, e.InnerException);
            }
        }
        /// <summary>
        /// Needs _CODE_UCD_REF to be loaded, so Traitement calls it only when a reference list was
        /// given.
        /// </summary>
        private void CTL_CODE_INVALIDE()
        {
            try
            {
                var x = from fichcomp in _FICHCOMP
                        where !_CODE_UCD_REF.Contains(fichcomp.sCodeUCD)
                        select new ErreurFichComp() { sNumAdmin = fichcomp.sNumAdmin, sCodeUCD = fichcomp.sCodeUCD, iNumLigne = fichcomp.iNumLigne, sCode_Err = SSR_FICHCOMPCodesErreurs.PB_CODE_INEXISTANT };

                _INFOS_ERR.AddRange(x);
            }
            catch (Exception e)
            {
                throw new Exception("CONTROLE CODE INEXISTANT" + System.Environment.NewLine + e.Message, e.InnerException);
            }
        }
        /// <summary>
        /// Reports records whose admin date equals Utils.DATE_FIN_DEFAUT; CTL_HORS_PERIODE skips
        /// these, so each gets this single date error.
        /// </summary>
        private void CTL_DATE_NON_RENSEIGNEE()
        {
            try
            {
                var x = from fichcomp in _FICHCOMP
                        where fichcomp.dDateAdmin == QUATEVIA.API.PP.COMMUN.CtlFichComp.Utils.DATE_FIN_DEFAUT
                        select new ErreurFichComp() { sNumAdmin = fichcomp.sNumAdmin, sCodeUCD = fichcomp.sCodeUCD, iNumLigne = fichcomp.iNumLigne, sCode_Err = SSR_FICHCOMPCodesErreurs.PB_DATE_NON_RENSEIGNEE };

                _INFOS_ERR.AddRange(x);
            }
            catch (Exception e)
            {
                throw new Exception("CONTROLE DATE OBLIGATOIRE" + System.Environment.NewLine + e.Message, e.InnerException);
            }
        }
        /// <summary>
        /// Reports dated records outside the window VerifNoSem builds from Period and Year; a Year
        /// that is not numeric makes Convert throw, and the wrapper reports it.
        /// </summary>
        private void CTL_HORS_PERIODE()
        {
            try
            {
                var x = from fichcomp in _FICHCOMP
                        where !VerifNoSem(fichcomp.dDateAdmin, _period, Convert.ToInt32(_year)) && fichcomp.dDateAdmin != QUATEVIA.API.PP.COMMUN.CtlFichComp.Utils.DATE_FIN_DEFAUT
                        select new ErreurFichComp() { sNumAdmin = fichcomp.sNumAdmin, sCodeUCD = fichcomp.sCodeUCD, iNumLigne = fichcomp.iNumLigne, sCode_Err = SSR_FICHCOMPCodesErreurs.PB_HORS_PERIODE };

                _INFOS_ERR.AddRange(x);
            }
            catch (Exception e)
            {
                throw new Exception("CONTROLE HORS PERIODE" + System.Environment.NewLine + e.Message, e.InnerException);
            }
        }
 
        /// <summary>
        /// Checks in-period records against the RHS weeks of the same administrative number. A
        /// record with no RHS week that holds its date inside the unit's entry and exit dates gets
        /// PB_DATE_ERRONEE. When any matching record falls before the stay entry date, or the entry
        /// date is the default, every in-period record of that number gets PB_DATE_ENTESEJ_ERR.
        /// </summary>
        private void CTL_INCLUS_SEJOUR()
        {
            try
            {
                var y = from fichcomp in _FICHCOMP
                        where VerifNoSem(fichcomp.dDateAdmin, _period, Convert.ToInt32(_year))
                        select fichcomp;

                // Pairs RHS and TRA rows on stay number alone, so each RHS row of a stay is
                // matched with every TRA row of that stay, to link weeks to administrative
                // numbers.
                var x = from rhs in _RHS
                        join tra in _TRA on rhs.sNumSej equals tra.sNumSej
                        select new
                        {
                            sNumAdmin = tra.sNumAdmin,
                            iNumSem = rhs.iNumSem,
                            sAnneSem = rhs.sAnneeSem,
                            dDateEntUm = rhs.dDateEntUm,
                            dDateSorUm = rhs.dDateSorUm,
                            dDateEntSej = rhs.dDateEntSej
                        };
                // A record passes when at least one paired week equals its date's week (a result
                // of 0) and its date lies within that row's unit dates, bounds included.
                var res = from fichcomp in y
                          join rhs in x on fichcomp.sNumAdmin equals rhs.sNumAdmin
                          where
                              VerifDateDansSemaine(RenvoiDate8(fichcomp.dDateAdmin), rhs.iNumSem, rhs.sAnneSem) == 0 &&
                              (fichcomp.dDateAdmin >= rhs.dDateEntUm && fichcomp.dDateAdmin <= rhs.dDateSorUm)
                          select fichcomp;

                List<int> LstLigne = new List<int>();
                // A record that matches several weeks is listed once; only its line number is
                // kept.
                foreach (var r in res) { if (!LstLigne.Contains(r.iNumLigne)) { LstLigne.Add(r.iNumLigne); } }
                // Reads y again, so only in-period records can get this error; records outside the
                // period were already reported by CTL_HORS_PERIODE.
                var y2 = from totOK in y
                         where !LstLigne.Contains(totOK.iNumLigne)
                         select new ErreurFichComp() { sNumAdmin = totOK.sNumAdmin, sCodeUCD = totOK.sCodeUCD, iNumLigne = totOK.iNumLigne, sCode_Err = SSR_FICHCOMPCodesErreurs.PB_DATE_ERRONEE };

                _INFOS_ERR.AddRange(y2);
                // Looks only at records that passed the week check, but tests the stay entry date
                // against every pairing with the same administrative number.
                var res3 = from fichcomp in res
                           join rhs in x on fichcomp.sNumAdmin equals rhs.sNumAdmin
                           where fichcomp.dDateAdmin < rhs.dDateEntSej || rhs.dDateEntSej == QUATEVIA.API.PP.COMMUN.CtlFichComp.Utils.DATE_DEB_DEFAUT
                           select fichcomp;

                List<string> LstNumAdmin2 = new List<string>();
                foreach (var r in res3) { if (!LstNumAdmin2.Contains(r.sNumAdmin)) { LstNumAdmin2.Add(r.sNumAdmin); } }

                // The error goes on every in-period record of a flagged number, those that passed
                // the date check included, so one record can carry both date errors.
                var z = from fichcomptot in y
                        where LstNumAdmin2.Contains(fichcomptot.sNumAdmin)
                        select new ErreurFichComp() { sNumAdmin = fichcomptot.sNumAdmin, sCodeUCD = fichcomptot.sCodeUCD, iNumLigne = fichcomptot.iNumLigne, sCode_Err = SSR_FICHCOMPCodesErreurs.PB_DATE_ENTESEJ_ERR };

                _INFOS_ERR.AddRange(z);
            }
            catch (Exception e)
            {
                throw new Exception("CONTROLE DATE ERRONEE" + System.Environment.NewLine + e.Message, e.InnerException);
            }
        }
        /// <summary>
        /// Runs the full process. Every check adds to the same list, so their order only sets the
        /// order of the entries, not which records are exported. Any failure is wrapped with a
        /// general label, and the log is still written.
        /// </summary>
        public void Traitement()
        {
            try
            {
                VerifParams();
                Initialise();
                //FICHCOMP
                CTL_DATE_NON_RENSEIGNEE();
                // When no reference list was given, _CODE_UCD_REF stays unloaded, so this check is
                // skipped.
                if (_ListeRefExiste) { CTL_CODE_INVALIDE(); }
                CTL_FINESS();
                CTL_HORS_PERIODE();
                CTL_INCLUS_SEJOUR();
                CTL_TYPE_PRESTATION();
                //EXPORT
                Export();
            }
            catch (Exception e)
            {
                throw new Exception("CONTROLES FICHCOMP DES RHS" + System.Environment.NewLine + e.Message, e.InnerException);
            }
            finally
            {
                // Runs after success or failure; if VerifParams failed, the error list is still
                // null and the counts keep their earlier values.
                GenereLog();
            }
        }
        /// <summary>
        /// Passes the log names, counts and error list to DOMAINE.Log, which writes the log files.
        /// </summary>
        private void GenereLog()
        {
            try
            {
                DOMAINE.Log _LOG = new DOMAINE.Log()
                {
                    sFiness = _finess,
                    sAnnee = _year,
                    iPeriode = _period,
                    sNomTYPfichier = sNomTYPfichier,
                    sNomLogGeneral = _sNomLogG,
                    sNomLogDetaile = _sNomLogD,
                    OLstErr = _INFOS_ERR,
                    iNbErrNonID = _iErrNonId,
                    iNbLues = _iNbLignFichComp
                };
                _LOG.GenereLog();
            }
            catch(Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Writes the export. Records whose line number is in the error list are dropped. The rest
        /// are joined to RHS/TRA rows of the same administrative number where the date falls in the
        /// row's week, then grouped and summed, sorted and written as fixed-width lines.
        /// </summary>
        private void Export()
        {
            StreamWriter _fArr = null;
            try
            {
                List<int> LstNumLigne = new List<int>();
                // Each error contributes its line number, so a record with any error, whatever the
                // code, is left out of the export.
                foreach (var r in _INFOS_ERR) { LstNumLigne.Add(r.iNumLigne); }
              
                var x2 = from fichcomp in _FICHCOMP
                             where !LstNumLigne.Contains(fichcomp.iNumLigne)
                             select fichcomp;
                // Unlike CTL_INCLUS_SEJOUR, this keeps only the TRA row on the same line as each
                // RHS row, giving one pairing per RHS row.
                var y = from rhs in _RHS
                        join tra in _TRA on rhs.sNumSej equals tra.sNumSej
                        where rhs.Ligne == tra.iNumLigne
                        select new { sNumAdmin = tra.sNumAdmin, sNumSej = tra.sNumSej, sNumSeqRHA = tra.sNumSeqRHA, iNumSeqRHS = tra.iNumSeqRHS, iNumSem = rhs.iNumSem, sAnneSem = rhs.sAnneeSem, dDateEnt = rhs.dDateEntSej};

                var z = from c in x2
                        join rhs in y on c.sNumAdmin equals rhs.sNumAdmin
                        where VerifDateDansSemaine(RenvoiDate8(c.dDateAdmin), rhs.iNumSem, rhs.sAnneSem) == 0
                        select new { sCodeUCD = c.sCodeUCD, dDateAdmin = c.dDateAdmin, iNb = c.iNb, iPrixAchat = c.iPrixAchat, sNumSeqRHA = rhs.sNumSeqRHA, iNumSeqRHS = rhs.iNumSeqRHS, dDateEnt = rhs.dDateEnt, iNumSem = rhs.iNumSem, sAnneSem = rhs.sAnneSem };

                // Records with the same RHA number, RHS sequence, code, admin date and stay entry
                // date become one output line, with their quantities and prices summed.
                var a = from fichcomp in z
                        group fichcomp by new { fichcomp.sNumSeqRHA, fichcomp.iNumSeqRHS, fichcomp.sCodeUCD, fichcomp.dDateAdmin, fichcomp.dDateEnt } into agregation
                        
                        
                        select new
                        {
                            sFiness =_finess,
                            sTypePrest =_sTYP,
                            sAnnee = _year,
                            sPeriode = _period.ToString("00"),
                            sNumRHA = agregation.Key.sNumSeqRHA,
                            sNumSeqRHS = agregation.Key.iNumSeqRHS.ToString("000"),
                            sCodeUCD = agregation.Key.sCodeUCD.PadRight(9,' '),
                            sNb = agregation.Sum(f => f.iNb).ToString("0000000000"),
                            sPrixAchat = agregation.Sum(f => f.iPrixAchat).ToString("0000000000"),
                            sMoisAdmin = agregation.Key.dDateAdmin.Month.ToString("00"),
                            sAnneeAdmin = agregation.Key.dDateAdmin.Year.ToString("0000"),
                            sDelai = agregation.Key.dDateAdmin.Subtract(agregation.Key.dDateEnt).TotalDays.ToString("0000")
                        };

                // Every sort key is a string; the zero-padded ones sort as numbers only while they
                // stay non-negative and within their width.
                var j = a.OrderBy(f => f.sNumRHA).ThenBy(f => f.sNumSeqRHS).ThenBy(f => f.sCodeUCD).ThenBy(f => f.sAnneeAdmin).ThenBy(f => f.sMoisAdmin).ThenBy(f => f.sNb).ThenBy(f => f.sPrixAchat).ThenBy(f => f.sDelai);

                String sLigne = String.Empty;

                // Overwrites MEDFile on each run; the file is created even when no line qualifies.
                _fArr = new StreamWriter(_medfile, false, Encoding.Default);
                foreach (var jj in j)
                {
                    sLigne = jj.sFiness;
                    sLigne += jj.sTypePrest;
                    sLigne += jj.sAnnee;
                    sLigne += jj.sPeriode;
                    sLigne += jj.sNumRHA;
                    sLigne += jj.sNumSeqRHS;
                    sLigne += jj.sCodeUCD;
                    sLigne += jj.sNb;
                    sLigne += jj.sPrixAchat;
                    sLigne += jj.sMoisAdmin;
                    sLigne += jj.sAnneeAdmin;
                    sLigne += jj.sDelai;

                    // Lines with a negative delay, where the admin date comes before stay entry,
                    // are built but never written.
                    if (!jj.sDelai.Contains('-'))
                    {   _fArr.WriteLine(sLigne); }
                    
                    sLigne = String.Empty;
                }
            }
            catch (Exception e)
            {
                throw new Exception("GENERATION FICHIERS EXPORT" + System.Environment.NewLine + e.Message, e.InnerException);
            }
            finally
            {
               if (_fArr != null) { _fArr.Close(); }
            }
        }
        #endregion
        #region "METHODES PRIVEES"
        /// <summary>
        /// Maps a numeric type above 4 down by 4, so "6" becomes "2" and "3" stays "3"; text that
        /// does not convert to a number is returned unchanged.
        /// </summary>
        private String RenvoiTypHosp(String sTypCurr)
        {
            int iTyp;
            String _Recup;
            try
            {
                iTyp = Convert.ToInt32(sTypCurr);
                if(iTyp > 4 ) { _Recup = (iTyp - 4).ToString(); }
                else { _Recup = sTypCurr; }
            }
            catch { _Recup = sTypCurr; }
            return _Recup;
        }
        /// <summary>
        /// Returns 0 when the date's computed week equals the given year and week, 1 when the given
        /// week is later, and -1 when it is earlier. Year is compared first, then week.
        /// </summary>
        private int VerifDateDansSemaine(String Date, int iNumSem, String sAnnee)
        {
            int ireturn = 0;
            try
            {
                // The result is read as text, with the first 4 digits as the year and the next 2
                // as the week, so it must have at least 6 digits or Substring throws and the
                // caller's wrapper reports it.
                int value = commun.AppelDllExternes.CalculNumSem(Date);
                int iSemCalc = Convert.ToInt32(value.ToString().Substring(4, 2));
                int iAnnCalc = Convert.ToInt32(value.ToString().Substring(0, 4));

                if (Convert.ToInt32(sAnnee) > iAnnCalc)
                {
                    ireturn = 1;
                }
                else if (Convert.ToInt32(sAnnee) < iAnnCalc)
                {
                    ireturn = -1;
                }
                else if (Convert.ToInt32(sAnnee) == iAnnCalc)
                {
                    // For example, a computed 201305 against sAnnee "2013" and week 7 gives 1.
                    if (iNumSem > iSemCalc) { ireturn = 1; }
                    else if (iNumSem < iSemCalc) { ireturn = -1; }
                    else if (iNumSem == iSemCalc) { ireturn = 0; }
                }
            }
            catch(Exception e)
            {
                throw e;
            }
            return ireturn;
        }
        /// <summary>
        /// Returns whether the date's computed year-and-week value lies between week 1 of the year
        /// before iAnnee and the end value taken from the table for the period. Each table holds
        /// one entry for each of five years from 2011 on.
        /// </summary>
        private Boolean VerifNoSem(DateTime dDateAdmin, int iTrimestre, int iAnnee)
        {
            Boolean bReturn;
            int[] tabSem2  = { 201108, 201208, 201309, 201409, 201509 };
            int[] tabSem4  = { 201117, 201217, 201317, 201417, 201518 };
            int[] tabSem6  = { 201126, 201226, 201326, 201426, 201526 };
            int[] tabSem8  = { 201134, 201235, 201335, 201435, 201535 };
            int[] tabSem10 = { 201143, 201243, 201344, 201444, 201544 };
            int[] tabSem12 = { 201152, 201252, 201352, 201452, 201553 };

            int iIndexYear = 2011;
            int iSemIni = 0;
            int iSemFin = 999999;
            // Called outside the try, so a failure in the week calculation is not given the table
            // message below.
            int value = commun.AppelDllExternes.CalculNumSem(RenvoiDate8(dDateAdmin));
            try
            {
                // For iAnnee 2013 this gives 201201: the window opens at week 1 of the previous
                // year.
                iSemIni = ((iAnnee - 1) * 100) + 1;

                switch (iTrimestre)
                {
                    case 2:
                        // The index is iAnnee minus 2011, so 2011 reads entry 0 and 2015 reads
                        // entry 4.
                        iSemFin = tabSem2[iAnnee - iIndexYear];
                        break;
                    case 4:
                        iSemFin = tabSem4[iAnnee - iIndexYear];
                        break;
                    case 6:
                        iSemFin = tabSem6[iAnnee - iIndexYear];
                        break;
                    case 8:
                        iSemFin = tabSem8[iAnnee - iIndexYear];
                        break;
                    case 10:
                        iSemFin = tabSem10[iAnnee - iIndexYear];
                        break;
                    case 12:
                    // Any period other than 2, 4, 6, 8 or 10 takes the same end value as period
                    // 12.
                    default:
                        iSemFin = tabSem12[iAnnee - iIndexYear];
                        break;
                }
                if(value >= iSemIni &&  value <= iSemFin) { bReturn = true; }
                else { bReturn = false; }
                    
            }
            catch (Exception e)
            {
                // Only the tables can fail here: a year they do not cover stops the run rather than
                // reporting every dated line out of period.
                throw new Exception("ANNEE " + iAnnee + " HORS DES TABLES DE SEMAINES" + System.Environment.NewLine + e.Message, e);
            }
          return bReturn;
        }
        /// <summary>
        /// Builds the day-month-year text the week calculation takes: day 5 of month 3 gives "05"
        /// then "03" then the four-digit year.
        /// </summary>
        private String RenvoiDate8(DateTime dDateCurr)
        {
            return dDateCurr.Day.ToString("00") + dDateCurr.Month.ToString("00") + dDateCurr.Year.ToString("0000");
        }
        #endregion
    }
}
