/*
 * Wraps two native DLL entry points. genrha is called with the cdecl convention and eight string
 * arguments. no_semaine is called with stdcall and one folder string. Both public wrappers pass
 * their arguments straight through and return the native integer unchanged.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace CommunAgrafSSR {
    public class AppelDllExternes {

        // appel de la DLL standard d'anonymisation externe
        [DllImport("genrha.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int genrha(string drhs, string diris, string mois, string an, string typt, string noVersion, string drha, string dtable);

        // appel de la DLL de numérotation des semaines
        [DllImport("nosem.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int no_semaine(string drep);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int goGenrha(string FicEntree, string FicSortie, string Mois, string Annee, string TypTraitement, string VerGenrha, string RepSortie, string RepTable) {
            try {
                // Only managed exceptions raised by the call itself are caught, such as a missing
                // DLL or entry point. They are rethrown as a plain Exception carrying just the
                // original message text after a French prefix.
                return genrha(FicEntree, FicSortie, Mois, Annee, TypTraitement, VerGenrha, RepSortie, RepTable);
            }
            catch (System.Exception ex){
                throw new System.Exception("Problème lors de l'anonymisation du fichier" + System.Environment.NewLine + ex.Message); 
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int CalculNumSem(string drep) {
            // Unlike goGenrha, nothing is caught here, so any failure to load or call nosem.dll
            // reaches the caller as is.
            return no_semaine(drep);
        }
    }
}
