namespace WinOxy.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("WinOxy.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string stringWinOxy {
            get {
                return ResourceManager.GetString("stringWinOxy", resourceCulture);
            }
        }

        internal static string stringBeginWork {
            get {
                return ResourceManager.GetString("stringBeginWork", resourceCulture);
            }
        }

        internal static string stringChangeChannel {
            get {
                return ResourceManager.GetString("stringChangeChannel", resourceCulture);
            }
        }

        internal static string stringDocCreated {
            get {
                return ResourceManager.GetString("stringDocCreated", resourceCulture);
            }
        }

        internal static string stringFragment {
            get {
                return ResourceManager.GetString("stringFragment", resourceCulture);
            }
        }

        internal static string stringKConst {
            get {
                return ResourceManager.GetString("stringKConst", resourceCulture);
            }
        }

        internal static string stringIKConst {
            get {
                return ResourceManager.GetString("stringIKConst", resourceCulture);
            }
        }

        internal static string stringKVar {
            get {
                return ResourceManager.GetString("stringKVar", resourceCulture);
            }
        }

        internal static string stringIKVar {
            get {
                return ResourceManager.GetString("stringIKVar", resourceCulture);
            }
        }

        internal static string stringIKPercentAmplitude2 {
            get {
                return ResourceManager.GetString("stringIKPercentAmplitude2", resourceCulture);
            }
        }

        internal static string stringMonitor {
            get {
                return ResourceManager.GetString("stringMonitor", resourceCulture);
            }
        }

        internal static string stringMonitoring {
            get {
                return ResourceManager.GetString("stringMonitoring", resourceCulture);
            }
        }

        internal static string stringMonitoring1 {
            get {
                return ResourceManager.GetString("stringMonitoring1", resourceCulture);
            }
        }

        internal static string stringMonitoring2 {
            get {
                return ResourceManager.GetString("stringMonitoring2", resourceCulture);
            }
        }

        internal static string stringNew {
            get {
                return ResourceManager.GetString("stringNew", resourceCulture);
            }
        }

        internal static string stringNoData {
            get {
                return ResourceManager.GetString("stringNoData", resourceCulture);
            }
        }

        internal static string stringNoDocument {
            get {
                return ResourceManager.GetString("stringNoDocument", resourceCulture);
            }
        }

        internal static string stringPause {
            get {
                return ResourceManager.GetString("stringPause", resourceCulture);
            }
        }

        internal static string stringPulse {
            get {
                return ResourceManager.GetString("stringPulse", resourceCulture);
            }
        }

        internal static string stringRecord {
            get {
                return ResourceManager.GetString("stringRecord", resourceCulture);
            }
        }

        internal static string stringRecording {
            get {
                return ResourceManager.GetString("stringRecording", resourceCulture);
            }
        }

        internal static string stringReview {
            get {
                return ResourceManager.GetString("stringReview", resourceCulture);
            }
        }

        internal static string stringSatur {
            get {
                return ResourceManager.GetString("stringSatur", resourceCulture);
            }
        }

        internal static string stringStop {
            get {
                return ResourceManager.GetString("stringStop", resourceCulture);
            }
        }

        internal static string stringUnknown {
            get {
                return ResourceManager.GetString("stringUnknown", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap btnEnvelope {
            get {
                object obj = ResourceManager.GetObject("btnEnvelope", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap btnFar {
            get {
                object obj = ResourceManager.GetObject("btnFar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap btnIKConst {
            get {
                object obj = ResourceManager.GetObject("btnIKConst", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap btnIKVar {
            get {
                object obj = ResourceManager.GetObject("btnIKVar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap btnKConst {
            get {
                object obj = ResourceManager.GetObject("btnKConst", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap btnKVar {
            get {
                object obj = ResourceManager.GetObject("btnKVar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap btnNear {
            get {
                object obj = ResourceManager.GetObject("btnNear", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap btnTrend {
            get {
                object obj = ResourceManager.GetObject("btnTrend", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap master_bkg {
            get {
                object obj = ResourceManager.GetObject("master_bkg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap trends {
            get {
                object obj = ResourceManager.GetObject("trends", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
