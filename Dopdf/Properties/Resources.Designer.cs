namespace Dopdf.Properties {
    /// <summary>
    ///   A strongly-typed resource class for the two report logos (blank placeholders).
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Dopdf.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap logo_FenraTia_na_raporty {
            get {
                return (global::System.Drawing.Bitmap)ResourceManager.GetObject("logo_FenraTia_na_raporty");
            }
        }

        internal static global::System.Drawing.Bitmap logo_BRALETOR_na_raporty {
            get {
                return (global::System.Drawing.Bitmap)ResourceManager.GetObject("logo_BRALETOR_na_raporty");
            }
        }
    }
}
