// Stand-in for the maker's OutilsDisque library (Windows drive information). Under Mono there is
// no drive A:: the volume name is always empty, so the form never unmounts a virtual floppy.
using System;

namespace OutilsDisque
{
    public class OLecteur
    {
        public static string RenvoiNomVolume(string sLecteur)
        {
            return String.Empty;
        }
    }
}
