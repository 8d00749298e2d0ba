/*
 * Drives one processing run. It owns the sejour, facture, chainage, UM, sequence and FICHCOMP
 * control objects, hands them one OConfig, calls them in order and keeps the log paths each step
 * leaves behind. MajParam builds the prefix FINESS.year.trimester that names every working and
 * backup file, and Initialise passes on the configuration and sets the RHS, RSF and HPF backup
 * paths. Both must run before the input setters, which copy the chosen files into the input backup
 * folder under those names. Exportation carries a non-empty signature only once Sauvegarde has set
 * it.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Text;
using QUATEVIA.API.PP.SSR;
using QUATEVIA.API.PP.SSR.FICHCOMP;
using System.Linq;

namespace traitement
{
    /// <summary>
    /// Classe qui gère l'ensemble des transformations sur les fichiers entrant.
    /// Gestion de la pseudo-anonymisation, des différents contrôles de VT PREL...
    /// </summary>
    public class Traitement_AgrafSSR
    {
        
        #region declaration
        /// <summary>
        /// Shared configuration, set through OCnfCurr and handed to every sub-object by Initialise.
        /// </summary>
        private configuration.OConfig CnfCurr;
        private exportation.OExportation OExpCurr;
        private sauvegarde.OSauvegarde OSvgCurr;
        private traitement.sejour.ORHS OTtPrlSejCurr;
        private traitement.sejour.OAnoSej AnoSejCurr;
        /// <summary>
        /// Stores the path given to sFicSejEnt; the steps below read the backup copy FicSejEnt
        /// instead.
        /// </summary>
        private string NomFicEntOri = string.Empty;
        /// <summary>
        /// Backup paths for the RHS, RSF and HPF inputs, set by Initialise and used as copy targets
        /// by the setters.
        /// </summary>
        private string FicSejEnt = string.Empty;
        private string FicFctEnt = string.Empty;
        private string FicHpfEnt = string.Empty;
        /// <summary>
        /// Log paths collected in the finally blocks of Traitement and CtlSeqRHS, so the caller can
        /// show them even after a failure.
        /// </summary>
        private string LogTtPrelSej = string.Empty;
        private string LogErrTtPrelSej = string.Empty;
        private string LogTtPrelFact = string.Empty;
        private string LogTtPrelHosp = string.Empty;
        private string LogAnoSej = string.Empty;
        private string LogChainage = string.Empty;
        private string LogAnoFact = string.Empty;
        private string LogSeqSej = string.Empty;
        private string LogSeqSejErr = string.Empty;
        private string LogDifGrp = string.Empty;
        private string LogTPrelErrHosp = string.Empty;
        private string LogCtlNumSej = string.Empty;
        private string LogCtlHpf = string.Empty;
        private string LogCtlHpfErr = string.Empty;
        /// <summary>
        /// Run identity; MajParam derives Parametres from the first three.
        /// </summary>
        private string Finess = string.Empty;
        private string Annee = string.Empty;
        private string Trimestre = string.Empty;
        private string Parametres = string.Empty;
        private string Version = string.Empty;
        private string CnxBase = string.Empty;
        private string SignAppli = string.Empty;
        private string SignCNAM = string.Empty;
        /// <summary>
        /// Signature produced by Sauvegarde and passed to the export header.
        /// </summary>
        private string sSignDatim = string.Empty;
        /// <summary>
        /// Sequence and FICHCOMP controls; the two CtlFichComp instances are set up for MED and
        /// MEDATU respectively, and each is disposed after its run.
        /// </summary>
        private QUATEVIA.API.PP.SSR.CtrlCompSSR OCtlSequencesCurr;
        private CtlFichComp.CtlFichComp OCtlFicCompMEDCurr;
        private CtlFichComp.CtlFichComp OCtlFicCompMEDATUCurr;
        private traitement.facture.OTtPrelimFact OTtPrlFctCurr;
        private traitement.facture.OControl OCtlCurr;
        private traitement.chainage.OTtPrelimChain OTtPrlChnCurr;
        private traitement.chainage.OGestAdmin OGstAdmCurr;
        private traitement.chainage.OAnoDef AnoDefCurr;
        /// <summary>
        /// Set to true only at the end of a Traitement that completed; lNbErrRHS holds the format
        /// error count that prompted the user.
        /// </summary>
        public bool bTtOK;
        public long lNbErrRHS;
        /// <summary>
        /// Backup-folder copies of the MED and MEDATU inputs; they are empty when the chosen source
        /// did not exist, which disables the matching control.
        /// </summary>
        private string _sFicMEDOri = string.Empty;
        private string _sFicMEDATUOri = string.Empty;
        private string _sFicMEDRtt = string.Empty;
        private string _sFicMEDATURtt = string.Empty;
        private string _sFicImportUMRtt = string.Empty;
        private string _sFicImportUMOri = string.Empty;
        /// <summary>
        /// Public so callers can reach the UM control directly; lstUM forwards to it.
        /// </summary>
        public traitement.GestionUM.OCtrlUM OCtrlUMCurr;
        private int _nbNumerosAnonymes;
        private string _sFichierReference = string.Empty;
        private string _sFichierReferenceFINESS = string.Empty;
        /// <summary>
        /// Static, so shared by every instance in the process: the authorisation reference is read
        /// once, and the FINESS reference list is replaced on each InitialiseFINESSReference call.
        /// </summary>
        private static List<traitement.GestionUM.AutorMed> _lstAutorisationRef;
        private static List<ControlFiness.CtrlFiness> _lstFinessRef;
        #endregion

        #region Constructeur

        /// <summary>
        /// Constructeur de classe
        /// </summary>
        public Traitement_AgrafSSR()
        {
            // Every collaborator is created here, but OCnfCurr stays null, so any property that
            // builds a path from it throws until the configuration is set.
            OExpCurr = new exportation.OExportation();
            OSvgCurr = new sauvegarde.OSauvegarde();
            OTtPrlSejCurr = new traitement.sejour.ORHS();
            AnoSejCurr = new traitement.sejour.OAnoSej();
            OCtlSequencesCurr = new QUATEVIA.API.PP.SSR.CtrlCompSSR();
            OTtPrlFctCurr = new traitement.facture.OTtPrelimFact();
            OCtlCurr = new traitement.facture.OControl();
            OTtPrlChnCurr = new traitement.chainage.OTtPrelimChain();
            OGstAdmCurr = new traitement.chainage.OGestAdmin();
            AnoDefCurr = new traitement.chainage.OAnoDef();
            OCtrlUMCurr = new traitement.GestionUM.OCtrlUM();
            OCtlFicCompMEDCurr = new CtlFichComp.CtlFichComp();
            OCtlFicCompMEDATUCurr = new CtlFichComp.CtlFichComp();
            _nbNumerosAnonymes = 0;
        }
        #endregion
        #region Properties

        public configuration.OConfig OCnfCurr
        {
            get
            {
                return CnfCurr;
            }
            set
            {
                CnfCurr = value;
            }
        }

        public traitement.sejour.OAnoSej OAnoSejCurr
        {
            get
            {
                return AnoSejCurr;
            }
            set
            {
                AnoSejCurr = value;
            }
        }

        public traitement.chainage.OAnoDef OAnoDefCurr
        {
            get
            {
                return AnoDefCurr;
            }
            set
            {
                AnoDefCurr = value;
            }
        }

        /// <summary>
        /// Plain get/set log path properties; Traitement and CtlSeqRHS overwrite them after each
        /// run, so a value set by a caller lasts only until then.
        /// </summary>
        public string sLogChainage
        {
            get
            {
                return LogChainage;
            }
            set
            {
                LogChainage = value;
            }
        }
        public string sLogTtPrelSej
        {
            get
            {
                return LogTtPrelSej;
            }
            set
            {
                LogTtPrelSej = value;
            }
        }
        public string sLogErrTtPrelSej
        {
            get
            {
                return LogErrTtPrelSej;
            }
            set
            {
                LogErrTtPrelSej = value;
            }
        }
        public string sLogCtlNumSej
        {
            get
            {
                return LogCtlNumSej;
            }
            set
            {
                LogCtlNumSej = value;
            }
        }
        public string sLogSeqSej
        {
            get
            {
                return LogSeqSej;
            }
            set
            {
                LogSeqSej = value;
            }
        }
        public string sLogSeqSejExploit
        {
            get
            {
                return LogSeqSejErr;
            }
            set
            {
                LogSeqSejErr = value;
            }
        }
        public string sLogTtPrelFact
        {
            get
            {
                return LogTtPrelFact;
            }
            set
            {
                LogTtPrelFact = value;
            }
        }
        public string sLogTtPrelHosp
        {
            get
            {
                return LogTtPrelHosp;
            }
            set
            {
                LogTtPrelHosp = value;
            }
        }
        public string sLogAnoSej
        {
            get
            {
                return LogAnoSej;
            }
            set
            {
                LogAnoSej = value;
            }
        }
        public string sLogAnoFact
        {
            get
            {
                return LogAnoFact;
            }
            set
            {
                LogAnoFact = value;
            }
        }
        public string sLogDifGrp
        {
            get
            {
                return LogDifGrp;
            }
            set
            {
                LogDifGrp = value;
            }
        }
        public string sLogTPrelErrHosp
        {
            get
            {
                return LogTPrelErrHosp;
            }
            set
            {
                LogTPrelErrHosp = value;
            }
        }
        public string sLogCtlHpf
        {
            get
            {
                return LogCtlHpf;
            }
            set
            {
                LogCtlHpf = value;
            }
        }
        public string sLogCtlHpfErr
        {
            get
            {
                return LogCtlHpfErr;
            }
            set
            {
                LogCtlHpfErr = value;
            }
        }

        /// <summary>
        /// Log paths for the two MED split reports, both in the log folder and named from
        /// Parametres.
        /// </summary>
        private string sCrNomLogSepMED_ATU()
        {
            return OCnfCurr.sDirLog + @"\" + Parametres + @".sep.log.txt";
        }
        private string sCrNomLogSepMED_Thrombo()
        {
            return OCnfCurr.sDirLog + @"\" + Parametres + @".sep_med.log.txt";
        }   
        public string sFiness
        {
            set
            {
                Finess = value;
            }
            get
            {
                return Finess;
            }
        }
        public string sAnnee
        {
            set
            {
                Annee = value;
            }
            get
            {
                return Annee;
            }
        }
        public string sVersion
        {
            set
            {
                Version = value;
            }
            get
            {
                return Version;
            }
        }
        public string sTrimestre
        {
            set
            {
                Trimestre = value;
            }
            get
            {
                return Trimestre;
            }
        }
        public string sFicSejEnt
        {
            get
            {
                return FicSejEnt;
            }
            set
            {
                // Blank or absent names are refused. Otherwise the source path is remembered and
                // the file is copied over FicSejEnt, which Initialise must already have set, since
                // an empty target makes File.Copy throw.
                if (value.Trim().Equals(string.Empty) || !File.Exists(value))
                {
                    throw new FileNotFoundException("Le fichier d'entrée de séjour n'existe pas, veuillez le modifier" + Environment.NewLine);
                }
                else
                {
                    NomFicEntOri = value;
                    File.Copy(value, FicSejEnt, true);
                }
            }
        }
        public string sFicMEDOri
        {
            set
            {
                // A missing source is not an error: the field becomes empty, and CtlFichComp then
                // skips the MED control.
                if (File.Exists(value))
                {
                    File.Copy(value, OCnfCurr.sDirSauvIn + @"\" + Parametres + ".med.ori.txt", true);
                    _sFicMEDOri = OCnfCurr.sDirSauvIn + @"\" + Parametres + ".med.ori.txt";
                }
                else
                    _sFicMEDOri = string.Empty;
            }
        }
        public string sFicMEDATUOri
        {
            set
            {
                // Same copy-or-clear rule as sFicMEDOri, applied to the MEDATU original.
                if (File.Exists(value))
                {
                    File.Copy(value, OCnfCurr.sDirSauvIn + @"\" + Parametres + ".medatu.ori.txt", true);
                    _sFicMEDATUOri = OCnfCurr.sDirSauvIn + @"\" + Parametres + ".medatu.ori.txt";
                }
                else
                    _sFicMEDATUOri = string.Empty;
            }
        }
        /// <summary>
        /// Work-folder output of the MED control; Sauvegarde and Exportation create it empty if it
        /// is absent.
        /// </summary>
        public string sFicMED
        {
            get
            {
                return OCnfCurr.sDirWks + @"\" + Parametres + @".med";
            }
        }
        /// <summary>
        /// Work-folder file that receives the lines SeparationMED_Thrombo moves out of the MED
        /// output.
        /// </summary>
        private string sCrFicMEDThrombo()
        {
            return OCnfCurr.sDirWks + @"\" + Parametres + @".medthrombo";
        }
        public string sFicMEDATU
        {
            get
            {
                return OCnfCurr.sDirWks + @"\" + Parametres + @".medatu";
            }
        }
        public string sFicMEDRtt
        {

            get
            {
                // An empty field falls back to the default .med.txt name, so the getter never
                // returns empty, even after a setter failed to find its source.
                if (_sFicMEDRtt == string.Empty)
                {
                    //renvoi par défaut du nom du fichier med 
                    _sFicMEDRtt = OCnfCurr.sDirSauvIn + "\\" + Parametres + ".med.txt";
                }
                return _sFicMEDRtt;
            }
            set
            {
                // Copies the given file to the fixed .med.txt name. CtlFichComp passes the
                // .med.ori.txt copy here, so both names hold the same data until SeparationMED_ATU
                // rewrites .med.txt.
                if (File.Exists(value))
                {
                    File.Copy(value, OCnfCurr.sDirSauvIn + @"\" + Parametres + ".med.txt", true);
                    _sFicMEDRtt = OCnfCurr.sDirSauvIn + @"\" + Parametres + ".med.txt";
                }
                else
                    _sFicMEDRtt = string.Empty;
            }
        }
        public string sFicMEDATURtt
        {

            get
            {
                if (_sFicMEDATURtt == string.Empty)
                {
                    //renvoi par défaut du nom du fichier medatu 
                    _sFicMEDATURtt = OCnfCurr.sDirSauvIn + "\\" + Parametres + ".medatu.txt";
                }
                return _sFicMEDATURtt;
            }
            set
            {
                if (File.Exists(value))
                {
                    File.Copy(value, OCnfCurr.sDirSauvIn + @"\" + Parametres + ".medatu.txt", true);
                    _sFicMEDATURtt = OCnfCurr.sDirSauvIn + @"\" + Parametres + ".medatu.txt";
                }
                else
                    _sFicMEDATURtt = string.Empty;
            }
        }

        public string sFicImportUMRtt
        {
            get
            {
                // The getter always rebuilds the fixed .ium.txt path, whatever the setter stored.
                _sFicImportUMRtt = OCnfCurr.sDirSauvIn + @"\" + Parametres + ".ium.txt";
                return _sFicImportUMRtt;
            }
            set
            {
                if (File.Exists(value))
                {
                    // Copies to the fixed .ium.txt name in the input backup folder, or clears the
                    // field if the source is absent.
                    File.Copy(value, OCnfCurr.sDirSauvIn + @"\" + Parametres + ".ium.txt", true);
                    _sFicImportUMRtt = OCnfCurr.sDirSauvIn + @"\" + Parametres + ".ium.txt";
                }
                else
                    _sFicImportUMRtt = string.Empty;
            }
        }

        public string sFicImportUMOri
        {
            get
            {
                return _sFicImportUMOri;
            }
            set
            {
                // Kept empty when the source is absent; GestionUM and VerifDonneesMod treat empty
                // as meaning that no new UM import file was given.
                if (File.Exists(value))
                {
                    File.Copy(value, OCnfCurr.sDirSauvIn + @"\" + Parametres + ".ium.ori.txt", true);
                    _sFicImportUMOri = OCnfCurr.sDirSauvIn + @"\" + Parametres + ".ium.ori.txt";
                }
                else
                    _sFicImportUMOri = string.Empty;
            }
        }

        /// <summary>
        /// UM export file written by CreationFichierIUM and included in both the backup and the
        /// export.
        /// </summary>
        public string sFicIUM
        {
            get
            {
                return OCnfCurr.sDirWks + @"\" + Parametres + @".ium";
            }
        }

        public string sLogCtrlUM
        {
            get
            {
                // UM control log and its companion file, both in the log folder and named from
                // Parametres; GestionUM passes them to OCtrlUMCurr.
                return OCnfCurr.sDirLog + @"\" + Parametres + @".ium.log.txt";
            }
        }

        public string sLogCtrlUMEXPLOIT
        {
            get
            {
                return OCnfCurr.sDirLog + @"\" + Parametres + @".ium.err.txt";
            }
        }

        public string sFicFctEnt
        {
            get
            {
                return FicFctEnt;
            }
            set
            {
                // Unlike HPF, the RSF input is mandatory: blank or absent names throw.
                if (value.Trim().Equals(string.Empty) || !File.Exists(value))
                {
                    throw new FileNotFoundException("Le fichier d'entrée de facture n'existe pas, veuillez le modifier" + Environment.NewLine);
                }
                else
                {
                    File.Copy(value, FicFctEnt, true);
                }
            }
        }
        public string sFicHpfEnt
        {
            get
            {
                // Returns empty when no HPF copy exists, and that empty value is what Traitement
                // passes to Controlprel.
                if (!File.Exists(FicHpfEnt))
                {
                    return string.Empty;
                }
                else
                {

                    return FicHpfEnt;
                }
            }
            set
            {
                // An absent HPF is ignored without error, which keeps that input optional.
                if (!value.Trim().Equals(string.Empty) && File.Exists(value))
                {
                    File.Copy(value, FicHpfEnt, true);
                }
            }
        }
        public string sFicExp
        {
            get
            {
                // Empty until OExpCurr.MajParam has run.
                return OExpCurr.sNomExp;
            }
        }

        public string sSignApp
        {
            get
            {
                return SignAppli;
            }
            set
            {
                SignAppli = value;
            }
        }

        public string sSignCNAM
        {
            get
            {
                return SignCNAM;
            }
            set
            {
                SignCNAM = value;
            }
        }

        public int nbNumerosAnonymes
        {
            get
            {
                return _nbNumerosAnonymes;
            }
            set
            {
                _nbNumerosAnonymes = value;
            }
        }

        public string sFichierReference
        {
            get
            {
                // An empty path and an absent file give different messages, and the check runs on
                // every read.
                if (_sFichierReference == null || _sFichierReference == string.Empty)
                    throw new Exception("Fichier de référence des autorisations médicales non initialisée");
                if (!File.Exists(_sFichierReference))
                    throw new Exception("Fichier de référence des autorisations médicales non existant");
                return _sFichierReference;
            }
            set
            {
                _sFichierReference = value;
            }
        }

        public string sFichierReferenceFINESS
        {
            get
            {
                if (_sFichierReferenceFINESS == null || _sFichierReferenceFINESS == string.Empty)
                    throw new Exception("Référentiel des FINESS non initialisé");
                // Same two checks as sFichierReference, applied on every read.
                if (!File.Exists(_sFichierReferenceFINESS))
                    throw new Exception("Référentiel des FINESSnon existant");
                return _sFichierReferenceFINESS;
            }
            set
            {
                _sFichierReferenceFINESS = value;
            }
        }

        /// <summary>
        /// Null until InitialiseReference has run once in this process.
        /// </summary>
        public List<traitement.GestionUM.AutorMed> lstAutorisationRef
        {
            get
            {
                return _lstAutorisationRef;
            }
        }

        public List<ControlFiness.CtrlFiness> lstFinessRef
        {
            get
            {
                // Returns a new list holding only entries whose Ssr is "O"; before
                // InitialiseFINESSReference has run, the static list is null and Where throws.
                return _lstFinessRef.Where(h => h.Ssr == "O").ToList();
            }
        }

        public List<traitement.GestionUM.UM> lstUM
        {
            get
            {
                // Forwards to OCtrlUMCurr, whose list GestionUM fills and CreationFichierIUM
                // writes.
                return OCtrlUMCurr.lstUM;
            }
            set
            {
                OCtrlUMCurr.lstUM = value;
            }
        }
        #endregion

        #region Méthode

        /// <summary>
        /// Méthode de type Set permettant de réinitialiser les paramètres de chemins des objets en fonction du trimestre et de l'anneée renseigné par l'utilisateur
        /// </summary>
        public void MajParam()
        {
            // Example: FINESS "F1", year "Y" and trimester "2" give "F1.Y.2", and each sub-object
            // derives its own file names from it.
            Parametres = sFiness + "." + sAnnee + "." + sTrimestre;
            // OExpCurr ignores this string and builds the export name from
            // OConfCurr.RenvoiNomCourt at call time, so the name matches only when this runs after
            // Initialise has given it OCnfCurr with FINESS, Annee and Trimestre set.
            OExpCurr.MajParam(Parametres);
            OSvgCurr.MajParam(Parametres);
            OTtPrlSejCurr.SetParametres(Parametres);
            OAnoSejCurr.sParametres = Parametres;
            OTtPrlFctCurr.MajParam(Parametres);
            OCtlCurr.MajParam(Parametres);
            OTtPrlChnCurr.MajParam(Parametres);
            OGstAdmCurr.MajParam(Parametres);
            OAnoDefCurr.MajParam(Parametres);
        }

        /// <summary>
        /// Méthode procédant à l'initialisation des objets en fonction des paramètres propres à l'utilisateur si besoin
        /// </summary>
        public void Initialise()
        {
            try
            {
                // Every sub-object receives the same OConfig instance, so later changes to it are
                // seen everywhere.
                OExpCurr.OConfCurr
                    = OCnfCurr;
                OSvgCurr.OConfCurr = OCnfCurr;
                OAnoSejCurr.OConfCurr = OCnfCurr;
                OTtPrlSejCurr.SetOConfCurr(OCnfCurr);
                OTtPrlFctCurr.OConfCurr = OCnfCurr;
                OCtlCurr.OConfCurr = OCnfCurr;
                OTtPrlChnCurr.OConfCurr = OCnfCurr;
                OGstAdmCurr.OConfCurr = OCnfCurr;
                OAnoDefCurr.OConfCurr = OCnfCurr;

                // Wires the facture, control and admin objects into AnoDefCurr so the chainage
                // steps share their results; OCtlCurr and OGstAdmCurr are initialised only once
                // their configuration is in place.
                OTtPrlFctCurr.OGestCurr = OGstAdmCurr;
                AnoDefCurr.OCtrlCurr = OCtlCurr;
                AnoDefCurr.OFactRttCurr = OTtPrlFctCurr;
                AnoDefCurr.OGestCurr = OGstAdmCurr;
                OCtlCurr.Initialise();
                OGstAdmCurr.Initialise();

                OAnoSejCurr.sTypTt = "1";


                // Connection string taken from the admin object after its Initialise.
                CnxBase = OGstAdmCurr.sConnectionBase;

                OExpCurr.sSgnAppli = sSignApp;
                OSvgCurr.sSngCNAM = sSignCNAM;

                // Backup paths built from the properties in the same form as Parametres; the
                // sFicSejEnt, sFicFctEnt and sFicHpfEnt setters copy into them.
                FicSejEnt = OCnfCurr.sDirSauvIn + @"\" + sFiness + "." + sAnnee + "." + sTrimestre + ".rhs.txt";
                FicFctEnt = OCnfCurr.sDirSauvIn + @"\" + sFiness + "." + sAnnee + "." + sTrimestre + ".rsf.txt";
                FicHpfEnt = OCnfCurr.sDirSauvIn + @"\" + sFiness + "." + sAnnee + "." + sTrimestre + ".hpf.txt";
            }
            catch (System.Exception monException)
            {
                // Like the other wrappers here, the new exception keeps the message and the
                // InnerException of the caught exception, plus a step tag.
                throw new commun.OException("INITIALISATION" + Environment.NewLine + monException.Message, monException.InnerException, "initialise");
            }
        }

        /// <summary>
        /// Appel des méthodes de traitement pour chaque objet
        /// </summary>
        public void Traitement()
        {
            // Reset first, so a run that throws leaves bTtOK false.
            this.bTtOK = false;
            this.lNbErrRHS = 0;
            try
            {
                // Format control of the RHS backup copy; its error counts reach the backup report
                // through OSvgCurr.
                OTtPrlSejCurr.SetFicRHSOri(FicSejEnt);
                OTtPrlSejCurr.ControleFormat();
                this.OSvgCurr.NB_RHS_ERRFORMAT = (int)OTtPrlSejCurr.GetNbErrFormat();
                OSvgCurr.NB_RHS_HORSPERIODE = (int)OTtPrlSejCurr.GetNbErrHorsPeriode();

                

                // Any format error asks the user; answering No throws, so no later step runs, but
                // the finally block still collects the log paths.
                this.lNbErrRHS = OTtPrlSejCurr.GetNbErrFmt();
                if (lNbErrRHS > 0)
                {
                    if (System.Windows.Forms.MessageBox.Show("Le contrôle de votre fichier d'entrée par AGRAF-SSR a détécté " + lNbErrRHS + " lignes en erreurs " + '\n' + "(Pour avoir des précisions sur les erreurs, veuillez consulter le manuel d'utilisation)" + '\n' + "Vous pouvez consultez celles-ci au niveau du rapport \"Contrôle préliminaire des RHS\"." + '\n' + '\n' + "Voulez-vous malgré tout continuer le traitement ?", "ATTENTION", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        throw new commun.OException("Traitement interrompu" + Environment.NewLine);
                }

                System.CodeDom.Compiler.TempFileCollection myTempColl = new System.CodeDom.Compiler.TempFileCollection();
                string sNomFicSrt = myTempColl.BasePath + "sort.rhs.rtt.txt";
                // The treated RHS produced by the format control is the input of AnoRHS.
                string sFicSrt = OTtPrlSejCurr.GetFicRHSRtt();


                OAnoSejCurr.sFicRHSEnt = sFicSrt;
                OAnoSejCurr.sTypTt = "1";
                OAnoSejCurr.lstUM = this.lstUM;
                OAnoSejCurr.AnoRHS(sFicSrt);

                // Chainage control on HPF and RSF; an absent HPF arrives here as an empty string.
                OTtPrlChnCurr.Controlprel(sFicHpfEnt, sFicFctEnt);
                OGstAdmCurr.sFicRefFact = OTtPrlChnCurr.sFicRefFact;
                OGstAdmCurr.sFicInterFact = OTtPrlChnCurr.sHospDef;
                // OGstAdmCurr gathers the intermediate and log files of the three previous
                // controls before CreaBdDRef builds its reference from the treated RHS.
                OGstAdmCurr.sFicInterSej = OAnoSejCurr._FicSSRHATmp;

                OGstAdmCurr.sFicLogCtlSej = OTtPrlSejCurr.GetFicLogCtlSej();
                OGstAdmCurr.sFicLogCtlHpf = OTtPrlChnCurr.sFicCtlLog;
                OGstAdmCurr.sFicLogErrCtlHpf = OTtPrlChnCurr.sFicCtlErr;
                OGstAdmCurr.CreaBdDRef(OTtPrlSejCurr.GetFicRHSRtt());

                OTtPrlFctCurr.Controlprel_OqnSsr(sFicFctEnt);
                // The control reads the treated RSF that Controlprel_OqnSsr just produced.
                OCtlCurr.ControlFact(OTtPrlFctCurr.sFicFactRtt);

                // CreaAnoDefSej and CreaAnoDefFact must come before CompteNumerosAnonymes and
                // CtlSeqRHS, which both read OAnoDefCurr.sFicANO.
                AnoDefCurr.InitTraitement();
                this.AnoDefCurr.CreaAnoDefSej(OGstAdmCurr.sFicInterSej);
                this.AnoDefCurr.CreaAnoDefFact(OCtlCurr.sFicFactInter, OCtlCurr.sFicLstErrFact);

                CompteNumerosAnonymes();
                CtlSeqRHS();
                // Reached only when every step above has returned normally.
                this.bTtOK = true;
            }
            catch (System.Exception monException)
            {
                throw new commun.OException("TRAITEMENT" + Environment.NewLine + monException.Message, monException.InnerException, "traitement");
            }
            finally
            {
                // Runs on success and on failure alike, so the caller can open whichever logs the
                // steps managed to produce.
                sLogAnoFact = OCtlCurr.sFicLog;
                sLogAnoSej = OAnoSejCurr.sLogANO;
                sLogChainage = AnoDefCurr.sFicLog;
                sLogTtPrelFact = OTtPrlFctCurr.sFicLog;
                sLogTtPrelHosp = OTtPrlChnCurr.sFicLog;
                sLogErrTtPrelSej = OTtPrlSejCurr.GetFicErrFmt();
                sLogTtPrelSej = OTtPrlSejCurr.GetFicLogFmt();
                sLogCtlNumSej = OTtPrlSejCurr.GetFicLogCtlSej();
                sLogDifGrp = OAnoSejCurr.sLogDIFF;
                sLogTPrelErrHosp = OTtPrlChnCurr.sFicErr;
                sLogCtlHpf = OTtPrlChnCurr.sFicCtlLog;
                sLogCtlHpfErr = OTtPrlChnCurr.sFicCtlErr;
            }
        }

        public void InitialiseReference()
        {
            StreamReader srAutorisationRef = null;
            string sLigne = string.Empty;
            try
            {
                // Because the list is static, only the first call reads sFichierReference; later
                // calls reuse it even if that property now names another file.
                if (_lstAutorisationRef == null)
                    _lstAutorisationRef = new List<traitement.GestionUM.AutorMed>();
                else//Ne monte la référence qu'une fois pour les lots
                {
                    //Transfert du référentiel pour contrôle de la validité des données à analyser
                    OCtrlUMCurr.lstAutorRef = _lstAutorisationRef;
                    return;
                }
                if (_lstAutorisationRef == null)
                    throw new Exception("Objet null");
                srAutorisationRef = new StreamReader(sFichierReference, Encoding.Default);
                // Each line becomes one AutorMed through AutorMed.Parse, in file order.
                while ((sLigne = srAutorisationRef.ReadLine()) != null)
                {
                    _lstAutorisationRef.Add(traitement.GestionUM.AutorMed.Parse(sLigne));
                }

                 //Transfert du référentiel pour contrôle de la validité des données à analyser
                OCtrlUMCurr.lstAutorRef = _lstAutorisationRef;

            }

            catch (System.Exception monException)
            {
                throw new Exception("InitialiseReference()" + Environment.NewLine + monException.Message, monException.InnerException);
            }
            finally
            {
                // The reader is closed whether or not parsing failed.
                if (srAutorisationRef != null)
                    srAutorisationRef.Close();
                srAutorisationRef = null;
                sLigne = null;
            }
        }

        public void InitialiseFINESSReference()
        {
            // Reloads the FINESS reference on every call, keeping only entries matching this
            // PMSI FINESS.
            try
            {
                if (_lstFinessRef == null)
                    _lstFinessRef = new List<ControlFiness.CtrlFiness>();
                else
                    _lstFinessRef.Clear();
                if (_lstFinessRef == null)
                    throw new Exception("Objet null");


                // The service is built from sFichierReferenceFINESS, whose getter throws when the
                // path is empty or the file is absent; the result replaces the static list and is
                // handed to OCtrlUMCurr.
                ControlFiness.CtrlFinessSrv finessRef = new ControlFiness.CtrlFinessSrv(sFichierReferenceFINESS);
                _lstFinessRef = finessRef.RechListFinessParCol(ControlFiness.NomColonne.Finess_PMSI, sFiness).ToList();

                //Transfert du référentiel pour contrôle de la validité des données à analyser
                OCtrlUMCurr.lstFinessRef = _lstFinessRef;
            }

            catch (System.Exception monException)
            {
                throw new Exception("InitialiseFINESSReference()" + Environment.NewLine + monException.Message, monException.InnerException);
            }
        }

        private string RenvoiSignatureRef(string sFicCVerifier)
        {
            StreamReader srSignatureRef = null;
            try
            {
                // A missing file yields empty. Only the first line is read and trimmed, and an
                // empty file makes ReadLine return null, so Trim throws.
                if (File.Exists(sFicCVerifier))
                {
                    srSignatureRef = new StreamReader(sFicCVerifier, Encoding.Default);
                    return srSignatureRef.ReadLine().Trim();
                }
                return string.Empty;
            }
            catch (System.Exception monException)
            {
                throw new Exception("RenvoiSignatureRef()" + Environment.NewLine + monException.Message, monException.InnerException);
            }
            finally
            {
                if (srSignatureRef != null)
                    srSignatureRef.Close();
                srSignatureRef = null;
            }
        }

        /// <summary>
        /// méthode de vérification des fichiers précédents en mode modification afin d'en vérifier l'intégrité
        /// </summary>
        /// <returns></returns>
        public bool VerifDonneesMod()
        {
            // Returns true when the UM data differ from what was saved. With no new import file,
            // that means the saved UM codes differ from OCtrlUMCurr.lstUMRef. With an import file,
            // it means the new codes differ from the reference, or failing that, a new UM has no
            // saved twin with the same CodeUM, FinessGeographique, Autorisation and TypeHosp. It
            // returns false when the saved file is absent or its signature does not match the
            // manifest.
            bool bRetour = true;
            List<GestionUM.UM> lstUMPrec = null;
            List<GestionUM.UM> lstUMPrecManq = null;
            try
            {
                lstUMPrec = new List<GestionUM.UM>();
                lstUMPrecManq = new List<GestionUM.UM>();
                //vérifier la sauvegarde
                string sSignatureCalcule = RenvoiSignatureRef(OCnfCurr.sFicUMSvgMnf);
                if (File.Exists(OCnfCurr.sFicUMSvg))
                {
                    // The saved UM file is used only when its computed signature equals the first
                    // line of the manifest file.
                    if (CalculSignatureRef(OCnfCurr.sFicUMSvg) == sSignatureCalcule)
                    {
                        OCtrlUMCurr.ImportDonneesUM(lstUMPrec, OCnfCurr.sFicUMSvg);
                        if (sFicImportUMOri == string.Empty)
                        {
                            bRetour = DifferenceUM(lstUMPrec, OCtrlUMCurr.lstUMRef);
                        }
                        else
                        {
                            OCtrlUMCurr.ImportDonneesUM(lstUMPrecManq, sFicImportUMOri);
                            // A difference in codes decides the result at once; only matching code
                            // sets go on to the field-by-field comparison.
                            if (DifferenceUM(lstUMPrecManq, OCtrlUMCurr.lstUMRef))
                            {
                                bRetour = true;
                            }
                            else
                            {
                                bRetour = DifferencesTtDonnees(lstUMPrecManq, lstUMPrec);
                            }
                        }
                    }
                    else
                        bRetour = false; //Erreur avec le check somme, ce n'est pas le même fichier
                }
                else
                    bRetour = false; // Aucun fichier n'a été transmis
            }
            catch (System.Exception monException)
            {
                throw new Exception("RenvoiSignatureRef()" + Environment.NewLine + monException.Message, monException.InnerException);
            }
            finally
            {
                lstUMPrec = null;
                lstUMPrecManq = null;
            }

            return bRetour;
        }


        /// <summary>
        /// Compares code sets in both directions: reference {A, B} against {A, C} gives true
        /// because B is missing and C is extra, and duplicates and order do not count.
        /// </summary>
        private bool DifferenceUM(List<traitement.GestionUM.UM> lstAVerifier, List<traitement.GestionUM.UM> lstRef)
        {
            bool bRetour = false;
            try
            {
                foreach (traitement.GestionUM.UM UMCurr in lstRef)
                {
                    // Find with a delegate scans the list, so each direction costs the product of
                    // the two list sizes.
                    traitement.GestionUM.UM UmOK = lstAVerifier.Find(delegate(traitement.GestionUM.UM h)
                    {
                        return h.CodeUM == UMCurr.CodeUM;
                    });


                    if (UmOK == null)
                        bRetour = true;
                }

                //Vérifier que ce sont les bonnes UM
                foreach (traitement.GestionUM.UM UMCurr in lstAVerifier)
                {
                    traitement.GestionUM.UM UmOK = lstRef.Find(delegate(traitement.GestionUM.UM h)
                    {
                        return h.CodeUM == UMCurr.CodeUM;
                    });

                    if (UmOK == null)
                        bRetour = true;
                }

            }
            catch (System.Exception oException)
            {
                throw new Exception("DifferenceUM()" + Environment.NewLine + oException.Message, oException.InnerException);
            }
            return bRetour;
        }


        /// <summary>
        /// Works in one direction only: just the UMs of lstAVerifier without an identical saved UM
        /// count, so a saved UM absent from lstAVerifier does not by itself make the result true.
        /// </summary>
        private bool DifferencesTtDonnees(List<traitement.GestionUM.UM> lstAVerifier, List<traitement.GestionUM.UM> lstSvg)
        {
            bool bRetour = false;
            try
            {
                foreach (traitement.GestionUM.UM UMCurr in lstAVerifier)
                {
                    traitement.GestionUM.UM UmOK = lstSvg.Find(delegate(traitement.GestionUM.UM h)
                    {
                        return h.CodeUM == UMCurr.CodeUM && h.FinessGeographique == UMCurr.FinessGeographique && h.Autorisation == UMCurr.Autorisation && h.TypeHosp == UMCurr.TypeHosp;
                    });

                    if (UmOK == null)
                        bRetour = true;
                }

            }
            catch (System.Exception oException)
            {
                throw new Exception("DifferencesTtDonnees()" + Environment.NewLine + oException.Message, oException.InnerException);
            }
            return bRetour;
        }
        /// <summary>
        /// Méthode servant à caculer la signature d'un fichier de référence
        /// </summary>
        /// <param name="ListSigEntree"></param>
        private string CalculSignatureRef(params string[] ListSigEntree)
        {
            try
            {
                // Delegates to ControlIntegrite.CalculVersion with all the given paths.
                return UtilPOP.ControlIntegrite.CalculVersion(ListSigEntree);
            }
            catch (System.Exception oException)
            {
                throw new Exception("CalculeSignatureRef()" + Environment.NewLine + oException.Message, oException.InnerException);
            }
        }

        #region GestionUM Objet
        /// <summary>
        /// Méthode de contrôle des UM
        /// </summary>
        public void GestionUM()
        {
            try
            {
                bool bAffichageLog = false;

                // The working list is emptied before it is refilled, so earlier UMs never mix with
                // those of this run.
                OCtrlUMCurr.lstUM.Clear();

                //vérifier la présence des fichiers de controle et la signature
                if (sFicImportUMOri == string.Empty)
                {
                    string sSignatureCalcule = RenvoiSignatureRef(OCnfCurr.sFicUMSvgMnf);

                    if (File.Exists(OCnfCurr.sFicUMSvg))
                    {
                        // With no new import file, the saved UMs are reloaded and checked only
                        // when their signature matches the manifest; otherwise, or when nothing
                        // was saved, the reference list is used as it is.
                        if (CalculSignatureRef(OCnfCurr.sFicUMSvg) == sSignatureCalcule)
                        {
                            OCtrlUMCurr.ImportDonneesUM(OCtrlUMCurr.lstUM, OCnfCurr.sFicUMSvg);
                            //Contrôle de l'exhaustivité des UM
                            OCtrlUMCurr.ExhaustiviteUM();
                            //Contrôle des infos de l'UM
                            OCtrlUMCurr.CtrlDonneesUM();
                        }
                        else
                        {
                            OCtrlUMCurr.lstUM = OCtrlUMCurr.lstUMRef;
                        }
                    }
                    else
                    {
                        OCtrlUMCurr.lstUM = OCtrlUMCurr.lstUMRef;
                    }
                }
                else
                {
                    // A new import file always replaces the saved data, and it is the only case
                    // that displays the log.
                    OCtrlUMCurr.ImportDonneesUM(OCtrlUMCurr.lstUM, sFicImportUMOri);

                    //Contrôle de l'exhaustivité des UM
                    OCtrlUMCurr.ExhaustiviteUM();
                    //Contrôle des infos de l'UM
                    OCtrlUMCurr.CtrlDonneesUM();

                    bAffichageLog = true;
                }

                // Log paths are assigned just before CreationLog, which runs in every branch.
                OCtrlUMCurr.sLogCtrlUM = sLogCtrlUM;
                OCtrlUMCurr.sLogCtrlUMEXPLOIT = sLogCtrlUMEXPLOIT;
                OCtrlUMCurr.CreationLog();

                if (bAffichageLog)
                    OCtrlUMCurr.AfficheLog();
            }

            catch (System.Exception monException)
            {
                throw new OTraitementException("Gestion des UM" + Environment.NewLine + monException.Message, monException.InnerException);
            }
        }

        public void CreationFichierIUM()
        {
            List<string> lstUMAC = null;
            StreamWriter sw = null;
            try
            {
                // Any previous IUM file is removed, and the writer uses the system default
                // encoding.
                if (File.Exists(sFicIUM))
                    File.Delete(sFicIUM);
                sw = new StreamWriter(sFicIUM, false, Encoding.Default);

                lstUMAC = new List<string>();
                foreach (GestionUM.UM UMCurr in OCtrlUMCurr.lstUM)
                {
                    // UMs are deduplicated on their ToString text, so two entries that print the
                    // same produce one line.
                    if (!lstUMAC.Contains(UMCurr.ToString()))
                    {
                        // Line layout: FINESS padded on the left to 9 with spaces, the literal 92,
                        // the year padded to 4, the trimester zero-padded to 2, then the UM export
                        // text; FINESS "1234567" gives "  1234567" and trimester "3" gives "03".
                        sw.WriteLine(string.Format("{0}92{1}{2}{3}", sFiness.PadLeft(9, ' ')
                         , sAnnee.PadLeft(4, ' '), sTrimestre.PadLeft(2, '0'), UMCurr.ToStringExport()));
                        lstUMAC.Add(UMCurr.ToString());
                    }
                }
            }

            catch (System.Exception monException)
            {
                throw new OTraitementException("Création du fichier de sortie IUM" + Environment.NewLine + monException.Message, monException.InnerException);
            }
            finally
            {
                if (sw != null)
                    sw.Close();
                sw = null;
                if (lstUMAC != null)
                    lstUMAC.Clear();
                lstUMAC = null;
            }
        }

        public void CreationFichierUMFmtImport(string sNomFichier, List<traitement.GestionUM.UM> lstUMCurr)
        {
            StreamWriter sw = null;
            try
            {
                if (File.Exists(sNomFichier))
                    File.Delete(sNomFichier);
                sw = new StreamWriter(sNomFichier, false, Encoding.Default);
                foreach (GestionUM.UM UMCurr in lstUMCurr)
                {

                    // Unlike CreationFichierIUM there is no deduplication: every UM is written as
                    // its ToString text.
                    sw.WriteLine(UMCurr.ToString());

                }
                sw.Close();
            }
            catch (System.Exception objException)
            {
                throw new Exception("CreationFichierUMFmtImport()" + Environment.NewLine + objException.Message, objException.InnerException);
            }
            finally
            {
                if (sw != null)
                    sw.Close();
                sw = null;

            }
        }

        #endregion
        #region Controle NIPP anonymes
        /// <summary>
        /// Counts distinct pseudonyms, read from the 17 characters at offset 30 of each line. A
        /// line shorter than 47 characters throws.
        /// </summary>
        private void CompteNumerosAnonymes()
        {
            Hashtable h = null;
            try
            {
                h = new Hashtable();
                using (StreamReader srCtlNipAnoRef = new StreamReader(OAnoDefCurr.sFicANO, Encoding.Default))
                {
                    string sLigneCtlNipAnoRef;
                    int iNumLigne = 0;
                    while ((sLigneCtlNipAnoRef = srCtlNipAnoRef.ReadLine()) != null)
                    {
                        iNumLigne++;

                        string sNumAnonyme = sLigneCtlNipAnoRef.Substring(30, 17);
                        // Only the first line number of each pseudonym is stored, so the key count
                        // equals the number of distinct pseudonyms.
                        if (!h.ContainsKey(sNumAnonyme))
                            h.Add(sNumAnonyme, iNumLigne);
                    }
                }
                // Kept in _nbNumerosAnonymes; Sauvegarde later copies it to OSvgCurr for the count
                // report.
                _nbNumerosAnonymes = h.Keys.Count;
            }
            catch(System.Exception objException)
            {
                throw objException;
            }
        }
        #endregion
        /// <summary>
        /// Controle de séquences des RHS
        /// </summary>
        public void CtlSeqRHS()
        {
            try
            {
                // The run identity and every file path the sequence control needs are set before
                // Traitement; the files come from the sejour, ANO and chainage steps.
                OCtlSequencesCurr.Finess = Finess;
                OCtlSequencesCurr.Year = Annee;
                // Convert.ToInt32 throws FormatException for a non-numeric trimester; "3" gives 3.
                OCtlSequencesCurr.Period = Convert.ToInt32(Trimestre);
                OCtlSequencesCurr.RHSFile = OTtPrlSejCurr.GetFicRHSRtt();
                // The LEG file is passed both as LegFile and as LegDefFile, and Exportation and
                // Sauvegarde later read LegDefFile and RHAFile back from this object.
                OCtlSequencesCurr.LegFile = OAnoSejCurr.sFicLEG;
                OCtlSequencesCurr.AnoFile = OAnoDefCurr.sFicANO;
                OCtlSequencesCurr.LegDefFile = OAnoSejCurr.sFicLEG;
                OCtlSequencesCurr.RHAFile = OAnoSejCurr.sFicRHA;
                OCtlSequencesCurr.TraFile = OAnoSejCurr.sFicTRA;
                OCtlSequencesCurr.SHAFile = OAnoSejCurr.sFicSHA;
                // The two lists from OGstAdmCurr are passed as exclusion lists.
                OCtlSequencesCurr.LstExclusAdmin = OGstAdmCurr.alDblNumAdmin;
                OCtlSequencesCurr.LstExclusSej = OGstAdmCurr.alDblNumSej;
                // Both log properties start as the log folder; the finally copies their values
                // back, whatever the control has left in them.
                OCtlSequencesCurr.sNomLogD = CnfCurr.sDirLog;
                OCtlSequencesCurr.sNomLogG = CnfCurr.sDirLog;
                OCtlSequencesCurr.Traitement();
            }
            catch (System.Exception monException)
            {
                throw new commun.OException("Contrôle de séquence des RHS et chaînage" + Environment.NewLine + monException.Message, monException.InnerException);
            }
            finally
            {
                this.sLogSeqSej = OCtlSequencesCurr.sNomLogG;
                this.sLogSeqSejExploit = OCtlSequencesCurr.sNomLogD;
                // Disposed in every outcome; the object itself is created only once, in the
                // constructor.
                OCtlSequencesCurr.Dispose();
            }
        }
        /// <summary>
        /// Création du fichier d'export
        /// </summary>
        public void Exportation()
        {
            try
            {
                // sSignDatim is set only by Sauvegarde, so until then the header carries an empty
                // signature.
                OExpCurr.sSgnDATIM = sSignDatim;//pour inclure la signature datim dans le datim
                //On ajoute les fichiers d'export

                OExpCurr.AjoutExport(OAnoDefCurr.sFicANO);
                // Each AjoutExport throws if its file is missing, so every step that produces
                // these files must have run; the add order does not matter because GenereExport
                // sorts the paths.
                OExpCurr.AjoutExport(OAnoDefCurr.sFicSHA);
                OExpCurr.AjoutExport(OAnoDefCurr.sFicRSFA);
                OExpCurr.AjoutExport(OAnoDefCurr.sFicCTLF);
                OExpCurr.AjoutExport(OSvgCurr.sFicSIGDATIM);
                OExpCurr.AjoutExport(OCtlSequencesCurr.RHAFile);
                OExpCurr.AjoutExport(OCtlSequencesCurr.LegDefFile);
                OExpCurr.AjoutExport(OAnoSejCurr.sFicSTA);
                OExpCurr.AjoutExport(sFicIUM);
                // The MED, MEDATU and MEDTHROMBO work files may not exist when their controls were
                // skipped, so an empty file is created and AjoutExport accepts it.
                if (!File.Exists(sFicMED))
                {
                    FileStream fs = File.Create(sFicMED);
                    fs.Close();
                }
                OExpCurr.AjoutExport(sFicMED);

                if (!File.Exists(sFicMEDATU))
                {
                    FileStream fs = File.Create(sFicMEDATU);
                    fs.Close();
                }
                OExpCurr.AjoutExport(sFicMEDATU);

                if (!File.Exists(sCrFicMEDThrombo()))
                {
                    FileStream fs = File.Create(sCrFicMEDThrombo());
                    fs.Close();
                }
                OExpCurr.AjoutExport(sCrFicMEDThrombo());

                // Writes the header and every queued copy into the single export file.
                OExpCurr.GenereExport();
            }
            catch (System.Exception monException)
            {
                throw new commun.OException("EXPORTATION" + Environment.NewLine + monException.Message, monException.InnerException, "exportation");
            }
        }
        /// <summary>
        /// Création de la sauvegarde
        /// </summary>
        public void Sauvegarde()
        {
            string[] ost_log = null;
            try
            {
                // AjoutSauvegarde skips missing files without error, so absent outputs do not stop
                // the backup.
                OSvgCurr.AjoutSauvegarde(OCnfCurr.sDirSauvOut, OAnoSejCurr.sFicTRA);
                OSvgCurr.AjoutSauvegarde(OCnfCurr.sDirSauvOut, OCtlSequencesCurr.RHAFile);
                OSvgCurr.AjoutSauvegarde(OCnfCurr.sDirSauvOut, OAnoSejCurr.sFicSTA);
                OSvgCurr.AjoutSauvegarde(OCnfCurr.sDirSauvOut, OCtlSequencesCurr.LegDefFile);
                OSvgCurr.AjoutSauvegarde(OCnfCurr.sDirSauvOut, sFicIUM);
                // Empty MED work files are created here too, so the backup holds the same names in
                // every run even when the MED controls were skipped.
                if (!File.Exists(sFicMED))
                {
                    FileStream fs = File.Create(sFicMED);
                    fs.Close();
                }
                OSvgCurr.AjoutSauvegarde(OCnfCurr.sDirSauvOut, sFicMED);
                if (!File.Exists(sFicMEDATU))
                {
                    FileStream fs = File.Create(sFicMEDATU);
                    fs.Close();
                }
                OSvgCurr.AjoutSauvegarde(OCnfCurr.sDirSauvOut, sFicMEDATU);

                if (!File.Exists(sCrFicMEDThrombo()))
                {
                    FileStream fs = File.Create(sCrFicMEDThrombo());
                    fs.Close();
                }
                OSvgCurr.AjoutSauvegarde(OCnfCurr.sDirSauvOut, sCrFicMEDThrombo());

                // Every .txt file in the log folder is backed up.
                ost_log = Directory.GetFiles(OCnfCurr.sDirLog, "*.txt");
                foreach (string sFichiers in ost_log)
                {
                    OSvgCurr.AjoutSauvegarde(OCnfCurr.sDirSauvOut, sFichiers);
                }
                // The count must reach OSvgCurr before CreaSauvegarde, which writes it in the
                // report.
                OSvgCurr.nbNumerosAnonymes = this._nbNumerosAnonymes;
                OSvgCurr.CreaSauvegarde(OCnfCurr.sDirSauvIn, OCnfCurr.sDirSauvOut);
                // Both folders are listed at call time, so the signature file that CreaSauvegarde
                // has just written is among the outputs compared.
                OSvgCurr.CreaFicSignDatim(Directory.GetFiles(OCnfCurr.sDirSauvIn), Directory.GetFiles(OCnfCurr.sDirSauvOut));

                // Exportation reads this value to put the combined signature in the export header.
                sSignDatim = OSvgCurr.sSngDATIM;
            }
            catch (System.Exception monException)
            {
                throw new commun.OException("SAUVEGARDE" + Environment.NewLine + monException.Message, monException.InnerException, "sauvegarde");
            }
            finally
            {
                ost_log = null;
            }
        }
        /// <summary>
        /// Contrôle de fichier complémentaires
        /// </summary>
        public void CtlFichComp(string OptionMED)
        {
            try
            {
                // Option "2" copies the MED original and, when one exists, splits its lines into
                // MED and MEDATU; option "3" copies both originals as given; any other value
                // copies only the MED original.
                switch (OptionMED)
                {
                    case "2":
                        sFicMEDRtt = _sFicMEDOri;

                        if (_sFicMEDOri != string.Empty)
                            SeparationMED_ATU();
                        break;
                    case "3":
                        sFicMEDRtt = _sFicMEDOri;
                        sFicMEDATURtt = _sFicMEDATUOri;
                        break;
                    default:
                        sFicMEDRtt = _sFicMEDOri;
                        break;
                }

                // MED is controlled only when an original was given, and MEDATU only when its
                // treated file exists, which after option "2" means at least one line went to
                // MEDATU.
                if (_sFicMEDOri != string.Empty)
                   CtlFichCompMED();


                if (File.Exists(sFicMEDATURtt))
                    CtlFichCompMEDATU();
            }
            catch (System.Exception monException)
            {
                throw new OTraitementException("Contrôles FICHCOMP" + Environment.NewLine + monException.Message, monException.InnerException);
            }
        }
        /// <summary>
        /// Séparation des fichiers MED et MEDATU
        /// </summary>
        private void SeparationMED_ATU()
        {
            StreamReader srLigneFictEntMED = null;
            StreamWriter sw_FichSepMED = null;
            StreamWriter sw_FichSepMED_ATU = null;
            List<string> LstCodePresentation = null;
            // Report counters: the number of lines read excludes blank lines and always equals the
            // MED lines plus the MEDATU lines.
            int nbLigneLues = 0;
            int nbLigneMed = 0;
            int nbLigneMedAtu = 0;
            string ligneMed = string.Empty;
            try
            {
                string sNomFicRefMON = OCnfCurr.sDirRef + "\\ref_mon.txt";
                string[] fichierEntreeCurr = System.IO.File.ReadAllLines(sNomFicRefMON, Encoding.Default);
                // Reference codes come from ref_mon.txt; OfType<string> keeps only the Parse
                // results that are non-null strings.
                LstCodePresentation = fichierEntreeCurr.Select(s => InfosCodesMED.Parse(s)).OfType<string>().ToList();

                srLigneFictEntMED = new StreamReader(_sFicMEDOri, Encoding.Default);
                // Writes to the treated MED and MEDATU names, replacing the plain copy that
                // CtlFichComp made of the original.
                sw_FichSepMED = new StreamWriter(sFicMEDRtt, false, Encoding.Default);
                sw_FichSepMED_ATU = new StreamWriter(sFicMEDATURtt, false, Encoding.Default);
                while ((ligneMed = srLigneFictEntMED.ReadLine()) != null)
                {
                    // Blank lines are dropped and not counted.
                    if (ligneMed.Trim() != string.Empty)
                    {
                        nbLigneLues++;
                        // A line needs 54 characters to hold the 15-character code at offset 39;
                        // shorter lines stay in MED.
                        if (ligneMed.Length >= 54)
                        {
                            string CodePresentation = ligneMed.Substring(39, 15).Trim();
                            if (LstCodePresentation.Contains(CodePresentation))
                            {
                                sw_FichSepMED.WriteLine(ligneMed);
                                nbLigneMed++;
                            }
                            else
                            {
                                // Lines whose code is not in the reference go to MEDATU with
                                // characters 9 and 10 replaced by "08", so "123456789XYrest"
                                // becomes "12345678908rest".
                                sw_FichSepMED_ATU.WriteLine(String.Format("{0}{1}{2}", ligneMed.Substring(0, 9), "08", ligneMed.Substring(11)));
                                nbLigneMedAtu++;
                            }
                        }
                        else
                        {
                            sw_FichSepMED.WriteLine(ligneMed);
                            nbLigneMed++;
                        }
                    }
                }
                srLigneFictEntMED.Close();
                sw_FichSepMED_ATU.Close();
                sw_FichSepMED.Close();
                // Without MEDATU lines, no report is written and the empty MEDATU file is deleted,
                // which keeps CtlFichComp from running the MEDATU control.
                if (nbLigneMedAtu != 0)
                    LogSeparationFichier(nbLigneLues, nbLigneMed, nbLigneMedAtu, "ATU", sCrNomLogSepMED_ATU());
                else
                    System.IO.File.Delete(sFicMEDATURtt);
            }
            catch (System.Exception monException)
            {
                throw new OTraitementException("SeparationMED_ATU" + Environment.NewLine + monException.Message, monException.InnerException);
            }
            finally
            {
                // Closing a stream twice is harmless; this block only matters when an exception
                // skipped the closes above.
                if (srLigneFictEntMED != null)
                    srLigneFictEntMED.Close();
                if (sw_FichSepMED != null)
                    sw_FichSepMED.Close();
                if (sw_FichSepMED_ATU != null)
                    sw_FichSepMED_ATU.Close();
                srLigneFictEntMED = null;
                sw_FichSepMED = null;
                sw_FichSepMED_ATU = null;
                if (LstCodePresentation != null)
                    LstCodePresentation = null;
            }
        }
        private void LogSeparationFichier(int nbLignesLues, int nbLignesMed, int nbLignesType, string type, string sFicLog)
        {
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(sFicLog, false, Encoding.Default);

                sw.WriteLine("------------------------------------------------------------------------");
                // The header names the split type, such as "ATU" or "THROMBO", so one method
                // serves both separations.
                sw.WriteLine("\t        COMPTE-RENDU DE CREATION DES FICHIERS MED ET {0}", type);
                sw.WriteLine();
                sw.WriteLine("  Date du traitement: {0}", DateTime.Now.ToString());
                sw.WriteLine("  Version           : {0}", OCnfCurr.RenvoiVersionLogiciel());
                sw.WriteLine("------------------------------------------------------------------------");
                sw.WriteLine();
                sw.WriteLine("NB D'ENREGISTREMENTS LUS                                                    : {0}", nbLignesLues);
                sw.WriteLine("DONT :");
                sw.WriteLine("NB D'ENREGISTREMENTS AU NIVEAU DU FICHIER MED                               : {0}", nbLignesMed);
                sw.WriteLine("NB D'ENREGISTREMENTS AU NIVEAU DU FICHIER {1}                               : {0}", nbLignesType, type);
            }
            catch (System.Exception monException)
            {
                throw new OTraitementException("LogSeparationFichier" + type + Environment.NewLine + monException.Message, monException.InnerException);
            }

            finally
            {
                if (sw != null)
                    sw.Close();
            }
        }
        /// <summary>
        /// Controle du fichier MED
        /// </summary>
        private void CtlFichCompMED()
        {
            try
            {
                // Same inputs as the sequence control, plus the work folder, the type code and the
                // MED input and output paths.
                OCtlFicCompMEDCurr.Finess = Finess;
                OCtlFicCompMEDCurr.Year = Annee;
                OCtlFicCompMEDCurr.Period = Convert.ToInt32(Trimestre);
                OCtlFicCompMEDCurr.RHSFile = OTtPrlSejCurr.GetFicRHSRtt();
                OCtlFicCompMEDCurr.TraFile = OAnoSejCurr.sFicTRA;
                OCtlFicCompMEDCurr.sDossWks = OCnfCurr.sDirWks;
                OCtlFicCompMEDCurr.LstExclusAdmin = OGstAdmCurr.alDblNumAdmin;
                OCtlFicCompMEDCurr.sNomLogD = OCnfCurr.sDirLog;
                OCtlFicCompMEDCurr.sNomLogG = OCnfCurr.sDirLog;
                // Type code "07" and ref_mon.txt select the MED variant of the shared CtlFichComp
                // control; the MEDATU call uses "08" and ref_medatu.txt.
                OCtlFicCompMEDCurr.sTYPfichier = "07";
                OCtlFicCompMEDCurr.sNomTYPfichier = "MED";
                OCtlFicCompMEDCurr.MEDFile = sFicMED;
                OCtlFicCompMEDCurr.sMedFileEnt = sFicMEDRtt;
                OCtlFicCompMEDCurr.sMEDRef = OCnfCurr.sDirRef + "\\ref_mon.txt";
                OCtlFicCompMEDCurr.Traitement();
                // The thrombo split runs on the control's output in the work folder, not on the
                // input copy, and only after the control has succeeded.
                SeparationMED_Thrombo(sFicMED, sCrFicMEDThrombo());
            }
            catch (System.Exception monException)
            {
                throw new OTraitementException("DLL FICHCOMP MED" + Environment.NewLine + monException.Message, monException.InnerException);
            }
            finally
            {
                OCtlFicCompMEDCurr.Dispose();
            }
        }
        /// <summary>
        /// Séparation entre le MED et le MEDTHROMBO
        /// </summary>
        /// <param name="_FichMed"></param>
        /// <param name="_FichThromboWk"></param>
        private void SeparationMED_Thrombo(string _FichMed, string _FichThromboWk)
        {
            StreamReader srLigneFictEntMED = null;
            StreamWriter sw_FichSepMED = null;
            StreamWriter sw_FichSepMED_Thrombo = null;
            List<string> LstCodePresentationMedthromb = null;
            // The number of lines read equals the MED lines plus the thrombo lines, with blank
            // lines excluded.
            int nbLigneLues = 0;
            int nbLigneMed = 0;
            int nbLigneMedThb = 0;
            string ligneMed = string.Empty;
            string sFicMedTmp = string.Empty;
            try
            {
                // The MED output is copied aside and then rewritten from that copy; File.Copy
                // without overwrite throws if a temporary file of that name already exists.
                sFicMedTmp = _FichMed + ".tmp.txt";
                File.Copy(_FichMed, sFicMedTmp);
                string sNomFicRefMTHB = OCnfCurr.sDirRef + "\\ref_medthrombo.txt";
                string[] fichierEntreeCurr = System.IO.File.ReadAllLines(sNomFicRefMTHB, Encoding.Default);
                LstCodePresentationMedthromb = fichierEntreeCurr.Select(s => InfosCodesMED.Parse(s)).OfType<string>().ToList();

                srLigneFictEntMED = new StreamReader(sFicMedTmp, Encoding.Default);
                sw_FichSepMED = new StreamWriter(_FichMed, false, Encoding.Default);
                sw_FichSepMED_Thrombo = new StreamWriter(_FichThromboWk, false, Encoding.Default);
                while ((ligneMed = srLigneFictEntMED.ReadLine()) != null)
                {
                    if (ligneMed.Trim() != string.Empty)
                    {
                        nbLigneLues++;
                        // The 9-character code sits at offset 27, so a line needs 36 characters.
                        // Shorter lines and unmatched codes stay in MED, while matching lines go
                        // to the thrombo file unchanged.
                        if (ligneMed.Length >= 36)
                        {
                            string CodePresentation = ligneMed.Substring(27, 9).Trim();
                            if (LstCodePresentationMedthromb.Contains(CodePresentation))
                            {
                                sw_FichSepMED_Thrombo.WriteLine(ligneMed);
                                nbLigneMedThb++;
                            }
                            else
                            {
                                sw_FichSepMED.WriteLine(ligneMed);
                                nbLigneMed++;
                            }
                        }
                        else
                        {
                            sw_FichSepMED.WriteLine(ligneMed);
                            nbLigneMed++;
                        }
                    }
                }
              
                srLigneFictEntMED.Close();
                sw_FichSepMED_Thrombo.Close();
                sw_FichSepMED.Close();
                // The thrombo file is created even when it stays empty; only the report depends on
                // finding a match.
                if (nbLigneMedThb != 0)
                    LogSeparationFichier(nbLigneLues, nbLigneMed, nbLigneMedThb, "THROMBO", sCrNomLogSepMED_Thrombo());
                
            }
            catch (System.Exception monException)
            {
                throw new OTraitementException("SeparationMED_MEDTHROMBO" + Environment.NewLine + monException.Message, monException.InnerException);
            }
            finally
            {
                if (srLigneFictEntMED != null)
                    srLigneFictEntMED.Close();
                if (sw_FichSepMED != null)
                    sw_FichSepMED.Close();
                if (sw_FichSepMED_Thrombo != null)
                    sw_FichSepMED_Thrombo.Close();
                srLigneFictEntMED = null;
                sw_FichSepMED = null;
                sw_FichSepMED_Thrombo = null;
                if (LstCodePresentationMedthromb != null)
                    LstCodePresentationMedthromb = null;
                // The temporary copy is removed whatever happened.
                if (File.Exists(sFicMedTmp))
                    File.Delete(sFicMedTmp);
            }
        }
        /// <summary>
        /// Controle du fichier MED ATU
        /// </summary>
        private void CtlFichCompMEDATU()
        {

            try
            {
                OCtlFicCompMEDATUCurr.Finess = Finess;
                OCtlFicCompMEDATUCurr.Year = Annee;
                OCtlFicCompMEDATUCurr.Period = Convert.ToInt32(Trimestre);
                OCtlFicCompMEDATUCurr.RHSFile = OTtPrlSejCurr.GetFicRHSRtt();
                OCtlFicCompMEDATUCurr.TraFile = OAnoSejCurr.sFicTRA;
                OCtlFicCompMEDATUCurr.sDossWks = OCnfCurr.sDirWks;
                OCtlFicCompMEDATUCurr.LstExclusAdmin = OGstAdmCurr.alDblNumAdmin;
                OCtlFicCompMEDATUCurr.sNomLogD = OCnfCurr.sDirLog;
                OCtlFicCompMEDATUCurr.sNomLogG = OCnfCurr.sDirLog;
                OCtlFicCompMEDATUCurr.sTYPfichier = "08";
                OCtlFicCompMEDATUCurr.sNomTYPfichier = "MEDATU";
                // Same wiring as CtlFichCompMED with the MEDATU files, but no thrombo split
                // follows.
                OCtlFicCompMEDATUCurr.MEDFile = sFicMEDATU;
                OCtlFicCompMEDATUCurr.sMedFileEnt = sFicMEDATURtt;
                OCtlFicCompMEDATUCurr.sMEDRef = OCnfCurr.sDirRef + "\\ref_medatu.txt";
                OCtlFicCompMEDATUCurr.Traitement();
            }
            catch (System.Exception monException)
            {
                throw new OTraitementException("DLL FICHCOMP ATU" + Environment.NewLine + monException.Message, monException.InnerException);
            }
            finally
            {
                OCtlFicCompMEDATUCurr.Dispose();
            }
        }

        public string CalcCtlFINESS_ref()
        {
            string[] fileRefFiness = new string[1];
            int i = 0;
            // Signs the single file finess.ref in the reference folder through CalculVersion; any
            // error becomes an OException about that signature.
            fileRefFiness[i++] = OCnfCurr.sDirRef + @"\finess.ref";
            try
            {
                return UtilPOP.ControlIntegrite.CalculVersion(fileRefFiness);
            }
            catch (System.Exception monExeption)
            {
                throw new commun.OException("Signature référentiel FINESS erronée" + Environment.NewLine + monExeption.Message, monExeption.InnerException);
            }
            finally
            {
                fileRefFiness = null;
            }
        }
        /// <summary>
        /// Méthode liée aux objets implémentant l'interface IDispose
        /// </summary>
        public void Dispose()
        {
            // The working folders are removed first through OConfig.DeleteDossiers, then each
            // sub-object is disposed; the sequence control is only released as a reference here,
            // since CtlSeqRHS disposes it after each run.
            this.OCnfCurr.DeleteDossiers();
            this.OExpCurr.Dispose();
            this.OSvgCurr.Dispose();
            this.OAnoSejCurr.Dispose();
            this.OTtPrlFctCurr.Dispose();
            this.OCtlCurr.Dispose();
            this.OTtPrlChnCurr.Dispose();
            this.OGstAdmCurr.Dispose();
            this.OAnoDefCurr.Dispose();
            OCtlSequencesCurr = null;
        }
        #endregion
        #region Gestion des erreurs

        /// <summary>
        /// Exception type used by the UM, IUM and FICHCOMP steps, derived from commun.OException
        /// with three constructors.
        /// </summary>
        public class OTraitementException : commun.OException
        {
            public OTraitementException() { }
            public OTraitementException(string message)
                : base(message)
            {
            }
            public OTraitementException(string message, System.Exception inner)
                : base(message, inner)
            {
            }
        }
        #endregion
    }
}
