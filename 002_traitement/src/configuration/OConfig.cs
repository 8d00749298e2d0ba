using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;

using commun;

namespace configuration
{
	/// <summary>
	/// Gestion des répertoires et fichiers spécifiques à l'application
	/// </summary>
	public partial class OConfig
	{
        private string DirApp;
		private string DirExe;
		private string DirSys;
		private string DirWks;
		private string DirMnf;
		private string DirDoc;
		private string DirTab;
        private string FicDoc;
		private string FicSig;
        private string FicIni;
		private string DirLog;
		private string DirExp;
        private string DirSauv;
        private string DirCtl;
        private string DirRef;
        private string DirBd;
        private string FicBd;

        private string FicUMSvg = String.Empty;
        private string FicUMSvgMnf = String.Empty;

		public OConfig(string sExecutable)
		{
            FileInfo fiAppli = new FileInfo(sExecutable);
            string sNomAppli = RenvoiNomLogiciel();
            DirExe = fiAppli.DirectoryName;
            // The working folder comes from the shared directory settings, not from the executable
            // folder.
            DirApp = Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail;
            DirSys = DirApp + @"\sys";
            DirDoc = DirApp + @"\doc";
            FicDoc = DirDoc + @"\" + sNomAppli.ToLower() + ".pdf";
            FicIni = DirApp + @"\" + sNomAppli.ToLower() + ".ini";
            // Reading sDirSys here throws if the sys folder is missing, so construction fails
            // before the other paths are set.
            FicSig = sDirSys + @"\" + sNomAppli.ToLower() + ".sig";
            DirWks = DirApp + @"\wks";
            DirCtl = DirWks + @"\ctl";
            DirMnf = DirWks + @"\mnf";
            DirLog = DirApp + @"\log";
            DirTab = DirApp + @"\tables\";
            DirExp = DirApp + @"\export";
            DirSauv = Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireSauvegarde;
            DirRef = DirSys + @"\ref";
            DirBd = DirSys + @"\bd";
            FicBd = DirBd + @"\" + sNomAppli.ToLower() + ".mdb";

            // A signature file in a sys folder beside the executable takes precedence, but only
            // when that file exists.
            string sNewFicSig = fiAppli.DirectoryName + @"\sys\" + sNomAppli.ToLower() + ".sig";
            if (!sNewFicSig.Equals(FicSig))
            {
                if (File.Exists(sNewFicSig))
                {
                    FicSig = sNewFicSig;
                }
            }
		}

        #region propriétés de l'objet
		/// <summary>
		/// Renvoie le répertoire principal de l'application (par exemple C:\commun\ELAB)
		/// </summary>
		public string sDirApp
		{
			get{return this.DirApp;}
		}

		/// <summary>
		/// Renvoie le répertoire contenant l'application (par exemple D:\commun\ELAB\ELAB.exe , renvoie D:\commun\ELAB)
		/// </summary>
		public string sDirExe
		{
			get{return this.DirExe;}
		}

        /// <summary>
        /// Renvoie le repertoire contenant les sauvegardes des dossiers traités en mode expert
        /// </summary>
        public string sDirSauv
        {
            get
            {
                // The backup folder is created on first access; all the folder properties that
                // create on demand can throw if the path cannot be created.
                if (!Directory.Exists(this.DirSauv))
                    Directory.CreateDirectory(this.DirSauv);
                return this.DirSauv;
            }
        }

        /// <summary>
        /// Renvoie le repertoire contenant les fichiers exportés de l'application
        /// </summary>
        public string sDirExp
        {
            get
            {
                if (!Directory.Exists(this.DirExp))
                    Directory.CreateDirectory(this.DirExp);
                return this.DirExp;
            }
        }

		/// <summary>
		/// Renvoie le repertoire de travail de l'application
		/// </summary>
		public string sDirWks
		{
			get
			{
				if(!Directory.Exists(this.DirWks)) Directory.CreateDirectory(this.DirWks);
				return DirWks;
			}
		}

        /// <summary>
        /// Renvoie le répertoire contenant les backups en entrée du hostschk
        /// </summary>
        public string sDirSauvIn
        {
            get
            {
                // sDirWks is read each time, which also creates the wks folder if needed.
                if (!Directory.Exists(this.sDirWks + @"\sauvin"))
                    Directory.CreateDirectory(this.sDirWks + @"\sauvin");
                return this.sDirWks + @"\sauvin";
            }
        }

        /// <summary>
        /// Renvoie le répertoire contenant les backups en sortie du hostschk
        /// </summary>
        public string sDirSauvOut
        {
            get
            {
                if (!Directory.Exists(this.sDirWks + @"\sauvout"))
                    Directory.CreateDirectory(this.sDirWks + @"\sauvout");
                return this.sDirWks + @"\sauvout";
            }
        }

		/// <summary>
		/// Renvoie le repertoire de travail des fichiers CTL
		/// </summary>
		public string sDirCtl
		{
			get
			{
				if(!Directory.Exists(this.DirCtl)) Directory.CreateDirectory(this.DirCtl);
				return DirCtl;
			}
		}

		/// <summary>
		/// Renvoie le repertoire de travail des fichiers MNF
		/// </summary>
		public string sDirMnf
		{
			get
			{
				if(!Directory.Exists(this.DirMnf)) Directory.CreateDirectory(this.DirMnf);
				return DirMnf;
			}
		}

		/// <summary>
		/// Renvoie le répertoire et nom du fichier doc de l'application
		/// Lance une exception si le fichier est absent
		/// </summary>
		public string sFicDoc
		{
			get
			{
				// The file getters below throw OException when the file is absent instead of
				// returning a path that does not exist.
				if(!File.Exists(this.FicDoc)) 
					throw new OException("Manuel de documentation absent");
				return FicDoc;
			}
		}

		/// <summary>
		/// Renvoie le répertoire et nom du fichier de base de données de l'application
		/// Lance une exception si le fichier est absent
		/// </summary>
		public string sFicBd
		{
			get
			{
				if(!File.Exists(this.FicBd)) 
					throw new OException("Base de donnée absente : " + this.FicBd);
				return FicBd;
			}
		}
        
        /// <summary>
        /// Renvoie le répertoire et nom du fichier ini de l'application
        /// Si le fichier n'existe pas et bien il se creera à la sortie de l'application
        /// </summary>
        public string sFicIni
        {
            get{return this.FicIni;}
        }

		/// <summary>
		/// Renvoie le répertoire et nom du fichier exe SIG
		/// Lance une exception si le fichier est absent
		/// </summary>
		public string sFicSig
		{
			get
			{
				if(!File.Exists(this.FicSig)) 
					throw new OException("Fichier de configuration absent : " + this.FicSig);
				return FicSig;
			}
		}

		/// <summary>
		/// Renvoie le repertoire de système de l'application
		/// Lance une exception si le fichier est absent
		/// </summary>
		public string sDirSys
		{
			get
			{
				// Unlike the working folders, the installation folders are never created; their
				// absence is reported as an incomplete installation.
				if(!Directory.Exists(this.DirSys)) 
                    throw new OException("INSTALLATION INCOMPLETE: dossier SYS manquant");
				return DirSys;
			}
		}

		/// <summary>
		/// Renvoie le répertoire d'implantation des tables de l'appli
		/// Lance une exception si le répertoire est absent
		/// </summary>
		public string sDirTab
		{
			get
			{
				if(!Directory.Exists(this.DirTab)) 
					throw new OException("INSTALLATION INCOMPLETE: dossier TABLES manquant");
				return DirTab;
			}
		}

		/// <summary>
		/// Renvoie le répertoire d'implantation des fichiers de références de l'appli
		/// Lance une exception si le répertoire est absent
		/// </summary>
		public string sDirRef
		{
			get
			{
				if(!Directory.Exists(this.DirRef)) 
					throw new OException("INSTALLATION INCOMPLETE: dossier REF manquant");
				return DirRef;
			}
		}

		/// <summary>
		/// Renvoie le répertoire d'implantation des Bases de Données de l'appli
		/// Lance une exception si le répertoire est absent
		/// </summary>
		public string sDirBd
		{
			get
			{
				if(!Directory.Exists(this.DirBd)) 
					throw new OException("INSTALLATION INCOMPLETE: dossier BD manquant");
				return DirBd;
			}
		}

        /// <summary>
        /// Renvoie le répertoire d'implantation des fichiers de log
        /// </summary>
        public string sDirLog
        {
            get
            {
                if (!Directory.Exists(this.DirLog)) Directory.CreateDirectory(this.DirLog);
                return DirLog;
            }
        }

        public string sFicUMSvg
        {
            get
            {
                // The path is rebuilt on each read, so it follows any change to DirApp.
                this.FicUMSvg = this.sDirApp + @"\SvgUM_SSR.txt";
                return this.FicUMSvg;
            }
        }

        public string sFicUMSvgMnf
        {
            get
            {
                this.FicUMSvgMnf = this.sDirApp + @"\SvgUM_SSR.mnf";
                return this.FicUMSvgMnf;
            }
        }
		#endregion

        #region méthodes de l'objet
		/// <summary>
        /// Methode de vidage des dossiers refreshs
		/// </summary>
		public void RefreshDossiers()
		{
			// Log and export folders are emptied first, then the temporary folders.
			VideDossier(this.sDirLog,"*.*");
			VideDossier(this.sDirExp,"*.*");
			DeleteDossiers();
		}
		/// <summary>
        /// Methode de vidage des des dossiers temporaires
		/// </summary>
		public void DeleteDossiers()
		{
			VideDossier(this.sDirCtl,"*.*");
			// Only files at the top of wks are removed; the ctl and mnf subfolders are emptied
			// separately.
			VideDossier(this.sDirWks,"*.*");
			VideDossier(this.sDirMnf,"*.*");
            // The sauvin and sauvout getters create these folders just before deleting them, so
            // deletion never fails on a missing folder.
            System.IO.Directory.Delete(this.sDirSauvIn, true);
            System.IO.Directory.Delete(this.sDirSauvOut, true);
		}

		/// <summary>
		/// Méthode de vérification de l'installation et si besoin lance une exception
		/// </summary>
		public void VerifDossiers()
		{
			DirectoryInfo	diRef	= new DirectoryInfo(this.sDirRef);
			// At least three .sch files are required in the ref folder.
			if(diRef.GetFiles("*.sch").Length < 3)
            {
				throw new OException("INSTALLATION INCOMPLETE: fichier SCH manquant");
            }
			DirectoryInfo	diSys	= new DirectoryInfo(this.sDirSys);
			if(diSys.GetFiles("*.sig").Length < 1)
            {
				throw new OException("INSTALLATION INCOMPLETE: fichier SIG manquant");
            }
			DirectoryInfo	diBd	= new DirectoryInfo(this.sDirBd);
			if(diBd.GetFiles("*.mdb").Length < 1)
            {
				throw new OException("INSTALLATION INCOMPLETE: fichier MDB manquant");
            }
		}

		/// <summary>
		/// Méthode de vidage d'un dossier
		/// </summary>
		private void VideDossier(string sNomRep, string sGlob)
		{
			DirectoryInfo 	diDir	= new DirectoryInfo(sNomRep);
			// GetFiles runs outside the try, so a missing folder throws to the caller rather than
			// showing the warning.
			FileInfo[] 		fi		= diDir.GetFiles(sGlob);

			try
			{
				// Deletion stops at the first failure; the remaining files are left in place.
				foreach(FileInfo f in fi)
					f.Delete();
			}
			catch
			{
                MessageBox.Show("Erreur dans la suppression des fichiers du dossier "+diDir.Name, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

        /// <summary>
        /// Renvoie le nom du logiciel
        /// </summary>
        public string RenvoiNomLogiciel()
        {
            // AppSettings["nom_appli"] must be present; the constructor calls ToLower on it and
            // throws on null.
            return System.Configuration.ConfigurationSettings.AppSettings["nom_appli"];
        }

        public string RenvoiVersionLogiciel()
        {
            return System.Configuration.ConfigurationSettings.AppSettings["version"];
        }

        public void VerifSig(string sSgnACmp)
        {
            string s = "";
            XmlTextReader xrSignature = new XmlTextReader(this.sFicSig);
            // Disabling the resolver stops external entities and DTDs from being fetched while
            // reading the signature file.
            xrSignature.XmlResolver = null;
            try
            {
                while (xrSignature.Read())
                {
                    // If the element appears more than once, the last signature attribute wins; if it
                    // is missing, s stays empty.
                    if (xrSignature.Name == this.RenvoiNomLogiciel().ToLower() && xrSignature.NodeType == XmlNodeType.Element)
                    {
                        s = xrSignature.GetAttribute("signature");
                    }
                }
            }
            finally
            {
                xrSignature.Close();
            }

            // The comparison is exact and case-sensitive.
            if (s != sSgnACmp)
            {
                throw new OException("CONFIGURATION :" + Environment.NewLine + "Signature de l'application incorrecte, veuillez reeffectuer la mise à jour");
            }
        }

        #endregion

        #region destructeur
        /// <summary>
        /// Only the path fields are cleared; the object holds no unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.DirApp = null;
            this.DirSys = null;
            this.DirWks = null;
            this.DirMnf = null;
            this.DirDoc = null;
            this.FicDoc = null;
            this.DirLog = null;
            this.DirExp = null;
            this.DirSauv = null;
            this.DirCtl = null;
        }

        #endregion

    }
}
