using System;
using System.Reflection;

namespace CtlFichComp.COMMUN
{
    /// <summary>
    /// Classe concernant la configuration du projet CtlFichComp
    /// </summary>
    public class OConfig
    {

        /// <summary>
        /// récupére la version de l'assembly, en string, sur ses trois premiers nombres
        /// </summary>
        public static string AssemblyVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
            }
        }
    }
}
