namespace ZenroLin.Mobile.Core {
    
    
    /// <remarks>
    /// Proxy of the ZenroLin server's data service (ZenroLinService/Data.asmx): login, sync table
    /// definitions, server changes, work item status and location, logout and uploads, and the
    /// sync service contract (GetServerInfo, GetSchema, GetChanges, ApplyChanges) that
    /// ServerSyncProviderProxy calls on it. Its URL and timeout come from the configuration.
    /// </remarks>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5472")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DataSoap", Namespace="http://tempuri.org/")]
    public partial class ConfiguredSyncWebServiceProxy : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public ConfiguredSyncWebServiceProxy(string url) {
            this.Url = url;
            this.Timeout = ZenroLin.Mobile.Configuration.AppConfig.WebRequestTimeout;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Login", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ZenroLin.Shared.Core.LoginResult Login(string userName, string password, string deviceId) {
            object[] results = this.Invoke("Login", new object[] {
                        userName,
                        password,
                        deviceId});
            return ((ZenroLin.Shared.Core.LoginResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Logout", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Logout(string userName, string deviceId) {
            this.Invoke("Logout", new object[] {
                        userName,
                        deviceId});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLogout(string userName, string deviceId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Logout", new object[] {
                        userName,
                        deviceId}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndLogout(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ServerDatabaseVersion", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ServerDatabaseVersion() {
            object[] results = this.Invoke("ServerDatabaseVersion", new object[0]);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetSyncTables", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ZenroLin.Shared.Core.SyncTableDefinition[] GetSyncTables() {
            object[] results = this.Invoke("GetSyncTables", new object[0]);
            return ((ZenroLin.Shared.Core.SyncTableDefinition[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SyncCompleted", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SyncCompleted(System.Guid userGuid, int durationSeconds, string syncEvents) {
            this.Invoke("SyncCompleted", new object[] {
                        userGuid,
                        durationSeconds,
                        syncEvents});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSyncCompleted(System.Guid userGuid, int durationSeconds, string syncEvents, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SyncCompleted", new object[] {
                        userGuid,
                        durationSeconds,
                        syncEvents}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSyncCompleted(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddWorkItemLocation", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OperationResult AddWorkItemLocation(System.Guid userGuid, System.Guid workItemGuid, int workItemStatusID, int workItemSystemTypeID, decimal longitude, decimal latitude, bool triangulated, System.DateTime locationDate, string cellTowerID, int cellSignalLevel, float speedKmph, float heading, float altitude, int satellites, string data, System.DateTime clientUtcNow, System.Nullable<System.Guid> workItemTemplateItemGuid) {
            object[] results = this.Invoke("AddWorkItemLocation", new object[] {
                        userGuid,
                        workItemGuid,
                        workItemStatusID,
                        workItemSystemTypeID,
                        longitude,
                        latitude,
                        triangulated,
                        locationDate,
                        cellTowerID,
                        cellSignalLevel,
                        speedKmph,
                        heading,
                        altitude,
                        satellites,
                        data,
                        clientUtcNow,
                        workItemTemplateItemGuid});
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddWorkItemLocation(System.Guid userGuid, System.Guid workItemGuid, int workItemStatusID, int workItemSystemTypeID, decimal longitude, decimal latitude, bool triangulated, System.DateTime locationDate, string cellTowerID, int cellSignalLevel, float speedKmph, float heading, float altitude, int satellites, string data, System.DateTime clientUtcNow, System.Nullable<System.Guid> workItemTemplateItemGuid, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddWorkItemLocation", new object[] {
                        userGuid,
                        workItemGuid,
                        workItemStatusID,
                        workItemSystemTypeID,
                        longitude,
                        latitude,
                        triangulated,
                        locationDate,
                        cellTowerID,
                        cellSignalLevel,
                        speedKmph,
                        heading,
                        altitude,
                        satellites,
                        data,
                        clientUtcNow,
                        workItemTemplateItemGuid}, callback, asyncState);
        }
        
        /// <remarks/>
        public OperationResult EndAddWorkItemLocation(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddWorkItemStatusOnly", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OperationResult AddWorkItemStatusOnly(System.Guid userGuid, System.Guid workItemGuid, int workItemStatusID, int workItemSystemTypeID, string data, System.DateTime clientUtcNow, System.Nullable<System.Guid> workItemTemplateItemGuid) {
            object[] results = this.Invoke("AddWorkItemStatusOnly", new object[] {
                        userGuid,
                        workItemGuid,
                        workItemStatusID,
                        workItemSystemTypeID,
                        data,
                        clientUtcNow,
                        workItemTemplateItemGuid});
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddWorkItemStatusOnly(System.Guid userGuid, System.Guid workItemGuid, int workItemStatusID, int workItemSystemTypeID, string data, System.DateTime clientUtcNow, System.Nullable<System.Guid> workItemTemplateItemGuid, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddWorkItemStatusOnly", new object[] {
                        userGuid,
                        workItemGuid,
                        workItemStatusID,
                        workItemSystemTypeID,
                        data,
                        clientUtcNow,
                        workItemTemplateItemGuid}, callback, asyncState);
        }
        
        /// <remarks/>
        public OperationResult EndAddWorkItemStatusOnly(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UploadClientExceptionsLog", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UploadClientExceptionsLog(string userGuid, byte[] file) {
            this.Invoke("UploadClientExceptionsLog", new object[] {
                        userGuid,
                        file});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UploadClientDatabase", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UploadClientDatabase(string userGuid, byte[] file) {
            this.Invoke("UploadClientDatabase", new object[] {
                        userGuid,
                        file});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetServerTableChanges", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetServerTableChanges(System.Guid userGuid, Microsoft.Synchronization.Data.SyncGroupMetadata clientMetadata, Microsoft.Synchronization.Data.SyncSession session) {
            object[] results = this.Invoke("GetServerTableChanges", new object[] {
                        userGuid,
                        clientMetadata,
                        session});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetServerInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Microsoft.Synchronization.Data.SyncServerInfo GetServerInfo(Microsoft.Synchronization.Data.SyncSession session) {
            object[] results = this.Invoke("GetServerInfo", new object[] {
                        session});
            return ((Microsoft.Synchronization.Data.SyncServerInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetSchema", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Microsoft.Synchronization.Data.SyncSchema GetSchema(string[] tableNames, Microsoft.Synchronization.Data.SyncSession session) {
            object[] results = this.Invoke("GetSchema", new object[] {
                        tableNames,
                        session});
            return ((Microsoft.Synchronization.Data.SyncSchema)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetChanges", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Microsoft.Synchronization.Data.SyncContext GetChanges(Microsoft.Synchronization.Data.SyncGroupMetadata groupMetadata, Microsoft.Synchronization.Data.SyncSession syncSession) {
            object[] results = this.Invoke("GetChanges", new object[] {
                        groupMetadata,
                        syncSession});
            return ((Microsoft.Synchronization.Data.SyncContext)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ApplyChanges", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Microsoft.Synchronization.Data.SyncContext ApplyChanges(Microsoft.Synchronization.Data.SyncGroupMetadata groupMetadata, System.Data.DataSet dataSet, Microsoft.Synchronization.Data.SyncSession syncSession) {
            object[] results = this.Invoke("ApplyChanges", new object[] {
                        groupMetadata,
                        dataSet,
                        syncSession});
            return ((Microsoft.Synchronization.Data.SyncContext)(results[0]));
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
        
        /// <remarks>200 means the operation succeeded.</remarks>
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
