/*
 * Produces a stay's final output files from temporary work files and writes them sorted by an
 * external sorter. From a temporary rhab file and an anonymisation pass it writes one ANO line and
 * one SHA line per input line. From temporary invoice and error-list files it writes the RSFA and
 * CTLF files. Three lists loaded together by InitTraitement (stays, admin numbers, sequences)
 * share an index and link each record to its sequence. A list of admin numbers decides which
 * records get the rectification flag on the ANO side and which are dropped on the RSFA and CTLF
 * side. Callers set OConfCurr, OGestCurr and OFactRttCurr, then call MajParam and InitTraitement,
 * then CreaAnoDefSej before CreaAnoDefFact, then Dispose.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using commun;
using configuration;
using traitement.facture;

namespace traitement.chainage
{
    /// <summary>
    /// Holds its working lists and buffers between calls, so one instance handles one parameter
    /// set.
    /// </summary>
    public class OAnoDef
    {

        #region Variables
        OConfig ConfCurr;
        /// <summary>
        /// Dot-separated key: the first segment is Finess, the second Annee and the third Trimestre
        /// (see MajParam), and the whole key names the output files.
        /// </summary>
        string Parametres = string.Empty;
        string Finess = string.Empty;
        string Trimestre = string.Empty;
        string Annee = string.Empty;
        OTtPrelimFact FactRtt;
        OGestAdmin GestCurr;
        OControl CtrlCurr;
        /// <summary>
        /// arlSEJ, arlHOSP and arlSEQ are filled row by row together, so position i in each list
        /// describes the same database row; lookups find an index in one list and read the others
        /// at that index.
        /// </summary>
        System.Collections.ArrayList arlSEJ;
        System.Collections.ArrayList arlHOSP;
        System.Collections.ArrayList arlSEQ;
        /// <summary>
        /// Admin numbers from Get_AdminAcChainSsFact. In CreaFichiersDef they set the rectification
        /// flag to "1". In CreaRsfaCtlf their invoice and error lines are left out.
        /// </summary>
        System.Collections.ArrayList arlADMINAcChainSsFact;
        /// <summary>
        /// Raw lines of the anonymisation temp file, loaded by ChargeAnoTemp during CreaAnoDefSej
        /// and searched later by RechercheAnoHosp, including from CreaRsfaCtlf.
        /// </summary>
        System.Collections.ArrayList arlANOHOSP;
        string LogChainage = string.Empty;

        /// <summary>
        /// Every work file is registered here with keepFile false, so TmpCol.Delete in Dispose
        /// removes them all, including the sorter command file.
        /// </summary>
        System.CodeDom.Compiler.TempFileCollection TmpCol;

        /// <summary>
        /// Both builders are reused by each line-building call and emptied at its start; the
        /// returned string is taken with ToString before the next call.
        /// </summary>
        System.Text.StringBuilder sbInter;
        System.Text.StringBuilder sbIdSej;

        #endregion
        #region Constructeur
        public OAnoDef()
        {
            arlSEQ = new System.Collections.ArrayList();
            arlHOSP = new System.Collections.ArrayList();
            arlSEJ = new System.Collections.ArrayList();
            arlADMINAcChainSsFact = new System.Collections.ArrayList();
            arlANOHOSP = new System.Collections.ArrayList();

            TmpCol = new System.CodeDom.Compiler.TempFileCollection();
            // Names are built on BasePath so that the private sFic* properties below resolve to
            // exactly these registered paths.
            TmpCol.AddFile(TmpCol.BasePath + "srhab.rtt.txt", false);
            TmpCol.AddFile(TmpCol.BasePath + "srhab.srt.txt", false);
            TmpCol.AddFile(TmpCol.BasePath + "srhab.def.txt", false);
            TmpCol.AddFile(TmpCol.BasePath + "ano.def.txt", false);
            TmpCol.AddFile(TmpCol.BasePath + "ssp.txt", false);
            TmpCol.AddFile(TmpCol.BasePath + "fact.tmp.txt", false);
            TmpCol.AddFile(TmpCol.BasePath + "lst.tmp.txt", false);
            TmpCol.AddFile(TmpCol.BasePath + "varssr.srt.$$$", false);

            sbInter = new StringBuilder(255);
            sbIdSej = new StringBuilder(255);
        }
        #endregion
        #region Propriétés communes
        #region Configuration
        public OConfig OConfCurr
        {
            get { return this.ConfCurr; }
            set { this.ConfCurr = value; }
        }
        #endregion
        #region Controle
        public OControl OCtrlCurr
        {
            get { return this.CtrlCurr; }
            set { this.CtrlCurr = value; }
        }
        #endregion
        #region Facture rettifiée
        public OTtPrelimFact OFactRttCurr
        {
            get { return this.FactRtt; }
            set { this.FactRtt = value; }
        }
        #endregion
        #region Gestion administrative
        public OGestAdmin OGestCurr
        {
            get { return this.GestCurr; }
            set { this.GestCurr = value; }
        }
        #endregion
        #endregion
        #region Propriétés privées
        #region Fichiers
        /// <summary>
        /// Each private path must match a name registered in the constructor, or Dispose will not
        /// delete that file.
        /// </summary>
        private string sFicVarSsrTrie
        {
            get { return TmpCol.BasePath + "varssr.srt.$$$"; }
        }
        private string sFicLstTmp
        {
            get { return TmpCol.BasePath + "lst.tmp.txt"; }
        }
        private string sFicFactTmp
        {
            get { return TmpCol.BasePath + "fact.tmp.txt"; }
        }
        private string sFicRhabRtt
        {
            get { return TmpCol.BasePath + "srhab.rtt.txt"; }
        }
        private string sFicRhabSrt
        {
            get { return TmpCol.BasePath + "srhab.srt.txt"; }
        }
        private string sFicSsp
        {
            get { return TmpCol.BasePath + "ssp.txt"; }
        }
        private string sFicRhabDef
        {
            get { return TmpCol.BasePath + "srhab.def.txt"; }
        }
        private string sFicAnoDef
        {
            get { return TmpCol.BasePath + "ano.def.txt"; }
        }
        #endregion
        #region Index fichiers
        public string sFicANO
        {
            // Needs ConfCurr set and MajParam called first, or the path is built from a null
            // config or an empty key.
            get { return ConfCurr.sDirSauvOut + "\\" + Parametres + ".ano"; }
        }
        public string sFicSHA
        {
            get { return ConfCurr.sDirSauvOut + "\\" + Parametres + ".sha"; }
        }
        public string sFicCTLF
        {
            get { return ConfCurr.sDirSauvOut + "\\" + Parametres + ".ctlf"; }
        }
        public string sFicLog
        {
            get { return this.LogChainage; }
            // A null path or a path to a file that does not exist is ignored silently, and the
            // previous value is kept.
            set { if ((value != null) && (File.Exists(value))) this.LogChainage = value; }
        }
        public string sFicRSFA
        {
            get { return ConfCurr.sDirSauvOut + "\\" + Parametres + ".rsfa"; }
        }
        #endregion
        #endregion
        #region Methodes publiques
        #region Initialisations
        /// <summary>
        /// For "A.B.C", Finess becomes "A", Annee "B" and Trimestre "C". A key with fewer than
        /// three segments makes the indexing throw.
        /// </summary>
        public void MajParam(string sParam)
        {
            this.Parametres = sParam;
            this.Finess = Parametres.Split('.')[0];
            this.Trimestre = Parametres.Split('.')[2];
            this.Annee = Parametres.Split('.')[1];
        }
        public void InitTraitement()
        {
            DataTable dataTable;

            // Each row adds to all three lists in the same step, which keeps the shared index
            // aligned; rows are never filtered, so an empty admin number is stored as "".
            dataTable = OGestCurr.Get_HospSejSeq();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                arlSEJ.Add(dataRow["NUMSEJ"].ToString());
                arlHOSP.Add(dataRow["NUMADMIN"].ToString());
                arlSEQ.Add(dataRow["NUMSEQ"].ToString());
            }
            dataTable.Reset();


            // Adds to the list without clearing it, so a second InitTraitement call adds
            // duplicates; Contains checks still give the same answers.
            dataTable = OGestCurr.Get_AdminAcChainSsFact();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                arlADMINAcChainSsFact.Add(dataRow["NUMADMIN"].ToString());
            }
            dataTable.Dispose();
            dataTable = null;
        }
        #endregion
        /// <summary>
        /// Runs OAnonymisation on the rectified invoice file to get its temp ANO file and log, then
        /// builds the final files from it. Any failure is rethrown as an OException carrying the
        /// message and the caught exception's InnerException.
        /// </summary>
        public void CreaAnoDefSej(string sRhabTemp)
        {
            OAnonymisation OAnoCurr;
            OAnoCurr = new OAnonymisation();
            OAnoCurr.OConfCur = ConfCurr;
            try
            {
                OAnoCurr.MajParam(this.Parametres);
                OAnoCurr.Initialise(OFactRttCurr);
                OAnoCurr.CreaAnoInter(OFactRttCurr.sFicFactRtt);
                // Takes the log path only when the file exists (see the sFicLog setter).
                this.sFicLog = OAnoCurr.sFicLog;
                CreaFichiersDef(sRhabTemp, OAnoCurr);
            }
            catch (Exception exp)
            {
                throw new OException("Création des fichiers ANO et SSRHA erronée" + System.Environment.NewLine + exp.Message, exp.InnerException);
            }
            finally
            {
                // Runs on success and failure alike, so the helper is always disposed.
                OAnoCurr.Dispose();
                OAnoCurr = null;
            }
        }
        /// <summary>
        /// Reads the temp rhab file line by line and writes one ANO line and one SHA line for each,
        /// so both def files have the same line count. It then sorts each one into its final
        /// indexed file.
        /// </summary>
        private void CreaFichiersDef(string sRhabTemp, OAnonymisation OAnoInter)
        {
            OFmtANO_INT OAnoCurr;
            OFmtSSRHAB ORhabRttCurr;
            StreamReader SrFicRhabTemp;
            StreamWriter SwFicAnoDef;
            StreamWriter SwFicRhabtmp;
            string sLigAnoTemp = string.Empty;
            string sLigFRhabTemp = string.Empty;

            OAnoCurr = new OFmtANO_INT();
            ORhabRttCurr = new OFmtSSRHAB();

            SrFicRhabTemp = new StreamReader(sRhabTemp, Encoding.Default);

            SwFicRhabtmp = new StreamWriter(sFicRhabDef, false, Encoding.Default);
            SwFicAnoDef = new StreamWriter(sFicAnoDef, false, Encoding.Default);
            try
            {
                // Fills arlANOHOSP; RechercheAnoHosp finds nothing until this has run.
                ChargeAnoTemp(OAnoInter.sFicAnoTemp);

                while ((sLigFRhabTemp = SrFicRhabTemp.ReadLine()) != null)
                {
                    ORhabRttCurr.Init(sLigFRhabTemp);

                    // An empty admin number for the stay means there is nothing to link, so a
                    // placeholder line is written. A stay number missing from arlSEJ gives index
                    // -1, and that throws, ending up in the catch below.
                    if (arlHOSP[arlSEJ.IndexOf(ORhabRttCurr.sNumSej)].ToString() == "")
                    {
                        SwFicAnoDef.WriteLine(this.LigneAnoSansChainage(ORhabRttCurr));
                    }
                    else
                    {
                        // Looks up the anonymisation line for the stay's admin number; an empty
                        // result means no match was found.
                        sLigAnoTemp = RechercheAnoHosp(OAnoCurr, arlHOSP[arlSEJ.IndexOf(ORhabRttCurr.sNumSej)].ToString());
                        
                        if(sLigAnoTemp != string.Empty)
                        {
                            OAnoCurr.Init(sLigAnoTemp);

                            // Admin numbers in the list get bMemeDate false, which writes "1" in
                            // the rectification-presence field; all others get "0".
                            if (arlADMINAcChainSsFact.Contains(OAnoCurr.sNumAdmin))
                            {
                                SwFicAnoDef.WriteLine(this.LigneAnoChainage(ORhabRttCurr, OAnoCurr, false));
                            }
                            else
                            {
                                SwFicAnoDef.WriteLine(this.LigneAnoChainage(ORhabRttCurr, OAnoCurr, true));
                            }
                        }
                        else
                        {
                            // The admin number exists but has no anonymisation line, so the result
                            // is the same as when there is no admin number.
                            SwFicAnoDef.WriteLine(this.LigneAnoSansChainage(ORhabRttCurr));
                        }
                    }

                    // Written in every branch, which keeps the SHA file line-aligned with the ANO
                    // file before sorting.
                    SwFicRhabtmp.WriteLine(ORhabRttCurr.sSHA);
                }
            }
            catch (Exception exp)
            {
                // Only the message is carried; the caught exception is not attached as inner
                // exception.
                throw new commun.OException("Création erronée" + System.Environment.NewLine + exp.Message);
            }
            finally
            {
                OAnoCurr.Dispose();
                OAnoCurr = null;
                ORhabRttCurr.Dispose();
                ORhabRttCurr = null;
                SrFicRhabTemp.Close();
                SrFicRhabTemp = null;
                SwFicAnoDef.Close();
                SwFicAnoDef = null;
                SwFicRhabtmp.Close();
                SwFicRhabtmp = null;
            }

            try
            {
                // Sort key for the ANO file is 7 characters from position 52, and for the SHA file
                // 7 characters from position 15, using the position and length order of
                // CreaFicTriCle.
                this.TriCle(sFicAnoDef, sFicANO, 52, 7);//tri
                 this.TriCle(sFicRhabDef, sFicSHA, 15, 7);//tri
            }
            catch (Exception exp)
            {
                throw new commun.OException("Tri des fichier définitifs" + System.Environment.NewLine + exp.Message, exp.InnerException);
            }
        }
        /// <summary>
        /// Linear scan returning the first line whose trimmed admin number equals sHosp, or an
        /// empty string. Each candidate is parsed into the caller's OAnoCurr, so that object holds
        /// the last line tried whether or not a match was found.
        /// </summary>
        private string RechercheAnoHosp(OFmtANO_INT OAnoCurr, string sHosp)
        {
            string sLigAnoTemp;
            System.Collections.IEnumerator ienum;

            ienum = arlANOHOSP.GetEnumerator();
            while (ienum.MoveNext())
            {
                sLigAnoTemp = (string)ienum.Current;
                OAnoCurr.Init(sLigAnoTemp);
                if (sHosp == OAnoCurr.sNumAdmin.Trim())
                {
                    return sLigAnoTemp;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Appends every line of the file without clearing first; duplicates do not change results
        /// because RechercheAnoHosp stops at the first match.
        /// </summary>
        private void ChargeAnoTemp(string sFicAnoTemp)
        {
            StreamReader SrInter;
            string sLigInter = string.Empty;

            SrInter = new StreamReader(sFicAnoTemp, Encoding.Default);

            while ((sLigInter = SrInter.ReadLine()) != null)
            {
                this.arlANOHOSP.Add(sLigInter);
            }
            SrInter.Close();
        }
        /// <summary>
        /// Builds the fixed-width ANO line for a stay with no linked anonymisation record. It uses
        /// the constant identity, "9" in all four return-code fields, and "1" for rectification
        /// presence.
        /// </summary>
        private string LigneAnoSansChainage(OFmtSSRHAB OFmtRhabCurr)
        {
            sbInter.Remove(0, sbInter.Length);
            sbIdSej.Remove(0, sbIdSej.Length);
            // CalcIdSej must return at least 6 characters: characters 0-4 become ID SEJ and
            // character 5 becomes CLE.
            sbIdSej.Append(OAnonymisation.CalcIdSej("XXXXXXXXXXXXXXXXX", OFmtRhabCurr.sDateEntree));

            sbInter.Append(Finess); //FINESS
            sbInter.Append("004001");//TYPE D'HEBERGEMENT
            sbInter.Append(OFmtRhabCurr.sMoisDateEntree);//MOIS DEBUT DE SEJOUR
            sbInter.Append(OFmtRhabCurr.sAnneeDateEntree);//ANNEE DEBUT DE SEJOUR
            sbInter.Append("9");//SECTEUR ANO
            sbInter.Append("9");//DATE I.VIR ANO
            sbInter.Append("9");//SEX I.VIR ANO
            sbInter.Append("9");//ADMIN ANO
            sbInter.Append("0");//PRESENCE SEJOUR ANO
            sbInter.Append("1");//PRESENCE SEJOUR RETTIFICATION
            sbInter.Append(sbIdSej.ToString().Substring(5, 1)); //CLE
            sbInter.Append("0");//INFO
            sbInter.Append("0");//FLAG
            sbInter.Append("XXXXXXXXXXXXXXXXX");//IDENTITE ANO
            sbInter.Append(sbIdSej.ToString().Substring(0, 5));//ID SEJ
            sbInter.Append(OFmtRhabCurr.sNumSeq);//SEQUENCE
            sbInter.Append(OFmtRhabCurr.sDateEntree);//DATE.ENTREE
            sbInter.Append(OFmtRhabCurr.sDateSortie);//DATE.SORTIE
            // Trailing padding; the line's total length depends on the lengths of Finess and the
            // rhab fields.
            sbInter.Append(new string(' ', 171));//BLANCS
            return sbInter.ToString();
        }
        /// <summary>
        /// Same layout as LigneAnoSansChainage, but the return codes and identity come from the
        /// matched anonymisation line. The rectification-presence field is "0" when bMemeDate is
        /// true and "1" otherwise.
        /// </summary>
        private string LigneAnoChainage(OFmtSSRHAB OFmtRhabCurr, OFmtANO_INT OAnoCurr, bool bMemeDate)
        {
            sbInter.Remove(0, sbInter.Length);
            sbIdSej.Remove(0, sbIdSej.Length);
            // The stay id is derived from the real anonymised number instead of the placeholder,
            // so CLE and ID SEJ differ from an unlinked line.
            sbIdSej.Append(OAnonymisation.CalcIdSej(OAnoCurr.sNumANO, OFmtRhabCurr.sDateEntree));

            sbInter.Append(Finess); //FINESS
            sbInter.Append("004001");//TYPE D'HEBERGEMENT
            sbInter.Append(OFmtRhabCurr.sMoisDateEntree);//MOIS DEBUT DE SEJOUR
            sbInter.Append(OFmtRhabCurr.sAnneeDateEntree);//ANNEE DEBUT DE SEJOUR
            // Return codes are normalised before output: the sector and birth-date codes through
            // ConvSecteur, the sex code through ConvSexe; the admin code is copied as is.
            sbInter.Append(this.ConvSecteur(OAnoCurr.sCRSec)); //SECTEUR
            sbInter.Append(this.ConvSecteur(OAnoCurr.sCRDatnais));//DATE I.VIR
            sbInter.Append(this.ConvSexe(OAnoCurr.sCRSex));//SEX I.VIR
            sbInter.Append(OAnoCurr.sCRAdm);//ADMIN
            sbInter.Append("0");//PRESENCE SEJOUR ANO
            if (bMemeDate)//PRESENCE SEJOUR RETTIFICATION
            {
                sbInter.Append("0");
            }
            else
            {
                sbInter.Append("1");
            }
            sbInter.Append(sbIdSej.ToString().Substring(5, 1)); //CLE
            sbInter.Append("0");//INFO
            sbInter.Append("0");//FLAG
            sbInter.Append(OAnoCurr.sNumANO);//IDENTITE ANO
            sbInter.Append(sbIdSej.ToString().Substring(0, 5));//ID SEJ
            sbInter.Append(OFmtRhabCurr.sNumSeq);//SEQUENCE
            sbInter.Append(OFmtRhabCurr.sDateEntree);//DATE.ENTREE
            sbInter.Append(OFmtRhabCurr.sDateSortie);//DATE.SORTIE
            sbInter.Append(new string(' ', 171));//BLANCS
            return sbInter.ToString();
        }
        /// <summary>
        /// Swaps "1" and "2"; any other value, including empty, comes back unchanged. For example,
        /// "1" returns "2".
        /// </summary>
        private string ConvSexe(string sSex)
        {
            if (sSex == "1")
            {
                sSex = "2";
            }
            else if (sSex == "2")
            {
                sSex = "1";
            }
            return sSex;
        }
        /// <summary>
        /// Maps "3" and "4" to "1"; every other value is returned as given. It is applied to both
        /// the sector and the birth-date return codes.
        /// </summary>
        private string ConvSecteur(string sSecteur)
        {
            if (sSecteur == "3" || sSecteur == "4")
            {
                sSecteur = "1";
            }
            return sSecteur;
        }
        #endregion
        #region CtlCreasFict2
        /// <summary>
        /// Sorts the VAR SSR file first, because CreaRsfaCtlf reads it in step with the invoice
        /// file and needs it in the sorted order.
        /// </summary>
        public void CreaAnoDefFact(string sFactTemp, string sLstFactErr)
        {
            try
            {
                this.TriVarSsr(OFactRttCurr.sFicCalVarSsr, this.sFicVarSsrTrie);//tri

                this.CreaRsfaCtlf(sFactTemp, sLstFactErr, this.sFicVarSsrTrie);
            }
            catch (Exception exp)
            {
                throw new commun.OException("Création des fichiers CTLF et RSFA erronée" + System.Environment.NewLine + exp.Message, exp.InnerException);
            }
        }
        /// <summary>
        /// Writes a command file for the sorter: input path, output path, CR LF line delimiter,
        /// then keys in priority order. Here the records are ordered by 9 characters at position 9,
        /// then by 9 characters at position 0.
        /// </summary>
        void CreaFicTriVarSsr(string sFicNomCTrier, string sFicNomEntreeTrier, string sFicNomSorTrier)
        {
            StreamWriter SwFicCTrier;

            SwFicCTrier = new StreamWriter(sFicNomCTrier, false, Encoding.Default);
            try
            {
                SwFicCTrier.WriteLine("INPUTFILE(" + sFicNomEntreeTrier + ")");
                SwFicCTrier.WriteLine("OUTPUTFILE(" + sFicNomSorTrier + ")");
                SwFicCTrier.WriteLine("FILETYPE(DELIMITED," + '"' + "0x00" + '"' + " ," + '"' + "0x0D,0x0A" + '"' + ")");
                SwFicCTrier.WriteLine("KEY(String,ASC,0,9,9)");
                SwFicCTrier.WriteLine("KEY(String,ASC,0,0,9)");
            }
            catch
            {
                throw new commun.OException("Création du fichier de tri" + System.Environment.NewLine);
            }
            finally
            {
                SwFicCTrier.Close();
            }
        }
        /// <summary>
        /// Every Tri* method writes the same command file sFicSsp and overwrites it, so sorts must
        /// run one at a time. Any nonzero sorter result is turned into an exception; the record
        /// counts are not used.
        /// </summary>
        private void TriVarSsr(string sFicEntree, string sFicSortie)
        {
            CTrier TrierClasse;
            ulong nombreEnregistrementsEntree;
            ulong nombreEnregistrementsSortie;
            int resultatTri;

            TrierClasse = new CTrier();
            CreaFicTriVarSsr(sFicSsp, sFicEntree, sFicSortie);
            resultatTri = TrierClasse.LanceTri(sFicSsp, out nombreEnregistrementsEntree, out nombreEnregistrementsSortie);
            if (resultatTri != 0)
            {
                throw new commun.OException("Tri du fichier erroné" + System.Environment.NewLine);
            }
        }
        /// <summary>
        /// Reads one sorted VAR SSR line for each invoice line, so the k-th lines of the two files
        /// must belong to the same record. Lines for admin numbers in arlADMINAcChainSsFact are
        /// skipped and the rest go to RSFA. The error list is then filtered the same way into CTLF,
        /// and each file is sorted, or created empty when nothing was written.
        /// </summary>
        private void CreaRsfaCtlf(string sFicFac, string sFicErr, string sFicSrc)
        {
            StreamReader SrInterFacTemp;
            StreamReader SrInterErrTemp;
            StreamReader SrInterSrcTemp;

            StreamWriter SwInterRsfa;
            StreamWriter SwInterCtlf;

            OFmtANO_INT OAnoCurr;

            string line = string.Empty;
            string sLigVar = string.Empty;
            string sLigLstErr = string.Empty;
            string sFin = string.Empty;
            string sIdSej = string.Empty;
            string sLigAnoTemp = string.Empty;
            string sVar = string.Empty;
            string sNumAdmin = string.Empty;

            int iNbLigRsfa = 0;
            int iNbLigCtlf = 0;

            OAnoCurr = new OFmtANO_INT();

            SrInterFacTemp = new StreamReader(sFicFac, Encoding.Default);
            SrInterErrTemp = new StreamReader(sFicErr, Encoding.Default);
            SrInterSrcTemp = new StreamReader(sFicSrc, Encoding.Default);

            SwInterRsfa = new StreamWriter(sFicFactTmp, false, Encoding.Default);
            SwInterCtlf = new StreamWriter(sFicLstTmp, false, Encoding.Default);
            try
            {
                while ((line = SrInterFacTemp.ReadLine()) != null)
                {
                    // Read even when the invoice line is skipped below, so the two files stay in
                    // step.
                    sLigVar = SrInterSrcTemp.ReadLine();
                    // Characters 9-28 of the invoice line hold the admin number, space-padded,
                    // hence the Trim before the lookup.
                    sNumAdmin = line.Substring(9, 20).Trim();

                    if (!this.arlADMINAcChainSsFact.Contains(sNumAdmin))
                    {
                        // The VAR line length selects the output layout: 35 adds an age, 26 adds a
                        // stay id, 29 adds a stay id and 3 more VAR characters, and any other
                        // length rebuilds the tail in five 18-character groups.
                        if (sLigVar.Length == 35)
                        {
                            sFin = sLigVar.Substring(18, 8);
                            // Age in whole years between the 8-character date at VAR position 26
                            // (start) and the one at position 18 (end), as 3 characters.
                            sVar = CalcAge(sFin, sLigVar.Substring(26, 8));

                            // Every RSFA line starts with the stay sequence, right-aligned to 7
                            // characters. arlHOSP.IndexOf gives the first row with this admin
                            // number, and an unknown number gives -1, which throws.
                            SwInterRsfa.WriteLine("{0}{1}{2}{3}{4}",
                                    arlSEQ[arlHOSP.IndexOf(sNumAdmin)].ToString().PadLeft(7, ' '),
                                    line.Substring(29, 14),
                                    sVar,
                                    line.Substring(43, line.Length - 43),
                                    string.Empty.PadLeft(23, ' '));
                        }
                        else
                        {
                            // Needs arlANOHOSP filled by an earlier CreaAnoDefSej; with no match,
                            // an empty line is parsed.
                            sLigAnoTemp = RechercheAnoHosp(OAnoCurr, sNumAdmin);
                            OAnoCurr.Init(sLigAnoTemp);

                            sIdSej = OAnonymisation.CalcIdSej(OAnoCurr.sNumANO, sLigVar.Substring(18, 8));
                            // A result beginning with "X" is replaced by 4 spaces; otherwise its
                            // first 4 characters are kept.
                            if (sIdSej.StartsWith("X"))
                            {
                                sIdSej = "    ";
                            }
                            else
                            {
                                sIdSej = sIdSej.Substring(0, 4);
                            }

                            if (sLigVar.Length == 26)
                            {
                                SwInterRsfa.WriteLine("{0}{1}{2}{3}",
                                            arlSEQ[arlHOSP.IndexOf(sNumAdmin)].ToString().PadLeft(7, ' '),
                                            line.Substring(29, 14),
                                            sIdSej,
                                            line.Substring(43, line.Length - 43));
                            }
                            else if (sLigVar.Length == 29)
                            {
                                SwInterRsfa.WriteLine("{0}{1}{2}{3}{4}",
                                            arlSEQ[arlHOSP.IndexOf(sNumAdmin)].ToString().PadLeft(7, ' '),
                                            line.Substring(29, 14),
                                            sIdSej,
                                            sLigVar.Substring(26, 3),
                                            line.Substring(43, line.Length - 43));
                            }
                            else
                            {
                                sVar = string.Empty;
                                // iPos takes 51, 69, 87, 105 and 123, so five 18-character groups
                                // are read. Each group becomes 6 characters from iPos+2, a
                                // 5-character day gap to the date at iPos, and the 10 characters
                                // after that date.
                                for (int iPos = 51; iPos <= 123; iPos += 18)
                                {
                                    sVar += line.Substring(iPos + 2, 6) + this.CalcEcartJours(sFin, line.Substring(iPos, 8)) + line.Substring(iPos + 8, 10);
                                }

                                SwInterRsfa.WriteLine("{0}{1}{2}",
                                            arlSEQ[arlHOSP.IndexOf(sNumAdmin)].ToString().PadLeft(7, ' '),
                                            line.Substring(29, 22),
                                            sVar);
                            }
                        }
                        // Counts written lines only, so the sort is skipped when everything was
                        // filtered out.
                        iNbLigRsfa++;
                    }
                }

                while ((sLigLstErr = SrInterErrTemp.ReadLine()) != null)
                {
                    sNumAdmin = sLigLstErr.Substring(9, 20).Trim();
                    if (!this.arlADMINAcChainSsFact.Contains(sNumAdmin))
                    {
                        // CTLF line: Finess, Annee, quarter padded to 2 digits ("3" becomes "03"),
                        // 7-character sequence, then the error line from position 29 on.
                        SwInterCtlf.WriteLine("{0}{1}{2}{3}{4}",
                            Finess,
                            Annee,
                            Trimestre.PadLeft(2, '0'),
                            arlSEQ[arlHOSP.IndexOf(sNumAdmin)].ToString().PadLeft(7, ' '),
                            sLigLstErr.Substring(29, sLigLstErr.Length - 29));
                        iNbLigCtlf++;
                    }
                }
            }
            catch (System.Exception exp)
            {
                throw exp;
            }
            finally
            {
                // The writers are closed before sorting so the temp files are complete when the
                // sorter reads them.
                SrInterFacTemp.Close();
                SrInterErrTemp.Close();
                SrInterSrcTemp.Close();
                SwInterRsfa.Close();
                SwInterCtlf.Close();
            }
            try
            {
                // With no lines, an empty output file is created instead of running the sorter, so
                // the RSFA and CTLF files always exist afterwards.
                if (iNbLigRsfa != 0)
                {
                    this.TriRsfa(sFicFactTmp, sFicRSFA);//tri
                }
                else
                {
                    FileStream fs = File.Create(sFicRSFA);
                    fs.Close();
                }
                if (iNbLigCtlf != 0)
                {
                    this.TriCtlf(sFicLstTmp, sFicCTLF);//tri
                }
                else
                {
                    FileStream fs = File.Create(sFicCTLF);
                    fs.Close();
                }
            }
            catch (System.Exception exp)
            {
                throw new commun.OException(exp.Message + System.Environment.NewLine, exp.InnerException);
            }
        }
        /// <summary>
        /// Both dates are ddMMyyyy. It counts years and subtracts one if the end day-month falls
        /// before the start day-month. For start 15062000 and end 14062010: 10 - 1 = 9, giving
        /// "009". Above 999 it gives "999", a negative result gives three spaces, and unparsable
        /// dates also give three spaces.
        /// </summary>
        private static string CalcAge(string sFinS, string sDebS)
        {
            DateTime Début;
            DateTime Fin;
            int iAnnee;
            string sResult = string.Empty;

            try
            {
                Début = new DateTime(Convert.ToInt32(sDebS.Substring(4, 4)), Convert.ToInt32(sDebS.Substring(2, 2)), Convert.ToInt32(sDebS.Substring(0, 2)));
                Fin = new DateTime(Convert.ToInt32(sFinS.Substring(4, 4)), Convert.ToInt32(sFinS.Substring(2, 2)), Convert.ToInt32(sFinS.Substring(0, 2)));

                iAnnee = Fin.Year - Début.Year;

                if ((Fin.Month < Début.Month) || ((Fin.Month == Début.Month) && (Fin.Day < Début.Day)))
                {
                    iAnnee--;
                }
                if (iAnnee > 999)
                {
                    sResult = "999";
                }
                else if (iAnnee < 0)
                {
                    sResult = "   ";
                }
                else if (iAnnee > 0)
                {
                    sResult = iAnnee.ToString().PadLeft(3, '0');
                }
                else
                {
                    sResult = "000";
                }
            }
            catch
            {
                sResult = "   ";
            }

            return sResult;
        }
        /// <summary>
        /// Days from sDebS to sFinS, both ddMMyyyy, always as 5 characters. A gap of 42 gives
        /// "00042", -5 gives "-0005" (the minus sign plus four digits), below -9999 gives "-9999",
        /// above 99999 gives "99999", and any parse failure gives "00000".
        /// </summary>
        private string CalcEcartJours(string sDebS, string sFinS)
        {
            System.DateTime debut;
            System.DateTime fin;
            System.TimeSpan tsEcart;
            string sResult = string.Empty;
            try
            {
                debut = new DateTime(Convert.ToInt32(sDebS.Substring(4, 4)), Convert.ToInt32(sDebS.Substring(2, 2)), Convert.ToInt32(sDebS.Substring(0, 2)));
                fin = new DateTime(Convert.ToInt32(sFinS.Substring(4, 4)), Convert.ToInt32(sFinS.Substring(2, 2)), Convert.ToInt32(sFinS.Substring(0, 2)));

                tsEcart = fin.Subtract(debut);

                if (tsEcart.Days < 0)
                {
                    if (tsEcart.Days < -9999)
                        sResult = "-9999";
                    else
                    {
                        int iJours;
                        iJours = tsEcart.Days;
                        sResult = iJours.ToString("0000");
                    }
                }
                else if (tsEcart.Days > 99999)
                {
                    sResult = "99999";
                }
                else
                    sResult = tsEcart.Days.ToString("00000");
            }
            catch (System.Exception)
            {
                sResult = "00000";
            }
            return sResult;
        }
        /// <summary>
        /// RSFA order is the 7-character sequence at position 0, then 3 characters at position 9,
        /// then the single character at position 7.
        /// </summary>
        private void CreaFicTriRsfa(string sFicNomCTrier, string sFicNomEntreeTrier, string sFicNomSorTrier)
        {
            StreamWriter SwFicCTrier;

            SwFicCTrier = new StreamWriter(sFicNomCTrier, false, Encoding.Default);
            try
            {
                SwFicCTrier.WriteLine("INPUTFILE(" + sFicNomEntreeTrier + ")");
                SwFicCTrier.WriteLine("OUTPUTFILE(" + sFicNomSorTrier + ")");
                SwFicCTrier.WriteLine("FILETYPE(DELIMITED," + '"' + "0x00" + '"' + " ," + '"' + "0x0D,0x0A" + '"' + ")");
                SwFicCTrier.WriteLine("KEY(String,ASC,0,0,7)");
                SwFicCTrier.WriteLine("KEY(String,ASC,0,9,3)");
                SwFicCTrier.WriteLine("KEY(String,ASC,0,7,1)");
            }
            catch
            {
                throw new commun.OException("Création du fichier de tri" + System.Environment.NewLine);
            }
            finally
            {
                SwFicCTrier.Close();
            }
        }
        /// <summary>
        /// Sorts CTLF by 7 characters at position 15, then 9 at position 22. Position 15 is where
        /// the sequence lands when Finess and Annee together take 13 characters, before the
        /// 2-character quarter.
        /// </summary>
        private void CreaFicTriCtlf(string sFicNomCTrier, string sFicNomEntreeTrier, string sFicNomSorTrier)
        {
            StreamWriter SwFicCTrier;

            SwFicCTrier = new StreamWriter(sFicNomCTrier, false, Encoding.Default);
            try
            {
                SwFicCTrier.WriteLine("INPUTFILE(" + sFicNomEntreeTrier + ")");
                SwFicCTrier.WriteLine("OUTPUTFILE(" + sFicNomSorTrier + ")");
                SwFicCTrier.WriteLine("FILETYPE(DELIMITED," + '"' + "0x00" + '"' + " ," + '"' + "0x0D,0x0A" + '"' + ")");
                SwFicCTrier.WriteLine("KEY(String,ASC,0,15,7)");
                SwFicCTrier.WriteLine("KEY(String,ASC,0,22,9)");
            }
            catch
            {
                throw new commun.OException("Création du fichier de tri" + System.Environment.NewLine);
            }
            finally
            {
                SwFicCTrier.Close();
            }
        }
        private void TriRsfa(string sFicEntree, string sFicSortie)
        {
            CTrier TrierClasse;
            ulong nombreEnregistrementsEntree;
            ulong nombreEnregistrementsSortie;
            int resultatTri;

            TrierClasse = new CTrier();
            CreaFicTriRsfa(sFicSsp, sFicEntree, sFicSortie);
            resultatTri = TrierClasse.LanceTri(sFicSsp, out nombreEnregistrementsEntree, out nombreEnregistrementsSortie);
            if (resultatTri != 0)
            {
                throw new commun.OException("Tri du fichier erroné" + System.Environment.NewLine);
            }
        }
        private void TriCtlf(string sFicEntree, string sFicSortie)
        {
            CTrier TrierClasse;
            ulong nombreEnregistrementsEntree;
            ulong nombreEnregistrementsSortie;
            int resultatTri;

            TrierClasse = new CTrier();
            CreaFicTriCtlf(sFicSsp, sFicEntree, sFicSortie);
            resultatTri = TrierClasse.LanceTri(sFicSsp, out nombreEnregistrementsEntree, out nombreEnregistrementsSortie);
            if (resultatTri != 0)
            {
                throw new commun.OException("Tri du fichier erroné" + System.Environment.NewLine);
            }
        }
        /// <summary>
        /// Single-key version used for the ANO and SHA files; ipos and ilg go straight into the KEY
        /// line as position and length.
        /// </summary>
        private void CreaFicTriCle(string sFicNomCTrier, string sFicNomEntreeTrier, string sFicNomSorTrier, int ipos, int ilg)
        {
            StreamWriter SwFicCTrier;

            SwFicCTrier = new StreamWriter(sFicNomCTrier, false, Encoding.Default);
            try
            {
                SwFicCTrier.WriteLine("INPUTFILE(" + sFicNomEntreeTrier + ")");
                SwFicCTrier.WriteLine("OUTPUTFILE(" + sFicNomSorTrier + ")");
                SwFicCTrier.WriteLine("FILETYPE(DELIMITED," + '"' + "0x00" + '"' + " ," + '"' + "0x0D,0x0A" + '"' + ")");
                SwFicCTrier.WriteLine("KEY(String,ASC,0," + ipos + "," + ilg + ")");
            }
            catch
            {
                throw new commun.OException("Création du fichier de tri" + System.Environment.NewLine);
            }
            finally
            {
                SwFicCTrier.Close();
            }
        }
        /// <summary>
        /// Same flow as TriRsfa and TriCtlf but with a caller-chosen single key.
        /// </summary>
        private void TriCle(string sFicEntree, string sFicSortie, int ipos, int ilg)
        {
            CTrier TrierClasse;
            ulong nombreEnregistrementsEntree;
            ulong nombreEnregistrementsSortie;
            int resultatTri;

            TrierClasse = new CTrier();
            CreaFicTriCle(sFicSsp, sFicEntree, sFicSortie, ipos, ilg);
            resultatTri = TrierClasse.LanceTri(sFicSsp, out nombreEnregistrementsEntree, out nombreEnregistrementsSortie);
            if (resultatTri != 0)
            {
                throw new commun.OException("Tri du fichier erroné" + System.Environment.NewLine);
            }
        }
        #endregion
        #region Destructeur
        /// <summary>
        /// Clears and releases the lists, then deletes every registered temp file. After this, any
        /// method that touches the lists or TmpCol throws a NullReferenceException, so the instance
        /// cannot be reused.
        /// </summary>
        public void Dispose()
        {
            if(arlSEJ != null)
            {
                arlSEJ.Clear();
                arlSEJ = null;
            }
            if(arlHOSP != null)
            {
                arlHOSP.Clear();
                arlHOSP = null;
            }
            if(arlSEQ != null)
            {
                arlSEQ.Clear();
                arlSEQ = null;
            }
            if(arlADMINAcChainSsFact != null)
            {
                arlADMINAcChainSsFact.Clear();
                arlADMINAcChainSsFact = null;
            }
            if(arlANOHOSP != null)
            {
                arlANOHOSP.Clear();
                arlANOHOSP = null;
            }
            if(TmpCol != null)
            {
                // Only files registered in the constructor are deleted; the output files in
                // sDirSauvOut are not in TmpCol and remain.
                TmpCol.Delete();
                TmpCol = null;
            }
            sbInter = null;
            sbIdSej = null;
        }
        #endregion
    }
}
