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
        /// récupére la version de l'assembly, en string, tronqué à ses 5 premiers caractères
        /// </summary>
        public static string AssemblyVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(0, 5);
            }
        }
    }
}
