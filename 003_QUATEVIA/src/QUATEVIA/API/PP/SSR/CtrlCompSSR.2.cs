using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QUATEVIA.API.PP.SSR.CONTROLECOMP;
using QUATEVIA.API.PP.SSR.CONTROLECOMP.ExceptionCC;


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
            get { return _finess; }
            set { _finess = value; }
        }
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
            get { return _year; }
            set { _year = value; }
        }
        //***************************************************************************************
        public string      RHSFile
        {
            get { return _rhsfile; }
            set { _rhsfile = value; }
        }
        //***************************************************************************************
        public string      RHAFile
        {
            get { return _rhafile; }
            set { _rhafile = value; }
        }
        //***************************************************************************************
        public string      TraFile
        {
            get { return _trafile; }
            set { _trafile = value; }
        }
        //***************************************************************************************
        public string      AnoFile
        {
            get { return _anofile; }
            set { _anofile = value; }
        }
        //***************************************************************************************
        public string      SHAFile
        {
            get { return _shafile; }
            set { _shafile = value; }
        }
        //***************************************************************************************
        public string      LegFile
        {
            get { return _leg_file; }
            set { _leg_file = value; }
        }
        //***************************************************************************************
        public string      LegDefFile
        {
            get { return _legDef_file; }
            set { _legDef_file = value; }
        }
        //***************************************************************************************
        public ArrayList LstExclusAdmin
        {
            // Created on first read, so callers never get null unless null is set explicitly.
            get { if (_lstexclusadmin == null)
                        _lstexclusadmin = new ArrayList();
                  return _lstexclusadmin; }
            set { _lstexclusadmin = value; }
        }
        //***************************************************************************************
        public ArrayList LstExclusSej
        {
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
            get { return _sNomLogG; }
            set { _sNomLogG = value; }
        }
        //***************************************************************************************
        public string      sNomLogD          // Log du mode DIAL
        {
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
                // Only the message is kept and the inner exception of the caught error is passed
                // on, so the FileNotFoundException itself and its file name are lost from the
                // chain.
                throw new Exception("PARAMETRES" + Environment.NewLine + ex.Message, ex.InnerException);
            }
        }
        //***************************************************************************************
        /// <summary>
        /// Initialiser les variables
        /// </summary>
        private void Init()
        {
            try
            {
                // Appends to the configured folder, so calling Init twice doubles the file name;
                // with Finess "750000001", Year "2012", Period 3 the error log ends in
                // "\750000001.2012.3.leg.err.txt".
                _sNomLogD               = _sNomLogD       + "\\" + _finess + "." + _year + "." + _period.ToString() + ".leg.err.txt";
                _sNomLogG               = _sNomLogG       + "\\" + _finess + "." + _year + "." + _period.ToString() + ".leg.log.txt";
                // charger les fichiers d'entrée
                if (_TRA == null)
                    _TRA                    = File.ReadAllLines(TraFile, Encoding.Default).Select(tlgTRA => InfosTRA.CreateInfosTRA(tlgTRA)).OfType<InfosTRA>().ToArray();
                if (_ANO == null)
                    _ANO                    = File.ReadAllLines(AnoFile, Encoding.Default).Select(tlgANO => InfosANO.CreateInfosANO(tlgANO)).OfType<InfosANO>().ToArray();
                if (_RHS == null)
                {
                    // Runs before RHS parsing on every load, since CreateInfosRHS may depend on
                    // the state it sets.
                    InfosRHS.Init();
                    _RHS                    = File.ReadAllLines(RHSFile, Encoding.Default).Select(tlgRHS => InfosRHS.CreateInfosRHS(tlgRHS)).OfType<InfosRHS>().ToArray();
                }

                // Charger les tables de reference
                if (_REF_INFOS_SEJ == null)
                    InitREF_INFOS_SEJ();
                if (_REF_INFOS_STAB == null)
                    InitREF_INFOS_STAB();
                if (_REF_INFOS_COH_SEJ == null)
                    InitREF_INFOS_COH_SEJ();
                if (_REF_INFOS_COH_INTER == null)
                    InitREF_INFOS_COH_INTER();

                // The error list and the alert list are recreated together only on the first run;
                // the alert list gets its own check below in case it alone was cleared.
                if (_INFOS_ERR == null)
                {
                    _INFOS_ERR      = new List<global::CtrlCompSSR.COMMUN.ErreurSSR>();
                    // Fills the error list just created, so it must follow its allocation.
                    GetErrControlesCompFinaux();
                    _ALERTES        = new List<global::CtrlCompSSR.COMMUN.ErreurSSR>();
                }
                if (_ALERTES == null)
                    _ALERTES        = new List<global::CtrlCompSSR.COMMUN.ErreurSSR>();
            }
            catch (Exception ex)
            {
                // Wraps any load error under "INITIALISATION", passing on the inner exception of
                // the caught error rather than the error itself.
                throw new Exception("INITIALISATION" + Environment.NewLine + ex.Message, ex.InnerException);
            }
        }
        //***************************************************************************************
        // Liberer mémoire
        public   void   Dispose()
        {
            try
            {
                _TRA                    = null;
                _ANO                    = null;
                _RHS                    = null;

                _REF_INFOS_SEJ          = null;
                _REF_INFOS_STAB         = null;
                _REF_INFOS_COH_SEJ      = null;
                _REF_INFOS_COH_INTER    = null;

                _REF_INFOS_CTRL_CDARR   = null;

                _INFOS_ERR              = null;

                _ALERTES                = null;
            }
            catch (Exception ex)
            {
                throw new Exception("CONTROLES COMPLEMENTAIRES DES RHS" + Environment.NewLine + "DISPOSE" + Environment.NewLine + ex.Message, ex.InnerException);
            }
        }
        //***************************************************************************************
        /// <summary>
        /// Initialiser les référentiels de type d'informations (Est ce que l'info est connue localement, différente, manquante, ...)
        /// </summary>
        private void    InitREF_INFOS_SEJ()
        {
            // Builds the stay reference table in three joins: per stay, the highest week number
            // and earliest period start, then the RHS line of that last week, then the TRA line of
            // that same stay and week.
            var REF_INFOS_SEJ_R1 = from rhs in _RHS
                           group rhs by rhs.sNumSej into resultat
                           select new
                           {
                               sNumSej          = resultat.Key,
                               iNumSemMax       = resultat.Max(sem => sem.iNumSem),
                               dDEBUT           = resultat.Min(deb => deb.dDEBUT_PERIODE)
                           };
            // ******************************************************
            var REF_INFOS_SEJ_R2 = from resultat in REF_INFOS_SEJ_R1 join rhs in _RHS
                                        on new
                                        {
                                            sNumSej     = resultat.sNumSej,
                                            iNumSemMax  = resultat.iNumSemMax
                                        }
                                        equals
                                        new
                                        {
                                            sNumSej     = rhs.sNumSej,
                                            iNumSemMax  = rhs.iNumSem
                                        }
                                        where ((rhs.IGS2 == null || rhs.IGS2.Trim() == "0") && string.IsNullOrEmpty(rhs.NbDeces)) 
                                        select new 
                                        { 
                                            sNumSej         = resultat.sNumSej,
                                            iNumSem         = resultat.iNumSemMax,
                                            dDEBUT          = resultat.dDEBUT,
                                            dEntSej         = rhs.IsDateTimeSejA("d06"),
                                            dSortSej        = rhs.IsDateTimeSejA("d09"),
                                            sModeSoitieCode = string.IsNullOrEmpty(rhs.ModeSoitieMutation) ? ((string.IsNullOrEmpty(rhs.ModeSoitieTransfert)) ? rhs.ModeSoitieTransfert : rhs.ModeSoitieMutation) : rhs.ModeSoitieMutation,
                                            sIGS2           = rhs.IGS2,
                                            iNbDeces        = string.IsNullOrEmpty(rhs.NbDeces) ? 0 : 1
                                        };
            // ******************************************************
            var REF_INFOS_SEJ_R3 = from resultat in REF_INFOS_SEJ_R2 join tra in _TRA
                                        on new {
                                            sNumSej     = resultat.sNumSej,
                                            iNumSemMax  = resultat.iNumSem
                                        }
                                        equals new {
                                            sNumSej         = tra.sNumSej,
                                            iNumSemMax      = tra.iNumSem
                                        }
                                        where (tra.IsIGS2Present() || tra.IsContientVRIndic())
                                        select new RefInfosStabilite
                                        {
                                            sNumSej         = resultat.sNumSej,
                                            iNumSeqRHS      = resultat.iNumSem,
                                            dTraDEBUT       = resultat.dDEBUT,
                                            dForceEntSej    = resultat.dEntSej,
                                            dForceSortSej   = resultat.dSortSej,
                                            sForceMoyenSej  = resultat.sModeSoitieCode,
                                            sForceIGS2      = tra.IGS2.Trim(),
                                            iForceNbDeces   = resultat.iNbDeces
                                        };
            // ******************************************************
            _REF_INFOS_SEJ  = REF_INFOS_SEJ_R3.ToArray();
        }
        //***************************************************************************************
        private void    InitREF_INFOS_STAB()
        {
            // Matches every RHS week to every TRA line of the same stay, then narrows to the TRA
            // line whose period bounds, PMSI record numbers and each discharge-mode and IGS2 test
            // agree; two TRA lines meeting all tests yield two rows for one week.
            var REF_INFOS_STAB_R = from resultat in _RHS join tra in _TRA
                on resultat.sNumSej equals tra.sNumSej
                where resultat.dDEBUT_PERIODE.Equals(tra.dDEBUT) && resultat.dFIN_PERIODE.Equals(tra.dFIN)
                && resultat.NumEnregPMSIConcat().Equals(tra.NumEnregPMSIConcat())
                && resultat.IsMoisImpute().Equals(tra.IsMoisImpute())
                && resultat.IsValidSemaine3().Equals(tra.IsValidSemaine3())
                && resultat.IsValidJuste().Equals(tra.IsValidJuste())

                && resultat.IsModeSoitieTransfert().Equals(tra.IsModeSoitieTransfert())
                && resultat.IsModeSoitieMutation().Equals(tra.IsModeSoitieMutation())
                && resultat.IsModeSoitieDecesConventionOrgan().Equals(tra.IsModeSoitieDecesConventionOrgan())
                && resultat.IsModeSoitieDecesDonrOrgan().Equals(tra.IsModeSoitieDecesDonrOrgan())
                && resultat.IsModeSoitieSejTHosPsySL().Equals(tra.IsModeSoitieSejTHosPsySL())

                && resultat.IsModeSoitieReEntrant30().Equals(tra.IsModeSoitieReEntrant30())
                && resultat.IsSoitieIGS2DeltaJoursValue().Equals(tra.IsSoitieIGS2DeltaJoursValue())
                && resultat.IsSoitieIGS2DeltaNbJoursValeur().Equals(tra.IsSoitieIGS2DeltaNbJoursValeur())
                select new RefInfosStabilite
                {
                    sNumSej             = resultat.sNumSej,
                    iNumSeqRHS          = resultat.iNumSem,
                    dTraDEBUT           = resultat.dDEBUT_PERIODE,

                    dForceEntSej        = resultat.IsModeDeces(tra.IGS2.Trim()) ? resultat.IsDateTimeSejA("d06") : tra.dENTREE,
                    dForceSortSej       = resultat.IsModeDeces(tra.IGS2.Trim()) ? resultat.IsDateTimeSejA("d09") : tra.dSORTIE,
                    sForceMoyenSej      = resultat.ModeSoitieMutation == null ? ((tra.IsMoyenRestitue()) ? resultat.ModeSoitieTransfert : null) : resultat.ModeSoitieMutation,
                    sForceIGS2          = tra.IGS2.Trim(),
                    iForceNbDeces       = resultat.IsModeDecesNrDc().Equals(tra.IsModeDecesNrDc()) ? 1 : 0
                };

            _REF_INFOS_STAB     = REF_INFOS_STAB_R.ToArray();
        }
        //***************************************************************************************
        private void    InitREF_INFOS_COH_SEJ()
        {
            // One row per RHS week and TRA line of the same stay for which the week requests
            // forced coherence against that TRA line's DP, record numbers and discharge date;
            // tra.DP is trimmed, so a null DP throws.
            var REF_INFOS_COH_SEJ_R = from resultat in _RHS join tra in _TRA
                on resultat.sNumSej equals tra.sNumSej
                where resultat.IsForceCohSej(tra.DP, tra.NumEnregPMSIConcat(), tra.dSORTIE)
                select new RefInfosCohSej
                {
                    sNumSej         = resultat.sNumSej,
                    iNumSeqRHS      = resultat.iNumSem,
                    sTraDP          = tra.DP.Trim(),
                    sForceNumEnregPMSCommun  = tra.NumEnregPMSIConcat(),
                    dForceSortSej   = tra.dSORTIE,
                    bForceHpJh      = resultat.IsForceHpJh()
                };

            _REF_INFOS_COH_SEJ  = REF_INFOS_COH_SEJ_R.ToArray();
        }
    }
}
