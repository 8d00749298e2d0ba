/*
 * Exposes a week-number calculation from the native nosem.dll library, which maps a date string to
 * an integer, through a static wrapper method.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace traitement.sejour
{
    public class AppelDllExternes
    {
        [DllImport("nosem.dll", EntryPoint = "no_semaine", CallingConvention = CallingConvention.StdCall)]
        private static extern int NoSemaine(string date);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int CalculNumSem(string drep)
        {
            // Passes the date string unchanged to the native call and returns its integer result
            // as is.
            return NoSemaine(drep);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AppelDllExternes()
        {
        }

    }
}
