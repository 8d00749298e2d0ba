/*
 * Collects files into the export folder and joins them into one export text file behind a header.
 * AjoutExport copies each file into OConfCurr.sDirExp and queues the path of the copy.
 * GenereExport recreates the file named by MajParam and writes the header through the _DatIm
 * object, holding the file count and the signatures. It then appends every queued file line by
 * line in sorted path order and closes the output. The configuration, signatures and name must be
 * set before GenereExport, and Dispose releases the _DatIm object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Text;
using VTPrelimRhs_BD;

namespace exportation
{
    /// <summary>
    /// Classe représenant la manipulation des fichiers d'export
    /// </summary>
    public class OExportation
    {
        /// <summary>
        /// Constructeur de la classe OExportation
        /// </summary>
        /// <returns></returns>
        public OExportation()
        {
            // Creates default OConfig and PropOutil instances that the properties can replace; the
            // export name stays empty until MajParam runs.
            _lstExport = new System.Collections.Generic.List<string>();
            _bExpOpen = false;
            _sNomExp = string.Empty;
            _sSgnDATIM = string.Empty;
            _sSgnAppli = string.Empty;
            _oDATIM = new _DatIm();
            _oConfCurr = new configuration.OConfig();
            _oPropOutil = new OutilPROP.PropOutil();
        }

        private exportation._DatIm _oDATIM;
        private System.Collections.Generic.List<string> _lstExport;
        /// <summary>
        /// Set once CreationDatim has opened the output, so a failure in GenereExport knows whether
        /// FermerDatim must be called.
        /// </summary>
        private bool _bExpOpen;
        private string _sNomExp;
        private string _sSgnDATIM;
        private string _sSgnAppli;

        private configuration.OConfig _oConfCurr;
        private OutilPROP.PropOutil _oPropOutil;

        /// <summary>
        /// Properties containing the current reference configuration.
        /// </summary>
        public configuration.OConfig OConfCurr
        {
            get
            {
                if (_oConfCurr == null)
                    throw new Exception("Configuration not initialized.");
                return _oConfCurr;
            }
            set
            {
                _oConfCurr = value;
            }
        }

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

        public string sSgnAppli
        {
            get
            {
                return _sSgnAppli;
            }
            set
            {
                _sSgnAppli = value;
            }
        }

        public string sSgnDATIM
        {
            get
            {
                return _sSgnDATIM;
            }
            set
            {
                _sSgnDATIM = value;
            }
        }
        public string sNomExp
        {
            get
            {
                return _sNomExp;
            }
            set
            {
                _sNomExp = value;
            }
        }

        public void MajParam(string ParmAgraf)
        {
            // The argument is not read. The name comes from OConfCurr.RenvoiNomCourt, so FINESS
            // "F1", year "Y" and trimester "2" give "F1.Y.2.exp.txt".
            _sNomExp = OConfCurr.RenvoiNomCourt() + ".exp.txt";
        }

        public void AjoutExport(string sNomFichier)
        {
            try
            {
                // File.Exists also returns false for null, so null, empty and absent names all end
                // in the FileNotFoundException.
                if (sNomFichier == string.Empty || !File.Exists(sNomFichier))
                {
                    throw new System.IO.FileNotFoundException("Fichier d'export manquant :" + Environment.NewLine + sNomFichier);
                }
                else
                {
                    if (sNomFichier != null && sNomFichier != string.Empty)
                    {
                        FileInfo fic = new FileInfo(sNomFichier);
                        // The copy takes the bare name of the source. Two sources with the same
                        // name therefore share one copy and the same path is queued twice, which
                        // writes its lines twice and counts it twice in the header.
                        string sTmpNomExp = OConfCurr.sDirExp + "\\" + fic.Name;
                        if (File.Exists(sTmpNomExp))
                        {
                            File.Delete(sTmpNomExp);
                        }
                        File.Copy(sNomFichier, sTmpNomExp, true);
                        _lstExport.Add(sTmpNomExp);

                    }
                }
            }
            catch (System.Exception objException)
            {
                // The rethrow keeps the message text and the InnerException of the caught
                // exception, not the caught exception itself.
                throw new Exception("AjoutExport" + Environment.NewLine + objException.Message, objException.InnerException);
            }
        }
        /// <summary>
        /// Writes the header with the file count and signatures, then the lines of each queued
        /// file, in ordinal order of their paths.
        /// </summary>
        public void GenereExport()
        {
            try
            {
                int iNbFichierATraiter = 0;
                // Any earlier export with the same name is removed, so the header is written to a
                // new file.
                if (File.Exists(OConfCurr.sDirExp + "/" + _sNomExp))
                    File.Delete(OConfCurr.sDirExp + "/" + _sNomExp);
                _bExpOpen = _oDATIM.CreationDatim(OConfCurr.sDirExp + "/" + _sNomExp);
                // Count padded to three digits: 9 files give "009".
                _oDATIM.NbFic = _lstExport.Count.ToString().PadLeft(3, '0');
                _oDATIM.SgnAppli = _sSgnAppli;
                _oDATIM.SgnCNAM = _sSgnDATIM;
                // SgnEditCNAM takes the signature that PropOutil computes for the FINESS
                // reference.
                _oDATIM.SgnEditCNAM = oPropOutil.CalcCtlFINESS_ref();
                _oDATIM.EcrireTet();
                // Sorting uses the default string comparer, which depends on the current culture,
                // so the output order follows the copied paths and not the order of the
                // AjoutExport calls.
                _lstExport.Sort();
                // The body runs before the count test, so at least one file must be queued; each
                // pass streams one file through EcrireLigne.
                do
                using (System.IO.StreamReader sr = new System.IO.StreamReader(_lstExport[iNbFichierATraiter]))
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(_oDATIM._mySorExp.FileName, true, Encoding.Default))
                {
                    string sLigne;
                    int iLgn = 0;
                    int iNbLigne = 0;
                    while ((sLigne = sr.ReadLine()) != null)
                    {
                        iLgn++;

                        // The 500-line and 10000-line counters only emit Debug output and do not
                        // change what is written.
                        if ((iLgn % 500) == 0)
                        {
                            Debug.WriteLine("Lignes de la premiere boucle lignes par lignes du fichier {0} : {1}", _lstExport[iNbFichierATraiter], iLgn);
                        }
                        if ((iLgn % 10000) == 0)
                        {
                            Debug.WriteLine("Lignes écrites dans le fichier de sortie {0} : {1}", _lstExport[_lstExport.Count - 1], iNbLigne);
                        }
                        iNbLigne++;

                        _oDATIM.EcrireLigne(sLigne);
                    }
                    sr.Close();
                    iNbFichierATraiter++;
                }
                while (iNbFichierATraiter < _lstExport.Count);
                // The output is closed after the last file is appended; on failure the catch
                // closes it instead, guarded by _bExpOpen.
                _oDATIM.FermerDatim();
            }
            catch (System.Exception objException)
            {
                if (_bExpOpen)
                    _oDATIM.FermerDatim();
                throw new Exception("GenereExport" + Environment.NewLine + objException.Message, objException.InnerException);
            }

        }
        public void Dispose()
        {
            try
            {
                _oDATIM.Dispose();
            }
            catch (System.Exception objException)
            {
                throw new Exception("Export.Dispose" + Environment.NewLine + objException.Message, objException.InnerException);
            }
        }
    }
}
