namespace ZenroLin.Mobile.WorkItems.wsCases {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CasesSoap", Namespace="http://tempuri.org/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(System.Guid[]))]
    public class Cases : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public Cases() {
            this.Url = "http://accesscontrol.example/services/cases.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCase", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CaseContract GetCase(string id) {
            object[] results = this.Invoke("GetCase", new object[] {
                        id});
            return ((CaseContract)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetCase(string id, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetCase", new object[] {
                        id}, callback, asyncState);
        }
        
        /// <remarks/>
        public CaseContract EndGetCase(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CaseContract)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCaseWaitForApproval", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CaseContract GetCaseWaitForApproval(string id) {
            object[] results = this.Invoke("GetCaseWaitForApproval", new object[] {
                        id});
            return ((CaseContract)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetCaseWaitForApproval(string id, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetCaseWaitForApproval", new object[] {
                        id}, callback, asyncState);
        }
        
        /// <remarks/>
        public CaseContract EndGetCaseWaitForApproval(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CaseContract)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddCase", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OperationResult AddCase(string username, string membershipNumber, string symptom, string cellphone, string comments) {
            object[] results = this.Invoke("AddCase", new object[] {
                        username,
                        membershipNumber,
                        symptom,
                        cellphone,
                        comments});
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddCase(string username, string membershipNumber, string symptom, string cellphone, string comments, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddCase", new object[] {
                        username,
                        membershipNumber,
                        symptom,
                        cellphone,
                        comments}, callback, asyncState);
        }
        
        /// <remarks/>
        public OperationResult EndAddCase(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddCaseWaitForApproval", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CaseContract AddCaseWaitForApproval(string username, string membershipNumber, string symptom, string cellphone, string comments) {
            object[] results = this.Invoke("AddCaseWaitForApproval", new object[] {
                        username,
                        membershipNumber,
                        symptom,
                        cellphone,
                        comments});
            return ((CaseContract)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddCaseWaitForApproval(string username, string membershipNumber, string symptom, string cellphone, string comments, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddCaseWaitForApproval", new object[] {
                        username,
                        membershipNumber,
                        symptom,
                        cellphone,
                        comments}, callback, asyncState);
        }
        
        /// <remarks/>
        public CaseContract EndAddCaseWaitForApproval(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CaseContract)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/VerifyMemberAndCreatePin", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OperationResult VerifyMemberAndCreatePin(string PrincipalTelNo, string MemberTelNo) {
            object[] results = this.Invoke("VerifyMemberAndCreatePin", new object[] {
                        PrincipalTelNo,
                        MemberTelNo});
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginVerifyMemberAndCreatePin(string PrincipalTelNo, string MemberTelNo, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("VerifyMemberAndCreatePin", new object[] {
                        PrincipalTelNo,
                        MemberTelNo}, callback, asyncState);
        }
        
        /// <remarks/>
        public OperationResult EndVerifyMemberAndCreatePin(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Update", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OperationResult Update(string id, string username, string result) {
            object[] results = this.Invoke("Update", new object[] {
                        id,
                        username,
                        result});
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUpdate(string id, string username, string result, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Update", new object[] {
                        id,
                        username,
                        result}, callback, asyncState);
        }
        
        /// <remarks/>
        public OperationResult EndUpdate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/RedeemCase", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OperationResult RedeemCase(string id, string userGuid, string workItemGuid) {
            object[] results = this.Invoke("RedeemCase", new object[] {
                        id,
                        userGuid,
                        workItemGuid});
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRedeemCase(string id, string userGuid, string workItemGuid, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RedeemCase", new object[] {
                        id,
                        userGuid,
                        workItemGuid}, callback, asyncState);
        }
        
        /// <remarks/>
        public OperationResult EndRedeemCase(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SendPushNotification", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OperationResult SendPushNotification(string deviceToken, string alert, string sound) {
            object[] results = this.Invoke("SendPushNotification", new object[] {
                        deviceToken,
                        alert,
                        sound});
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSendPushNotification(string deviceToken, string alert, string sound, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SendPushNotification", new object[] {
                        deviceToken,
                        alert,
                        sound}, callback, asyncState);
        }
        
        /// <remarks/>
        public OperationResult EndSendPushNotification(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SendCaseApprovalPushNotification", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OperationResult SendCaseApprovalPushNotification(string caseId) {
            object[] results = this.Invoke("SendCaseApprovalPushNotification", new object[] {
                        caseId});
            return ((OperationResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSendCaseApprovalPushNotification(string caseId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SendCaseApprovalPushNotification", new object[] {
                        caseId}, callback, asyncState);
        }
        
        /// <remarks/>
        public OperationResult EndSendCaseApprovalPushNotification(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((OperationResult)(results[0]));
        }
    }
}
