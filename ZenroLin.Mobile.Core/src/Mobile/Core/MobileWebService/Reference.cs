namespace ZenroLin.Mobile.Core.MobileWebService {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5472")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(System.Guid[]))]
    [System.Web.Services.WebServiceBindingAttribute(Name="MobileSoap", Namespace="http://tempuri.org/")]
    public partial class Mobile : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <remarks/>
        public Mobile() {
            this.Url = "http://services.example/services/Mobile.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddException", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OperationResult AddException(string Type, string Exception, string userId, string ErrorCode) {
            object[] results = this.Invoke("AddException", new object[] {
                        Type,
                        Exception,
                        userId,
                        ErrorCode});
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddException(string Type, string Exception, string userId, string ErrorCode, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddException", new object[] {
                        Type,
                        Exception,
                        userId,
                        ErrorCode}, callback, asyncState);
        }
        
        /// <remarks/>
        public OperationResult EndAddException(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddMessageLogByParams", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OperationResult AddMessageLogByParams(string Type, string MessageID, string Message, string userId, int status) {
            object[] results = this.Invoke("AddMessageLogByParams", new object[] {
                        Type,
                        MessageID,
                        Message,
                        userId,
                        status});
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddMessageLogByParams(string Type, string MessageID, string Message, string userId, int status, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddMessageLogByParams", new object[] {
                        Type,
                        MessageID,
                        Message,
                        userId,
                        status}, callback, asyncState);
        }
        
        /// <remarks/>
        public OperationResult EndAddMessageLogByParams(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OperationResult)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.5420")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class OperationResult {
        
        private int returnCodeField;
        
        private string operationIdentityField;
        
        private string operationStatusField;
        
        private string messageField;
        
        private string debugInformationField;
        
        private object returnValueField;
        
        /// <remarks/>
        public int ReturnCode {
            get {
                return this.returnCodeField;
            }
            set {
                this.returnCodeField = value;
            }
        }
        
        /// <remarks/>
        public string OperationIdentity {
            get {
                return this.operationIdentityField;
            }
            set {
                this.operationIdentityField = value;
            }
        }
        
        /// <remarks/>
        public string OperationStatus {
            get {
                return this.operationStatusField;
            }
            set {
                this.operationStatusField = value;
            }
        }
        
        /// <remarks/>
        public string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        /// <remarks/>
        public string DebugInformation {
            get {
                return this.debugInformationField;
            }
            set {
                this.debugInformationField = value;
            }
        }
        
        /// <remarks/>
        public object ReturnValue {
            get {
                return this.returnValueField;
            }
            set {
                this.returnValueField = value;
            }
        }
    }
}
