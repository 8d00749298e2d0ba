/*
 * Validates a fixed-width text file of RHS records line by line and splits it into a result file
 * of accepted records and a log of rejected ones, then writes a count summary to a separate error
 * file. ctlCoherRHS drives everything. In a first pass it checks each line's length, format code,
 * counters, characters, FINESS and period through the private ctl helpers, and writes the lines
 * that pass to a temporary file. A second pass rereads that file and drops lines whose stay never
 * had a week in the reporting year, or that match a type and prior-year rule. ctlPeriode fills the
 * instance list _lstSejAnnee during the first pass and the second pass reads it, so the passes
 * must run in that order within one call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace QUATEVIA.API.PP.SSR.GENRHA
{
    /// <summary>
    /// Holds per-call state: the stay list and the two result counters are reset at the start of
    /// each ctlCoherRHS call. One instance can therefore be reused for successive files, but two
    /// calls running at once on it would share the same list.
    /// </summary>
    public class CtlRHS
    {
        #region " Propriétés d'offset du fichier RHS "

        /// <summary>
        /// Offsets are zero-based positions in a record line. For M17/M18 records, ctlCoherRHS adds
        /// 13 (TAIL_INFO_GRP) to every offset except OFS_VER_FMT, whose code it reads at 9 and at
        /// 10.
        /// </summary>
        private const int OFS_NO_FINESS = 0;
        private const int OFS_VER_FMT = 9;
        private const int OFS_NB_ACT_DAS = 160;
        private const int OFS_NB_ACT_CCAM = 165;
        private const int OFS_NB_ACT_CdARR = 162;
        private const int OFS_NOSEM_RHS = 102;
        private const int OFS_ANNEE_RHS = 104;
        private const int OFS_NUM_SEJOUR = 12;
        private const int OFS_TYPE_HOSP = 81;

        #endregion " Propriétés d'offset du fichier RHS "

        #region " Propriétés de taille des attributs du fichier RHS "

        /// <summary>
        /// Field widths in characters. TAILL_DAS, TAILL_ACT_CCAM, TAILL_ACT_CdARR and
        /// TAILL_ACT_CsARR are the sizes of one repeated block, which ctlLongueur multiplies by the
        /// matching counter.
        /// </summary>
        private const int TAIL_NO_FINESS = 9;
        private const int TAIL_INFO_GRP = 13;
        private const int TAIL_VER_FMT = 3;
        private const int TAIL_NB_ACT_DAS = 2;
        private const int TAIL_NB_ACT_CCAM = 2;
        private const int TAIL_NB_ACT_CdARR = 3;
        /// <summary>
        /// Length of the fixed part: it is both the minimum accepted line length and the base to
        /// which ctlLongueur adds the group shift and the repeated blocks.
        /// </summary>
        private const int TAILL_RHS_FIXE = 167;
        private const int TAILL_DAS = 8;
        private const int TAILL_ACT_CCAM = 20;
        private const int TAILL_ACT_CdARR = 29;
        private const int TAILL_ACT_CsARR = 35;
        private const int TAILL_NOSEM_RHS = 2;
        private const int TAILL_ANNEE_RHS = 4;
        private const int TAIL_NUM_SEJOUR = 7;
        private const int TAIL_TYPE_HOSP = 1;

        #endregion " Propriétés de taille des attributs du fichier RHS "

        #region " Propriétés de nb max d'occurence des attributs "

        private const int NB_MAX_DAS = 99;
        private const int NB_MAX_ACT_CCAM = 99;
        private const int NB_MAX_ACT_CdARR = 999;

        #endregion " Propriétés de nb max d'occurence des attributs "

        /// <summary>
        /// Stay numbers seen by ctlPeriode with a week at or after week 1 of the reporting year;
        /// the second pass of ctlCoherRHS rejects lines whose stay is absent.
        /// </summary>
        private List<string> _lstSejAnnee = new List<string>();
        /// <summary>
        /// Index base for the limit tables in ctlPeriode: year 2011 maps to index 0. With five
        /// entries per table, only years 2011 to 2015 resolve; any other year makes the lookup
        /// throw, which ctlPeriode turns into false.
        /// </summary>
        private const int ANNEE_DEB_BIMESTRIEL = 2011;

        #region " Propriétés des résultats "

        /// <summary>
        /// Rejected lines of the last ctlCoherRHS call other than out-of-period ones; set only when
        /// that call completes.
        /// </summary>
        private long _nb_rhs_errformat;

        public long NB_RHS_ERRFORMAT
        {
            get { return _nb_rhs_errformat; }
        }

        /// <summary>
        /// Out-of-period rejections of the last call, counted over both passes.
        /// </summary>
        private long _nb_rhs_horsperiode;

        public long NB_RHS_HORSPERIODE
        {
            get { return _nb_rhs_horsperiode; }
        }

        #endregion " Propriétés des résultats "

        /// <summary>
        /// Vérification des erreurs de caractères sur l'enregistrement (exclusion de tous les caractères spéciaux)
        /// </summary>
        /// <param name="strRHS"></param>
        /// <returns></returns>
        private bool ctlCaractere(string strRHS)
        {
            // Accepts only digits, ASCII letters of either case, '+', space and '-'; the trailing
            // '-' in the class is literal. Any other character anywhere in the line, accented
            // letters included, makes the record illegal.
            Regex regexp = new Regex("[^0-9a-zA-Z+ -]");
            return !regexp.IsMatch(strRHS);
        }

        /// <summary>
        /// vérification de la forme numérique du nombre occurence
        /// </summary>
        /// <param name="nb"></param>
        /// <returns></returns>
        private bool ctlNbOccurence(string nb)
        {
            // The pattern is unanchored, so it succeeds whenever the text holds at least one
            // digit. An empty or all-blank counter fails here, while text mixing digits with other
            // characters passes and is then refused by Convert.ToInt32.
            Regex ctl = new Regex(@"[0-9]+");
            return ctl.IsMatch(nb);
        }

        /// <summary>
        /// vérification du Finess de l'enregistrement
        /// </summary>
        /// <param name="enreg"></param>
        /// <param name="ofs"></param>
        /// <param name="sFINESS"></param>
        /// <returns></returns>
        private bool ctlFiness(string enreg, int ofs, string sFINESS)
        {
            // Compares the nine characters at ofs with sFINESS exactly, so case and padding must
            // match.
            return enreg.Substring(OFS_NO_FINESS + ofs, TAIL_NO_FINESS) == sFINESS;
        }

        /// <summary>
        /// vérification de la période
        /// </summary>
        /// <param name="enreg"></param>
        /// <param name="ofs"></param>
        /// <param name="trimestre"></param>
        /// <param name="annee"></param>
        /// <returns></returns>
        private bool ctlPeriode(string enreg, int ofs, int trimestre, int annee)
        {
            // Each table holds one upper limit per year starting at ANNEE_DEB_BIMESTRIEL, in the
            // same year*100+week form as date_rhs below; the trimestre value picks the table.
            int[] tab_limite_m2 = { 201108, 201208, 201309, 201409, 201509  };
            int[] tab_limite_m4 = { 201117, 201217, 201317, 201417, 201518 };
            int[] tab_limite_m6 = { 201126, 201226, 201326, 201426, 201526 };
            int[] tab_limite_m8 = { 201134, 201235, 201335, 201435, 201535 };
            int[] tab_limite_m10 = { 201143, 201243, 201344, 201444, 201544 };
            int[] tab_limite_m12 = { 201152, 201252, 201352, 201452, 201553 };

            int limite_date_sup = 0;
            int sem_cloture_rhs = 999999;
            int sem_deb_rhs = 999999;
            string sejour = string.Empty;

            try
            {
                // The accepted window starts at week 1 of the previous year; for example, annee
                // 2012 gives sem_deb_rhs 201101 and sem_cloture_rhs 201201.
                sem_deb_rhs = (annee - 1) * 100 + 1;
                sem_cloture_rhs = annee * 100 + 1;

                // Only 2, 4, 6, 8 and 10 have their own table; 12 and every other value, such as
                // 3, use the last table.
                switch (trimestre)
                {
                    case 2:
                        limite_date_sup = tab_limite_m2[annee - ANNEE_DEB_BIMESTRIEL];
                        break;
                    case 4:
                        limite_date_sup = tab_limite_m4[annee - ANNEE_DEB_BIMESTRIEL];
                        break;
                    case 6:
                        limite_date_sup = tab_limite_m6[annee - ANNEE_DEB_BIMESTRIEL];
                        break;
                    case 8:
                        limite_date_sup = tab_limite_m8[annee - ANNEE_DEB_BIMESTRIEL];
                        break;
                    case 10:
                        limite_date_sup = tab_limite_m10[annee - ANNEE_DEB_BIMESTRIEL];
                        break;
                    case 12:
                    default:
                        limite_date_sup = tab_limite_m12[annee - ANNEE_DEB_BIMESTRIEL];
                        break;
                }

                // Builds year*100+week from the 4-character year and 2-character week fields. A
                // blank or non-numeric field throws, and the catch returns false, so the record
                // counts as out of period.
                int date_rhs = Convert.ToInt32(enreg.Substring(OFS_ANNEE_RHS + ofs, TAILL_ANNEE_RHS).Trim()) * 100 +
                               Convert.ToInt32(enreg.Substring(OFS_NOSEM_RHS + ofs, TAILL_NOSEM_RHS).Trim());

                // Records stays that have at least one week in the reporting year. The second pass
                // in ctlCoherRHS needs this list, which ctlCoherRHS empties at the start of each
                // file.
                if (date_rhs >= sem_cloture_rhs)
                {
                    sejour = enreg.Substring(OFS_NUM_SEJOUR + ofs, TAIL_NUM_SEJOUR).Trim();
                    // The stay is added before the range test, so a record dated after
                    // limite_date_sup is rejected yet still marks its stay for the second pass.
                    // The Contains check keeps the list free of duplicates.
                    if (!_lstSejAnnee.Contains(sejour))
                        _lstSejAnnee.Add(sejour);
                }

                // Example with annee 2012 and trimestre 4: week 10 of 2012 gives 201210, inside
                // 201101..201217, so true; week 50 of 2010 gives 201050, below 201101, so false.
                return date_rhs < sem_deb_rhs ||  date_rhs > limite_date_sup ? false : true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// Contrôle de la longueur du fixe + compteurs suivant les items renseignés
        /// </summary>
        /// <param name="enreg"></param>
        /// <param name="tccam"></param>
        /// <param name="tdas"></param>
        /// <param name="tarr"></param>
        /// <param name="ofs_gm"></param>
        /// <param name="cpt_ccam"></param>
        /// <param name="cpt_das"></param>
        /// <param name="cpt_cdarr"></param>
        /// <returns></returns>
        private bool ctlLongueur(string enreg, int tccam, int tdas, int tarr, int ofs_gm, int cpt_ccam, int cpt_das, int cpt_cdarr)
        {
            // Expected length is the fixed part plus the group shift plus each counter times its
            // block size. For example, an M07 line with 2 CCAM, 3 DAS and 1 CdARR blocks must be
            // 167 + 0 + 40 + 24 + 29 = 260 characters, and the same counts in M18 give 167 + 13 +
            // 40 + 24 + 35 = 279.
            return enreg.Length == (TAILL_RHS_FIXE + ofs_gm + (cpt_ccam * tccam) + (cpt_das * tdas) + (cpt_cdarr * tarr));
        }

        /// <summary>
        /// Returns true when at least one read line was neither blank nor rejected. The out
        /// parameters report lines read, blank lines skipped and rejections from both passes. A
        /// failure to open or read a file is rethrown wrapped.
        /// </summary>
        public bool ctlCoherRHS(string sNomFicRHS, string sFicResult, string sFicLog, string sFicErr, string sFINESS, int iTrimestre, int iAnnee, out long lNbLu, out long lNbIgnore, out long lNbErr)
        {
            int taille_act_ccam;
            int taille_acte_arr;
            int taille_gp_morbide;
            string enreg;
            string nb_cc = "";
            string cc = "";
            string gm = "";
            string nosej = "";
            string mdoh;
            string anns;
            int cpt_cdarr;
            int cpt_ccam;
            int cpt_das;
            int lgEnreg = 0;

            // Resets the shared state so counts and stays from an earlier call on this instance do
            // not carry into this file.
            _nb_rhs_errformat = _nb_rhs_horsperiode = 0;
            _lstSejAnnee.Clear();
            
            long lcpt_hors_periode,
                 lcpt_long_format,
                 lcpt_carac_ill,
                 lcpt_finess,
                 lcpt_frmt_ill,
                 lcpt_nbr_ill;

            // One counter per rejection category: every rejection increments exactly one of them
            // along with lNbErr, and ecrireFicErr derives the usable count from these six.
            lcpt_hors_periode = lcpt_long_format = lcpt_carac_ill = lcpt_finess = lcpt_frmt_ill = lcpt_nbr_ill = 0;

            StreamReader srRhs = null;
            StreamWriter swRhsR = null;
            StreamWriter swRhsLog = null;

            try
            {
                srRhs = new StreamReader(sNomFicRHS, Encoding.Default);
                // Lines passing the first pass go to a temporary file next to the result, which
                // the finally block deletes.
                swRhsR = new StreamWriter(sFicResult + ".tmp.txt", false, Encoding.Default);
                swRhsLog = new StreamWriter(sFicLog, false, Encoding.Default);
                taille_act_ccam = taille_gp_morbide = 0;
                lNbLu = lNbIgnore = lNbErr = 0;

                while ((enreg = srRhs.ReadLine()) != null)
                {
                    lNbLu += 1;
                    lgEnreg = enreg.Length;

                    // lNbLu counts every line, but empty ones are only counted as ignored, never
                    // logged or treated as errors.
                    if (lgEnreg != 0)
                    {
                        // Lines shorter than the fixed part or longer than 37917 characters are
                        // rejected before any field is read, which keeps the reads below offset
                        // 167 within range.
                        if (lgEnreg >= TAILL_RHS_FIXE && lgEnreg <= 37917)
                        {
                            // The format code is read twice: cc from position 9 for M07/M08
                            // records, and gm from position 10 for M17/M18 records.
                            cc = enreg.Substring(OFS_VER_FMT        , TAIL_VER_FMT).ToUpper();
                            gm = enreg.Substring(OFS_VER_FMT + 1    , TAIL_VER_FMT).ToUpper();

                            // taille_act_ccam doubles as the recognition flag: it stays 0 only for
                            // unknown codes, which are logged below as [FORMAT INVALIDE].
                            if (cc == "M07" || cc == "M08")
                            {
                                taille_gp_morbide = 0;
                                taille_act_ccam = TAILL_ACT_CCAM;
                            }
                            else if (gm == "M17" || gm == "M18")
                            {
                                taille_gp_morbide = TAIL_INFO_GRP;
                                taille_act_ccam = TAILL_ACT_CCAM;
                            }
                            else
                            { taille_act_ccam = 0; }

                            // The M08 and M18 variants use 35-character activity blocks; the M07
                            // and M17 variants use 29-character ones.
                            if (cc == "M08" || gm == "M18")
                            { taille_acte_arr = TAILL_ACT_CsARR; }
                            else if (cc == "M07" || gm == "M17")
                            { taille_acte_arr = TAILL_ACT_CdARR; }
                            else
                            { taille_acte_arr = 0; }

                            if (taille_act_ccam != 0)
                            {
                                try
                                {
                                    // For M17/M18 lines of 167 to 179 characters, these shifted
                                    // reads run past the end. Substring then throws, and the line
                                    // is counted as a number-format error.
                                    nb_cc = enreg.Substring(OFS_NB_ACT_CCAM + taille_gp_morbide, TAIL_NB_ACT_CCAM).Trim();
                                    if (ctlNbOccurence(nb_cc))
                                    { cpt_ccam = Convert.ToInt32(nb_cc); }
                                    else
                                    { throw new System.Exception("[FORMAT NOMBRE INVALIDE]"); }

                                    mdoh = enreg.Substring(OFS_NB_ACT_DAS + taille_gp_morbide, TAIL_NB_ACT_DAS).Trim();
                                    if (ctlNbOccurence(mdoh))
                                    { cpt_das = Convert.ToInt32(mdoh); }
                                    else
                                    { throw new System.Exception("[FORMAT NOMBRE INVALIDE]"); }

                                    anns = enreg.Substring(OFS_NB_ACT_CdARR + taille_gp_morbide, TAIL_NB_ACT_CdARR).Trim();
                                    if (ctlNbOccurence(anns))
                                    { cpt_cdarr = Convert.ToInt32(anns); }
                                    else
                                    { throw new System.Exception("[FORMAT NOMBRE INVALIDE]"); }

                                    // Checks run in a fixed order (length, characters, FINESS,
                                    // period), and the first failure alone decides the category
                                    // logged for the line.
                                    if (ctlLongueur(enreg, taille_act_ccam, TAILL_DAS, taille_acte_arr, taille_gp_morbide, cpt_ccam, cpt_das, cpt_cdarr))
                                    {
                                        if (ctlCaractere(enreg))
                                        {
                                            if (ctlFiness(enreg, taille_gp_morbide, sFINESS))
                                            {
                                                // Besides testing, ctlPeriode records the stay in
                                                // _lstSejAnnee, which the second pass reads.
                                                if (ctlPeriode(enreg, taille_gp_morbide, iTrimestre, iAnnee))
                                                { swRhsR.WriteLine(enreg); 
                                                }
                                                else
                                                {
                                                    lNbErr += 1;
                                                    lcpt_hors_periode += 1;
                                                    swRhsLog.WriteLine("[HORS PERIODE]:[{0}]", enreg);
                                                }
                                            }
                                            else
                                            {
                                                lNbErr += 1;
                                                lcpt_finess += 1;
                                                swRhsLog.WriteLine("[ERREUR FINESS]:[{0}]", enreg);
                                            }
                                        }
                                        else
                                        {
                                            lNbErr += 1;
                                            lcpt_carac_ill += 1;
                                            swRhsLog.WriteLine("[CARACTERE ILLICITE]:[{0}]", enreg);
                                        }
                                    }
                                    else
                                    {
                                        lNbErr += 1;
                                        lcpt_long_format += 1;
                                        swRhsLog.WriteLine("[LONGUEUR INVALIDE]:[{0}]", enreg);
                                    }
                                }
                                catch (System.Exception exrhs)
                                {
                                    // Any exception in this block lands here, whether thrown for a
                                    // non-numeric counter, by Convert.ToInt32 or by Substring. The
                                    // log line starts with that exception's message and the
                                    // summary counts it as [FORMAT NOMBRE INVALIDE].
                                    lNbErr += 1;
                                    lcpt_nbr_ill += 1;
                                    swRhsLog.WriteLine(exrhs.Message + ":[{0}]", enreg);
                                }
                            }
                            else
                            {
                                lNbErr += 1;
                                lcpt_frmt_ill += 1;
                                swRhsLog.WriteLine("[FORMAT INVALIDE]:[{0}]", enreg);
                            }
                        }
                        else
                        {
                            lNbErr += 1;
                            lcpt_long_format += 1;
                            swRhsLog.WriteLine("[LONGUEUR INVALIDE]:[{0}]", enreg);
                        }
                    }
                    else
                    { lNbIgnore += 1; }
                }

                // The temporary file must be closed before it is reopened for reading; the
                // variables are nulled so the finally block does not close them again.
                swRhsR.Close();
                srRhs.Close();
                swRhsR = null;
                srRhs = null;

                // Second pass: every line here passed the first, so its code is M07, M08, M17 or
                // M18, and taille_gp_morbide is set below for each line.
                srRhs = new StreamReader(sFicResult + ".tmp.txt", Encoding.Default);
                swRhsR = new StreamWriter(sFicResult, false, Encoding.Default);
                while ((enreg = srRhs.ReadLine()) != null)
                {
                    cc = enreg.Substring(OFS_VER_FMT, TAIL_VER_FMT).ToUpper();
                    gm = enreg.Substring(OFS_VER_FMT + 1, TAIL_VER_FMT).ToUpper();

                    if (cc == "M07" || cc == "M08")
                    { taille_gp_morbide = 0; }
                    else if (gm == "M17" || gm == "M18")
                    { taille_gp_morbide = TAIL_INFO_GRP; }

                    // nosej is trimmed the same way as in ctlPeriode, so the list lookup compares
                    // like with like.
                    nosej = enreg.Substring(OFS_NUM_SEJOUR + taille_gp_morbide, TAIL_NUM_SEJOUR).Trim();
                    mdoh = enreg.Substring(OFS_TYPE_HOSP + taille_gp_morbide, TAIL_TYPE_HOSP);
                    anns = enreg.Substring(OFS_ANNEE_RHS + taille_gp_morbide, TAILL_ANNEE_RHS);

                    // A line is dropped if its stay was never recorded in the first pass, or if
                    // its one-character type field is 2, 3 or 4 and its year field equals iAnnee -
                    // 1. For example, with iAnnee 2012, a type-3 line dated 2011 is dropped even
                    // when its stay is in the list.
                    if (!_lstSejAnnee.Contains(nosej) || ("234".Contains(mdoh) && (anns == (iAnnee - 1).ToString())) )
                    {
                        lNbErr += 1;
                        lcpt_hors_periode += 1;
                        swRhsLog.WriteLine("[HORS PERIODE]:[{0}]", enreg);
                    }
                    else
                    { swRhsR.WriteLine(enreg); }
                }

                // Blank lines are excluded from the read count passed to the summary.
                ecrireFicErr(sFicErr, lNbLu - lNbIgnore, lcpt_nbr_ill, lcpt_long_format, lcpt_hors_periode, lcpt_frmt_ill, lcpt_finess, lcpt_carac_ill);
                // Set only on success; if an exception escapes, both properties keep the zeros
                // from the reset.
                _nb_rhs_errformat = lNbErr - lcpt_hors_periode;
                _nb_rhs_horsperiode = lcpt_hors_periode;
                // For example, 10 lines read with 1 blank and 9 rejected gives 0, so false.
                return (lNbLu - (lNbIgnore + lNbErr)) > 0;

            }
            catch (Exception ex)
            {
                // The new exception puts a fixed header before the caught message and takes the
                // caught exception's InnerException as its own inner exception.
                throw new Exception("Erreur dans le controle de format du fichier de RHS" + Environment.NewLine + ex.Message, ex.InnerException);
            }
            finally
            {
                if (swRhsLog != null) swRhsLog.Close();
                swRhsLog = null;
                if (srRhs != null) srRhs.Close();
                srRhs = null;
                if (swRhsR != null) swRhsR.Close();
                swRhsR = null;

                // Removes the temporary file whether the call succeeded or failed.
                File.Delete(sFicResult + ".tmp.txt");
            }
        }

        /// <summary>
        /// Ecriture du fichier des erreurs
        /// </summary>
        /// <param name="sFicErr"></param>
        /// <param name="lcpt_lu"></param>
        /// <param name="lcpt_nbr_ill"></param>
        /// <param name="lcpt_long_format"></param>
        /// <param name="lcpt_hors_periode"></param>
        /// <param name="lcpt_frmt_ill"></param>
        /// <param name="lcpt_finess"></param>
        /// <param name="lcpt_carac_ill"></param>
        private void ecrireFicErr(string sFicErr,
                                       long lcpt_lu,
                                       long lcpt_nbr_ill,
                                       long lcpt_long_format,
                                       long lcpt_hors_periode,
                                       long lcpt_frmt_ill,
                                       long lcpt_finess,
                                       long lcpt_carac_ill)
        {
            // Overwrites any earlier summary; the writer is opened before the try, so a failure to
            // open propagates with nothing to close.
            StreamWriter swRhsErr = new StreamWriter(sFicErr, false, Encoding.Default);
            try
            {
                swRhsErr.WriteLine("NB ENREGISTREMENTS LUS           :{0}", lcpt_lu.ToString("########0"));
                // Usable equals read minus the six category counts; for example, 100 read with 3
                // length errors and 2 period errors gives 95.
                swRhsErr.WriteLine("NB ENREGISTREMENTS EXPLOITABLES  :{0}", (lcpt_lu - lcpt_nbr_ill - lcpt_long_format - lcpt_hors_periode - lcpt_frmt_ill - lcpt_finess - lcpt_carac_ill).ToString("########0"));
                swRhsErr.WriteLine();
                swRhsErr.WriteLine("NB ENREGISTREMENTS EN ERREUR     :{0}", (lcpt_nbr_ill + lcpt_long_format + lcpt_hors_periode + lcpt_frmt_ill + lcpt_finess + lcpt_carac_ill).ToString("########0"));
                // The DONT header and each category line appear only for nonzero counts, so a file
                // without errors ends with the zero error count.
                if ((lcpt_nbr_ill + lcpt_long_format + lcpt_hors_periode + lcpt_frmt_ill + lcpt_finess + lcpt_carac_ill) > 0)
                {
                    swRhsErr.WriteLine("DONT : ");
                }
                if (lcpt_frmt_ill > 0)
                {
                    swRhsErr.WriteLine("   - [FORMAT INVALIDE]         :{0}", lcpt_frmt_ill.ToString("########0"));
                }
                if (lcpt_long_format > 0)
                {
                    swRhsErr.WriteLine("   - [LONGUEUR INVALIDE]       :{0}", lcpt_long_format.ToString("########0"));
                }
                if (lcpt_carac_ill > 0)
                {
                    swRhsErr.WriteLine("   - [CARACTERE ILLICITE]      :{0}", lcpt_carac_ill.ToString("########0"));
                }
                if (lcpt_finess > 0)
                {
                    swRhsErr.WriteLine("   - [ERREUR FINESS]           :{0}", lcpt_finess.ToString("########0"));
                }
                if (lcpt_hors_periode > 0)
                {
                    swRhsErr.WriteLine("   - [HORS PERIODE]            :{0}", lcpt_hors_periode.ToString("########0"));
                }
                if (lcpt_nbr_ill > 0)
                {
                    swRhsErr.WriteLine("   - [FORMAT NOMBRE INVALIDE]  :{0}", lcpt_nbr_ill.ToString("########0"));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                swRhsErr.Close();
            }
        }

        /// <summary>
        /// Test driver. It runs the check once on a plain file and once on a grouped file, reusing
        /// one instance.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Both runs reuse one instance, which works because ctlCoherRHS resets its state on
            // entry.
            string sDirWork = @"C:\projetVS\SSR\CtlFmt\fichiers_test";
            CtlRHS ctlrhs = new CtlRHS();
            long lcpt_lu = 0, lcpt_ignore = 0, lcpt_err = 0;

            string sNomFicRHS = sDirWork + @"\RHS_M05.txt";
            string sFicResult = sDirWork + @"\res.txt";
            string sFicLog = sDirWork + @"\res_log.txt";
            string sFicErr = sDirWork + @"\res_err.txt";
            string sFINESS = "630000131";
            // Trimestre 3 has no table of its own and takes the default branch in ctlPeriode. Year
            // 2008 lies before ANNEE_DEB_BIMESTRIEL, so the limit lookup throws and each line
            // reaching the period check is logged as out of period.
            int iTrimestre = 3;
            int iAnnee = 2008;

            ctlrhs.ctlCoherRHS(sNomFicRHS,
                            sFicResult,
                            sFicLog,
                            sFicErr,
                            sFINESS,
                            iTrimestre,
                            iAnnee,
                            out lcpt_lu,
                            out lcpt_ignore,
                            out lcpt_err);

            sNomFicRHS = sDirWork + @"\RHS_M05.grp.txt";
            sFicResult = sDirWork + @"\res.grp.txt";
            sFicLog = sDirWork + @"\res_log.grp.txt";
            sFicErr = sDirWork + @"\res_err.grp.txt";
            sFINESS = "630000131";
            iTrimestre = 3;
            iAnnee = 2008;

            // ctlCoherRHS assigns all three out values itself before reading any line.
            lcpt_lu = lcpt_ignore = lcpt_err = 0;

            ctlrhs.ctlCoherRHS(sNomFicRHS,
                            sFicResult,
                            sFicLog,
                            sFicErr,
                            sFINESS,
                            iTrimestre,
                            iAnnee,
                            out lcpt_lu,
                            out lcpt_ignore,
                            out lcpt_err);
        }
    }
}
