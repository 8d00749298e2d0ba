using System;
using System.Runtime.InteropServices;

namespace commun
{
    /// <summary>
    /// classe d'appel des DLL externes
    /// </summary>
    public class AppelDllExternes
    {
        /// <summary>
        /// dll d'anonymisation
        /// </summary>
        [DllImport("genrha.dll", EntryPoint = "genrha", CallingConvention = CallingConvention.Cdecl)]
        private static extern int genrha(string FicEntree, string FicSortie, string Mois, string Annee, string TypTraitement, string VerGenrha, string RepSortie, string RepTable);

        /// <summary>
        /// dll de calcul du numéro de semaine
        /// </summary>
        [DllImport("nosem.dll", EntryPoint = "no_semaine", CallingConvention = CallingConvention.StdCall)]
        private static extern int no_semaine(string drep);

        /// <summary>
        /// Fonction permettant de faire appel à la DLL d'anonymisation genrha
        /// </summary>
        public static int goGenrha(String FicEntree, String FicSortie, String Mois, String Annee, String TypTraitement, String VerGenrha, String RepSortie, String RepTable)
        {
            // A missing DLL or entry point surfaces as an exception here and is rethrown with only
            // its message.
            try
            {
                return genrha(FicEntree, FicSortie, Mois, Annee, TypTraitement, VerGenrha, RepSortie, RepTable);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Problème lors de l'anonymisation du fichier{0}{1}", Environment.NewLine, e.Message));
            }
        }

        /// <summary>
        /// Fonction permettant de faire appel à la DLL permettant de calculer le numéro de semaine associé à la date-séance
        /// </summary>
        public static int CalculNumSem(string drep)
        {
            // No exception handling: a load failure reaches the caller unchanged.
            return no_semaine(drep);
        }
    }
}
