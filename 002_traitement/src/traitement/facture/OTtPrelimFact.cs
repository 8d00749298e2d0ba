/*
 * Runs a preliminary check of an RSF file. The input is first converted to an ANSI temporary copy,
 * and each non-header record is then checked for type, length and chaining. Accepted records are
 * prefixed with a nine-digit record number and the matching admin number and written to a
 * temporary file, while rejected ones are logged. The reference lists come from OGestAdmin through
 * ChargeHospFact, and for each accepted record EcrFicCalVar appends a line of dates and stay
 * length to a second temporary file. OConfCurr and OGestCurr must be set and MajParam called
 * before Controlprel_OqnSsr, and Dispose clears the lists and deletes the temporary files.
 */
namespace traitement.facture
{
using System;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using System.Text;
using System.IO;
using traitement.facture.format;

using configuration;
using traitement.chainage;
using traitement;
using commun;

	public class OTtPrelimFact
	{
		/// <summary>
		/// TempFileCollection with no arguments works in the system temp directory, and its
		/// BasePath is the prefix of every temporary name used below.
		/// </summary>
		public OTtPrelimFact()
		{
			TmpCol = new System.CodeDom.Compiler.TempFileCollection();

			
			arlFACT = new ArrayList();
			arlHOSP = new ArrayList();
			arlHOSPaSuppr = new ArrayList();
			iOffset = 29;
			bPresNumAdmin = true;
		}

		//---------------------------------------------------------------------------
		// Propriétés
		//---------------------------------------------------------------------------

		private int Offset;
		private bool PresNumAdmin;
		private string Param = string.Empty;
		private System.CodeDom.Compiler.TempFileCollection TmpCol; // 09/06/05

		private configuration.OConfig ConfCurr;
		public configuration.OConfig OConfCurr
		{
			get {return ConfCurr;}
			set {ConfCurr = value;}
		}

		private traitement.chainage.OGestAdmin GestCurr;
		public traitement.chainage.OGestAdmin OGestCurr
		{
			get {return GestCurr;}
			set {GestCurr = value;}
		}

		/// <summary>
		/// Built from Param, so MajParam must run first; before that, the name is only the
		/// ".rsf.log.txt" suffix inside sDirLog.
		/// </summary>
		public string sFicLog
		{
			get {return OConfCurr.sDirLog+"\\"+Param.ToString()+".rsf.log.txt";}
		}
		/// <summary>
		/// BasePath is joined to the suffix with no separator, so the name is the temp prefix
		/// followed directly by "rsf.rtt.txt".
		/// </summary>
		public string sFicFactRtt
		{
			get {return TmpCol.BasePath+"rsf.rtt.txt";}
		}
		public string sFicCalVarSsr
		{
			get {return TmpCol.BasePath+"ficvarssr.txt";}
		}
        public int iOffset
		{
			get {return Offset;}
			set {Offset = value;}
		}
        public bool bPresNumAdmin
		{
			get {return PresNumAdmin;}
			set {PresNumAdmin = value;}
		}
	//--------------------------------------------------------------------------

		public void MajParam(string sParametres)
		{
			// With keepFile set to false, these five files are deleted by TmpCol.Delete in
			// Dispose.
			TmpCol.AddFile(TmpCol.BasePath + "rsf.rtt.txt", false);
			TmpCol.AddFile(TmpCol.BasePath + "rsf.ansi", false);
			TmpCol.AddFile(TmpCol.BasePath + "rsf.ansi.log", false);
			TmpCol.AddFile(TmpCol.BasePath + "ficvarssr.txt", false);
			TmpCol.AddFile(TmpCol.BasePath + "ficvarssr2.txt", false);
			Param = sParametres;
		}

		//---------------------------------------------------------------------------

		
		ArrayList arlFACT;
		ArrayList arlHOSP;
		ArrayList arlHOSPaSuppr;

		/// <summary>
		/// Fills arlFACT and arlHOSP from the same rows, so the admin number for an entry is found
		/// at the entry's index in arlFACT. The lists are never cleared here, so a second call
		/// appends to them, and IndexOf then returns the first match.
		/// </summary>
		private void ChargeHospFact()
		{
           System.Data.DataTable Ldt = GestCurr.GetHosp_Fact();
			foreach (System.Data.DataRow row in Ldt.Rows)
            {
             arlFACT.Add(row["NUMENTREE"].ToString().Trim());
             arlHOSP.Add(row["NUMADMIN"].ToString().Trim());
            }
            Ldt.Reset();
            
                     Ldt = GestCurr.Get_AdminASuppr();
            foreach (System.Data.DataRow row2 in Ldt.Rows)
            {
             arlHOSPaSuppr.Add(row2["NUMADMIN"].ToString().Trim());
        }
            Ldt.Dispose();
		}

         public void Controlprel_OqnSsr(string sFicUtil)
		{
			// controle des longueurs des lignes
			ORSFType oRSFType = new ORSFType();
			commun.OAnyToAnsi OAny2Ansi = new commun.OAnyToAnsi();
			// The reader below opens the converted copy, so this conversion must finish first.
			OAny2Ansi.CreaAny2Ansi (sFicUtil,TmpCol.BasePath+"rsf.ansi", TmpCol.BasePath+"rsf.ansi.log", 1, 4000);
			StreamReader sr = new StreamReader(TmpCol.BasePath+"rsf.ansi", System.Text.Encoding.Default);
			StreamWriter swRTT = null;
			StreamWriter swERR = null; // 07/06/05
			StringBuilder sbNumPMSI = new StringBuilder(255); // 02/05/07

			string sNumEntree = string.Empty;
			// Matches no real entry number, so the first record is only accepted if it is of type
			// A.
			string sNxtEntree = "@@@@@@@@@";
			// Holds the last entry number rejected as having no A record, so that the entry's
			// later records are rejected too.
			string sEntreeEcrite = "";
			string line;

			int cpt_rec_tot_ok = 0;
			int cpt_rec_ko = 0;

			string Code = string.Empty;

			try
			{
				swRTT = new StreamWriter(sFicFactRtt, false, System.Text.Encoding.Default);
				swERR = new StreamWriter(sFicLog, false, System.Text.Encoding.Default);
				ChargeHospFact();

                swERR.WriteLine("------------------------------------------------------------------------");
                swERR.WriteLine("\t\t\tCONTROLE PREALABLE DES RSF" );
                swERR.WriteLine();
                swERR.WriteLine("  Date du traitement: {0}", DateTime.Now.ToString());
                swERR.WriteLine("------------------------------------------------------------------------");


				// tant que fichier en entrée non vide
				while ((line = sr.ReadLine()) != null)
				{
					// Lines whose length equals ORSF.ENTETE are skipped and are not counted in
					// either counter.
					if (line.Length != ORSF.ENTETE)
					{
							oRSFType.Typage(line.Substring(0,1));
							
							// The counter is raised before any check, so it gives the line number
							// used in log messages and in the output prefix.
							cpt_rec_tot_ok++;
							// If the line is too short to hold the entry number, it is logged and
							// rejected here.
							if (line.Length < OFmtRSF_A.POS_NUM_ENTREE+OFmtRSF_A_SSR.LG_NUM_ENTREE)
							{
								swERR.WriteLine("ligne n°{2} [LONGUEUR INCORRECTE :{1} car trouvés, {0} car attendus] :{3}", oRSFType.iLongSus, line.Length, cpt_rec_tot_ok.ToString("########0"), line ) ;
								cpt_rec_ko++;
							}
							else
							{
								sNumEntree = line.Substring(OFmtRSF_A.POS_NUM_ENTREE, OFmtRSF_A_SSR.LG_NUM_ENTREE);

								if (oRSFType.sFmt == "X")
								{
									swERR.WriteLine("ligne n°{0} [TYPE INCONNU] :{1}", cpt_rec_tot_ok.ToString("########0"), line);
									cpt_rec_ko++;
								}
								else if (oRSFType.iLongSus != line.Length)
								{
                                    swERR.WriteLine("ligne n°{2} [LONGUEUR INCORRECTE :{1} car trouvés, {0} car attendus] :{3}", oRSFType.iLongSus, line.Length, cpt_rec_tot_ok.ToString("########0"), line ) ;
									cpt_rec_ko++;
								}
								else
								{
                                    // The IndexOf call is only evaluated when Contains is true, so
                                    // it never returns -1. Records rejected here are counted but
                                    // not logged.
                                    if (!(arlFACT.Contains(sNumEntree.Trim()))
										|| arlHOSPaSuppr.Contains(arlHOSP[arlFACT.IndexOf(sNumEntree.Trim())].ToString()))
									{
										// ligne dans la table des résumés supprimés
										// ou ligne du summary non intégré dans la table des Admins
										cpt_rec_ko++;
									}
									else
									{
										// Example: A(1) and B(1) are written; B(2) is then
										// rejected because 2 differs from the last written entry,
										// and A(2) that follows is rejected as well because
										// sEntreeEcrite is now 2.
										if ( (sNxtEntree != sNumEntree && oRSFType.sFmt != "A")
											|| sEntreeEcrite == sNumEntree)
										{
											sEntreeEcrite = sNumEntree;
											swERR.WriteLine("ligne n°{0} [FACTURE SANS RSF A] : N° d'entrée {1}", cpt_rec_tot_ok.ToString("########0"), line.Substring(10,9) );
											cpt_rec_ko++;
										}
										else
										{
											// récupérer le numligne pr ajouter le chaînage
											Code = cpt_rec_tot_ok.ToString("000000000");
											// Runs before the line is rebuilt, so the companion
											// file receives the raw record.
											EcrFicCalVar(oRSFType.sFmt, line, Code, sNumEntree);
											sbNumPMSI.Append (Code);
											// For record 12 the output reads "000000012", then the
											// admin number left-padded to LG_NUMADMINSEJ, then the
											// original line.
											sbNumPMSI.Append(
												arlHOSP[arlFACT.IndexOf(sNumEntree.Trim())].ToString().PadLeft(traitement.facture.format.OFmtRSF_A.LG_NUMADMINSEJ, ' ') );
											sbNumPMSI.Append (line);
											line = sbNumPMSI.ToString();
											swRTT.WriteLine(line);
											sNxtEntree = sNumEntree;
										}
									}
								}
								// Clears the builder after every line that reached this branch, so
								// prefixes never carry over to the next record.
								sbNumPMSI.Remove (0, sbNumPMSI.Length);
							}
					}
				}
				// Also true when no line was counted (0 equals 0), so an empty file or one with
				// only header lines fails.
				if (cpt_rec_ko == cpt_rec_tot_ok)
				{
					throw new OException("Aucun enregistrement exploitable" + Environment.NewLine);
				}
			}
			catch (Exception t)
			{
				// The message of the caught exception is repeated, and the caught exception itself
				// is passed on as inner exception.
				throw new OException("Traitement préliminaire RSF" + Environment.NewLine + t.Message, t);
			}
			finally
			{
				if (swRTT != null)
					swRTT.Close();
				sr.Close();
				if (swERR != null)
					swERR.Close ();
			}
		}


		//---------------------------------------------------------------------------
		public void EcrFicCalVar(String sTypFmt, String sLig, String sNumLig, String sNumEnt)
		{
			// Opens in append mode on each call, so the file grows by one line per accepted
			// record.
			StreamWriter sw = new StreamWriter(sFicCalVarSsr, true, System.Text.Encoding.Default);
            

			string sDateDeb = string.Empty;
			string sDateFin = string.Empty;
			string sDuree = string.Empty;
			try
			{
				switch (sTypFmt)
				{
                    case "A": 
                        // Entry date, then birth date, then the letter A; no duration is added.
                        sDateDeb = sLig.Substring(OFmtRSF_A_SSR.POS_DAT_ENT, OFmtRSF_A.LG_DATE) + sLig.Substring(OFmtRSF_A_SSR.POS_DAT_NAIS, OFmtRSF_A.LG_DATE) + "A"; break;
                    case "B":
                        // Dates are read as day, month, year: 01012020 to 15012020 gives 14 days,
                        // written as "014".
                        sDateDeb = sLig.Substring(OFmtRSF_B_SSR.POS_DAT_ENT, OFmtRSF_B.LG_DATE);
                        sDateFin = sLig.Substring(OFmtRSF_B_SSR.POS_DAT_FIN, OFmtRSF_B.LG_DATE);
                        try
                        {
                            DateTime dtDeb = new DateTime(
                                    System.Convert.ToInt32(sDateDeb.Substring(4, 4)),
                                    System.Convert.ToInt32(sDateDeb.Substring(2, 2)),
                                    System.Convert.ToInt32(sDateDeb.Substring(0, 2)));
                            DateTime dtFin = new DateTime(
                                    System.Convert.ToInt32(sDateFin.Substring(4, 4)),
                                    System.Convert.ToInt32(sDateFin.Substring(2, 2)),
                                    System.Convert.ToInt32(sDateFin.Substring(0, 2)));
                            TimeSpan tpDureeSej = dtFin.Subtract(dtDeb);
                            // A negative stay is sent to the catch below like an unparseable date,
                            // and both give three spaces.
                            if (tpDureeSej.Days < 0)
                                throw new OException();
                            // Stays longer than 999 days are capped so the field stays three
                            // characters wide.
                            if (tpDureeSej.Days > 999)
                                sDuree = "999";
                            else
                                sDuree = tpDureeSej.Days.ToString("000");
                        }
                        catch (Exception)
                        {
                            sDuree = string.Empty.PadLeft(3);
                        }
                        break;
                    case "I":
                        sDateDeb = sLig.Substring(OFmtRSF_I_SSR.POS_DAT_ENT, OFmtRSF_I.LG_DATE);
                        sDateFin = sLig.Substring(OFmtRSF_I_SSR.POS_DAT_FIN, OFmtRSF_I.LG_DATE);
                        try
                        {
                            DateTime dtDeb = new DateTime(
                                    System.Convert.ToInt32(sDateDeb.Substring(4, 4)),
                                    System.Convert.ToInt32(sDateDeb.Substring(2, 2)),
                                    System.Convert.ToInt32(sDateDeb.Substring(0, 2)));
                            DateTime dtFin = new DateTime(
                                    System.Convert.ToInt32(sDateFin.Substring(4, 4)),
                                    System.Convert.ToInt32(sDateFin.Substring(2, 2)),
                                    System.Convert.ToInt32(sDateFin.Substring(0, 2)));
                            TimeSpan tpDureeSej = dtFin.Subtract(dtDeb);
                            if (tpDureeSej.Days < 0)
                                throw new OException();
                            if (tpDureeSej.Days > 999)
                                sDuree = "999";
                            else
                                sDuree = tpDureeSej.Days.ToString("000");
                        }
                        catch (Exception)
                        {
                            sDuree = string.Empty.PadLeft(3);
                        }
                        break;
                    // These four types carry only the act date, so the duration part stays empty.
                    case "P": sDateDeb = sLig.Substring(OFmtRSF_P_SSR.POS_DAT_ACT, OFmtRSF_P.LG_DATE); break;
                    case "H": sDateDeb = sLig.Substring(OFmtRSF_H_SSR.POS_DAT_ACT, OFmtRSF_H.LG_DATE); break;
                    case "C": sDateDeb = sLig.Substring (OFmtRSF_C_SSR.POS_DAT_ACT, OFmtRSF_C.LG_DATE); break;
                    case "M": sDateDeb = sLig.Substring (OFmtRSF_M_SSR.POS_DAT_ACT, OFmtRSF_M.LG_DATE); break;
                    // Types not listed here leave both date and duration empty, so only the line
                    // and entry numbers are written.
                    case "L": sDateDeb = string.Empty.PadLeft(8, ' '); sDuree = string.Empty.PadLeft(8, ' '); break;
				}
				sw.WriteLine(sNumLig+sNumEnt+sDateDeb+sDuree);
			}
			catch
			{
				// Any failure, such as a Substring past the end of a short line, is replaced by
				// this message and the original exception is not kept.
				throw new OException("Problème dans l'écriture d'un fichier intermédiaire" + Environment.NewLine);
			}
			finally
			{
				sw.Close();
			}
		}

		//---------------------------------------------------------------------------
		// Liberation ressources
		//---------------------------------------------------------------------------
		public void Dispose()
		{
			// This is a plain method; callers have to invoke it themselves so the temporary files
			// are removed.
			arlFACT.Clear();
			arlHOSP.Clear();
			arlHOSPaSuppr.Clear();

			// Deletes the files that MajParam added with keepFile false.
			TmpCol.Delete(); //09/06/05
		}
	}
}
