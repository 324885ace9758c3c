/*
 * Shared numeric enums for client sync states and commands, users, vehicles, trips, payments,
 * notifications and work items. Each member without an explicit value takes the previous value
 * plus one, so inserting or reordering a member shifts every later number; the worked values noted
 * below follow that rule.
 */
using ZenroLin.Shared.Enums;

namespace ZenroLin.Shared.Core
{
    /// <summary>
    /// Byte-backed, so each state fits one byte: Ping=1, Sync=2, Received=3, PingReceived=4,
    /// Unknown=5, Garbage=6, and PingReceivedPlusDate is pinned to 255. No member is 0, the
    /// default.
    /// </summary>
    public enum ClientState : byte
    {
        Ping = 0x01, Sync, Received, PingReceived, Unknown, Garbage, PingReceivedPlusDate = 0xff
    }
    /// <summary>
    /// Counting resumes after None=0, not after Disconnect=99: SyncAll=1, SyncMessages=2, Ping=3,
    /// Logout=4, Exit=5, ClearData=6, Reboot=7, RebootOnLogout=8.
    /// </summary>
    public enum ClientCommand
    {
        Disconnect = 99, None = 0, SyncAll, SyncMessages, Ping, Logout, Exit, ClearData, Reboot, RebootOnLogout
    }
}

namespace ZenroLin.Shared.Enums
{
    public enum UpDownNormal
    {
        UpOnly,
        DownOnly,
        Normal
    }
    public enum enumAcImageType
    {
        Unknown,
        SADLCard,
        SADLFacial,
        Facial,
        Numberplate,
        Fingerprint
    }
    public enum enumAccidentActions
    {
        Unknown,
        Create,
        Assign,
        Accept,
        Award,
        Reject
    }
    /// <summary>
    /// Starts at 1, so the default 0 names no member. CollectionAndDelivery=3 equals
    /// Collection|Delivery numerically, but Load=4 is a plain value.
    /// </summary>
    public enum enumCollectionDelivery
    {
        Collection = 1,
        Delivery = 2,
        CollectionAndDelivery = 3,
        Load = 4
    }
    /// <summary>
    /// Despite the name, values run 0 to 4 in sequence and are not bit flags: RICA|ReferenceNumber
    /// gives 3, which is EMDI.
    /// </summary>
    public enum enumCustomerVisitDocumentFlag
    {
        None = 0,
        RICA = 1,
        /// <summary>
        /// Carries a Description attribute with the text "Ref#"; the numeric value stays 2.
        /// </summary>
        [Description("Ref#")]
        ReferenceNumber = 2,
        EMDI = 3,
        ServiceType = 4
    }
    public enum enumCustomerVisitDocumentType
    {
        Null,
        ScheduledCollection,
        ScheduledDelivery,
        AdHocCollection,
        AdHocDelivery,
        Load,
        Primary,
        Secondary,
        IncomingParts,
        UnAuthorisedOutgoingParts,
        OutgoingParts,
        CollectParts
    }
    /// <summary>
    /// Import=1 and Export=2, so the default 0 names no member.
    /// </summary>
    public enum enumInterfaceDirection
    {
        Import = 0x01,
        Export = 0x02
    }
    public enum enumNotificationType
    {
        POD,
        Speeding,
        ExceededDuration,
        ExcessIdle,
        Overload,
        LeaveRoute,
        Refueling,
        TrafficOffence,
        TollGate,
        /// <summary>
        /// Pinned to 10 after TollGate=8, so 9 is unused; the remaining members follow as 11, 12
        /// and 13.
        /// </summary>
        Endorsement = 10,
        CustomerVisitRejected,
        CustomerVisitDocumentRejected,
        DailyNotification
    }
    public enum enumPaymentStates
    {
        Created,
        Approved,
        Declined,
        Aborted,
        Error
    }
    /// <summary>
    /// Starts at 1 and runs Messages=2 through Patch=8; the default 0 names no member.
    /// </summary>
    public enum enumSyncEvents
    {
        AfterLogin = 1,
        Messages,
        OnLoginAndSync,
        OnSyncOnly,
        BusinessIntelligence,
        ChangeDriver,
        FullSync,
        Patch
    }
    public enum enumTripStatusses
    {
        Loading_Security,
        Loading_Loading,
        Loading_Secure,
        Loading_Depart,
        Offloading_Security,
        Offloading_Offload,
        Offloading_Depart,
        Done
    }
    /// <summary>
    /// Driver=1, so RecoveryAssistant is 13 and 0 names no member.
    /// </summary>
    public enum enumUserTypes
    {
        Driver = 1,
        Runner,
        Administrator,
        Manager,
        Tester,
        Loader,
        RefuelingAttendant,
        Vehicle,
        Operator,
        Inspector,
        SecondarySecurity,
        CODBank,
        RecoveryAssistant
    }
    public enum enumVehicleTypes
    {
        Unknown,
        Automatic,
        Manual,
        MotorCycle,
        /// <summary>
        /// Bus jumps to 17 and Trailer to 50 after MotorCycle=3.
        /// </summary>
        Bus = 17,
        Trailer = 50
    }
    /// <summary>
    /// Pending=0 is the default; Completed=5, Rejected=6, Cancelled=10 and Suspended=15 by implicit
    /// counting.
    /// </summary>
    public enum enumWorkItemStatusses
    {
        Pending,
        Issued,
        Synchronized,
        Accepted,
        InProgress,
        Completed,
        Rejected,
        Closed,
        Deleted,
        Active,
        Cancelled,
        Failed,
        Forfeit,
        ResolvedUnsucessfully,
        Skipped,
        Suspended
    }
    public enum enumWorkItemSystemTypes
    {
        None,
        LeaveHomeBaseOdometerReading,
        PickupStartedOdometerReading,
        PickupCompletedOdometerReading,
        ArrivedAtDropOff,
        DropOffCompletedOdometerReading,
        GoToSafePlaceOdometerReading,
        ReturnToHomeBaseOdometerReading,
        GoToSafePlace,
        CustomerVisit,
        CustomerVisitDocument,
        DriverObservationReport,
        TrafficIssue,
        Spillage,
        ChangeTruck,
        RestBreak,
        AttendantSignature,
        DriverSignature,
        SparesCheck,
        Case,
        CallMe,
        ArrivedAtPickupOdometerReading,
        Adhoc,
        PunctureRepair,
        Authorization,
        CapturePayment,
        BatteryTest,
        WinchDown,
        WinchUp,
        Locksmith,
        Route,
        RoadsideAssistance,
        Collection,
        Delivery,
        Diagnosis,
        Available,
        UnAvailable,
        Completion,
        Survey,
        Invoice,
        SelectCustomer,
        StartOffload,
        DeviceAcceptance,
        /// <summary>
        /// Pinned to 44 after DeviceAcceptance=42, leaving 43 unused; EndOffload then counts on
        /// from 45 to SecurityCheckExit=57.
        /// </summary>
        StatusUpdate = 44,
        EndOffload,
        Left,
        Right,
        Back,
        Front,
        Inside,
        Full,
        Empty,
        ScanVehicleLicense,
        ScanDriversLicense,
        ScanTrailerLicense,
        SecurityCheckEntrance,
        SecurityCheckExit,
        /// <summary>
        /// Jumps to 76 and continues with Logout=77 up to UpdateTimeSlot=84, matching
        /// Synchronize=76 and Logout=77 in enumWorkItemTypes. Other shared names do not line up:
        /// RestBreak is 15 here but 47 there, while SelectCustomer is 40 in both.
        /// </summary>
        Synchronize = 76,
        Logout,
        LineHaul,
        Stop,
        MobileAndServer,
        Standard,
        RefuelingSummaryStart,
        RefuelingSummaryEnd,
        UpdateTimeSlot
    }
    public enum enumWorkItemTypes
    {
        /// <summary>
        /// ClientType is -1, so Manual is 0, the default value.
        /// </summary>
        ClientType = -1,
        Manual,
        Location,
        ScanIn,
        ScanOut,
        Signature,
        CustomerDetail,
        VehicleRecovery,
        DynamicForm,
        DeviceAcceptanceSignature,
        SendSMS,
        Phone,
        Browser,
        TakePhoto,
        ExecuteSQL,
        LookupItemMultiSelect,
        OdometerReading,
        CODAtCollection,
        CODAtDelivery,
        CollectionSummary,
        SelfPersistableDynamicForm,
        AssignAssistant,
        ScanCheckPoint,
        Pallet,
        OffloadProducts,
        VechicleInspection,
        ValidateCustomerVisitDocuments,
        CreateCustomerVisitDocumentsWorkItem,
        ScanOffloadProductsWorkItem,
        Refuelings,
        CheckInvoices,
        CollectDocuments,
        ReviewDocuments,
        DocumentAcceptance,
        PickList,
        Grouping,
        GrandParentPersistableDynamicForm,
        EditableWorklist,
        DeliverDocuments,
        CollectDocumentsAndParcels,
        DeliverDocumentsAndParcels,
        SelectCustomer,
        Automatic,
        TollRoad,
        Weighbridge,
        TrafficAccident,
        TrafficOffence,
        Breakdown,
        RestBreak,
        TrafficIssue,
        Spillage,
        RefuelingStations,
        GenericMultiSelect,
        CustomControl,
        GenericAbsentItemCheck,
        CollectParentWorkItem,
        VehicleRegistrationValidation,
        DocumentImaging,
        LoadDocumentsAndParcels,
        DriverObservationAdmin,
        DriverBriefing,
        ChangeDriver,
        PrintCustomerVisitNote,
        ValidateRemaingParcels,
        ReturnSecurityCheckPoint,
        VehicleSelect,
        CellTest,
        BatterySale,
        RootPersistableDynamicForm,
        ScanLicenseDisk,
        RoadsideAssistanceCapturePayment,
        ScanLicOdometerReading,
        CustomNavigation,
        GenericConfirmation,
        PrintPickupDropoffAssistanceWorkItem,
        PrintAndOrSearch,
        VehicleSelectInspection,
        /// <summary>
        /// VehicleSelectInspection is already 75, so pinning Synchronize to 76 keeps the sequence
        /// unbroken; a member inserted above it would push VehicleSelectInspection to 76 and make
        /// two members share that value.
        /// </summary>
        Synchronize = 76,
        /// <summary>
        /// Logout=77 is explicit but equals the implicit next value; CollectionSummarySign follows
        /// as 78 and CheckListGroupNameCheckBoxAndStringValues ends at 109.
        /// </summary>
        Logout = 77,
        CollectionSummarySign,
        LookupItemCombo,
        CascadingLookupItemCombo,
        RepairCascadingLookupItemCombo,
        MapShapeWorkItem,
        HotSwapLogin,
        DriverSignature,
        TankLevels,
        CollectProducts,
        StockTakeProducts,
        DeliverProducts,
        ConfirmSignatureWorkItem,
        PrincipalSelect,
        RouteDynamicFormWorkItem,
        CustomerVisitDynamicFormWorkItem,
        CheckingDynamicFormWorkItem,
        CheckingItemsSummaryWorkItem,
        GenericConfirmationShowHide,
        ScanDriversLicenseDisk,
        AddVehicle,
        RefuelingSummary,
        AccessControlWorkItem,
        AccessApprovalWorkItem,
        CustomerVisitSummaryDynamicFormWorkItem,
        ANPRWorkItem,
        CustomerContactsWorkItem,
        ScanOffloadDocuments,
        AddAdhocItemsCustomerVisit,
        CustomerVisitCollectSelectProducts,
        DynamicCustomerDetailView,
        DynamicCINDetailView,
        CheckListGroupNameCheckBoxAndStringValues
    }
}
