/*
 * Passes file names, month, year, processing type, version and directories to a routine exported
 * by genrha.dll, and returns its integer result to managed callers.
 */
using System;

namespace commun
{
    public class AppelDllExternes
	{
        /// <summary>
        /// Binds to the native export named genrha using the C calling convention, so the caller
        /// cleans the stack.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("genrha.dll",
    CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl,
    EntryPoint = "genrha", ExactSpelling = false)]

        private static extern int goGenrhadll(string FicEntree, string FicSortie, string Mois, string Annee, string TypTraitement, string VerGenrha, string RepSortie, string RepTable);

        public static int goGenrha(string FicEntree, string FicSortie, string Mois, string Annee, string TypTraitement, string VerGenrha, string RepSortie, string RepTable)
        {

            try
            {
                return goGenrhadll(FicEntree, FicSortie, Mois, Annee, TypTraitement, VerGenrha, RepSortie, RepTable);
            }
            catch (Exception Ex)
            {
                // Any failure, including a missing DLL or entry point, becomes a plain Exception
                // that keeps only the original message.
                throw new Exception("La routine est incapable de faire le traitement de génération des fichier RHA" + Environment.NewLine + Ex.Message);
            }
        }

        public AppelDllExternes()
        {
        }
    }
}
