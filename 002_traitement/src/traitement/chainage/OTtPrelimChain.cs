using System;
using System.IO;
using System.Text;
using System.CodeDom.Compiler;
using traitement.chainage.format;
using traitement.facture.format;
using commun;
using configuration;
namespace traitement.chainage
{
	//****************************************************************
	//****																			*							
	//****	CLASSE DE GESTION DES TRAITEMENTS LIES AUX FICHIERS HOSP*
	//****																			*							
	//****************************************************************

	/// <summary>
	/// Créer un fichier HOSP trié.
	/// </summary>
	public class OTtPrelimChain
	{
		TempFileCollection TmpCol;
		private CTrier OTriCurr;															//Création de l'objet
		private OConfig ConfCurr;														// objet configuration
		private string Param = string.Empty;

		/// <summary>
		/// Classe de traitement des chaînages
		/// </summary>
		public OTtPrelimChain()
		{
			TmpCol = new TempFileCollection();
			// All working files sit in the collection's base path with keepFile set to false. That
			// lets Dispose remove them through TmpCol.Delete().
			TmpCol.AddFile(TmpCol.BasePath + FICHIER_HOSP, false);
			TmpCol.AddFile(TmpCol.BasePath + FICHIER_HOSP_RTT, false);
			TmpCol.AddFile(TmpCol.BasePath + FICHIER_HOSP_SRT, false);
			TmpCol.AddFile(TmpCol.BasePath + FICHIER_TRI, false);
			TmpCol.AddFile(TmpCol.BasePath + FICHIER_ANSI_HOSP, false);
			TmpCol.AddFile(TmpCol.BasePath + FICHIER_LOG_ANSI, false);
			TmpCol.AddFile(TmpCol.BasePath + FICHIER_REF, false);
			TmpCol.AddFile(TmpCol.BasePath + FICHIER_REF_DEF, false);
			OTriCurr= new CTrier();
		}

		/// <summary>
		/// Objet contenant les informations de configuration
		/// </summary>
		public OConfig OConfCurr
		{
			get { return ConfCurr; }
			set { ConfCurr = value; }
		}


		//----------------------------------------
		//			CONSTANTES
		//----------------------------------------
		private const string FICHIER_HOSP = "hosp.$$$";
		private const string FICHIER_HOSP_RTT = "hosp.$$$.rtt";
		private const string FICHIER_HOSP_SRT = "hosp.$$$.srt";
		private const string FICHIER_TRI = "tri_hosp.ssp";
		private const string FICHIER_ANSI_HOSP = "hpf.ansi";
		private const string FICHIER_LOG_ANSI = "hpf.ansi.log";
		private const string FICHIER_REF = "nument.$$$";
		private const string FICHIER_REF_DEF = "nument.$$$.def";
		private const string PREF_HOSP = ".hpf";
		private const string EXTENSION_LOG = ".log.txt";
		private const string EXTENSION_ERR = ".fmt.err.txt";
		private const string EXTENSION_CTL_LOG = ".ctl.log.txt";
		private const string EXTENSION_CTL_ERR = ".ctl.err.txt";
		private const string STR_LIMITEUR = "0x00";
		private const string STR_SEPARATEUR = "0x0D,0x0A";

		/// <summary>
		/// Chemin du fichier log
		/// </summary>
		public string sFicLog
		{
			// The log paths depend on Param, so MajParam must be called before Controlprel, or the
			// names start with the bare ".hpf" prefix.
			get { return OConfCurr.sDirLog + @"\" + Param + PREF_HOSP + EXTENSION_LOG; }
		}
		/// <summary>
		/// Chemin du fichier des erreurs
		/// </summary>
		public string sFicErr
		{
			get { return OConfCurr.sDirLog + @"\" + Param + PREF_HOSP + EXTENSION_ERR; }
		}
		/// <summary>
		/// Chemin du fichier log de contrôle
		/// </summary>
		public string sFicCtlLog
		{
			get { return OConfCurr.sDirLog + @"\" + Param + PREF_HOSP + EXTENSION_CTL_LOG; }
		}
		/// <summary>
		/// Chemin du fichier des erreurs de contrôle
		/// </summary>
		public string sFicCtlErr
		{
			get { return OConfCurr.sDirLog + @"\" + Param + PREF_HOSP + EXTENSION_CTL_ERR; }
		}
		/// <summary>
		/// Chemin du fichier HOSP
		/// </summary>
		public string sHospDef
		{
			get { return TmpCol.BasePath + FICHIER_HOSP_SRT; }
		}
		/// <summary>
		/// Chemin d'accès au fichier d'entrée (HOSP 'brut')
		/// </summary>
		private string sFicHosp
		{
			// A write-only setter that copies the given file over hosp.$$$, overwriting any
			// existing file.
			set { System.IO.File.Copy(value, TmpCol.BasePath + FICHIER_HOSP, true); }
		}
		/// <summary>
		/// Chemin d'accès au fichier d'entrée (HOSP 'brut')
		/// </summary>
		private string sFicHospCtl
		{
			get { return TmpCol.BasePath + FICHIER_HOSP; }
		}
		/// <summary>
		/// Chemin d'accès au fichier Hosp contrôlé
		/// </summary>
		private string sFicHospRtt
		{
			get { return TmpCol.BasePath + FICHIER_HOSP_RTT; }
		}
		/// <summary>
		/// Chemin d'accès au fichier temporaire des numéros d'entrée
		/// </summary>
		private string sFicRefTmp
		{
			get { return TmpCol.BasePath + FICHIER_REF; }
		}
		/// <summary>
		/// Chemin du fichier référence des factures (numéro dossier)
		/// </summary>
		public string sFicRefFact
		{
			get { return TmpCol.BasePath + FICHIER_REF_DEF; }
		}
		/// <summary>
		/// Chemin d'accès au fichier Tri
		/// </summary>
		private string sFicTri
		{
			get { return TmpCol.BasePath + FICHIER_TRI; }
		}



		/// <summary>
		/// Met à jour le paramètre d'appel de la fenêtre (Nom du serveur ePOP3)
		/// </summary>
		public void MajParam(string sParametres)
		{
			Param = sParametres;
		}

		//---------------------------------------------------
		//	Contrôle et tri d'un fichier HOSP-FACT
		// Syntaxe:
		//		Controlprel(FicHosp, FicRef);
		//---------------------------------------------------
		public void Controlprel(string sHosp, string sFicRef)
		{
			OAnyToAnsi OConvAnsiCurr = new OAnyToAnsi();
			try
			{
				// Création du fichier de référence à partir du fichier de référence des factures
				CopieFichierRef(sFicRef, sFicHospCtl);
				// Copie du fichier pour création fichier temporaire Tri
				System.IO.File.Copy(sFicHospCtl, sFicRefTmp, true);

				ChargeFichConf(sFicTri, sFicRefTmp, sFicRefFact);
				ulong lResult, lEntree;
				// LanceTri signals failure with any non-zero return, and the input and output
				// counts it returns are not used. The reference sort must succeed before the HOSP
				// file is handled, because sFicRefFact is its output.
				if (OTriCurr.LanceTri(sFicTri, out lResult, out lEntree) != 0)
				{
					throw new OException("Tri du fichier de référence erroné" + Environment.NewLine);
				}

				// An empty or blank sHosp keeps whatever hosp.$$$ already holds, which here is the
				// billing reference file copied there by CopieFichierRef. Otherwise the given file
				// is copied over it through the sFicHosp setter.
				if (sHosp.Trim() != string.Empty)
				{
					if (!System.IO.File.Exists(sHosp))
					{
						throw new OException("Fichier HOSP-FACT non existant, veuiller modifier le chemin d'accès" + Environment.NewLine);
					}
					sFicHosp = sHosp;
				}

				// Columns 1 to 4000 are kept during the ANSI conversion. Longer lines lose their
				// tail here and then fail the length check in CreateFichCont.
				OConvAnsiCurr.CreaAny2Ansi(sFicHospCtl,			//fichier brut
					TmpCol.BasePath + FICHIER_ANSI_HOSP,									//fichier ANSI converti
					TmpCol.BasePath + FICHIER_LOG_ANSI,										//fichier eventuels erreurs
					1,																		//numéro de la première colonne valide
					4000);																	//numéro de la dernière colonne valide

				CreateFichCont(TmpCol.BasePath + FICHIER_ANSI_HOSP, sFicHospRtt);	//Contrôle du fichier Hosp

				// The same tri_hosp.ssp configuration file is rewritten with the new input and
				// output. The reference sort therefore has to finish before this call.
				ChargeFichConf(sFicTri, sFicHospRtt, sHospDef); //Supprime les doublons

				if (OTriCurr.LanceTri(sFicTri, out lResult, out lEntree) != 0)
				{
					throw new OException("Tri du fichier erroné" + Environment.NewLine);
				}
			}
			catch (Exception e)
			{
      
				// Only e.Message is carried forward and the inner exception of e is passed on, so
				// the stack trace of e itself is lost.
				throw new OException("Traitement du fichier HOSP-FACT" + Environment.NewLine + e.Message, e.InnerException);
			}
		}

		//----------------------------------------------------------------------
		//	Création du fichier de reférence à partir du fichier des factures
		//----------------------------------------------------------------------
		// Suppression des doublons
		//--------------------------
		private void CopieFichierRef(string FicHosp, string FicRef)
		{
			// Reads the billing reference file and writes one line per distinct admission number
			// to FicRef. Each output line carries the trimmed number twice, once padded left to
			// LG_NUMADMINSEJ and once to LG_NUM_ENTREE, so the sort key at column 0 is the
			// right-aligned number.
			StreamReader StrIn = new StreamReader(FicHosp,Encoding.Default);
			StreamWriter StrOut = new StreamWriter(FicRef,false,Encoding.Default);
			string sNoDossierCurr=string.Empty;	
			// This sentinel only has to differ from the first number read in the loop, so that the
			// first qualifying line is always written.
			string sNoDossierMem = "@@@@@@@@@";
			string sLigneCurr=string.Empty;
			try
			{
				sLigneCurr = StrIn.ReadLine();

				// Traitement du premier enregistrement
				if(sLigneCurr != null && sLigneCurr.Length > ORSF.ENTETE)
				{
					// The number is trimmed before padding, here as in the loop. The first line
					// is tested against a fixed length of 59 rather than the field bounds used in
					// the loop.
					sNoDossierCurr = sLigneCurr.Substring(OFmtRSF_A.POS_NUM_ENTREE,OFmtRSF_A_SSR.LG_NUM_ENTREE).Trim();
					StrOut.WriteLine("{0}{1}",sNoDossierCurr.PadLeft(OFmtRSF_A.LG_NUMADMINSEJ),sNoDossierCurr.PadLeft(OFmtRSF_A_SSR.LG_NUM_ENTREE));
				}
				sLigneCurr = StrIn.ReadLine();
				
				// Analyse enreg. pour extraction mumero admin/sejour
				while(sLigneCurr != null)
				{
					if(sLigneCurr.Trim() != string.Empty)
						if(sLigneCurr.Length > OFmtRSF_A.POS_NUM_ENTREE + OFmtRSF_A_SSR.LG_NUM_ENTREE)
					{
						// Duplicates are dropped only when they sit on consecutive lines, because
						// only the last written number is kept for comparison. The sort run
						// afterwards with FILTER(DUPLICATES,RECORD) removes the rest.
						sNoDossierCurr = sLigneCurr.Substring(OFmtRSF_A.POS_NUM_ENTREE,OFmtRSF_A_SSR.LG_NUM_ENTREE).Trim();
						// Suppression des doublons
						if(sNoDossierCurr != sNoDossierMem)
						{
							StrOut.WriteLine("{0}{1}",sNoDossierCurr.PadLeft(OFmtRSF_A.LG_NUMADMINSEJ),sNoDossierCurr.PadLeft(OFmtRSF_A_SSR.LG_NUM_ENTREE));
							sNoDossierMem = sNoDossierCurr;
						}
					}
					sLigneCurr = StrIn.ReadLine();
				}
			}
			catch(Exception ex)
			{
				throw new OException("Génération du fichier temporaire erroné" + Environment.NewLine + ex.Message,ex.InnerException);
			}
			finally
			{
				StrOut.Close();
				StrIn.Close();
			}
		}
		

		//------------------------------------------------
		//	Controle des enregistrements d'un fichier HOSP-FACT
		//	Création fichier log, rejet, enreg. filtrés
		//------------------------------------------------
		private void CreateFichCont(string FicEntree, string FicSortie)
		{
			StreamReader StrLectureCurr = new StreamReader(FicEntree,Encoding.Default);
			StreamWriter StrSortieCurr = null;
			StreamWriter StrLogCurr = null;
			StreamWriter StrErrCurr = null;
			try
			{
				StrSortieCurr = new StreamWriter(FicSortie,false,Encoding.Default);
				StrLogCurr = new StreamWriter(sFicLog,false,Encoding.Default);
				StrErrCurr = new StreamWriter(sFicErr,false,Encoding.Default);

				int nbSansErrEnreg = 0;
				int nbEnregMalForm = 0;
				int nbIgnorEnreg=0;
				int nbEnreg=0;

				string sEnregCurr = string.Empty;
				StrLogCurr.WriteLine("------------------------------------------------------------------------");
				StrLogCurr.WriteLine("\t\t\tCONTROLE DE FORMAT DU FICHIER HOSP-FACT");
				StrLogCurr.WriteLine();
				StrLogCurr.WriteLine("  Date du traitement: {0}", DateTime.Now.ToString());
				StrLogCurr.WriteLine("------------------------------------------------------------------------");
				StrLogCurr.WriteLine();
				StrErrCurr.WriteLine("------------------------------------------------------------------------");
				StrErrCurr.WriteLine("\t\t\tERREUR DE FORMAT DU FICHIER HOSP-FACT");
				StrErrCurr.WriteLine();
				StrErrCurr.WriteLine("  Date du traitement: {0}", DateTime.Now.ToString());
				StrErrCurr.WriteLine("------------------------------------------------------------------------");
				StrErrCurr.WriteLine();
				// Blank lines are counted in nbEnreg, so the "lines read" total includes them.
				while ((sEnregCurr = StrLectureCurr.ReadLine()) != null)
				{
					// Comptage enreg.
					nbEnreg++;
					// Suppression des enreg. vides
					if (sEnregCurr.Trim().Length == 0)
						nbIgnorEnreg++;
					// Controle de longueur
					else if (sEnregCurr.Length == OFmtHospFact.LG_ENRGT)
					{
						// Comptage enreg. sans erreur
						nbSansErrEnreg += 1;
						StrSortieCurr.WriteLine(sEnregCurr);
					}
					else
					{
						nbEnregMalForm += 1;
						StrErrCurr.WriteLine(sEnregCurr);
					}
				}

				StrLogCurr.WriteLine("NB LIGNES LUES              : {0}", nbEnreg.ToString());
				StrLogCurr.WriteLine("NB LIGNES CORRECTES         : {0}", nbSansErrEnreg.ToString());
				StrLogCurr.WriteLine("NB LIGNES ERRONEES          : {0}", nbEnregMalForm.ToString());

				if (nbEnregMalForm > 0)
				{
					StrLogCurr.WriteLine("   => Vous pouvez visualiser la liste des erreurs");
					StrLogCurr.WriteLine("      en utilisant le menu {Visualiser | Conrôle du fichier HOSP-FACT | Contrôle de format | Enregistrements en erreur}");
				}
				StrLogCurr.WriteLine("NB LIGNES IGNOREES (VIDES)  : {0}", nbIgnorEnreg.ToString());

				StrLogCurr.WriteLine("----------------------------------------------------");

				if(nbSansErrEnreg == 0)
				{
					throw new OException("Aucun enregistrement correct" + Environment.NewLine);
				}
			}
			catch(Exception err) 
			{
				// This rethrow resets the stack trace, but the finally block still closes all four
				// streams.
				throw err;
			}
			finally
			{
				if (StrLogCurr != null)
					StrLogCurr.Close();
				if (StrSortieCurr != null)
					StrSortieCurr.Close();
				StrLectureCurr.Close();
				if (StrErrCurr != null)
					StrErrCurr.Close();
			}

		}


		//----------------------------------------------------------
		//	Création du fichier de configuration pour traitement TRI
		//----------------------------------------------------------
		private void ChargeFichConf (string FileConf, string FileIn, string FileOut)
		{
			StreamWriter StrConfCurr = new StreamWriter(FileConf,false,Encoding.Default);
			try
			{
				// Définition du fichier en entrée
				StrConfCurr.WriteLine("INPUTFILE("+FileIn+")");
				// Définition du fichier de sortie
				StrConfCurr.WriteLine("OUTPUTFILE("+FileOut +")");
				// Spécification syntaxe des lignes (Delimiteurs...)
				StrConfCurr.WriteLine (@"FILETYPE(DELIMITED," + '"' + STR_LIMITEUR + '"' + @" ," + '"' + STR_SEPARATEUR + '"' + @")");
				// Contrôle doublons avec valeurs spécifiques
				StrConfCurr.WriteLine("KEY(String,ASC,0,0,20)");
				// Filtrage des lignes dupliquées
				StrConfCurr.WriteLine("FILTER(DUPLICATES,RECORD)");
			}
			catch
			{
				throw new OException("Création du fichier de tri" + Environment.NewLine);
			}
			finally
			{
				StrConfCurr.Close();
			}
		}

		//-------------------------------------------------
		// Libère la place mémoire
		//-------------------------------------------------
		public void Dispose()
		{
			Param = null;
			OTriCurr = null;
			// This deletes every registered temporary file, including sHospDef and sFicRefFact.
			// Callers must finish reading them before Dispose.
			TmpCol.Delete();
		}
	}
}
