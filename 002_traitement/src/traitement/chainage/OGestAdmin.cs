/*
 * Loads stay files and billing files into a database through text imports, cross-checks their
 * administrative, stay and entry numbers, and writes control logs that list the inconsistencies.
 * Stay lines are cut down to two number fields, sorted by CTrier with a duplicate filter, and
 * imported as HOSP_PMSI next to the SRHAB_REF stay reference. Billing files are imported as
 * HOSP_FACT and FACT_REF and checked against those tables. OConfCurr must be set before Initialise
 * or any path property is used, and CreaHOSP_REF must run before CreaFACT_REF because the billing
 * cleanup and checks query HOSP_PMSI and SRHAB_REF. Duplicate numbers found in the stay checks are
 * kept in two public lists, and Dispose deletes the registered work files.
 */
#region Using Directive

using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.Text;

using QUATEVIA.API.PP.UTILS.BD;
using traitement.chainage.format;
using configuration;
using commun;

#endregion

namespace traitement.chainage
{
	/// <summary>
	/// Each check block opens its own OleDbConnection and log writers and closes them in its
	/// finally clause; between calls the object keeps only paths, the temp file list, the sorter
	/// and the duplicate lists.
	/// </summary>
	public class OGestAdmin
	{
		#region Variables Privées

		string Param = string.Empty;
		private OConfig ConfCurr;
		/// <summary>
		/// Collects the work file paths registered by Initialise so Dispose can delete them; its
		/// BasePath also prefixes the two files written before sorting.
		/// </summary>
		private TempFileCollection TmpCol;
		private CTrier OTriCurr;
		/// <summary>
		/// Shared buffer reused by FmtHpmsi for every line; the check blocks in CreaFACT_REF and
		/// CreaHOSP_REF declare local builders of the same name that hide this field inside their
		/// blocks.
		/// </summary>
		private StringBuilder sbInter;
		private string FicLogCtlSej = string.Empty;
		private string FicCtlLogHpf = string.Empty;
        private string FicCtlLogErrHpf = string.Empty;

		#endregion

		#region Variables Publiques

		/// <summary>
		/// Administrative numbers that CreaHOSP_REF found paired with more than one distinct stay
		/// number, trimmed; entries are only ever appended, so repeated calls accumulate them.
		/// </summary>
		public ArrayList alDblNumAdmin;
		/// <summary>
		/// Stay numbers that CreaHOSP_REF found paired with more than one distinct administrative
		/// number, trimmed; also only appended to.
		/// </summary>
		public ArrayList alDblNumSej;

		#endregion

		#region Propriétés

		//-------------------------------------------------------
		public OConfig OConfCurr
		{
			get { return ConfCurr; } 
			set { ConfCurr = value; } 
		}
		//-------------------------------------------------------
		public string sConnectionBase
		{
			get 
			{ 
				// Rebuilt from OConfCurr.sFicBd on every read, so a null OConfCurr makes every
				// database call fail here with a NullReferenceException.
				return @"Provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + OConfCurr.sFicBd; 
			} 
		}
		//-------------------------------------------------------
		private string sFicCfgHpmsi
		{
			// Schema fragments for the text imports; ImporterFichier copies one of them under a
			// section header into schema.ini.
			get { return OConfCurr.sDirRef + @"\hosp_pmsi.sch"; } 
		}
		//-------------------------------------------------------
		private string sFicCfgHfact
		{
			get { return OConfCurr.sDirRef + @"\hosp_fact.sch"; } 
		}
		//-------------------------------------------------------
		private string sFicCfgSejref
		{
			get { return OConfCurr.sDirRef + @"\srhab.sch"; } 
		}
		//-------------------------------------------------------
		public string sFicInterSej
		{
			get 
			{ 
				return OConfCurr.sDirWks + @"\srhab.tmp.txt"; 
			} 
			set
			{
				// Assigning a path copies that file to the fixed work name, overwriting an earlier
				// copy; reads then return the work name, not the assigned path, and CreaHOSP_REF
				// imports that copy.
				File.Copy(value,  OConfCurr.sDirWks + @"\srhab.tmp.txt",true);
			}
		}
		//-------------------------------------------------------
		public string sFicRefFact
		{
			get
			{
				return OConfCurr.sDirWks + @"\fact_ref.tmp.txt";
			}
			set
			{
				// Same copy-on-assign pattern; CreaFACT_REF requires this copy to exist and
				// imports it as FACT_REF.
				File.Copy(value, OConfCurr.sDirWks + @"\fact_ref.tmp.txt", true);
			}
		}
		//-------------------------------------------------------
		public string sFicInterFact
		{
			get
			{
				return OConfCurr.sDirWks + @"\hosp_fact.$$$.txt";
			}
			set
			{
				// Same copy-on-assign pattern; CreaFACT_REF requires this copy and imports it as
				// HOSP_FACT.
				File.Copy(value, OConfCurr.sDirWks + @"\hosp_fact.$$$.txt", true);
			}
		}
		//-------------------------------------------------------
		public string sFicLogCtlSej
		{
			get
			{
				return FicLogCtlSej;
			}
			set
			{
				// Path of the stay control log; CreaHOSP_REF truncates it in its first check and
				// appends to it in the two later ones.
				FicLogCtlSej = value;
			}
		}
		//-------------------------------------------------------
		public string sFicLogCtlHpf
		{
			get
			{
				return FicCtlLogHpf;
			}
			set
			{
				// Path of the billing control summary; CreaFACT_REF truncates it in the
				// entry-duplicate block and appends to it in each later block.
				FicCtlLogHpf = value;
			}
		}
		//-------------------------------------------------------
        public string sFicLogErrCtlHpf
        {
            get
            {
                return FicCtlLogErrHpf;
            }
            set
            {
                // Path of the billing error list, one tag;number; line per problem, opened the
                // same way as the summary log.
                FicCtlLogErrHpf = value;
            }
        }
		//-------------------------------------------------------
		private string sFicTmpHpmsi
		{
			// Lives under the TempFileCollection base path rather than the work directory; it
			// holds the cut-down stay lines that the sort reads.
			get { return TmpCol.BasePath + @"hosppmsi.$$$.txt"; } 
		}
		//-------------------------------------------------------
		private string sFicSspHpmsi
		{
			// Control file handed to CTrier.LanceTri, written by CreaCfgFichierTri.
			get { return TmpCol.BasePath + @"ssphosppmsi.$$$.txt"; } 
		}
		//-------------------------------------------------------
		private string sFicTmpSchema
		{
			// Written in sDirWks, the directory holding every imported file; each ImporterFichier
			// call overwrites it with a single section.
			get { return OConfCurr.sDirWks + @"\schema.ini"; } 
		}
		//-------------------------------------------------------
		private string sFicTmpTri
		{
			// Sorted output of CTrier, imported as HOSP_PMSI.
			get { return OConfCurr.sDirWks + @"\hosppmsi.$$$.srt.txt"; } 
		}

		#endregion
	
		#region Constructeurs

		public OGestAdmin()
		{
			OTriCurr = new CTrier();
			TmpCol = new TempFileCollection();
			// Initial capacity only; FmtHpmsi clears and refills it for each line.
			sbInter = new StringBuilder(255);
			alDblNumAdmin = new ArrayList();
			alDblNumSej = new ArrayList();
		}

		#endregion

		#region Méthodes Publiques

		//-------------------------------------------------------
		public void MajParam(string sParametres)
		{
			Param = sParametres;
			
		}
		//-------------------------------------------------------
		public void Initialise()
		{
			// Registers the work files with keepFile false so Dispose can remove them; it must run
			// after OConfCurr is set because the work directory comes from it. A second call
			// registers the same names again, which TempFileCollection.AddFile rejects with an
			// ArgumentException.
			TmpCol.AddFile(TmpCol.BasePath + @"hosppmsi.$$$.txt",false);
			TmpCol.AddFile(TmpCol.BasePath + @"ssphosppmsi.$$$.txt",false);
			TmpCol.AddFile(OConfCurr.sDirWks + @"\srhab.tmp.txt",false);
			TmpCol.AddFile(OConfCurr.sDirWks + @"\hosppmsi.$$$.srt.txt",false);
			TmpCol.AddFile(OConfCurr.sDirWks + @"\schema.ini",false);
			TmpCol.AddFile(OConfCurr.sDirWks + @"\hosp_fact.$$$.txt",false);
		}
		//-------------------------------------------------------
		public void CreaBdDRef(string sSejour)
		{
			// Stay tables first: the cleanup and checks in CreaFACT_REF join HOSP_FACT to
			// HOSP_PMSI and SRHAB_REF, which this call rebuilds.
			CreaHOSP_REF(sSejour);
			CreaFACT_REF();
		}
		//-------------------------------------------------------
		public void CreaFACT_REF()
		{
			//  BDLib
			BDLib LogBase = new BDLib(sConnectionBase);

			try
			{
				// Both tables are dropped so that each run starts from the imported files alone.
				LogBase.doREQ_ACT("DROP TABLE HOSP_FACT");
				LogBase.doREQ_ACT("DROP TABLE FACT_REF");

				// Importation HOSP_FACT
				if (!File.Exists(sFicInterFact))
				{
					// Raised inside the outer try, so the caller receives it wrapped in an
					// OException after the reference-table context message.
					throw new FileNotFoundException("Fichier intermédaire de RSF introuvable",sFicInterFact);
				}

				ImporterFichier(sFicInterFact,sFicCfgHfact,"HOSP_FACT");

				// Importation FACT_REF
				if (! File.Exists(sFicRefFact))
				{
					throw new FileNotFoundException("Fichier de référence des n° d'entrée introuvable",sFicRefFact);
				}

				// FACT_REF reuses the HOSP_FACT schema fragment, so both files must share the same
				// column layout.
				ImporterFichier(sFicRefFact,sFicCfgHfact,"FACT_REF");

				#region HOSP_FACT
				
				try
				{
					// Padding is trimmed before indexing and joining so that equal numbers match
					// whatever spaces surround them.
					LogBase.doREQ_ACT("UPDATE HOSP_FACT SET NUMADMIN = TRIM(NUMADMIN)");
					LogBase.doREQ_ACT("UPDATE HOSP_FACT SET NUMENTREE = TRIM(NUMENTREE)");
					LogBase.doREQ_ACT("CREATE INDEX IDXNA ON HOSP_FACT(NUMADMIN)");
					LogBase.doREQ_ACT("CREATE INDEX IDXNE ON HOSP_FACT(NUMENTREE)");
					LogBase.doREQ_ACT("UPDATE FACT_REF SET NUMENTREE = TRIM(NUMENTREE)");
					
					// Drops billing rows whose administrative number has no HOSP_PMSI row with a
					// non-null NUMSEJ; the LEFT JOIN yields a null NUMSEJ for such rows. This runs
					// before the duplicate checks, so those checks only see billing rows tied to a
					// stay.
					LogBase.doREQ_ACT("DELETE * FROM HOSP_FACT WHERE NUMADMIN  IN (SELECT HOSP_FACT.NUMADMIN FROM HOSP_FACT LEFT JOIN HOSP_PMSI ON HOSP_PMSI.NUMADMIN = HOSP_FACT.NUMADMIN WHERE (((HOSP_PMSI.NUMSEJ) Is Null)))");
				}
				catch(Exception ex)
				{
					// Each block wraps its failure in OException, and the outer catch wraps it
					// again: a failing UPDATE surfaces as 'Création de la table de référence
					// facture erronée', a newline, 'Mise à jour de la base de données', a newline,
					// then the original message.
					throw new OException("Mise à jour de la base de données" + System.Environment.NewLine + ex.Message, ex.InnerException);
				}

				#endregion
			
				#region Doublons N° entrée

				{
					// Opened with append false, so this block truncates both logs and must stay
					// the first writer; every later block opens them with append true.
					StreamWriter SWLogCtlHpf = new StreamWriter(sFicLogCtlHpf,false,Encoding.Default);
					StreamWriter SWLogErrCtlHpf = new StreamWriter(sFicLogErrCtlHpf,false,Encoding.Default);

                    // Local builder collecting error lines; it hides the sbInter field.
                    StringBuilder sbInter = new StringBuilder();
					int iNbDblErr = 0;

					OleDbConnection MonAccesBase = new OleDbConnection(sConnectionBase);
					OleDbCommand MaReqSql = new OleDbCommand();
					OleDbDataReader ResReq;

					try
					{
						MonAccesBase.Open();
						MaReqSql.Connection = MonAccesBase;

						// DISTINCT first collapses repeated identical pairs, so only entry numbers
						// paired with different administrative numbers count. Rows
						// (E1,A1),(E1,A1),(E1,A2) reduce to two pairs and E1 is reported, while
						// (E2,A3) twice reduces to one pair and is not.
						MaReqSql.CommandText = @"SELECT NUMENTREE " +
							@"FROM (SELECT DISTINCT NUMENTREE, NUMADMIN FROM HOSP_FACT) " +
							@"GROUP BY NUMENTREE HAVING COUNT(*)>1";

						ResReq = MaReqSql.ExecuteReader();

						SWLogCtlHpf.WriteLine(@"-----------------------------------------------------------------------------");
						SWLogCtlHpf.WriteLine("\t\t\tCONTROLES DU FICHIER HOSP-FACT");
						SWLogCtlHpf.WriteLine();
						SWLogCtlHpf.WriteLine(@"  Date du traitement: {0}", System.DateTime.Now.ToString());
						SWLogCtlHpf.WriteLine(@"-----------------------------------------------------------------------------");
						SWLogCtlHpf.WriteLine();
						SWLogCtlHpf.WriteLine(@"---------------------------------------------------");
						SWLogCtlHpf.WriteLine(@"-----*****    Traitement des doublons    *****-----");
						SWLogCtlHpf.WriteLine(@"---------------------------------------------------");
						SWLogCtlHpf.WriteLine();
						SWLogCtlHpf.WriteLine();

						while (ResReq.Read()) 
						{
							sbInter.Append("[ENTREE_DBL];" + ResReq["NUMENTREE"].ToString() + 
								";" + System.Environment.NewLine);
							iNbDblErr++;

                            // Every row carrying the duplicated entry number is deleted through a
                            // separate connection while this reader is still open, so a duplicated
                            // entry loses all its billing rows, not only the extra ones.
                            SupprimerHospFact("DELETE * FROM HOSP_FACT WHERE TRIM(NUMENTREE) = ?", ResReq["NUMENTREE"].ToString().Trim());
						}

						// The custom format ####0 prints at least one digit, so zero shows as 0
						// and twelve as 12.
						SWLogCtlHpf.WriteLine("\t[ENTREE_DBL] N° d'entrée correspondant à plusieurs N° administratifs de séjour: {0}", iNbDblErr.ToString("####0"));						

						// The error file gets lines only when something was found; otherwise it
						// stays empty after the truncation above.
						if (iNbDblErr != 0)
						{
							SWLogErrCtlHpf.Write("{0}",sbInter.ToString());
						}

						ResReq.Close();
					}
					catch(Exception ex)
					{
						throw new OException("Recherche doublons sur n° d'entrée erronée" + System.Environment.NewLine + ex.Message, ex.InnerException);
					}
					finally
					{
						SWLogCtlHpf.Close();
						SWLogErrCtlHpf.Close();
						MaReqSql.Dispose();
						MonAccesBase.Dispose();
						ResReq = null;
						sbInter = null;
					}
				}
				#endregion

				#region Doublons N° admin

				{
					// Runs after the entry-number deletions, so administrative numbers whose
					// conflicting rows were already removed are no longer reported here.
					StreamWriter SWLogCtlHpf = new StreamWriter(sFicLogCtlHpf,true,Encoding.Default);
					StreamWriter SWLogErrCtlHpf = new StreamWriter(sFicLogErrCtlHpf,true,Encoding.Default);
                    StringBuilder sbInter = new StringBuilder();
					int iNbDblErr = 0;

					OleDbConnection MonAccesBase = new OleDbConnection(sConnectionBase);
					OleDbCommand MaReqSql = new OleDbCommand();
					OleDbDataReader ResReq;

					try
					{
						MonAccesBase.Open();
						MaReqSql.Connection = MonAccesBase;

						// Mirror of the entry check: administrative numbers paired with more than
						// one distinct entry number.
						MaReqSql.CommandText = @"SELECT NUMADMIN " +
							@"FROM (SELECT DISTINCT NUMADMIN, NUMENTREE FROM HOSP_FACT) " +
							@"GROUP BY NUMADMIN HAVING COUNT(*)>1";

						ResReq = MaReqSql.ExecuteReader();

						while (ResReq.Read()) 
						{
							sbInter.Append("[ADMIN_DBL];" + ResReq["NUMADMIN"].ToString() +
								";" + System.Environment.NewLine);
							iNbDblErr++;

							// No TRIM here because NUMADMIN was already trimmed by the UPDATE at
							// the start of this method.
							SupprimerHospFact("DELETE * FROM HOSP_FACT WHERE NUMADMIN = ?", ResReq["NUMADMIN"].ToString());
						}

						SWLogCtlHpf.WriteLine("\t[ADMIN_DBL]  N° administratifs correspondant à plusieurs N° d'entrée: {0}", iNbDblErr.ToString("####0"));						

						if (iNbDblErr != 0)
						{
							SWLogErrCtlHpf.Write("{0}",sbInter.ToString());
						}

						SWLogCtlHpf.WriteLine("");
						
						ResReq.Close();
					}
					catch(Exception ex)
					{
						throw new OException("Recherche doublons sur n°administratif erronée" + System.Environment.NewLine + ex.Message, ex.InnerException);
					}
					finally
					{
						SWLogCtlHpf.Close();
						SWLogErrCtlHpf.Close();
						MaReqSql.Dispose();
						MonAccesBase.Dispose();
						ResReq = null;
						sbInter = null;
					}
				}
				#endregion

				#region Contrôle HOSP_PMSI VS HOSP_FACT

				{
					// Compares stays that have a SRHAB_REF row against billing, matched by
					// administrative number.
					StreamWriter SWLogCtlHpf = new StreamWriter(sFicLogCtlHpf,true,Encoding.Default);
					StreamWriter SWLogErrCtlHpf = new StreamWriter(sFicLogErrCtlHpf,true,Encoding.Default);

                    StringBuilder sbInter = new StringBuilder();
					int iNbAdmin = 0;

					OleDbConnection MonAccesBase = new OleDbConnection(sConnectionBase);
					OleDbCommand MaReqSql;
					OleDbDataReader ResReq;

					try
					{
						MonAccesBase.Open();
						
						SWLogCtlHpf.WriteLine(@"---------------------------------------------------------------------");
						SWLogCtlHpf.WriteLine(@"-----*****    Comparaison HOSP-FACT /fichier PMSI (RHS)    *****-----");
						SWLogCtlHpf.WriteLine(@"---------------------------------------------------------------------");
						SWLogCtlHpf.WriteLine();
						SWLogCtlHpf.WriteLine();

						// The first pass only counts: it reads every distinct administrative
						// number found in HOSP_PMSI joined to SRHAB_REF that has no HOSP_FACT row,
						// without listing them.
						MaReqSql = new OleDbCommand("SELECT NUMADMIN FROM (SELECT DISTINCT NUMADMIN FROM HOSP_PMSI,SRHAB_REF WHERE HOSP_PMSI.NUMSEJ = SRHAB_REF.NUMSEJ) HOSP_PMSI WHERE NOT EXISTS(SELECT NUMADMIN FROM HOSP_FACT WHERE HOSP_FACT.NUMADMIN = HOSP_PMSI.NUMADMIN)", MonAccesBase);
						ResReq = MaReqSql.ExecuteReader();
						
						while(ResReq.Read()) 
						{
							iNbAdmin++;
						}

						SWLogCtlHpf.WriteLine("\tN°administratifs présents dans le fichier PMSI mais pas dans HOSP-FACT: {0}", iNbAdmin.ToString("####0"));						

						ResReq.Close(); 

						// The second pass narrows the same test to SRHAB_REF.TYPSEJ '1' or '2'.
						// Only these rows go to the error file, and the log prints their count as
						// a subset of the first count.
						MaReqSql = new OleDbCommand("SELECT NUMADMIN FROM (SELECT DISTINCT NUMADMIN FROM HOSP_PMSI,SRHAB_REF WHERE HOSP_PMSI.NUMSEJ = SRHAB_REF.NUMSEJ AND SRHAB_REF.TYPSEJ IN ('1','2')) HOSP_PMSI WHERE NOT EXISTS(SELECT NUMADMIN FROM HOSP_FACT WHERE HOSP_FACT.NUMADMIN = HOSP_PMSI.NUMADMIN)", MonAccesBase);
						ResReq = MaReqSql.ExecuteReader();
						iNbAdmin = 0;

						while (ResReq.Read()) 
						{
							sbInter.Append("[ADMIN_PMSI_PAS_HF];" + ResReq["NUMADMIN"].ToString() + ";" + System.Environment.NewLine);
							iNbAdmin++;
						}

						ResReq.Close();

						SWLogCtlHpf.WriteLine("\t\t[ADMIN_PMSI_PAS_HF] Dont séjours terminés : {0}", iNbAdmin.ToString("####0"));						

						if (iNbAdmin != 0)
						{
							SWLogErrCtlHpf.Write("{0}",sbInter.ToString());
						}

						SWLogCtlHpf.WriteLine();
						MaReqSql.Dispose();
					}
					catch(Exception ex)
					{
						throw new OException("Recherche n°administratif sans RSF" + System.Environment.NewLine + ex.Message, ex.InnerException);
					}
					finally
					{
						SWLogCtlHpf.Close();
						SWLogErrCtlHpf.Close();
						MaReqSql = null;
						MonAccesBase.Dispose();
						ResReq = null;
						sbInter = null;
					}
				}

				#endregion

				#region Contrôle HOSP_FACT VS FACT_REF

				{
					StreamWriter SWLogCtlHpf = new StreamWriter(sFicLogCtlHpf,true,Encoding.Default);
					StreamWriter SWLogErrCtlHpf = new StreamWriter(sFicLogErrCtlHpf,true,Encoding.Default);

                    StringBuilder sbInter = new StringBuilder();
					int iNbEntrees = 0;

					OleDbConnection MonAccesBase = new OleDbConnection(sConnectionBase);
					OleDbCommand MaReqSql = new OleDbCommand();
					OleDbDataReader ResReq;

					try
					{
						MonAccesBase.Open();
						MaReqSql.Connection = MonAccesBase;

						SWLogCtlHpf.WriteLine(@"---------------------------------------------------------------------------");
						SWLogCtlHpf.WriteLine(@"-----*****    Comparaison HOSP-FACT /fichier de RSF    *****-----");
						SWLogCtlHpf.WriteLine(@"---------------------------------------------------------------------------");
						SWLogCtlHpf.WriteLine();
						SWLogCtlHpf.WriteLine();

						// A LEFT JOIN with a null right side finds FACT_REF entry numbers with no
						// HOSP_FACT row, including those whose rows the duplicate deletions above
						// removed.
						MaReqSql.CommandText = @"SELECT FACT_REF.NUMENTREE " +
							@"FROM FACT_REF LEFT JOIN HOSP_FACT ON HOSP_FACT.NUMENTREE = FACT_REF.NUMENTREE " +
							@"WHERE HOSP_FACT.NUMENTREE Is Null";

						ResReq = MaReqSql.ExecuteReader();

						while (ResReq.Read()) 
						{
							sbInter.Append("[ENTREE_RSF_PAS_HF];" + ResReq["NUMENTREE"].ToString() +
								";" + System.Environment.NewLine);
							iNbEntrees++;
						}

						SWLogCtlHpf.WriteLine("\t[ENTREE_RSF_PAS_HF] N° d'entrée présents dans le fichier de RSF mais pas dans HOSP-FACT : {0}", iNbEntrees.ToString("####0"));						

						if (iNbEntrees != 0)
						{
							SWLogErrCtlHpf.Write("{0}",sbInter.ToString());
						}

						ResReq.Close();
					}
					catch(Exception ex)
					{
						throw new OException("Recherche n°entrée sans enregistrements HOSP-FACT" + System.Environment.NewLine + ex.Message, ex.InnerException);
					}
					finally
					{
						SWLogCtlHpf.Close();
						SWLogErrCtlHpf.Close();
						MaReqSql.Dispose();
						MonAccesBase.Dispose();
						ResReq = null;
						sbInter = null;
					}
				}

				#endregion

				#region Contrôle FACT_REF VS HOSP_FACT
				
				{
					StreamWriter SWLogCtlHpf = new StreamWriter(sFicLogCtlHpf,true,Encoding.Default);
					StreamWriter SWLogErrCtlHpf = new StreamWriter(sFicLogErrCtlHpf,true,Encoding.Default);

                    StringBuilder sbInter = new StringBuilder();
					int iNbEntrees = 0;

					OleDbConnection MonAccesBase = new OleDbConnection(sConnectionBase);
					OleDbCommand MaReqSql = new OleDbCommand();
					OleDbDataReader ResReq;
				
					try
					{
						MonAccesBase.Open();
						MaReqSql.Connection = MonAccesBase;

						// Reverse direction: HOSP_FACT entry numbers absent from FACT_REF. There
						// is no DISTINCT, so an entry number with several HOSP_FACT rows is listed
						// once per row.
						MaReqSql.CommandText = @"SELECT HOSP_FACT.NUMENTREE " +
							"FROM HOSP_FACT LEFT JOIN FACT_REF ON HOSP_FACT.NUMENTREE = FACT_REF.NUMENTREE " +
							"WHERE FACT_REF.NUMENTREE Is Null";

						ResReq = MaReqSql.ExecuteReader();
						
						while (ResReq.Read()) 
						{
							sbInter.Append("[ENTREE_HF_PAS_RSF];" + ResReq["NUMENTREE"].ToString() +
								";" + System.Environment.NewLine);
							iNbEntrees++;
						}

						SWLogCtlHpf.WriteLine("\t[ENTREE_HF_PAS_RSF] N° d'entrée présents dans le fichier HOSP-FACT mais pas dans le fichier de RSF: {0}", iNbEntrees.ToString("####0"));						

						if (iNbEntrees != 0)
						{
							SWLogErrCtlHpf.Write("{0}",sbInter.ToString());
						}

						ResReq.Close();

						SWLogCtlHpf.WriteLine();
						// Closing hint pointing the user to the error list view; the summary log
						// ends here.
						SWLogCtlHpf.WriteLine(@"   => Vous pouvez visualiser la liste des erreurs");
						SWLogCtlHpf.WriteLine(@"      en utilisant le menu {Visualiser | Contrôle du fichier HOSP-FACT | Contrôle du fichier HOSP-FACT | Dossiers en erreurs}");
					}
					catch(Exception ex)
					{
						throw new OException("Recherche n°entrée sans enregistrements RSF" + System.Environment.NewLine + ex.Message, ex.InnerException);
					}
					finally
					{
						SWLogCtlHpf.Close();
						SWLogErrCtlHpf.Close();
						MaReqSql.Dispose();
						MonAccesBase.Dispose();
						ResReq = null;
						sbInter = null;
					}
				}
				#endregion
			}
			catch(Exception ex)
			{
				// Outer wrapper for every failure in this method, including the missing-file
				// exceptions and the inner OExceptions, whose messages follow this context line.
				throw new OException("Création de la table de référence facture erronée" + System.Environment.NewLine + ex.Message, ex.InnerException);
			}
		}
		//-------------------------------------------------------
		public void CreaHOSP_REF(string sFicSej)
		{
			BDLib LogBase = new BDLib(sConnectionBase);

			ulong uNbEnr;
			ulong uNbVid;

			try
			{
				// Both stay tables are rebuilt from scratch on every call.
				LogBase.doREQ_ACT("DROP TABLE HOSP_PMSI");
				LogBase.doREQ_ACT("DROP TABLE SRHAB_REF");
				// Reduces each stay line to its administrative and stay number slices before
				// sorting.
				CreaFichierAImporter(sFicSej,sFicTmpHpmsi);
			
				// The control file names the reduced file as input and sFicTmpTri as output, so
				// the sort must come after CreaFichierAImporter.
				CreaCfgFichierTri(sFicSspHpmsi,sFicTmpHpmsi,sFicTmpTri);
				
				// A non-zero return from LanceTri is treated as failure; the OException thrown
				// here is wrapped again by the outer catch.
				if (OTriCurr.LanceTri(sFicSspHpmsi,out uNbEnr,out uNbVid)!= 0) 
				{
					throw new OException("Tri du fichier erroné" + System.Environment.NewLine);					
				}
					
				// Imports the sorted, duplicate-filtered file, not the reduced one.
				ImporterFichier(sFicTmpTri, sFicCfgHpmsi, "HOSP_PMSI");
			
				// The stay reference must already have been copied through sFicInterSej before
				// this method is called.
				if (! File.Exists(sFicInterSej))
				{
					throw new FileNotFoundException("Fichier intermédaire de séjour introuvable",sFicInterSej);
				}
				
				ImporterFichier(sFicInterSej, sFicCfgSejref, "SRHAB_REF");

				try
				{
					// Numbers are trimmed before the indexes and the join so that padded values
					// compare equal.
					LogBase.doREQ_ACT("UPDATE HOSP_PMSI SET NUMSEJ = TRIM(NUMSEJ)");
					LogBase.doREQ_ACT("UPDATE HOSP_PMSI SET NUMADMIN = TRIM(NUMADMIN)");
					LogBase.doREQ_ACT("UPDATE SRHAB_REF SET NUMSEJ = TRIM(NUMSEJ)");
					LogBase.doREQ_ACT("CREATE INDEX IDXNS ON SRHAB_REF(NUMSEJ)");
					LogBase.doREQ_ACT("CREATE INDEX IDXNS1 ON HOSP_PMSI(NUMSEJ)");
					LogBase.doREQ_ACT("CREATE INDEX IDXNA ON HOSP_PMSI(NUMADMIN)");

					// Removes stay rows whose NUMSEJ has no SRHAB_REF row or matches one with a
					// null NUMSEQ, so the checks below only cover referenced stays.
					LogBase.doREQ_ACT("DELETE * FROM HOSP_PMSI WHERE NUMSEJ IN (SELECT HOSP_PMSI.NUMSEJ FROM HOSP_PMSI LEFT JOIN SRHAB_REF ON HOSP_PMSI.NUMSEJ = SRHAB_REF.NUMSEJ WHERE (((SRHAB_REF.NUMSEQ) Is Null)))");
				}
				catch(Exception ex)
				{
					throw new OException("Initialisation de la base de référence" + System.Environment.NewLine + ex.Message, ex.InnerException);
				}

				// ********************************************
				// *********** Doublons N° séjour *************
				// ********************************************
				{
					// Truncates the stay log; the two following blocks append to it, so this block
					// must run first.
					StreamWriter SWLogCtlSej = new StreamWriter(sFicLogCtlSej,false,Encoding.Default);
                    StringBuilder sbInter = new StringBuilder();
					int iNbDbl = 0;

					OleDbConnection MaCnx = new OleDbConnection(sConnectionBase);
					OleDbCommand MaReqSql = new OleDbCommand();

					try
					{
						MaCnx.Open();
						MaReqSql.Connection = MaCnx;

						// Empty administrative numbers are excluded so that stays lacking one are
						// not grouped together; the third block reports those stays instead.
						MaReqSql.CommandText = @"SELECT NUMADMIN " +
							"FROM (SELECT DISTINCT NUMADMIN, NUMSEJ FROM HOSP_PMSI WHERE NUMADMIN <> '') " +
							"GROUP BY NUMADMIN HAVING COUNT(*)>1";

						OleDbDataReader ResReq = MaReqSql.ExecuteReader();

						SWLogCtlSej.WriteLine(@"-----------------------------------------------------------------------------");
						SWLogCtlSej.WriteLine("\t\t\tCONTROLES DES N° DE SEJOUR SSR");
						SWLogCtlSej.WriteLine();
						SWLogCtlSej.WriteLine(@"  Date du traitement: {0}", System.DateTime.Now.ToString());
						SWLogCtlSej.WriteLine(@"-----------------------------------------------------------------------------");
						SWLogCtlSej.WriteLine();
						SWLogCtlSej.WriteLine(@"******************************************************************************");
						SWLogCtlSej.WriteLine(@"   Tous les séjours ci-dessous ne pourront pas être appariés à un RSF");
						SWLogCtlSej.WriteLine(@"                   mais feront l'objet d'un chaînage correct");
						SWLogCtlSej.WriteLine(@"         Les RSF concernés seront traités mais non transmis.");
						SWLogCtlSej.WriteLine(@"------------------------------------------------------------------------------");
						SWLogCtlSej.WriteLine();
						SWLogCtlSej.WriteLine();

						while (ResReq.Read()) 
						{
							// Stored trimmed for the caller; the log line below uses the value as
							// read.
							alDblNumAdmin.Add(ResReq["NUMADMIN"].ToString().Trim());

							sbInter.Append("\t" + ResReq["NUMADMIN"].ToString() + 
								";" + System.Environment.NewLine);
							iNbDbl++;
						}

						SWLogCtlSej.WriteLine("\tN° administratifs de séjour correspondant à plusieurs N° de séjour SSR : {0}", iNbDbl.ToString("####0"));						
						
						if (iNbDbl != 0)
						{
							SWLogCtlSej.WriteLine();
							SWLogCtlSej.WriteLine("{0}",sbInter.ToString());
						}
						
						ResReq.Close();
					}
					catch(Exception ex)
					{
						throw new OException("Recherche doublons erronée" + System.Environment.NewLine + ex.Message, ex.InnerException);
					}
					finally
					{
						SWLogCtlSej.Close();
						MaReqSql.Dispose();
						MaCnx.Dispose();
						sbInter = null;
					}
				}

				// ********************************************
				// *********** Doublons N° Administratif *************
				// ********************************************
				{
					StreamWriter SWLogCtlSej = new StreamWriter(sFicLogCtlSej,true,Encoding.Default);
                    StringBuilder sbInter = new StringBuilder();
					int iNbDbl = 0;

					OleDbConnection MaCnx = new OleDbConnection(sConnectionBase);
					OleDbCommand MaReqSql = new OleDbCommand();

					try
					{
						MaCnx.Open();
						MaReqSql.Connection = MaCnx;

						// Stay numbers paired with more than one distinct administrative number.
						// Empty values are not excluded here, so a stay seen once with A1 and once
						// with an empty number also counts as 2 and is reported.
						MaReqSql.CommandText = @"SELECT NUMSEJ " +
							"FROM (SELECT DISTINCT NUMSEJ, NUMADMIN FROM HOSP_PMSI) " +
							"GROUP BY NUMSEJ HAVING COUNT(*)>1";

						OleDbDataReader ResReq = MaReqSql.ExecuteReader();

						SWLogCtlSej.WriteLine();
						SWLogCtlSej.WriteLine(@"******************************************************************************");
						SWLogCtlSej.WriteLine(@"   Tous les séjours ci-dessous ne pourront pas être appariés à un RSF");
						SWLogCtlSej.WriteLine(@"        Les RSF concernées ne seront ni traités, ni transmis.");
						SWLogCtlSej.WriteLine(@"------------------------------------------------------------------------------");
						SWLogCtlSej.WriteLine();
						SWLogCtlSej.WriteLine();

						while (ResReq.Read()) 
						{
							// Collected for the caller in the same way as alDblNumAdmin.
							alDblNumSej.Add(ResReq["NUMSEJ"].ToString().Trim());

							sbInter.Append("\t" + ResReq["NUMSEJ"].ToString() + 
								";" + System.Environment.NewLine);
							iNbDbl++;
						}

						SWLogCtlSej.WriteLine("\tN° de séjour SSR correspondant à plusieurs N° administratif de séjour: {0}", iNbDbl.ToString("####0"));						
						
						if (iNbDbl != 0)
						{
							SWLogCtlSej.WriteLine();
							SWLogCtlSej.WriteLine("{0}",sbInter.ToString());
						}
						
						ResReq.Close();
					}
					catch(Exception ex)
					{
						throw new OException("Recherche doublons erronée" + System.Environment.NewLine + ex.Message, ex.InnerException);
					}
					finally
					{
						SWLogCtlSej.Close();
						MaReqSql.Dispose();
						MaCnx.Dispose();
						sbInter = null;
					}
				}

				// ****************************************************
				// *********** N° Administratif Hospitalisation Manquant **
				// ****************************************************
				{
					StreamWriter SWLogCtlSej = new StreamWriter(sFicLogCtlSej,true,Encoding.Default);
                    StringBuilder sbInter = new StringBuilder();
					int iNbDbl = 0;

					OleDbConnection MaCnx = new OleDbConnection(sConnectionBase);
					OleDbCommand MaReqSql = new OleDbCommand();

					try
					{
						MaCnx.Open();
						MaReqSql.Connection = MaCnx;

						// Lists stays whose administrative number is null or empty; these are only
						// logged and not stored in a list.
						MaReqSql.CommandText = @"SELECT NUMSEJ FROM HOSP_PMSI " +
							"WHERE NUMADMIN IS NULL OR NUMADMIN = ''";

						OleDbDataReader ResReq = MaReqSql.ExecuteReader();
						
						while (ResReq.Read()) 
						{
							sbInter.Append("\t" + ResReq["NUMSEJ"].ToString() + 
								";" + System.Environment.NewLine);
							iNbDbl++;
						}

						SWLogCtlSej.WriteLine("\tN° de séjour ne correspondant à aucun N° administratif de séjour: {0}", iNbDbl.ToString("####0"));						
						
						if (iNbDbl != 0)
						{
							SWLogCtlSej.WriteLine();
							SWLogCtlSej.WriteLine("{0}",sbInter.ToString());
						}
						SWLogCtlSej.WriteLine();
						
						ResReq.Close();
					}
					catch(Exception ex)
					{
						throw new OException("Recherche doublons erronée" + System.Environment.NewLine + ex.Message, ex.InnerException);
					}
					finally
					{
						SWLogCtlSej.Close();
						MaReqSql.Dispose();
						MaCnx.Dispose();
						sbInter = null;
					}
				}
			}
			catch(Exception ex)
			{
				// Outer wrapper, layering messages the same way as in CreaFACT_REF.
				throw new OException("Création de la table de référence séjour erronée" + System.Environment.NewLine + ex.Message, ex.InnerException);
			}
		}
		
		//----------------------------------------------------------
		public DataTable GetHosp_Fact()
		{
			BDLib LogBase = new BDLib(sConnectionBase);
			// Reads HOSP_FACT as CreaFACT_REF left it, after its cleanup and duplicate deletions.
			return LogBase.doREQ_SEL_DT("SELECT NUMADMIN,NUMENTREE FROM HOSP_FACT", "DTTEMP");
		}

        //----------------------------------------------------------
        public DataTable Get_HospSejSeq()
        {
            BDLib LogBase = new BDLib(sConnectionBase);
            // Inner join, so stays without a SRHAB_REF row are left out; the cleanup in
            // CreaHOSP_REF already removed those.
            return LogBase.doREQ_SEL_DT(@"SELECT HOSP_PMSI.NUMSEJ,HOSP_PMSI.NUMADMIN, SRHAB_REF.NUMSEQ FROM HOSP_PMSI, SRHAB_REF WHERE HOSP_PMSI.NUMSEJ = SRHAB_REF.NUMSEJ", "DTTEMP");
        }

        //----------------------------------------------------------
        public DataTable Get_AdminAcChainSsFact()
        {
            BDLib LogBase = new BDLib(sConnectionBase);
            // Same query as the first stay duplicate check, so it returns the same numbers that
            // CreaHOSP_REF placed in alDblNumAdmin, read back from the database.
            return LogBase.doREQ_SEL_DT(@"SELECT NUMADMIN FROM (SELECT DISTINCT NUMADMIN, NUMSEJ FROM HOSP_PMSI WHERE NUMADMIN <> '') GROUP BY NUMADMIN HAVING COUNT(*)>1", "DTTEMP");
        }

        //----------------------------------------------------------
        public DataTable Get_AdminASuppr()
        {
            BDLib LogBase = new BDLib(sConnectionBase);
            // Returns the administrative number of every HOSP_PMSI row whose stay number maps to
            // several administrative numbers; without DISTINCT, a number can appear more than
            // once.
            return LogBase.doREQ_SEL_DT(@"SELECT NUMADMIN FROM HOSP_PMSI WHERE NUMSEJ IN (SELECT NUMSEJ FROM (SELECT DISTINCT NUMSEJ, NUMADMIN FROM HOSP_PMSI) GROUP BY NUMSEJ HAVING COUNT(*)>1)", "DTTEMP");
        }

	
		//----------------------------------------------------------
		private string FmtHpmsi(string sLigne, OFmtRHS OFmtCurr)
		{
			// Clears the shared field so that each line starts from an empty buffer.
			sbInter.Remove(0,sbInter.Length);

			// Positions come from OFmtRHS constants shifted by the per-line iOffGrp, so with an
			// offset of 2 both slices start two characters later. The slices are joined with no
			// separator. A line too short for either slice makes Substring throw, and
			// CreaFichierAImporter wraps that exception.
			sbInter.Append(sLigne.Substring(
				OFmtRHS.POS_NUM_ADMIN+OFmtCurr.iOffGrp,
				OFmtRHS.LG_NUM_ADMIN));

			sbInter.Append(sLigne.Substring(
				OFmtRHS.POS_NUM_SEJ + OFmtCurr.iOffGrp,
				OFmtRHS.LG_NUM_SEJ));

			return sbInter.ToString();
		}

		//-------------------------------------------------------
		private void SupprimerHospFact(string sRequete, string sValeur)
		{
			// Runs each delete on its own connection, opened only after the parameter is bound.
			OleDbConnection MaCnx = new OleDbConnection(sConnectionBase);
			OleDbCommand MaReqSql = new OleDbCommand(sRequete, MaCnx);

			try
			{
				// OleDb parameters are positional, so the name is ignored and the value fills the
				// single ? of the query.
				MaReqSql.Parameters.AddWithValue("?", sValeur);
				MaCnx.Open();
				MaReqSql.ExecuteNonQuery();
			}
			finally
			{
				MaReqSql.Dispose();
				MaCnx.Dispose();
			}
		}

		//-------------------------------------------------------
		private void CreaFichierAImporter(string sFicSrc,string sFicDest)
		{
			OFmtRHS OFmtRHCurr = new OFmtRHS();

			// Both files use the system default encoding, like the other readers and writers in
			// this class.
			StreamReader SRFicSrc = new StreamReader(sFicSrc,Encoding.Default);
			StreamWriter SWFicRes = new StreamWriter(sFicDest,false,Encoding.Default);
			string sLigne = string.Empty;

			try
			{
				while((sLigne = SRFicSrc.ReadLine())!= null)
				{
					// Typage runs on each line before FmtHpmsi reads iOffGrp from the same object,
					// so the two calls must stay in this order; an empty source yields an empty
					// output file.
					OFmtRHCurr.Typage(sLigne);
					SWFicRes.WriteLine(FmtHpmsi(sLigne,OFmtRHCurr));
				}
			}
			catch(Exception ex)
			{
				throw new OException("Génération du fichier temporaire erroné" + System.Environment.NewLine + ex.Message, ex.InnerException);
			}
			finally
			{
				SWFicRes.Close();
				SRFicSrc.Close();
				OFmtRHCurr = null;
			}
		}
		//-------------------------------------------------------
		private void CreaCfgFichierTri(string sFicResTri, string sFicSource, string sFicDest)
		{
			// Writes the control file read by CTrier.LanceTri, overwriting it on each call.
			StreamWriter SWFicResTri = new StreamWriter(sFicResTri,false,Encoding.Default);
			
			try
			{
				SWFicResTri.WriteLine("INPUTFILE("+sFicSource+")");
				SWFicResTri.WriteLine("OUTPUTFILE("+sFicDest+")");
				SWFicResTri.WriteLine("FILETYPE(DELIMITED," + '\"' + "0x00" + '\"' +" ," + '\"' +"0x0D,0x0A" +'\"' +")");
				// The key line asks for an ascending string key of 20 characters starting at
				// position 0, and the next line names a duplicate filter at record level.
				SWFicResTri.WriteLine("KEY(String,ASC,0,0,20)");
				SWFicResTri.WriteLine("FILTER(DUPLICATES,RECORD)");
			}
			catch
			{
				// Any write failure is replaced by an OException that carries only this message,
				// without the original exception.
				throw new OException("Création du fichier de tri" + System.Environment.NewLine);
			}
			finally
			{
				SWFicResTri.Close();
			}
		}
		//-------------------------------------------------------
		private void ImporterFichier(string sFicAImporter, string sFicCfg, string sTable)
		{
			StreamReader SRFicCfg = new StreamReader(sFicCfg,Encoding.Default);
			StreamWriter SWCfg = new StreamWriter(sFicTmpSchema,false,Encoding.Default);

			FileInfo OFichierCourant = new FileInfo(sFicAImporter);
			BDLib LogBase = new BDLib(sConnectionBase);

			if (! File.Exists(sFicCfg))
			{
				throw new FileNotFoundException();
			}

			// schema.ini sections are keyed by file name, so the header is the imported file's
			// name without its directory, followed by the column definitions from the fragment.
			SWCfg.WriteLine("[" + OFichierCourant.Name + "]");
			SWCfg.Write(SRFicCfg.ReadToEnd());
		
			// Both streams are closed before the import, so schema.ini is complete on disk when it
			// is read.
			SRFicCfg.Close();
			SWCfg.Close();

			try
			{
				LogBase.ImporterFichier(sFicAImporter,sTable,1);
			}
			catch(Exception ex)
			{
				throw new OException("Importation erronée" + System.Environment.NewLine + ex.Message, ex.InnerException);
			}
		}
		//----------------------------------------------------------
		public void Dispose()
		{
			// The class does not implement IDisposable, so callers must call this method
			// themselves; OConfCurr is left as it is.
			Param = null;
			sbInter = null;
			
			// File.Delete ignores files that do not exist, so work files that a run never created
			// do not stop the loop.
			foreach(string sFileToDel in TmpCol)
			{
				File.Delete(sFileToDel);
			}

			TmpCol.Delete();
			OTriCurr = null;
			FicLogCtlSej = string.Empty;
			FicCtlLogHpf = string.Empty;
		}

		#endregion
	}
}
