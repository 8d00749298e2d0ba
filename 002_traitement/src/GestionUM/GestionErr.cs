/*
 * Keeps a single static, process-wide list of ErrUM errors that any code can read or replace
 * through ColListErrUM. InitialiserErr swaps in a new empty list and returns false only if that
 * throws.
 */
using System.Collections.Generic;
using AGRAF_SSR;
using System.Runtime.CompilerServices;
namespace GestionUM {
    public class GestionErr {
        #region Déclarations
        /// <summary>
        /// Stays null until InitialiserErr or the setter assigns it, so it must be initialised
        /// before errors are added.
        /// </summary>
        static List<traitement.GestionUM.ErrUM> _colListErrUM;

        #endregion
        #region Propriétés
        public static List<traitement.GestionUM.ErrUM> ColListErrUM {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _colListErrUM; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _colListErrUM = value; }
        }
        #endregion
        #region Méthodes
        /// <summary>
        /// Initialisation de la liste des erreurs
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool InitialiserErr() {
            try {
                ColListErrUM = null;
                ColListErrUM = new List<traitement.GestionUM.ErrUM>();

            }
            catch {
                return false;
            }

            return true;
        }
        #endregion


    }
}
