/*
 * Holds the inputs of a set of complementary checks: an establishment identifier, year and period,
 * the paths of the input files, exclusion lists and two log locations. ParamValidation stops at
 * the first required file that is missing. Init then parses the TRA, ANO and RHS files into arrays
 * and builds four reference tables that join each RHS week to the TRA line written for it. It also
 * sets up the error and alert lists. Each array or table is built only while it is null, and
 * Dispose sets them all back to null so the next Init reloads everything. The stay table must
 * exist before the coherence table, because the coherence query reads it.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QUATEVIA.API.PP.SSR.CONTROLECOMP;
using QUATEVIA.API.PP.COMMUN.CtlFichComp;


namespace QUATEVIA.API.PP.SSR
{
    public partial class CtrlCompSSR
    {
        #region Variables propriétés
        /// <summary>Attribut privé de la propriété Finess </summary>
        private string      _finess             = string.Empty;
        /// <summary>Attribut privé de la propriété Year </summary>
        private string      _year               = string.Empty;
        /// <summary>Attribut privé de la propriété Fichier RHS </summary>
        private string      _rhsfile            = string.Empty;
        /// <summary>Attribut privé de la propriété Fichier RHA </summary>
        private string      _rhafile            = string.Empty;
        /// <summary>Attribut privé de la propriété Fichier TRA </summary>
        private string      _trafile            = string.Empty;
        /// <summary>Attribut privé de la propriété Fichier ANO </summary>
        private string      _anofile            = string.Empty;
        /// <summary>Attribut privé de la propriété Fichier SHA </summary>
        private string      _shafile            = string.Empty;
        /// <summary>Attribut privé de la propriété Fichier LEG </summary>
        private string      _leg_file           = string.Empty;
        /// <summary>Attribut privé de la propriété Fichier DEF_LEG </summary>
        private string      _legDef_file        = string.Empty;


        #endregion


        //***************************************************************************************
        public CtrlCompSSR()
        {
        }
        //***************************************************************************************
        public string      Finess
        {
            // Finess is the first part of both log file names that Init builds.
            get { return _finess; }
            set { _finess = value; }
        }
		/// <summary>
		/// The period is written with ToString() as the third part of the log file names, after
		/// Finess and Year.
		/// </summary>
		public int Period
		{
			get
			{
				return this._period;
			}
			set
			{
				this._period = value;
			}
		}
        //***************************************************************************************
        public string      Year
        {
            // Year goes, as text, between Finess and the period in the log file names; each RHS
            // week carries its own year in sAnneeSem.
            get { return _year; }
            set { _year = value; }
        }
        //***************************************************************************************
        public string      RHSFile
        {
            // Required: ParamValidation rejects an empty or non-existent path, and Init reads the
            // file line by line into InfosRHS records.
            get { return _rhsfile; }
            set { _rhsfile = value; }
        }
        //***************************************************************************************
        public string      RHAFile
        {
            // Required by ParamValidation, which only checks that the file exists; Init does not
            // read it.
            get { return _rhafile; }
            set { _rhafile = value; }
        }
        //***************************************************************************************
        public string      TraFile
        {
            // Required: Init parses each line into InfosTRA, whose stay number and line number
            // link it to an RHS week.
            get { return _trafile; }
            set { _trafile = value; }
        }
        //***************************************************************************************
        public string      AnoFile
        {
            // Required: Init parses each line into InfosANO.
            get { return _anofile; }
            set { _anofile = value; }
        }
        //***************************************************************************************
        public string      SHAFile
        {
            // ParamValidation does not check this path, so it may stay empty.
            get { return _shafile; }
            set { _shafile = value; }
        }
        //***************************************************************************************
        public string      LegFile
        {
            // Required by ParamValidation, which checks that the file exists.
            get { return _leg_file; }
            set { _leg_file = value; }
        }
        //***************************************************************************************
        public string      LegDefFile
        {
            // ParamValidation does not check this path.
            get { return _legDef_file; }
            set { _legDef_file = value; }
        }
        //***************************************************************************************
        public ArrayList LstExclusAdmin
        {
            // Created on first read, so callers can add to it without assigning a list first;
            // assigning null makes the next read create a new empty list.
            get { if (_lstexclusadmin == null)
                        _lstexclusadmin = new ArrayList();
                  return _lstexclusadmin; }
            set { _lstexclusadmin = value; }
        }
        //***************************************************************************************
        public ArrayList LstExclusSej
        {
            // Same lazy creation as LstExclusAdmin: the getter never returns null.
            get
            {
                if (_lstexclussej == null)
                    _lstexclussej = new ArrayList();
                return _lstexclussej;
            }
            set { _lstexclussej = value; }
        }
        //***************************************************************************************
        public string      sNomLogG          // Log du mode GENERATION
        {
            // Set this to a folder before Init runs: each call to Init appends
            // \Finess.Year.Period.leg.log.txt to whatever value it holds at that moment.
            get { return _sNomLogG; }
            set { _sNomLogG = value; }
        }
        //***************************************************************************************
        public string      sNomLogD          // Log du mode DIAL
        {
            // Set this to a folder before Init runs: each call to Init appends
            // \Finess.Year.Period.leg.err.txt to the current value.
            get { return _sNomLogD; }
            set { _sNomLogD = value; }
        }
        //***************************************************************************************

        //***************************************************************************************
        /// <summary>
        /// Controle la validité des paramètres d'entrées.
        /// </summary>
        private void ParamValidation()
        {
            // The checks run in a fixed order and stop at the first failure, so one call reports
            // one file; a null or empty path fails before File.Exists is reached.
            try
            {
                // fichiers obligatoires : RHS RHA TRA LEG ANO
                if (string.IsNullOrEmpty(RHSFile) || !File.Exists(RHSFile))
                    throw new FileNotFoundException("Fichier RHS non trouvé", RHSFile);
                if (string.IsNullOrEmpty(RHAFile) || !File.Exists(RHAFile))
                    throw new FileNotFoundException("Fichier RHA non trouvé", RHAFile);
                if (string.IsNullOrEmpty(TraFile) || !File.Exists(TraFile))
                    throw new FileNotFoundException("Fichier TRA non trouvé", TraFile);
                if (string.IsNullOrEmpty(LegFile) || !File.Exists(LegFile))
                    throw new FileNotFoundException("Fichier LEG non trouvé", LegFile);
                if (string.IsNullOrEmpty(AnoFile) || !File.Exists(AnoFile))
                    throw new FileNotFoundException("Fichier ANO non trouvé", AnoFile);
            }
            catch (Exception ex)
            {
                // The FileNotFoundException becomes the inner exception, and the message reads
                // PARAMETRES, a new line, then for example Fichier TRA non trouvé.
                throw new Exception("PARAMETRES" + Environment.NewLine + ex.Message, ex);
            }
        }
        //***************************************************************************************
        /// <summary>
        /// Initialiser les variables
        /// </summary>
        private void Init()
        {
            // Each file and table is loaded only while its field is null, so a second Init reuses
            // what is already loaded, while the log names are extended on every call.
            try
            {
                // Example: folder C:\logs, Finess 123, Year 2020 and period 3 give
                // C:\logs\123.2020.3.leg.err.txt here and C:\logs\123.2020.3.leg.log.txt below.
                _sNomLogD               = _sNomLogD       + "\\" + _finess + "." + _year + "." + _period.ToString() + ".leg.err.txt";
                _sNomLogG               = _sNomLogG       + "\\" + _finess + "." + _year + "." + _period.ToString() + ".leg.log.txt";
                // charger les fichiers d'entrée
                if (_TRA == null)
                    _TRA                    = File.ReadAllLines(TraFile, Encoding.Default).Select(tlgTRA => InfosTRA.Parse(tlgTRA)).OfType<InfosTRA>().ToArray();
                // OfType keeps only non-null InfosANO values, so a line whose Parse result is null
                // is left out of the array.
                if (_ANO == null)
                    _ANO                    = File.ReadAllLines(AnoFile, Encoding.Default).Select(tlgANO => InfosANO.Parse(tlgANO)).OfType<InfosANO>().ToArray();
                if (_RHS == null)
                {
                    // Runs before RHS parsing on every load: Parse numbers the lines from 1, the
                    // number the TRA line carries at 43.
                    InfosRHS.Init();
                    // Records keep the file's line order; the TRA joins below rely on each
                    // record's Ligne, not on its position in the array.
                    _RHS                    = File.ReadAllLines(RHSFile, Encoding.Default).Select(tlgRHS => InfosRHS.Parse(tlgRHS)).OfType<InfosRHS>().ToArray();
                }

                // Charger les tables de reference
                if (_REF_INFOS_SEJ == null)
                    InitREF_INFOS_SEJ();
                if (_REF_INFOS_STAB == null)
                    InitREF_INFOS_STAB();
                // Order matters: InitREF_INFOS_COH_SEJ reads _REF_INFOS_SEJ when its query runs,
                // so the stay table must already be built; on a fresh load all four tables are
                // null and are built in this order.
                if (_REF_INFOS_COH_SEJ == null)
                    InitREF_INFOS_COH_SEJ();
                if (_REF_INFOS_COH_INTER == null)
                    InitREF_INFOS_COH_INTER();

                // On a first build the error list is created, GetErrControlesCompFinaux is called,
                // and the alert list is replaced by a new empty one whatever it held before.
                if (_INFOS_ERR == null)
                {
                    _INFOS_ERR      = new List<global::CtrlCompSSR.COMMUN.ErreurSSR>();
                    GetErrControlesCompFinaux();
                    _ALERTES        = new List<global::CtrlCompSSR.COMMUN.ErreurSSR>();
                }
                // If errors were kept from an earlier Init but alerts were not, alerts get an
                // empty list here, so both lists are non-null once Init returns.
                if (_ALERTES == null)
                    _ALERTES        = new List<global::CtrlCompSSR.COMMUN.ErreurSSR>();
            }
            catch (Exception ex)
            {
                // Wraps any load error under "INITIALISATION", the caught error as inner exception.
                throw new Exception("INITIALISATION" + Environment.NewLine + ex.Message, ex);
            }
        }
        //***************************************************************************************
        // Liberer mémoire
        public   void   Dispose()
        {
            try
            {
                // Only the loaded data is cleared; file paths, identifiers and log names keep
                // their values, so a later Init reloads the same files.
                _TRA                    = null;
                _ANO                    = null;
                _RHS                    = null;

                _REF_INFOS_SEJ          = null;
                _REF_INFOS_STAB         = null;
                _REF_INFOS_COH_SEJ      = null;
                _REF_INFOS_COH_INTER    = null;

                // Cleared here as well, although Init does not build this table.
                _REF_INFOS_CTRL_CDARR   = null;

                _INFOS_ERR              = null;

                _ALERTES                = null;
            }
            catch (Exception ex)
            {
                // The wrapper adds the check name and DISPOSE in front of the caught message.
                throw new Exception("CONTROLES COMPLEMENTAIRES DES RHS" + Environment.NewLine + "DISPOSE" + Environment.NewLine + ex.Message, ex);
            }
        }
        //***************************************************************************************
        /// <summary>
        /// Initialiser les référentiels de type d'informations (Est ce que l'info est connue localement, différente, manquante, ...)
        /// </summary>
        private void    InitREF_INFOS_SEJ()
        {
            // Builds the stay reference table in three joins: per stay, the last week (year, then
            // week number; and whether all its weeks are of one year), then the RHS line of that week,
            // then the TRA line written for that RHS line (same stay, TRA line number = RHS line).
            var REF_INFOS_SEJ_R1 = from rhs in _RHS
                           group rhs by rhs.sNumSej into resultat
                           select new
                           {
                               // Key example: week 5 of 2020 gives "202005" and week 52 of 2019
                               // gives "201952"; the two-digit week keeps the keys the same
                               // length, so the string Max picks "202005", and bValide is false
                               // because the stay spans two years.
                               sNumSej          = resultat.Key,
                               iNumSemMax       = resultat.Max(sem => sem.sAnneeSem + sem.iNumSem.ToString("00")),
                               bValide          = resultat.Select(an => an.sAnneeSem).Distinct().Count() == 1
                           };
            // ******************************************************
            var REF_INFOS_SEJ_R2 = from resultat in REF_INFOS_SEJ_R1 join rhs in _RHS
                                        on new
                                        {
                                            // The key is rebuilt exactly as in R1 so the strings
                                            // match. A stay whose last week appears on two RHS
                                            // lines yields two rows here.
                                            sNumSej     = resultat.sNumSej,
                                            iNumSemMax  = resultat.iNumSemMax
                                        }
                                        equals
                                        new
                                        {
                                            sNumSej     = rhs.sNumSej,
                                            iNumSemMax  = rhs.sAnneeSem + rhs.iNumSem.ToString("00")
                                        }
                                        select new 
                                        { 
                                            bValide         = resultat.bValide,
                                            rhs             = rhs
                                        };
            // ******************************************************
            var REF_INFOS_SEJ_R3 = from resultat in REF_INFOS_SEJ_R2 join tra in _TRA
                                        on new {
                                            // Inner join: if no TRA line has the same stay and
                                            // line number as the last week, the stay gets no row
                                            // in _REF_INFOS_SEJ, and later lookups against it find
                                            // nothing.
                                            sNumSej     = resultat.rhs.sNumSej,
                                            iLigne      = resultat.rhs.Ligne
                                        }
                                        equals new {
                                            sNumSej         = tra.sNumSej,
                                            iLigne          = tra.iNumLigne
                                        }
                                        select new RefInfosStabilite
                                        {
                                            // Of the two RefInfosStabilite tables, only this one
                                            // sets hospitBool and bValide; InitREF_INFOS_STAB does
                                            // not set them.
                                            sNumSeqRHA      = tra.sNumSeqRHA,
                                            iNumSeqRHS      = tra.iNumSeqRHS,
                                            sNumSej         = resultat.rhs.sNumSej,
                                            dDateNaiss      = resultat.rhs.dDateNaissance,
                                            sTypeHosp       = resultat.rhs.sTypeHospit,
                                            sAnnee          = resultat.rhs.sAnneeSem,
                                            sSexe           = resultat.rhs.sSexe,
                                            dDate_Ent_Sej   = resultat.rhs.dDateEntSej,
                                            dDate_Sor_Sej   = resultat.rhs.dDateSorSej,
                                            // hospitalisation de jour (type 2, sans hébergement)
                                            hospitBool      = resultat.rhs.sTypeHospit == "2",
                                            bValide         = resultat.bValide
                                        };
            // ******************************************************
            _REF_INFOS_SEJ  = REF_INFOS_SEJ_R3.ToArray();
        }
        //***************************************************************************************
        private void    InitREF_INFOS_STAB()
        {
            // Matches every RHS week to the TRA line written for it (same stay, TRA line number =
            // RHS line number).
            var REF_INFOS_STAB_R = from resultat in _RHS join tra in _TRA
                on new { sNumSej = resultat.sNumSej, iLigne = resultat.Ligne } equals new { sNumSej = tra.sNumSej, iLigne = tra.iNumLigne }
                select new RefInfosStabilite
                {
                    // Unlike the stay table, every matched week gives a row: a stay of four weeks
                    // with TRA lines for all four gives four rows, and a week with no TRA line
                    // gives none.
                    sNumSeqRHA          = tra.sNumSeqRHA,
                    iNumSeqRHS          = tra.iNumSeqRHS,
                    sNumSej             = resultat.sNumSej,
                    dDateNaiss          = resultat.dDateNaissance,
                    sTypeHosp           = resultat.sTypeHospit,
                    sAnnee              = resultat.sAnneeSem,
                    sSexe               = resultat.sSexe,
                    dDate_Ent_Sej       = resultat.dDateEntSej,
                    dDate_Sor_Sej       = resultat.dDateSorSej
                };

            // ToArray runs the join now, so later reads of the table do not query _RHS and _TRA
            // again.
            _REF_INFOS_STAB     = REF_INFOS_STAB_R.ToArray();
        }
        //***************************************************************************************
        private void    InitREF_INFOS_COH_SEJ()
        {
            // One row per RHS week and the TRA line written for it. The last week of a stay that
            // has an exit date is marked as the end of the stay.
            var REF_INFOS_COH_SEJ_R = from resultat in _RHS join tra in _TRA
                on new { sNumSej = resultat.sNumSej, iLigne = resultat.Ligne } equals new { sNumSej = tra.sNumSej, iLigne = tra.iNumLigne }
                select new RefInfosCohSej
                {
                    // sNumAdmin and the sequence numbers come from the TRA line; the other stay,
                    // week and unit fields come from the RHS line.
                    sNumSeqRHA      = tra.sNumSeqRHA,
                    iNumSeqRHS      = tra.iNumSeqRHS,
                    sNumSej         = resultat.sNumSej,
                    sNumAdmin       = tra.sNumAdmin,
                    iNumSem         = resultat.iNumSem,
                    sAnnee          = resultat.sAnneeSem,
                    lJoursPres      = resultat.lJoursPres,
                    sTypHosp        = resultat.sTypeHospit,
                    sMvtEnt         = resultat.sMvtEnt,
                    sMvtSor         = resultat.sMvtSor,
                    dDate_Ent_UM    = resultat.dDateEntUm,
                    dDate_Sor_UM    = resultat.dDateSorUm,
                    dDate_Sor_Sej   = resultat.dDateSorSej,
                    iLigne          = resultat.Ligne,
                    bDernierActeFinSej = _REF_INFOS_SEJ.Any(s => s.sNumSej == resultat.sNumSej && s.iNumSeqRHS == tra.iNumSeqRHS && s.dDate_Sor_Sej != Utils.DATE_FIN_DEFAUT)
                };

            // ToArray runs the query now, including the _REF_INFOS_SEJ lookup for each row. That
            // lookup scans the array, so the cost grows with weeks times stays. Example: a week
            // whose TRA sequence number matches its stay's row, with an exit date other than
            // Utils.DATE_FIN_DEFAUT, gets bDernierActeFinSej true.
            _REF_INFOS_COH_SEJ  = REF_INFOS_COH_SEJ_R.ToArray();
        }
    }
}
