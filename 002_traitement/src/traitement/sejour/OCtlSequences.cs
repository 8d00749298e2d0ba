/*
 * Checks the seven-day presence flags of each RHS line against the stay's entry and exit dates,
 * then merges those errors with a temporary control file into a sorted CTL file and error logs
 * keyed by stay and sequence number. VerifJourPres must run first: it rewrites the RHS file with
 * corrected flags and writes the text log and the stay;code CSV that CreaCTL later reads. CreaCTL
 * loads the stay/sequence correspondence into two parallel lists, writes the report and the
 * detailed log, then builds the CTL by grouping CSV errors, sorting through an external sort
 * driven by a generated parameter file, and merging consecutive lines of one sequence. OConfCurr
 * and sParametres must be set before any path property is used, because every work and log file
 * name is built from the configured directories and the parameter string.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using commun;
using CommunAgrafSSR;
using AGRAF_SSR;
using AGRAF_SSR.service;
using traitement.chainage;
using traitement.chainage.format;
using System.Text;

namespace traitement.sejour
{
  public class OCtlSequences
  {
    #region FIELDS
    /// <summary>
    /// Passed as the fourth value to the sort parameter template when the detailed log is sorted in
    /// CreaLogSeqDetail.
    /// </summary>
    private const String SSP_DBLPRF = "RECORD";
    private const String SSP_DBLCLE = "KEYS";
    
    /// <summary>
    /// Stay numbers read from the correspondence file, index-aligned with _arlSEQ: the same
    /// position maps a stay to its sequence number and back through IndexOf.
    /// </summary>
    private ArrayList          _arlSEJ  = null;
    /// <summary>
    /// Sequence numbers parallel to _arlSEJ; both lists only grow, so running CreaCTL twice on one
    /// instance appends the pairs again and IndexOf keeps returning the first match.
    /// </summary>
    private ArrayList          _arlSEQ  = null;
    private configuration.OConfig  _OConfCurr = null;
    /// <summary>
    /// Split into the three fields below and also reused as the base file name of the CTL and log
    /// files.
    /// </summary>
    private String             _sParametres = String.Empty;
    private String             _sFiness = String.Empty;
    private String             _sTrimestre = String.Empty;
    private String             _sAnnee = String.Empty;
    private String             _sFicRHSEnt = String.Empty;
    private String             _sFicCtlTmp = String.Empty;
    private String             _sFicSSRHATmp = String.Empty;
    private String             _sFicLogCtlTmp = String.Empty;
		#endregion

		#region CONSTRUCTEURS
		/// <summary>
		/// Only the lists are created here; configuration, parameters and file paths must be
		/// assigned through the properties before VerifJourPres or CreaCTL.
		/// </summary>
		public OCtlSequences()
		{
			this._arlSEJ = new ArrayList();
      this._arlSEQ = new ArrayList();
		}
		#endregion 
    
    #region METHODES

    public configuration.OConfig OConfCurr
    {
			get{ return this._OConfCurr; }
			// The field is cleared before the check, so a rejected null leaves no configuration at
			// all; every path property dereferences _OConfCurr.
			set
			{
				_OConfCurr= null;
				if (value != null)
				{
					_OConfCurr = value;
				}
				else
				{
					throw (new System.Exception("Valeur null pour OConfig invalide"));
				}
			}
    }

    public String sParametres
    {
      set
      {
        // Null or empty input is ignored and keeps earlier values. Part 0 of the dot-split gives
        // _sFiness, part 1 _sAnnee and part 2 _sTrimestre, so "A.2024.3" gives year 2024 and
        // quarter 3; fewer than three parts throws IndexOutOfRangeException after _sParametres is
        // already stored.
        if ((value != null) && (value != String.Empty))
        {
          this._sParametres = value;
          string[] tSplit = this._sParametres.Split('.');
          this._sFiness = tSplit[0];
          this._sTrimestre = tSplit[2];
          this._sAnnee = tSplit[1];
        }
      }
    }

    public String sFicRHSEnt
    {
      set
      {
        this._sFicRHSEnt = value;
      }
    }

    /// <summary>
    /// Written by VerifJourPres: a copy of the RHS input in which lines with cleared presence flags
    /// are rewritten; deleted by Nettoyage.
    /// </summary>
    public String sFicRHSSor
    {
      get{ return this._OConfCurr.sDirWks + @"\OCtlseq_rhs.tmp.txt";}
    }

    public String sFicCtlTmp
    {
      set
      {
        this._sFicCtlTmp = value;
      }
    }

    public String sFicSSRHATmp
    {
      set
      {
        this._sFicSSRHATmp = value;
      }
    }

    /// <summary>
    /// Written by CreaEnteteCTLDernierEnregistrement, sorted to a .srt copy by CreaEcrCTL, then
    /// rewritten from that copy by DeplacerDerEnr.
    /// </summary>
    public String sFicCTL
    {
      get { return this._OConfCurr.sDirWks + @"\" + this._sParametres + ".ctl" ; }      
    }

    public String sFicLogCtlTmp
    {
      set
      {
        this._sFicLogCtlTmp = value;
      }
    }

    /// <summary>
    /// Human-readable report: a header, then the temporary log and the per-RHS messages.
    /// </summary>
    public String sFicLogCtl
    {
      get { return this._OConfCurr.sDirLog + @"\" + this._sParametres  + ".suite.err.txt"; }      
    }

    /// <summary>
    /// Detailed stay;code log, built in CreaFichCTLPrimaire, extended by MajLog, then sorted and
    /// given a column header by CreaLogSeqTrie.
    /// </summary>
    public String sFicLogCtlExp
    {
      get { return this._OConfCurr.sDirLog + @"\" + this._sParametres + ".suite.err.exp.txt"; }
    }

    /// <summary>
    /// Per-RHS error sentences written by VerifJourPres and read back by CreaEnteteLog and MajLog.
    /// </summary>
    private String sFicLogCtlRHS
    {
      get{return this._OConfCurr.sDirWks + @"\logsuite_rhs.txt";}
    }

    /// <summary>
    /// Stay;code lines written by VerifJourPres, one per RHS in error;
    /// CreaEnteteCTLDernierEnregistrement groups them only when lines of the same stay are
    /// consecutive.
    /// </summary>
    private String sFicLogCtlCSV
    {
      get{return this._OConfCurr.sDirWks + @"\logsuitecsv_rhs.txt";}
    }

    /// <summary>
    /// Parameter file for the external sort; CreaFichierSsp overwrites it before each sort, so each
    /// sort runs with the parameters of the current step.
    /// </summary>
    private String sFicTriSSP
    {
      get{return this._OConfCurr.sDirWks + @"\tri.ssp";				}
    }

    public void VerifJourPres()
    {
      OFmtRHS oFmtRHS = new OFmtRHS();
      String sLig = String.Empty;
      String sCAS = String.Empty;
      String sNumSej = String.Empty;
      // Sentinel that no real stay number matches, so the first line always starts the RHS count
      // at 1.
      String sNumSejOld = "@@@@@@@";
      int iNumRhs = 0;
      // The three outputs are overwritten on each run; all four files use the system default
      // encoding.
      StreamReader sr1 = new StreamReader(this._sFicRHSEnt,System.Text.Encoding.Default);
      StreamWriter sw1 = new StreamWriter(this.sFicLogCtlRHS,false, System.Text.Encoding.Default);
      StreamWriter sw2 = new StreamWriter(this.sFicLogCtlCSV,false, System.Text.Encoding.Default);
      StreamWriter sw3 = new StreamWriter(this.sFicRHSSor, false, System.Text.Encoding.Default);
      try
      {
        while ((sLig = sr1.ReadLine()) != null)
        {
            oFmtRHS.Typage(sLig);
            // The stay number is compared with the previous line's before sNumSejOld is updated
            // below, so iNumRhs numbers RHS within a run of one stay: three lines of stay 42 then
            // one of stay 43 give 1, 2, 3, 1.
            if (sLig.Substring(OFmtRHS.POS_NUM_SEJ + oFmtRHS.iOffGrp, OFmtRHS.LG_NUM_SEJ) != sNumSejOld)
            {
              iNumRhs = 1;
            }
            else
            {
              iNumRhs++;
            }
          String sTypeAct;
          String sJourPres;
         
          // Field positions add oFmtRHS.iOffGrp, read after Typage has been called on this line.
          sTypeAct = sLig.Substring(OFmtRHS.POS_TYPE_ACTIVITE + oFmtRHS.iOffGrp, OFmtRHS.LG_TYPE_ACTIVITE);
          sJourPres = sLig.Substring(OFmtRHS.POS_JOUR_PRES + oFmtRHS.iOffGrp, OFmtRHS.LG_JOUR_PRES);
          sNumSejOld = sLig.Substring(OFmtRHS.POS_NUM_SEJ + oFmtRHS.iOffGrp, OFmtRHS.LG_NUM_SEJ);
          // Only activity types 1 and 5 are checked; other lines are copied unchanged.
          if ((sTypeAct == "1") || (sTypeAct == "5"))
          {
              // The flags are passed by reference: for results 2 and 3 days may have been cleared,
              // and those cases splice the new seven flags back at the same position so the line
              // length is unchanged; results 1, 4 and 5 only log. CSV codes are 8 for result 1, 9
              // for result 2, and 10 for results 3, 4 and 5.
              switch (this.VerifJourPresRHS(sLig,ref sJourPres))
              {
                  case 1 :
                      sw1.WriteLine("N° de séjour : {0} - RHS n° {1} - Erreur : RHS sans journée de présence", sNumSejOld.PadLeft(OFmtRHS.LG_NUM_SEJ, ' '), iNumRhs);
                      sw2.WriteLine("{0}; 8", sNumSejOld.PadLeft(OFmtRHS.LG_NUM_SEJ,' '));
                      break;
                  case 2 :
                      sw1.WriteLine("N° de séjour : {0} - RHS n° {1} - Erreur : RHS avec des journées de présence avant la date d'entrée du séjour", sNumSejOld.PadLeft(OFmtRHS.LG_NUM_SEJ, ' '), iNumRhs);
                      sLig = sLig.Substring(0,OFmtRHS.POS_JOUR_PRES + oFmtRHS.iOffGrp)  +
                              sJourPres + 
                              sLig.Substring(OFmtRHS.POS_JOUR_PRES + oFmtRHS.iOffGrp + OFmtRHS.LG_JOUR_PRES,sLig.Length - (OFmtRHS.POS_JOUR_PRES + oFmtRHS.iOffGrp + OFmtRHS.LG_JOUR_PRES));
                      sw2.WriteLine("{0}; 9", sNumSejOld.PadLeft(OFmtRHS.LG_NUM_SEJ,' '));
                      break;
                  case 3 :
                      sw1.WriteLine("N° de séjour : {0} - RHS n° {1} - Erreur : RHS avec des journées de présence après la date de sortie du séjour", sNumSejOld.PadLeft(OFmtRHS.LG_NUM_SEJ, ' '), iNumRhs);
                      sLig = sLig.Substring(0,OFmtRHS.POS_JOUR_PRES + oFmtRHS.iOffGrp)  +
                              sJourPres + 
                              sLig.Substring(OFmtRHS.POS_JOUR_PRES + oFmtRHS.iOffGrp + OFmtRHS.LG_JOUR_PRES,sLig.Length - (OFmtRHS.POS_JOUR_PRES + oFmtRHS.iOffGrp + OFmtRHS.LG_JOUR_PRES));
                      sw2.WriteLine("{0};10", sNumSejOld.PadLeft(OFmtRHS.LG_NUM_SEJ,' '));
                      break;
                  case 4 :
                      sw1.WriteLine("N° de séjour : {0} - RHS n° {1} - Erreur : RHS avec date de sortie non cochée", sNumSejOld.PadLeft(OFmtRHS.LG_NUM_SEJ, ' '), iNumRhs);
                      sw2.WriteLine("{0};10", sNumSejOld.PadLeft(OFmtRHS.LG_NUM_SEJ,' '));
                      break;
                  case 5 :
                      sw1.WriteLine("N° de séjour : {0} - RHS n° {1} - Erreur : RHS avec date d'entrée non cochée", sNumSejOld.PadLeft(OFmtRHS.LG_NUM_SEJ, ' '), iNumRhs);
                      sw2.WriteLine("{0};10", sNumSejOld.PadLeft(OFmtRHS.LG_NUM_SEJ,' '));
                      break;
              }
          }
          // Every input line reaches the output file in input order, checked or not.
          sw3.WriteLine(sLig);
        }
      } 
      catch
      {      
        // Any failure, including a line too short for the Substring calls, is replaced by this
        // generic message and the original exception is not kept.
        throw(new System.Exception("Problème dans la vérification des journées de présence" + System.Environment.NewLine));
      }
      finally
      {
        sr1.Close();
        sw1.Close();
        sw2.Close();
        sw3.Close();
        sLig = null;
        sNumSejOld = null;
        oFmtRHS   = null;
      }
    }

    /// <summary>
    /// Needs VerifJourPres to have run first, since later steps read the RHS text log and CSV it
    /// produced. Step errors are prefixed with CTL, and the inner exception of the caught one, not
    /// the caught exception itself, is passed on.
    /// </summary>
    public void CreaCTL()
    {
      try
      {
        this.CreaCTLTmp();
        this.EcraseCTLSansDoublon();
      }
      catch (System.Exception ex)
      {
        throw new System.Exception("CTL" + System.Environment.NewLine + ex.Message,ex.InnerException);
      }
    }

    /// <summary>
    /// Removes only the rewritten RHS copy; the CTL and log files stay in place.
    /// </summary>
    public void Nettoyage()
    {
      if (File.Exists(this.sFicRHSSor))
      {
        File.Delete(this.sFicRHSSor);
      }
    }

    /// <summary>
    /// Only clears references; afterwards the lists are null, so CreaCTL on this instance fails at
    /// the first Add.
    /// </summary>
    public void Dispose()
    {
      this._sTrimestre = null;
      this._sParametres = null;
      this._sFiness = null;
      this._sFicRHSEnt = null;
      this._sFicLogCtlTmp = null;
      this._sFicCtlTmp = null;
      this._sAnnee = null;
      this._arlSEJ = null;
      this._arlSEQ = null;
    }
    #endregion 
    
    #region METHODES PRIVEES

    /// <summary>
    /// Each correspondence line is parsed by OFmtSSRHAB and its stay and sequence numbers are
    /// appended at the same index in the two lists, which all later lookups rely on. This file is
    /// opened with the reader's default encoding, unlike the other files here.
    /// </summary>
    private void CreaCTLTmp()
    {
      OFmtSSRHAB oFmtSSRHAB = new OFmtSSRHAB();
      StreamReader sr1 = new StreamReader(this._sFicSSRHATmp);
      String sLig = String.Empty;
      try
      {
        while ((sLig = sr1.ReadLine()) != null)
        {
          oFmtSSRHAB.Init(sLig);
          this._arlSEJ.Add(oFmtSSRHAB.sNumSej);
          this._arlSEQ.Add(oFmtSSRHAB.sNumSeq);
        }
      }
      catch (System.Exception ex)
      {
        throw new System.Exception("Erreur fichier de correspondance" + System.Environment.NewLine + ex.Message,ex.InnerException);
      }
      finally
      {
        sr1.Close();
        sr1 = null;
        sLig = null;
        oFmtSSRHAB = null;
      }
    }

    /// <summary>
    /// Order matters: the report step reads the logs from VerifJourPres, the detailed log needs the
    /// lists filled, and the CTL step reads the CSV and the temporary CTL.
    /// </summary>
    private void EcraseCTLSansDoublon()
    {
      try
      {
        this.CreaEnteteLog();
        this.CreaLogCTLDoublon();
        this.CreaCTLDefinitif();
      }
      catch (System.Exception ex)
      {
        throw new System.Exception("Mise à jour du fichier CTL définitif" + System.Environment.NewLine + ex.Message,ex.InnerException);
      }
    }

    /// <summary>
    /// Returns 0 when the flags agree with the dates, 1 when no day is present or anything fails, 2
    /// for days before entry, 3 for days after exit, 4 when the exit day is unflagged and 5 when
    /// the entry day is unflagged. Each check returns at once, so only the first problem is
    /// reported, and the exit date is examined only when the entry date is valid and raised no
    /// error.
    /// </summary>
    private int  VerifJourPresRHS(String sLigRHS, ref string sSemainePres)
    {
      OFmtRHS oFmtRHS = new OFmtRHS();
      try
      {      
        if (sSemainePres == "0000000")
        {
          return 1;
        }
        oFmtRHS.Typage(sLigRHS);
        String sDateEnt = sLigRHS.Substring(OFmtRHS.POS_DATE_ENT + oFmtRHS.iOffGrp, OFmtRHS.LG_DATE);
        String sDateSor = sLigRHS.Substring(OFmtRHS.POS_DATE_SOR + oFmtRHS.iOffGrp, OFmtRHS.LG_DATE);
        if (this.EstDateValide(sDateEnt))
        {
          // Same week means only the days before the entry weekday must be empty; an RHS week
          // earlier than the entry week means every day lies before entry.
          int iControl = this.VerifDatesRHS(sDateEnt,
                          sLigRHS.Substring(OFmtRHS.POS_NUM_SEM + oFmtRHS.iOffGrp, OFmtRHS.LG_NUM_SEM));
          if (iControl == 0)
          {
              // DejaPresent clears the early days in sSemainePres itself, so the caller gets
              // corrected flags: entry on a Wednesday with 1111100 becomes 0011100 and code 2.
              if (this.DejaPresent(sDateEnt, ref sSemainePres) == true)
              {
                  return 2;
              }
              else
              {
                  if (!(this.EstJourDePres(sDateEnt, sSemainePres)))
                  {
                      return 5;
                  }
              }
          }
          else if (iControl == -1)
          {
              // The whole week precedes entry, so all seven flags are cleared.
              sSemainePres = "0000000";
              return 2;
          }
          
          // Reached when the entry checks passed or the RHS week is after the entry week.
          if (this.EstDateValide(sDateSor))
          {
              iControl = this.VerifDatesRHS(sDateSor, sLigRHS.Substring(OFmtRHS.POS_NUM_SEM + oFmtRHS.iOffGrp, OFmtRHS.LG_NUM_SEM));
              if (iControl == 0)
              {
                  // Clears days after the exit weekday: exit on a Tuesday with 1111100 becomes
                  // 1100000 and code 3.
                  if (this.EncorePresent(sDateSor, ref sSemainePres) == true)
                  {
                      return 3;
                  }
                  else
                  {
                      // The exit day may be unflagged without error only when the exit mode
                      // followed by the destination reads 62.
                      if (!(this.EstJourDePres(sDateSor, sSemainePres, sLigRHS.Substring(OFmtRHS.POS_MODE_SORTIE + oFmtRHS.iOffGrp, OFmtRHS.LG_MODE_SORTIE), sLigRHS.Substring(OFmtRHS.POS_DESTINATION + oFmtRHS.iOffGrp, OFmtRHS.LG_DESTINATION))))
                      {
                          return 4;
                      }
                  }
              }
              else if (iControl == 1)
              {
                  // The RHS week is after the exit week, so every day lies after exit and the week
                  // is cleared.
                  sSemainePres = "0000000";
                  return 3;
              }
          }
        }
      }
        catch
        {
        // Any exception, such as an unparsable date or a short line, is reported as code 1 instead
        // of propagating.
        oFmtRHS = null;
        return 1;
      }
      return 0;
    }

    /// <summary>
    /// Reads day, month, year: the trimmed value is left-padded with zeros to eight characters, so
    /// 1032024 becomes 01032024, that is 1 March 2024. Blank input gives false, an impossible date
    /// such as 31022024 gives false through ArgumentOutOfRangeException, but non-digit text raises
    /// FormatException, which is not caught here.
    /// </summary>
    private bool EstDateValide(String sDateCtl)
    {
      bool bRetour = false;
      try
      {
        if (sDateCtl.Trim() != "")
        {
            sDateCtl = sDateCtl.Trim().PadLeft(8, '0');
                DateTime dateLC = new DateTime(Convert.ToInt32(sDateCtl.Substring(4, 4)), Convert.ToInt32(sDateCtl.Substring(2, 2)), Convert.ToInt32(sDateCtl.Substring(0, 2)));
                bRetour = true;
        }
      }
      catch (System.ArgumentOutOfRangeException) 
      {
        bRetour = false;
      }
      return bRetour;
    }

    /// <summary>
    /// Uses index 0 for Monday through 6 for Sunday: a Monday exit clears indexes 1 to 6, a
    /// Saturday exit only index 6, a Sunday exit nothing. True means at least one flag was cleared;
    /// the date is read as DDMMYYYY without padding.
    /// </summary>
    private bool EncorePresent(String sDateCtl, ref string sSemainePres)
    {
      bool bRetour = false;
      try
      {
        DateTime dateLC = new DateTime(Convert.ToInt32(sDateCtl.Substring(4, 4)), Convert.ToInt32(sDateCtl.Substring(2, 2)), Convert.ToInt32(sDateCtl.Substring(0, 2)));
        DayOfWeek d = dateLC.DayOfWeek;

        switch (d)
        {
            case DayOfWeek.Monday:
                if (this.SupprimerJourPres(1, 7, ref sSemainePres))
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Tuesday:
                if (this.SupprimerJourPres(2, 7, ref sSemainePres))
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Wednesday:
                if (this.SupprimerJourPres(3, 7, ref sSemainePres))
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Thursday:
                if (this.SupprimerJourPres(4, 7, ref sSemainePres))
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Friday:
                if (this.SupprimerJourPres(5, 7, ref sSemainePres))
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Saturday:
                if (this.SupprimerJourPres(6, 7, ref sSemainePres))
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Sunday:
                bRetour = false;
                break;
        }
      }
      catch(Exception ex)
      {
        throw ex;
      }
      return bRetour;
    }

    /// <summary>
    /// False only when the weekday's flag is 0 and mode plus destination is not 62; any other flag
    /// value, or 62, gives true. Exit on a Friday with 1111000, mode 8 and destination 1 gives
    /// false.
    /// </summary>
    private bool EstJourDePres(String sDateCtl, string sSemainePres, string sModeSortie, string sDestination)
    {
      bool bRetour = false;
      try
      {
        DateTime dateLC = new DateTime(Convert.ToInt32(sDateCtl.Substring(4, 4)), Convert.ToInt32(sDateCtl.Substring(2, 2)), Convert.ToInt32(sDateCtl.Substring(0, 2)));
        DayOfWeek d = dateLC.DayOfWeek;

        switch (d)
        {
            case DayOfWeek.Monday:
                if ((sSemainePres.Substring(0, 1) == "0") && ((sModeSortie + sDestination != "62")))
                {
                    bRetour = false;
                }
                else
                {
                    bRetour = true;
                }
                break;

            case DayOfWeek.Tuesday:
                if ((sSemainePres.Substring(1, 1) == "0") && ((sModeSortie + sDestination != "62")))
                {
                    bRetour = false;
                }
                else
                {
                    bRetour = true;
                }
                break;

            case DayOfWeek.Wednesday:
                if ((sSemainePres.Substring(2, 1) == "0") && ((sModeSortie + sDestination != "62")))
                {
                    bRetour = false;
                }
                else
                {
                    bRetour = true;
                }
                break;

            case DayOfWeek.Thursday:
                if ((sSemainePres.Substring(3, 1) == "0") && ((sModeSortie + sDestination != "62")))
                {
                    bRetour = false;
                }
                else
                {
                    bRetour = true;
                }
                break;

            case DayOfWeek.Friday:
                if ((sSemainePres.Substring(4, 1) == "0") && ((sModeSortie + sDestination != "62")))
                {
                    bRetour = false;
                }
                else
                {
                    bRetour = true;
                }
                break;

            case DayOfWeek.Saturday:
                if ((sSemainePres.Substring(5, 1) == "0") && ((sModeSortie + sDestination != "62")))
                {
                    bRetour = false;
                }
                else
                {
                    bRetour = true;
                }
                break;

            case DayOfWeek.Sunday:
                if ((sSemainePres.Substring(6, 1) == "0") && ((sModeSortie + sDestination != "62")))
                {
                    bRetour = false;
                }
                else
                {
                    bRetour = true;
                }
                break;
        }
      }
      catch(Exception ex)
      {
        throw ex;
      }
      return bRetour;
    }

    /// <summary>
    /// True only when the flag at the weekday index, Monday 0 to Sunday 6, is exactly 1.
    /// </summary>
    private bool EstJourDePres(String sDateCtl, string sSemainePres)
    {
      bool bRetour = false;
      try
      {
        DateTime dateLC = new DateTime(Convert.ToInt32(sDateCtl.Substring(4, 4)), Convert.ToInt32(sDateCtl.Substring(2, 2)), Convert.ToInt32(sDateCtl.Substring(0, 2)));
        DayOfWeek d = dateLC.DayOfWeek;

        switch (d)
        {
            case DayOfWeek.Monday:
                if (sSemainePres.Substring(0, 1) == "1")
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Tuesday:
                if (sSemainePres.Substring(1, 1) == "1")
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Wednesday:
                if (sSemainePres.Substring(2, 1) == "1")
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Thursday:
                if (sSemainePres.Substring(3, 1) == "1")
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Friday:
                if (sSemainePres.Substring(4, 1) == "1")
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Saturday:
                if (sSemainePres.Substring(5, 1) == "1")
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Sunday:
                if (sSemainePres.Substring(6, 1) == "1")
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;
        }
      }
      catch (Exception ex)
      {
        throw ex;
      }
      return bRetour;
    }

    /// <summary>
    /// Clears flags before the entry weekday: Tuesday clears index 0, Sunday clears 0 to 5, and
    /// Monday clears nothing and returns false. True means at least one flag was cleared.
    /// </summary>
    private bool DejaPresent(String sDateCtl, ref string sSemainePres)
    {
      bool bRetour = false;
      try
      {
        DateTime dateLC = new DateTime(Convert.ToInt32(sDateCtl.Substring(4, 4)), Convert.ToInt32(sDateCtl.Substring(2, 2)), Convert.ToInt32(sDateCtl.Substring(0, 2)));
        DayOfWeek d = dateLC.DayOfWeek;
        switch (d)
        {
            case DayOfWeek.Monday:
                bRetour = false;
                break;

            case DayOfWeek.Tuesday:
                if (this.SupprimerJourPres(0, 1, ref sSemainePres))
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Wednesday:
                if (this.SupprimerJourPres(0, 2, ref sSemainePres))
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Thursday:
                if (this.SupprimerJourPres(0, 3, ref sSemainePres))
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Friday:
                if (this.SupprimerJourPres(0, 4, ref sSemainePres))
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Saturday:
                if (this.SupprimerJourPres(0, 5, ref sSemainePres))
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;

            case DayOfWeek.Sunday:
                if (this.SupprimerJourPres(0, 6, ref sSemainePres))
                {
                    bRetour = true;
                }
                else
                {
                    bRetour = false;
                }
                break;
        }
      }
      catch(Exception ex)
      {
        throw ex;
      }
      return bRetour;
    }

    /// <summary>
    /// Sets each 1 to 0 from iOffsetDeb up to but excluding iOffsetFin and reports whether any
    /// changed: 1100110 over 2 to 7 becomes 1100000 and returns true. The string must be at least
    /// iOffsetFin long or Substring throws.
    /// </summary>
    private bool SupprimerJourPres(int iOffsetDeb, int iOffsetFin, ref string sSemainePres)
    {
      bool bRetour = false;
      try
      {
        for (int i = iOffsetDeb; i < iOffsetFin; i++)
        {
          if (sSemainePres.Substring(i, 1) == "1")
          {
            sSemainePres = sSemainePres.Remove(i, 1);
            sSemainePres = sSemainePres.Insert(i, "0");
            bRetour = true;
          }
        }
      }
      catch(Exception ex)
      {
        throw ex;
      }
      return bRetour;
    }

    /// <summary>
    /// Returns 1 when the RHS week comes after the week of the date, -1 when before, 0 when equal.
    /// sSemCtl is read as two week digits then four year digits, and the CalculNumSem result as
    /// four year digits then two week digits: 052024 against 202407 has equal years and 5 &lt; 7,
    /// so -1.
    /// </summary>
    private int VerifDatesRHS(string sDateCtl, string sSemCtl)
    {
      int iRetour = 0;
      try
      {
        int iSemCTL = CommunAgrafSSR.AppelDllExternes.CalculNumSem(sDateCtl);
        // The result must have six digits in decimal form, otherwise Substring throws.
        int iNoSemCTL = Convert.ToInt32(iSemCTL.ToString().Substring(4,2));
        int iAnneeCTL = Convert.ToInt32(iSemCTL.ToString().Substring(0,4));
        // controle de sem > sem date
        if (Convert.ToInt32(sSemCtl.Substring(2, 4))  > iAnneeCTL)
        {
          //sSemCtl année supérieur à sem date
          iRetour = 1;
        }
        else if ( Convert.ToInt32(sSemCtl.Substring(2, 4))  < iAnneeCTL)
        {
          // sSemCtl année inférieur à sem date
          iRetour = -1;
        }
        else if (Convert.ToInt32(sSemCtl.Substring(2, 4)) == iAnneeCTL)
        {
          // année semaine ==
          // Controle semaine
          if (Convert.ToInt32(sSemCtl.Substring(0,2)) > iNoSemCTL)
          {
            iRetour = 1;
          }
          else if (Convert.ToInt32(sSemCtl.Substring(0,2)) <iNoSemCTL)
          {
            iRetour = -1;
          }
          else if (Convert.ToInt32(sSemCtl.Substring(0,2)) == iNoSemCTL)
          {
            iRetour = 0;
          }
        }
      // fin controle sem date par rapport à sem
      }
      catch(Exception ex)
      {
        throw ex;
      }
      return iRetour;
    }

    /// <summary>
    /// Generates the sort parameters, counts lines, and runs the external sort only for a non-empty
    /// file; an empty file is copied instead so the .srt file read by CreaLogSeqTrie always exists.
    /// A nonzero sort return becomes an exception.
    /// </summary>
    private void CreaLogSeqDetail()
    {
      StreamReader sr1 = new StreamReader(this.sFicLogCtlExp, System.Text.Encoding.Default);
      String sLig = String.Empty;
      int i = 0;
      CTrier oCtrier = new CTrier();
      ulong iTailleMax;
      ulong iTailleUtil;
      
      // Template values: input file, output file, key length taken from the stay number length,
      // and SSP_DBLPRF.
      String[] tValParamSsp = new string[] {this.sFicLogCtlExp, this.sFicLogCtlExp + ".srt", OFmtRHS.LG_NUM_SEJ.ToString(), SSP_DBLPRF};

      try
      {
        this.CreaFichierSsp(Ssp_Ctl.LOG_CTL, tValParamSsp);
        while (sr1.ReadLine() != null)
        {
          i++;
        }
        sr1.Close();
        if (i != 0)
        {
          if (oCtrier.LanceTri(this.sFicTriSSP, out iTailleMax,out iTailleUtil) != 0) 
          {
            throw new System.Exception("Tri du fichier erroné"  + System.Environment.NewLine);
          }
        }
        else
        {
          System.IO.File.Copy(this.sFicLogCtlExp,this.sFicLogCtlExp + ".srt",true);
        }
      }
      catch (System.Exception ex)
      {
        throw ex;
      }
      finally
      {
        oCtrier = null;
        sr1.Close();
        sr1 = null;
      }
    }

    /// <summary>
    /// Builds the CTL with grouped CSV errors, sorts it, then merges lines of one sequence back
    /// into sFicCTL.
    /// </summary>
    private void CreaCTLDefinitif()
    {
      try 
      {
        this.CreaEnteteCTLDernierEnregistrement();
        this.CreaEcrCTL();
        this.DeplacerDerEnr();
      }
      catch (System.Exception ex)
      {
        throw new commun.OException("Création du fichier CTLS définitif" + System.Environment.NewLine + ex.Message,ex.InnerException,"CompleteCTL");
      }
    }

    /// <summary>
    /// Copies the temporary CTL, then turns the CSV into one line per run of a stay: finess,
    /// quarter padded to two, year, the sequence found through the stay's index, the error count
    /// and the codes, each code followed by a semicolon.
    /// </summary>
    private void CreaEnteteCTLDernierEnregistrement()
    {
      StreamReader sr1 = new StreamReader(this._sFicCtlTmp, System.Text.Encoding.Default);
      StreamReader sr2 = new StreamReader(this.sFicLogCtlCSV,System.Text.Encoding.Default);
      StreamWriter sw1 = new StreamWriter(this.sFicCTL,false, System.Text.Encoding.Default);
      String[] tCharSep;
      String sSeqAncien = String.Empty;
      String sNumSejOld = "@@@@@@@";
      int nbErreur = 1;
      StringBuilder sb = new StringBuilder();
      StringBuilder sbLigRHS = new StringBuilder();

      // Appending a null from end of file adds nothing, so the empty builder ends each loop; a
      // blank line inside a file ends it too, and lines after it are not read.
      try
      {
        // copie du fichier SSRFPM2 dans fichier finnal
        while (sbLigRHS.Append(sr1.ReadLine()).ToString() != string.Empty)
        {
          sw1.WriteLine(sbLigRHS.ToString());
          sbLigRHS.Remove(0, sbLigRHS.Length);
        }
        // Copie du fichier des erreurs
        while (sbLigRHS.Append(sr2.ReadLine()).ToString() != string.Empty)
        {
          tCharSep = sbLigRHS.ToString().Split(new char[] { ';' });
          sSeqAncien = tCharSep[0];
          // Only consecutive lines of one stay are grouped; a stay in two separate runs gives two
          // CTL lines. CSV lines for stay 42 with codes 8 and 9 give a count of 2 and the list
          // 8;9;.
          if (sSeqAncien != sNumSejOld)
          {
            if (sNumSejOld != "@@@@@@@")
            {
              // The stay is trimmed because the CSV pads it; a stay absent from the correspondence
              // gives index -1 and the ArrayList indexer throws.
              sw1.WriteLine("{0};{1};{2};{3};{4};{5}", new object[] {this._sFiness, this._sTrimestre.PadLeft(2, ' '), this._sAnnee, this._arlSEQ[this._arlSEJ.IndexOf(sNumSejOld.Trim())].ToString(), nbErreur.ToString(), sb.ToString()});
              sb.Remove(0, sb.Length);
            }
            nbErreur = 1;
            sNumSejOld = sSeqAncien;
          }
          else
          {
            nbErreur++;
          }
          sb.Append(tCharSep[1].Trim() + ";");
          sbLigRHS.Remove(0, sbLigRHS.Length);
        }
        // Writes the last group, which the loop only flushes on a change of stay.
        if (sNumSejOld != "@@@@@@@")
        {
          sw1.WriteLine("{0};{1};{2};{3};{4};{5}", new object[] {this._sFiness, this._sTrimestre.PadLeft(2, ' '), this._sAnnee, this._arlSEQ[this._arlSEJ.IndexOf(sNumSejOld.Trim())].ToString(), nbErreur.ToString(), sb.ToString()});
        }
        // fichier RHS terminé
      }
      catch (System.Exception ex)
      {
        throw new System.Exception("Etape 1 : CTL" + System.Environment.NewLine + ex.Message,ex.InnerException);
      }
      finally
      {
        sr1.Close();
        sr1 = null;
        sr2.Close();
        sr2 = null;
        sw1.Close();
        sw1 = null;
        tCharSep = null;
        sNumSejOld = null;
        sSeqAncien = null;
        sb.Remove(0, sb.Length);
        sb = null;
        sbLigRHS.Remove(0, sbLigRHS.Length);
        sbLigRHS = null;
      }
    }

    /// <summary>
    /// Rewrites sFicCTL from the sorted copy with one line per run of equal sequence numbers in
    /// field 3, summing field 4 and joining the code lists: ...;12;2;8;9; then ...;12;1;10; give
    /// ...;12;3;8;9;10;. The .srt copy is deleted afterwards, even on failure.
    /// </summary>
    private void DeplacerDerEnr()
    {
      StreamReader sr1 = new StreamReader(this.sFicCTL + ".srt", System.Text.Encoding.Default);
      StreamWriter sw1 = new StreamWriter(this.sFicCTL,false, System.Text.Encoding.Default);
      StringBuilder sb = new StringBuilder();
      String[] tCharSep;
      String sSeqAncien = String.Empty;
      String sSeqDebut = "@@@@@@@";
      int nbErreur = 0;
      string sTLRhs = string.Empty;
      string sLRhs = string.Empty;

      try
      {
        while (sb.Append(sr1.ReadLine()).ToString() != string.Empty)
        {
          tCharSep = sb.ToString().Split(new char[] { ';' });
          sSeqAncien = tCharSep[3];
          // The code list starts after field 4 and its separator; the fixed start of 26 matches
          // only when fields 0 to 3 and their four separators total 26 characters, while the
          // length is the line minus fields 0 to 4 and five separators.
          sLRhs = sb.ToString().Substring(26 + tCharSep[4].Length + 1, sb.Length - (tCharSep[0].Length + tCharSep[1].Length + tCharSep[2].Length + tCharSep[3].Length + tCharSep[4].Length + 5));
          if (sSeqAncien != sSeqDebut)
          {
            if (sSeqDebut != "@@@@@@@")
            {
              sw1.WriteLine("{0};{1};{2};{3};{4};{5}", new object[] {this._sFiness, this._sTrimestre.PadLeft(2, ' '), this._sAnnee, sSeqDebut, nbErreur.ToString(), sTLRhs});
            }
            nbErreur = Convert.ToInt32(tCharSep[4]);
            sSeqDebut = sSeqAncien;
            sTLRhs = sLRhs;
          }
          else
          {
            nbErreur = nbErreur + Convert.ToInt32(tCharSep[4]);
            sTLRhs = sTLRhs + sLRhs;
          }
          sb.Remove(0, sb.Length);
        }
        if (sSeqDebut != "@@@@@@@")
        {
          sw1.WriteLine("{0};{1};{2};{3};{4};{5}", new object[] {this._sFiness, this._sTrimestre.PadLeft(2, ' '), this._sAnnee, sSeqDebut, nbErreur.ToString(), sTLRhs});
        }
      }
      catch (System.Exception ex)
      {
        throw new commun.OException("Etape 1 : CTL" + System.Environment.NewLine + ex.Message,ex.InnerException);
      }
      finally
      {
        sr1.Close();
        sr1 = null;
        if (File.Exists(this.sFicCTL + ".srt"))
        {
          File.Delete(this.sFicCTL + ".srt");
        }
        sw1.Close();
        sw1 = null;
        tCharSep = null;
        sSeqAncien = null;
        sSeqDebut = null;
        sTLRhs = null;
        sLRhs = null;
        sb.Remove(0, sb.Length);
        sb = null;
      }
    }

    /// <summary>
    /// Same count-then-sort pattern as CreaLogSeqDetail with the CTL template and three values; its
    /// .srt copy is what DeplacerDerEnr reads.
    /// </summary>
    private void CreaEcrCTL()
    {
      StreamReader sr1 = new StreamReader(this.sFicCTL, System.Text.Encoding.Default);
      CTrier oCtrier = new CTrier();
      ulong iTailleMax;
      ulong iTailleUtil;
      String[] tValParamSsp = new string[] { this.sFicCTL, this.sFicCTL + ".srt", OFmtRHS.LG_NUM_SEJ.ToString() };
      string sLine = string.Empty;
      int i = 0;

      try
      {
        this.CreaFichierSsp(Ssp_Ctl.CTL, tValParamSsp);
        while (sr1.ReadLine() != null)
        {
          i++;
        }
        sr1.Close();
        if (i != 0)
        {
          if (oCtrier.LanceTri(this.sFicTriSSP, out iTailleMax, out iTailleUtil) != 0)
          {
            throw new commun.OException("Tri du fichier erroné" + System.Environment.NewLine);
          }
        }
        else
        {
          System.IO.File.Copy(this.sFicCTL, this.sFicCTL + ".srt", true);
        }
      }
      catch (System.Exception ex)
      {
        throw ex;
      }
      finally
      {
        oCtrier = null;
        sr1.Close();
        sr1 = null;
      }
    }

    /// <summary>
    /// The string array is passed as the params object[] of TextWriter.Write, so sParam acts as a
    /// composite format whose placeholders {0}, {1} and so on receive the values in order.
    /// </summary>
    private void CreaFichierSsp(string sParam, string[] tValeur)
    {
      StreamWriter SwFic = new StreamWriter(this.sFicTriSSP, false, System.Text.Encoding.Default);

      try
      {
        SwFic.Write(sParam, tValeur);

      }
      catch (System.Exception ex)
      {
        throw ex;
      }
      finally
      {
        SwFic.Close();
        SwFic = null;
      }
    }

    /// <summary>
    /// Order: stay;code lines from the temporary CTL, then the RHS messages appended, then the sort
    /// into .srt, then the header and sorted lines overwrite the log.
    /// </summary>
    private void CreaLogCTLDoublon()
    {
      try
      {
        this.CreaFichCTLPrimaire();
        this.MajLog();
        this.CreaLogSeqDetail();
        this.CreaLogSeqTrie();
      }
      catch (System.Exception ex)
      {
        throw new commun.OException("Création du rapport détaillé des contrôles de séquence" + System.Environment.NewLine + ex.Message,ex.InnerException,"CreaLogSuiteDetail");
      }
    }

    /// <summary>
    /// The timestamp is DateTime.Now in the current culture's format.
    /// </summary>
    private void CreaEnteteLog()
    {
      StreamReader sr1 = new StreamReader(this._sFicLogCtlTmp,System.Text.Encoding.Default);
      StreamReader sr2 = new StreamReader(this.sFicLogCtlRHS,System.Text.Encoding.Default);
      StreamWriter sw1 = new StreamWriter(this.sFicLogCtl,false,System.Text.Encoding.Default);
      string sLig = string.Empty;
      try
      {
        sw1.WriteLine("------------------------------------------------------------------------");
        sw1.WriteLine("			CONTROLE DE SEQUENCE DES RHS");
        sw1.WriteLine();
        sw1.WriteLine("  Date du traitement: {0}", DateTime.Now.ToString());
        sw1.WriteLine("------------------------------------------------------------------------");
        sw1.WriteLine();
        while ((sLig = sr1.ReadLine()) != null)
        {
            sw1.WriteLine(sLig);
        }
        while ((sLig = sr2.ReadLine()) != null)
        {
          sw1.WriteLine(sLig);
        }
      }
      catch
      {
        throw (new commun.OException("Problème dans l'écriture du rapport" + System.Environment.NewLine));
      }
      finally
      {
        sr1.Close();
        sr2.Close();
        sw1.Close();
        sLig = null;
      }
    }

    /// <summary>
    /// Each temporary CTL line holds the sequence in field 3, the error count in field 4 and that
    /// many codes from field 5; one line is written per code, with the stay found through the
    /// sequence's index, padded to the stay length, and the code padded to two. A sequence absent
    /// from the lists, or fewer codes than the count, throws.
    /// </summary>
    private void CreaFichCTLPrimaire()
    {
      StreamReader sr1 = new StreamReader(this._sFicCtlTmp,System.Text.Encoding.Default);
      StreamWriter sw1 = new StreamWriter(this.sFicLogCtlExp,false,System.Text.Encoding.Default);
      string[] tchaine;
      String sLig = string.Empty;
      try
      {
        while ((sLig = sr1.ReadLine()) != null)
        {
          tchaine = sLig.Split(new Char[] {';'});
          for (int i = 0; i < Convert.ToInt32(tchaine[4]); i++)
          {
            sw1.WriteLine("{0};{1}",this._arlSEJ[this._arlSEQ.IndexOf(tchaine[3])].ToString().PadLeft(OFmtRHS.LG_NUM_SEJ,' '),tchaine[5 + i].PadLeft(2, ' '));
          }
          
        }
      }
      catch (System.Exception ex)
      {
        throw new commun.OException("Etape 1: CTL" + System.Environment.NewLine + ex.Message,ex.InnerException,"CreaLogPrimaireSeqExploit");
      }
      finally
      {
        sr1.Close();
        sr1 = null;
        sw1.Close();
        sw1 = null;
        tchaine = null;
        sLig = null;
      }
    }

    private void MajLog()
    {
      StreamReader sr1 = new StreamReader(this.sFicLogCtlRHS, System.Text.Encoding.Default);
      // Append mode, so the RHS messages follow the lines just written by CreaFichCTLPrimaire.
      StreamWriter sw1 = new StreamWriter(this.sFicLogCtlExp, true, System.Text.Encoding.Default);
      string sLig;

      try
      {
        while ((sLig = sr1.ReadLine()) != null)
        {
          sw1.WriteLine(sLig);
        }
      }
      catch (System.Exception ex)
      {
        throw new commun.OException("Etape 2 : DEF" + System.Environment.NewLine + ex.Message,ex.InnerException,"CreaLogDefSeqExploit");
      }
      finally
      {
        sw1.Close();
        sr1.Close();
        sw1 = null;
        sr1 = null;
        sLig = null;
      }
    }

    /// <summary>
    /// Overwrites the detailed log with a column header and the sorted lines, then removes the .srt
    /// copy in every case.
    /// </summary>
    private void CreaLogSeqTrie()
    {
      StreamReader sr1 = new StreamReader(this.sFicLogCtlExp + ".srt", System.Text.Encoding.Default);
      StreamWriter sw1 = new StreamWriter(this.sFicLogCtlExp, false, System.Text.Encoding.Default);
      string sLig = string.Empty;

      try
      {
        sw1.WriteLine("[NUMERO DE SEJOUR];[CODE ERREUR]");
        while ((sLig = sr1.ReadLine()) != null)
        {
          sw1.WriteLine(sLig);
        }
        sr1.Close();
        sw1.Close();
      }
      catch (System.Exception ex)
      {
        throw ex;
      }
      finally
      {
        sr1.Close();
        sw1.Close();
        sr1 = null;
        if (File.Exists(this.sFicLogCtlExp + ".srt"))
        {
          File.Delete(this.sFicLogCtlExp + ".srt");
        }
        sw1 = null;
        sLig = null;
      }
    }

		#endregion 
  }
} 
