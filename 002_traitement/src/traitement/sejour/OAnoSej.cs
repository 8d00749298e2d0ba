/*
 * Drives the anonymisation of one RHS file through the external genrha routine and post-processes
 * its outputs. Callers set OConfCurr first, then sParametres, lstUM and the input files. The input
 * setters copy those files into the backup and work folders under names prefixed by sParametres.
 * AnoRHS runs genrha, rewrites the resulting .rha file with unit data taken from lstUM, and turns
 * the .dif file into a dated text report. Output properties derive their paths from the same
 * prefix, several of them throwing when the file is absent.
 */
using commun;
using configuration;
using CommunAgrafSSR;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;

namespace traitement.sejour {
    public class OAnoSej {
        #region Mebres

        /// <summary>
        /// Supplies the work, backup, log and table folders and the software version; nearly every
        /// member dereferences it.
        /// </summary>
        OConfig _OConfCurr;
        /// <summary>
        /// Read only by AjouterUm, once per RHS line.
        /// </summary>
        List<GestionUM.UM> _lstUM;
        /// <summary>
        /// Prefix of every work and output file name; it is also passed to genrha as its second
        /// argument.
        /// </summary>
        string _sParametres = string.Empty;
        string _sFiness = string.Empty;
        string _sTrimestre = string.Empty;
        string _sAnnee = string.Empty;
        string _sTypTt = string.Empty;
        string _sFicRHSEnt = string.Empty;
        #endregion

        #region Propriétes
        public OConfig OConfCurr {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _OConfCurr; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // Because the field is cleared before the check, assigning null both throws and
                // discards the previous configuration.
                _OConfCurr = null;
                if (value != null) {
                    _OConfCurr = value;
                }
                else {
                    throw new Exception("Valeur null pour OConfig invalide");
                }
            }
        }
        public string sParametres {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // Null or empty input is ignored and keeps the previous values. For example,
                // "123456789.2011.2" gives finess 123456789, year 2011 and quarter 2. Fewer than
                // three dot-separated parts makes the indexing throw IndexOutOfRangeException.
                if (value != null && value != string.Empty) {
                    _sParametres = value;

                    string[] tInfo = _sParametres.Split('.');

                    _sFiness = tInfo[0];
                    _sTrimestre = tInfo[2];
                    _sAnnee = tInfo[1];
                }
            }
        }
        /// <summary>
        /// Passed unchanged to genrha as its treatment type argument.
        /// </summary>
        public string sTypTt {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                _sTypTt = value;

            }
        }
        /// <summary>
        /// Must be set before AnoRHS, since AjouterUm searches it for every RHS line.
        /// </summary>
        public List<GestionUM.UM> lstUM {
            set { _lstUM = value; }
        }

        /// <summary>
        /// Fichier RHS d'entrée 
        /// </summary>
        public string sFicRHSEnt {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                if (value != null && value != string.Empty) {
                    FileInfo oFileInfo = new FileInfo(value);

                    if (oFileInfo.Exists) {
                        // The caller's file is copied into sDirSauvIn, overwriting any earlier
                        // copy. That copy becomes genrha's input and the source AjouterUm
                        // re-reads. OConfCurr and sParametres must be set first, otherwise the
                        // config is null or the copy is named just .rhs.rtt.txt.
                        File.Copy(value, _OConfCurr.sDirSauvIn + @"\" + _sParametres + ".rhs.rtt.txt", true);
                        _sFicRHSEnt = _OConfCurr.sDirSauvIn + @"\" + _sParametres + ".rhs.rtt.txt";
                    }
                    else {
                        throw new Exception("Fichier de RHS inexistant");
                    }
                }
                else {
                    throw new Exception("Fichier de RHS non valide");
                }
            }
        }
        
        /// <summary>
        /// Fichier HP d'entrée 
        /// </summary>
        public string sFicHP {
            // Returns the work path without checking that the file exists.
            get { return _OConfCurr.sDirWks + @"\" + _sParametres + ".hp.tmp"; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                if (value != null && value != string.Empty) {
                    if (File.Exists(value)) {
                        // Copies to the very path the getter returns, overwriting any earlier
                        // copy.
                        File.Copy(value, _OConfCurr.sDirWks + @"\" + _sParametres + ".hp.tmp", true);
                    }
                    else {
                        throw new Exception("Fichier HOSP-PSMI inexistant");
                    }
                }
                else {
                    throw new Exception("Fichier HOSP-PMSI non valide");
                }
            }
        }
        
        /// <summary>
        /// Fichier RHA de sortie 
        /// </summary>
        public string sFicRHA {
            // Like sFicSTA, sFicTRA, sFicSHA and sFicLEG, this getter checks existence on every
            // read and throws FileNotFoundException instead of returning a missing path.
            get {
                if (!File.Exists(_OConfCurr.sDirWks + @"\" + _sParametres + ".rha")) {
                    throw new FileNotFoundException("Fichier RHA non existant");
                }
                else {
                    return _OConfCurr.sDirWks + @"\" + _sParametres + ".rha";
                }
            }
        }
        /// <summary>
        /// Fichier STA de sortie 
        /// </summary>
        public string sFicSTA {
            get {
                if (!File.Exists(_OConfCurr.sDirWks + @"\" + _sParametres + ".sta")) {
                    throw new FileNotFoundException("Fichier STA non existant");
                }
                else {
                    return _OConfCurr.sDirWks + @"\" + _sParametres + ".sta";
                }
            }
        }
        
        /// <summary>
        /// Fichier TRA de sortie 
        /// </summary>
        public string sFicTRA {
            get {
                if (!File.Exists(_OConfCurr.sDirWks + @"\" + _sParametres + ".tra")) {
                    throw new FileNotFoundException("Fichier TRA non existant");
                }
                else {
                    return _OConfCurr.sDirWks + @"\" + _sParametres + ".tra";
                }
            }
        }

        /// <summary>
        /// Fichier SHA non modifié en entrrée
        /// </summary>
        public string sFicSHA {
            // Unlike the other outputs, which are looked up in sDirWks, this file is looked up in
            // sDirSauvOut.
            get {
                if (!File.Exists(_OConfCurr.sDirSauvOut + @"\" + _sParametres + ".sha")) {
                    throw new FileNotFoundException("Fichier SHA non existant");
                }
                else {
                    return _OConfCurr.sDirSauvOut + @"\" + _sParametres + ".sha";
                }
            }
        }

        /// <summary>
        /// Fichier LEG non modifié en entrrée
        /// </summary>
        public string sFicLEG {
            get {
                if (!File.Exists(_OConfCurr.sDirWks + @"\" + _sParametres + ".leg")) {
                    throw new FileNotFoundException("Fichier LEG non existant");
                }
                else {
                    return _OConfCurr.sDirWks + @"\" + _sParametres + ".leg";
                }
            }
        }
        public string _FicSSRHATmp {
            get { return _OConfCurr.sDirWks + @"\" + _sParametres + ".ssrha.tmp"; }
        }

        /// <summary>
        /// Fichier LOG de sortie 
        /// </summary>
        public string sLogANO {
            // Each read moves <prefix>.log from the work folder to the log folder as .ano.log.txt,
            // by copying then deleting. It returns the target path even when no log existed, so
            // the returned file may not exist.
            get {
                if (File.Exists(_OConfCurr.sDirWks + @"\" + _sParametres + ".log")) {
                    File.Copy(_OConfCurr.sDirWks + @"\" + _sParametres + ".log", _OConfCurr.sDirLog + @"\" + _sParametres + ".ano.log.txt", true);

                    File.Delete(_OConfCurr.sDirWks + @"\" + _sParametres + ".log");
                }
                return _OConfCurr.sDirLog + @"\" + _sParametres + ".ano.log.txt";
            }
        }

        /// <summary>
        /// Fichier DIF de sortie 
        /// </summary>
        private string _FicDif {
            // The path is built without any check; Creer_lst_dif reads this file and Nettoyage
            // deletes it.
            get {
                return _OConfCurr.sDirWks + @"\" + _sParametres + ".dif";
            }
        }

        public string sLogDIFF {
            get {
                return _OConfCurr.sDirLog + @"\" + _sParametres + ".dif.txt";
            }
        }
        #endregion

        #region Méthodes

        /// <summary>
        /// Anonymisation copie de RHS d'entrée 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AnoRHS(string sFicSortie) {
            // The report is built only after genrha has run and the RHA file has been rewritten.
            // Every layer wraps the error again, so a failure in AjouterUm ends with the message
            // "Appel au moteur…", newline, "Problème dans le traitement…", newline, "Ajout des
            // UM…", newline, then the original text.
            try {
                AppelDllGenrha(sFicSortie);

                Creer_lst_dif();
            }
            catch (Exception ex) {
                throw new OException("Appel au moteur d'anonymisation" + Environment.NewLine + ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Appelle la DLL GENRHA qui effectue l'anonymisation
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppelDllGenrha(string sFichierSortie) {
            try {
                // Dots are stripped from the version, so "2.1.3" becomes "213".
                string sNoVer = _OConfCurr.RenvoiVersionLogiciel().Replace(".", "");

                // Return values -1 and 1 become exceptions. Any other value, 0 included, is
                // treated as success and triggers the RHA rewrite. The quarter is passed in the
                // month position.
                switch (CommunAgrafSSR.AppelDllExternes.goGenrha(_sFicRHSEnt, _sParametres, _sTrimestre, _sAnnee, _sTypTt, sNoVer.Replace(".", ""), _OConfCurr.sDirWks, _OConfCurr.sDirTab)) {
                    case -1:
                        throw new Exception("Problème d'ouverture de fichier d'entrée");
                    case 1:
                        throw new Exception("Format incorrect");
                    default:
                        AjouterUm();
                        break;

                }
            }
            catch (Exception ex) {
                throw new OException("Problème dans le traitement des fichiers RSS-groupés" + Environment.NewLine + ex.Message, ex.InnerException);
            }

        }
        /// <summary>
        /// permet d'ajouter l'um dans les fichiers rha
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AjouterUm() {

            // Reads the copied RHS file and the RHA file in lockstep, pairing the nth RHA line
            // with the nth RHS line. Each RHA line is written with unit fields spliced in to
            // <rha>.tmp.txt, which then replaces the RHA file.
            StreamReader srRHA = null;
            StreamReader srRHSTrt = null;
            StreamWriter swRHT = null;

            try {
                srRHA = new StreamReader(sFicRHA, Encoding.Default);
                int iOffsetNumSejourRHA = 39;
                int iLongNumSejRHA = 13;
                int iOffsetJour = 85;
                int iLongSej = 9;
                srRHSTrt = new StreamReader(_sFicRHSEnt, Encoding.Default);
                int iOffUM = 128;
                int iOffAnnee = 117;
                int iLongUMannee = 4;
                swRHT = new StreamWriter(sFicRHA + ".tmp.txt", false, Encoding.Default);
                string sLigneRHS = string.Empty;
                string sLigneRHA = string.Empty;

                while ((sLigneRHS = srRHSTrt.ReadLine()) != null) {
                    // The unit code is RHS characters 128–131 and the year is 117–120; a line
                    // shorter than 132 characters makes Substring throw.
                    string UM = sLigneRHS.Substring(iOffUM, iLongUMannee);
                    string Annee = sLigneRHS.Substring(iOffAnnee, iLongUMannee);

                    // A unit whose year is "9999" matches any year. When nothing matches, Find
                    // returns null and reading oUM.Autorisation throws NullReferenceException,
                    // which the catch wraps.
                    traitement.GestionUM.UM oUM = _lstUM.Find(p => p.CodeUM == UM && (p.Annee == "9999" || p.Annee == Annee));

                    // If the RHA file has fewer lines, ReadLine returns null and Substring throws.
                    // RHA lines beyond the RHS line count are dropped from the output.
                    sLigneRHA = srRHA.ReadLine();
                    // Keeps RHA characters 0–38. The 13 characters at 39–51 are replaced by a
                    // 3-wide Autorisation, a 1-wide TypeHosp and 9 blanks. It keeps the 33
                    // characters at 52–84, puts a 9-wide FinessGeographique in place of 85–93,
                    // then keeps everything from 94 on. PadLeft only pads, so a longer value
                    // lengthens the line and shifts every later field.
                    swRHT.WriteLine("{0}{1}{2}{3}{4}{5}{6}",
                        sLigneRHA.Substring(0, iOffsetNumSejourRHA),
                        oUM.Autorisation.PadLeft(3, ' '),
                        oUM.TypeHosp.PadLeft(1, ' '),
                        string.Empty.PadLeft(9),
                        sLigneRHA.Substring(iOffsetNumSejourRHA + iLongNumSejRHA, 33),
                        oUM.FinessGeographique.PadLeft(9, ' '),
                        sLigneRHA.Substring(iOffsetJour + iLongSej));

                }

                // Closing here flushes the temporary file before it is copied below. Closing again
                // in finally has no effect beyond nulling the references.
                swRHT.Close();
                srRHA.Close();
                srRHSTrt.Close();
            }
            catch (Exception ex) {
                throw new OException("Ajout des UM dans le fichier RHA" + Environment.NewLine + ex.Message, ex);
            }
            finally {
                if (srRHA != null) {
                    srRHA.Close();
                    srRHA = null;
                }

                if (srRHSTrt != null) {
                    srRHSTrt.Close();
                    srRHSTrt = null;
                }

                if (swRHT != null) {
                    swRHT.Close();
                    swRHT = null;
                }
            }
            // The temporary file replaces the RHA file only after all streams are closed, and
            // only when every line was written.
            System.IO.File.Copy(sFicRHA + ".tmp.txt", sFicRHA, true);
            // Removes the temporary file once its content has replaced the RHA file.
            File.Delete(sFicRHA + ".tmp.txt");


        }

        /// <summary>
        /// Crée un fichier log à partir du .dif
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Creer_lst_dif() {
            // Opened before the try, so a missing .dif throws FileNotFoundException straight up to
            // AnoRHS rather than through this method's catch.
            StreamReader srLogDIff = new StreamReader(_FicDif, Encoding.Default);
            StreamWriter swLogDIff = null;

            string sFic = string.Empty;

            try {
                // Overwrites any earlier report. The header describes the fixed-width fields of
                // each .dif line, and the .dif lines are then copied over verbatim.
                swLogDIff = new StreamWriter(sLogDIFF, false, Encoding.Default);
                swLogDIff.WriteLine("------------------------------------------------------------------------");
                swLogDIff.WriteLine("\t\t\tDIFFERENCE DE GROUPAGE ");
                swLogDIff.WriteLine();
                swLogDIff.WriteLine("  Date du traitement: {0}", DateTime.Now.ToString());
                swLogDIff.WriteLine();
                swLogDIff.WriteLine("- Numéro de séjour SSR                  (7 car)");
                swLogDIff.WriteLine("- Numéro de semaine du séjour           (2 car)");
                swLogDIff.WriteLine("- Année du séjour                       (4 car)");
                swLogDIff.WriteLine("- Groupage établissement: GMD: n° CMC   (2 car)");
                swLogDIff.WriteLine("- Groupage établissement: GMD: Code     (3 car)");
                swLogDIff.WriteLine("- Groupage établissement: code retour   (2 car)");
                swLogDIff.WriteLine("- Groupage GENRHA: GMD: n° CMC          (2 car)");
                swLogDIff.WriteLine("- Groupage GENRHA: GMD: Code            (3 car)");
                swLogDIff.WriteLine("- Groupage GENRHA: code retour          (2 car)");
                swLogDIff.WriteLine();
                swLogDIff.WriteLine("------------------------------------------------------------------------");
                swLogDIff.WriteLine();

                while ((sFic = srLogDIff.ReadLine()) != null) {
                    swLogDIff.WriteLine(sFic);
                }
            }
            catch {
                // Any error while writing is replaced by this generic message, with no inner
                // exception attached.
                throw new Exception("ProblÃ¨me dans l'écriture du rapport" + Environment.NewLine);
            }
            finally {
                srLogDIff.Close();
                if (swLogDIff != null)
                    swLogDIff.Close();
                sFic = null;
            }
        }

        /// <summary>
        /// Nettoie les fichiers présents dans le dossier de Wks
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Nettoyage() {
            // Removes only the .dif and .ssrha.tmp files; this method leaves the other work files
            // in place.
            if (File.Exists(_FicDif))
                File.Delete(_FicDif);

            if (File.Exists(_FicSSRHATmp))
                File.Delete(_FicSSRHATmp);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose() {
            // Only the string fields are cleared; the configuration and unit list references are
            // kept.
            _sAnnee = null;
            _sFicRHSEnt = null;
            _sFiness = null;
            _sParametres = null;
            _sTrimestre = null;
            _sTypTt = null;
        }
        #endregion
    }
}
