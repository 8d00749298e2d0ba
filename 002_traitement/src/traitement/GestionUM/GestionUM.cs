/*
 * Reads fixed-width UM lines from a text file into UM objects, adds placeholder entries for
 * reference UM codes that are absent, checks the other entries against authorisation, UM code,
 * FinessGeographique and TypeHosp rules, and writes two log files. OCtrlUM holds the shared state:
 * the working list, the reference lists, and each entry's TypeErr. In TypeErr, 0 means no error is
 * recorded; CtrlDonneesUM writes the code of the first rule that fails. lstAutorRef and
 * lstFinessRef must be set before CtrlDonneesUM, and both log paths before CreationLog.
 * Placeholders carry a nonzero code from the start, so CtrlDonneesUM skips them whether
 * ExhaustiviteUM runs before or after it. CreationLog then reads the final codes, and AfficheLog
 * opens the operations log.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;

namespace traitement
{
    namespace GestionUM
    {
        /// <summary>
        /// Classe de gestion des informations propres à l'UM
        /// </summary>
        public partial class UM
        {
            /// <summary>
            /// Zero, set by the constructor, marks an entry with no error recorded yet.
            /// CtrlDonneesUM examines only such entries and writes at most one code into each.
            /// CreationLog logs an entry only when this value matches one of the five error cases
            /// it switches on.
            /// </summary>
            private int _TypeErr;
            /// <summary>
            /// The key that CtrlUMManquantes and CtrlDonneesUM compare against reference codes, by
            /// exact case-sensitive string equality.
            /// </summary>
            private string _CodeUM;
            private string _Autorisation;
            private string _TypeHosp;
            /// <summary>
            /// The start and end fields are stored as read; none of the checks in OCtrlUM read
            /// them.
            /// </summary>
            private string _Debut;
            private string _Fin;
            private string _FinessGeographique;

            /// <summary>
            /// Starts every string empty rather than null, so the getters of a placeholder built by
            /// CtrlUMManquantes, which sets only CodeUM and TypeErr, never return null.
            /// </summary>
            public UM()
            {
                _TypeErr = 0;
                _CodeUM = string.Empty;
                _Autorisation = string.Empty;
                _TypeHosp = string.Empty;
                _Debut = string.Empty;
                _Fin = string.Empty;
                _FinessGeographique = string.Empty;
            }

            /// <summary>
            /// Unlike the string properties, it has no range check; any int can be stored, and the
            /// value alone decides which log line, if any, CreationLog writes.
            /// </summary>
            public int TypeErr
            {
                get
                {
                    return _TypeErr;
                }
                set
                {
                    _TypeErr = value;
                }
            }

            public string CodeUM
            {
                get
                {
                    return _CodeUM;
                }
                set
                {
                    // Every setter below rejects a null or wrong-length value. The lengths match
                    // the fixed-width import layout: code 1, authorisation 6, type 2, dates 6
                    // each.
                    if (value == null || value.Length != 1)
                        throw new Exception("UM.CodeUM : Formatage non conforme.");
                    _CodeUM = value;
                }
            }

            public string Autorisation
            {
                get
                {
                    return _Autorisation;
                }
                set
                {
                    if (value == null || value.Length != 6)
                        throw new Exception("UM.Autorisation : Formatage non conforme.");
                    _Autorisation = value;
                }
            }

            public string TypeHosp
            {
                get
                {
                    return _TypeHosp;
                }
                set
                {
                    if (value == null || value.Length != 2)
                        throw new Exception("UM.TypeHosp : Formatage non conforme.");
                    _TypeHosp = value;
                }
            }

            public string DateDebut
            {
                get
                {
                    return _Debut;
                }
                set
                {
                    if (value == null || value.Length != 6)
                        throw new Exception("UM.Debut : Formatage non conforme.");
                    _Debut = value;
                }
            }

            public string DateFin
            {
                get
                {
                    return _Fin;
                }
                set
                {
                    if (value == null || value.Length != 6)
                        throw new Exception("UM.Fin : Formatage non conforme.");
                    _Fin = value;
                }
            }

            public string FinessGeographique
            {
                get
                {
                    return _FinessGeographique;
                }
                set
                {
                    // Padding only lengthens, so this accepts any string of up to 9 characters and
                    // also longer ones; a length over 9 is never rejected. The value is stored
                    // unpadded.
                    if (value == null || value.PadLeft(9, '0').Length != 9)
                        throw new Exception("UM.FindeGeographique : Formatage non conforme.");
                    // Because the value is stored unpadded, a short value such as "1234" stays
                    // four characters, so it can neither match a nine-character reference Finess
                    // nor equal "000000000" in CtrlDonneesUM. ImportDonneesUM always passes
                    // exactly nine characters.
                    _FinessGeographique = value;
                }
            }

            /// <summary>
            /// True for null-free input only if every character has a numeric value.
            /// Example: "12A" gives -1 and fails, "123" gives 1 and passes. An empty string makes
            /// Min throw, which is caught and returns false.
            /// </summary>
            protected static bool TestEntierPositif(string UM, string sNomChamp)
            {
                try
                {
                    if (UM == null)
                        return false;
                    try
                    {
                        int[] iVerif = new int[UM.Length];
                        // Char.GetNumericValue returns -1 for a character with no numeric value,
                        // and the int cast keeps it. A fractional value such as that of '½' (0.5)
                        // truncates to 0 and passes.
                        iVerif = UM.ToCharArray().Select(c => (int)Char.GetNumericValue(c)).ToArray();
                        return iVerif.Min() >= 0;
                    }
                    catch
                    {
                        return false;
                    }
                }
                catch (System.Exception monExeption)
                {
                    throw new Exception("UM.TestEntierPositif()" + Environment.NewLine + monExeption.Message);
                }
            }
            /// <summary>
            /// Méthode vérifiant les données obligatoires pour une ligne de données
            /// </summary>
            /// <param name="UM"></param>
            /// <param name="sNomChamp"></param>
            /// <param name="nombre"></param>
            /// <returns></returns>
            protected static bool TestNombreObligatoire(string UM, string sNomChamp, int nombre)
            {
                try
                {
                    if (UM == null)
                        return false;

                    // Exact-length test: with nombre 6, "123456" passes while "12345" and
                    // "1234567" both fail.
                    if (UM.Length != nombre)
                        return false;
                    return true;
                }
                catch (System.Exception monExeption)
                {
                    throw new Exception("UM.TestNombreObligatoire()" + Environment.NewLine + monExeption.Message);
                }
            }
            /// <summary>
            /// Méthode vérifiant les données obligatoires pour une entrée
            /// </summary>
            /// <param name="UM"></param>
            /// <param name="sNomChamp"></param>
            /// <param name="nombre"></param>
            /// <returns></returns>
            protected static bool TestNombreInferieur(string UM, string sNomChamp, int nombre)
            {
                try
                {
                    if (UM == null)
                        return false;

                    // Upper bound only: with nombre 9, an empty string passes and a ten-character
                    // string fails.
                    if (UM.Length > nombre)
                        return false;
                    return true;
                }
                catch (System.Exception monExeption)
                {
                    throw new Exception("UM.TestNombreInferieur()" + Environment.NewLine + monExeption.Message);
                }
            }
        }
        /// <summary>
        /// Classe gérant les autorisations médicales et leurs spécificités
        /// </summary>
        public class AutorMed
        {
            /// <summary>
            /// CtrlDonneesUM matches this number against UM.Autorisation by exact string equality.
            /// Because UM.Autorisation is always six characters, a reference number shorter than
            /// six characters can never match.
            /// </summary>
            protected string _Numero;
            protected string _DateDebut;
            protected string _DateFin;
            protected string _CodeUM;
            protected string _TypePrestationMEDECINS;
            protected string _OrigineFinancement;

            public const int SIZE = 22;

            public string Numero
            {
                get
                {
                    return _Numero;
                }
                set
                {
                    // Accepts up to 6 characters here, though Parse always supplies exactly 6.
                    // Throws ArgumentNullException even when the value is only too long.
                    if (value == null || value.Length > 6)
                        throw new ArgumentNullException("AutorMed.Autorisation : Contenu nul.");
                    _Numero = value;
                }
            }

            public string DateDebut
            {
                get
                {
                    return _DateDebut;
                }
                set
                {
                    // Only the length is checked; the six characters are not tested as digits or
                    // as a valid date.
                    if (value == null || value.Length != 6)
                        throw new ArgumentNullException("AutorMed.Debut : Contenu nul.");
                    _DateDebut = value;
                }
            }

            public string DateFin
            {
                get
                {
                    return _DateFin;
                }
                set
                {
                    if (value == null || value.Length != 6)
                        throw new ArgumentNullException("AutorMed.Fin : Contenu nul.");
                    _DateFin = value;
                }
            }

            /// <summary>
            /// Reads characters 0-5, 6-11 and 12-17; a line shorter than 18 characters throws. The
            /// other fields are never set here.
            /// </summary>
            public static AutorMed Parse(string sLine)
            {
                try
                {
                    AutorMed AutCurr = new AutorMed();
                    // Substring throws on a line shorter than its range and on a null line. Both
                    // errors reach the catch below, which keeps only the inner message.
                    AutCurr.Numero = sLine.Substring(0, 6);
                    AutCurr.DateDebut = sLine.Substring(6, 6);
                    AutCurr.DateFin = sLine.Substring(12, 6);
                    return AutCurr;
                }
                catch (Exception monExeption)
                {
                    throw new Exception("UM.Parse()" + Environment.NewLine + monExeption.Message);
                }
            }
        }

        /// <summary>
        /// Classe de gestion du controle et du traitement des autorisations médicales
        /// </summary>
        public class OCtrlUM
        {
            /// <summary>
            /// ImportDonneesUM fills whichever list it is given. This list therefore holds imported
            /// rows only if the caller passes lstUM to it or assigns the filled list through lstUM.
            /// Later steps walk the list in insertion order, so log lines follow file order, with
            /// placeholders after the imported rows.
            /// </summary>
            protected List<UM> _lstUM;
            protected List<UM> _lstUMRef;
            /// <summary>
            /// Stays null until lstAutorRef is set. CtrlDonneesUM calls Find on it as soon as it
            /// meets an entry with TypeErr 0, so calling it earlier throws, and that exception is
            /// rewrapped.
            /// </summary>
            protected List<traitement.GestionUM.AutorMed> _lstAutorisationRef;
            /// <summary>
            /// Stays null until lstFinessRef is set. It is only used for entries that passed the
            /// authorisation and UM code checks, so a run where every entry fails earlier never
            /// touches it.
            /// </summary>
            protected List<ControlFiness.CtrlFiness> _lstFinessRef;
            /// <summary>
            /// Path of the log that receives the detail lines written by LigneLog, followed by the
            /// summary block. CreationLog refuses to run while this path is empty.
            /// </summary>
            protected string _sFicLogSvg;
            /// <summary>
            /// Path of the operations log. It gets detail lines only, but unlike the first log it
            /// also includes missing-UM placeholders; AfficheLog opens this file.
            /// </summary>
            protected string _sFicLogExploit;

            /// <summary>
            /// Constructeur de la classe traitement.GestionUM.OCtrlUM
            /// </summary>
            public OCtrlUM()
            {
                _lstUM = new List<UM>();
                _lstUMRef = null;
                _lstAutorisationRef = null;
                _lstFinessRef = null;
                _sFicLogSvg = string.Empty;
                _sFicLogExploit = string.Empty;
            }

            public string sLogCtrlUM
            {
                get
                {
                    return _sFicLogSvg;
                }
                set
                {
                    _sFicLogSvg = value;
                }
            }

            public string sLogCtrlUMEXPLOIT
            {
                get
                {
                    return _sFicLogExploit;
                }
                set
                {
                    _sFicLogExploit = value;
                }
            }

            /// <summary>
            /// Assigning a new list discards any placeholders or error codes held in the previous
            /// one. A null list makes CtrlUMManquantes, CtrlDonneesUM and CreationLog throw when
            /// they reach it.
            /// </summary>
            public List<UM> lstUM
            {
                get
                {
                    return _lstUM;
                }
                set
                {
                    _lstUM = value;
                }
            }

            /// <summary>
            /// Created empty on first read; nothing in this class fills it.
            /// </summary>
            public List<UM> lstUMRef
            {
                get
                {
                    if (_lstUMRef == null)
                        _lstUMRef = new List<UM>();
                    return _lstUMRef;
                }
            }


            /// <summary>
            /// Write-only. The list is kept by reference, so entries the caller adds to it
            /// afterwards are still seen by CtrlDonneesUM.
            /// </summary>
            public List<AutorMed> lstAutorRef
            {
                set
                {
                    if (value == null)
                        throw new Exception("OCtrlUM.lstAutorRef : valeur nulle");
                    _lstAutorisationRef = value;
                }
            }

            public List<ControlFiness.CtrlFiness> lstFinessRef
            {
                set
                {
                    if (value == null)
                        throw new Exception("OCtrlUM.lstFinessRef : valeur nulle");
                    _lstFinessRef = value;
                }
            }

            /// <summary>
            /// Méthode d'import des données pour les UM
            /// Les données sont intégrées au niveau de la liste UM
            /// </summary>
            /// <param name="lstParam"></param>
            /// <param name="sFic"></param>
            public void ImportDonneesUM(List<UM> lstParam, string sFic)
            {
                StreamReader sr = null;
                // Counts lines read, starting at 1. The test below skips the line where it is
                // still 1, so the first line of the file is treated as a header and never parsed.
                int iNbInsert = 1;
                try
                {
                    // A missing file throws before any reader is opened; the catch below wraps the
                    // message with the method name.
                    if (!File.Exists(sFic))
                        throw new Exception("OCtrlUM.ImportUM() : fichier inexistant");
                    UM UMCurr = null;
                    string sLine = string.Empty;
                    // Encoding.Default decodes non-ASCII characters with the platform's default
                    // encoding rather than one fixed by the file.
                    sr = new StreamReader(sFic, Encoding.Default);
                    while ((sLine = sr.ReadLine()) != null)
                    {
                        if (iNbInsert != 1)
                        {
                            UMCurr = new UM();
                            // Offsets: code at 0, authorisation 1-6, TypeHosp 7-8, start 9-14, end
                            // 15-20, FinessGeographique 21-29. Each data line therefore needs at
                            // least 30 characters; a shorter one, or a field rejected by a setter,
                            // aborts the whole import.
                            UMCurr.CodeUM = sLine.Substring(0, 1);
                            UMCurr.Autorisation = sLine.Substring(1, 6);
                            UMCurr.TypeHosp = sLine.Substring(7, 2);
                            UMCurr.DateDebut = sLine.Substring(9, 6);
                            UMCurr.DateFin = sLine.Substring(15, 6);
                            UMCurr.FinessGeographique = sLine.Substring(21, 9);
                            // Rows added before a failing line stay in lstParam, since nothing is
                            // removed before the exception is rethrown.
                            lstParam.Add(UMCurr);
                        }
                        // Incremented for every line, including the header: a file with one header
                        // and two data lines leaves it at 4.
                        iNbInsert++;
                    }
                }
                catch (System.Exception monExeption)
                {
                    throw new Exception("OCtrlUM.ImportUM()" + Environment.NewLine + monExeption.Message);
                }
                finally
                {
                    // Closes the reader whether the loop finished or threw, releasing the file
                    // handle.
                    if (sr != null)
                        sr.Close();
                    sr = null;
                }
            }

            /// <summary>
            /// Méthode qui vérifie pour l'ensemble des lignes contenu dans la liste UM
            /// </summary>
            public void ExhaustiviteUM()
            {
                try
                {
                    // One call per group. A code listed in more than one group gets only one
                    // placeholder, because the later search finds the entry added by the earlier
                    // call.
                    CtrlUMManquantes((int)UMRef.TypeUM.UMCHIRURGIE, "CHIRURGIE");
                    CtrlUMManquantes((int)UMRef.TypeUM.UMMED, "MEDECINE");
                    CtrlUMManquantes((int)UMRef.TypeUM.UMOBST, "OBSTETRIQUE");
                    CtrlUMManquantes((int)UMRef.TypeUM.UMORT, "ORTHOPEDIE-TRAUMATOLOGIE");
                }
                catch (System.Exception monExeption)
                {
                    throw new Exception("UM.ExhaustiviteUM()" + Environment.NewLine + monExeption.Message);
                }
            }

            /// <summary>
            /// méthode permettant de vérifier l'existence en fonction du type d'UM des différentes entitées
            /// </summary>
            /// <param name="iTypeUMCurr"></param>
            /// <param name="sTypeUMCurr"></param>
            private void CtrlUMManquantes(int iTypeUMCurr, string sTypeUMCurr)
            {
                try
                {
                    UM Umcurr = null;
                    UMRef UMRefCurr = new UMRef();
                    UMRefCurr.sTypeUM = sTypeUMCurr;
                    // Indexes UMS by the enum value, so the enum order must match the order of the
                    // groups in UMS.
                    UMRefCurr.Tab = UMRef.UMS[iTypeUMCurr];
                    // Each reference code is searched for in _lstUM by exact equality. A code
                    // already present is left untouched, whatever its TypeErr.
                    foreach (string sUM in UMRefCurr.Tab)
                    {

                        Umcurr = _lstUM.Find(delegate(UM h)
                        {
                            return h.CodeUM == sUM;
                        }
                        );

                        if (Umcurr == null)
                        {
                            Umcurr = new UM();
                            // The CodeUM setter demands exactly one character, so a reference code
                            // of any other length throws here. That stops this group and every
                            // group after it in ExhaustiviteUM.
                            Umcurr.CodeUM = sUM;
                            // TypeErreur.TYPEERR_MATANQ is the missing-unit error; these
                            // entries skip CtrlDonneesUM because it checks only TypeErr 0.
                            Umcurr.TypeErr = (int)UMRef.TypeErreur.TYPEERR_MATANQ;
                            // Adding to _lstUM inside this loop is allowed because the loop
                            // enumerates Tab, not _lstUM.
                            _lstUM.Add(Umcurr);
                        }
                    }
                }
                catch (System.Exception monExeption)
                {
                    throw new Exception("UM.CtrlUMManquantes()" + Environment.NewLine + monExeption.Message);
                }
            }

            /// <summary>
            /// Méthode vérifiant les données recueillis sur les UM
            /// </summary>
            public void CtrlDonneesUM()
            {
                try
                {
                    // Reads through the lstUM property, which is the same list as _lstUM. Only
                    // TypeErr changes during the loop; no entry is added or removed.
                    foreach (UM UMCurr in lstUM)
                    {
                        // Only entries still at 0 are checked, so a second run leaves flagged
                        // entries as they are, and placeholders keep their missing-UM code.
                        if (UMCurr.TypeErr == 0)
                        {
                            // The checks run in a fixed order: authorisation, UM code,
                            // FinessGeographique, then TypeHosp. The first one that fails sets the
                            // code, so an entry failing both the authorisation and the TypeHosp
                            // check is logged as AU only.
                            if (_lstAutorisationRef.Find(delegate(AutorMed h)
                            {
                                return h.Numero == UMCurr.Autorisation;
                            }
                            ) == null)
                            {
                                UMCurr.TypeErr = (int)UMRef.TypeErreur.TYPEERR_AU;
                            }
                            else if (UMRef.ListeUM.Find(h => h == UMCurr.CodeUM) == null)
                            {
                                UMCurr.TypeErr = (int)UMRef.TypeErreur.TYPEERR_ID;
                            }
                            else if (UMCurr.FinessGeographique == "000000000" || _lstFinessRef.Where(delegate(ControlFiness.CtrlFiness h)
                            {
                                return h.Ssr == "O";
                            }).ToList().Find(delegate(ControlFiness.CtrlFiness h)
                            {
                                return h.Finess == UMCurr.FinessGeographique;
                            }
                            ) == null)
                            {
                                UMCurr.TypeErr = (int)UMRef.TypeErreur.TYPEERR_FG;
                            }
                            else if (UMCurr.TypeHosp != "35" && UMCurr.TypeHosp != "36" && UMCurr.TypeHosp != "37" && UMCurr.TypeHosp != "38" && UMCurr.TypeHosp != "39")
                            {
                                UMCurr.TypeErr = (int)UMRef.TypeErreur.TYPEERR_TH;
                            }
                        }
                    }
                }
                catch (System.Exception monExeption)
                {
                    throw new Exception("UM.CtrlUMManquantes()" + Environment.NewLine + monExeption.Message);
                }
            }
            
            #region Gestion des Logs
            
            /// <summary>
            /// Méthode de création des logs correspondant au controle des UM
            /// </summary>
            public void CreationLog()
            {
                StreamWriter sw = null;
                StreamWriter swExploit = null;
                int iNbErrMAT = 0;
                int iNbErrFG = 0;
                int iNbErrAU = 0;
                int iNbErrID = 0;
                int iNbErrTH = 0;
                // iTotNbErr counts entries matching one of the five cases below. iTotLigne counts
                // every entry of _lstUM, including error-free ones and placeholders.
                int iTotNbErr = 0;
                int iTotLigne = 0;

                try
                {
                    // Both paths are checked before anything is deleted, so a missing path leaves
                    // existing log files untouched.
                    if (_sFicLogSvg == string.Empty)
                        throw new Exception("Fichier de log manquant");
                    if (_sFicLogExploit == string.Empty)
                        throw new Exception("Fichier de log exploit manquant");
                    // Existing logs are deleted before writing, so each run replaces them.
                    if (File.Exists(_sFicLogSvg))
                        File.Delete(_sFicLogSvg);
                    if (File.Exists(_sFicLogExploit))
                        File.Delete(_sFicLogExploit);
                    UM UmCurr = null;
                    sw = new StreamWriter(_sFicLogSvg, false, Encoding.Default);
                    swExploit = new StreamWriter(_sFicLogExploit, false, Encoding.Default);
                    foreach (UM UMTmp in _lstUM)
                    {
                        //Création de la ligne de log
                        iTotLigne++;
                        // Reset for each entry, so an entry whose TypeErr matches no case, such as
                        // 0, is neither logged nor counted as an error.
                        UmCurr = null;
                        switch (UMTmp.TypeErr)
                        {
                            // Missing-UM entries go only to the operations log. The first log's
                            // detail lines cover only the four check errors, while its summary
                            // still counts them under Te.
                            case (int)UMRef.TypeErreur.TYPEERR_MATANQ:
                                UmCurr = UMTmp;
                                LigneLogExploit(UmCurr, ref swExploit);
                                iNbErrMAT++;
                                break;
                            case (int)UMRef.TypeErreur.TYPEERR_FG:
                                UmCurr = UMTmp;
                                LigneLog(UmCurr, ref sw);
                                LigneLogExploit(UmCurr, ref swExploit);
                                iNbErrFG++;
                                break;
                            case (int)UMRef.TypeErreur.TYPEERR_AU:
                                UmCurr = UMTmp;
                                LigneLog(UmCurr, ref sw);
                                LigneLogExploit(UmCurr, ref swExploit);
                                iNbErrAU++;
                                break;
                            case (int)UMRef.TypeErreur.TYPEERR_ID:
                                UmCurr = UMTmp;
                                LigneLog(UmCurr, ref sw);
                                LigneLogExploit(UmCurr, ref swExploit);
                                iNbErrID++;
                                break;
                            case (int)UMRef.TypeErreur.TYPEERR_TH:
                                UmCurr = UMTmp;
                                LigneLog(UmCurr, ref sw);
                                LigneLogExploit(UmCurr, ref swExploit);
                                iNbErrTH++;
                                break;
                        }
                        // Example: 10 entries with 2 FG, 1 TH and one placeholder give iTotLigne
                        // 10 and iTotNbErr 4, printed with Te 1, FG 2 and TH 1.
                        if (UmCurr != null)
                            iTotNbErr++;
                    }

                    // Written after the loop, so the summary block comes at the end of the first
                    // log, after its detail lines.
                    CreationPageDeGarde(iTotNbErr, iTotLigne, iNbErrMAT, iNbErrFG, iNbErrAU, iNbErrID, iNbErrTH, ref sw);
                }
                catch (System.Exception monExeption)
                {
                    throw new Exception("UM.CreationLog()" + Environment.NewLine + monExeption.Message);
                }
                finally
                {
                    // Both writers are closed even after an exception, so lines written before the
                    // failure are flushed to disk.
                    if (sw != null)
                        sw.Close();
                    if (swExploit != null)
                        swExploit.Close();
                    sw = null;
                    swExploit = null;
                }
            }
            /// <summary>
            /// Méthode créant la page de garde des logs correspondant au controle des UM
            /// </summary>
            /// <param name="iTotErr"></param>
            /// <param name="iTotLigne"></param>
            /// <param name="iNbErrMAT"></param>
            /// <param name="iNbErrFG"></param>
            /// <param name="iNbErrAU"></param>
            /// <param name="iNbErrID"></param>
            /// <param name="iNbErrTH"></param>
            /// <param name="sw"></param>
            private static void CreationPageDeGarde(int iTotErr, int iTotLigne, int iNbErrMAT, int iNbErrFG, int iNbErrAU, int iNbErrID, int iNbErrTH, ref StreamWriter sw)
            {
                // The labels Te, FG, AU, ID and TH are the same suffixes LigneLogExploit puts at
                // the end of each detail line, which ties each count to its lines.
                sw.WriteLine("------------------------------------------------------------------------");
                sw.WriteLine("                                       CONTROLE DES UM");
                sw.WriteLine("Nb de Lignes controlées " + iTotLigne);
                sw.WriteLine("Nb de lignes en erreur " + iTotErr);
                sw.WriteLine("Te = " + iNbErrMAT);
                sw.WriteLine("FG = " + iNbErrFG);
                sw.WriteLine("AU = " + iNbErrAU);
                sw.WriteLine("ID = " + iNbErrID);
                sw.WriteLine("TH = " + iNbErrTH);
                sw.WriteLine("------------------------------------------------------------------------");
            }
            /// <summary>
            /// méthode permettant de créer une ligne de log pour la visualisation des objets du type UM
            /// </summary>
            /// <param name="UMCurr"></param>
            /// <param name="sw"></param>
            private void LigneLog(UM UMCurr, ref StreamWriter sw)
            {
                // Reuses the operations-log format, so for the four error types written to both
                // logs the lines are identical.
                LigneLogExploit(UMCurr, ref sw);
            }
            /// <summary>
            /// méthode permettant de créer une ligne de log pour l'exploitation des fichiers issus de l'édition de la session
            /// </summary>
            /// <param name="UMCurr"></param>
            /// <param name="sw"></param>
            private void LigneLogExploit(UM UMCurr, ref StreamWriter sw)
            {
                // An entry whose TypeErr matches none of these cases writes nothing; CreationLog
                // passes only entries carrying one of the five codes.
                switch (UMCurr.TypeErr)
                {
                    case (int)UMRef.TypeErreur.TYPEERR_MATANQ:
                        // Shows only the code, since a placeholder carries nothing else read from
                        // a file.
                        sw.WriteLine("UM: Identification Manquante\t\t" + UMCurr.CodeUM + ".....................................Te");
                        break;
                    case (int)UMRef.TypeErreur.TYPEERR_FG:
                        sw.WriteLine("UM:" + UMCurr.CodeUM + "\t\t" + "FG: " + UMCurr.FinessGeographique + ".....................................FG");
                        break;
                    case (int)UMRef.TypeErreur.TYPEERR_AU:
                        sw.WriteLine("UM:" + UMCurr.CodeUM + "\t\t" + "Autorisation: " + UMCurr.Autorisation + ".....................................AU");
                        break;
                    case (int)UMRef.TypeErreur.TYPEERR_ID:
                        sw.WriteLine("UM:" + UMCurr.CodeUM + ".....................................ID");
                        break;
                    case (int)UMRef.TypeErreur.TYPEERR_TH:
                        sw.WriteLine("UM:" + UMCurr.CodeUM + "\t\t" + "TH: " + UMCurr.TypeHosp + ".....................................TH");
                        break;
                }

            }


            #endregion

            /// <summary>
            /// Affichage gérée du fichier des logs créé à cet effet
            /// </summary>
            public void AfficheLog()
            {
                // Run after CreationLog. With an empty path or a file that does not exist,
                // Process.Start throws, and the error is rewrapped below.
                try
                {
                    // Opens the operations log with the program associated with its extension.
                    System.Diagnostics.Process.Start(this._sFicLogExploit);
                }
                catch (System.Exception monException)
                {
                    throw new Exception("UM.AfficheLog()" + Environment.NewLine + monException.Message);
                }
            }

        }
    }
}
