/*
 * Exposes the version of the assembly containing this code, as its first three components.
 */
using System;
using System.Reflection;

namespace CtrlCompSSR.COMMUN
{
    public class OConfig
    {
        public static string AssemblyVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
            }
        }
    }
}
