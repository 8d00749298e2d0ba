/*
 * Turns a file of stay records into a sorted file of anonymised patient keys and, on one path, a
 * chaining error report. For each format "A" record whose entry number differs from the previous
 * record's, Concat builds a key from the social security number, birth date, sex and optional
 * administrative number. The Magic component turns that key into a value that is written to an
 * intermediate file, and an external sorter, driven by a generated parameter file, then sorts that
 * file. CreaAnoInter also collects per-field status codes into a temporary log and merges them
 * with totals into the final report, while CreaAnoInterVidHosp goes through a separate
 * intermediate key file and writes no report. Initialise must run before either path, and OConfCur
 * and MajParam supply the report's directory and file name.
 */
using System;
using System.Text;
using System.IO;

using configuration;
using Format = traitement.facture.format;

namespace traitement.chainage
{
	/// <summary>
	/// Classe contenant les traitements d'anonymisation: MAGIC, CHAINAGE.
	/// </summary>
	public class OAnonymisation
	{
		#region Attributs
		/// <summary>
		/// Configuration that supplies the report directory through sFicLog; it must be assigned
		/// through OConfCur before any report is written.
		/// </summary>
		OConfig ConfCur = null;
		/// <summary>
		/// Prefix of the report file name, set by MajParam; while it is null the concatenation in
		/// sFicLog treats it as empty, giving a file named ".chainage.log.txt".
		/// </summary>
		string sParamTt = null;

		/// <summary>
		/// Holds the column offset copied in by Initialise and the format letter that Typage
		/// recomputes for every line read.
		/// </summary>
		Format.ORSFType ORSFCurr = null;					// Type de format RSF

		private System.CodeDom.Compiler.TempFileCollection tmpCol;	// Ensemble des fichiers temporaires
		private string FicAnoTemp = string.Empty;					// Fichier ANO temporaire
		private string FicVidHosp = string.Empty;					// Fichier VIDHOSP temporaire
		StringBuilder sbInter = null;								// Chaine de sortie
		/// <summary>
		/// Static, so it is shared by every instance: CreaVIDHOSP stores each generated value here
		/// and its callers read it immediately afterwards.
		/// </summary>
		static string sSignCurr = string.Empty;						// ANO généré
		bool bNumAdmin = false;										// Flag de présence du numéro administratif
		#endregion

		/// <summary>
		/// Constructeur.
		/// </summary>
		public OAnonymisation()
		{
			// Every working file is named by appending a suffix to this collection's BasePath, so
			// the names are unique to the instance, and Dispose later deletes them through the
			// collection.
			tmpCol = new System.CodeDom.Compiler.TempFileCollection();
			tmpCol.AddFile(tmpCol.BasePath + "anohosp.int.txt", false);
			tmpCol.AddFile(tmpCol.BasePath + "ssp.txt", false);
			tmpCol.AddFile(tmpCol.BasePath + "anohosp.srt.txt", false);
			// The sorted output of RunTri, readable by callers through sFicAnoTemp once
			// CreaAnoInter or CreaAnoInterVidHosp has finished.
			FicAnoTemp  = tmpCol.BasePath + "anohosp.srt.txt";

			tmpCol.AddFile(tmpCol.BasePath + "vidhosp.int.txt", false);
      FicVidHosp  = tmpCol.BasePath + "vidhosp.int.txt";
			tmpCol.AddFile(tmpCol.BasePath + "chainage.log.tmp.txt", false);

			ORSFCurr = new Format.ORSFType();
			// Buffer that Concat clears and refills on each call; ToString hands back a separate
			// string, so the next call does not alter earlier results.
			sbInter  = new StringBuilder(255);
		}

		#region Propriétés
		public OConfig OConfCur
		{ 
			get{return ConfCur;}
			set{ConfCur=value;}
		}

		public string sFicAnoTemp
		{
			get{return FicAnoTemp;}
		}

		private string FicAnoInter
		{
			get{return tmpCol.BasePath + @"anohosp.int.txt";}
			
		}

		private string FicVidHospInter
		{
			get{return FicVidHosp;}
		}

		private string FicSSPTrie
		{
			get{return tmpCol.BasePath + @"ssp.txt";}
		}

		public string sFicLog
		{
			// Reads OConfCur.sDirLog, so a null configuration makes this getter throw.
			get{return OConfCur.sDirLog + "\\" + sParamTt + ".chainage.log.txt";}
		}

		public string sFicLogTmp
		{
			get{return tmpCol.BasePath + "chainage.log.tmp.txt";}
		}

		#endregion

		#region Méthodes
		public void MajParam(string sParam)
		{
			sParamTt = sParam;
		}

		/// <summary>
		/// Must be called before CreaAnoInter or CreaAnoInterVidHosp: Concat and the record loops
		/// read the offset and the administrative-number flag set here.
		/// </summary>
		public void Initialise(traitement.facture.OTtPrelimFact OTtPrelFactCurr)
		{
			ORSFCurr.iOffset    = OTtPrelFactCurr.iOffset;
			bNumAdmin           = OTtPrelFactCurr.bPresNumAdmin;
		}

		/// <summary>
		/// Concaténation des variables à anonymiser
		/// </summary>
		private string Concat(string sRSF, int iOffset)
		{
			// The key is the three identity fields shifted by iOffset, in the order security
			// number, birth date, sex, followed by the administrative stay number.
			sbInter.Remove(0,sbInter.Length);
			sbInter.Append(sRSF.Substring(Format.OFmtRSF_A_SSR.POS_NUM_SECU + iOffset,      Format.OFmtRSF_A.LG_NUM_SECU));
			sbInter.Append(sRSF.Substring(Format.OFmtRSF_A_SSR.POS_DAT_NAIS + iOffset,      Format.OFmtRSF_A.LG_DATE));
			sbInter.Append(sRSF.Substring(Format.OFmtRSF_A_SSR.POS_SEXE + iOffset,      Format.OFmtRSF_A.LG_SEXE));

			// When no administrative number is present, a fixed run of '0' characters is appended
			// in its place.
			if (bNumAdmin)
			{
				sbInter.Append(sRSF.Substring(Format.OFmtRSF_A_SSR.POS_NUMADMINSEJ,      Format.OFmtRSF_A.LG_NUMADMINSEJ));
			}
			else
			{
				sbInter.Append("00000000000000000000");
			}
			return sbInter.ToString();
		}

		/// <summary>
		/// Création du fichier d'entrée pour anonymisation MAGIC
		/// </summary>
		public void CreaAnoInter(string sFicUtil)
		{
			StreamReader strRead  = new StreamReader(sFicUtil, Encoding.Default);
			StreamWriter strWrite = new StreamWriter(FicAnoInter, false, Encoding.Default);

			string sLigne  = string.Empty;
			string sKEY    = string.Empty;
			string sKEYTmp = string.Empty;

			int iNbRead  = 0;
			int iNbSexe  = 0;
			int iNbSecu  = 0;
			int iNbDate  = 0;
			int iNbErr   = 0;
			bool bSexe;
			bool bSecu;
			bool bDate;

			try
			{
				// Création du ANO avec un numéro d'entrée unique
				while ((sLigne = strRead.ReadLine()) != null)
				{
					//Base sur le type de format
					ORSFCurr.Typage(sLigne.Substring(ORSFCurr.iOffset,1));
					// Xifin : Les enregistrements Xifin sont à filtrer car ils ne seront jamais
					// mis en relation par la suite !
					if ((sLigne.Length == 59) && (ORSFCurr.sFmt == "X")) continue;
					
					// Traitement de chaque enregistrement
					if (ORSFCurr.sFmt == @"A")
					{
						// The entry number groups the lines of one stay. Only a change from the
						// previous line's value starts a new key, so repeated numbers are skipped
						// only when they sit on adjacent lines.
						sKEYTmp = sLigne.Substring(Format.OFmtRSF_A.POS_NUM_ENTREE + ORSFCurr.iOffset, Format.OFmtRSF_A_SSR.LG_NUM_ENTREE);

						if (sKEYTmp != sKEY) 
						{
							iNbRead ++;
							// CreaVIDHOSP sets sSignCurr as a side effect, which is why the write
							// on the next line must follow it.
							CreaVIDHOSP(Concat(sLigne,ORSFCurr.iOffset));
							strWrite.WriteLine(sSignCurr);

							// Characters 4 to 7 of the generated value are passed on as status
							// codes; CreaLogChainTmp reads the first three of them as the codes
							// for security number, birth date and sex.
							CreaLogChainTmp(sSignCurr.Substring(4, 4), 
								sKEYTmp, 
								out bSecu, out bDate, out bSexe);
							if (bSecu) iNbSecu ++;
							if (bSexe) iNbSexe ++;
							if (bDate) iNbDate ++;
							// A stay with several bad fields is counted once here, but once in
							// each matching per-field counter above.
							if (bSecu || bDate || bSexe) iNbErr ++;
							sKEY = sKEYTmp;
						}
					}
				}
				
				// Runs only after the whole input has been read, because it copies the temporary
				// log that the calls in the loop have filled.
				CreaLogChainage(iNbRead, iNbSecu, iNbDate, iNbSexe, iNbErr );
			}
			catch (Exception EErr)
			{
				throw new commun.OException ("ANONYMISATION: " + Environment.NewLine + EErr.Message, EErr.InnerException);
			}
			finally
			{
				strWrite.Close();
				strWrite = null;
				strRead.Close();
				strRead  = null;

				sLigne   = null;
				sKEY     = null;
				sKEYTmp  = null;
			}		

			
			//Tri du fichier intermédiaire pour constituer le ANO final
			try
			{
				// Sorts the intermediate file into FicAnoTemp; an error from the sorter is wrapped
				// the same way as a read error.
				RunTri(FicAnoInter,sFicAnoTemp); 
			}
			catch (Exception EErr)
			{
				throw new commun.OException ("ANONYMISATION: " + Environment.NewLine + EErr.Message, EErr.InnerException);
			}		
		}

		private void CreaLogChainTmp(string sErr, string sEntree, out bool bSecu, out bool bDate, out bool bSexe)
		{
			// Opened in append mode, so every call adds lines after those of earlier stays, and
			// the file keeps growing until Dispose deletes it.
			StreamWriter strWrite = new StreamWriter(sFicLogTmp, true, Encoding.Default);

			char cSecu;
			char cDate;
			char cSexe;
			string sMess = string.Empty;
			bSexe = bSecu = bDate = false;

			try
			{
				// A status string shorter than three characters throws here, and the error is
				// rethrown with the report prefix.
				cSecu = sErr[0];
				cDate = sErr[1];
				cSexe = sErr[2];

				switch (cSecu)
				{
					case '1': sMess = @"longueur incorrecte (différente de 13)"; break;
					case '2': sMess = @"renseigné avec la valeur manquante (i.e. 'XXXXXXXXXXXXX')"; break;
					case '3': sMess = @"présence de caractères non numériques"; break;
					case '4': sMess = @"format incorrect (i.e. ne commençant pas par '1','2','5','6','7' ou '8')"; break;
					default: break;
				}
				// Any code other than '0' marks the field as erroneous and writes one line; '0'
				// writes nothing.
				if (cSecu != '0')
				{
					bSecu = true;
					// Each line is the entry number right-aligned to 9 characters, the field name,
					// then the message padded to 85 characters. For example, entry "123" with code
					// '1' gives "      123;[N°SECURITE SOCIALE];longueur incorrecte…".
					strWrite.WriteLine("{1};[N°SECURITE SOCIALE];{0}", sMess.PadRight(85, ' '), sEntree.PadLeft(9, ' '));
				}


				switch (cDate)
				{
					case '1': sMess = @"longueur incorrecte (différente de 8) "; break;
					case '2': sMess = @"renseignée avec la valeur manquante (i.e. 'XXXXXXXX')"; break;
					case '3': sMess = @"présence de caractères non numériques"; break;
					case '4': sMess = @"date incorrecte (i.e. ne peut être interprétée en tant que date au format jj/mm/aaaa)"; break;
					default: break;
				}
				if (cDate != '0')
				{
					bDate = true;
					strWrite.WriteLine("{1};[DATE DE NAISSANCE] ;{0}", sMess.PadRight(85, ' '), sEntree.PadLeft(9, ' '));
				}


				switch (cSexe)
				{
					case '1': sMess = @"renseigné avec la valeur manquante (i.e. 'X')"; break;
					case '2': sMess = @"valeur illicite (i.e. n'appartient pas à {'1','2'})"; break;
					default: break;
				}
				if (cSexe != '0')
				{
					bSexe = true;
					strWrite.WriteLine("{1};[SEXE]              ;{0}", sMess.PadRight(85, ' '), sEntree.PadLeft(9, ' '));
				}
			}
			catch (Exception EErr)
			{
				throw new commun.OException ("Erreur dans la génération du rapport de chaînage" + Environment.NewLine + EErr.Message, EErr.InnerException);
			}
			finally
			{
				strWrite.Close();
				strWrite = null;

				sMess = null;
			}
		}

		public void CreaLogChainage(int iNbLues, int iNbSecu, int iNbDate, int iNbSex, int iNbErr)
		{
			// The report is opened first: when it cannot be created, no reader is left open.
			StreamWriter strWrite = new StreamWriter(sFicLog,    false,   Encoding.Default);
			StreamReader strRead  = new StreamReader(sFicLogTmp, Encoding.Default);

			string sLigne  = string.Empty;

			try
			{
				strWrite.WriteLine("------------------------------------------------------------------------");
				strWrite.WriteLine("\t\t\tCOMPTE-RENDU DE CHAINAGE " );
				strWrite.WriteLine();
				strWrite.WriteLine("  Date du traitement: {0}",System.DateTime.Now.ToString());                                                                    
				strWrite.WriteLine("------------------------------------------------------------------------");
				strWrite.WriteLine(); 
				strWrite.WriteLine("\t\tCREATION DU FICHIER ANO-HOSP");
				strWrite.WriteLine("------------------------------------------");
				strWrite.WriteLine(); 
				strWrite.WriteLine("\tNombre d'enregistrements lus      : {0}", iNbLues.ToString());
				// Correct and erroneous totals count stays; the detail counters below are per
				// field, so a stay with two bad fields appears in two of them.
				strWrite.WriteLine("\tNombre d'enregistrements corrects : {0}", (iNbLues - iNbErr).ToString());
				strWrite.WriteLine("\tNombre d'enregistrements erronés  : {0}", iNbErr.ToString());
				strWrite.WriteLine("\t\tdont erreur(s) sur le n° de sécurité sociale : {0}", iNbSecu.ToString());
				strWrite.WriteLine("\t\tdont erreur(s) sur la date de naissance      : {0}", iNbDate.ToString());
				strWrite.WriteLine("\t\tdont erreur(s) sur le sexe du patient        : {0}", iNbSex.ToString());
				strWrite.WriteLine(); 
				strWrite.WriteLine();
				strWrite.WriteLine("\t\tDETAIL DES ERREURS DE CHAINAGE");
				strWrite.WriteLine("------------------------------------------");
				strWrite.WriteLine();
				strWrite.WriteLine("[N°ENTREE RSF];[VARIABLE]     ;LIBELLE DE L'ERREUR");
				while ((sLigne = strRead.ReadLine()) != null)
				{
					strWrite.WriteLine(sLigne);
				}
				 
			}
			catch
			{ 
			}
			finally
			{
				strRead.Close();
				strRead = null;
				strWrite.Close();
				strWrite = null;
				sLigne = null;
			}
			
		}

		/// <summary>
		/// Création du fichier de paramètres de tri
		/// </summary>
		private void CreaParmTri(string sFichSort, string sFichIn, string sFichOut)
		{
			// Writes the parameter file read by CTrier: input and output paths, then the record
			// delimiters and sort key copied verbatim.
			StreamWriter strWrite = new StreamWriter(sFichSort, false, Encoding.Default);
			try
			{
				strWrite.WriteLine(@"INPUTFILE(" + sFichIn  + @")");
				strWrite.WriteLine(@"OUTPUTFILE(" + sFichOut + @")");
				strWrite.WriteLine(@"FILETYPE(DELIMITED," + '"' + @"0x00" + '"' + @" ," + '"' + @"0x0D,0x0A" + '"' + @")");
				strWrite.WriteLine(@"KEY(String,ASC,0,25,20)");
			}
			catch
			{ 
				throw new commun.OException("Création du fichier de tri" + Environment.NewLine);
			}
			finally
			{
				strWrite.Close();
			}
		}

		/// <summary>
		/// Création du fichier d'entrée pour anonymisation VIDHOSP
		/// </summary>
		public void CreaAnoInterVidHosp(string sFicUtil)
		{
			// Two passes: first the deduplicated keys are written to the VIDHOSP intermediate
			// file, then each key is turned into a generated value in FicAnoInter. No chaining
			// report is produced on this path.
			string sUtiRSFInterMF = Fmt_RSFA2VIDHOSPInter(sFicUtil);
			CreaVidHosp(sUtiRSFInterMF);

			try
			{
				// Sorts into the same FicAnoTemp target as CreaAnoInter, so a later call
				// overwrites the output of an earlier one.
				RunTri(FicAnoInter,sFicAnoTemp); 
			}
			catch (Exception EErr)
			{
				throw new commun.OException ("ANONYMISATION: " + Environment.NewLine + EErr.Message, EErr.InnerException);
			}
		}

		
		/// <summary>
		/// Tri du fichier d'entrée pour l'anonymisation
		/// </summary>
		private void RunTri(string sIn,string sOut) 
		{
			CTrier OTriSort = new CTrier();

			CreaParmTri(FicSSPTrie, sIn, sOut); //sOut = Fichier trié en entrée Magic

			ulong iNstat;
			ulong iNbSortie;
			// Any non-zero return from LanceTri is reported as a sort failure.
			if (OTriSort.LanceTri(FicSSPTrie, out iNstat, out iNbSortie) != 0)
			{
				throw new commun.OException("Tri du fichier erroné" + Environment.NewLine);
			}
		}

		/// <summary>
		/// Fichier d'entrée pour l'anonymisation VIDHOSP
		/// </summary>
		private string Fmt_RSFA2VIDHOSPInter(string sFicUtil)
		{
			StreamReader strRead  = new StreamReader(sFicUtil,        Encoding.Default);
			StreamWriter strWrite = new StreamWriter(FicVidHospInter, false, Encoding.Default);

			string sLigne  = string.Empty;
			string sKEY    = string.Empty;
			string sKEYTmp = string.Empty;
			string sRes    = "";

			try
			{
				// Record selection matches CreaAnoInter: lines of length 59 with format "X" are
				// skipped, other "A" lines are kept, and all remaining lines are ignored.
				while ((sLigne = strRead.ReadLine()) != null)
				{
					//Base sur le type de format
					ORSFCurr.Typage(sLigne.Substring(ORSFCurr.iOffset,1));
					// Xifin : Les enregistrements Xifin sont à filtrer car ils ne seront jamais
					// mis en relation par la suite !
					if ((sLigne.Length == 59) && (ORSFCurr.sFmt == "X")) continue;
					
					// Traitement de chaque enregistrement
					if (ORSFCurr.sFmt == @"A")
					{
						sKEYTmp = sLigne.Substring(Format.OFmtRSF_A.POS_NUM_ENTREE + ORSFCurr.iOffset, Format.OFmtRSF_A_SSR.LG_NUM_ENTREE);
						// The key is built for every "A" line, but it is written only when the
						// entry number changes.
						sRes=Concat(sLigne,ORSFCurr.iOffset);
						if (sKEYTmp != sKEY) 
						{
							strWrite.WriteLine(sRes);

							sKEY = sKEYTmp;
						}
					}
				}
			}
			catch (commun.OException EErr)
			{
				throw new commun.OException ("ANONYMISATION: " + Environment.NewLine + EErr.Message, EErr.InnerException);
			}
			finally
			{
				strWrite.Close();
				strRead.Close();
				sRes = null;

				sLigne   = null;
				sKEY     = null;
				sKEYTmp  = null;
			}
			return FicVidHospInter;
		}

		/// <summary>
		/// Création du fichier ANO-VIDHOSP
		/// </summary>
		private void CreaVidHosp(string sFicUtil)
		{
			StreamReader strRead  = new StreamReader(sFicUtil,  Encoding.Default);
			StreamWriter strWrite = new StreamWriter(FicAnoInter,false, Encoding.Default);

			string sLigne  = string.Empty;

			try
			{
				while ((sLigne = strRead.ReadLine()) != null)
				{
					// One generated value per input line, in input order; the order only changes
					// in the later sort.
					CreaVIDHOSP(sLigne);
					strWrite.WriteLine(sSignCurr);
				}
			}
			catch (commun.OException EErr)
			{
				throw new commun.OException ("Création du fichier ANO temporaire erronée " + Environment.NewLine + EErr.Message);
			}
			finally
			{
				strWrite.Close();
				strRead.Close();
			}
		}

		/// <summary>
		/// GENERATION DU ANO (CALCUL ANO-HOSP AVEC VIDHOSP)
		/// </summary>
		private static void CreaVIDHOSP(string sVidHosp)
		{
			// A new Magic object is created for every key, so no state carries over between
			// records.
			QUATEVIA.API.PP.COMMUN.MAGIC.Magic OMagCurr = new QUATEVIA.API.PP.COMMUN.MAGIC.Magic();
			try
			{
				OMagCurr.VidHosp = sVidHosp;
				OMagCurr.Init();
				OMagCurr.Process();

				sSignCurr = OMagCurr.AnoHosp;
			}
			catch (commun.OException EErr)
			{
				// On failure the shared value is cleared before rethrowing, so callers never pick
				// up the previous record's result.
				sSignCurr = string.Empty;
				throw new commun.OException ("Disquette Image FOIN: " + EErr.Message);
			}
		    finally 
			{
				OMagCurr = null; 
			}
		}

		/// <summary>
		/// DateRef must be ddmmyyyy; it is rebuilt as dd/mm/yyyy and parsed as a French date
		/// (fr-FR). Any failure, including an IPP shorter than 17 characters, returns "XXXXX1"; a
		/// year before 1940 returns "XXXXX2".
		/// </summary>
		public static string CalcIdSej(string IPP, string DateRef)
		{
			try
			{
				// The first 8 characters are read as two-digit day, two-digit month and four-digit
				// year; a shorter string throws and ends in the catch.
				string sDateRef = DateRef.Substring(0,2) + @"/" + DateRef.Substring(2,2) + @"/" + DateRef.Substring(4,4);

				DateTime dtDateRef = DateTime.Parse(sDateRef, new System.Globalization.CultureInfo("fr-FR"));
				if (dtDateRef.Year < 1940)
					return "XXXXX2";

				int iSum = 0;
				int i = 0;
				for (i = 0 ; i < 17 ; i++)
				{
					// Adds the character codes of the first 17 characters of the IPP.
					iSum += IPP[i];
				}
			
				// The ranges are day 1 to 27, month 1 to 11 and year 1940 to 1950, so the computed
				// date always exists. For example, seventeen '1' characters (code 49) sum to 833,
				// giving day 24, month 9 and year 1948.
				int iJours    = iSum % 27 + 1;
				int iMois     = iSum % 11 + 1;
				int iAnnees   = 1940 + iSum % 11;

				DateTime dtIdSejDateCalc = DateTime.Parse(iJours.ToString().PadLeft(2, '0') + @"/" + iMois.ToString().PadLeft(2, '0') + @"/" + iAnnees.ToString().PadLeft(4, '0'), new System.Globalization.CultureInfo("fr-FR"));
				TimeSpan JourReel = dtDateRef.Subtract(dtIdSejDateCalc);

				// The result is the absolute day gap, padded to four digits, followed by "0".
				// Continuing the example, a DateRef of "01011950" is 464 days after 24/09/1948,
				// giving "04640". Gaps above 9999 days produce a longer string.
				return JourReel.Duration().TotalDays.ToString().PadLeft(4, '0') + "0";
			}
			catch 
			{
				return "XXXXX1";
			}
		}


		/// <summary>
		/// Clears the static sSignCurr for every instance, then deletes each registered working
		/// file before telling the collection to remove its own files.
		/// </summary>
		public void Dispose()
		{
			FicAnoTemp   = null;
			FicVidHosp   = null;

			ORSFCurr     = null;
			sbInter      = null;
			sSignCurr    = null;
			
			foreach (string sFic in tmpCol)
			{
				System.IO.File.Delete(sFic);
			}
			tmpCol.Delete();
			tmpCol = null;
		}

		#endregion // Méthodes
	}
}
