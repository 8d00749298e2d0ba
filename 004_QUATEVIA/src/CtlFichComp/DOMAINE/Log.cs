/*
 * Writes two report files for a checked FICHCOMP file, using state the caller sets beforehand
 * through the properties: identifying values, the two output paths, the error list and two
 * counters. GenereLog writes the general report first, then the detailed one. The general report
 * gives a processing header, the number of records read, the number of records in error and one
 * count per known error code. The detailed report is a semicolon-separated line per record that
 * lists its error codes. Both reports read the same error list, which must be set before GenereLog
 * is called, and any failure is wrapped into one exception that carries a report heading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CtlFichComp.COMMUN;
using System.IO;
using QUATEVIA.API.PP.SSR.CtlFichComp;

namespace CtlFichComp.DOMAINE
{
    /// <summary>
    /// Classe permettant de logger les erreurs
    /// </summary>
    public class Log
    {
        #region Attributs privés
        private string _sFiness = String.Empty;
        /// <summary>
        /// Written in the detailed report left-padded with zeros to two digits, so 3 prints as 03.
        /// It stays 0 if never set, which prints 00.
        /// </summary>
        private Int32 _iPeriode;
        private String _sAnnee = String.Empty;
        /// <summary>
        /// Shown only in the general report title; if never set it is null, which String.Format
        /// prints as nothing.
        /// </summary>
        private String _sNomTYP;
        /// <summary>
        /// Output paths for the two reports; a null or empty path makes the StreamWriter
        /// constructor throw, and GenereLog wraps that exception.
        /// </summary>
        private String _sNomLogGeneral = String.Empty;
        private String _sNomLogDetaille = String.Empty;
        /// <summary>
        /// Null until the caller sets it. Effectif and LogDetaille both enumerate it, so it must be
        /// assigned before GenereLog.
        /// </summary>
        private List<ErreurFichComp> _OlstErr;
        /// <summary>
        /// Count of records too short to identify. These records have no entry in the error list,
        /// so this count is added to the error total and printed on its own line when above zero.
        /// </summary>
        private Int32 _iNbErrNonID;
        /// <summary>
        /// Printed as is as the number of records read; it is 0 if never set.
        /// </summary>
        private Int32 _iNbLues;

        #endregion

        #region Propriétés publiques
        /// <summary>
        /// évaluée depuis le 1er enregistrement du fichier
        /// </summary>
        public string sFiness
        {
            get
            {
                return _sFiness;
            }
            set
            {
                _sFiness = value;
            }
        }

        /// <summary>
        /// numéro de la période depuis le nom de fichier
        /// </summary>
        public Int32 iPeriode
        {
            get
            {
                return _iPeriode;
            }
            set
            {
                _iPeriode = value;
            }
        }

        /// <summary>
        /// année depuis le nom de fichier
        /// </summary>
        public String sAnnee
        {
            get
            {
                return _sAnnee;
            }
            set
            {
                _sAnnee = value;
            }
        }

        /// <summary>
        /// type de fichier SSR ou PSY
        /// </summary>
        public String sNomTYPfichier
        {
            get
            {
                return _sNomTYP;
            }
            set
            {
                _sNomTYP = value;
            }
        }

        /// <summary>
        /// nom du rapport général
        /// </summary>
        public String sNomLogGeneral
        {
            get
            {
                return _sNomLogGeneral;
            }
            set
            {
                _sNomLogGeneral = value;
            }
        }

        /// <summary>
        /// nom du rapport détaillé
        /// </summary>
        public String sNomLogDetaile
        {
            get
            {
                return _sNomLogDetaille;
            }
            set
            {
                _sNomLogDetaille = value;
            }
        }

        /// <summary>
        /// Liste d'erreur
        /// </summary>
        public List<ErreurFichComp> OLstErr
        {
            get
            {
                return _OlstErr;
            }
            set
            {
                _OlstErr = value;
            }
        }

        /// <summary>
        /// Nb éléments non identifiables
        /// </summary>
        public Int32 iNbErrNonID
        {
            // Write-only: only LogGeneral reads the backing field.
            set { _iNbErrNonID = value; }
        }

        /// <summary>
        /// Nb occurences cohérentes lues dans le fichier
        /// </summary>
        public Int32 iNbLues
        {
            set { _iNbLues = value; }
        }
        #endregion

        #region Méthodes publiques
        /// <summary>
        /// génére les logs
        /// </summary>
        public void GenereLog()
        {
            // LogGeneral runs before LogDetaille, so a failure while writing the general report
            // leaves the detailed report unwritten.
            try
            {
                LogGeneral();
                LogDetaille();
            }
            catch (Exception e)
            {
                // The new message puts the check name and a RAPPORTS heading above the original
                // message. The inner exception passed on is e's own inner exception, so e itself
                // is not attached.
                throw new Exception(
                    string.Format("{0}{1}RAPPORTS{1}{2}", "CONTROLES COMPLEMENTAIRES FICHCOMP", Environment.NewLine, e.Message),
                    e.InnerException
                    );
            }
        }

        private void LogGeneral()
        {
            // Opened with append set to false, so an existing report at this path is overwritten,
            // using the encoding given by Encoding.Default.
            using (StreamWriter srLog_General = new StreamWriter(_sNomLogGeneral, false, Encoding.Default))
            {
                try
                {
                    srLog_General.WriteLine("------------------------------------------------------------------------");
                    srLog_General.WriteLine("\t    CONTROLE DES DONNEES FICHCOMP de type {0}", _sNomTYP);
                    srLog_General.WriteLine();
                    // DateTime.Now.ToString() follows the current culture, so the date layout
                    // depends on the machine's settings.
                    srLog_General.WriteLine("  Date du traitement: {0}", DateTime.Now.ToString());
                    srLog_General.WriteLine("  Version           : {0}", OConfig.AssemblyVersion);
                    srLog_General.WriteLine("------------------------------------------------------------------------");
                    srLog_General.WriteLine();

                    // Only errors whose code is one of the ten FICHCOMP codes are counted here;
                    // entries with other codes still appear in the detailed report, which reads
                    // the full list.
                    List<ErreurFichComp> l_Effectif = Effectif();
                    srLog_General.WriteLine("NB D'ENREGISTREMENTS LUS                                                    : {0}", _iNbLues);
                    // A record counts once, by its line number, whatever its number of errors; the
                    // total adds the unidentifiable records, which have no entry in the list.
                    srLog_General.WriteLine("NB D'ENREGISTREMENTS EN ERREUR                                              : {0}", l_Effectif.Select(f => f.iNumLigne).Distinct().Count() + _iNbErrNonID);
                    // The DONT heading depends only on the filtered list, so when only
                    // unidentifiable records exist, the line below is printed without it.
                    if (l_Effectif.Count > 0)
                        srLog_General.WriteLine("DONT :");
                    if (_iNbErrNonID > 0)
                    {
                        srLog_General.WriteLine("   - [LONGUEUR INCORRECTE: RHS non identifiable]                            : {0}", _iNbErrNonID);
                        srLog_General.WriteLine("     {Enregistrement dont longueur inférieure inf à 54 caractères}");
                    }

                    /*Code Err F101*/
                    IEnumerable<ErreurFichComp> lstErreurs = from Errs in l_Effectif where Errs.sCode_Err == SSR_FICHCOMPCodesErreurs.PB_FINESS select Errs;
                    List<ErreurFichComp> lstErreursFinal = lstErreurs.ToList();
                    if (lstErreursFinal.Count > 0)
                        srLog_General.WriteLine("   - [F101 - FINESS INCORRECT]                                              : {0}", lstErreursFinal.Count);

                    /*Code Err F102*/
                    lstErreurs = from Errs in l_Effectif where Errs.sCode_Err == SSR_FICHCOMPCodesErreurs.PB_ADMIN_EXCLUS select Errs;
                    // The blocks for F102 to F110 repeat the same filter-and-count step, and a
                    // code line is written only when its count is above zero.
                    lstErreursFinal = lstErreurs.ToList();
                    if (lstErreursFinal.Count > 0)
                        srLog_General.WriteLine("   - [F102 - N°ADMINISTRATIF EN DOUBLON]                                    : {0}", lstErreursFinal.Count);

                    /*Code Err F103*/
                    lstErreurs = from Errs in l_Effectif where Errs.sCode_Err == SSR_FICHCOMPCodesErreurs.PB_HORS_PERIODE select Errs;
                    lstErreursFinal = lstErreurs.ToList();
                    if (lstErreursFinal.Count > 0)
                        srLog_General.WriteLine("   - [F103 - HORS PERIODE]                                                  : {0}", lstErreursFinal.Count);

                    /*Code Err F104*/
                    lstErreurs = from Errs in l_Effectif where Errs.sCode_Err == SSR_FICHCOMPCodesErreurs.PB_LONGUEUR_INVALIDE select Errs;
                    lstErreursFinal = lstErreurs.ToList();
                    if (lstErreursFinal.Count > 0)
                        srLog_General.WriteLine("   - [F104 - LONGUEUR INCORRECTE: 74 caractères attendus]                   : {0}", lstErreursFinal.Count);

                    /*Code Err F105*/
                    lstErreurs = from Errs in l_Effectif where Errs.sCode_Err == SSR_FICHCOMPCodesErreurs.PB_TYP_PREST_INVALIDE select Errs;
                    lstErreursFinal = lstErreurs.ToList();
                    if (lstErreursFinal.Count > 0)
                        srLog_General.WriteLine("   - [F105 - TYPE PRESTATION INCORRECT]                                     : {0}", lstErreursFinal.Count);

                    /*Code Err F106*/
                    lstErreurs = from Errs in l_Effectif where Errs.sCode_Err == SSR_FICHCOMPCodesErreurs.PB_DATE_ERRONEE select Errs;
                    lstErreursFinal = lstErreurs.ToList();
                    if (lstErreursFinal.Count > 0)
                        srLog_General.WriteLine("   - [F106 - DONNEES INCORRECTES]                                           : {0}", lstErreursFinal.Count);

                    /*Code Err F107*/
                    lstErreurs = from Errs in l_Effectif where Errs.sCode_Err == SSR_FICHCOMPCodesErreurs.PB_DATE_NON_RENSEIGNEE select Errs;
                    lstErreursFinal = lstErreurs.ToList();
                    if (lstErreursFinal.Count > 0)
                        srLog_General.WriteLine("   - [F107 - DATE D'ADMINISTRATION NON RENSEIGNEE]                          : {0}", lstErreursFinal.Count);

                    /*Code Err F108*/
                    lstErreurs = from Errs in l_Effectif where Errs.sCode_Err == SSR_FICHCOMPCodesErreurs.PB_CODE_INEXISTANT select Errs;
                    lstErreursFinal = lstErreurs.ToList();
                    if (lstErreursFinal.Count > 0)
                        srLog_General.WriteLine("   - [F108 - CODE UCD NON REFERENCE]                                        : {0}", lstErreursFinal.Count);

                    /*Code Err F109*/
                    lstErreurs = from Errs in l_Effectif where Errs.sCode_Err == SSR_FICHCOMPCodesErreurs.PB_TYPE_NOMBRE select Errs;
                    lstErreursFinal = lstErreurs.ToList();
                    if (lstErreursFinal.Count > 0)
                        srLog_General.WriteLine("   - [F109 - PRIX D'ACHAT OU NOMBRE NEGATIF]                                : {0}", lstErreursFinal.Count);

                    /*Code Err F110*/
                    lstErreurs = from Errs in l_Effectif where Errs.sCode_Err == SSR_FICHCOMPCodesErreurs.PB_DATE_ENTESEJ_ERR select Errs;
                    lstErreursFinal = lstErreurs.ToList();
                    if (lstErreursFinal.Count > 0)
                        srLog_General.WriteLine("   - [F110 - DATE D'ENTREE DU SEJOUR CONCERNE NON VALIDE]                   : {0}", lstErreursFinal.Count);
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // The writer is closed here and disposed again when the using block ends; the
                    // second dispose has no further effect.
                    if (srLog_General != null)
                    {
                        srLog_General.Close();
                        srLog_General.Dispose();
                    }
                }
            }
        }

        private List<ErreurFichComp> Effectif()
        {
            // OLstErrFichComp builds a new list on each read, so this filter rebuilds the ten
            // codes once per error entry.
            IEnumerable<ErreurFichComp> lstErrs = from Errs in _OlstErr where SSR_FICHCOMPCodesErreurs.OLstErrFichComp.Contains(Errs.sCode_Err) select Errs;
            return lstErrs.ToList();
        }

        private void LogDetaille()
        {
            using (StreamWriter srLog_Detail = new StreamWriter(_sNomLogDetaille, false, Encoding.Default))
            {
                try
                {
                    // Entries that share admin number, UCD code and line number form one group, so
                    // a record with several errors becomes one output line.
                    var lstDetail =
                        from Errs in _OlstErr
                        group Errs by new { Errs.sNumAdmin, Errs.sCodeUCD, Errs.iNumLigne } into ErrsTri
                        select ErrsTri;

                    // Lines are sorted by admin number with the default string comparer, then by
                    // line number, so one admin number's records stay together in file order.
                    foreach (var item in lstDetail.Distinct().OrderBy(f => f.Key.sNumAdmin).ThenBy(g => g.Key.iNumLigne))
                    {
                        // Fields in order: FINESS, period padded to two digits, year, admin number
                        // right-aligned to 20 characters, UCD code right-aligned to 15 (longer
                        // values are not cut), line number, error count. The ########## format
                        // prints 0 as an empty field. PadLeft throws if the admin number or UCD
                        // code is null.
                        srLog_Detail.Write("{0};{1};{2};{3};{4};{5};{6}",
                                            _sFiness,
                                            _iPeriode.ToString().PadLeft(2, '0'),
                                            _sAnnee,
                                            item.Key.sNumAdmin.PadLeft(20, ' '),
                                            item.Key.sCodeUCD.PadLeft(15, ' '),
                                            item.Key.iNumLigne.ToString("##########"),
                                            item.Count());

                        foreach (var i in item.OrderBy(k => k.sCode_Err))
                            srLog_Detail.Write(";{0}", i.sCode_Err);

                        srLog_Detail.WriteLine();
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    if (srLog_Detail != null)
                    {
                        srLog_Detail.Close();
                        srLog_Detail.Dispose();
                    }
                }
            }
        }
        #endregion
    }
}
