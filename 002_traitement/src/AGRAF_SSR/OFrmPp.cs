/*
 * Main window of a desktop tool that takes RHS and RSF files, plus optional HOSP-FACT, UM and
 * medication files, for a chosen year and period, runs a processing chain over them, then offers
 * reports, export and sending. The constructor prepares the working folder and configuration, and
 * Pp_Load restores saved choices into the controls. btLant_Click checks the inputs, stores them
 * through OGstTt, drives a fresh Traitement_AgrafSSR through UM management, processing, save and
 * export, then copies its report paths into fields. GestionLog and the menu handlers read those
 * paths, while bTtOK and sFicExport decide what export and sending work on.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Text;
using UtilPOP;
using commun;
using Quatevia.Commun.ParametrageRepertoire;
using System.Diagnostics;
using Quatevia.ePOP3;
using Quatevia.ePOP3.Interface.Client;
using Quatevia.Windows.Forms;
using configuration;
using traitement;
using System.Linq;
namespace AGRAF_SSR
{
	/// <summary>
	/// Description résumée de Pp.
	/// </summary>
	public class OFrmPp : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btEnvoiEPop;
		private System.Windows.Forms.Label lbPeriode;
		private System.Windows.Forms.ComboBox cbAnnee;
		private System.Windows.Forms.ComboBox cbPeriode;
		private System.Windows.Forms.Button btExp;
		private System.Windows.Forms.Button btRet;
		private System.Windows.Forms.Button btLant;
		private System.Windows.Forms.Label lbPathRsf;
		private System.Windows.Forms.Label lbPathRhs;
		private System.Windows.Forms.TextBox ztPathRhs;
		private System.Windows.Forms.Label lbPathHosp;
		private System.Windows.Forms.TextBox ztPathHosp;
		/// <summary>
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Reads and writes named settings (Annee, Periode, PeriodeLib, Finess, file paths,
		/// medication options) and fills the year and period combo boxes; created in the
		/// constructor with OCnfTt attached and disposed in Dispose.
		/// </summary>
		private configuration.OGestionInterface OGstTt;
		private System.Windows.Forms.OpenFileDialog oFileDlg;
		/// <summary>
		/// Gives the folders used (install, tables, references, logs, documentation) and the
		/// software name and version; the same instance is handed to OGstTt, to each processing
		/// object, to the UM loader and to the report builder.
		/// </summary>
		private configuration.OConfig OCnfTt;
		private System.Windows.Forms.TextBox ztPathRsf;
		private System.Windows.Forms.FolderBrowserDialog fbdDialog;
		private System.Windows.Forms.MainMenu mPp;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem miApps;
		private System.Windows.Forms.MenuItem miManuel;
		private System.Windows.Forms.MenuItem miPrlRSF;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem miAnoRHS;
		private System.Windows.Forms.MenuItem miCtlFct;
		private System.Windows.Forms.MenuItem miDifGrp;
		/// <summary>
		/// Replaced by a new instance at each launch and disposed at the end of it, so between runs
		/// only the values copied out of it into this form's fields remain usable.
		/// </summary>
		private traitement.Traitement_AgrafSSR OTt;
		private System.Windows.Forms.MenuItem miSeqErr;
		private System.Windows.Forms.StatusBar sbEtTt;
		/// <summary>
		/// Copied from the processing object after each launch attempt; btExp_Click refuses to
		/// export while it is false.
		/// </summary>
		private bool bTtOK;
		private System.Windows.Forms.MenuItem miSeqErrLog;
		private System.Windows.Forms.MenuItem miSeqErrExploit;
		private System.Windows.Forms.MenuItem mniLogChain;
		private System.Windows.Forms.MenuItem mniLogCtlNumSej;
		private System.Windows.Forms.MenuItem miCtlRHS;
		private System.Windows.Forms.MenuItem mniPrlRHS;
		private System.Windows.Forms.MenuItem miHPF;
		private System.Windows.Forms.MenuItem mniCtlHPF;
		private System.Windows.Forms.MenuItem mniCtlHPFLog;
		private System.Windows.Forms.MenuItem mniCtlHPFErr;
		private System.Windows.Forms.MenuItem miFmtErrHPF;
		private System.Windows.Forms.MenuItem miFmtCtlHPF;
		private System.Windows.Forms.MenuItem miFmtHPF;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItemParamRep;
		private System.Windows.Forms.MenuItem menuItemExportParam;
		private System.Windows.Forms.MenuItem menuItemImportParam;
		/// <summary>
		/// Loaded from file on the first send only and reused afterwards; the user name and
		/// password on it are overwritten at each send.
		/// </summary>
		private EPOPClientConfiguration _OCnfEpmsi;
		private MenuItem mniVisuHTML;
		/// <summary>
		/// Expanded heights of the form, the option box and the FICHCOMP group, captured once in
		/// Pp_Load; xpGroupBox1_StateChanged subtracts oriHeightXPBox on collapse and restores
		/// these values on expand.
		/// </summary>
		private int oriHeight;
		private int oriHeightXPBox;
		private int oriHeightGbFICHCOMP;
		/// <summary>
		/// General report; GestionLog clears and refills it after each launch, and
		/// mniVisuHTML_Click displays its sLogTraitXML.
		/// </summary>
		private traitement.rapport.OLog OLogCurr;
		private String sFiness = String.Empty;
		private String sSignAppli = String.Empty;
		/// <summary>
		/// Computed in Pp_Load from the processing object and only passed on to the About dialog.
		/// </summary>
		private String sSignFINESS_ref = String.Empty;
		/// <summary>
		/// Report paths from the last launch, copied from the processing object in btLant_Click's
		/// finally block; they stay empty before any launch, so File.Exists fails and each menu
		/// handler reports that the report was not produced.
		/// </summary>
		private String sLogPrlSej = String.Empty;
		private String sLogErrPrlSej = String.Empty;
		private String sLogPrlFct = String.Empty;
		private String sLogPrlHpf = String.Empty;
		private String sLogPrlErrHpf = String.Empty;
		private String sLogAnoSej = String.Empty;
		private String sLogChn = String.Empty;
		private String sLogCtlNumSej = String.Empty;
		private String sLogCtlFct = String.Empty;
		private String sLogCtrlUM = String.Empty;
		private String sLogCtrlUMEXPLOIT = String.Empty;
		private String sLogSuiteRhs = String.Empty;
		private String sLogSuiteRhsExploit = String.Empty;
		private String sLogDifGrp = String.Empty;
		private String sLogCtlHpf = String.Empty;
		private String sLogCtlHpfErr = String.Empty;
		/// <summary>
		/// Export file of the last launch; both btExp_Click and btEnvoiEPop_Click put it into a
		/// Basket.
		/// </summary>
		private String sFicExport = String.Empty;
		/// <summary>
		/// Computed in Pp_Load over the application file list, checked with VerifSig, then given to
		/// each processing object and to the About dialog.
		/// </summary>
		private String sSignature = String.Empty;
		/// <summary>
		/// Computed in Pp_Load over the smaller table list and given to each processing object.
		/// </summary>
		private String sSignatureCNAM = String.Empty;
		private String sLogXML = String.Empty;
		private System.Windows.Forms.MenuItem mniVisuTEXT;
		private System.Windows.Forms.TextBox tbFicImportUM;
		private System.Windows.Forms.Label lbFicImportUM;
		/// <summary>
		/// Created in the constructor and cleared at the start of each processing stage.
		/// </summary>
		private System.Collections.Generic.List<traitement.GestionUM.UM> LstUMEntreeDatagrid;
		private System.Windows.Forms.GroupBox gbFICHCOMP;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button bFicMEDATU;
		private System.Windows.Forms.Button bCLearFicMEDATU;
		private System.Windows.Forms.Label lbFicMEDATU;
		private System.Windows.Forms.TextBox tbficMEDATU;
		private System.Windows.Forms.Label lbFicMED;
		private System.Windows.Forms.Button bClearFIcMed;
		private System.Windows.Forms.TextBox tbFicMED;
		private System.Windows.Forms.Button bFicMED;
		private XPGroupBox xpGroupBox1;
		private System.Windows.Forms.RadioButton rbMEDATU_DeuxFic;
		private System.Windows.Forms.RadioButton rbMEDATU_UnFic;
		private System.Windows.Forms.RadioButton rbMED;
		private System.Windows.Forms.ToolTip ttFrmPp;
		private System.Windows.Forms.Button bFicRHS;
		private System.Windows.Forms.Button btClearRHS;
		private System.Windows.Forms.Button btPathRsf;
		private System.Windows.Forms.Button btClearRSF;
		private System.Windows.Forms.Button btClearHosp;
		private System.Windows.Forms.Button btPathHosp;
		private System.Windows.Forms.Button bFicImportUM;
		private System.Windows.Forms.Button bClearImportUM;
		private Panel panel2;
		/// <summary>
		/// Set when the user picks a UM import file, so the next launch opens the UM dialog; the
		/// launch resets it when it opens that dialog.
		/// </summary>
		private bool ModifFichierEnt;

		/// <summary>
		/// Copies of the path boxes; the medication and UM copies are taken again from their boxes
		/// at launch, and those copies are what gets stored and passed to processing.
		/// </summary>
		private string sFicRHS = String.Empty;
		private string sFicRSF = String.Empty;
		private string sFicHOSP = String.Empty;
		private string sFicMED = String.Empty;
		private string sFicMEDATU = String.Empty;
		private string sFicUM = String.Empty;
		/// <summary>
		/// While true the next launch opens the UM dialog; every launch sets it back to true when
		/// it ends.
		/// </summary>
		private bool TraitementInitial = true;

		[System.Diagnostics.DebuggerNonUserCode]
		public OFrmPp()
		{
			// Any failure below is shown in a message box and the form still opens; Dispose allows
			// OGstTt and OCnfTt to be null if their creation was never reached.
			try
			{
				// Created before any step that can throw, so GestionLog and mniVisuHTML_Click
				// always have a report object.
				this.OLogCurr = new traitement.rapport.OLog();

				// This startup cursor stays until Pp_Load sets the default cursor at its end.
				this.Cursor = Cursors.AppStarting;
				//
				// Requis pour la prise en charge du Concepteur Windows Forms
				//
				InitializeComponent();

				// The folder settings window opens when the working folder is unset, when the
				// AfficheParam setting asks for it, or when the folder or any of its sys, tables
				// and doc subfolders is missing. menuItemParamRep_Click shows that window with
				// Show, not ShowDialog, so construction carries on without waiting for the user.
				if (Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail == String.Empty 
					|| Properties.Settings.Default.AfficheParam
					|| !Directory.Exists(
						Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail )

					|| !Directory.Exists( Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail + "\\sys" )
					|| !Directory.Exists( Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail + "\\tables" )
					|| !Directory.Exists( Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail + "\\doc" ) ) 
				{
					menuItemParamRep_Click(this, null);

				}

				// The executable's folder is the source from which the sys, tables and doc folders
				// are copied below.
				FileInfo fiEvaluationAssembly = new FileInfo( Application.ExecutablePath );

				// If the working folder still does not exist, the folder under the user's roaming
				// application data is used; the files are copied before the configuration is read.
				if ( !Directory.Exists( Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail ) )
				{
					Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail 
						= Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + "\\QUATEVIA\\AGRAF_SSR";
				}


				// Runs at every start, so the working copies of sys, tables and doc are replaced
				// by the install folder's contents each time, and edits made to those copies do
				// not survive a restart.
				CopierRefVersNouveauRepertoire( fiEvaluationAssembly.DirectoryName, Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.RepertoireTravail );

				//Gestion configuration
				OCnfTt = new OConfig( Application.ExecutablePath );
				// The version reported by the configuration is written to the user settings and
				// saved at every start.
				Properties.Settings.Default.Version = OCnfTt.RenvoiVersionLogiciel();
				Properties.Settings.Default.Save();


				// OGstTt gets the same configuration object, so settings and folders come from one
				// source.
				OGstTt = new configuration.OGestionInterface();
				OGstTt.OConfCurr = OCnfTt;

				LstUMEntreeDatagrid = new List<traitement.GestionUM.UM>();

				this.BackColor=OGstTt.RecupBackGrdCfg();

			}
			catch (Exception uex)
			{
				MessageBox.Show( "AGRAF-SSR" + Environment.NewLine +  uex.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

		}

		/// <summary>
		/// Takes the install folder and the working folder; a subfolder missing from the install
		/// folder leaves the working copy as it is.
		/// </summary>
		public void CopierRefVersNouveauRepertoire(string RepExe, string RepProfile)
		{
			try
			{
 				// Each folder in the profile is deleted and copied again from the install folder
 				// only when the install folder has that subfolder.
 				if ( Directory.Exists( RepExe + "\\sys" ) ) {
					if ( Directory.Exists( RepProfile + "\\sys" ) )
						Directory.Delete( RepProfile + "\\sys", true );
					Directory.CreateDirectory( RepProfile + "\\sys" );
					ParamRepertoire.CopierVersRepertoire( RepExe + "\\sys", 
						RepProfile + "\\sys" );
				}

				if ( Directory.Exists( RepExe + "\\tables" ) ) {
					if ( Directory.Exists( RepProfile + "\\tables" ) )
						Directory.Delete( RepProfile + "\\tables", true );
					Directory.CreateDirectory( RepProfile + "\\tables" );
					ParamRepertoire.CopierVersRepertoire( RepExe + "\\tables", 
						RepProfile + "\\tables" );
					// The tables are copied a second time straight into the working folder root,
					// so they exist both there and under tables.
					ParamRepertoire.CopierVersRepertoire( RepExe + "\\tables", 
						RepProfile );
				}

				if ( Directory.Exists( RepExe + "\\doc" ) ) {
					if ( Directory.Exists( RepProfile + "\\doc" ) )
						Directory.Delete( RepProfile + "\\doc", true );
					Directory.CreateDirectory( RepProfile + "\\doc" );
					ParamRepertoire.CopierVersRepertoire( RepExe + "\\doc", 
						RepProfile + "\\doc" );
				}
			}
            catch (Exception uex)
            {
				throw uex;
            }
		}
		
		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		/// 
		[System.Diagnostics.DebuggerNonUserCode]
		protected override void Dispose( bool disposing )
		{
			// OGstTt and OCnfTt are disposed before the designer components; they stay null when
			// the constructor failed before their creation.
			if ( OGstTt != null )
				OGstTt.Dispose();
			// Only the designer container is limited to the disposing case; the two objects above
			// are disposed in both cases.
			if ( OCnfTt != null )
				OCnfTt.Dispose();
			
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Code généré par le Concepteur Windows Form
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( OFrmPp ) );
			this.btEnvoiEPop = new System.Windows.Forms.Button();
			this.lbPeriode = new System.Windows.Forms.Label();
			this.cbAnnee = new System.Windows.Forms.ComboBox();
			this.cbPeriode = new System.Windows.Forms.ComboBox();
			this.ztPathRsf = new System.Windows.Forms.TextBox();
			this.btExp = new System.Windows.Forms.Button();
			this.btRet = new System.Windows.Forms.Button();
			this.btLant = new System.Windows.Forms.Button();
			this.lbPathRsf = new System.Windows.Forms.Label();
			this.lbPathRhs = new System.Windows.Forms.Label();
			this.ztPathRhs = new System.Windows.Forms.TextBox();
			this.lbPathHosp = new System.Windows.Forms.Label();
			this.ztPathHosp = new System.Windows.Forms.TextBox();
			this.oFileDlg = new System.Windows.Forms.OpenFileDialog();
			this.fbdDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.mPp = new System.Windows.Forms.MainMenu( this.components );
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miCtlRHS = new System.Windows.Forms.MenuItem();
			this.mniPrlRHS = new System.Windows.Forms.MenuItem();
			this.mniLogCtlNumSej = new System.Windows.Forms.MenuItem();
			this.miPrlRSF = new System.Windows.Forms.MenuItem();
			this.miHPF = new System.Windows.Forms.MenuItem();
			this.miFmtCtlHPF = new System.Windows.Forms.MenuItem();
			this.miFmtHPF = new System.Windows.Forms.MenuItem();
			this.miFmtErrHPF = new System.Windows.Forms.MenuItem();
			this.mniCtlHPF = new System.Windows.Forms.MenuItem();
			this.mniCtlHPFLog = new System.Windows.Forms.MenuItem();
			this.mniCtlHPFErr = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.miAnoRHS = new System.Windows.Forms.MenuItem();
			this.miSeqErr = new System.Windows.Forms.MenuItem();
			this.miSeqErrLog = new System.Windows.Forms.MenuItem();
			this.miSeqErrExploit = new System.Windows.Forms.MenuItem();
			this.miDifGrp = new System.Windows.Forms.MenuItem();
			this.mniLogChain = new System.Windows.Forms.MenuItem();
			this.miCtlFct = new System.Windows.Forms.MenuItem();
			this.mniVisuHTML = new System.Windows.Forms.MenuItem();
			this.mniVisuTEXT = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItemParamRep = new System.Windows.Forms.MenuItem();
			this.menuItemExportParam = new System.Windows.Forms.MenuItem();
			this.menuItemImportParam = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.miApps = new System.Windows.Forms.MenuItem();
			this.miManuel = new System.Windows.Forms.MenuItem();
			this.sbEtTt = new System.Windows.Forms.StatusBar();
			this.tbFicImportUM = new System.Windows.Forms.TextBox();
			this.lbFicImportUM = new System.Windows.Forms.Label();
			this.gbFICHCOMP = new System.Windows.Forms.GroupBox();
			this.xpGroupBox1 = new Quatevia.Windows.Forms.XPGroupBox();
			this.rbMEDATU_DeuxFic = new System.Windows.Forms.RadioButton();
			this.rbMEDATU_UnFic = new System.Windows.Forms.RadioButton();
			this.rbMED = new System.Windows.Forms.RadioButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.bFicMEDATU = new System.Windows.Forms.Button();
			this.bCLearFicMEDATU = new System.Windows.Forms.Button();
			this.lbFicMEDATU = new System.Windows.Forms.Label();
			this.tbficMEDATU = new System.Windows.Forms.TextBox();
			this.lbFicMED = new System.Windows.Forms.Label();
			this.bClearFIcMed = new System.Windows.Forms.Button();
			this.tbFicMED = new System.Windows.Forms.TextBox();
			this.bFicMED = new System.Windows.Forms.Button();
			this.ttFrmPp = new System.Windows.Forms.ToolTip( this.components );
			this.bFicRHS = new System.Windows.Forms.Button();
			this.btClearRHS = new System.Windows.Forms.Button();
			this.btPathRsf = new System.Windows.Forms.Button();
			this.btClearRSF = new System.Windows.Forms.Button();
			this.btClearHosp = new System.Windows.Forms.Button();
			this.btPathHosp = new System.Windows.Forms.Button();
			this.bFicImportUM = new System.Windows.Forms.Button();
			this.bClearImportUM = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.gbFICHCOMP.SuspendLayout();
			this.xpGroupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// btEnvoiEPop
			// 
			this.btEnvoiEPop.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.btEnvoiEPop.Location = new System.Drawing.Point( 197, 35 );
			this.btEnvoiEPop.Name = "btEnvoiEPop";
			this.btEnvoiEPop.Size = new System.Drawing.Size( 138, 23 );
			this.btEnvoiEPop.TabIndex = 31;
			this.btEnvoiEPop.Text = "Envoi e-PMSI";
			this.btEnvoiEPop.Click += new System.EventHandler( this.btEnvoiEPop_Click );
			// 
			// lbPeriode
			// 
			this.lbPeriode.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.lbPeriode.Location = new System.Drawing.Point( 32, 10 );
			this.lbPeriode.Name = "lbPeriode";
			this.lbPeriode.Size = new System.Drawing.Size( 176, 23 );
			this.lbPeriode.TabIndex = 30;
			this.lbPeriode.Text = "Période de traitement :";
			// 
			// cbAnnee
			// 
			this.cbAnnee.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbAnnee.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.cbAnnee.Location = new System.Drawing.Point( 440, 10 );
			this.cbAnnee.Name = "cbAnnee";
			this.cbAnnee.Size = new System.Drawing.Size( 72, 23 );
			this.cbAnnee.TabIndex = 19;
			this.cbAnnee.SelectedIndexChanged += new System.EventHandler( this.cbAnnee_SelChangeComplet );
			// 
			// cbPeriode
			// 
			this.cbPeriode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPeriode.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.cbPeriode.Location = new System.Drawing.Point( 208, 10 );
			this.cbPeriode.Name = "cbPeriode";
			this.cbPeriode.Size = new System.Drawing.Size( 224, 23 );
			this.cbPeriode.TabIndex = 18;
			this.cbPeriode.SelectedIndexChanged += new System.EventHandler( this.cbPeriode_SelChangeComplet );
			// 
			// ztPathRsf
			// 
			this.ztPathRsf.Location = new System.Drawing.Point( 60, 107 );
			this.ztPathRsf.Name = "ztPathRsf";
			this.ztPathRsf.Size = new System.Drawing.Size( 416, 20 );
			this.ztPathRsf.TabIndex = 21;
			// 
			// btExp
			// 
			this.btExp.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.btExp.Location = new System.Drawing.Point( 219, 5 );
			this.btExp.Name = "btExp";
			this.btExp.Size = new System.Drawing.Size( 96, 24 );
			this.btExp.TabIndex = 23;
			this.btExp.Text = "Export";
			this.btExp.Click += new System.EventHandler( this.btExp_Click );
			// 
			// btRet
			// 
			this.btRet.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.btRet.Location = new System.Drawing.Point( 405, 5 );
			this.btRet.Name = "btRet";
			this.btRet.Size = new System.Drawing.Size( 96, 24 );
			this.btRet.TabIndex = 24;
			this.btRet.Text = "Quitter";
			this.btRet.Click += new System.EventHandler( this.btRet_Click );
			// 
			// btLant
			// 
			this.btLant.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.btLant.Location = new System.Drawing.Point( 25, 5 );
			this.btLant.Name = "btLant";
			this.btLant.Size = new System.Drawing.Size( 96, 24 );
			this.btLant.TabIndex = 22;
			this.btLant.Text = "Lancement";
			this.btLant.Click += new System.EventHandler( this.btLant_Click );
			// 
			// lbPathRsf
			// 
			this.lbPathRsf.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.lbPathRsf.Location = new System.Drawing.Point( 60, 83 );
			this.lbPathRsf.Name = "lbPathRsf";
			this.lbPathRsf.Size = new System.Drawing.Size( 344, 23 );
			this.lbPathRsf.TabIndex = 29;
			this.lbPathRsf.Text = "Nom du fichier de RSF :";
			// 
			// lbPathRhs
			// 
			this.lbPathRhs.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.lbPathRhs.Location = new System.Drawing.Point( 60, 37 );
			this.lbPathRhs.Name = "lbPathRhs";
			this.lbPathRhs.Size = new System.Drawing.Size( 344, 24 );
			this.lbPathRhs.TabIndex = 28;
			this.lbPathRhs.Text = "Nom du fichier de RHS :";
			// 
			// ztPathRhs
			// 
			this.ztPathRhs.Location = new System.Drawing.Point( 60, 61 );
			this.ztPathRhs.Name = "ztPathRhs";
			this.ztPathRhs.Size = new System.Drawing.Size( 416, 20 );
			this.ztPathRhs.TabIndex = 20;
			// 
			// lbPathHosp
			// 
			this.lbPathHosp.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.lbPathHosp.Location = new System.Drawing.Point( 60, 134 );
			this.lbPathHosp.Name = "lbPathHosp";
			this.lbPathHosp.Size = new System.Drawing.Size( 344, 23 );
			this.lbPathHosp.TabIndex = 34;
			this.lbPathHosp.Text = "Nom du fichier HOSP-FACT (facultatif) :";
			// 
			// ztPathHosp
			// 
			this.ztPathHosp.Location = new System.Drawing.Point( 60, 158 );
			this.ztPathHosp.Name = "ztPathHosp";
			this.ztPathHosp.Size = new System.Drawing.Size( 416, 20 );
			this.ztPathHosp.TabIndex = 32;
			// 
			// mPp
			// 
			this.mPp.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem4,
            this.menuItem2} );
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.miCtlRHS,
            this.miPrlRSF,
            this.miHPF,
            this.menuItem3,
            this.miAnoRHS,
            this.miSeqErr,
            this.miDifGrp,
            this.mniLogChain,
            this.miCtlFct,
            this.mniVisuHTML,
            this.mniVisuTEXT} );
			this.menuItem1.Text = "Visualisation";
			// 
			// miCtlRHS
			// 
			this.miCtlRHS.Index = 0;
			this.miCtlRHS.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.mniPrlRHS,
            this.mniLogCtlNumSej} );
			this.miCtlRHS.Text = "Contrôles sur le fichier de RHS";
			// 
			// mniPrlRHS
			// 
			this.mniPrlRHS.Index = 0;
			this.mniPrlRHS.Text = "Contrôle préalable des RHS";
			this.mniPrlRHS.Click += new System.EventHandler( this.mniPrlRHS_Click );
			// 
			// mniLogCtlNumSej
			// 
			this.mniLogCtlNumSej.Index = 1;
			this.mniLogCtlNumSej.Text = "Contrôle des N° de séjours";
			this.mniLogCtlNumSej.Click += new System.EventHandler( this.mniLogCtlNumSej_Click );
			// 
			// miPrlRSF
			// 
			this.miPrlRSF.Index = 1;
			this.miPrlRSF.Text = "Contrôle préalable des RSF";
			this.miPrlRSF.Click += new System.EventHandler( this.miPrlRSF_Click );
			// 
			// miHPF
			// 
			this.miHPF.Index = 2;
			this.miHPF.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.miFmtCtlHPF,
            this.mniCtlHPF} );
			this.miHPF.Text = "Contrôles sur le fichier HOSP-FACT";
			// 
			// miFmtCtlHPF
			// 
			this.miFmtCtlHPF.Index = 0;
			this.miFmtCtlHPF.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.miFmtHPF,
            this.miFmtErrHPF} );
			this.miFmtCtlHPF.Text = "Contrôle de format";
			// 
			// miFmtHPF
			// 
			this.miFmtHPF.Index = 0;
			this.miFmtHPF.Text = "Rapport";
			this.miFmtHPF.Click += new System.EventHandler( this.miFmtHPF_Click );
			// 
			// miFmtErrHPF
			// 
			this.miFmtErrHPF.Index = 1;
			this.miFmtErrHPF.Text = "Enregistrements en erreur";
			this.miFmtErrHPF.Click += new System.EventHandler( this.miFmtErrHPF_Click );
			// 
			// mniCtlHPF
			// 
			this.mniCtlHPF.Index = 1;
			this.mniCtlHPF.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.mniCtlHPFLog,
            this.mniCtlHPFErr} );
			this.mniCtlHPF.Text = "Contrôle du fichier HOSP-FACT";
			// 
			// mniCtlHPFLog
			// 
			this.mniCtlHPFLog.Index = 0;
			this.mniCtlHPFLog.Text = "Rapport";
			this.mniCtlHPFLog.Click += new System.EventHandler( this.mniCtlHPFLog_Click );
			// 
			// mniCtlHPFErr
			// 
			this.mniCtlHPFErr.Index = 1;
			this.mniCtlHPFErr.Text = "Dossiers en erreur";
			this.mniCtlHPFErr.Click += new System.EventHandler( this.mniCtlHPFErr_Click );
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 3;
			this.menuItem3.Text = "-";
			// 
			// miAnoRHS
			// 
			this.miAnoRHS.Index = 4;
			this.miAnoRHS.Text = "Compte-rendu d\'anonymisation de RHS";
			this.miAnoRHS.Click += new System.EventHandler( this.miAnoRHS_Click );
			// 
			// miSeqErr
			// 
			this.miSeqErr.Index = 5;
			this.miSeqErr.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.miSeqErrLog,
            this.miSeqErrExploit} );
			this.miSeqErr.Text = "Erreur sur les séquences des RHS";
			// 
			// miSeqErrLog
			// 
			this.miSeqErrLog.Index = 0;
			this.miSeqErrLog.Text = "Rapport";
			this.miSeqErrLog.Click += new System.EventHandler( this.miSeqErrLog_Click );
			// 
			// miSeqErrExploit
			// 
			this.miSeqErrExploit.Index = 1;
			this.miSeqErrExploit.Text = "Fichier d\'erreur exploitable";
			this.miSeqErrExploit.Click += new System.EventHandler( this.miSeqErrExploit_Click );
			// 
			// miDifGrp
			// 
			this.miDifGrp.Index = 6;
			this.miDifGrp.Text = "Différences de goupage";
			this.miDifGrp.Click += new System.EventHandler( this.miDifGrp_Click );
			// 
			// mniLogChain
			// 
			this.mniLogChain.Index = 7;
			this.mniLogChain.Text = "Compte-rendu de chaînage";
			this.mniLogChain.Click += new System.EventHandler( this.mniLogChain_Click );
			// 
			// miCtlFct
			// 
			this.miCtlFct.Index = 8;
			this.miCtlFct.Text = "Contrôle sur RSF";
			this.miCtlFct.Click += new System.EventHandler( this.miCtlFct_Click );
			// 
			// mniVisuHTML
			// 
			this.mniVisuHTML.Index = 9;
			this.mniVisuHTML.Text = "Rapport général";
			this.mniVisuHTML.Click += new System.EventHandler( this.mniVisuHTML_Click );
			// 
			// mniVisuTEXT
			// 
			this.mniVisuTEXT.Index = 10;
			this.mniVisuTEXT.Text = "Rapports au format TXT";
			this.mniVisuTEXT.Click += new System.EventHandler( this.mniVisuTEXT_Click );
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 1;
			this.menuItem4.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.menuItemParamRep,
            this.menuItemExportParam,
            this.menuItemImportParam} );
			this.menuItem4.Text = "Paramètres";
			// 
			// menuItemParamRep
			// 
			this.menuItemParamRep.Index = 0;
			this.menuItemParamRep.Text = "Paramétrage des répertoires";
			this.menuItemParamRep.Click += new System.EventHandler( this.menuItemParamRep_Click );
			// 
			// menuItemExportParam
			// 
			this.menuItemExportParam.Index = 1;
			this.menuItemExportParam.Text = "Exporter le paramétrage utilisateur";
			this.menuItemExportParam.Click += new System.EventHandler( this.menuItemExportParam_Click );
			// 
			// menuItemImportParam
			// 
			this.menuItemImportParam.Index = 2;
			this.menuItemImportParam.Text = "Importer un paramétrage utilisateur";
			this.menuItemImportParam.Click += new System.EventHandler( this.menuItemImportParam_Click );
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 2;
			this.menuItem2.MenuItems.AddRange( new System.Windows.Forms.MenuItem[] {
            this.miApps,
            this.miManuel} );
			this.menuItem2.Text = "Aide";
			// 
			// miApps
			// 
			this.miApps.Index = 0;
			this.miApps.Text = "A propos de";
			this.miApps.Click += new System.EventHandler( this.miApps_Click );
			// 
			// miManuel
			// 
			this.miManuel.Index = 1;
			this.miManuel.Text = "Manuel d\'utilisation";
			this.miManuel.Click += new System.EventHandler( this.miManuel_Click );
			// 
			// sbEtTt
			// 
			this.sbEtTt.Font = new System.Drawing.Font( "Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.sbEtTt.Location = new System.Drawing.Point( 0, 480 );
			this.sbEtTt.Name = "sbEtTt";
			this.sbEtTt.Size = new System.Drawing.Size( 552, 27 );
			this.sbEtTt.TabIndex = 35;
			// 
			// tbFicImportUM
			// 
			this.tbFicImportUM.Location = new System.Drawing.Point( 60, 204 );
			this.tbFicImportUM.Name = "tbFicImportUM";
			this.tbFicImportUM.Size = new System.Drawing.Size( 416, 20 );
			this.tbFicImportUM.TabIndex = 32;
			// 
			// lbFicImportUM
			// 
			this.lbFicImportUM.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.lbFicImportUM.Location = new System.Drawing.Point( 60, 180 );
			this.lbFicImportUM.Name = "lbFicImportUM";
			this.lbFicImportUM.Size = new System.Drawing.Size( 344, 23 );
			this.lbFicImportUM.TabIndex = 34;
			this.lbFicImportUM.Text = "Fichier d\'importation des UM (facultatif):";
			// 
			// gbFICHCOMP
			// 
			this.gbFICHCOMP.Controls.Add( this.xpGroupBox1 );
			this.gbFICHCOMP.Controls.Add( this.panel1 );
			this.gbFICHCOMP.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.gbFICHCOMP.Location = new System.Drawing.Point( 12, 227 );
			this.gbFICHCOMP.Name = "gbFICHCOMP";
			this.gbFICHCOMP.Size = new System.Drawing.Size( 528, 196 );
			this.gbFICHCOMP.TabIndex = 39;
			this.gbFICHCOMP.TabStop = false;
			this.gbFICHCOMP.Text = "Fichiers FICHCOMP (facultatif)";
			// 
			// xpGroupBox1
			// 
			this.xpGroupBox1.CanCollapse = true;
			this.xpGroupBox1.Controls.Add( this.rbMEDATU_DeuxFic );
			this.xpGroupBox1.Controls.Add( this.rbMEDATU_UnFic );
			this.xpGroupBox1.Controls.Add( this.rbMED );
			this.xpGroupBox1.HeaderFont = new System.Drawing.Font( "Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.xpGroupBox1.Icon = null;
			this.xpGroupBox1.Location = new System.Drawing.Point( 0, 16 );
			this.xpGroupBox1.Name = "xpGroupBox1";
			this.xpGroupBox1.Size = new System.Drawing.Size( 527, 80 );
			this.xpGroupBox1.Status = Quatevia.Windows.Forms.XPGroupBox.GroupBoxState.Expanded;
			this.xpGroupBox1.TabIndex = 21;
			this.xpGroupBox1.TabStop = false;
			this.xpGroupBox1.Text = "Fermer Options";
			this.xpGroupBox1.StateChanged += new System.EventHandler( this.xpGroupBox1_StateChanged );
			// 
			// rbMEDATU_DeuxFic
			// 
			this.rbMEDATU_DeuxFic.AutoSize = true;
			this.rbMEDATU_DeuxFic.BackColor = System.Drawing.Color.Transparent;
			this.rbMEDATU_DeuxFic.Location = new System.Drawing.Point( 8, 55 );
			this.rbMEDATU_DeuxFic.Name = "rbMEDATU_DeuxFic";
			this.rbMEDATU_DeuxFic.Size = new System.Drawing.Size( 376, 19 );
			this.rbMEDATU_DeuxFic.TabIndex = 2;
			this.rbMEDATU_DeuxFic.Text = "J\'ai deux fichiers pour distinguer les deux types de médicaments";
			this.rbMEDATU_DeuxFic.UseVisualStyleBackColor = false;
			this.rbMEDATU_DeuxFic.CheckedChanged += new System.EventHandler( this.rbMEDATU_DeuxFic_CheckedChanged );
			// 
			// rbMEDATU_UnFic
			// 
			this.rbMEDATU_UnFic.AutoSize = true;
			this.rbMEDATU_UnFic.BackColor = System.Drawing.Color.Transparent;
			this.rbMEDATU_UnFic.Location = new System.Drawing.Point( 8, 40 );
			this.rbMEDATU_UnFic.Name = "rbMEDATU_UnFic";
			this.rbMEDATU_UnFic.Size = new System.Drawing.Size( 345, 19 );
			this.rbMEDATU_UnFic.TabIndex = 1;
			this.rbMEDATU_UnFic.Text = "Je déclare des médicaments ATU mais je n\'ai qu\'un fichier";
			this.rbMEDATU_UnFic.UseVisualStyleBackColor = false;
			this.rbMEDATU_UnFic.CheckedChanged += new System.EventHandler( this.rbMEDATU_UnFic_CheckedChanged );
			// 
			// rbMED
			// 
			this.rbMED.AutoSize = true;
			this.rbMED.BackColor = System.Drawing.Color.Transparent;
			this.rbMED.Location = new System.Drawing.Point( 8, 24 );
			this.rbMED.Name = "rbMED";
			this.rbMED.Size = new System.Drawing.Size( 243, 19 );
			this.rbMED.TabIndex = 0;
			this.rbMED.Text = "Je ne déclare pas de médicaments ATU";
			this.rbMED.UseVisualStyleBackColor = false;
			this.rbMED.CheckedChanged += new System.EventHandler( this.rbMED_CheckedChanged );
			// 
			// panel1
			// 
			this.panel1.Controls.Add( this.bFicMEDATU );
			this.panel1.Controls.Add( this.bCLearFicMEDATU );
			this.panel1.Controls.Add( this.lbFicMEDATU );
			this.panel1.Controls.Add( this.tbficMEDATU );
			this.panel1.Controls.Add( this.lbFicMED );
			this.panel1.Controls.Add( this.bClearFIcMed );
			this.panel1.Controls.Add( this.tbFicMED );
			this.panel1.Controls.Add( this.bFicMED );
			this.panel1.Location = new System.Drawing.Point( 0, 99 );
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size( 528, 94 );
			this.panel1.TabIndex = 20;
			// 
			// bFicMEDATU
			// 
			this.bFicMEDATU.Image = ( (System.Drawing.Image)( resources.GetObject( "bFicMEDATU.Image" ) ) );
			this.bFicMEDATU.Location = new System.Drawing.Point( 460, 67 );
			this.bFicMEDATU.Name = "bFicMEDATU";
			this.bFicMEDATU.Size = new System.Drawing.Size( 24, 26 );
			this.bFicMEDATU.TabIndex = 36;
			this.bFicMEDATU.UseVisualStyleBackColor = true;
			this.bFicMEDATU.Click += new System.EventHandler( this.bFicMEDATU_Click );
			// 
			// bCLearFicMEDATU
			// 
			this.bCLearFicMEDATU.BackColor = System.Drawing.Color.Transparent;
			this.bCLearFicMEDATU.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.bCLearFicMEDATU.Image = ( (System.Drawing.Image)( resources.GetObject( "bCLearFicMEDATU.Image" ) ) );
			this.bCLearFicMEDATU.Location = new System.Drawing.Point( 488, 68 );
			this.bCLearFicMEDATU.Name = "bCLearFicMEDATU";
			this.bCLearFicMEDATU.Size = new System.Drawing.Size( 24, 26 );
			this.bCLearFicMEDATU.TabIndex = 34;
			this.bCLearFicMEDATU.UseVisualStyleBackColor = false;
			this.bCLearFicMEDATU.Click += new System.EventHandler( this.bCLearFicMEDATU_Click );
			// 
			// lbFicMEDATU
			// 
			this.lbFicMEDATU.AutoSize = true;
			this.lbFicMEDATU.Font = new System.Drawing.Font( "Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.lbFicMEDATU.Location = new System.Drawing.Point( 20, 46 );
			this.lbFicMEDATU.Name = "lbFicMEDATU";
			this.lbFicMEDATU.Size = new System.Drawing.Size( 248, 18 );
			this.lbFicMEDATU.TabIndex = 35;
			this.lbFicMEDATU.Text = "Nom du fichier médicaments (ATU) :";
			// 
			// tbficMEDATU
			// 
			this.tbficMEDATU.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.tbficMEDATU.Location = new System.Drawing.Point( 17, 69 );
			this.tbficMEDATU.Name = "tbficMEDATU";
			this.tbficMEDATU.Size = new System.Drawing.Size( 436, 21 );
			this.tbficMEDATU.TabIndex = 32;
			// 
			// lbFicMED
			// 
			this.lbFicMED.AutoSize = true;
			this.lbFicMED.Font = new System.Drawing.Font( "Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.lbFicMED.Location = new System.Drawing.Point( 20, 3 );
			this.lbFicMED.Name = "lbFicMED";
			this.lbFicMED.Size = new System.Drawing.Size( 320, 18 );
			this.lbFicMED.TabIndex = 14;
			this.lbFicMED.Text = "Nom du fichier médicaments (MED hors ATU) :";
			// 
			// bClearFIcMed
			// 
			this.bClearFIcMed.BackColor = System.Drawing.Color.Transparent;
			this.bClearFIcMed.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.bClearFIcMed.Image = ( (System.Drawing.Image)( resources.GetObject( "bClearFIcMed.Image" ) ) );
			this.bClearFIcMed.Location = new System.Drawing.Point( 489, 23 );
			this.bClearFIcMed.Name = "bClearFIcMed";
			this.bClearFIcMed.Size = new System.Drawing.Size( 24, 26 );
			this.bClearFIcMed.TabIndex = 10;
			this.bClearFIcMed.UseVisualStyleBackColor = false;
			this.bClearFIcMed.Click += new System.EventHandler( this.bClearFIcMed_Click );
			// 
			// tbFicMED
			// 
			this.tbFicMED.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.tbFicMED.Location = new System.Drawing.Point( 17, 25 );
			this.tbFicMED.Name = "tbFicMED";
			this.tbFicMED.Size = new System.Drawing.Size( 434, 21 );
			this.tbFicMED.TabIndex = 8;
			// 
			// bFicMED
			// 
			this.bFicMED.Image = ( (System.Drawing.Image)( resources.GetObject( "bFicMED.Image" ) ) );
			this.bFicMED.Location = new System.Drawing.Point( 460, 22 );
			this.bFicMED.Name = "bFicMED";
			this.bFicMED.Size = new System.Drawing.Size( 24, 26 );
			this.bFicMED.TabIndex = 9;
			this.bFicMED.UseVisualStyleBackColor = true;
			this.bFicMED.Click += new System.EventHandler( this.bFicMED_Click );
			// 
			// bFicRHS
			// 
			this.bFicRHS.Image = ( (System.Drawing.Image)( resources.GetObject( "bFicRHS.Image" ) ) );
			this.bFicRHS.Location = new System.Drawing.Point( 488, 60 );
			this.bFicRHS.Name = "bFicRHS";
			this.bFicRHS.Size = new System.Drawing.Size( 24, 26 );
			this.bFicRHS.TabIndex = 41;
			this.bFicRHS.UseVisualStyleBackColor = true;
			this.bFicRHS.Click += new System.EventHandler( this.bFicRHS_Click );
			// 
			// btClearRHS
			// 
			this.btClearRHS.BackColor = System.Drawing.Color.Transparent;
			this.btClearRHS.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.btClearRHS.Image = ( (System.Drawing.Image)( resources.GetObject( "btClearRHS.Image" ) ) );
			this.btClearRHS.Location = new System.Drawing.Point( 515, 60 );
			this.btClearRHS.Name = "btClearRHS";
			this.btClearRHS.Size = new System.Drawing.Size( 24, 26 );
			this.btClearRHS.TabIndex = 40;
			this.btClearRHS.UseVisualStyleBackColor = false;
			this.btClearRHS.Click += new System.EventHandler( this.btClearRHS_Click );
			// 
			// btPathRsf
			// 
			this.btPathRsf.Image = ( (System.Drawing.Image)( resources.GetObject( "btPathRsf.Image" ) ) );
			this.btPathRsf.Location = new System.Drawing.Point( 488, 104 );
			this.btPathRsf.Name = "btPathRsf";
			this.btPathRsf.Size = new System.Drawing.Size( 24, 26 );
			this.btPathRsf.TabIndex = 41;
			this.btPathRsf.UseVisualStyleBackColor = true;
			this.btPathRsf.Click += new System.EventHandler( this.btPathRsf_Click );
			// 
			// btClearRSF
			// 
			this.btClearRSF.BackColor = System.Drawing.Color.Transparent;
			this.btClearRSF.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.btClearRSF.Image = ( (System.Drawing.Image)( resources.GetObject( "btClearRSF.Image" ) ) );
			this.btClearRSF.Location = new System.Drawing.Point( 515, 104 );
			this.btClearRSF.Name = "btClearRSF";
			this.btClearRSF.Size = new System.Drawing.Size( 24, 26 );
			this.btClearRSF.TabIndex = 40;
			this.btClearRSF.UseVisualStyleBackColor = false;
			this.btClearRSF.Click += new System.EventHandler( this.btClearRSF_Click );
			// 
			// btClearHosp
			// 
			this.btClearHosp.BackColor = System.Drawing.Color.Transparent;
			this.btClearHosp.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.btClearHosp.Image = ( (System.Drawing.Image)( resources.GetObject( "btClearHosp.Image" ) ) );
			this.btClearHosp.Location = new System.Drawing.Point( 515, 156 );
			this.btClearHosp.Name = "btClearHosp";
			this.btClearHosp.Size = new System.Drawing.Size( 24, 26 );
			this.btClearHosp.TabIndex = 40;
			this.btClearHosp.UseVisualStyleBackColor = false;
			this.btClearHosp.Click += new System.EventHandler( this.btClearHosp_Click );
			// 
			// btPathHosp
			// 
			this.btPathHosp.Image = ( (System.Drawing.Image)( resources.GetObject( "btPathHosp.Image" ) ) );
			this.btPathHosp.Location = new System.Drawing.Point( 488, 156 );
			this.btPathHosp.Name = "btPathHosp";
			this.btPathHosp.Size = new System.Drawing.Size( 24, 26 );
			this.btPathHosp.TabIndex = 41;
			this.btPathHosp.UseVisualStyleBackColor = true;
			this.btPathHosp.Click += new System.EventHandler( this.btPathHosp_Click );
			// 
			// bFicImportUM
			// 
			this.bFicImportUM.Image = ((System.Drawing.Image)(resources.GetObject("bFicImportUM.Image")));
			this.bFicImportUM.Location = new System.Drawing.Point(488, 202);
			this.bFicImportUM.Name = "bFicImportUM";
			this.bFicImportUM.Size = new System.Drawing.Size(24, 26);
			this.bFicImportUM.TabIndex = 43;
			this.bFicImportUM.UseVisualStyleBackColor = true;
			this.bFicImportUM.Click += new System.EventHandler(this.bFicImportUM_Click);
			// 
			// bClearImportUM
			// 
			this.bClearImportUM.BackColor = System.Drawing.Color.Transparent;
			this.bClearImportUM.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bClearImportUM.Image = ((System.Drawing.Image)(resources.GetObject("bClearImportUM.Image")));
			this.bClearImportUM.Location = new System.Drawing.Point(515, 202);
			this.bClearImportUM.Name = "bClearImportUM";
			this.bClearImportUM.Size = new System.Drawing.Size(24, 26);
			this.bClearImportUM.TabIndex = 42;
			this.bClearImportUM.UseVisualStyleBackColor = false;
			this.bClearImportUM.Click += new System.EventHandler(this.bClearImportUM_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.Add( this.btExp );
			this.panel2.Controls.Add( this.btLant );
			this.panel2.Controls.Add( this.btRet );
			this.panel2.Controls.Add( this.btEnvoiEPop );
			this.panel2.Location = new System.Drawing.Point( 0, 423 );
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size( 552, 61 );
			this.panel2.TabIndex = 44;
			// 
			// OFrmPp
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
			this.ClientSize = new System.Drawing.Size( 552, 507 );
			this.Controls.Add( this.panel2 );
			this.Controls.Add( this.bFicImportUM );
			this.Controls.Add( this.bClearImportUM );
			this.Controls.Add( this.btPathHosp );
			this.Controls.Add( this.btPathRsf );
			this.Controls.Add( this.bFicRHS );
			this.Controls.Add( this.btClearHosp );
			this.Controls.Add( this.btClearRSF );
			this.Controls.Add( this.btClearRHS );
			this.Controls.Add( this.gbFICHCOMP );
			this.Controls.Add( this.sbEtTt );
			this.Controls.Add( this.lbFicImportUM );
			this.Controls.Add( this.lbPathHosp );
			this.Controls.Add( this.tbFicImportUM );
			this.Controls.Add( this.ztPathHosp );
			this.Controls.Add( this.lbPeriode );
			this.Controls.Add( this.cbAnnee );
			this.Controls.Add( this.cbPeriode );
			this.Controls.Add( this.ztPathRsf );
			this.Controls.Add( this.lbPathRsf );
			this.Controls.Add( this.lbPathRhs );
			this.Controls.Add( this.ztPathRhs );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
			this.MaximizeBox = false;
			this.Menu = this.mPp;
			this.MinimizeBox = false;
			this.Name = "OFrmPp";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Load += new System.EventHandler( this.Pp_Load );
			this.Closing += new System.ComponentModel.CancelEventHandler( this.OFrmPp_Closing );
			this.gbFICHCOMP.ResumeLayout( false );
			this.xpGroupBox1.ResumeLayout( false );
			this.xpGroupBox1.PerformLayout();
			this.panel1.ResumeLayout( false );
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout( false );
			this.ResumeLayout( false );
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Point d'entrée principal de l'application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			bool createdNew;
			String fullName = "UNE CHAINE QUELCONQUE ET UNIQUE DE AGRAF-SSR";
			// The mutex name is fixed, so every start of the program asks for the same named mutex
			// with initial ownership; createdNew is false when another running process already
			// created it.
			Mutex m = new Mutex(true, fullName, out createdNew);

			if (createdNew == true)
			{
				// The message loop runs only in the first instance; a later start shows the
				// warning below and ends without opening a form.
				Application.Run(new OFrmPp());
				// Released once Application.Run returns, after the main form has closed.
				m.ReleaseMutex();
			}
			else
			{
				MessageBox.Show("Une instance de " + Application.ProductName+" est déjà lancée...", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void Pp_Load(object Sender, System.EventArgs e )
		{

			try
			{
				//Initialisation du traitement des controles
				if (OTt == null)
				{
					// Created here only when none exists yet; btLant_Click builds its own new
					// instance at each click.
					OTt = new traitement.Traitement_AgrafSSR();
					OTt.OCnfCurr = OCnfTt;
				}
				//Creaction des variables d'aiguillage
				OGstTt.CreaAnnee( cbAnnee );
				// The period list depends on the year combo, so the years are filled first.
				OGstTt.CreaPeriode( cbPeriode, cbAnnee );
				// On these drop-down lists, stored text that matches an item selects it, which
				// raises the SelectedIndexChanged handlers; they write the values back to the
				// settings and rebuild the title.
				cbAnnee.Text = OGstTt.RenvoiVariableIni( "Annee" );
				cbPeriode.Text = OGstTt.RenvoiVariableIni( "PeriodeLib" );

				// Kept only for the About dialog.
				this.sSignFINESS_ref = OTt.CalcCtlFINESS_ref();

				// Title rebuilt once the year and period have been restored.
				this.Text = LibelleFrm();
				
				OCnfTt.VerifDossiers();

				// The expanded heights are recorded before the saved state is restored, so a box
				// that comes back collapsed is collapsed as by a click.
				this.oriHeight = this.Height;
				this.oriHeightXPBox = this.xpGroupBox1.HeightXPGroup;
				this.oriHeightGbFICHCOMP = gbFICHCOMP.Height;
				// Restores saved paths, colours, tooltips, the option box state and the medication
				// option.
				RestituEtaParam();

				// The virtual disk is unmounted and mounted again at each load; OFrmPp_Closing
				// unmounts it when drive A: has a volume name.
				configuration.VirtualFoin OVFTt = new configuration.VirtualFoin();
				OVFTt.UnMountDiskFoin();
				OVFTt.MountDiskFoin();
				// A failure in either signature or in VerifSig reaches the catch below, which
				// shows the message and closes the form.
				this.sSignature=CalculVersionAGRAF();
				OCnfTt.VerifSig(this.sSignature);
				this.sSignatureCNAM=CalculVersionCNAM();
				this.Cursor=Cursors.Default;


			}
			catch(Exception uex)
			{
				// Any failure during load closes the main window, which ends Application.Run in
				// Main.
				MessageBox.Show( uex.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.Close();
			}

		}
		#region Params
		private void RestituEtaParam()
		{
			//param Etablissement
			ztPathRhs.Text = OGstTt.RenvoiVariableIni("FichierRHS");
			// Only the RHS, medication and UM paths are restored; the RSF and HOSP-FACT boxes
			// always start empty.
			tbFicMED.Text = OGstTt.RenvoiVariableIni("FichierMED");
			tbficMEDATU.Text = OGstTt.RenvoiVariableIni("FichierATU");
			tbFicImportUM.Text = OGstTt.RenvoiVariableIni("FichierUM");

			this.sFicRHS = this.ztPathRhs.Text;
			this.sFicMED = this.tbFicMED.Text;
			this.sFicMEDATU = this.tbficMEDATU.Text;
			this.sFicUM = this.tbFicImportUM.Text;

			this.BackColor = OGstTt.RecupBackGrdCfg();
			// The FICHCOMP group colour is derived from the form colour just set.
			this.gbFICHCOMP.BackColor = OGstTt.RecupBackGrdCfg_GbSSR( this.BackColor );


			ttFrmPp.SetToolTip( this.bFicRHS, "Ouvrir" );
			ttFrmPp.SetToolTip( this.btPathRsf, "Ouvrir" );
			ttFrmPp.SetToolTip( this.btPathHosp, "Ouvrir" );
			ttFrmPp.SetToolTip( this.bFicImportUM, "Ouvrir" );
			ttFrmPp.SetToolTip( this.bFicMED, "Ouvrir" );
			ttFrmPp.SetToolTip( this.bFicMEDATU, "Ouvrir" );
			ttFrmPp.SetToolTip( this.bClearFIcMed, "Effacer" );
			ttFrmPp.SetToolTip( this.bCLearFicMEDATU, "Effacer" );
			ttFrmPp.SetToolTip( this.btClearRHS, "Effacer" );
			ttFrmPp.SetToolTip( this.btClearRSF, "Effacer" );
			ttFrmPp.SetToolTip( this.btClearHosp, "Effacer" );
			ttFrmPp.SetToolTip( this.bClearImportUM, "Effacer" );


			// These tooltips show the paths as restored here; nothing else updates them when a
			// path changes later.
			ttFrmPp.SetToolTip( this.ztPathRhs, this.ztPathRhs.Text );
			ttFrmPp.SetToolTip( this.ztPathRsf, this.ztPathRsf.Text );
			ttFrmPp.SetToolTip( this.ztPathHosp, this.ztPathHosp.Text );
			ttFrmPp.SetToolTip( this.tbFicImportUM, this.tbFicImportUM.Text );
			ttFrmPp.SetToolTip( this.tbFicMED, this.tbFicMED.Text );
			ttFrmPp.SetToolTip( this.tbficMEDATU, this.tbficMEDATU.Text );

			// The saved state is the integer stored at launch; RenvoiStatutGbMED maps it to a box
			// state.
			xpGroupBox1.Status = RenvoiStatutGbMED( OGstTt.RenvoiVariableIni("StatutMED"));

			string sOption = OGstTt.RenvoiVariableIni("OptionsMED");
			// "2" selects one ATU file, "3" two files, and any other value, empty included, no
			// ATU; this mirrors RenvoiOptionMED. Checking a button raises its CheckedChanged
			// handler, which sets the ATU controls.
			if (sOption == "2")
			{
				rbMEDATU_UnFic.Checked = true;
			}
			else
			{
				if (sOption == "3")
				{
					rbMEDATU_DeuxFic.Checked = true;
				}
				else
				{
					rbMED.Checked = true;
				}
			}
		}

		/// <summary>
		/// Builds the window title from the stored settings rather than from the controls.
		/// </summary>
		private String LibelleFrm()
		{
			string sFiness = OGstTt.RenvoiVariableIni( "Finess" );
			string sTrim = OGstTt.RenvoiVariableIni( "PeriodeLib" );
			string sAnnee = OGstTt.RenvoiVariableIni( "Annee" );
			string sLib = OCnfTt.RenvoiNomLogiciel() + " " + OCnfTt.RenvoiVersionLogiciel();
			// The bracketed part appears only when all three values are non-empty: with FINESS F,
			// period label P and year 2012 the title reads name and version followed by "  [F]
			// [P]  [2012]"; if any value is empty, only name and version remain.
			if ( sFiness != "" && sTrim != "" && sAnnee != "" )
				sLib += "  [" + sFiness + "]" + "  [" + sTrim + "]" + "  [" + sAnnee + "]";
			return sLib;
		}

		#endregion


		private void bFicRHS_Click( System.Object Sender, System.EventArgs e )
		{
			this.sbEtTt.Text = "";
			oFileDlg.Title = lbPathRhs.Text;

			oFileDlg.InitialDirectory = "c:\\";
			oFileDlg.Filter = "All Files (*.*)|*.*";
			// When the dialog is cancelled, the text already in the box is still checked and used
			// below.
			if ( oFileDlg.ShowDialog() == DialogResult.OK )
			{
				ztPathRhs.Text = oFileDlg.FileName;
			}
			try
			{
				if ( !System.IO.File.Exists( ztPathRhs.Text ) )
					throw new OException( "Le fichier indiqué n'existe pas, veuillez le modifier" + Environment.NewLine );

				// Reads the FINESS from the file's first line and stores it; a failure only shows
				// an information message, and the box keeps the chosen path.
				InitialisationFiness( this.ztPathRhs.Text );
				this.Text = LibelleFrm();
			}
			catch ( Exception ex )
			{
				MessageBox.Show( ex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
		}

		/// <summary>
		/// Only fills the box; the file is checked for existence at launch.
		/// </summary>
		private void btPathRsf_Click( System.Object Sender, System.EventArgs e )
		{
			this.sbEtTt.Text = "";
			oFileDlg.Title = lbPathRsf.Text;
			oFileDlg.InitialDirectory = "c:\\";
			oFileDlg.Filter = "All Files (*.*)|*.*";
			if ( oFileDlg.ShowDialog() == DialogResult.OK )
			{
				ztPathRsf.Text = oFileDlg.FileName;
			}
		}

		private void btExp_Click( System.Object Sender, System.EventArgs e )
		{
            try
            {
                this.sbEtTt.Text = "Exportation en cours ...";
                // Depends on the last launch; a failed or never-run launch leaves it false.
                if (bTtOK)
                {
                    // Used only for the file name shown in the success message.
                    FileInfo OFi = new FileInfo(this.sFicExport);
                    fbdDialog.Description = "Enregistrement du fichier d'export à transmettre à la plate-forme e-PMSI";
                    
                    switch (fbdDialog.ShowDialog(this))
                    {
                        case DialogResult.Cancel:
                            MessageBox.Show("Exportation annulée");
                            return;
                        case DialogResult.OK:
                            String sPath = fbdDialog.SelectedPath;
                            // A plain text prefix test: any chosen folder whose path begins with
                            // the configured application folder's path is refused, subfolders
                            // included.
                            if (sPath.StartsWith(OCnfTt.sDirApp))
                            {
                                MessageBox.Show("Vous ne pouvez enregistrer des fichiers dans le répertoire d'installation", "Information", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return;
                            }
                            // A basket holding only the export file from the last launch is
                            // written into the chosen folder.
                            Basket OB = new Basket("");

                            OB.AddFile(this.sFicExport);


                            OB.Export(sPath);

                            MessageBox.Show("L'export a réussi et l'archive ANO-RHA-RSFA a été enregistrée sous le nom "
                                          + OFi.Name + " dans le dossier " + sPath, "Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            break;
                        default:
                            break;
                    }
                    // Reached after OK and after any result other than Cancel, which returns
                    // early.
                    MessageBox.Show("Exportation terminée", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.sbEtTt.Text = "Exportation terminée";
                }
                else
                {
                    MessageBox.Show("Voux ne pouvez faire d'export, il n'a pas été effectué de traitement valide", "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception uex)
            {
                // Any failure during export is reported here instead of the success message.
                this.sbEtTt.Text = "Exportation annulée";
                MessageBox.Show("EXPORTATION" + Environment.NewLine + uex.Message,
                                "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

		}
		private void btEnvoiEPop_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(this._OCnfEpmsi==null)
				{
					// Loaded from file only on the first send.
					this._OCnfEpmsi=new EPOPClientConfiguration();
					this._OCnfEpmsi.LoadFromFile();
				}
                Basket OB = new Basket( "" );
                OB.AddFile(sFicExport);
                Basket.CalculateEpopSigning();

				String sUser = String.Empty;
				String sPassword = String.Empty; ;
				// The login dialog supplies the credentials, which are set on the configuration
				// just before the basket is transmitted.
				EPMSILoginForm.Identify( out sUser, out sPassword );

				this._OCnfEpmsi.EpmsiUser = sUser;
				this._OCnfEpmsi.EpmsiPassword = sPassword;

				ClientTransmitter.TransmitBasket( OB, this._OCnfEpmsi );

			}
			catch(Exception uex)
			{
				MessageBox.Show( "ENVOI e-PMSI" + Environment.NewLine + uex.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				// Runs after success or failure, so the window is always re-enabled, given the
				// default cursor and brought to the front.
				base.Enabled=true;
				this.Cursor=Cursors.Default;
				base.Focus();
				base.BringToFront();
			}

					
		}

		private void btRet_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void miApps_Click(object sender, System.EventArgs e)
		{
			try
			{
				new configuration.frmAPropos()
				{
					// The ePOP signature is computed again at each opening, while the two others
					// come from Pp_Load.
					SignatureApplication = this.sSignature,
					SignatureEPop = Quatevia.ePOP3.Basket.CalculateEpopSigning(),
					SignatureFINESS_ref = this.sSignFINESS_ref
				}.ShowDialog(this);
			}
			catch(Exception uex)
			{
				MessageBox.Show( "Problème lors du chargement de l'A propos" + Environment.NewLine + uex.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void miManuel_Click(object sender, System.EventArgs e)
		{
			// Process.Start opens the documentation file with the program associated with its
			// type.
			try
			{
				//ouvrir le fichier ( guide d'utilisation )
				Process.Start(OCnfTt.sFicDoc);
			}
			catch (Exception uex)
			{
				MessageBox.Show(uex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void mniPrlRHS_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Opens the report with its associated program when the file exists; otherwise the
				// OException is caught just below and shown as information, as in every report
				// menu handler.
				if(System.IO.File.Exists(this.sLogPrlSej) )
					Process.Start(this.sLogPrlSej);
				else
					throw new OException("Ce rapport n'a pas été généré lors du traitement précédent" + Environment.NewLine);
			}
			catch (Exception uex)
			{
				MessageBox.Show(uex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void miPrlRSF_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Same pattern for the RSF format report.
				if(System.IO.File.Exists(this.sLogPrlFct) )
					Process.Start(this.sLogPrlFct);
				else
					throw new OException("Ce rapport n'a pas été généré lors du traitement précédent" + Environment.NewLine);
			}
			catch (Exception uex)
			{
				MessageBox.Show(uex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}

		}
		private void miFmtHPF_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Same pattern for the HOSP-FACT format report.
				if(System.IO.File.Exists(this.sLogPrlHpf) )
					Process.Start(this.sLogPrlHpf);
				else
					throw new OException("Ce rapport n'a pas été généré lors du traitement précédent" + Environment.NewLine);
			}
			catch (Exception uex)
			{
				MessageBox.Show(uex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void miFmtErrHPF_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Same pattern for the HOSP-FACT records in error.
				if(System.IO.File.Exists(this.sLogPrlErrHpf) )
					Process.Start(this.sLogPrlErrHpf);
				else
					throw new OException("Ce rapport n'a pas été généré lors du traitement précédent" + Environment.NewLine);
			}
			catch (Exception uex)
			{
				MessageBox.Show(uex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void miAnoRHS_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Same pattern for the RHS anonymisation report.
				if(System.IO.File.Exists(this.sLogAnoSej) )
					Process.Start(this.sLogAnoSej);
				else
					throw new OException("Ce rapport n'a pas été généré lors du traitement précédent" + Environment.NewLine);
			}
			catch (Exception uex)
			{
				MessageBox.Show(uex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void miDifGrp_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Same pattern for the grouping differences report.
				if (System.IO.File.Exists(this.sLogDifGrp))
					Process.Start(this.sLogDifGrp);
				else
					throw new OException("Ce rapport n'a pas été généré lors du traitement précédent" + Environment.NewLine);
			}
			catch (Exception uex)
			{
				MessageBox.Show(uex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void miCtlFct_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (System.IO.File.Exists(this.sLogCtlFct))
				{
					FileInfo fiRapport = new System.IO.FileInfo(this.sLogCtlFct);
					// 52428800 bytes is 50 × 1024 × 1024. Above that size the user is asked first
					// and answering No opens nothing; at or below it the report opens directly.
					if (fiRapport.Length > 52428800)
						if (MessageBox.Show("Le fichier de rapport 'Erreurs sur RSF' est volumineux (plus de 50 Mo).\r\nVoulez-vous le consulter maintenant ?", "Avertissement", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
							Process.Start(this.sLogCtlFct);
						else
						{}
					else
						Process.Start(this.sLogCtlFct);
				}
				else
					throw new OException("Ce rapport n'a pas été généré lors du traitement précédent" + Environment.NewLine);
			}
			catch (Exception uex)
			{
				MessageBox.Show(uex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		#region periodesAnnee
		/// <summary>
		/// modifie les variables annee/periode du fichier commun
		/// met a jour le titre en fonction du finess
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cbPeriode_SelChangeComplet(object sender, System.EventArgs e)
		{
			this.sbEtTt.Text = "";

			// Period code of the current selection, converted to an integer for the date check.
			String sPer = OGstTt.RenvoiPer(cbPeriode);

			if (verifAntidate(OGstTt.RenvoiAnnee(cbAnnee), Convert.ToInt32(sPer)))
			{
				// When the check refuses the period, the selection is forced to the third entry;
				// changing SelectedIndex raises this handler again, and that nested call stores
				// the replacement period.
				cbPeriode.SelectedIndex = 2;// retour periode courante
				sPer = cbPeriode.SelectedIndex.ToString();
			}


			// The code and its label are both stored; LibelleFrm and Pp_Load read the label, and
			// launch reads the code.
			OGstTt.EcritVariableIni("Periode", OGstTt.RenvoiPer(cbPeriode));
			OGstTt.EcritVariableIni("PeriodeLib", OGstTt.RenvoiPerLib(cbPeriode));

			this.Text = LibelleFrm();
        }

        /// <summary>
        /// restriction des périodes antérieures au M6 en 2011
        /// renvoie vrai lorsque la période est refusée
        /// </summary>
        /// <param name="sAnnee"></param>
        /// <param name="iPer"></param>
        /// <returns></returns>
        private bool verifAntidate(String sAnnee, int iPer)
        {
            try
            {
                // Only year "2011" is restricted: periods 1 to 5 are refused, while 0 and 6 or
                // more pass. Example: ("2011", 3) shows the message and returns true; ("2011", 0)
                // and ("2012", 3) return false.
                if (sAnnee == "2011" && iPer != 0 && iPer < 6)
                {
                    throw new commun.OException("Seules les périodes supérieures au M6 sont autorisées avec cette version en 2011");
                }
                return false;
            }
            catch (OException oEx)
            {
                // The exception only routes the refusal to this message; the caller gets true and
                // resets the selection.
                MessageBox.Show("Restiction de période" + Environment.NewLine + oEx.Message, "PERIODE DE TRAITEMENT");
                return true;
            }
        }

        private void cbAnnee_SelChangeComplet(object sender, System.EventArgs e)
		{
			this.sbEtTt.Text = "";
			// The year is stored before the period list is rebuilt for it, then the title is
			// refreshed.
			OGstTt.EcritVariableIni("Annee", OGstTt.RenvoiAnnee(cbAnnee));
			OGstTt.RefreshCbTrim(cbPeriode, cbAnnee);
			this.Text = LibelleFrm();
        }
		#endregion

		private void InitPeriode()
		{
			// Stores the three values shown in the combos, so processing and the FINESS check read
			// the period and year currently displayed.
			OGstTt.EcritVariableIni( "Periode", OGstTt.RenvoiPer( cbPeriode ) );
			OGstTt.EcritVariableIni( "PeriodeLib", OGstTt.RenvoiPerLib( cbPeriode ) );
			OGstTt.EcritVariableIni( "Annee", OGstTt.RenvoiAnnee( cbAnnee ) );

			this.Text = LibelleFrm();
		}

		/// <summary>
		/// affecte le num. Finess d'inscription PMSI dans la variable "Finess"
		/// Le numéro d'inscription PMSI saisi dans AGRAF est vérifié, il doit figurer dans la liste des FINESS
		/// référencés, avec une autorisation SSR.
		/// ( Accepte les autorisations pour l'ensemble des années )
		/// </summary>
		/// <param name="sPath"></param>
		/// <exception cref="Exception"></exception>
		private void InitialisationFiness( string sPath )
		{
			String sFinPmsi = String.Empty;
			String sPertinence_MSP = String.Empty;
			String sTypeFormat_MSP = String.Empty;
			try
			{
				// Encoding.Default is the system's default code page on .NET Framework; only the
				// first line of the file is read.
				using (StreamReader OSr_StTt = new StreamReader(sPath, Encoding.Default))
				{
					string sEnr = OSr_StTt.ReadLine();
					// A first line of 25 characters or fewer, or an empty file, goes to the
					// "cannot read" error below.
					if (sEnr != null && sEnr.Length > 25)
					{
						// Two overlapping three-character windows, at offsets 9 and 10.
						sPertinence_MSP = sEnr.Substring(9, 3);
						sTypeFormat_MSP = sEnr.Substring(10, 3);
						// If characters 9 and 10 are "M0", the FINESS is read from characters 0 to
						// 8; if characters 10 and 11 are "M1", from characters 13 to 21; when both
						// match the second test wins, and when neither does the format error is
						// thrown.
						Int32 iDebut = -1;
						if ( sPertinence_MSP.StartsWith( "M0" ) )
							iDebut = 0;
						if (sTypeFormat_MSP.StartsWith("M1"))
							iDebut = 13;
						if ( iDebut == -1 )
							throw new System.Exception( "Seuls les formats de RHS M07, M17, M08 ou M18 sont acceptés, veuillez vérifier votre fichier" );
						sFinPmsi = sEnr.Substring( iDebut, 9 );

						//Controle présence du finess référencé et autorisé dans la nomenclature SSR
						ControlFiness.CtrlFinessSrv oCtlFinsess = new ControlFiness.CtrlFinessSrv(OCnfTt.sDirRef + "\\finess.ref");
						// Rows of finess.ref in the reference folder whose PMSI FINESS column
						// matches are kept when Ssr is "O" and the year is the stored Annee or
						// "9999"; the year comes from the settings, so it must be stored
						// beforehand.
						List<ControlFiness.CtrlFiness> LstFinessAutorise = oCtlFinsess.RechListFinessParCol(ControlFiness.NomColonne.Finess_PMSI, sFinPmsi).Where(x => x.Ssr == "O" && (x.Annee == OGstTt.RenvoiVariableIni("Annee") || x.Annee == "9999")).ToList();
					
						// No matching row means the FINESS is unknown or lacks the SSR
						// authorisation, and the check fails.
						if(LstFinessAutorise.Count() == 0)
							throw new System.Exception("Le Finess d'inscription PMSI inscrit dans le fichier de RHS " + sFinPmsi + " est inconnu ou ne dispose pas d'autorisation SSR dans ARHGOS, veuillez vous renseigner.");
					}
					else
						throw new System.Exception( "Impossible de lire le n°FINESS PMSI dans le fichier de séjour" );

					// Stored only after every check has passed; a failure leaves the previous
					// value in the settings.
					OGstTt.EcritVariableIni( "Finess", sFinPmsi );
				}
			}
			catch ( System.Exception )
			{
				// Errors go to the caller: a message in bFicRHS_Click, a cancelled launch in
				// btLant_Click.
				throw;
			}
			finally
			{
				sPertinence_MSP = null;
				sTypeFormat_MSP = null;
			}

		}

		private void btLant_Click( object sender, System.EventArgs e )
		{
			// Created before any check, so the first catch block can dispose it.
			OTt = new traitement.Traitement_AgrafSSR();
			OTt.OCnfCurr = OCnfTt;
			try
			{
				this.Cursor = Cursors.AppStarting;
				sbEtTt.Text = "Initialisation des paramètres ...";
				// Refreshes the configuration folders before anything is read from them.
				OCnfTt.RefreshDossiers();
				// Stores the combo values, then reads them back into the combos.
				InitPeriode();
				cbAnnee.Text = OGstTt.RenvoiVariableIni( "Annee" );
				cbPeriode.Text = OGstTt.RenvoiVariableIni( "PeriodeLib" );

				// RHS and RSF files are required and checked on trimmed text; HOSP-FACT and the UM
				// import file may be empty.
				if ( !File.Exists( this.ztPathRhs.Text.Trim() ) )
					throw new FileNotFoundException( "Fichier de RHS absent, veuillez le renseigner" );
				if ( !File.Exists( this.ztPathRsf.Text.Trim() ) )
					throw new FileNotFoundException( "Fichier de RSF absent, veuillez le renseigner" );

				// The medication paths take the text-box values (typed, chosen or cleared).
				this.sFicMED = this.tbFicMED.Text;
				OGstTt.EcritVariableIni( "FichierMED", this.sFicMED );
				this.sFicMEDATU = this.tbficMEDATU.Text;
				OGstTt.EcritVariableIni( "FichierATU", this.sFicMEDATU );
				OGstTt.EcritVariableIni( "FichierRHS", this.ztPathRhs.Text.Trim() );
				// Stored as the integer value of the box state; RenvoiStatutGbMED turns it back
				// into a state at the next load.
				OGstTt.EcritVariableIni( "StatutMED", ((int)xpGroupBox1.Status).ToString() );
				OGstTt.EcritVariableIni( "OptionsMED", RenvoiOptionMED() );
				// sFicUM takes the text-box value (typed or cleared) before it is stored.
				this.sFicUM = this.tbFicImportUM.Text;
				OGstTt.EcritVariableIni( "FichierUM", this.sFicUM );

				// Resets the UM error state before the FINESS check.
				GestionUM.GestionErr.InitialiserErr();
				// A rejected FINESS throws into the catch below and stops the launch.
				InitialisationFiness( this.ztPathRhs.Text.Trim() );

				// Parameters come from the stored settings just written, then MajParam and
				// Initialise run in that order.
				OTt.sFiness = OGstTt.RenvoiVariableIni( "Finess" );
				OTt.sAnnee = OGstTt.RenvoiVariableIni( "Annee" );
				OTt.sTrimestre = OGstTt.RenvoiVariableIni( "Periode" );
				OTt.sVersion = OCnfTt.RenvoiVersionLogiciel();
				OTt.sSignApp = this.sSignature;
				OTt.sSignCNAM = this.sSignatureCNAM;
				OTt.MajParam();
				OTt.Initialise();

				// Input paths are set after Initialise, then the two reference files are loaded.
				OTt.sFicSejEnt = this.ztPathRhs.Text.Trim();
				OTt.sFicFctEnt = this.ztPathRsf.Text.Trim();
				OTt.sFicHpfEnt = this.ztPathHosp.Text.Trim();
				OTt.sFicImportUMOri = this.sFicUM;
				OTt.sFichierReference = OCnfTt.sDirRef + "\\ref_autormed.txt";
				OTt.sFichierReferenceFINESS = OCnfTt.sDirRef + "\\finess.ref";
				OTt.InitialiseReference();
				OTt.InitialiseFINESSReference();

				// With no HOSP-FACT file the user is asked whether to generate one from the RSF
				// file; No cancels the launch, Yes continues.
				if (OTt.sFicHpfEnt == String.Empty && MessageBox.Show("Vous n'avez pas indiqué de fichier HOSP-FACT, souhaitez-vous que AGRAF-SSR le génère automatiquement à partir du fichier de RSF ?", "Confirmation opération automatique", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					throw new commun.OException("Traitement annulé" + Environment.NewLine);
				}

				Boolean flgImagePresente = false;

				// The flag starts false, so the check always runs; a missing A:\IMAGE only shows
				// an information message and the launch goes on.
				if ( !flgImagePresente )
				{
					if ( System.IO.File.Exists( "A:\\IMAGE" ) )
					{
						flgImagePresente = true;
					}
					else
						MessageBox.Show( "Le logiciel IMAGE Foin n'est pas présent", "Disquette IMAGE foin", MessageBoxButtons.OK, MessageBoxIcon.Information );
				}
			}
			catch ( Exception uex )
			{
				// Failure in the preparation stage: the launch ends here, and the finally block
				// still runs before the return and copies bTtOK.
				this.Cursor = Cursors.Default;
				this.sbEtTt.Text = "Traitement annulé";
				MessageBox.Show(uex.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				OTt.Dispose();
				return;
			}
			finally
			{
				this.bTtOK = OTt.bTtOK;
			}

			try
			{
				// Processing stage; its failures are caught below and the paths are copied
				// whatever the outcome.
				sbEtTt.Text = "Traitement en cours. Veuillez patienter, cette étape peut durer quelques minutes ...";

				ChargementUM.OChargeurUM OChUM = new ChargementUM.OChargeurUM();
				OChUM.AffecterConfiguration( OCnfTt );
				// The loader key joins FINESS, year and period with dots, for example F.2012.3.
				OChUM.AffecterCle( OTt.sFiness + "." + OTt.sAnnee + "." + OTt.sTrimestre );
				OChUM.AffecterFichierSejour( OTt.sFicSejEnt );
				OChUM.Charger();
				// The UM list loaded from the stay file becomes the processing object's reference
				// UM list.
				OTt.OCtrlUMCurr.lstUMRef = OChUM.RenvoiListeUM();

				this.LstUMEntreeDatagrid.Clear();

				// The UM dialog opens on the first run, after a new UM file is chosen, or when the
				// data has changed. Otherwise the existing UM list is written out again without
				// asking the user. The finally block below sets TraitementInitial back on every
				// run: OTt is new at each click and only GestionUM fills its UM list.
				if (TraitementInitial || ModifFichierEnt || OTt.VerifDonneesMod())
				{
					ModifFichierEnt = false;
					TraitementInitial = false;
					// GestionUM fills lstUM, which is written in import format to sFicImportUMRtt
					// before the dialog opens.
					OTt.GestionUM();
					OTt.CreationFichierUMFmtImport(OTt.sFicImportUMRtt, OTt.lstUM);

					// The dialog works on the current UM list with the authorisation and FINESS
					// references and knows the two save files.
					traitement.GestionUM.OGestionUM OGrUMCurr = new traitement.GestionUM.OGestionUM();
					OGrUMCurr.sFichierSauvegarde = OCnfTt.sFicUMSvg;
					OGrUMCurr.sFichierSauvegardeMnf = OCnfTt.sFicUMSvgMnf;
					OGrUMCurr.lstUMCurr = OTt.lstUM;
					OGrUMCurr.lstAutorRef = OTt.lstAutorisationRef;
					OGrUMCurr.lstFinessRef = OTt.lstFinessRef;
					OGrUMCurr.ShowDialog(this);
					// A dialog closed without validation cancels the run through the catch below.
					if (!OGrUMCurr.bValidation)
					{
						TraitementInitial = true;
						throw new Exception("Annulation de la gestion des UM");
					}

					// The list edited in the dialog replaces the processing object's list.
					OTt.lstUM = OGrUMCurr.lstUMCurr;
				}
				else
				{
					OTt.CreationFichierUMFmtImport(OTt.sFicImportUMRtt, OTt.lstUM);
				}
				// Runs in both branches, after the UM import file has been written.
				OTt.CreationFichierIUM();

				OTt.Traitement();
				// Medication paths are set after the main processing and before the complementary
				// file check, which gets the option code "1", "2" or "3".
				OTt.sFicMEDOri = this.sFicMED;
				OTt.sFicMEDATUOri = this.sFicMEDATU;
				OTt.CtlFichComp(RenvoiOptionMED());

				sbEtTt.Text = "Sauvegarde des données ...";
				// Saving precedes the export that produces sFicExp.
				OTt.Sauvegarde();

				OTt.Exportation();

				this.Cursor = Cursors.Default;
				sbEtTt.Text = "Traitement terminé";
				MessageBox.Show("Traitement terminé", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch ( Exception uex )
			{
				this.Cursor = Cursors.Default;
				this.sbEtTt.Text = "Traitement annulé";
				MessageBox.Show(uex.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				TraitementInitial = true;
				this.bTtOK = OTt.bTtOK;

				// Copied after success or failure; a path whose file was never produced makes the
				// matching menu item report it as missing.
				this.sFicExport = OTt.sFicExp;
				this.sLogPrlSej = OTt.sLogTtPrelSej;
				this.sLogErrPrlSej = OTt.sLogErrTtPrelSej;
				this.sLogCtrlUM = OTt.sLogCtrlUM;
				this.sLogCtrlUMEXPLOIT = OTt.sLogCtrlUMEXPLOIT;
				this.sLogPrlFct = OTt.sLogTtPrelFact;
				this.sLogPrlHpf = OTt.sLogTtPrelHosp;
				this.sLogPrlErrHpf = OTt.sLogTPrelErrHosp;
				this.sLogAnoSej = OTt.sLogAnoSej;
				this.sLogChn = OTt.sLogChainage;
				this.sLogCtlFct = OTt.sLogAnoFact;
				this.sLogSuiteRhs = OTt.sLogSeqSej;
				this.sLogSuiteRhsExploit = OTt.sLogSeqSejExploit;
				this.sLogDifGrp = OTt.sLogDifGrp;
				this.sLogCtlNumSej = OTt.sLogCtlNumSej;
				this.sLogCtlHpf = OTt.sLogCtlHpf;
				this.sLogCtlHpfErr = OTt.sLogCtlHpfErr;
				// Disposed only after every value has been copied out.
				OTt.Dispose();

			}
			try
			{
				// A failure here shows a message and skips the general report display.
				GestionLog();
			}
			catch ( Exception uex )
			{
				MessageBox.Show(uex.Message, "Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// The status text doubles as the outcome flag: the general report opens only when
			// neither catch block set "Traitement annulé".
			if ( this.sbEtTt.Text != "Traitement annulé" )
				mniVisuHTML.PerformClick();
		}

		public void GestionLog()
		{
			try
			{
				// The configuration is attached and previous sections removed, so each call
				// rebuilds the report from scratch.
				OLogCurr.OCnfCurr = OCnfTt;
				OLogCurr.Clear();

				// Each section is built from a title and a path; a detail link is added only when
				// its file exists.
				traitement.rapport.OLogDetail OLdNumSej = new traitement.rapport.OLogDetail( "Contrôle des N° de séjour SSR", this.sLogCtlNumSej );

				traitement.rapport.OLogDetail OLdPrlSej = new traitement.rapport.OLogDetail( "Contrôle de format RHS", this.sLogPrlSej );
				traitement.rapport.OLogLien OLnErrPrlSej = new traitement.rapport.OLogLien( "Voir détails", this.sLogErrPrlSej );
				if ( File.Exists( this.sLogErrPrlSej ) )
					OLdPrlSej.Add( OLnErrPrlSej );

				traitement.rapport.OLogDetail OLdPrlFct = new traitement.rapport.OLogDetail( "Contrôle de format RSF", this.sLogPrlFct );
				traitement.rapport.OLogLien OLnCtlFct = new traitement.rapport.OLogLien( "Voir détails", this.sLogCtlFct );
				if ( File.Exists( this.sLogCtlFct ) )
					OLdPrlFct.Add( OLnCtlFct );

				// Stays empty unless the UM control report exists, in which case it is replaced by
				// a titled section with its optional links, including the saved valid UM file.
				traitement.rapport.OLogDetail OLdCtrlUM = new traitement.rapport.OLogDetail();
				if ( File.Exists( this.sLogCtrlUM ) )
				{
					OLdCtrlUM = new traitement.rapport.OLogDetail( "Contrôles lors de la gestion des UM", this.sLogCtrlUM );
					traitement.rapport.OLogLien OLnCtrlUMExploit = new traitement.rapport.OLogLien( "Voir détails", this.sLogCtrlUMEXPLOIT );
					if ( File.Exists( this.sLogCtrlUMEXPLOIT ) )
						OLdCtrlUM.Add( OLnCtrlUMExploit );
					traitement.rapport.OLogLien OLnUMSvg = new traitement.rapport.OLogLien( "Fichier des UM valides", OCnfTt.sFicUMSvg );
					if ( File.Exists( OCnfTt.sFicUMSvg ) )
						OLdCtrlUM.Add( OLnUMSvg );
				}

				traitement.rapport.OLogDetail OLdAnoSej = new traitement.rapport.OLogDetail( "Compte-rendu de GENRHA", this.sLogAnoSej );
				traitement.rapport.OLogLien OLnDifGrp = new traitement.rapport.OLogLien( "Différence de groupage", this.sLogDifGrp );
				if ( File.Exists( this.sLogDifGrp ) )
					OLdAnoSej.Add( OLnDifGrp );
				// The same sequence file is linked both under the GENRHA section and under the
				// sequences section.
				traitement.rapport.OLogLien OLnSuiteAno = new traitement.rapport.OLogLien( "Voir détails", this.sLogSuiteRhsExploit );
				if ( File.Exists( this.sLogSuiteRhsExploit ) )
					OLdAnoSej.Add( OLnSuiteAno );

				traitement.rapport.OLogDetail OLdPrlHpf = new traitement.rapport.OLogDetail( "Contrôle de format du fichier HOSP-FACT", this.sLogPrlHpf );
				traitement.rapport.OLogLien OLnPrlErrHpf = new traitement.rapport.OLogLien( "Erreur de format du fichier HOSP-FACT", this.sLogPrlErrHpf );
				if ( File.Exists( this.sLogPrlErrHpf ) )
					OLdPrlHpf.Add( OLnPrlErrHpf );

				traitement.rapport.OLogDetail OLdCtlHpf = new traitement.rapport.OLogDetail( "Contrôles du fichier HOSP-FACT", this.sLogCtlHpf );
				traitement.rapport.OLogLien OLnCtlHpfErr = new traitement.rapport.OLogLien( "Erreur du fichier HOSP-FACT", this.sLogCtlHpfErr );
				if ( File.Exists( this.sLogCtlHpfErr ) )
					OLdCtlHpf.Add( OLnCtlHpfErr );

				traitement.rapport.OLogDetail OLdChn = new traitement.rapport.OLogDetail( "Compte-rendu de chaînage", this.sLogChn );

				traitement.rapport.OLogDetail OLdSuiteRhs = new traitement.rapport.OLogDetail( "Contrôles de séquences", this.sLogSuiteRhs );
				traitement.rapport.OLogLien OLnSuiteRhs = new traitement.rapport.OLogLien( "Voir détails", this.sLogSuiteRhsExploit );
				if ( File.Exists( this.sLogSuiteRhsExploit ) )
					OLdSuiteRhs.Add( OLnSuiteRhs );

				// A section enters the report only when its main file exists, whatever its links.
				if ( File.Exists( this.sLogCtlNumSej ) )
					OLogCurr.Add( OLdNumSej );
				if ( File.Exists( this.sLogPrlSej ) )
					OLogCurr.Add( OLdPrlSej );
				if ( File.Exists( this.sLogCtrlUM ) )
					OLogCurr.Add( OLdCtrlUM );
				if ( File.Exists( this.sLogPrlFct ) )
					OLogCurr.Add( OLdPrlFct );
				if ( File.Exists( this.sLogAnoSej ) )
					OLogCurr.Add( OLdAnoSej );
				if ( File.Exists( this.sLogPrlHpf ) )
					OLogCurr.Add( OLdPrlHpf );
				if ( File.Exists( this.sLogCtlHpf ) )
					OLogCurr.Add( OLdCtlHpf );
				if ( File.Exists( this.sLogChn ) )
					OLogCurr.Add( OLdChn );
				if ( File.Exists( this.sLogSuiteRhs ) )
					OLogCurr.Add( OLdSuiteRhs );

				// Writes the report; mniVisuHTML_Click then shows its sLogTraitXML.
				OLogCurr.GenereLog();
			}
			catch ( Exception uex )
			{
				// The message is wrapped with a heading; the inner exception passed on is that of
				// the caught exception.
				throw new commun.OException( "Génération des rappotrs" + Environment.NewLine + uex.Message, uex.InnerException );
			}
		}

		private String CalculVersionAGRAF()
		{
			// Executable, libraries, tables and schema files from the install, tables and
			// reference folders; CalculVersion works over the whole list, so changing it changes
			// which files feed the signature.
			String[] tFichiers = new String[]
			{
				OCnfTt.sDirExe + "\\AGRAF-SSR.exe",
				OCnfTt.sDirExe + "\\ANO1.dll",
				OCnfTt.sDirTab + "\\caracrrf.tab",
				OCnfTt.sDirTab + "\\codegeog.tab",
				OCnfTt.sDirExe + "\\QuateviaBDLib.dll",
				OCnfTt.sDirExe + "\\atihutils.dll",
				OCnfTt.sDirExe + "\\atihzip.dll",
				OCnfTt.sDirExe + "\\QuateviaZipLib64.dll",
				OCnfTt.sDirExe + "\\QuateviaZipLib.dll",
				OCnfTt.sDirTab + "\\ccamcssr.tab",
				OCnfTt.sDirTab + "\\tabragme.tab",
				OCnfTt.sDirTab + "\\tarbregn.tab",
				OCnfTt.sDirExe + "\\ControlIntegrite.dll",
				OCnfTt.sDirTab + "\\diag10sr.tab",
				OCnfTt.sDirExe + "\\genrha.dll",
				OCnfTt.sDirExe + "\\GestionArchivePOP.dll",
				OCnfTt.sDirExe + "\\Quatevia.Commun.ParametrageRepertoire.dll",
				OCnfTt.sDirExe + "\\Quatevia.ePOP3.dll",
				OCnfTt.sDirExe + "\\Quatevia.ePOP3.Interface.Client.dll",
				OCnfTt.sDirExe + "\\Quatevia.Network.dll",
				OCnfTt.sDirExe + "\\Quatevia.Tools.dll",
				OCnfTt.sDirExe + "\\Quatevia.Windows.Forms.dll",
				OCnfTt.sDirExe + "\\leclcssr.dll",
				OCnfTt.sDirExe + "\\libCtlRHS.dll",
				OCnfTt.sDirExe + "\\magiclib.dll",
				OCnfTt.sDirExe + "\\crcmagic.dll",
				OCnfTt.sDirExe + "\\nosem.dll",
				OCnfTt.sDirExe + "\\sortsol.dll",
				OCnfTt.sDirExe + "\\trific.dll",
				OCnfTt.sDirExe + "\\verifCRC.dll",
				OCnfTt.sDirExe + "\\ZipLib64.dll",
				OCnfTt.sDirExe + "\\CtrlCompSSR.dll",
				OCnfTt.sDirExe + "\\LinqBridge.dll",
				OCnfTt.sDirRef + "\\hosp_fact.sch",
				OCnfTt.sDirRef + "\\hosp_pmsi.sch",
				OCnfTt.sDirRef + "\\srhab.sch"
			};
			try
			{
				// Any failure is rethrown with a signature heading, and Pp_Load closes the form on
				// it.
				return UtilPOP.ControlIntegrite.CalculVersion( tFichiers );
			}
			catch ( Exception uex )
			{
				throw new commun.OException( "Signature de l'application erronée" + Environment.NewLine + uex.Message, uex.InnerException );
			}
		}

		private String CalculVersionCNAM()
		{
			// A narrower signature: six tables plus genrha.dll, passed to each processing object
			// as sSignCNAM.
			String[] tFichiers = new String[]
			{
				OCnfTt.sDirTab + "\\caracrrf.tab",
				OCnfTt.sDirTab + "\\ccamcssr.tab",
				OCnfTt.sDirTab + "\\codegeog.tab",
				OCnfTt.sDirTab + "\\diag10sr.tab",
				OCnfTt.sDirTab + "\\tabragme.tab",
				OCnfTt.sDirTab + "\\tarbregn.tab",
				OCnfTt.sDirExe + "\\genrha.dll"
			};
			try
			{
				return UtilPOP.ControlIntegrite.CalculVersion( tFichiers );
			}
			catch ( Exception uex )
			{
				throw new commun.OException( "Signature CNAM erronée" + Environment.NewLine + uex.Message, uex.InnerException );
			}
		}


		#region gestion des rapports
		private void mniLogChain_Click( object sender, System.EventArgs e )
		{
			try
			{
				// Same pattern for the chaining report.
				if ( System.IO.File.Exists( this.sLogChn ) )
					Process.Start( this.sLogChn );
				else
					throw new OException( "Ce rapport n'a pas été généré lors du traitement précédent" + Environment.NewLine );
			}
			catch ( Exception uex )
			{
				MessageBox.Show( uex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
		}

		private void miSeqErrExploit_Click( object sender, System.EventArgs e )
		{
			try
			{
				// Same pattern for the usable sequence error file.
				if ( System.IO.File.Exists( this.sLogSuiteRhsExploit ) )
					Process.Start( this.sLogSuiteRhsExploit );
				else
					throw new OException( "Ce rapport n'a pas été généré lors du traitement précédent" + Environment.NewLine );
			}
			catch ( Exception uex )
			{
				MessageBox.Show( uex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
		}

		private void miSeqErrLog_Click( object sender, System.EventArgs e )
		{
			try
			{
				// Same pattern for the sequence report.
				if ( System.IO.File.Exists( this.sLogSuiteRhs ) )
					Process.Start( this.sLogSuiteRhs );
				else
					throw new OException( "Ce rapport n'a pas été généré lors du traitement précédent" + Environment.NewLine );
			}
			catch ( Exception uex )
			{
				MessageBox.Show( uex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
		}

		private void mniLogCtlNumSej_Click( object sender, System.EventArgs e )
		{
			try
			{
				// Same pattern for the stay number control report.
				if ( System.IO.File.Exists( this.sLogCtlNumSej ) )
					Process.Start( this.sLogCtlNumSej );
				else
					throw new OException( "Ce rapport n'a pas été généré lors du traitement précédent" + Environment.NewLine );
			}
			catch ( Exception uex )
			{
				MessageBox.Show( uex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
		}

		private void mniCtlHPFLog_Click( object sender, EventArgs e )
		{
			try
			{
				// Same pattern for the HOSP-FACT control report.
				if ( System.IO.File.Exists( this.sLogCtlHpf ) )
					Process.Start( this.sLogCtlHpf );
				else
					throw new OException( "Ce rapport n'a pas été généré lors du traitement précédent" + Environment.NewLine );
			}
			catch ( Exception uex )
			{
				MessageBox.Show( uex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
		}

		private void mniCtlHPFErr_Click( object sender, EventArgs e )
		{
			try
			{
				// Same pattern for the HOSP-FACT files in error.
				if ( System.IO.File.Exists( this.sLogCtlHpfErr ) )
					Process.Start( this.sLogCtlHpfErr );
				else
					throw new OException( "Ce rapport n'a pas été généré lors du traitement précédent" + Environment.NewLine );
			}
			catch ( Exception uex )
			{
				MessageBox.Show( uex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
		}
		#endregion

		private void OFrmPp_Closing( object sender, System.ComponentModel.CancelEventArgs e )
		{
			
				// The virtual disk is unmounted only when drive A: reports a volume name; closing
				// is never cancelled here.
				if (OutilsDisque.OLecteur.RenvoiNomVolume("A:") != String.Empty)
				{
					configuration.VirtualFoin OVF = new configuration.VirtualFoin();
					OVF.UnMountDiskFoin();
				}

		}

		private void menuItemParamRep_Click( object sender, EventArgs e )
		{
			try
			{
				// The wait cursor covers only the creation of the window, which is shown without
				// blocking.
				this.Cursor = Cursors.WaitCursor;
				FrmParam OFrmParam = new FrmParam();
				OFrmParam.Show();

			}
			catch ( Exception ex )
			{
				MessageBox.Show( ex.Message );
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		private void menuItemExportParam_Click( object sender, EventArgs e )
		{
			// A new local dialog; the form's fbdDialog field is left untouched.
			FolderBrowserDialog fbdDialog = new FolderBrowserDialog();


			if ( fbdDialog.ShowDialog() == DialogResult.OK )
			{
				// The settings are written as export.zip in the chosen folder; ExporterParametre's
				// result picks the message.
				if ( ParamRepertoire.ExporterParametre( "AGRAF-SSR", fbdDialog.SelectedPath + @"\export.zip" ) )
				{
					MessageBox.Show( string.Format(
					"L'enregistrement des paramètres de l'utilisateur dans le fichier {0} s'est réalisé avec succès.", fbdDialog.SelectedPath + @"\export.zip" ), "Information", MessageBoxButtons.OK, MessageBoxIcon.Information );

				}
				else
				{
					MessageBox.Show( "L'export a généré une erreur.", "Erreur", MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
			}
		}

		private void menuItemImportParam_Click( object sender, EventArgs e )
		{
			//Exporter un profil
			if ( MessageBox.Show( "Voulez vous sauvegarder votre profile actuel?", "sauvegarder votre profile actuel", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
			{
				// Optional backup of the current settings through the export handler before
				// importing.
				menuItemExportParam_Click( this, null );
			}

			OpenFileDialog OFDialog = new OpenFileDialog();
			DialogResult bResultOpenDialog;
			//Dans le cas où on choisit une autre importation, on choisit un autre fichier
			if ( MessageBox.Show( "Voulez vous importer un autre profile?", "Importation de profile", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
			{

				bResultOpenDialog = OFDialog.ShowDialog();
				if ( bResultOpenDialog == DialogResult.OK )
				{
					// The chosen file is imported into the QUATEVIA folder under the local
					// application data folder.
					if ( ParamRepertoire.ImporterParametre( OFDialog.FileName, Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) +@"\QUATEVIA" ) )
					{
						MessageBox.Show( "L'import des paramètres s'est réalisé avec succès", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information );

						// Both settings sets are reloaded, then the application exits so the next
						// start reads the imported values.
						Quatevia.Commun.ParametrageRepertoire.Properties.Settings.Default.Reload();
						Properties.Settings.Default.Reload();

						MessageBox.Show( "Fermeture de l'application pour la mise à jour des paramètres", "Fermeture de l'application", MessageBoxButtons.OK, MessageBoxIcon.Information );
						Application.Exit();

					}
					else
					{
						MessageBox.Show( "L'import a généré une erreur", "Erreur", MessageBoxButtons.OK, MessageBoxIcon.Error );
					}
				}
			}
		}

		 private void mniVisuHTML_Click( object sender, EventArgs e )
		{
			// The viewer is built before the try so that both paths can close it.
			traitement.rapport.OFrmLog OFRed = new traitement.rapport.OFrmLog( "Rapport d'erreur du logiciel AGRAF" );
			try
			{
                // Shows the XML of the general report built by GestionLog.
                OFRed.ViewLog( this.OLogCurr.sLogTraitXML );
				OFRed.ShowDialog( this );
                OFRed.Close();
			}
			catch
			{
			    MessageBox.Show( "Problème d'affichage du rapport d'erreur", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information );

			    OFRed.Close();
        }
		}

		private void mniVisuTEXT_Click( object sender, EventArgs e )
		{
			try
			{
				// Every file in the log folder ending in ".txt" opens with its associated program;
				// the comparison is case-sensitive, so ".TXT" files are skipped.
				foreach ( String sLogFile in System.IO.Directory.GetFiles( OCnfTt.sDirLog ) )
				{
					if ( sLogFile.EndsWith( ".txt" ) )
					{
						Process.Start( sLogFile );
					}
				}
			}
			catch
			{
				MessageBox.Show( "Problème d'affichage des rapports d'erreurs", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
		}

		private void bFicImportUM_Click( object sender, EventArgs e )
		{
			// Set before the dialog opens, so even a cancelled choice makes the next launch open
			// the UM dialog.
			ModifFichierEnt = true;
			oFileDlg.Title = lbFicImportUM.Text;
			oFileDlg.Filter = "All Files (*.*)|*.*";
			if ( oFileDlg.ShowDialog() == DialogResult.OK )
			{
				tbFicImportUM.Text = oFileDlg.FileName;
				this.sFicUM = tbFicImportUM.Text;
			}
		}

		private void rbMED_CheckedChanged( object sender, EventArgs e )
		{
			// No ATU: the ATU box is disabled and emptied, and "dont" in the MED label becomes
			// "hors", so "MED dont ATU" reads "MED hors ATU"; Replace changes nothing when the
			// word is absent.
			if ( rbMED.Checked )
			{
				lbFicMEDATU.Visible = false;
				tbficMEDATU.Enabled = false;
				bFicMEDATU.Enabled = false;
				bCLearFicMEDATU.Enabled = false;
				tbficMEDATU.Text = String.Empty;
				this.lbFicMED.Text = lbFicMED.Text.Replace( "dont", "hors" );
			}
		}

		private void rbMEDATU_UnFic_CheckedChanged( object sender, EventArgs e )
		{
			// One file for both: the ATU box is disabled and emptied, and the label turns "hors"
			// into "dont".
			if ( rbMEDATU_UnFic.Checked )
			{
				lbFicMEDATU.Visible = false;
				tbficMEDATU.Enabled = false;
				bFicMEDATU.Enabled = false;
				bCLearFicMEDATU.Enabled = false;
				tbficMEDATU.Text = String.Empty;
				this.lbFicMED.Text = lbFicMED.Text.Replace( "hors", "dont" );
			}
		}

		private void rbMEDATU_DeuxFic_CheckedChanged( object sender, EventArgs e )
		{
			if ( rbMEDATU_DeuxFic.Checked )
			{
				// The only option that enables the ATU box; its text is kept, and the label reads
				// "hors" again.
				lbFicMEDATU.Visible = true;
				tbficMEDATU.Enabled = true;
				bFicMEDATU.Enabled = true;
				bCLearFicMEDATU.Enabled = true;
				this.lbFicMED.Text = lbFicMED.Text.Replace( "dont", "hors" );
			}
		}

		private void bClearFIcMed_Click( object sender, EventArgs e )
		{
			// The stored copy is cleared too; the setting itself is written only at the next
			// launch.
			tbFicMED.Text = String.Empty;
			this.sFicMED = tbFicMED.Text;
		}

		private void bFicMED_Click( object sender, EventArgs e )
		{
			oFileDlg.Title = lbFicMED.Text;
			oFileDlg.Filter = "All Files (*.*)|*.*";
			if ( oFileDlg.ShowDialog() == DialogResult.OK )
			{
				tbFicMED.Text = oFileDlg.FileName;
				this.sFicMED = tbFicMED.Text;
			}
		}

		private void bCLearFicMEDATU_Click( object sender, EventArgs e )
		{
			// Same as for the MED file, applied to the ATU file.
			tbficMEDATU.Text = String.Empty;
			this.sFicMEDATU = tbficMEDATU.Text;
		}

		private void bFicMEDATU_Click( object sender, EventArgs e )
		{
			oFileDlg.Title = lbFicMEDATU.Text;
			oFileDlg.Filter = "All Files (*.*)|*.*";
			if ( oFileDlg.ShowDialog() == DialogResult.OK )
			{
				tbficMEDATU.Text = oFileDlg.FileName;
				this.sFicMEDATU = tbficMEDATU.Text;
			}
		}

		private void xpGroupBox1_StateChanged( object sender, EventArgs e )
		{
			if ( xpGroupBox1.Status == XPGroupBox.GroupBoxState.Collapsed )
			{
				// Collapse removes the box height h from the form, moves both panels up by h and
				// shrinks the group by h; expand restores the captured form and group heights and
				// moves the panels down by h.
				this.Height = this.Height - this.oriHeightXPBox;
				panel1.Location = new Point( panel1.Location.X, panel1.Location.Y - this.oriHeightXPBox );
				panel2.Location = new Point( panel2.Location.X, panel2.Location.Y - this.oriHeightXPBox );
				gbFICHCOMP.Height = gbFICHCOMP.Height - this.oriHeightXPBox;
				xpGroupBox1.Text = "Ouvrir Options";
			}
			else
			{
				this.Height = this.oriHeight;
				panel1.Location = new Point( panel1.Location.X, panel1.Location.Y + this.oriHeightXPBox );
				panel2.Location = new Point( panel2.Location.X, panel2.Location.Y + this.oriHeightXPBox );
				gbFICHCOMP.Height = this.oriHeightGbFICHCOMP;

				xpGroupBox1.Text = "Fermer Options";
			}
		}

		private XPGroupBox.GroupBoxState RenvoiStatutGbMED( String sStatut )
		{
			XPGroupBox.GroupBoxState eStatut;
			// "1" gives Collapsed; "0" and any other value, empty included, give Expanded.
			if ( sStatut == "0" )
				eStatut = XPGroupBox.GroupBoxState.Expanded;
			else if ( sStatut == "1" )
				eStatut = XPGroupBox.GroupBoxState.Collapsed;
			else
				eStatut = XPGroupBox.GroupBoxState.Expanded;
			return eStatut;
		}

		private String RenvoiOptionMED()
		{
			// Default "1" (no ATU), "2" for one ATU file, "3" for two files; RestituEtaParam reads
			// the same codes back.
			String sOptionMED = "1";
			if ( rbMEDATU_UnFic.Checked )
				sOptionMED = "2";
			else
				if ( rbMEDATU_DeuxFic.Checked )
					sOptionMED = "3";
			return sOptionMED;
		}

		private void btClearRHS_Click(object sender, EventArgs e)
		{
			// Only the box is cleared; the stored path changes at the next launch, which reads the
			// box.
			this.ztPathRhs.Text = String.Empty;
		}

		private void btClearRSF_Click( object sender, EventArgs e )
		{
			this.ztPathRsf.Text = String.Empty;
		}

		private void btClearHosp_Click(object sender, EventArgs e)
		{
			this.ztPathHosp.Text = String.Empty;
		}

		private void bClearImportUM_Click( object sender, EventArgs e )
		{
			// The UM copy keeps its old value until the launch takes it again from the box.
			this.tbFicImportUM.Text = String.Empty;
		}

		private void btPathHosp_Click( object Sender, System.EventArgs e )
		{
			// Only fills the box; an empty box at launch leads to the offer to generate the file.
			this.sbEtTt.Text = "";
			oFileDlg.Title = lbPathHosp.Text;

			oFileDlg.InitialDirectory = "c:\\";

			oFileDlg.Filter = "All Files (*.*)|*.*";
			if ( oFileDlg.ShowDialog() == DialogResult.OK )
			{
				ztPathHosp.Text = oFileDlg.FileName;
			}
		}
	}
}
