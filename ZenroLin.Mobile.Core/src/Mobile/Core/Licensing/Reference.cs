namespace ZenroLin.Mobile.Core.Licensing {
    
    
    /// <remarks>
    /// Proxy of the licence service (Services/Lic.asmx). Val returns the client id the device is
    /// licensed for; zero or less means not licensed.
    /// </remarks>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5472")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LicSoap", Namespace="http://tempuri.org/")]
    public partial class Lic : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public Lic() {
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Val", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int Val(string deviceId, string userName, string serviceUrl, string data, System.DateTime deviceUtcNow, string clientVersion, string deviceString, string appVersion, string tapiSerialNumber, string tapiSubscriberId) {
            object[] results = this.Invoke("Val", new object[] {
                        deviceId,
                        userName,
                        serviceUrl,
                        data,
                        deviceUtcNow,
                        clientVersion,
                        deviceString,
                        appVersion,
                        tapiSerialNumber,
                        tapiSubscriberId});
            return ((int)(results[0]));
        }
    }
}
