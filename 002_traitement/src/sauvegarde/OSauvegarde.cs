/*
 * Builds the backup of a run and its signature files. AjoutSauvegarde copies produced files into a
 * backup folder without overwriting them. CalulERetHPr writes a short count report into the work
 * folder. CreaSauvegarde writes <_Par>.sig.txt, listing the input files and the signatures of the
 * report, the RHS original and every backed-up file. CreaFicSignDatim combines the signatures of
 * the MED, MEDATU, MEDTHROMBO and output files into _sSignDATIM and writes the comparison file.
 * MajParam must set _Par, and the counters must be assigned, before these methods run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Text;
using System.CodeDom.Compiler;

namespace sauvegarde
{
    /// <summary>
    /// Classe représentant le concernant de sauvegarde des fichiers de traitement
    /// </summary>
    public partial class OSauvegarde
    {
        /// <summary>
        /// Constructeur de la classe OSauvegarde
        /// </summary>
        /// <returns></returns>
        public OSauvegarde()
        {
            // Every name-based path depends on _Par, which stays empty until MajParam runs; the
            // default OConfig and PropOutil can be replaced through the properties.
            _lstSauv = new System.Collections.Generic.List<string>();
            _sSignDATIM = string.Empty;
            _Par = string.Empty;
            _sSngCNAM = string.Empty;
            _oDATIM = new _DatIm();
            _oVerSVG = new VerifDesIntegrite_BD.VerInt();
            _oConfCurr = new configuration.OConfig();
            _oPropOutil = new OutilPROP.PropOutil(); 
            _nbNumerosAnonymes = 0;
        }

        private string _sSignDATIM;
        private string _Par;
        private string _sSngCNAM;
        private _DatIm _oDATIM;
        /// <summary>
        /// Counters set by the caller and written by CalulERetHPr, where _NB_ER is derived as the
        /// sum of the two RHS counts.
        /// </summary>
        private int _NB_RHS_HORSPERIODE;
        private int _NB_RHS_ERRFORMAT;
        private int _NB_ER;
        private int _nbNumerosAnonymes;
        private System.Collections.Generic.List<string> _lstSauv;
        private VerifDesIntegrite_BD.VerInt _oVerSVG;

        private configuration.OConfig _oConfCurr;
        /// <summary>
        /// Properties gérant les informations de configuration
        /// </summary>
        public configuration.OConfig OConfCurr
        {
            get
            {
                // Throws only when a caller has set the property to null, since the constructor
                // assigns a default.
                if (_oConfCurr == null)
                    throw new Exception("Configuration not initialized.");
                return _oConfCurr;
            }
            set
            {
                _oConfCurr = value;
            }
        }

        private OutilPROP.PropOutil _oPropOutil;
        public OutilPROP.PropOutil oPropOutil
        {
            get
            {
                if (_oPropOutil == null)
                    throw new Exception("Objet d'utilisé par les PROP non initialisé.");
                return _oPropOutil;
            }
            set
            {
                _oPropOutil = value;
            }
        }

        public string sSngDATIM
        {
            get
            {
                return _sSignDATIM;
            }
            set
            {
                _sSignDATIM = value;
            }
        }

        public string sSngCNAM
        {
            get
            {
                return _sSngCNAM;
            }
            set
            {
                _sSngCNAM = value;
            }
        }

        public int NB_RHS_HORSPERIODE
        {
            get
            {
                return _NB_RHS_HORSPERIODE;
            }
            set
            {
                _NB_RHS_HORSPERIODE = value;
            }
        }

        public int NB_RHS_ERRFORMAT
        {
            get
            {
                return _NB_RHS_ERRFORMAT;
            }
            set
            {
                _NB_RHS_ERRFORMAT = value;
            }
        }
        public int nbNumerosAnonymes
        {
            get
            {
                return _nbNumerosAnonymes;
            }
            set
            {
                _nbNumerosAnonymes = value;
            }
        }

        /// <summary>
        /// Fichier de comparaison des signatures écrit par CreaFicSignDatim
        /// </summary>
        public string sFicSIGDATIM
        {
            get
            {
                return OConfCurr.sDirSauvOut + "\\" + _Par + ".sig.datim.txt";
            }
        }

        public void MajParam(string ParmAgraf)
        {
            // Stores the run prefix used in every backup and signature file name; "F1.Y.2" gives
            // "F1.Y.2.sig.txt".
            _Par = ParmAgraf;
        }

        public System.Collections.Generic.List<string> lstSauv
        {
            get
            {
                return _lstSauv;
            }
            set
            {
                _lstSauv = value;
            }
        }

        public void AjoutSauvegarde(string sDirSauv, string sNomFichier)
        {
            try
            {
                // Missing or unnamed files are skipped with a Debug message instead of failing;
                // File.Exists also returns false for null.
                if (sNomFichier == string.Empty || !File.Exists(sNomFichier))
                {
                    Debug.WriteLine("Fichier manquant pour la création de la sauvegarde :" + Environment.NewLine + sNomFichier);
                    return;
                }
                if (sNomFichier != null && sNomFichier != string.Empty)
                {
                    FileInfo fic = new FileInfo(sNomFichier);
                    // The first copy keeps the file's name. If that name is already taken, the
                    // copy goes to the same name prefixed with "E", overwriting any earlier "E"
                    // copy, so saving x.txt twice leaves x.txt from the first call and Ex.txt from
                    // the second.
                    if (!File.Exists(sDirSauv + "\\" + fic.Name))
                        File.Copy(sNomFichier, sDirSauv + "\\" + fic.Name, false);
                    else
                    {
                        if (File.Exists(sDirSauv + "\\" + "E" + fic.Name))
                        {
                            File.Copy(sNomFichier, sDirSauv + "\\" + "E" + fic.Name, true);
                        }
                        else
                        {
                            File.Copy(sNomFichier, sDirSauv + "\\" + "E" + fic.Name, false);
                        }
                    }
                    // The list records the unprefixed path even when the copy went to the "E"
                    // name.
                    _lstSauv.Add(sDirSauv + "\\" + fic.Name);
                }
            }
            catch (System.Exception oException)
            {
                // The file name is added to the message to show which copy failed.
                throw new Exception("AjoutSauvegarde" + sNomFichier +Environment.NewLine + oException.Message, oException.InnerException);
            }
        }

        public void CreaSauvegarde(string sSourceSauvIN, string repertoireSauvSource)
        {
            try
            {
                int iNbFichiers = 0;
                // The list is rebuilt here, dropping anything AjoutSauvegarde added, so the
                // signature file depends only on the folders and the fixed names below.
                _lstSauv = new System.Collections.Generic.List<string>();
                // Input-folder .txt files are listed by path alone, without a signature, before
                // the signed lines.
                foreach (string fichierAtraiter in Directory.GetFiles(sSourceSauvIN, "*.txt"))
                {
                    _lstSauv.Add(fichierAtraiter);
                }
                // Signed lines take the form signature, tab, name; the RHS original keeps only its
                // file name, while folder entries keep full paths.
                _lstSauv.Add(oPropOutil.CalculSignatureInFile(sSourceSauvIN + "\\" + _Par + ".rhs.txt.ori.txt") + "\t" + _Par + ".rhs.txt.ori.txt");
                // CalulERetHPr runs here, so the counters and nbNumerosAnonymes must already hold
                // their final values.
                _lstSauv.Add(CalulERetHPr() + "\t" + OConfCurr.sDirWks + "\\" + "ETHPr.TXT");
                foreach (string fichierAtraiter in Directory.GetFiles(repertoireSauvSource, "*.txt"))
                {
                    iNbFichiers++;
                    _lstSauv.Add(oPropOutil.CalculSignatureInFile(fichierAtraiter) + "\t" + fichierAtraiter);
                }
                // FileInfo only extracts the bare name of RenvoiNomCourt plus ".txt", and that
                // name is then looked up in the input folder.
                FileInfo quatevia_agraf = new FileInfo(OConfCurr.RenvoiNomCourt() + ".txt");
                _lstSauv.Add(oPropOutil.CalculSignatureInFile(sSourceSauvIN + "\\" + quatevia_agraf.Name) + "\t" + quatevia_agraf.Name);
                // Written as UTF-8 without a byte order mark, replacing any earlier file. The
                // folder was listed before this point, so on a first run the new file does not
                // list itself, though on a later run an existing one would be listed.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(repertoireSauvSource + "\\" + _Par + ".sig.txt", false, new UTF8Encoding(false)))
                {
                    foreach (string sLigne in _lstSauv)
                    {
                        sw.WriteLine(sLigne);
                    }
                    sw.Close();
                }
            }
            catch (System.Exception oException)
            {
                throw new Exception("Création de la sauvegarde" + Environment.NewLine + oException.Message, oException.InnerException);
            }
        }
        public string CalulERetHPr()
        {
            string sNomFic = "";
            try
            {
                // Example: 3 format errors and 5 out-of-period RHS give _NB_ER 8, printed as
                // "000000008".
                int _TempNB_ERR = _NB_RHS_ERRFORMAT + _NB_RHS_HORSPERIODE;
                sNomFic = OConfCurr.sDirWks + "\\" + "ETHPr.TXT";
                // The report is rebuilt from scratch on each call, so stale counts never remain.
                if (File.Exists(sNomFic))
                {
                    File.Delete(sNomFic);
                }
                _NB_ER = _TempNB_ERR;
                string fichier = sNomFic;
                if (System.IO.File.Exists(fichier))
                {
                    System.IO.File.Delete(fichier);
                }
                FileStream fs = File.Create(fichier);
                fs.Close();
                // Opens the empty file in append mode with a buffer size of 25, using UTF-8
                // without a byte order mark.
                StreamWriter monFlux = new StreamWriter(fichier, true, new UTF8Encoding(false), 25);
                monFlux.WriteLine("\t" + "Numéro d'anonymisation");
                monFlux.WriteLine("\t" + "\t" + "génération des numéros d'anonymisation");
                monFlux.WriteLine();
                monFlux.WriteLine("\t" + "numéro d'anonymyzation generation");
                monFlux.WriteLine();
                monFlux.WriteLine();
                // The generation time and the path make the report, and so its signature, differ
                // between runs.
                monFlux.WriteLine("Généré le : " + DateTime.Now.ToString());
                monFlux.WriteLine("Fichier origine : " + fichier);
                monFlux.WriteLine();
                // Each count is printed twice, French then English, padded to nine digits with
                // zeros.
                monFlux.WriteLine("Nb de RHS en erreur transmis: " + _NB_RHS_ERRFORMAT.ToString().PadLeft(9, '0'));
                monFlux.WriteLine("nb of RHS transmitted error in the format :" + _NB_RHS_ERRFORMAT.ToString().PadLeft(9, '0'));
                monFlux.WriteLine("Nb de RHS hors période d'observation: " + _NB_RHS_HORSPERIODE.ToString().PadLeft(9, '0'));
                monFlux.WriteLine("nb of RHS outside observation of the period:" + _NB_RHS_HORSPERIODE.ToString().PadLeft(9, '0'));
                monFlux.WriteLine("Nb de RHS en erreur pour le calcul d'ES:" + _NB_ER.ToString().PadLeft(9, '0'));
                monFlux.WriteLine("nb of RHS wrongly to calculate ES :" + _NB_ER.ToString().PadLeft(9, '0'));
                monFlux.WriteLine("Nb de NIPP (patients) différents :" + _nbNumerosAnonymes.ToString().PadLeft(9, '0'));
                monFlux.WriteLine("nb of patients different " + _nbNumerosAnonymes.ToString().PadLeft(9, '0'));
                monFlux.Dispose();
                monFlux.Close();
                // The signature of the report is returned for the signed line that CreaSauvegarde
                // writes.
                return oPropOutil.CalculSignatureInFile(fichier);
            }
            catch (System.Exception oException)
            {
                throw new Exception("CalulERetHPr" + Environment.NewLine + oException.Message, oException.InnerException);
            }
        }
        public void CreaFicSignDatim(string[] lstSigEntree, string[] lstSigSortie)
        {
            try
            {
                int index = 0;
                // For MED and then MEDATU, the ori file in the input backup folder is signed
                // unless its signature equals the fixed constant. In that case the treated
                // .med.txt or .medatu.txt is signed instead, and the two results are concatenated.
                if (oPropOutil.CalculSignatureInFile(OConfCurr.sDirSauvIn + "\\" + _Par + ".med.ori.txt") == "d41d8cd98f00b204e9800998ecf8427e")
                {
                    _sSignDATIM = oPropOutil.CalculSignatureInFile(OConfCurr.sDirSauvIn + "\\" + _Par + ".med.txt");
                }
                else
                {
                    _sSignDATIM = oPropOutil.CalculSignatureInFile(OConfCurr.sDirSauvIn + "\\" + _Par + ".med.ori.txt");

                }
                 if (oPropOutil.CalculSignatureInFile(OConfCurr.sDirSauvIn + "\\" + _Par + ".medatu.ori.txt") == "d41d8cd98f00b204e9800998ecf8427e")
                    {
                        _sSignDATIM += oPropOutil.CalculSignatureInFile(OConfCurr.sDirSauvIn + "\\" + _Par + ".medatu.txt");
                    }
                else
                {
                    _sSignDATIM += oPropOutil.CalculSignatureInFile(OConfCurr.sDirSauvIn + "\\" + _Par + ".medatu.ori.txt");
                }
                 // The pattern has no wildcard: it finds the file named exactly _Par.medthrombo,
                 // which Traitement_AgrafSSR.Sauvegarde creates when absent.
                 _sSignDATIM += oPropOutil.CalculSignatureInFile(System.IO.Directory.GetFiles(OConfCurr.sDirWks, _Par + ".medthrombo")[0]);
                
                 // The signature of every output file is appended in the order given by
                 // lstSigSortie.
                 foreach (string sFic in lstSigSortie)
                {
                    _sSignDATIM += oPropOutil.CalculSignatureInFile(sFic);
                }

                // The concatenated text is passed back to CalculSignatureInFile with true, and
                // that result replaces it as the final _sSignDATIM that sSngDATIM returns.
                _sSignDATIM = oPropOutil.CalculSignatureInFile(_sSignDATIM, true);
                FileInfo fic = new FileInfo(_lstSauv[0]);
                // The comparison file is replaced on each call, written as UTF-8 without a byte
                // order mark, with input lines first and output lines after them.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(OConfCurr.sDirSauvOut + "\\" + _Par + ".sig.datim.txt", false, new UTF8Encoding(false)))
                {
                    foreach (string sFic in lstSigEntree)
                    {
                        FileInfo ficObj = new FileInfo(sFic);
                        //Nom du fichier [46] + ''+ Version calculée [31] + " \t" + Version stockée [31] + " \t" + état  [2] 
                        sw.WriteLine("{0} {1} \t {2} \t {3}", ficObj.Name.PadRight(46, ' ')
                        , oPropOutil.CalculSignatureInFile(sFic)
                        , oPropOutil.CalculSignatureInFile(OConfCurr.sDirSauvIn + "\\" + ficObj.Name)
                        , (oPropOutil.CalculSignatureInFile(sFic) == oPropOutil.CalculSignatureInFile(OConfCurr.sDirSauvIn + "\\" + ficObj.Name) ? "OK" : "NOK"));
                        index++;
                    }
                    index = 0;
                    // Outputs are compared with the file of the same name in sDirSauvOut rather
                    // than sDirSauvIn.
                    foreach (string sFic in lstSigSortie)
                    {
                        FileInfo ficObj = new FileInfo(sFic);
                        //Nom du fichier [46] + ''+ Version calculée [31] + " \t" + Version stockée [31] + " \t" + état  [2] 
                        sw.WriteLine("{0} {1} \t {2} \t {3}", ficObj.Name.PadRight(46, ' ')
                        , oPropOutil.CalculSignatureInFile(sFic)
                        , oPropOutil.CalculSignatureInFile(OConfCurr.sDirSauvOut + "\\" + ficObj.Name)
                        , (oPropOutil.CalculSignatureInFile(sFic) == oPropOutil.CalculSignatureInFile(OConfCurr.sDirSauvOut + "\\" + ficObj.Name) ? "OK" : "NOK"));
                        index++;
                    }
                    sw.Close();
                }
            }
            catch (System.Exception oException)
            {
                throw new Exception("CreaFicSignDatim" + Environment.NewLine + oException.Message, oException.InnerException);
            }
        }


        public void Dispose()
        {
            try
            {
                // Only the integrity checker created in the constructor is disposed.
                _oVerSVG.Dispose();
            }
            catch (System.Exception objException)
            {
                throw new Exception("Signature.Dispose" + Environment.NewLine + objException.Message, objException.InnerException);
            }
        }

    }
}
