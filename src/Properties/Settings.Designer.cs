namespace Navigator.Brivetia.Services.SensorFunctions.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=db-server.example;Initial Catalog=Universal;Integrated Security=True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string UniversalConnectionString {
            get {
                return ((string)(this["UniversalConnectionString"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=db-server.example;Initial Catalog=Globe;Persist Security Info=True;User ID" +
            "=MainGlobe;Password=<password>;Connect Timeout=600")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string GlobeConnectionString {
            get {
                return ((string)(this["GlobeConnectionString"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=db-server.example;Initial Catalog=GlobeTeya;Persist Security Info=True;User" +
            " ID=MainGlobe;Password=<password>;Connect Timeout=600")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string GlobeTeyaConnectionString {
            get {
                return ((string)(this["GlobeTeyaConnectionString"]));
            }
        }
    }
}
