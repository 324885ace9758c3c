/*
 * Client proxy for a SOAP web service that takes a vehicle registration number and returns one
 * record tying that vehicle to a route, a user and driver name, and a work item with its status.
 * TripDataService derives from SoapHttpClientProtocol, so the synchronous call and the Begin/End
 * pair both send the registration number as the only argument of the GetTripVehicleContract
 * operation. The response is deserialized by XmlSerializer into TripVehicleContract, a plain
 * property bag. No state is shared between calls beyond the protocol's own settings, such as Url.
 */
namespace ZenroLin.Mobile.WorkItems.wsTripDataService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="TripDataSoap", Namespace="http://tempuri.org/")]
    public class TripDataService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public TripDataService() {
            // Every instance starts at this fixed endpoint, so callers set Url after construction
            // to reach any other host.
            this.Url = "http://127.0.0.1/services/TripData.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetTripVehicleContract", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TripVehicleContract GetTripVehicleContract(string vehicleRegNo) {
            // Invoke matches the method name to the SoapDocumentMethod attribute above, sends the
            // wrapped literal request and blocks until the reply. A SOAP fault from the server is
            // thrown here as a SoapException.
            object[] results = this.Invoke("GetTripVehicleContract", new object[] {
                        vehicleRegNo});
            // The returned array holds the return value first, followed by any out parameters, and
            // this operation has none.
            return ((TripVehicleContract)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetTripVehicleContract(string vehicleRegNo, System.AsyncCallback callback, object asyncState) {
            // This is the asynchronous form of the same request. The IAsyncResult it returns must
            // go to EndGetTripVehicleContract on this same instance.
            return this.BeginInvoke("GetTripVehicleContract", new object[] {
                        vehicleRegNo}, callback, asyncState);
        }
        
        /// <remarks/>
        public TripVehicleContract EndGetTripVehicleContract(System.IAsyncResult asyncResult) {
            // EndInvoke waits for the call if it has not yet finished. It rethrows any failure of
            // the request here rather than in BeginGetTripVehicleContract.
            object[] results = this.EndInvoke(asyncResult);
            return ((TripVehicleContract)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class TripVehicleContract {
        
        /// <summary>
        /// XmlSerializer fills these fields through the public properties by element name. An
        /// element missing from the response leaves its field at the default: null for strings,
        /// Guid.Empty for Guids and 0 for ints.
        /// </summary>
        private string vehicleRegNoField;
        
        private System.Guid vehicleGuidField;
        
        private int vehicleTypeIDField;
        
        private string routeNumberField;
        
        private System.Guid userGuidField;
        
        private string driverNameField;
        
        private System.Guid workItemGuidField;
        
        private int workItemStatusIDField;
        
        /// <remarks/>
        public string VehicleRegNo {
            get {
                return this.vehicleRegNoField;
            }
            set {
                this.vehicleRegNoField = value;
            }
        }
        
        /// <remarks/>
        public System.Guid VehicleGuid {
            get {
                return this.vehicleGuidField;
            }
            set {
                this.vehicleGuidField = value;
            }
        }
        
        /// <remarks/>
        public int VehicleTypeID {
            get {
                return this.vehicleTypeIDField;
            }
            set {
                this.vehicleTypeIDField = value;
            }
        }
        
        /// <remarks/>
        public string RouteNumber {
            get {
                return this.routeNumberField;
            }
            set {
                this.routeNumberField = value;
            }
        }
        
        /// <remarks/>
        public System.Guid UserGuid {
            get {
                return this.userGuidField;
            }
            set {
                this.userGuidField = value;
            }
        }
        
        /// <remarks/>
        public string DriverName {
            get {
                return this.driverNameField;
            }
            set {
                this.driverNameField = value;
            }
        }
        
        /// <remarks/>
        public System.Guid WorkItemGuid {
            get {
                return this.workItemGuidField;
            }
            set {
                this.workItemGuidField = value;
            }
        }
        
        /// <remarks/>
        public int WorkItemStatusID {
            get {
                return this.workItemStatusIDField;
            }
            set {
                this.workItemStatusIDField = value;
            }
        }
    }
}
