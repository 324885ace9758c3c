namespace ZenroLin.Mobile.WorkItems.wsTripDataService {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum enumWorkItemStatusses {
        
        /// <remarks/>
        Pending,
        
        /// <remarks/>
        Issued,
        
        /// <remarks/>
        Synchronized,
        
        /// <remarks/>
        Accepted,
        
        /// <remarks/>
        InProgress,
        
        /// <remarks/>
        Completed,
        
        /// <remarks/>
        Rejected,
        
        /// <remarks/>
        Closed,
        
        /// <remarks/>
        Deleted,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum enumWorkItemSystemTypes {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        LeaveHomeBaseOdometerReading,
        
        /// <remarks/>
        PickupStartedOdometerReading,
        
        /// <remarks/>
        PickupCompletedOdometerReading,
        
        /// <remarks/>
        ArrivedAtDropOff,
        
        /// <remarks/>
        DropOffCompletedOdometerReading,
        
        /// <remarks/>
        GoToSafePlaceOdometerReading,
        
        /// <remarks/>
        ReturnToHomeBaseOdometerReading,
        
        /// <remarks/>
        GoToSafePlace,
        
        /// <remarks/>
        CustomerVisit,
        
        /// <remarks/>
        CustomerVisitDocument,
        
        /// <remarks/>
        DriverObservationReport,
        
        /// <remarks/>
        TrafficIssue,
        
        /// <remarks/>
        Spillage,
        
        /// <remarks/>
        ChangeTruck,
        
        /// <remarks/>
        RestBreak,
        
        /// <remarks/>
        AttendantSignature,
        
        /// <remarks/>
        DriverSignature,
        
        /// <remarks/>
        SparesCheck,
        
        /// <remarks/>
        Case,
        
        /// <remarks/>
        CallMe,
        
        /// <remarks/>
        ArrivedAtPickupOdometerReading,
        
        /// <remarks/>
        Adhoc,
        
        /// <remarks/>
        PunctureRepair,
        
        /// <remarks/>
        Authorization,
        
        /// <remarks/>
        CapturePayment,
        
        /// <remarks/>
        BatteryTest,
        
        /// <remarks/>
        WinchDown,
        
        /// <remarks/>
        WinchUp,
        
        /// <remarks/>
        Locksmith,
        
        /// <remarks/>
        Route,
        
        /// <remarks/>
        RoadsideAssistance,
        
        /// <remarks/>
        Collection,
        
        /// <remarks/>
        Delivery,
        
        /// <remarks/>
        Diagnosis,
        
        /// <remarks/>
        Available,
        
        /// <remarks/>
        UnAvailable,
        
        /// <remarks/>
        Completion,
        
        /// <remarks/>
        Survey,
        
        /// <remarks/>
        Invoice,
        
        /// <remarks/>
        SelectCustomer,
        
        /// <remarks/>
        StartOffload,
        
        /// <remarks/>
        DeviceAcceptance,
        
        /// <remarks/>
        StatusUpdate,
        
        /// <remarks/>
        EndOffload,
        
        /// <remarks/>
        Left,
        
        /// <remarks/>
        Right,
        
        /// <remarks/>
        Back,
        
        /// <remarks/>
        Front,
        
        /// <remarks/>
        Inside,
        
        /// <remarks/>
        Full,
        
        /// <remarks/>
        Empty,
        
        /// <remarks/>
        ScanVehicleLicense,
        
        /// <remarks/>
        ScanDriversLicense,
        
        /// <remarks/>
        ScanTrailerLicense,
        
        /// <remarks/>
        Synchronize,
        
        /// <remarks/>
        Logout,
    }
}
