namespace WinOxy.Properties {
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("800, 600")]
        public global::System.Drawing.Size MainFrmSize {
            get {
                return ((global::System.Drawing.Size)(this["MainFrmSize"]));
            }
            set {
                this["MainFrmSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point MainFrmLocation {
            get {
                return ((global::System.Drawing.Point)(this["MainFrmLocation"]));
            }
            set {
                this["MainFrmLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.Forms.FormWindowState MainFrmWindowState {
            get {
                return ((global::System.Windows.Forms.FormWindowState)(this["MainFrmWindowState"]));
            }
            set {
                this["MainFrmWindowState"] = value;
            }
        }
    }
}
