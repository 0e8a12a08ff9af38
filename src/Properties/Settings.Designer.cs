namespace XF_Web_Concise.Properties {
    /// <summary>
    /// XF_Web_Concise.Properties.Settings 的强类型包装器。
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://192.168.0.10/admif/wsif.asmx")]
        public string XF_Web_Concise_SendMessage_WSIF {
            get {
                return ((string)(this["XF_Web_Concise_SendMessage_WSIF"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://192.168.0.10/TORLATECComInterface/torlatec_ws.asmx")]
        public string XF_Web_Concise_InterfaceWS_torlatec_ws {
            get {
                return ((string)(this["XF_Web_Concise_InterfaceWS_torlatec_ws"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://192.168.0.10/TORLATECComInterface/sendemail_ws.asmx")]
        public string XF_Web_Concise_SendEmailWS_sendemail_ws {
            get {
                return ((string)(this["XF_Web_Concise_SendEmailWS_sendemail_ws"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://192.168.0.254/bzztcwi/Entrance.asmx")]
        public string XF_Web_Concise_WSPhoto_Entrance {
            get {
                return ((string)(this["XF_Web_Concise_WSPhoto_Entrance"]));
            }
        }
    }
}
