using System.Runtime.CompilerServices;
using System.Configuration;

namespace MultiWorld_Explorer.Properties {
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
            
        private static Settings defaultInstance = new Settings();

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    }
}
