/*
 * Gives typed, read-only access to the two localized strings CTL and LOG_CTL stored in the
 * embedded resource named after this class. The one ResourceManager is shared by every property,
 * and each lookup passes the Culture value that callers may set beforehand. If no culture is set,
 * the manager falls back to the current UI culture.
 */
namespace AGRAF_SSR.service
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Ssp_Ctl
    {
        static global::System.Resources.ResourceManager resourceMan;

        static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Ssp_Ctl()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The manager is built on first access and then reused, so it is only created when
                // a string is first read.
                if ((object.ReferenceEquals(resourceMan, null)))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AGRAF_SSR.service.Ssp_Ctl", typeof(Ssp_Ctl).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Setting this changes the language of every later CTL and LOG_CTL lookup, since both pass
        /// resourceCulture to GetString.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ctrl-C pour sortie.
        /// </summary>
        internal static string CTL
        {
            get
            {
                // GetString returns null when the key is missing from both the chosen culture and
                // the neutral resources.
                return ResourceManager.GetString("CTL", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à CTRL-C pour sortie...
        /// </summary>
        internal static string LOG_CTL
        {
            get
            {
                return ResourceManager.GetString("LOG_CTL", resourceCulture);
            }
        }
    }
}
