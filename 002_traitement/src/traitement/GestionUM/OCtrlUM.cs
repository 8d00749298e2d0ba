/*
 * Checks the medical units (UM) declared for a processing run against a reference built from an
 * RHS file, then writes the errors found to two reports. InitialiseLstUMRef reads fixed-position
 * RHS lines into lstUMRef and LstInfoSEJOUR, and ImportDonneesUM parses a declaration file into a
 * list. CtrlDonneesUM checks each declared UM's FINESS against lstFinessRef and its authorisation
 * against lstAutorRef, then rebuilds lstUM from the reference entries, while ExhaustiviteUM adds
 * missing codes and removes unknown ones. Every check appends to the shared
 * GestionErr.ColListErrUM, which CreationLog summarises into the two paths set through sLogCtrlUM
 * and sLogCtrlUMEXPLOIT and which AfficheLog opens. The reference lists must be set before
 * CtrlDonneesUM runs, and the log paths before CreationLog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using static traitement.Traitement_AgrafSSR;
using ControlFiness;
using GestionUM;

namespace traitement.GestionUM
{
    /// <summary>
    /// Classe de gestion du traitement AGRAF-"UM"
    /// </summary>
    public class OCtrlUM
    {
        #region Fields (2)

        /// <summary>
        /// Path of the readable report, which CreationLogRapport overwrites. It stays empty until
        /// sLogCtrlUM is assigned.
        /// </summary>
        private string _sLOgCtrlUM = string.Empty;
        private string _sLOgCtrlUMEXPLOIT = string.Empty;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Constructeur de la classe OCtrlUM
        /// </summary>
        public OCtrlUM()
        {
        }

        #endregion Constructors

        #region Properties (6)

        /// <summary>
        /// Backing field that the getter creates on first read, so lstUM never returns null.
        /// </summary>
        private List<UM> _lstUM;

        /// <summary>
        /// Liste d'un fichier traité contenant des enregistrements de type 00 à 0C
        /// </summary>
        public List<UM> lstUM
        {
            // Assigning null is allowed; the next read then starts again from a fresh empty list.
            get
            {
                if (_lstUM == null)
                    _lstUM = new List<UM>();
                return _lstUM;
            }
            set { _lstUM = value; }
        }

        #region Liste contenant les informations servants aux cohérences

        /// <summary>
        /// Per-stay data kept for the coherence checks. InitialiseLstUMRef fills it with one entry
        /// per distinct sID.
        /// </summary>
        private List<OCohInfo> _lstInfoSEJOUR;

        public List<OCohInfo> LstInfoSEJOUR
        {
            get
            {
                if (_lstInfoSEJOUR == null)
                    _lstInfoSEJOUR = new List<OCohInfo>();
                return _lstInfoSEJOUR;
            }
            set { _lstInfoSEJOUR = value; }
        }
        #endregion

        /// <summary>
        /// Accesseur en écriture du log de controle des UMs avant exploitation
        /// </summary>
        public string sLogCtrlUM
        {
            set
            {
                // Only the exact empty string is rejected. A null or whitespace name passes this
                // test and is stored as is.
                if (value != string.Empty)
                    _sLOgCtrlUM = value;
                else
                    throw new Exception("Le nom du rapport doit être renseigné");
            }
        }
		
		    /// <summary>
        /// Accesseur en écriture du log de controle des UMs
        /// </summary>
        public string sLogCtrlUMEXPLOIT
        {
            set
            {
                if (value != string.Empty)
                    _sLOgCtrlUMEXPLOIT = value;
                else
                    throw new Exception("Le nom du rapport doit être renseigné");
            }
        }

        /// <summary>
        /// Reference built from the RHS file by InitialiseLstUMRef, holding one entry per distinct
        /// CodeUM and Annee pair.
        /// </summary>
        private List<UM> _lstUMRef;

        /// <summary>
        /// Liste contenant les Unités médicales par année provenant du fichier de RHS
        /// </summary>
        public List<UM> lstUMRef
        {
            get
            {
                if (_lstUMRef == null)
                    _lstUMRef = new List<UM>();
                return _lstUMRef;
            }
            set { _lstUMRef = value; }
        }

        /// <summary>
        /// Liste des autorisations médicales répertoriée pour les établissements SSR
        /// </summary>
        public List<AutorMed> lstAutorRef
        { 
            // This list has no lazy creation, unlike the others. Reading it before it has been
            // assigned throws, and CtrlDonneesUM then fails with that message wrapped.
            get { if (_lstAutorRef == null)
                      throw new Exception("Liste de référence des autorisations non fournie");
                  return _lstAutorRef; }
            set { _lstAutorRef = value; }


        }


        
        private List<AutorMed> _lstAutorRef;    

        /// <summary>
        /// Static field, so a value assigned through any instance is seen by every OCtrlUM
        /// instance.
        /// </summary>
        private static List<CtrlFiness> _lstFinessRef;

        /// <summary>
        /// Liste des numéros FINESS autoriés en SSR
        /// </summary>
        public List<CtrlFiness> lstFinessRef
        {
            get { return _lstFinessRef; }
            set { _lstFinessRef = value; }
        }

        #endregion Properties

        #region Methods (14)

        

        /// <summary>
        /// Méthode de cohérence des informations relatives aux UMs
        /// </summary>
        public void CtrlDonneesUM()
        {
            // First pass: every declared UM is checked in place, and a rejected value is blanked
            // so that the rebuild below treats the UM as having no value for that field.
            try
            {
                foreach (UM UMtmp in lstUM)
                {
                    #region Conrôle de la validité du FINESS géographique
                    if (!String.IsNullOrEmpty(UMtmp.FinessGeographique))
                    {
                        // The query is deferred, so Count and First each run the filter again.
                        // Only the first matching entry's Ssr flag is consulted.
                        var lstFinessUM = lstFinessRef.Where(h => h.NoFinessEta == UMtmp.FinessGeographique);
                        if (lstFinessUM.Count() == 0)
                        {
                            GestionErr.ColListErrUM.Add(new ErrUM(UMtmp,"A105", "FINESS géographique non rattaché au FINESS PMSI fourni", UMtmp.FinessGeographique, "1"));
                            // Blanking the FINESS makes this UM eligible for the "no FINESS"
                            // fallback in the rebuild below.
                            UMtmp.FinessGeographique = string.Empty;
                        }
                        else if (lstFinessUM.First().Ssr != "O")
                        {
                            GestionErr.ColListErrUM.Add(new ErrUM(UMtmp, "A106", "FINESS géographique n’ayant pas d’autorisation SSR", UMtmp.FinessGeographique, "1"));
                            UMtmp.FinessGeographique = string.Empty;
                        }
                    }
                    #endregion

                    // An unknown authorisation is replaced by three spaces, which keeps the
                    // 3-character width read from the RHS file at offset 132.
                    if (!lstAutorRef.Select(h => h.CodeAutorMed).Contains(UMtmp.Autorisation))
                    {
                        GestionErr.ColListErrUM.Add(new ErrUM(UMtmp, "A101", "Autorisation médicale non répertoriée", UMtmp.Autorisation, "1"));
                        UMtmp.Autorisation = string.Empty.PadLeft(3, ' ');
                    }
                }

                // lstUMtmp collects the rebuilt list, which holds at most one entry per reference
                // entry. It replaces lstUM at the end.
                List<UM> lstUMtmp = new List<UM>();
                List<UM> lstUMCtrl = new List<UM>();

                // The presence of any FINESS entry with Annee "9999" selects the branch in which
                // years are not compared. The copies added there keep their own declared Annee.
                if (lstFinessRef.Where(h => h.Annee == "9999").ToList().Count != 0)
                {
                    foreach (UM UMtmp in lstUMRef)
                    {
                        // Two priorities: a declaration whose FINESS has an SSR entry wins first.
                        // Otherwise a declaration with an empty FINESS is used. A reference code
                        // with neither adds nothing in this branch.
                        lstUMCtrl = lstUM.Where(u => u.CodeUM == UMtmp.CodeUM && lstFinessRef.Where(h => h.NoFinessEta == u.FinessGeographique && h.Ssr == "O").Count() != 0).ToList();
                        if (lstUMCtrl.Count != 0)
                        {
                            UM ine = UM.Copy(lstUMCtrl.ToList().First());
                            lstUMtmp.Add(ine);
                            continue;
                        }
                        lstUMCtrl.Clear();
                        lstUMCtrl = lstUM.Where(u => u.CodeUM == UMtmp.CodeUM && u.FinessGeographique == string.Empty).ToList();
                        if (lstUMCtrl.Where(h => h.CodeUM == UMtmp.CodeUM).Count() != 0)
                        {
                            UM inc = UM.Copy(lstUMCtrl.First());
                            lstUMtmp.Add(inc);
                        }
                    }
                }
                else
                {
                    // Year-aware branch. Each reference code and year pair yields exactly one
                    // entry: a matching declaration, a fallback without FINESS, or a bare
                    // placeholder.
                    foreach (UM UMtmp in lstUMRef)
                    {
                        lstUMCtrl.Clear();
                        try
                        {
                            // A declaration whose FINESS has no SSR entry is no match; the others
                            // are still kept. The year test is a substring Contains on the last
                            // matching Annee value, so a stored "20132014" matches both 2013 and 2014.
                            lstUMCtrl = lstUM.Where(h => h.CodeUM == UMtmp.CodeUM && lstFinessRef.Where(g => g.NoFinessEta == h.FinessGeographique && g.Ssr == "O").Select(k => k.Annee).LastOrDefault()?.Contains(UMtmp.Annee) == true).ToList();
                        }
                        catch (InvalidOperationException)
                        {
                            // If the query fails, the reference pair is treated as having no
                            // FINESS match and goes on to the fallbacks below.
                            lstUMCtrl = new List<UM>();
                        }
                        if (lstUMCtrl.Count != 0)
                        {
                            // The first match is taken and stamped with the reference year. A
                            // declaration valid for several years therefore yields one entry per
                            // year.
                            UM ine = UM.Copy(lstUMCtrl.ToList().First());
                            ine.Annee = UMtmp.Annee;
                            lstUMtmp.Add(ine);
                            continue;
                        }
                        lstUMCtrl.Clear();
                        lstUMCtrl = lstUM.Where(u => u.CodeUM == UMtmp.CodeUM && u.FinessGeographique == string.Empty).ToList();
                        if (lstUMCtrl.Where(h => h.CodeUM == UMtmp.CodeUM).Count() != 0)
                        {
                            UM inc = UM.Copy(lstUMCtrl.ToList().First());
                            inc.Annee = UMtmp.Annee;
                            lstUMtmp.Add(inc);
                        }
                        else
                        {
                            // A reference pair without any usable declaration still gets an entry.
                            // Only the code and year are filled; the other fields keep the
                            // defaults of a new UM.
                            UM UMNonDeclaree = new UM();
                            UMNonDeclaree.CodeUM = UMtmp.CodeUM;
                            UMNonDeclaree.Annee = UMtmp.Annee;
                            lstUMtmp.Add(UMNonDeclaree);
                        }
                    }

                    // Back-fill per code, ordered by Annee as a string, which sorts correctly for
                    // 4-digit years. For example, code 1234 with a 2013 entry without FINESS and a
                    // 2014 entry with FINESS F: the 2013 entry takes Autorisation, FINESS and
                    // TypeHosp from 2014. Only the first and last years are compared; entries in
                    // between are left untouched.
                    List<String> lstCodeUm = lstUMtmp.Select(h => h.CodeUM).Distinct().ToList();
                    foreach (string CodeUmCurr in lstCodeUm)
                    {
                        var lstUMParAnnee = lstUMtmp.Where(h => h.CodeUM == CodeUmCurr).OrderBy(h => h.Annee).ToList();
                        if (lstUMParAnnee.First().FinessGeographique == string.Empty && lstUMParAnnee.Last().FinessGeographique != string.Empty)
                        {
                            lstUMParAnnee.First().Autorisation = lstUMParAnnee.Last().Autorisation;
                            lstUMParAnnee.First().FinessGeographique = lstUMParAnnee.Last().FinessGeographique;
                            lstUMParAnnee.First().TypeHosp = lstUMParAnnee.Last().TypeHosp;
                            
                        }
                    }
                }

                // The previous list object is emptied in place, so any other reference to it also
                // sees it empty, and the property then points at the rebuilt list.
                lstUM.Clear();	
                lstUM = lstUMtmp;
            }
            catch (Exception ex)
            {
                // The new exception carries the caught exception's inner exception rather than the
                // caught exception itself. The method name is prefixed to the message.
                throw new Exception("OCtrlUM > CtrlDonneesUM()" + Environment.NewLine + ex.Message, ex.InnerException);
            }

        }

        /// <summary>
        /// Méthode d'importation des données de cohérence
        /// </summary>
        /// <param name="lstUmARemplir"></param>
        /// <param name="sFicAImporter"></param>
        public void ImportDonneesUM(List<UM> lstUmARemplir, string sFicAImporter)
        {
            StreamReader oSR = null;
            string sLitEnr = string.Empty;
            // Line counter passed by reference to UM.Parse. Parse can therefore change it, and
            // counting continues from the value it leaves.
            int i = 0;
            try
            {
                oSR = new StreamReader(sFicAImporter, Encoding.Default);      

                while ((sLitEnr = oSR.ReadLine()) != null)
                {
                    i++;

                    UM UmTmp = UM.Parse(sLitEnr, ref i);
                    // Lines for which Parse returns null are skipped. A parsed UM is added only if
                    // no entry already in the target list has the same ToString text.
                    if (UmTmp != null && lstUmARemplir.Find(j => j.ToString() == UmTmp.ToString()) == null)
                        lstUmARemplir.Add(UmTmp);                    
                }
        
            }   
            catch (Exception ex)
            {
                // This method reports failures as OTraitementException, while the other methods
                // here throw a plain Exception.
                throw new OTraitementException("ImportDonneesUM()" + Environment.NewLine + ex.Message, ex.InnerException);
            }
            finally
            {
                if (oSR != null)
                    oSR.Close();

                oSR = null;
                sLitEnr = null;
            }
        }

        /// <summary>
        /// Reconciles lstUM with the reference by code alone, ignoring the year. Reference codes
        /// missing from lstUM are added first, then codes unknown to the reference are removed with
        /// an A104 error.
        /// </summary>
        public void ExhaustiviteUM()
        {
            try
            {
                UM UMFromLstUM;
               
                foreach (UM UMRef in lstUMRef)
                {
                    UMFromLstUM = lstUM.Find(h => h.CodeUM == UMRef.CodeUM);
                    // The reference object itself is added to lstUM, not a copy made from it.
                    if (UMFromLstUM == null)
                        lstUM.Add(UMRef);
                }

                UM UMFromLstUMRef;

                // The loop walks backwards so that RemoveAt never shifts an index still to be
                // visited. With 3 items it checks index 2, then 1, then 0.
                for (int i = lstUM.Count; i > 0; i--)
                {
                    UMFromLstUMRef = lstUMRef.Find(h => h.CodeUM == lstUM[i - 1].CodeUM);
                    if (UMFromLstUMRef == null)
                    {
                        GestionErr.ColListErrUM.Add(new ErrUM(lstUM[i - 1], "A104", "UM non répertoriée dans le fichier de RHS", lstUM[i - 1].CodeUM, "1"));
                        lstUM.RemoveAt(i - 1);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("OCtrlUM > ExhaustiviteUM()" + Environment.NewLine + ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les autorisations médicales dans le fichier du RHS en cours de traitement
        /// </summary>
        /// <param name="sFichierRHS">Fichier à traiter et à controler</param>
        public void InitialiseLstUMRef(string sFichierRHS)
        {
            StreamReader oSR = null;
            string sLitEnr = string.Empty;

            try
            {
                // Both lists are replaced on every call, so earlier results are discarded rather
                // than merged.
                lstUMRef = new List<UM>();
                LstInfoSEJOUR = new List<OCohInfo>();

                oSR = new StreamReader(sFichierRHS, Encoding.Default);

                while ((sLitEnr = oSR.ReadLine()) != null)
                {
                    UM UMtmp = new UM(); 
                    
                    // Fixed-position fields: the code is 4 characters at offset 128, the
                    // authorisation 3 at 132, and the year 4 at 117. A line shorter than 135
                    // characters makes Substring throw, which aborts the whole read through the
                    // catch below.
                    UMtmp.CodeUM =  sLitEnr.Substring(128, 4);
                    UMtmp.Autorisation = sLitEnr.Substring(132, 3);
                    UMtmp.Annee = sLitEnr.Substring(117, 4);

                    // The key is the code followed by the year, for example "0001" + "2014" gives
                    // "00012014". The first line seen for each pair is kept.
                    if (!lstUMRef.Select(h => h.CodeUM + h.Annee).Contains(UMtmp.CodeUM + UMtmp.Annee))
                        lstUMRef.Add(UMtmp);


                    OCohInfo ocNewInfoSEJOUR = new OCohInfo();
                    // The stay identifier is trimmed before deduplication, so only the first line
                    // read for each sID provides the birth date, sex and reference date.
                    ocNewInfoSEJOUR.sID = sLitEnr.Substring(25, 7).Trim();
                    ocNewInfoSEJOUR.DateNaissance = sLitEnr.Substring(80, 8);
                    ocNewInfoSEJOUR.Sexe = sLitEnr.Substring(88, 1);
                    ocNewInfoSEJOUR.DateReference = sLitEnr.Substring(64, 8);
                    if (!LstInfoSEJOUR.Select(h => h.sID).Contains(ocNewInfoSEJOUR.sID))
                        LstInfoSEJOUR.Add(ocNewInfoSEJOUR);
                }

                
            }
            catch (Exception ex)
            {
                throw new Exception("OCtrlUM > InitialiseLstUMRef()" + Environment.NewLine + ex.Message, ex.InnerException);
            }
            finally
            {
                if (oSR != null)
                    oSR.Close();

                oSR = null;
                sLitEnr = null;
            }
        }

        
        /// <summary>
        /// Méthode d'élaboration du rapport d'erreurs associées à l'importation des données pour le traitement AGRAF-UM
        /// </summary>
        public void CreationLog()
        {
            // The readable report is written first. If it fails, the exploitation file is not
            // written, and the error is wrapped under the "GESTION DES UM" heading.
            try
            {
                CreationLogRapport();
                CreationLogEXPLOITATION();      
      
            }
            catch (Exception ex)
            {
                throw new Exception("GESTION DES UM" + Environment.NewLine + "RAPPORTS" + Environment.NewLine + ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Méthode élaborant le rapport lisible pour le traitement AGRAF-UM
        /// </summary>
        private void CreationLogRapport()
        {
            // The writer is created outside the try block, so a failure to open the path
            // propagates directly to CreationLog. An existing file is overwritten.
            StreamWriter oSW = new StreamWriter(_sLOgCtrlUM, false, Encoding.Default);
            
            try
            {
                oSW.WriteLine("------------------------------------------------------------------------");
                oSW.WriteLine("\t\t\tRAPPORT DE LA GESTION DES UM");
                oSW.WriteLine();
                oSW.WriteLine("  Date du traitement: {0}", DateTime.Now.ToString());                
                oSW.WriteLine("------------------------------------------------------------------------");
                oSW.WriteLine();

                oSW.WriteLine("[Enregistrements non pris en compte]");
                // Both totals are counted on TypeErr, which ErrUM sets. Only A100 is itemised
                // under the blocking section, and A101 to A106 under the non-blocking one.
                oSW.WriteLine("NB D'ENREGISTREMENTS EN ERREUR                                 : {0}", GestionErr.ColListErrUM.FindAll(g => g.TypeErr == "Bloquant").Count());
                if (GestionErr.ColListErrUM.FindAll(g => g.TypeErr == "Bloquant").Count > 0)
                    oSW.WriteLine("DONT :");

                var lstErrCode = GestionErr.ColListErrUM.Where(g => g.CodeErr == "A100").ToList();
                if (lstErrCode.Count > 0)
                {
                    oSW.WriteLine("   - [A100 - Longueur incorrecte]                              : {0}", lstErrCode.Count);
                }

                oSW.WriteLine();

                oSW.WriteLine("[Enregistrements importés mais comportant des erreurs]");
                oSW.WriteLine("NB D'ENREGISTREMENTS EN ERREUR                                 : {0}", GestionErr.ColListErrUM.FindAll(g => g.TypeErr == "Non Bloquant").Count());
                if (GestionErr.ColListErrUM.FindAll(g => g.TypeErr == "Non Bloquant").Count > 0)
                    oSW.WriteLine("DONT :");
                
                lstErrCode = GestionErr.ColListErrUM.Where(g => g.CodeErr == "A101").ToList();
                if (lstErrCode.Count > 0)
                {
                    oSW.WriteLine("   - [A101 - Autorisation médicale non répertoriée]            : {0}", lstErrCode.Count);
                }

                lstErrCode = GestionErr.ColListErrUM.Where(g => g.CodeErr == "A102").ToList();
                if (lstErrCode.Count > 0)
                {
                    oSW.WriteLine("   - [A102 - Format de FINESS incorrect]                       : {0}", lstErrCode.Count);
                }

                lstErrCode = GestionErr.ColListErrUM.Where(g => g.CodeErr == "A103").ToList();
                if (lstErrCode.Count > 0)
                {
                    oSW.WriteLine("   - [A103 - UM répertoriée plusieurs fois]                    : {0}", lstErrCode.Count);
                }

                lstErrCode = GestionErr.ColListErrUM.Where(g => g.CodeErr == "A104").ToList();
                if (lstErrCode.Count > 0)
                {
                    oSW.WriteLine("   - [A104 - UM non répertoriée dans le fichier de RHS]        : {0}", lstErrCode.Count);
                }

                lstErrCode = GestionErr.ColListErrUM.Where(g => g.CodeErr == "A105").ToList();
                if (lstErrCode.Count > 0)
                {
                    oSW.WriteLine("   - [A105 - FINESS géographique non rattaché au FINESS PMSI fourni]        : {0}", lstErrCode.Count);
                }

                lstErrCode = GestionErr.ColListErrUM.Where(g => g.CodeErr == "A106").ToList();
                if (lstErrCode.Count > 0)
                {
                    oSW.WriteLine("   - [A106 - FINESS géographique n'ayant pas d'autorisation SSR]        : {0}", lstErrCode.Count);
                }
            }
            catch (Exception ex)
            {
                // The same exception object is rethrown to CreationLog after the finally block has
                // closed the writer.
                throw ex;
            }
            finally
            {
                if (oSW != null)
                {
                    oSW.Close();
                    oSW.Dispose();
                }
            }
        }


        /// <summary>
        /// Méthode élaborant le rapport à exploiter pour le traitement AGRAF-UM
        /// </summary>
        private void CreationLogEXPLOITATION()
        {
            StreamWriter oSW = new StreamWriter(_sLOgCtrlUMEXPLOIT, false, Encoding.Default);

            try
            {
                // Semicolon-separated output: a header row, then one row per error in list order,
                // giving the line number of the offending UM (nObs), the error code and the value
                // found.
                oSW.WriteLine("NUMLIGN;CODERR;VALEUR_ERR");

                foreach (ErrUM ERRtmp in GestionErr.ColListErrUM)
                    oSW.WriteLine("{0};{1};{2}", ERRtmp.ObjetErr.nObs, ERRtmp.CodeErr, ERRtmp.ValeurErr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (oSW != null)
                {
                    oSW.Close();
                    oSW.Dispose();
                }
            }
        }

        /// <summary>
        /// Méthode permettant d'afficher le rapport généré à l'issue du traitement
        /// </summary>       
        public void AfficheLog()
        {
            try
            {
                // Process.Start on a file path opens it with the application the system associates
                // with its type. The exploitation file is opened before the readable report.
                if (File.Exists(_sLOgCtrlUMEXPLOIT))
                    System.Diagnostics.Process.Start(_sLOgCtrlUMEXPLOIT);

                if (File.Exists(_sLOgCtrlUM))
                    System.Diagnostics.Process.Start(_sLOgCtrlUM);
            }
            catch { }
        }

        /// <summary>
        /// Releases the instance lists. The static lstFinessRef is left in place. lstUM and
        /// lstUMRef would come back as new empty lists if read again after this call.
        /// </summary>
        public void Dispose()
        {
            lstUM = null;
            lstUMRef = null;
            lstAutorRef = null;
            if(_lstInfoSEJOUR != null)
                _lstInfoSEJOUR.Clear();
            _lstInfoSEJOUR = null;
        }

        #endregion Methods
    }
}
