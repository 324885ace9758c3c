/*
 * Holds the data contracts that the Cases SOAP client reads its replies into, both in the
 * tempuri.org XML namespace. CaseContract carries a case record and OperationResult an operation's
 * outcome. Each public property is a plain get and set over a private field with no checks or
 * conversion, so XmlSerializer fills and reads them as they are, and callers get back exactly what
 * was last stored.
 */
namespace ZenroLin.Mobile.WorkItems.wsCases {
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class CaseContract {
        
        /// <summary>
        /// String fields stay null when the reply has no matching element.
        /// </summary>
        private string caseIDField;
        
        /// <summary>
        /// An int, so a missing element reads as 0, which looks the same as a real 0.
        /// </summary>
        private int dayIDField;

        private string membershipNumberField;
        
        private string cellphoneField;
        
        private string commentsField;
        
        private string customerIDField;
        
        /// <summary>
        /// Kept as raw text, with no mapping to known codes here.
        /// </summary>
        private string statusCodeField;
        
        private string symptomField;
        
        /// <remarks/>
        public string CaseID {
            get {
                // Returns the field as stored, with no fallback when it is null.
                return this.caseIDField;
            }
            set {
                this.caseIDField = value;
            }
        }
        
        /// <remarks/>
        public int DayID {
            get {
                return this.dayIDField;
            }
            set {
                this.dayIDField = value;
            }
        }
        
        /// <remarks/>
        public string MembershipNumber {
            get {
                return this.membershipNumberField;
            }
            set {
                this.membershipNumberField = value;
            }
        }
        
        /// <remarks/>
        public string Cellphone {
            get {
                return this.cellphoneField;
            }
            set {
                this.cellphoneField = value;
            }
        }
        
        /// <remarks/>
        public string Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        /// <remarks/>
        public string CustomerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
        
        /// <remarks/>
        public string StatusCode {
            get {
                return this.statusCodeField;
            }
            set {
                this.statusCodeField = value;
            }
        }
        
        /// <remarks/>
        public string Symptom {
            get {
                return this.symptomField;
            }
            set {
                this.symptomField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class OperationResult {
        
        /// <summary>
        /// A missing element leaves this at 0, like any int field.
        /// </summary>
        private int returnCodeField;
        
        private string operationIdentityField;
        
        private string operationStatusField;
        
        private string messageField;
        
        private string debugInformationField;
        
        /// <summary>
        /// Typed as object, so XmlSerializer can only build it as a type it has been told about.
        /// The Cases client declares Guid[] through XmlInclude, so a Guid array can arrive here.
        /// </summary>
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
                // Callers must check and cast the value themselves, since no type is fixed here.
                return this.returnValueField;
            }
            set {
                this.returnValueField = value;
            }
        }
    }
    
    
}
