/*
 * Declares only the private fields of this partial class: séjour bounds, exclusion lists, two log
 * names, input arrays, reference tables and the collected errors and alerts.
 */
using System.Collections;
using System.Collections.Generic;
using QUATEVIA.API.PP.SSR.CONTROLECOMP;
using CtrlCompSSR.COMMUN;

namespace QUATEVIA.API.PP.SSR
{
    public partial class CtrlCompSSR
    {
        #region Variables

        //Variables pour les bornes de séjours
        private int _period;
        /// <summary>
        /// Both exclusion lists are untyped ArrayLists, so entries are stored as object and must be
        /// cast when read.
        /// </summary>
        private ArrayList _lstexclusadmin;
        private ArrayList _lstexclussej;
        private string _sNomLogG;
        private string _sNomLogD;

        private InfosTRA[] _TRA;
        private InfosANO[] _ANO;
        private InfosRHS[] _RHS;

        #region Référentiels pour les infos de stabilité
        /// <summary>
        /// Uses the same RefInfosStabilite element type as _REF_INFOS_STAB.
        /// </summary>
        private RefInfosStabilite[] _REF_INFOS_SEJ;
        #endregion

        #region Référentiels pour les infos de stabilité
        private RefInfosStabilite[] _REF_INFOS_STAB;
        #endregion

        #region Référentiels pour les infos de cohérence sejour
        private RefInfosCohSej[] _REF_INFOS_COH_SEJ;
        #endregion

        #region Référentiels pour les infos de cohérence interséjours
        private RefInfosCohInter[] _REF_INFOS_COH_INTER;
        #endregion

        #region Référentiels pour les infos de controle CDARR
        private RefInfosCtrlCdArr[] _REF_INFOS_CTRL_CDARR;
        #endregion

        #region Infos Erreurs et Alertes
        /// <summary>
        /// Errors and alerts share the ErreurSSR type, so only the list an entry sits in tells them
        /// apart.
        /// </summary>
        private List<ErreurSSR> _INFOS_ERR;
        private List<ErreurSSR> _ALERTES;        
        #endregion

        #endregion       
    }
}
