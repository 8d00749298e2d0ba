/*
 * Declares UM reference data: three int-backed enums with fixed values, two static lists of code
 * letters, and two per-instance fields.
 */
using System.Collections.Generic;

namespace traitement
{
    namespace GestionUM
    {
        /// <summary>
        /// Classe de gestion des informations de référence relatif aux UM
        /// </summary>
        public class UMRef
        {
            public enum TypeErreur : int { TYPEERR_AU = 1, TYPEERR_ID = 2, TYPEERR_FG = 3, TYPEERR_MATANQ = 4, TYPEERR_TH=5 };
            public enum TypeUM : int { UMMED = 0, UMCHIRURGIE = 1, UMOBST = 2, UMORT = 3 };
            public enum TypeFiness : int { TYPEFG_OK = 0, TYPEFG_HORSREF = 1, TYPEFG_ERREUR = 2 };

            public static List<string> ListeUM = new List<string>() { "C", "B", "I", "A" };
            /// <summary>
            /// Static and mutable, so a change made through any reference is seen everywhere; the
            /// four groups hold 2, 5, 1 and 1 codes.
            /// </summary>
            public static List<string[]> UMS = new List<string[]>() { new string[] { "A", "I" }, new string[] { "B", "C", "D", "8", "R" }, new string[] { "X" }, new string[] { "O" } };
            public string sTypeUM = string.Empty;
            public string[] Tab;
        }
    }
}
