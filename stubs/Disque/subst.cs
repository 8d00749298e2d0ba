// Stand-in for the Windows SUBST command (virtual drive A: over a folder). Under Mono there are no
// drive letters: nothing is mounted, the folder itself keeps the image file.
using System;

namespace commun
{
    public class subst
    {
        public static bool Mount(string sLecteur, string sRepertoire)
        {
            return true;
        }

        public static bool Unmount(string sLecteur, string sRepertoire)
        {
            return true;
        }
    }
}
