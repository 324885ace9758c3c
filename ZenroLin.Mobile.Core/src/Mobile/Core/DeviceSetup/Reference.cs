namespace ZenroLin.Mobile.Core.DeviceSetup {
    
    
    /// <remarks>
    /// Proxy of the device configuration service (Services/DeviceSetup.asmx): device upgrades,
    /// dependency files and configuration file changes. Every call carries the AuthHeader.
    /// </remarks>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5472")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DeviceSetupSoap", Namespace="http://tempuri.org/")]
    public partial class DeviceSetup : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private AuthHeader authHeaderValueField;
        
        /// <remarks/>
        public DeviceSetup() {
        }
        
        /// <remarks/>
        public AuthHeader AuthHeaderValue {
            get {
                return this.authHeaderValueField;
            }
            set {
                this.authHeaderValueField = value;
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetDependencies", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Dependency[] GetDependencies(string dependenciesFolder, string clientConfigKey, string deviceString) {
            object[] results = this.Invoke("GetDependencies", new object[] {
                        dependenciesFolder,
                        clientConfigKey,
                        deviceString});
            return ((Dependency[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetDeviceUpgrades", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Upgrade[] GetDeviceUpgrades(string clientConfigKey, System.Nullable<System.Guid> lastDeviceUpgradeGuid, string appVersion, string deviceString) {
            object[] results = this.Invoke("GetDeviceUpgrades", new object[] {
                        clientConfigKey,
                        lastDeviceUpgradeGuid,
                        appVersion,
                        deviceString});
            return ((Upgrade[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetDeviceConfigChanges", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DeviceConfigFile[] GetDeviceConfigChanges(string clientConfigKey, string deviceString, System.DateTime lastConfigUpdate) {
            object[] results = this.Invoke("GetDeviceConfigChanges", new object[] {
                        clientConfigKey,
                        deviceString,
                        lastConfigUpdate});
            return ((DeviceConfigFile[])(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.5420")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/", IsNullable=false)]
    public partial class AuthHeader : System.Web.Services.Protocols.SoapHeader {
        
        private string usernameField;
        
        private string passwordField;
        
        /// <remarks/>
        public string Username {
            get {
                return this.usernameField;
            }
            set {
                this.usernameField = value;
            }
        }
        
        /// <remarks/>
        public string Password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.5420")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class Dependency {
        
        private string urlField;
        
        private string mD5ChecksumField;
        
        /// <remarks/>
        public string Url {
            get {
                return this.urlField;
            }
            set {
                this.urlField = value;
            }
        }        
        /// <remarks/>
        public string MD5Checksum {
            get {
                return this.mD5ChecksumField;
            }
            set {
                this.mD5ChecksumField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.5420")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class DeviceConfigFile {
        
        private string fileNameField;
        
        private string bodyField;
        
        private System.DateTime lastUpdatedField;
        
        /// <remarks/>
        public string FileName {
            get {
                return this.fileNameField;
            }
            set {
                this.fileNameField = value;
            }
        }        
        /// <remarks/>
        public string Body {
            get {
                return this.bodyField;
            }
            set {
                this.bodyField = value;
            }
        }        
        /// <remarks/>
        public System.DateTime LastUpdated {
            get {
                return this.lastUpdatedField;
            }
            set {
                this.lastUpdatedField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.5420")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class Upgrade {
        
        private System.Guid deviceUpgradeGuidField;
        
        private string upgradeFileLocationField;
        
        private string upgradeFileDestinationField;
        
        private string mD5ChecksumField;
        
        private bool executeFileField;
        
        private bool doNotOverwriteField;
        
        private bool rebootField;
        
        private string versionField;
        
        private System.DateTime creationDateField;
        
        /// <remarks/>
        public System.Guid DeviceUpgradeGuid {
            get {
                return this.deviceUpgradeGuidField;
            }
            set {
                this.deviceUpgradeGuidField = value;
            }
        }        
        /// <remarks/>
        public string UpgradeFileLocation {
            get {
                return this.upgradeFileLocationField;
            }
            set {
                this.upgradeFileLocationField = value;
            }
        }        
        /// <remarks/>
        public string UpgradeFileDestination {
            get {
                return this.upgradeFileDestinationField;
            }
            set {
                this.upgradeFileDestinationField = value;
            }
        }        
        /// <remarks/>
        public string MD5Checksum {
            get {
                return this.mD5ChecksumField;
            }
            set {
                this.mD5ChecksumField = value;
            }
        }        
        /// <remarks/>
        public bool ExecuteFile {
            get {
                return this.executeFileField;
            }
            set {
                this.executeFileField = value;
            }
        }        
        /// <remarks/>
        public bool DoNotOverwrite {
            get {
                return this.doNotOverwriteField;
            }
            set {
                this.doNotOverwriteField = value;
            }
        }        
        /// <remarks/>
        public bool Reboot {
            get {
                return this.rebootField;
            }
            set {
                this.rebootField = value;
            }
        }        
        /// <remarks/>
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }        
        /// <remarks/>
        public System.DateTime CreationDate {
            get {
                return this.creationDateField;
            }
            set {
                this.creationDateField = value;
            }
        }
    }
}
