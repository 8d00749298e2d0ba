using System;
using System.IO;
using System.Linq;
using System.Text;
using QUATEVIA.API.PP.SSR.CONTROLECOMP;
using CtrlCompSSR.COMMUN;

namespace QUATEVIA.API.PP.SSR
{
    public partial class CtrlCompSSR
    {
        #region Etapes de Traitement

        /// <summary>
        /// Contrôle des paramètres puis chargement des fichiers et des référentiels.
        /// </summary>
        private void Initialisation()
        {
            ParamValidation();
            Init();
        }
        /// <summary>R800</summary>
        private void ControleR800()
        {
            CtrlCohInterSem();
        }
        /// <summary>R801</summary>
        private void ControleR801()
        {
            CtrlCohInterNumSem();
        }
        /// <summary>R802 / R803</summary>
        private void ControleR802R803()
        {
            CtrlCohInterDtEsJp();
        }
        /// <summary>Alertes R804</summary>
        private void AlertesR804()
        {
            fMaj_Alerte_R804();
        }
        /// <summary>Alertes R805</summary>
        private void AlertesR805()
        {
            fMaj_Alerte_805();
        }
        /// <summary>R806</summary>
        private void ControleR806()
        {
            fMaj_Alerte_806();
        }
        /// <summary>A901</summary>
        private void ControleA901()
        {
            fMaj_Erreur_Donnees_Administratives_En_Doublon();
        }
        /// <summary>Fichier LEG définitif</summary>
        private void GenereLegDef()
        {
            WriteLegDef_File();
        }

        #endregion

        /// <summary>
        /// Same -1/0/1 answer as ComparerAnneeSemaineEntAvecSemaineRHS: 0 when the ddMMyyyy date
        /// falls in the RHS week, -1 when the RHS week is earlier, 1 when later.
        /// </summary>
        private int ComparerSemaineDateEsAvecSemaineRHS(string sDate, int iNumSem, string sAnnee)
        {
            return ComparerAnneeSemaineEntAvecSemaineRHS(sDate, iNumSem, sAnnee);
        }
        private int ComparerSemaineJourAControler(string sDate, int iNumSem, string sAnnee)
        {
            return ComparerAnneeSemaineEntAvecSemaineRHS(sDate, iNumSem, sAnnee);
        }

        /// <summary>
        /// One row per stay and patient: the TRA lines joined to the ANO line of the same RHA
        /// number, then to the stay reference. The patient (ANO number) is the group key of the
        /// overlap check, and the RHS number of the stay's last week carries its alert. Stays
        /// that were not linked to a patient carry 17 'X' as ANO number and are left out, as
        /// they are not one patient.
        /// </summary>
        private void InitREF_INFOS_COH_INTER()
        {
            var REF_INFOS_COH_INTER_R1 = (from tra in _TRA
                                          join ano in _ANO on tra.sNumSeqRHA equals ano.sNumRHA
                                          where ano.sNumANO != new string('X', 17)
                                          select new
                                          {
                                              sNumSeqRHA = tra.sNumSeqRHA,
                                              sNumSej = tra.sNumSej,
                                              sNumAdmin = tra.sNumAdmin,
                                              sNumANO = ano.sNumANO
                                          }).Distinct();

            var REF_INFOS_COH_INTER_R2 = from resultat in REF_INFOS_COH_INTER_R1
                                         join sej in _REF_INFOS_SEJ on resultat.sNumSej equals sej.sNumSej
                                         select new RefInfosCohInter
                                         {
                                             sNumSeqRHA = resultat.sNumSeqRHA,
                                             sNumSej = resultat.sNumSej,
                                             sNumANO = resultat.sNumANO,
                                             sNumAdmin = resultat.sNumAdmin,
                                             sTypHosp = sej.sTypeHosp,
                                             dDate_Ent_Sej = sej.dDate_Ent_Sej,
                                             dDate_Sor_Sej = sej.dDate_Sor_Sej,
                                             sCmd_BTDG = resultat.sNumANO,
                                             iNumSortSPE = sej.iNumSeqRHS
                                         };

            _REF_INFOS_COH_INTER = REF_INFOS_COH_INTER_R2.ToArray();
        }

        /// <summary>
        /// Errors already found by GENRHA, read from the LEG file: each line
        /// "FINESS;PP;YYYY;RHA;RHS;N;code;..." has the RHA number at 18 (7 chars) and the RHS
        /// number at 26 (3 digits); its codes follow the sixth field. The stay is the one of the
        /// TRA lines of that RHA number (First throws when there is none).
        /// </summary>
        private void GetErrControlesCompFinaux()
        {
            var lstLignesLeg = File.ReadAllLines(LegFile, Encoding.Default)
                               .Select(l => new { sLigne = l, lstCodes = l.Split(';').Skip(6).Where(c => c.Trim().Length != 0) });
            foreach (var ligneLeg in lstLignesLeg)
            {
                string sNumSeqRHALocal = ligneLeg.sLigne.Substring(18, 7);
                int iNumSeqRHS = Convert.ToInt32(ligneLeg.sLigne.Substring(26, 3));
                var lstNumSejRHA = _TRA.Where(t => t.sNumSeqRHA == sNumSeqRHALocal).Select(t => t.sNumSej);
                foreach (string sCode in ligneLeg.lstCodes)
                {
                    _INFOS_ERR.Add(new ErreurSSR()
                    {
                        iNumSeqRHS = iNumSeqRHS,
                        sNumSej = lstNumSejRHA.First(),
                        sNumSeqRHA = sNumSeqRHALocal,
                        sCode_Err = sCode.Trim()
                    });
                }
            }
        }
    }
}
