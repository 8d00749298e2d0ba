/*
 * Plain data holder for one record's identifier, birth date, sex and reference date, all kept as
 * strings behind get and set accessors.
 */
using System.Runtime.CompilerServices;
namespace traitement.GestionUM {
    public class OCohInfo {
        #region Membres

        string _sID;
        string _dateNaissance;
        string _sexe;
        string _dateReference;
        #endregion
        #region Propriétés
        public string sID { [MethodImpl(MethodImplOptions.NoInlining)]get { return _sID; } [MethodImpl(MethodImplOptions.NoInlining)]set { _sID = value; } }
        /// <summary>
        /// Dates are stored as given: nothing here parses or checks their format, so each caller
        /// decides it.
        /// </summary>
        public string DateNaissance { [MethodImpl(MethodImplOptions.NoInlining)]get { return _dateNaissance; } [MethodImpl(MethodImplOptions.NoInlining)]set { _dateNaissance = value; } }
        public string Sexe { [MethodImpl(MethodImplOptions.NoInlining)]get { return _sexe; } [MethodImpl(MethodImplOptions.NoInlining)]set { _sexe = value; } }
        public string DateReference { [MethodImpl(MethodImplOptions.NoInlining)]get { return _dateReference; } [MethodImpl(MethodImplOptions.NoInlining)]set { _dateReference = value; } }
        #endregion
    }

}
