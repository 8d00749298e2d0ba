/*
 * Keeps the processing folder paths and the FINESS, year and trimester of the run for the partial
 * OConfig class. The constructor sets every field to empty. Most getters then throw until a value
 * has been assigned, and the folder getters also throw when the folder does not exist, while the
 * setters store whatever they are given. Two getters, sDirWksPmsi and sDirHRPG, create a fixed
 * subfolder on first read and return its path. RazDossiers empties the work folder and the log
 * folder on request.
 */
using System;
using System.IO;
using Quatevia.Commun.ParametrageRepertoire;
using System.Windows.Forms;

namespace configuration
{
    /// <summary>
    /// Classe de gestion des dossiers nécessaires au programme 
    /// Création des dossiers temporaires de travail
    /// </summary>
    public partial class OConfig
    {

        /// <summary>
        /// Raw folder paths, all empty after construction; the validating properties read and write
        /// them.
        /// </summary>
        private string _sDirIn;
        private string _sDirOut;
        private string _sDirWks;
        private string _sDirWksPmsi;
        private string _sDirCfg;
        private string _sDirRef;
        private string _sDirLog;
        private string _sDirExp;
        private string _sDirSauvIn;
        private string _sDirSauvOut;

        /// <summary>
        /// Run identity used by RenvoiNomCourt; the getters throw on empty, but RenvoiNomCourt
        /// reads the fields directly.
        /// </summary>
        private string _FINESS;
        private string _Trimestre;
        private string _Annee;

        /// <summary>
        /// Constructeur de la classe initialisant les variables avec les différents chemins
        /// </summary>
        /// <returns></returns>
        public OConfig()
        {
            // Starting with empty values makes every checked getter throw until the path is set,
            // so reading a path too early fails with an explicit message.
            _sDirIn = string.Empty;
            _sDirOut = string.Empty;
            _sDirWks = string.Empty;
            _sDirWksPmsi = string.Empty;
            _sDirCfg = string.Empty;
            _sDirRef = string.Empty;
            _sDirLog = string.Empty;
            _sDirExp = string.Empty;
            _sDirSauvIn = string.Empty;
            _sDirSauvOut = string.Empty;
            _FINESS = string.Empty;
            _Trimestre = string.Empty;
            _Annee = string.Empty;
        }

        public string sDirIn
        {
            get
            {
                // Null or empty is reported as not initialized before the existence test, so the
                // two cases give different messages.
                if (_sDirIn == null || _sDirIn == string.Empty)
                    throw new Exception("Répertoire des fichiers d'entrée non initialisé");
                if (!Directory.Exists(_sDirIn))
                    throw new Exception("Répertoire des fichiers d'entrée non existant");
                return _sDirIn;
            }
            set
            {
                _sDirIn = value;
            }
        }
        public string sDirOut
        {
            get
            {
                if (_sDirOut == null || _sDirOut == string.Empty)
                    throw new Exception("Répertoire des fichiers de sortie non initialisé");
                if (!Directory.Exists(_sDirOut))
                    throw new Exception("Répertoire des fichiers de sortie non existant");
                return _sDirOut;
            }
            set
            {
                _sDirOut = value;
            }
        }
        //Variables pour venir surcharger le fichiers DirOut
        public string Modif_sDirOut(string newSDirOut)
        {
            // Stores the new output path without any check and returns it; a later sDirOut read
            // still validates it.
            return _sDirOut = newSDirOut;
        }
        /// <summary>
        /// Returns the "\AGRAFSSR" subfolder of the stored path, creating it if needed; the stored
        /// path is left as set.
        /// </summary>
        public string sDirWksPmsi
        {
            get
            {
                if (_sDirWksPmsi == null || _sDirWksPmsi == string.Empty)
                    throw new Exception("Répertoire des fichiers de travail non initialisé");
                if (!Directory.Exists(_sDirWksPmsi))
                    throw new Exception("Répertoire des fichiers de travail non existant");
                // The parent folder must exist (checked above); only the fixed subfolder is
                // created here, and an existing one is reused.
                if (!Directory.Exists(_sDirWksPmsi + "\\AGRAFSSR"))
                {
                    Directory.CreateDirectory(_sDirWksPmsi + "\\AGRAFSSR");
                }
                return _sDirWksPmsi + "\\AGRAFSSR";
            }
            set
            {
                _sDirWksPmsi = value;
            }
        }

        public string sDirCfg
        {
            get
            {
                if (_sDirCfg == null || _sDirCfg == string.Empty)
                    throw new Exception("Répertoire de configuration non initialisé");
                if (!Directory.Exists(_sDirCfg))
                    throw new Exception("Répertoire de configuration non existant");
                return _sDirCfg;
            }
            set
            {
                _sDirCfg = value;
            }
        }
        public string FINESS
        {
            get
            {
                // Unlike the folder getters there is no existence check, so any non-empty text is
                // accepted.
                if (_FINESS == null || _FINESS == string.Empty)
                    throw new Exception("FINESS non initialisé pour la définition du répertoire");
                return _FINESS;
            }
            set
            {
                _FINESS = value;
            }
        }
        public string Trimestre
        {
            get
            {
                if (_Trimestre == null || _Trimestre == string.Empty)
                    throw new Exception("Trimestre non initialisé pour la définition du répertoire");
                return _Trimestre;
            }
            set
            {
                _Trimestre = value;
            }
        }
        public string Annee
        {
            get
            {
                if (_Annee == null || _Annee == string.Empty)
                    throw new Exception("Année non initialisée pour la définition du répertoire");
                return _Annee;
            }
            set
            {
                _Annee = value;
            }
        }
        public string RenvoiNomCourt()
        {
            // Reads the fields rather than the checking getters, so it never throws: FINESS "F1",
            // year "Y" and trimester "2" give "F1.Y.2", and unset fields give "..".
            return _FINESS + "." + _Annee + "." + _Trimestre;
        }
        public string sDirHRPG
        {
            get
            {
                if (_sDirCfg == null || _sDirCfg == string.Empty)
                    throw new Exception("Répertoire de configuration non initialisé");
                // Only the configuration path is checked for empty. CreateDirectory also creates
                // any missing parent folder, so a configuration folder that does not exist yet is
                // created along with HRPGWK.
                if (!Directory.Exists(_sDirCfg + "\\HRPGWK"))
                    Directory.CreateDirectory(_sDirCfg + "\\HRPGWK");
                return _sDirCfg + "\\HRPGWK";
            }
        }


        /// <summary>
        /// RAZ des dossiers de travail et/ou de log
        /// </summary>
        /// <param name="bWks"></param>
        /// <param name="bLog"></param>
        public void RazDossiers(bool bWks, bool bLog)
        {
            try
            {
                // Only files directly inside each folder are deleted, and subfolders stay. The two
                // flags act independently.
                if (bWks && Directory.Exists(sDirWks))
                {
                    foreach (string sFic in Directory.GetFiles(sDirWks, "*.*"))
                    {
                        File.Delete(sFic);
                    }
                }

                if (bLog && Directory.Exists(sDirLog))
                {
                    foreach (string sFic in Directory.GetFiles(sDirLog, "*.*"))
                    {
                        File.Delete(sFic);
                    }
                }
            }
            catch (System.Exception oException)
            {
                // Rethrows the caught exception object unchanged except for its stack trace, which
                // restarts here.
                throw oException;
            }
        }
    }
}
