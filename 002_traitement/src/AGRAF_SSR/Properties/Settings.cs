/*
 * Supplies an empty public constructor for the partial settings class.
 */
namespace AGRAF_SSR.Properties {
    
    
    internal sealed partial class Settings {
        
        public Settings() {
        }
    }
}
