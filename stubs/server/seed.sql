-- Stand-in for the ZenroLin server: its data, run into a new SQLite store at every start (Store.cs then
-- adds the server's change tracking). The tables are the client's database as its code reads them;
-- GUIDs in lower case, dates 'yyyy-MM-dd HH:mm:ss' UTC, bits 0/1.

CREATE TABLE [WorkItems] (
[WorkItemGuid] uniqueidentifier NOT NULL,
[WorkItemName] nvarchar(255) NULL,
[WorkItemDescription] nvarchar(4000) NULL,
[WorkItemTypeID] int NOT NULL,
[WorkItemSystemTypeID] int NULL,
[OrderIndex] int NULL,
[UserGuid] uniqueidentifier NULL,
[ParentWorkItemGuid] uniqueidentifier NULL,
[WorkItemStatusID] int NOT NULL,
[IsAdHoc] bit NULL,
[CanReject] bit NULL,
[NotifyOnStatusChanged] bit NULL,
[WorkItemTemplateItemGuid] uniqueidentifier NULL,
[DateCompleted] datetime NULL,
[LastEditDate] datetime NULL,
[CreationDate] datetime NULL,
CONSTRAINT [PK_WorkItems] PRIMARY KEY ([WorkItemGuid])
);

CREATE TABLE [WorkItemTypes] (
[WorkItemTypeID] int NOT NULL,
[WorkItemTypeName] nvarchar(255) NULL,
[IsAutomatic] bit NULL,
[TypeFullName] nvarchar(255) NULL,
CONSTRAINT [PK_WorkItemTypes] PRIMARY KEY ([WorkItemTypeID])
);

CREATE TABLE [WorkItemProperties] (
[WorkItemPropertyGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[WorkItemGuid] uniqueidentifier NOT NULL,
[WorkItemPropertyName] nvarchar(255) NOT NULL,
[WorkItemPropertyValue] nvarchar(4000) NULL,
[LastEditDate] datetime NULL,
[CreationDate] datetime NULL,
CONSTRAINT [PK_WorkItemProperties] PRIMARY KEY ([WorkItemPropertyGuid])
);

CREATE TABLE [WorkItemTemplates] (
[WorkItemTemplateGuid] uniqueidentifier NOT NULL,
[WorkItemTemplateName] nvarchar(255) NULL,
[WorkItemTemplateTypeID] int NULL,
CONSTRAINT [PK_WorkItemTemplates] PRIMARY KEY ([WorkItemTemplateGuid])
);

CREATE TABLE [WorkItemTemplateItems] (
[WorkItemTemplateItemGuid] uniqueidentifier NOT NULL,
[WorkItemTemplateGuid] uniqueidentifier NOT NULL,
[ParentWorkItemTemplateItemGuid] uniqueidentifier NULL,
[Name] nvarchar(255) NULL,
[Description] nvarchar(1000) NULL,
[WorkItemTypeID] int NOT NULL,
[WorkItemSystemTypeID] int NULL,
[OrderIndex] int NULL,
[CanReject] bit NULL,
[NotifyOnStatusChanged] bit NULL,
[Condition] nvarchar(100) NULL,
CONSTRAINT [PK_WorkItemTemplateItems] PRIMARY KEY ([WorkItemTemplateItemGuid])
);

CREATE TABLE [WorkItemTemplateItemProperties] (
[WorkItemTemplateItemPropertyGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[WorkItemTemplateItemGuid] uniqueidentifier NOT NULL,
[WorkItemTemplateItemPropertyName] nvarchar(255) NOT NULL,
[WorkItemTemplateItemPropertyValue] nvarchar(4000) NULL,
CONSTRAINT [PK_WorkItemTemplateItemProperties] PRIMARY KEY ([WorkItemTemplateItemPropertyGuid])
);

CREATE TABLE [WorkItemStatusses] (
[WorkItemStatusID] int NOT NULL,
[WorkItemStatusName] nvarchar(100) NULL,
CONSTRAINT [PK_WorkItemStatusses] PRIMARY KEY ([WorkItemStatusID])
);

CREATE TABLE [WorkItemSystemTypes] (
[WorkItemSystemTypeID] int NOT NULL,
[WorkItemSystemTypeName] nvarchar(100) NULL,
CONSTRAINT [PK_WorkItemSystemTypes] PRIMARY KEY ([WorkItemSystemTypeID])
);

CREATE TABLE [WorkItemTemplateTypes] (
[WorkItemTemplateTypeID] int NOT NULL,
[WorkItemTemplateTypeName] nvarchar(100) NULL,
CONSTRAINT [PK_WorkItemTemplateTypes] PRIMARY KEY ([WorkItemTemplateTypeID])
);

CREATE TABLE [WorkItemValues] (
[WorkItemGuid] uniqueidentifier NOT NULL,
[Varchar1] nvarchar(255) NULL,
[Varchar2] nvarchar(255) NULL,
[Varchar3] nvarchar(255) NULL,
[Text1] ntext NULL,
[Text2] ntext NULL,
[Bit1] bit NULL,
[Int1] int NULL,
[VehicleType] int NULL,
CONSTRAINT [PK_WorkItemValues] PRIMARY KEY ([WorkItemGuid])
);

CREATE TABLE [WorkItemLookupItems] (
[WorkItemLookupItemGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[WorkItemGuid] uniqueidentifier NOT NULL,
[GroupName] nvarchar(100) NOT NULL,
[Code] nvarchar(100) NOT NULL,
[Checked] bit NULL,
[Value] nvarchar(4000) NULL,
[LastEditDate] datetime NULL,
[CreationDate] datetime NULL,
CONSTRAINT [PK_WorkItemLookupItems] PRIMARY KEY ([WorkItemLookupItemGuid])
);

CREATE TABLE [LookupItems] (
[LookupItemGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[GroupName] nvarchar(100) NOT NULL,
[Code] nvarchar(100) NOT NULL,
[Name] nvarchar(255) NULL,
[Sequence] int NULL,
[Description] nvarchar(1000) NULL,
[Action] nvarchar(255) NULL,
CONSTRAINT [PK_LookupItems] PRIMARY KEY ([LookupItemGuid])
);

CREATE TABLE [Users] (
[UserGuid] uniqueidentifier NOT NULL,
[UserName] nvarchar(100) NULL,
[Password] nvarchar(100) NULL,
[FirstName] nvarchar(100) NULL,
[LastName] nvarchar(100) NULL,
[VehicleRegNo] nvarchar(50) NULL,
[BranchID] int NULL,
[PrincipalID] nvarchar(50) NULL,
[UserTypeID] int NULL,
[IpAddress] nvarchar(50) NULL,
[IpAddressLastUpdated] datetime NULL,
[Active] bit NULL,
[LastLoginDate] datetime NULL,
[LastDeviceAcceptanceDate] datetime NULL,
[LastEditDate] datetime NULL,
[CreationDate] datetime NULL,
CONSTRAINT [PK_Users] PRIMARY KEY ([UserGuid])
);

CREATE TABLE [Locations] (
[LocationGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[UserGuid] uniqueidentifier NULL,
[WorkItemGuid] uniqueidentifier NULL,
[Longitude] float NULL,
[Latitude] float NULL,
[LocationDate] datetime NULL,
[DateLogged] datetime NULL,
[Triangulated] bit NULL,
[WorkItemStatusID] int NULL,
[NotifiedOnStatusChanged] bit NULL,
[WorkItemSystemTypeID] int NULL,
[CellTowerID] nvarchar(50) NULL,
[CellSignalLevel] int NULL,
[SpeedKmph] real NULL,
[Heading] real NULL,
[Altitude] real NULL,
[Satelites] int NULL,
[Data] ntext NULL,
[ETA] datetime NULL,
[RemainingDistance] nvarchar(50) NULL,
[LastEditDate] datetime NULL,
[CreationDate] datetime NULL,
CONSTRAINT [PK_Locations] PRIMARY KEY ([LocationGuid])
);

CREATE TABLE [DatabaseVersions] (
[DatabaseVersionID] int NOT NULL,
[CreationDate] datetime NULL,
CONSTRAINT [PK_DatabaseVersions] PRIMARY KEY ([DatabaseVersionID])
);

CREATE TABLE [DistanceTrackers] (
[DistanceTrackerGuid] uniqueidentifier NOT NULL,
[StartOdometerReadingGuid] uniqueidentifier NULL,
[StopOdometerReadingGuid] uniqueidentifier NULL,
[GPSDistanceTraveled] float NULL,
[LastLongitude] float NULL,
[LastLatitude] float NULL,
[LastAltitude] float NULL,
CONSTRAINT [PK_DistanceTrackers] PRIMARY KEY ([DistanceTrackerGuid])
);

CREATE TABLE [ExceptionLogs] (
[ExceptionLogGuid] uniqueidentifier NOT NULL,
[UserGuid] uniqueidentifier NULL,
[ExceptionType] nvarchar(255) NULL,
[ExceptionMessage] ntext NULL,
[LastEditDate] datetime NULL,
[CreationDate] datetime NULL,
CONSTRAINT [PK_ExceptionLogs] PRIMARY KEY ([ExceptionLogGuid])
);

CREATE TABLE [Messages] (
[MessageGuid] uniqueidentifier NOT NULL,
[UserGuid] uniqueidentifier NULL,
[MessageBody] nvarchar(4000) NULL,
[Date] datetime NULL,
[Received] bit NULL,
[ReceivedDate] datetime NULL,
[Sent] bit NULL,
[SentDate] datetime NULL,
[CreationDate] datetime NULL,
CONSTRAINT [PK_Messages] PRIMARY KEY ([MessageGuid])
);

CREATE TABLE [Signatures] (
[SignatureGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[WorkItemGuid] uniqueidentifier NOT NULL,
[SignatureData] ntext NULL,
[SignatureBy] nvarchar(255) NULL,
[DateLogged] datetime NULL,
[EmployeeNumber] nvarchar(50) NULL,
[Designation] nvarchar(100) NULL,
CONSTRAINT [PK_Signatures] PRIMARY KEY ([SignatureGuid])
);

CREATE TABLE [Principals] (
[PrincipalID] nvarchar(50) NOT NULL,
[PrincipalName] nvarchar(255) NULL,
[PrincipalTelNo] nvarchar(50) NULL,
[ContactName] nvarchar(255) NULL,
[Address] nvarchar(1000) NULL,
[VatNumber] nvarchar(50) NULL,
[RegistrationNumber] nvarchar(50) NULL,
[Website] nvarchar(255) NULL,
[PickupTimeFrom] datetime NULL,
[PickupTimeTo] datetime NULL,
[Longitude] numeric(18,8) NULL,
[Latitude] numeric(18,8) NULL,
CONSTRAINT [PK_Principals] PRIMARY KEY ([PrincipalID])
);

CREATE TABLE [Customers] (
[CustomerID] nvarchar(50) NOT NULL,
[CustomerName] nvarchar(255) NULL,
[ContactName] nvarchar(255) NULL,
[ContactNumber] nvarchar(50) NULL,
[Address] nvarchar(1000) NULL,
[PickupTimeFrom] datetime NULL,
[PickupTimeTo] datetime NULL,
[Longitude] numeric(18,8) NULL,
[Latitude] numeric(18,8) NULL,
[PrincipalID] nvarchar(50) NULL,
[CustomerTypeID] int NULL,
CONSTRAINT [PK_Customers] PRIMARY KEY ([CustomerID])
);

CREATE TABLE [Contacts] (
[ContactGuid] uniqueidentifier NOT NULL,
[CustomerID] nvarchar(50) NULL,
[ContactName] nvarchar(255) NULL,
[ContactNumber] nvarchar(50) NULL,
[DeviceToken] nvarchar(255) NULL,
CONSTRAINT [PK_Contacts] PRIMARY KEY ([ContactGuid])
);

CREATE TABLE [Branches] (
[BranchID] int NOT NULL,
[BranchName] nvarchar(255) NULL,
CONSTRAINT [PK_Branches] PRIMARY KEY ([BranchID])
);

CREATE TABLE [Vehicles] (
[VehicleGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[Barcode] nvarchar(50) NULL,
[VehicleRegNo] nvarchar(50) NULL,
[SIM] nvarchar(50) NULL,
[Capacity] float NULL,
[VehicleTypeID] int NULL,
[Active] bit NULL,
[CreationDate] datetime NULL,
CONSTRAINT [PK_Vehicles] PRIMARY KEY ([VehicleGuid])
);

CREATE TABLE [VehicleTypes] (
[VehicleTypeID] int NOT NULL,
[VehicleTypeName] nvarchar(100) NULL,
[VehicleImage] nvarchar(255) NULL,
[InspectionWorkItemTemplateGuid] uniqueidentifier NULL,
CONSTRAINT [PK_VehicleTypes] PRIMARY KEY ([VehicleTypeID])
);

CREATE TABLE [CheckPoints] (
[CheckpointID] int NOT NULL,
[Barcode] nvarchar(50) NULL,
[CheckpointName] nvarchar(255) NULL,
CONSTRAINT [PK_CheckPoints] PRIMARY KEY ([CheckpointID])
);

CREATE TABLE [PalletTypes] (
[PalletTypeCode] nvarchar(50) NOT NULL,
[PalletTypeName] nvarchar(255) NULL,
CONSTRAINT [PK_PalletTypes] PRIMARY KEY ([PalletTypeCode])
);

CREATE TABLE [Products] (
[ProductGuid] uniqueidentifier NOT NULL,
[Barcode] nvarchar(100) NULL,
[ProductTypeLookupCode] nvarchar(50) NULL,
[ProductTitle] nvarchar(255) NULL,
[Amount] money NULL,
[Active] bit NULL,
CONSTRAINT [PK_Products] PRIMARY KEY ([ProductGuid])
);

CREATE TABLE [BarcodeItems] (
[LookupGuid] uniqueidentifier NOT NULL,
[BarCode] nvarchar(100) NULL,
[Data] ntext NULL,
[LockToWorkItemGuid] uniqueidentifier NULL,
CONSTRAINT [PK_BarcodeItems] PRIMARY KEY ([LookupGuid])
);

CREATE TABLE [Loads] (
[WorkItemGuid] uniqueidentifier NOT NULL,
[LoadNumber] nvarchar(50) NULL,
CONSTRAINT [PK_Loads] PRIMARY KEY ([WorkItemGuid])
);

CREATE TABLE [CheckingItems] (
[WorkItemGuid] uniqueidentifier NOT NULL,
[IdealResult] int NULL,
[RiskIndex] int NULL,
[Color] nvarchar(50) NULL,
CONSTRAINT [PK_CheckingItems] PRIMARY KEY ([WorkItemGuid])
);

CREATE TABLE [Routes] (
[RouteGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[WorkItemGuid] uniqueidentifier NOT NULL,
[RouteNumber] nvarchar(100) NULL,
[UserGuid] uniqueidentifier NULL,
[VehicleRegNo] nvarchar(50) NULL,
[RouteDate] datetime NULL,
[CreationDate] datetime NULL,
[ReturnSecurityParcelLoadCount] int NULL,
CONSTRAINT [PK_Routes] PRIMARY KEY ([RouteGuid])
);

CREATE TABLE [CustomerVisits] (
[ReferenceID] nvarchar(100) NOT NULL,
[WorkItemGuid] uniqueidentifier NOT NULL,
[UserGuid] uniqueidentifier NULL,
[Date] datetime NULL,
[VehicleRegNo] nvarchar(50) NULL,
[AccountNumber] nvarchar(50) NULL,
[PrincipalID] nvarchar(50) NULL,
[OrderNumber] nvarchar(100) NULL,
[ContactName] nvarchar(255) NULL,
[Address1] nvarchar(255) NULL,
[Address2] nvarchar(255) NULL,
[Address3] nvarchar(255) NULL,
[Address4] nvarchar(255) NULL,
[Address5] nvarchar(255) NULL,
[PickupTimeFrom] datetime NULL,
[PickupTimeTo] datetime NULL,
[CustomerVisitStatusCode] nvarchar(50) NULL,
[CustomerID] nvarchar(50) NULL,
[CustomerName] nvarchar(255) NULL,
[ContactNumber] nvarchar(50) NULL,
[CustomerVisitTypeID] int NULL,
[ServiceCode] nvarchar(50) NULL,
[CellNo] nvarchar(50) NULL,
[Comments] nvarchar(4000) NULL,
[CreationDate] datetime NULL,
CONSTRAINT [PK_CustomerVisits] PRIMARY KEY ([ReferenceID])
);

CREATE TABLE [CustomerVisitDocuments] (
[DocumentID] nvarchar(100) NOT NULL,
[WorkItemGuid] uniqueidentifier NULL,
[ReferenceID] nvarchar(100) NULL,
[NumberOfPages] int NULL,
[Collect] bit NULL,
[COD] bit NULL,
[QuantityOrdered] int NULL,
[QuantityDelivered] int NULL,
[DocumentTypeID] int NULL,
[DocumentStatusCode] nvarchar(50) NULL,
[FlagID] int NULL,
[DocumentBarcode] nvarchar(100) NULL,
[OrderNumber] nvarchar(100) NULL,
[PrincipalID] nvarchar(50) NULL,
[CustomerID] nvarchar(50) NULL,
[Amount] int NULL,
CONSTRAINT [PK_CustomerVisitDocuments] PRIMARY KEY ([DocumentID])
);

CREATE TABLE [CustomerVisitDocumentProducts] (
[DocumentID] nvarchar(100) NOT NULL,
[LineNumber] int NOT NULL,
[WorkItemGuid] uniqueidentifier NULL,
[ProductCode] nvarchar(100) NULL,
[QuantityOrdered] int NULL,
[QuantityDelivered] int NULL,
[QuantityStatusCode] nvarchar(50) NULL,
[ProductDescription] nvarchar(255) NULL,
[ProductBarcode] nvarchar(100) NULL,
[ProductInfo] nvarchar(4000) NULL,
[ProductUnitPrice] money NULL,
[ProductWeight] float NULL,
CONSTRAINT [PK_CustomerVisitDocumentProducts] PRIMARY KEY ([DocumentID], [LineNumber])
);

CREATE TABLE [Pallets] (
[PalletGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[WorkItemGuid] uniqueidentifier NOT NULL,
[PalletTypeCode] nvarchar(50) NULL,
[Quantity] int NULL,
[Collected] bit NULL,
CONSTRAINT [PK_Pallets] PRIMARY KEY ([PalletGuid])
);

CREATE TABLE [ScanItems] (
[ScanItemGuid] uniqueidentifier NOT NULL,
[WorkItemGuid] uniqueidentifier NULL,
[ScanItemCode] nvarchar(100) NULL,
[ScanInNumber] int NULL,
[LookupGuid] uniqueidentifier NULL,
CONSTRAINT [PK_ScanItems] PRIMARY KEY ([ScanItemGuid])
);

CREATE TABLE [ScannedCheckPoints] (
[ScannedCheckPointGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[WorkItemGuid] uniqueidentifier NOT NULL,
[CheckPointID] int NULL,
CONSTRAINT [PK_ScannedCheckPoints] PRIMARY KEY ([ScannedCheckPointGuid])
);

CREATE TABLE [ProductEntries] (
[ProductEntryGuid] uniqueidentifier NOT NULL,
[ProductGuid] uniqueidentifier NULL,
[Quantity] int NULL,
[Modifier] int NULL,
[Comment] nvarchar(1000) NULL,
[ReferenceNumber] nvarchar(100) NULL,
[WorkItemGuid] uniqueidentifier NULL,
[CustomerID] nvarchar(50) NULL,
CONSTRAINT [PK_ProductEntries] PRIMARY KEY ([ProductEntryGuid])
);

CREATE TABLE [Photos] (
[PhotoGuid] uniqueidentifier NOT NULL,
[WorkItemGuid] uniqueidentifier NOT NULL,
[PhotoData] ntext NULL,
[FileName] nvarchar(255) NULL,
[PhotoText] nvarchar(4000) NULL,
[CountryCode] nvarchar(10) NULL,
[ConfidenceLevel] float NULL,
[RecognitionTime] float NULL,
[Metadata] ntext NULL,
[DateLogged] datetime NULL,
CONSTRAINT [PK_Photos] PRIMARY KEY ([PhotoGuid])
);

CREATE TABLE [OdometerReadings] (
[OdometerReadingGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[WorkItemGuid] uniqueidentifier NOT NULL,
[OdometerReading] int NULL,
[VehicleRegNo] nvarchar(50) NULL,
[GPSDistanceTraveled] float NULL,
[ValidationReason] nvarchar(255) NULL,
CONSTRAINT [PK_OdometerReadings] PRIMARY KEY ([OdometerReadingGuid])
);

CREATE TABLE [Refuelings] (
[RefuelingGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[WorkItemGuid] uniqueidentifier NOT NULL,
[OdometerReading] int NULL,
[VehicleRegNo] nvarchar(50) NULL,
[VehicleCode] nvarchar(50) NULL,
[DriverUserGuid] uniqueidentifier NULL,
[CustomerID] nvarchar(50) NULL,
[FuelVendorCode] nvarchar(50) NULL,
[PreMeterReading] float NULL,
[PostMeterReading] float NULL,
[NetMeterReading] float NULL,
[Litres] float NULL,
[Amount] money NULL,
[ValidationReason] nvarchar(255) NULL,
[LastEditDate] datetime NULL,
[CreationDate] datetime NULL,
CONSTRAINT [PK_Refuelings] PRIMARY KEY ([RefuelingGuid])
);

CREATE TABLE [TankLevels] (
[WorkItemGuid] uniqueidentifier NOT NULL,
[TankNumber] nvarchar(50) NULL,
[PreDeliveryMeterReading] float NULL,
[PostDeliveryMeterReading] float NULL,
[NetMeterReading] float NULL,
CONSTRAINT [PK_TankLevels] PRIMARY KEY ([WorkItemGuid])
);

CREATE TABLE [Weighbridges] (
[WorkItemGuid] uniqueidentifier NOT NULL,
[TicketData] ntext NULL,
[GrossMass] float NULL,
[TareMass] float NULL,
[NettMass] float NULL,
CONSTRAINT [PK_Weighbridges] PRIMARY KEY ([WorkItemGuid])
);

CREATE TABLE [TollRoads] (
[WorkItemGuid] uniqueidentifier NOT NULL,
[VehicleRegNo] nvarchar(50) NULL,
CONSTRAINT [PK_TollRoads] PRIMARY KEY ([WorkItemGuid])
);

CREATE TABLE [TrafficAccidents] (
[WorkItemGuid] uniqueidentifier NOT NULL,
[VehicleRegNo] nvarchar(50) NULL,
CONSTRAINT [PK_TrafficAccidents] PRIMARY KEY ([WorkItemGuid])
);

CREATE TABLE [TrafficOffences] (
[WorkItemGuid] uniqueidentifier NOT NULL,
[VehicleRegNo] nvarchar(50) NULL,
CONSTRAINT [PK_TrafficOffences] PRIMARY KEY ([WorkItemGuid])
);

CREATE TABLE [Breakdowns] (
[WorkItemGuid] uniqueidentifier NOT NULL,
[VehicleRegNo] nvarchar(50) NULL,
CONSTRAINT [PK_Breakdowns] PRIMARY KEY ([WorkItemGuid])
);

CREATE TABLE [Drawings] (
[WorkItemGuid] uniqueidentifier NOT NULL,
[DrawingData] ntext NULL,
CONSTRAINT [PK_Drawings] PRIMARY KEY ([WorkItemGuid])
);

CREATE TABLE [LicenseDisks] (
[WorkItemGuid] uniqueidentifier NOT NULL,
[LicenseDiskData] ntext NULL,
[RegNo] nvarchar(50) NULL,
[Registernumber] nvarchar(50) NULL,
[VehicleDescription] nvarchar(255) NULL,
[Make] nvarchar(100) NULL,
[Model] nvarchar(100) NULL,
[Colour] nvarchar(50) NULL,
[EngineNum] nvarchar(50) NULL,
CONSTRAINT [PK_LicenseDisks] PRIMARY KEY ([WorkItemGuid])
);

CREATE TABLE [DriversLicenseDisks] (
[WorkItemGuid] uniqueidentifier NOT NULL,
[DriversLicenseDiskData] ntext NULL,
[FirstName] nvarchar(100) NULL,
[LastName] nvarchar(100) NULL,
CONSTRAINT [PK_DriversLicenseDisks] PRIMARY KEY ([WorkItemGuid])
);

CREATE TABLE [WorkItemAssistants] (
[WorkItemGuid] uniqueidentifier NOT NULL,
[AssistantUserGuid] uniqueidentifier NULL,
CONSTRAINT [PK_WorkItemAssistants] PRIMARY KEY ([WorkItemGuid])
);

CREATE TABLE [MapPoints] (
[MapPointGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[WorkItemGuid] uniqueidentifier NOT NULL,
CONSTRAINT [PK_MapPoints] PRIMARY KEY ([MapPointGuid])
);

CREATE TABLE [VehicleRecoveries] (
[VehicleRecoveryID] nvarchar(50) NOT NULL,
[WorkItemGuid] uniqueidentifier NULL,
[FirstName] nvarchar(100) NULL,
[Surname] nvarchar(100) NULL,
[Address] nvarchar(1000) NULL,
[ContactTel] nvarchar(50) NULL,
[Latitude] numeric(18,8) NULL,
[Longitude] numeric(18,8) NULL,
[MembershipNumber] nvarchar(50) NULL,
[InvoiceNumber] nvarchar(50) NULL,
[FCNumber] nvarchar(50) NULL,
[Amount] money NULL,
[CODShortageReason] nvarchar(255) NULL,
[CODAmount] float NULL,
[CODAmountAtCollection] float NULL,
[CODAmountAtDelivery] float NULL,
[TowingFee] float NULL,
[PaymentOptionLookupCode] nvarchar(50) NULL,
[CODAuthorization] nvarchar(50) NULL,
CONSTRAINT [PK_VehicleRecoveries] PRIMARY KEY ([VehicleRecoveryID])
);

CREATE TABLE [VehicleRecoveryDeliveries] (
[VehicleRecoveryDeliveryGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[VehicleRecoveryID] nvarchar(50) NULL,
[WorkItemGuid] uniqueidentifier NULL,
[DeliveryCompanyName] nvarchar(255) NULL,
[DeliveryContactPerson] nvarchar(255) NULL,
[DeliveryContactNumber] nvarchar(50) NULL,
[DeliveryAddress] nvarchar(1000) NULL,
[DeliveryLatitude] numeric(18,8) NULL,
[DeliveryLongitude] numeric(18,8) NULL,
CONSTRAINT [PK_VehicleRecoveryDeliveries] PRIMARY KEY ([VehicleRecoveryDeliveryGuid])
);

CREATE TABLE [VehicleRecoveryInspections] (
[VehicleRecoveryID] nvarchar(50) NOT NULL,
[WorkItemGuid] uniqueidentifier NULL,
CONSTRAINT [PK_VehicleRecoveryInspections] PRIMARY KEY ([VehicleRecoveryID])
);

CREATE TABLE [Diagnoses] (
[DiagnosisGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[WorkItemGuid] uniqueidentifier NOT NULL,
[ProductGuid] uniqueidentifier NULL,
[ProductPrice] money NULL,
[ProductQuantity] float NULL,
[OldProductReturned] bit NULL,
[OldProductPrice] money NULL,
[VatAmount] money NULL,
[TotalPrice] money NULL,
[Cell1] float NULL,
[Cell2] float NULL,
[Cell3] float NULL,
[Cell4] float NULL,
[Cell5] float NULL,
[Cell6] float NULL,
[Cell7] float NULL,
[Cell17] float NULL,
[Variance] float NULL,
CONSTRAINT [PK_Diagnoses] PRIMARY KEY ([DiagnosisGuid])
);

CREATE TABLE [Cases] (
[CaseGuid] uniqueidentifier NOT NULL,
[UserGuid] uniqueidentifier NULL,
CONSTRAINT [PK_Cases] PRIMARY KEY ([CaseGuid])
);

CREATE TABLE [CaseWorkItems] (
[CaseGuid] uniqueidentifier NOT NULL,
[WorkItemGuid] uniqueidentifier NOT NULL,
CONSTRAINT [PK_CaseWorkItems] PRIMARY KEY ([CaseGuid], [WorkItemGuid])
);

CREATE TABLE [ServiceActivities] (
[ServiceActivityGuid] uniqueidentifier NOT NULL DEFAULT (newid()),
[CaseGuid] uniqueidentifier NULL,
[WorkItemGuid] uniqueidentifier NULL,
[ScheduledStart] datetime NULL,
[ScheduledEnd] datetime NULL,
CONSTRAINT [PK_ServiceActivities] PRIMARY KEY ([ServiceActivityGuid])
);

CREATE TABLE [CaseProducts] (
[CaseProductGuid] uniqueidentifier NOT NULL,
[CaseGuid] uniqueidentifier NULL,
[Title] nvarchar(255) NULL,
[ProductGuid] uniqueidentifier NULL,
[Quantity] int NULL,
[QuantityAllocated] int NULL,
[QuantityUsed] int NULL,
[QuantityAbsent] int NULL,
[AbsentReasonCode] nvarchar(50) NULL,
[DateAbsent] datetime NULL,
[StatusLookupCode] nvarchar(50) NULL,
[UnitLookupCode] nvarchar(50) NULL,
[Amount] money NULL,
[StatusCodeReason] nvarchar(255) NULL,
[AllocatedFromBootStockGuid] uniqueidentifier NULL,
[CreationDate] datetime NULL,
CONSTRAINT [PK_CaseProducts] PRIMARY KEY ([CaseProductGuid])
);

CREATE TABLE [AbsentCaseProducts] (
[AbsentCaseProductGuid] uniqueidentifier NOT NULL,
[CaseProductGuid] uniqueidentifier NULL,
[WorkItemGuid] uniqueidentifier NULL,
[DateAbsent] datetime NULL,
[Active] bit NULL,
[CreationDate] datetime NULL,
CONSTRAINT [PK_AbsentCaseProducts] PRIMARY KEY ([AbsentCaseProductGuid])
);

CREATE TABLE [Resources] (
[ResourceGuid] uniqueidentifier NOT NULL,
[UserGuid] uniqueidentifier NULL,
[RegistrationSerialNumber] nvarchar(100) NULL,
CONSTRAINT [PK_Resources] PRIMARY KEY ([ResourceGuid])
);

CREATE TABLE [BootStock] (
[BootStockGuid] uniqueidentifier NOT NULL,
[AllocatedToResourceGuid] uniqueidentifier NULL,
[ProductGuid] uniqueidentifier NULL,
[Name] nvarchar(255) NULL,
[SerialNumber] nvarchar(100) NULL,
[Quantity] int NULL,
[QuantityAllocated] int NULL,
[QuantityAbsent] int NULL,
[QuantityUsed] int NULL,
[AbsentReasonCode] nvarchar(50) NULL,
[DateAbsent] datetime NULL,
[IsInspectionItem] bit NULL,
[ModifiedDate] datetime NULL,
CONSTRAINT [PK_BootStock] PRIMARY KEY ([BootStockGuid])
);

CREATE TABLE [AbsentBootStock] (
[AbsentBootStockGuid] uniqueidentifier NOT NULL,
[BootStockGuid] uniqueidentifier NULL,
[WorkItemGuid] uniqueidentifier NULL,
[DateAbsent] datetime NULL,
[Active] bit NULL,
[CreationDate] datetime NULL,
CONSTRAINT [PK_AbsentBootStock] PRIMARY KEY ([AbsentBootStockGuid])
);
-- WorkItemTypes: ID = the member's number in enumWorkItemTypes (Shared/Core/enums.cs, implicit numbering),
-- which the work item classes name in their [WorkItemType] attribute. LookupItemMultiSelect has no class
-- with that attribute; its row names the class by TypeFullName, as the client resolves a type name first.
-- So does CustomerVisitCollectSelectProducts (the collection document SelectCustomerWorkItem creates): the
-- products to collect are chosen by CollectProductsWorkItem.
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES
 (-1, 'Client Type', 0, NULL),
 (0, 'Manual', 0, NULL),
 (1, 'Location', 0, NULL),
 (2, 'Scan In', 0, NULL),
 (3, 'Scan Out', 0, NULL),
 (4, 'Signature', 0, NULL),
 (5, 'Customer Detail', 0, NULL),
 (6, 'Vehicle Recovery', 0, NULL),
 (7, 'Dynamic Form', 0, NULL),
 (8, 'Device Acceptance Signature', 0, NULL),
 (9, 'Send SMS', 0, NULL),
 (10, 'Phone', 0, NULL),
 (11, 'Browser', 0, NULL),
 (12, 'Take Photo', 0, NULL),
 (13, 'Execute SQL', 0, NULL),
 (14, 'Lookup Item Multi Select', 0, 'ZenroLin.Mobile.WorkItems.LookupItemMultiSelectWorkItem'),
 (15, 'Odometer Reading', 0, NULL),
 (16, 'COD At Collection', 0, NULL),
 (17, 'COD At Delivery', 0, NULL),
 (18, 'Collection Summary', 0, NULL),
 (19, 'Self Persistable Dynamic Form', 0, NULL),
 (20, 'Assign Assistant', 0, NULL),
 (21, 'Scan Check Point', 0, NULL),
 (22, 'Pallet', 0, NULL),
 (23, 'Offload Products', 0, NULL),
 (24, 'Vechicle Inspection', 0, NULL),
 (25, 'Validate Customer Visit Documents', 0, NULL),
 (26, 'Create Customer Visit Documents Work Item', 0, NULL),
 (27, 'Scan Offload Products Work Item', 0, NULL),
 (28, 'Refuelings', 0, NULL),
 (29, 'Check Invoices', 0, NULL),
 (30, 'Collect Documents', 0, NULL),
 (31, 'Review Documents', 0, NULL),
 (32, 'Document Acceptance', 0, NULL),
 (33, 'Pick List', 0, NULL),
 (34, 'Grouping', 0, NULL),
 (35, 'Grand Parent Persistable Dynamic Form', 0, NULL),
 (36, 'Editable Worklist', 0, NULL),
 (37, 'Deliver Documents', 0, NULL),
 (38, 'Collect Documents And Parcels', 0, NULL),
 (39, 'Deliver Documents And Parcels', 0, NULL),
 (40, 'Select Customer', 0, NULL),
 (41, 'Automatic', 1, NULL),
 (42, 'Toll Road', 0, NULL),
 (43, 'Weighbridge', 0, NULL),
 (44, 'Traffic Accident', 0, NULL),
 (45, 'Traffic Offence', 0, NULL),
 (46, 'Breakdown', 0, NULL),
 (47, 'Rest Break', 0, NULL),
 (48, 'Traffic Issue', 0, NULL),
 (49, 'Spillage', 0, NULL),
 (50, 'Refueling Stations', 0, NULL),
 (51, 'Generic Multi Select', 0, NULL),
 (52, 'Custom Control', 0, NULL),
 (53, 'Generic Absent Item Check', 0, NULL),
 (54, 'Collect Parent Work Item', 0, NULL),
 (55, 'Vehicle Registration Validation', 0, NULL),
 (56, 'Document Imaging', 0, NULL),
 (57, 'Load Documents And Parcels', 0, NULL),
 (58, 'Driver Observation Admin', 0, NULL),
 (59, 'Driver Briefing', 0, NULL),
 (60, 'Change Driver', 0, NULL),
 (61, 'Print Customer Visit Note', 0, NULL),
 (62, 'Validate Remaing Parcels', 0, NULL),
 (63, 'Return Security Check Point', 0, NULL),
 (64, 'Vehicle Select', 0, NULL),
 (65, 'Cell Test', 0, NULL),
 (66, 'Battery Sale', 0, NULL),
 (67, 'Root Persistable Dynamic Form', 0, NULL),
 (68, 'Scan License Disk', 0, NULL),
 (69, 'Roadside Assistance Capture Payment', 0, NULL),
 (70, 'Scan Lic Odometer Reading', 0, NULL),
 (71, 'Custom Navigation', 0, NULL),
 (72, 'Generic Confirmation', 0, NULL),
 (73, 'Print Pickup Dropoff Assistance Work Item', 0, NULL),
 (74, 'Print And Or Search', 0, NULL),
 (75, 'Vehicle Select Inspection', 0, NULL),
 (76, 'Synchronize', 0, NULL),
 (77, 'Logout', 0, NULL),
 (78, 'Collection Summary Sign', 0, NULL),
 (79, 'Lookup Item Combo', 0, NULL),
 (80, 'Cascading Lookup Item Combo', 0, NULL),
 (81, 'Repair Cascading Lookup Item Combo', 0, NULL),
 (82, 'Map Shape Work Item', 0, NULL),
 (83, 'Hot Swap Login', 0, NULL),
 (84, 'Driver Signature', 0, NULL),
 (85, 'Tank Levels', 0, NULL),
 (86, 'Collect Products', 0, NULL),
 (87, 'Stock Take Products', 0, NULL),
 (88, 'Deliver Products', 0, NULL),
 (89, 'Confirm Signature Work Item', 0, NULL),
 (90, 'Principal Select', 0, NULL),
 (91, 'Route Dynamic Form Work Item', 0, NULL),
 (92, 'Customer Visit Dynamic Form Work Item', 0, NULL),
 (93, 'Checking Dynamic Form Work Item', 0, NULL),
 (94, 'Checking Items Summary Work Item', 0, NULL),
 (95, 'Generic Confirmation Show Hide', 0, NULL),
 (96, 'Scan Drivers License Disk', 0, NULL),
 (97, 'Add Vehicle', 0, NULL),
 (98, 'Refueling Summary', 0, NULL),
 (99, 'Access Control Work Item', 0, NULL),
 (100, 'Access Approval Work Item', 0, NULL),
 (101, 'Customer Visit Summary Dynamic Form Work Item', 0, NULL),
 (102, 'ANPR Work Item', 0, NULL),
 (103, 'Customer Contacts Work Item', 0, NULL),
 (104, 'Scan Offload Documents', 0, NULL),
 (105, 'Add Adhoc Items Customer Visit', 0, NULL),
 (106, 'Customer Visit Collect Select Products', 0, 'ZenroLin.Mobile.WorkItems.CollectProductsWorkItem'),
 (107, 'Dynamic Customer Detail View', 0, NULL),
 (108, 'Dynamic CIN Detail View', 0, NULL),
 (109, 'Check List Group Name Check Box And String Values', 0, NULL);
INSERT INTO WorkItemStatusses VALUES (0, 'Pending'), (1, 'Issued'), (2, 'Synchronized'), (3, 'Accepted'), (4, 'InProgress'),
 (5, 'Completed'), (6, 'Rejected'), (7, 'Closed'), (8, 'Deleted'), (9, 'Active'), (10, 'Cancelled'), (11, 'Failed'),
 (12, 'Forfeit'), (13, 'ResolvedUnsucessfully'), (14, 'Skipped'), (15, 'Suspended');
INSERT INTO WorkItemSystemTypes VALUES (0, 'None'), (1, 'LeaveHomeBaseOdometerReading'), (2, 'PickupStartedOdometerReading'),
 (3, 'PickupCompletedOdometerReading'), (4, 'ArrivedAtDropOff'), (5, 'DropOffCompletedOdometerReading'), (6, 'GoToSafePlaceOdometerReading'),
 (7, 'ReturnToHomeBaseOdometerReading'), (8, 'GoToSafePlace'), (9, 'CustomerVisit'), (10, 'CustomerVisitDocument'),
 (11, 'DriverObservationReport'), (12, 'TrafficIssue'), (13, 'Spillage'), (14, 'ChangeTruck'), (15, 'RestBreak'),
 (16, 'AttendantSignature'), (17, 'DriverSignature'), (18, 'SparesCheck'), (19, 'Case'), (20, 'CallMe'),
 (21, 'ArrivedAtPickupOdometerReading'), (22, 'Adhoc'), (23, 'PunctureRepair'), (24, 'Authorization'), (25, 'CapturePayment'),
 (26, 'BatteryTest'), (27, 'WinchDown'), (28, 'WinchUp'), (29, 'Locksmith'), (30, 'Route'), (31, 'RoadsideAssistance'),
 (32, 'Collection'), (33, 'Delivery'), (34, 'Diagnosis'), (35, 'Available'), (36, 'UnAvailable'), (37, 'Completion'),
 (38, 'Survey'), (39, 'Invoice'), (40, 'SelectCustomer'), (41, 'StartOffload'), (42, 'DeviceAcceptance'), (44, 'StatusUpdate'),
 (45, 'EndOffload'), (46, 'Left'), (47, 'Right'), (48, 'Back'), (49, 'Front'), (50, 'Inside'), (51, 'Full'), (52, 'Empty'),
 (53, 'ScanVehicleLicense'), (54, 'ScanDriversLicense'), (55, 'ScanTrailerLicense'), (56, 'SecurityCheckEntrance'),
 (57, 'SecurityCheckExit'), (76, 'Synchronize'), (77, 'Logout'), (78, 'LineHaul'), (79, 'Stop'), (80, 'MobileAndServer'),
 (81, 'Standard'), (82, 'RefuelingSummaryStart'), (83, 'RefuelingSummaryEnd'), (84, 'UpdateTimeSlot');

-- ---- users: passwords as the client sends them (plain text; Login and the device's local login compare them as typed);
-- UserTypeID = enumUserTypes (Driver 1, Runner 2, Administrator 3, Manager 4, RefuelingAttendant 7, CODBank 12, RecoveryAssistant 13)
INSERT INTO Users (UserGuid, UserName, Password, FirstName, LastName, VehicleRegNo, BranchID, PrincipalID, UserTypeID, Active, CreationDate) VALUES
 ('11111111-0000-4000-8000-000000000001', 'driver1', 'pass1', 'Thabo', 'Mokoena', 'CA 123-456', 1, 'P01', 1, 1, '2026-01-01 08:00:00'),
 ('11111111-0000-4000-8000-000000000002', 'driver2', 'pass2', 'Anna', 'van Wyk', 'CA 987-654', 1, 'P01', 1, 1, '2026-01-01 08:00:00'),
 ('11111111-0000-4000-8000-000000000003', 'super1', '4321', 'Sipho', 'Dlamini', NULL, 1, NULL, 4, 1, '2026-01-01 08:00:00'),
 ('11111111-0000-4000-8000-000000000004', 'runner1', 'pass4', 'Lerato', 'Khumalo', NULL, 1, 'P01', 2, 1, '2026-01-01 08:00:00'),
 ('11111111-0000-4000-8000-000000000005', 'admin1', 'pass5', 'Pieter', 'Botha', NULL, 2, NULL, 3, 1, '2026-01-01 08:00:00'),
 ('11111111-0000-4000-8000-000000000006', 'attendant1', 'pass6', 'Nomsa', 'Zulu', NULL, 1, NULL, 7, 1, '2026-01-01 08:00:00'),
 ('11111111-0000-4000-8000-000000000007', 'codbank1', 'pass7', 'Zanele', 'Mthembu', NULL, 1, 'P01', 12, 1, '2026-01-01 08:00:00'),
 ('11111111-0000-4000-8000-000000000008', 'assistant1', 'pass8', 'Johan', 'Pretorius', NULL, 1, 'P01', 13, 1, '2026-01-01 08:00:00');

INSERT INTO DatabaseVersions VALUES (12, '2026-01-01 00:00:00');
INSERT INTO WorkItemTemplateTypes VALUES (1, 'Server'), (2, 'Client'), (3, 'Both');

-- ---- lookup data
INSERT INTO Branches VALUES (1, 'Cape Town'), (2, 'Johannesburg');
INSERT INTO Principals (PrincipalID, PrincipalName, PrincipalTelNo, ContactName, Address, VatNumber, Longitude, Latitude) VALUES
 ('P01', 'Swift Parcels', '+27215550100', 'Karen Smith', '1 Dock Road, Cape Town', '4123456789', 18.4232, -33.9066);
INSERT INTO Customers (CustomerID, CustomerName, ContactName, ContactNumber, Address, PickupTimeFrom, PickupTimeTo, Longitude, Latitude, PrincipalID, CustomerTypeID) VALUES
 ('C001', 'Acme Retail', 'John Petersen', '+27215550111', '12 Long Street, Cape Town', '2026-01-01 08:00:00', '2026-01-01 17:00:00', 18.4186, -33.9249, 'P01', 1),
 ('C002', 'Bongani Motors', 'Bongani Ndlovu', '+27215550122', '45 Voortrekker Road, Bellville', '2026-01-01 09:00:00', '2026-01-01 16:00:00', 18.6290, -33.9000, 'P01', 0),
 ('C003', 'Harbour Pharmacy', 'Fatima Adams', '+27215550133', '3 Quay Street, Cape Town', NULL, NULL, 18.4210, -33.9050, 'P01', 0);
INSERT INTO Contacts VALUES
 ('33333333-0000-4000-8000-000000000001', 'C001', 'John Petersen', '+27215550111', NULL),
 ('33333333-0000-4000-8000-000000000002', 'C002', 'Bongani Ndlovu', '+27215550122', 'c2b7e6a0d1f34b58a9e0c4d2f6a81b37'),
 ('33333333-0000-4000-8000-000000000003', 'C003', 'Fatima Adams', '+27215550133', NULL);
INSERT INTO Products (ProductGuid, Barcode, ProductTypeLookupCode, ProductTitle, Amount, Active) VALUES
 ('44444444-0000-4000-8000-000000000001', '6001234000011', 'Parcel', 'Small parcel', 45.00, 1),
 ('44444444-0000-4000-8000-000000000002', '6001234000028', 'Parcel', 'Large parcel', 95.00, 1),
 ('44444444-0000-4000-8000-000000000003', '6001234000035', 'Battery', 'Battery 652', 1450.00, 1),
 ('44444444-0000-4000-8000-000000000004', '6001234000042', 'Battery', 'old', -150.00, 1),
 ('44444444-0000-4000-8000-000000000005', '6001234000059', 'Spare', 'Jump starter', 2300.00, 1),
 ('44444444-0000-4000-8000-000000000006', '6001234000066', 'Spare', 'Tow rope', 380.00, 1);
INSERT INTO VehicleTypes VALUES
 (1, 'Automatic', 'ZenroLin.Mobile.WorkItems.VehicleInspection.StandardTruck.png', '77777777-0000-4000-8000-000000000007'),
 (2, 'Manual', 'ZenroLin.Mobile.WorkItems.VehicleInspection.StandardTruck.png', '77777777-0000-4000-8000-000000000007'),
 (17, 'Bus', 'ZenroLin.Mobile.WorkItems.VehicleInspection.StandardTruck.png', '77777777-0000-4000-8000-000000000007');
INSERT INTO Vehicles (VehicleGuid, Barcode, VehicleRegNo, SIM, Capacity, VehicleTypeID, Active, CreationDate) VALUES
 ('55555555-0000-4000-8000-000000000001', 'V001', 'CA 123-456', '+27825550101', 200, 2, 1, '2026-01-01 08:00:00'),
 ('55555555-0000-4000-8000-000000000002', 'V002', 'CA 987-654', '+27825550102', 120, 1, 1, '2026-01-01 08:00:00');
INSERT INTO CheckPoints VALUES (1, '0001', 'Main Gate'), (2, '0002', 'Warehouse'), (3, '$C001', 'Acme Retail');
INSERT INTO PalletTypes VALUES ('CHEP', 'CHEP pallet'), ('WOOD', 'Wooden pallet');
-- RiskRankings: Code = the colour, Name = the risk, Sequence = the highest risk index of the ranking.
-- CheckingResults: Code 1 is the ideal answer of a checking item (CheckingItems.IdealResult).
INSERT INTO LookupItems (LookupItemGuid, GroupName, Code, Name, Sequence, Description, Action) VALUES
 ('66666666-0000-4000-8000-000000000001', 'CustomerVisitReasonCodes', 'CLOSED', 'Customer closed', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000002', 'CustomerVisitReasonCodes', 'NOACCESS', 'No access', 2, NULL, NULL),
 ('66666666-0000-4000-8000-000000000003', 'DeliveryReasonCodes', 'REFUSED', 'Delivery refused', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000004', 'CollectionReasonCodes', 'NOTREADY', 'Goods not ready', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000005', 'ProductReasonCodes', 'DAMAGED', 'Damaged', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000006', 'ProductReasonCodes', 'SHORT', 'Short supplied', 2, NULL, NULL),
 ('66666666-0000-4000-8000-000000000007', 'CustomerVisitDocumentReasonCodes', 'REFUSED', 'Document refused', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000008', 'CustomerVisitDocumentReasonCodes', 'NOTFOUND', 'Document not found', 2, NULL, NULL),
 ('66666666-0000-4000-8000-000000000009', 'YesNos', 'Y', 'Yes', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000010', 'YesNos', 'N', 'No', 2, NULL, NULL),
 ('66666666-0000-4000-8000-000000000011', 'RiskRankings', 'Green', 'Low', 10, NULL, NULL),
 ('66666666-0000-4000-8000-000000000012', 'RiskRankings', 'Orange', 'Medium', 20, NULL, NULL),
 ('66666666-0000-4000-8000-000000000013', 'Customer-Survey', 'Q1', 'Was the driver courteous?', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000014', 'FuelVendor_driver1', 'ENGEN', 'Engen Bellville', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000015', 'FuelVendor_driver1', 'SHELL', 'Shell Paarden Eiland', 2, NULL, NULL),
 ('66666666-0000-4000-8000-000000000016', 'RiskRankings', 'Red', 'High', 100, NULL, NULL),
 ('66666666-0000-4000-8000-000000000017', 'CheckingResults', '1', 'Yes', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000018', 'CheckingResults', '0', 'No', 2, NULL, NULL),
 ('66666666-0000-4000-8000-000000000019', 'CompletionFailureReasons', 'DEFECT', 'Vehicle defect', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000020', 'CompletionFailureReasons', 'LOAD', 'Load not secured', 2, NULL, NULL),
 ('66666666-0000-4000-8000-000000000021', 'CompletionFailureResults', 'STOPPED', 'Vehicle stopped', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000022', 'CompletionFailureResults', 'REPAIR', 'Sent for repair', 2, NULL, NULL),
 ('66666666-0000-4000-8000-000000000023', 'PaymentOptions', 'Cash', 'Cash', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000024', 'PaymentOptions', 'Card', 'Card', 2, NULL, NULL),
 ('66666666-0000-4000-8000-000000000025', 'PaymentOptions', 'Setcom', 'Setcom', 3, NULL, NULL),
 ('66666666-0000-4000-8000-000000000026', 'Customers', 'C001', 'Acme Retail', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000027', 'Customers', 'C002', 'Bongani Motors', 2, NULL, NULL),
 ('66666666-0000-4000-8000-000000000028', 'Customers', 'C003', 'Harbour Pharmacy', 3, NULL, NULL),
 ('66666666-0000-4000-8000-000000000029', 'Customer-Survey', 'Q2', 'Was the parcel in good condition?', 2, NULL, NULL),
 ('66666666-0000-4000-8000-000000000030', 'SafetyEquipment', 'TRIANGLE', 'Warning triangle', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000031', 'SafetyEquipment', 'EXTINGUISHER', 'Fire extinguisher', 2, NULL, NULL),
 ('66666666-0000-4000-8000-000000000032', 'SafetyEquipment', 'VEST', 'Reflective vest', 3, NULL, NULL),
 ('66666666-0000-4000-8000-000000000033', 'CabChecklist', 'TRACKER', 'Tracking unit on', 1, NULL, 'SendVehicleSMS'),
 ('66666666-0000-4000-8000-000000000034', 'CabChecklist', 'RADIO', 'Radio working', 2, NULL, 'SendPrincipalSMS'),
 ('66666666-0000-4000-8000-000000000035', 'CabChecklist', 'FUEL', 'Fuel level (%)', 3, 'e.g. 75', NULL),
 ('66666666-0000-4000-8000-000000000036', 'DefectGroups', 'ProductReasonCodes', 'Parcels', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000037', 'DefectGroups', 'CustomerVisitDocumentReasonCodes', 'Documents', 2, NULL, NULL),
 ('66666666-0000-4000-8000-000000000038', 'AbsentReasonCodes', 'LOST', 'Lost', 1, NULL, NULL),
 ('66666666-0000-4000-8000-000000000039', 'AbsentReasonCodes', 'STOLEN', 'Stolen', 2, NULL, NULL),
 ('66666666-0000-4000-8000-000000000040', 'AbsentReasonCodes', 'DAMAGED', 'Damaged', 3, NULL, NULL);

-- ---- templates for "Create New" (type 2 Client / 3 Both) and those the code creates by GUID: Refuel
-- (SharedConfig._RefuelingTemplateItemGuid), Add Vehicle (RefuelingWorkItem, unknown vehicle), Trip
-- (SharedConfig._TripTemplateGuid, WeighbridgeWorkItem), Route and Customer Visit (AppConfig defaults; the
-- customer visit's top item is SharedConfig._CustomerVisitTemplateItemGuid), Customer Visit Document
-- (CreateCustomerVisitDocumentsWorkItem), Tank (TankLevelsWorkItem), the vehicle types' inspection and the
-- daily Device Acceptance at login (App.config's DeviceAcceptanceTemplateGuid)
INSERT INTO WorkItemTemplates VALUES
 ('b2839ce7-952c-4cc0-bfc6-7efac62e409d', 'Refuel', 3),
 ('6bd498ef-ab56-45ab-a6cf-c6a9ef75a799', 'Add Vehicle', 1),
 ('82378844-206e-40ac-8e25-38bc3bc7afda', 'Trip', 1),
 ('77777777-0000-4000-8000-000000000002', 'Odometer Reading', 2),
 ('77777777-0000-4000-8000-000000000003', 'Take Photo', 2),
 ('77777777-0000-4000-8000-000000000004', 'Rest Break', 2),
 ('77777777-0000-4000-8000-000000000005', 'Traffic Offence', 2),
 ('77777777-0000-4000-8000-000000000006', 'Ad-hoc Collection', 2),
 ('77777777-0000-4000-8000-000000000007', 'Vehicle Inspection', 1),
 ('d6d5b136-055a-4ae9-801c-762cae9202db', 'Route', 1),
 ('d50bf82c-589c-4fb1-a47c-6e01d2df03e9', 'Customer Visit', 1),
 ('278d8932-0770-4d58-82db-2b714f6eb9e0', 'Customer Visit Document', 1),
 ('a84fd423-cb30-4418-bbd4-b04fa2feb778', 'Tank', 1),
 ('77777777-0000-4000-8000-0000000000da', 'Device Acceptance', 1);
INSERT INTO WorkItemTemplateItems (WorkItemTemplateItemGuid, WorkItemTemplateGuid, ParentWorkItemTemplateItemGuid, Name, Description, WorkItemTypeID, WorkItemSystemTypeID, OrderIndex, CanReject, NotifyOnStatusChanged, Condition) VALUES
 ('78787878-0000-4000-8000-000000000001', 'b2839ce7-952c-4cc0-bfc6-7efac62e409d', NULL, 'Refuel', 'Refuel {DisplayName}''s vehicle', 28, 0, 0, 1, 1, NULL),
 ('78787878-0000-4000-8000-000000000002', '77777777-0000-4000-8000-000000000002', NULL, 'Odometer Reading', NULL, 15, 0, 0, 0, 1, NULL),
 ('78787878-0000-4000-8000-000000000003', '77777777-0000-4000-8000-000000000003', NULL, 'Take Photo', NULL, 12, 0, 0, 1, 0, NULL),
 ('78787878-0000-4000-8000-000000000004', '77777777-0000-4000-8000-000000000004', NULL, 'Rest Break', NULL, 47, 15, 0, 1, 1, NULL),
 ('78787878-0000-4000-8000-000000000005', '77777777-0000-4000-8000-000000000005', NULL, 'Traffic Offence', NULL, 45, 0, 0, 1, 1, NULL),
 ('78787878-0000-4000-8000-000000000006', '77777777-0000-4000-8000-000000000006', NULL, 'Ad-hoc Collection', NULL, 0, 9, 0, 1, 1, NULL),
 ('78787878-0000-4000-8000-000000000007', '77777777-0000-4000-8000-000000000006', '78787878-0000-4000-8000-000000000006', 'Collect Parcels', NULL, 38, 32, 10, 1, 1, NULL),
 ('78787878-0000-4000-8000-000000000008', '77777777-0000-4000-8000-000000000006', '78787878-0000-4000-8000-000000000006', 'Signature', NULL, 4, 0, 20, 0, 0, NULL),
 ('78787878-0000-4000-8000-000000000009', 'd6d5b136-055a-4ae9-801c-762cae9202db', NULL, 'Ad-hoc Route', NULL, 0, 30, 0, 0, 0, NULL),
 ('7c2c4abc-e27a-4635-9a71-4c62c73a3b8a', 'd50bf82c-589c-4fb1-a47c-6e01d2df03e9', NULL, 'Customer Visit', NULL, 0, 9, 0, 1, 1, NULL),
 ('78787878-0000-4000-8000-000000000011', 'd50bf82c-589c-4fb1-a47c-6e01d2df03e9', '7c2c4abc-e27a-4635-9a71-4c62c73a3b8a', 'Deliver Parcels', NULL, 39, 33, 10, 1, 1, 'Delivery'),
 ('78787878-0000-4000-8000-000000000012', 'd50bf82c-589c-4fb1-a47c-6e01d2df03e9', '7c2c4abc-e27a-4635-9a71-4c62c73a3b8a', 'Collect Parcels', NULL, 38, 32, 20, 1, 1, 'Collection'),
 ('78787878-0000-4000-8000-000000000013', 'd50bf82c-589c-4fb1-a47c-6e01d2df03e9', '7c2c4abc-e27a-4635-9a71-4c62c73a3b8a', 'Signature', NULL, 4, 0, 30, 0, 0, NULL),
 ('78787878-0000-4000-8000-000000000014', '6bd498ef-ab56-45ab-a6cf-c6a9ef75a799', NULL, 'Add Vehicle', 'Enrol the scanned vehicle', 97, 0, 0, 1, 1, NULL),
 ('78787878-0000-4000-8000-000000000015', '82378844-206e-40ac-8e25-38bc3bc7afda', NULL, 'Weighbridge trip', NULL, 0, 78, 0, 1, 1, NULL),
 ('78787878-0000-4000-8000-000000000016', '82378844-206e-40ac-8e25-38bc3bc7afda', '78787878-0000-4000-8000-000000000015', 'Weighbridge ticket', NULL, 43, 0, 10, 1, 0, NULL),
 ('78787878-0000-4000-8000-000000000018', 'a84fd423-cb30-4418-bbd4-b04fa2feb778', NULL, 'Tank levels', NULL, 85, 0, 0, 1, 0, NULL),
 ('78787878-0000-4000-8000-000000000019', '77777777-0000-4000-8000-000000000007', NULL, 'Vehicle inspection', 'Mark any damage on the vehicle', 24, 49, 0, 0, 0, NULL),
 ('c2e82059-6324-47a0-98bd-2b00fe8ef2ec', '278d8932-0770-4d58-82db-2b714f6eb9e0', NULL, 'Document', 'Parcels delivered', 41, 10, 0, 1, 0, NULL),
 ('78787878-0000-4000-8000-0000000000da', '77777777-0000-4000-8000-0000000000da', NULL, 'Device acceptance', 'Sign to accept the device for today', 8, 42, 0, 0, 0, NULL);
INSERT INTO WorkItemTemplateItemProperties VALUES
 ('79797979-0000-4000-8000-000000000001', '78787878-0000-4000-8000-000000000006', 'AllowBrowseChildren', 'True'),
 ('79797979-0000-4000-8000-000000000002', '78787878-0000-4000-8000-000000000007', 'IsAddHoc', 'True'),
 ('79797979-0000-4000-8000-000000000003', '78787878-0000-4000-8000-000000000007', 'AllowAdhocDocumentAndParcels', 'True'),
 ('79797979-0000-4000-8000-000000000004', '78787878-0000-4000-8000-000000000007', 'SpecifyCustomerForAdhoc', 'True'),
 ('79797979-0000-4000-8000-000000000005', '78787878-0000-4000-8000-000000000009', 'AllowBrowseChildren', 'True'),
 ('79797979-0000-4000-8000-000000000006', '7c2c4abc-e27a-4635-9a71-4c62c73a3b8a', 'AllowBrowseChildren', 'True'),
 ('79797979-0000-4000-8000-000000000007', '78787878-0000-4000-8000-000000000002', 'VehicleRegNoFromRoute', 'True'),
 ('79797979-0000-4000-8000-000000000008', '78787878-0000-4000-8000-000000000003', 'ValidateRequired', 'True'),
 ('79797979-0000-4000-8000-000000000009', '78787878-0000-4000-8000-000000000001', 'PromptRepeat', 'True'),
 ('79797979-0000-4000-8000-000000000010', '78787878-0000-4000-8000-000000000015', 'AllowBrowseChildren', 'True'),
 ('79797979-0000-4000-8000-000000000011', '78787878-0000-4000-8000-000000000016', 'PromptRepeat', 'True'),
 ('79797979-0000-4000-8000-000000000012', '78787878-0000-4000-8000-000000000019', 'VehicleInspectionImage', 'ZenroLin.Mobile.WorkItems.VehicleInspection.StandardTruck.png');

-- ---- issued work for driver1, one work item of every type at least:
--  Trip TRP-0001: odometers, route and licence checks, depot loading (load LD-0001), a delivery at Acme Retail
--    (documents INV-5001 and INV-5002 with what a delivery needs), a collection at Bongani Motors (WB-7001),
--    gate access at Harbour Pharmacy, refuel, weighbridge and the events on the road;
--  Roadside assistance RA-0001 (vehicle recovery VR-0001) and its delivery to Bongani Motors;
--  pre-trip checks (inspections, licence scans, checking items), a service call (case CS-0001), a
--  refuelling shift and the device tools.
INSERT INTO WorkItems (WorkItemGuid, WorkItemName, WorkItemDescription, WorkItemTypeID, WorkItemSystemTypeID, OrderIndex, UserGuid, ParentWorkItemGuid, WorkItemStatusID, IsAdHoc, CanReject, NotifyOnStatusChanged, WorkItemTemplateItemGuid, CreationDate) VALUES
 ('22222222-0000-4000-8000-000000000001', 'Trip TRP-0001', 'Cape Town deliveries and collections', 0, 0, 10, '11111111-0000-4000-8000-000000000001', NULL, 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000002', 'Start Odometer', 'Odometer reading leaving the depot', 15, 1, 10, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000018', 'Route details', 'Vehicle for the trip', 91, 0, 11, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000019', 'Licence disc and odometer', 'Scan the licence disc, then read the odometer', 70, 53, 12, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000020', 'Vehicle registration check', 'Confirm the scheduled vehicle', 55, 0, 13, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000014', 'Depot loading LD-0001', 'Load the parcels for the trip', 0, 9, 15, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 0, 1, '7c2c4abc-e27a-4635-9a71-4c62c73a3b8a', '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000015', 'LD-0001-1', NULL, 41, 10, 90, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000014', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000016', 'Load parcels', NULL, 57, 0, 10, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000014', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000003', 'Acme Retail', 'Deliver INV-5001 and INV-5002, 12 Long Street', 0, 9, 20, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 1, '7c2c4abc-e27a-4635-9a71-4c62c73a3b8a', '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000004', 'INV-5001', NULL, 41, 10, 90, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 0, 'c2e82059-6324-47a0-98bd-2b00fe8ef2ec', '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000023', 'Pick list', NULL, 33, 0, 2, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000021', 'INV-5002', 'Offload products', 23, 10, 5, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000005', 'Deliver Parcels', NULL, 39, 33, 10, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000024', 'Deliver documents', NULL, 37, 0, 12, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000025', 'Review documents', NULL, 31, 0, 14, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000026', 'Scan offload products', NULL, 27, 0, 16, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000006', 'Customer Signature', NULL, 4, 0, 20, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000027', 'Delivery summary', NULL, 101, 0, 25, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000007', 'Proof of Delivery Photo', NULL, 12, 0, 30, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000028', 'Driver signature', NULL, 84, 17, 32, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000029', 'Confirm delivered quantity', 'Delivered', 89, 0, 34, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 0, 0, 'c2e82059-6324-47a0-98bd-2b00fe8ef2ec', '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000031', 'Damage / condition', NULL, 7, 0, 36, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000032', 'Trip reference', NULL, 35, 0, 37, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000033', 'Deliver products', NULL, 88, 0, 38, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000034', 'Tank levels', NULL, 85, 0, 39, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000030', 'Print delivery note', NULL, 61, 0, 40, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000008', 'Bongani Motors', 'Collect WB-7001, 45 Voortrekker Road', 0, 9, 30, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 1, '7c2c4abc-e27a-4635-9a71-4c62c73a3b8a', '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000007000', 'New customer visit', 'A visit not planned: choose the customer', 0, 9, 35, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000007001', 'Customer', NULL, 40, 40, 1, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000007000', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000009', 'WB-7001', NULL, 41, 10, 90, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000008', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000035', 'Customer', NULL, 40, 40, 1, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000008', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000036', 'Scan consignments', NULL, 104, 0, 5, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000008', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000010', 'Collect Parcels', NULL, 38, 32, 10, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000008', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000037', 'Pallets', NULL, 22, 0, 15, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000008', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000038', 'Sign for collection', NULL, 78, 0, 18, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000008', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000011', 'Collection Signature', NULL, 4, 0, 20, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000008', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000039', 'Collect products', NULL, 86, 0, 25, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000008', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000040', 'Customer contacts', NULL, 103, 0, 26, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000008', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000041', 'Contact approval', NULL, 100, 24, 27, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000008', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000042', 'Harbour Pharmacy gate', 'Gate access, 3 Quay Street', 0, 9, 35, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 1, '7c2c4abc-e27a-4635-9a71-4c62c73a3b8a', '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000043', 'Enter gate PIN', NULL, 99, 56, 10, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000042', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000044', 'Collections', 'Ad-hoc collections on the way', 54, 0, 38, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000022', 'New customer visit', 'Customer met on the way', 92, 0, 1, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000044', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000045', 'Check invoices', NULL, 29, 0, 39, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000012', 'Refuel', NULL, 28, 0, 40, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 1, '78787878-0000-4000-8000-000000000001', '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000046', 'Weighbridge ticket', NULL, 43, 0, 41, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000047', 'Rest break', NULL, 47, 15, 42, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000048', 'Toll road', NULL, 42, 0, 43, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000049', 'Traffic offence', NULL, 45, 0, 44, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000050', 'Traffic accident', NULL, 44, 0, 45, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000051', 'Breakdown', NULL, 46, 0, 46, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000052', 'Spillage', NULL, 49, 13, 47, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000053', 'Remaining parcels', NULL, 62, 0, 48, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000054', 'Return security check', 'Count the parcels coming back', 63, 57, 49, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000013', 'End Odometer', 'Odometer reading back at the depot', 15, 7, 50, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000006055', 'Trip TRP-0002', 'Hand-over to the relief driver: the change of driver reassigns this trip', 0, 0, 52, '11111111-0000-4000-8000-000000000001', NULL, 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000055', 'Change driver', NULL, 60, 14, 55, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000006055', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000060', 'Roadside assistance RA-0001', 'Flat battery, 23 Main Road, Observatory', 6, 31, 20, '11111111-0000-4000-8000-000000000001', NULL, 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000061', 'Navigate to member', NULL, 71, 0, 10, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000060', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000062', 'Allocated assistant', NULL, 20, 0, 15, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000060', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000063', 'Battery cell test', NULL, 65, 26, 20, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000060', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000064', 'Battery sale', NULL, 66, 0, 25, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000060', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000065', 'COD at collection', NULL, 16, 0, 30, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000060', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000066', 'Capture payment', NULL, 69, 25, 35, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000060', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000067', 'Print assistance note', NULL, 73, 0, 40, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000060', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000070', 'Vehicle delivery RA-0001', 'Deliver the vehicle to Bongani Motors', 6, 33, 21, '11111111-0000-4000-8000-000000000001', NULL, 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000071', 'Member details', NULL, 5, 0, 12, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000060', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000072', 'COD at delivery', NULL, 17, 0, 20, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000070', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000080', 'Pre-trip checks', 'Vehicle, driver and load checks', 0, 0, 30, '11111111-0000-4000-8000-000000000001', NULL, 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000081', 'Vehicle type', NULL, 64, 0, 10, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000082', 'Vehicle inspection', NULL, 24, 49, 11, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000083', 'Vehicle damage', NULL, 75, 46, 12, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000084', 'Vehicle licence disc', NULL, 68, 53, 13, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000085', 'Driver licence', NULL, 96, 54, 14, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000086', 'Number plate', NULL, 102, 0, 15, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000087', 'Scan documents', NULL, 56, 0, 16, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000088', 'Tyres in good condition?', NULL, 93, 0, 20, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000089', 'Lights and indicators working?', NULL, 93, 0, 21, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000090', 'Load secured?', NULL, 93, 0, 22, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000091', 'Checklist result', NULL, 94, 0, 23, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000092', 'Safety equipment', NULL, 14, 0, 30, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000093', 'Cab checklist', NULL, 109, 0, 31, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000094', 'Vehicle clean', NULL, 79, 0, 32, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000095', 'Defect', NULL, 80, 0, 33, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000096', 'Fit for duty', NULL, 72, 0, 34, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000097', 'Fatigue declaration', NULL, 95, 0, 35, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000098', 'Depot checkpoint', NULL, 21, 0, 36, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000099', 'Add vehicle', NULL, 97, 0, 37, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000100', 'Fuel card on board', NULL, 19, 0, 38, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000080', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000110', 'Service call CS-0001', 'Spares and boot stock for the call-out', 0, 19, 40, '11111111-0000-4000-8000-000000000001', NULL, 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000111', 'Spares on board', NULL, 51, 18, 10, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000110', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000112', 'Boot stock check', NULL, 53, 0, 20, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000110', 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000120', 'Refuelling shift', 'Bowser meter at the start and end of the shift', 0, 0, 50, '11111111-0000-4000-8000-000000000001', NULL, 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000121', 'Opening meter', NULL, 98, 82, 10, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000120', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000122', 'Closing meter', NULL, 98, 83, 20, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000120', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000130', 'Device tools', 'Device set-up and utilities', 0, 0, 60, '11111111-0000-4000-8000-000000000001', NULL, 1, 0, 0, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000131', 'Location', NULL, 1, 0, 10, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000132', 'Scan items', NULL, 2, 0, 11, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000133', 'Send SMS to control', NULL, 9, 0, 12, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000134', 'Call control', NULL, 10, 0, 13, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000135', 'Help', NULL, 11, 0, 14, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000136', 'Mark device accepted', NULL, 13, 0, 15, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000137', 'Device acceptance', NULL, 8, 42, 16, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000138', 'Printer', NULL, 74, 0, 17, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000139', 'Synchronize', NULL, 76, 76, 18, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000140', 'Hot swap login', NULL, 83, 0, 19, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000141', 'Principal', NULL, 90, 0, 20, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000142', 'Delivery area', NULL, 82, 0, 21, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000143', 'Custom control', NULL, 52, 0, 22, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000144', 'Ad-hoc work', NULL, 36, 0, 23, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000145', 'Stock take', NULL, 87, 0, 24, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000146', 'Document work items', 'Creates a work item for every customer visit document', 26, 0, 25, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000147', 'Tools returned', NULL, 67, 0, 26, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000148', 'Logout', NULL, 77, 77, 99, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000130', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00');
INSERT INTO WorkItemProperties (WorkItemPropertyGuid, WorkItemGuid, WorkItemPropertyName, WorkItemPropertyValue) VALUES
 ('88888888-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 'AllowBrowseChildren', 'True'),
 ('88888888-0000-4000-8000-000000000002', '22222222-0000-4000-8000-000000000003', 'AllowBrowseChildren', 'True'),
 ('88888888-0000-4000-8000-000000000003', '22222222-0000-4000-8000-000000000008', 'AllowBrowseChildren', 'True'),
 ('88888888-0000-4000-8000-000000000004', '22222222-0000-4000-8000-000000000002', 'VehicleRegNoFromRoute', 'True'),
 ('88888888-0000-4000-8000-000000000005', '22222222-0000-4000-8000-000000000013', 'VehicleRegNoFromRoute', 'True'),
 ('88888888-0000-4000-8000-000000000006', '22222222-0000-4000-8000-000000000005', 'AutoSelectSingleDocument', 'True'),
 ('88888888-0000-4000-8000-000000000007', '22222222-0000-4000-8000-000000000006', 'PrepopulateSignatureBy', 'True'),
 ('88888888-0000-4000-8000-000000000008', '22222222-0000-4000-8000-000000000007', 'ValidateRequired', 'True'),
 ('88888888-0000-4000-8000-000000000009', '22222222-0000-4000-8000-000000000010', 'AutoSelectSingleDocument', 'True'),
 ('88888888-0000-4000-8000-000000000010', '22222222-0000-4000-8000-000000000010', 'AllowAddEditParcels', 'True'),
 ('88888888-0000-4000-8000-000000000011', '22222222-0000-4000-8000-000000000011', 'PrepopulateSignatureBy', 'True'),
 ('88888888-0000-4000-8000-000000000012', '22222222-0000-4000-8000-000000000014', 'AllowBrowseChildren', 'True'),
 ('88888888-0000-4000-8000-000000000013', '22222222-0000-4000-8000-000000000016', 'AutoSelectSingleDocument', 'True'),
 ('88888888-0000-4000-8000-000000000014', '22222222-0000-4000-8000-000000000018', 'XmlForm', 'ZenroLin.Mobile.WorkItems.Route.RouteDynamicFormWorkItem.xml'),
 ('88888888-0000-4000-8000-000000000015', '22222222-0000-4000-8000-000000000022', 'XmlForm', 'ZenroLin.Mobile.WorkItems.CustomerVisit.CustomerVisitDynamicFormWorkItem.xml'),
 ('88888888-0000-4000-8000-000000000016', '22222222-0000-4000-8000-000000000030', 'CollectionNoteTemplate', 'ZenroLin.Mobile.WorkItems.PrintTemplates.CollectionNote.txt'),
 ('88888888-0000-4000-8000-000000000017', '22222222-0000-4000-8000-000000000030', 'DeliveryNoteTemplate', 'ZenroLin.Mobile.WorkItems.PrintTemplates.DeliveryNote.txt'),
 ('88888888-0000-4000-8000-000000000018', '22222222-0000-4000-8000-000000000030', 'LoadingNoteTemplate', 'ZenroLin.Mobile.WorkItems.PrintTemplates.LoadingNote.txt'),
 ('88888888-0000-4000-8000-000000000019', '22222222-0000-4000-8000-000000000031', 'XmlForm', 'ZenroLin.Mobile.WorkItems.DeliverDocuments.DamageCondition.xml'),
 ('88888888-0000-4000-8000-000000000020', '22222222-0000-4000-8000-000000000032', 'XmlForm', 'ZenroLin.Mobile.WorkItems.Flags.ReferenceNumber.xml'),
 ('88888888-0000-4000-8000-000000000021', '22222222-0000-4000-8000-000000000042', 'AllowBrowseChildren', 'True'),
 ('88888888-0000-4000-8000-000000000022', '22222222-0000-4000-8000-000000000044', 'AllowBrowseChildren', 'True'),
 ('88888888-0000-4000-8000-000000000023', '22222222-0000-4000-8000-000000000046', 'PromptRepeat', 'True'),
 ('88888888-0000-4000-8000-000000000024', '22222222-0000-4000-8000-000000000060', 'AllowBrowseChildren', 'True'),
 ('88888888-0000-4000-8000-000000000025', '22222222-0000-4000-8000-000000000065', 'XmlForm', 'ZenroLin.Mobile.WorkItems.COD.CODAtCollection.xml'),
 ('88888888-0000-4000-8000-000000000026', '22222222-0000-4000-8000-000000000067', 'Template', 'ZenroLin.Mobile.AA.PrintTemplates.PickupDropoffAssistance.txt'),
 ('88888888-0000-4000-8000-000000000027', '22222222-0000-4000-8000-000000000067', 'IncludeDiagnosis', 'True'),
 ('88888888-0000-4000-8000-000000000028', '22222222-0000-4000-8000-000000000070', 'AllowBrowseChildren', 'True'),
 ('88888888-0000-4000-8000-000000000029', '22222222-0000-4000-8000-000000000072', 'XmlForm', 'ZenroLin.Mobile.WorkItems.COD.CODAtDelivery.xml'),
 ('88888888-0000-4000-8000-000000000030', '22222222-0000-4000-8000-000000000080', 'AllowBrowseChildren', 'True'),
 ('88888888-0000-4000-8000-000000000031', '22222222-0000-4000-8000-000000000082', 'VehicleInspectionImage', 'ZenroLin.Mobile.WorkItems.VehicleInspection.StandardTruck.png'),
 ('88888888-0000-4000-8000-000000000032', '22222222-0000-4000-8000-000000000092', 'GroupName', 'SafetyEquipment'),
 ('88888888-0000-4000-8000-000000000033', '22222222-0000-4000-8000-000000000093', 'GroupName', 'CabChecklist'),
 ('88888888-0000-4000-8000-000000000034', '22222222-0000-4000-8000-000000000094', 'GroupName', 'YesNos'),
 ('88888888-0000-4000-8000-000000000035', '22222222-0000-4000-8000-000000000094', 'Title', 'Is the vehicle clean?'),
 ('88888888-0000-4000-8000-000000000036', '22222222-0000-4000-8000-000000000095', 'GroupName', 'DefectGroups'),
 ('88888888-0000-4000-8000-000000000037', '22222222-0000-4000-8000-000000000095', 'GroupTitle', 'Defect area'),
 ('88888888-0000-4000-8000-000000000038', '22222222-0000-4000-8000-000000000095', 'Title', 'Defect'),
 ('88888888-0000-4000-8000-000000000039', '22222222-0000-4000-8000-000000000100', 'XmlForm', 'ZenroLin.Mobile.WorkItems.DynamicForms.LookupItemComboWorkItem.xml'),
 ('88888888-0000-4000-8000-000000000040', '22222222-0000-4000-8000-000000000110', 'AllowBrowseChildren', 'True'),
 ('88888888-0000-4000-8000-000000000041', '22222222-0000-4000-8000-000000000111', 'WorkItemDataType', 'AbsentCaseProducts'),
 ('88888888-0000-4000-8000-000000000042', '22222222-0000-4000-8000-000000000112', 'WorkItemDataType', 'AbsentBootStock'),
 ('88888888-0000-4000-8000-000000000043', '22222222-0000-4000-8000-000000000112', 'ReasonCodeGroup', 'AbsentReasonCodes'),
 ('88888888-0000-4000-8000-000000000044', '22222222-0000-4000-8000-000000000120', 'AllowBrowseChildren', 'True'),
 ('88888888-0000-4000-8000-000000000045', '22222222-0000-4000-8000-000000000130', 'AllowBrowseChildren', 'True'),
 ('88888888-0000-4000-8000-000000000046', '22222222-0000-4000-8000-000000000133', 'Number', '+27215550100'),
 ('88888888-0000-4000-8000-000000000047', '22222222-0000-4000-8000-000000000133', 'NumberDisplay', 'Swift Parcels control room'),
 ('88888888-0000-4000-8000-000000000048', '22222222-0000-4000-8000-000000000134', 'Number', '+27215550100'),
 ('88888888-0000-4000-8000-000000000049', '22222222-0000-4000-8000-000000000134', 'NumberDisplay', 'Swift Parcels control room'),
 ('88888888-0000-4000-8000-000000000050', '22222222-0000-4000-8000-000000000135', 'Html', '<html><body><h3>Swift Parcels</h3><p>Control room: +27215550100</p><p>Depot: 1 Dock Road, Cape Town</p></body></html>'),
 ('88888888-0000-4000-8000-000000000051', '22222222-0000-4000-8000-000000000136', 'SQLQuery', 'UPDATE Users SET LastDeviceAcceptanceDate = GETUTCDATE() WHERE UserGuid = ''{UserGuid}'''),
 ('88888888-0000-4000-8000-000000000052', '22222222-0000-4000-8000-000000000142', 'ShapeFilePath', 'http://{AppConfig.PushServerIP}:8080/ZenroLinService/Shape.ashx'),
 ('88888888-0000-4000-8000-000000000053', '22222222-0000-4000-8000-000000000142', 'OutlineColor', 'Blue'),
 ('88888888-0000-4000-8000-000000000054', '22222222-0000-4000-8000-000000000142', 'BackgroundColor', 'LightYellow'),
 ('88888888-0000-4000-8000-000000000055', '22222222-0000-4000-8000-000000000147', 'XmlForm', 'ZenroLin.Mobile.WorkItems.DynamicForms.GenericConfirmationWorkItem.xml'),
 ('88888888-0000-4000-8000-000000000056', '22222222-0000-4000-8000-000000000031', 'PromptRepeatWorkItemTemplateGuid', '77777777-0000-4000-8000-000000000004');
INSERT INTO Routes (RouteGuid, WorkItemGuid, RouteNumber, UserGuid, VehicleRegNo, RouteDate, CreationDate) VALUES
 ('99999999-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 'TRP-0001', '11111111-0000-4000-8000-000000000001', 'CA 123-456', '2026-01-01 06:00:00', '2026-01-01 06:00:00'),
 ('99999999-0000-4000-8000-000000000002', '22222222-0000-4000-8000-000000000080', 'PTC-0001', '11111111-0000-4000-8000-000000000001', 'CA 123-456', '2026-01-01 06:00:00', '2026-01-01 06:00:00');
INSERT INTO Loads VALUES ('22222222-0000-4000-8000-000000000014', 'LD-0001');
INSERT INTO CustomerVisits (ReferenceID, WorkItemGuid, UserGuid, Date, VehicleRegNo, AccountNumber, PrincipalID, OrderNumber, ContactName, Address1, Address2, PickupTimeFrom, PickupTimeTo, CustomerVisitStatusCode, CustomerID, CustomerName, ContactNumber, CustomerVisitTypeID, CreationDate) VALUES
 ('CV-1001', '22222222-0000-4000-8000-000000000003', '11111111-0000-4000-8000-000000000001', '2026-01-01 09:00:00', 'CA 123-456', 'ACC-C001', 'P01', 'SO-1001', 'John Petersen', '12 Long Street', 'Cape Town', '2026-01-01 08:00:00', '2026-01-01 17:00:00', NULL, 'C001', 'Acme Retail', '+27215550111', 2, '2026-01-01 06:00:00'),
 ('CV-1002', '22222222-0000-4000-8000-000000000008', '11111111-0000-4000-8000-000000000001', '2026-01-01 11:00:00', 'CA 123-456', 'ACC-C002', 'P01', 'SO-1002', 'Bongani Ndlovu', '45 Voortrekker Road', 'Bellville', '2026-01-01 09:00:00', '2026-01-01 16:00:00', NULL, 'C002', 'Bongani Motors', '+27215550122', 1, '2026-01-01 06:00:00'),
 ('LD-0001', '22222222-0000-4000-8000-000000000014', '11111111-0000-4000-8000-000000000001', '2026-01-01 07:00:00', 'CA 123-456', 'ACC-P01', 'P01', 'LD-0001', 'Karen Smith', '1 Dock Road', 'Cape Town', '2026-01-01 06:00:00', '2026-01-01 08:00:00', NULL, NULL, 'Swift Parcels depot', '+27215550100', 4, '2026-01-01 06:00:00'),
 ('CV-1003', '22222222-0000-4000-8000-000000000042', '11111111-0000-4000-8000-000000000001', '2026-01-01 13:00:00', 'CA 123-456', 'ACC-C003', 'P01', 'SO-1003', 'Fatima Adams', '3 Quay Street', 'Cape Town', '2026-01-01 12:00:00', '2026-01-01 15:00:00', NULL, 'C003', 'Harbour Pharmacy', '+27215550133', 2, '2026-01-01 06:00:00');
-- DocumentTypeID = enumCustomerVisitDocumentType (1 scheduled collection, 2 scheduled delivery, 5 load); the
-- document's work item: INV-5002 is itself the Offload Products work item, the others are Automatic items
INSERT INTO CustomerVisitDocuments (DocumentID, WorkItemGuid, ReferenceID, NumberOfPages, Collect, COD, QuantityOrdered, QuantityDelivered, DocumentTypeID, DocumentStatusCode, FlagID, DocumentBarcode, OrderNumber, PrincipalID, CustomerID) VALUES
 ('INV-5001_d', '22222222-0000-4000-8000-000000000004', 'CV-1001', 1, 0, 0, 3, 0, 2, '', 0, 'INV-5001', 'SO-1001', 'P01', 'C001'),
 ('INV-5002_d', '22222222-0000-4000-8000-000000000021', 'CV-1001', 1, 0, 0, 2, 0, 2, '', 0, 'INV-5002', 'SO-1001', 'P01', 'C001'),
 ('WB-7001_c', '22222222-0000-4000-8000-000000000009', 'CV-1002', 1, 1, 0, 2, 0, 1, '', 0, 'WB-7001', 'SO-1002', 'P01', 'C002'),
 ('LD-0001-1_l', '22222222-0000-4000-8000-000000000015', 'LD-0001', 1, 0, 0, 3, 0, 5, '', 0, 'LD-0001-1', 'LD-0001', 'P01', 'C001');
INSERT INTO CustomerVisitDocumentProducts (DocumentID, LineNumber, WorkItemGuid, ProductCode, QuantityOrdered, QuantityDelivered, QuantityStatusCode, ProductDescription, ProductBarcode, ProductUnitPrice, ProductWeight) VALUES
 ('INV-5001_d', 1, '22222222-0000-4000-8000-000000000004', 'PARCEL-S', 2, 0, '', 'Small parcel', '6001234000011', 45.00, 1.5),
 ('INV-5001_d', 2, '22222222-0000-4000-8000-000000000004', 'PARCEL-L', 1, 0, '', 'Large parcel', '6001234000028', 95.00, 8.0),
 ('INV-5002_d', 1, '22222222-0000-4000-8000-000000000021', 'PARCEL-S', 2, 0, '', 'Small parcel', '6001234000011', 45.00, 1.4),
 ('WB-7001_c', 1, '22222222-0000-4000-8000-000000000009', 'PARCEL-S', 1, 0, '', 'Small parcel', '6001234000011', 45.00, 1.2),
 ('WB-7001_c', 2, '22222222-0000-4000-8000-000000000009', 'PARCEL-L', 1, 0, '', 'Large parcel', '6001234000028', 95.00, 6.5),
 ('LD-0001-1_l', 1, '22222222-0000-4000-8000-000000000015', 'PARCEL-S', 2, 0, '', 'Small parcel', '6001234000011', 45.00, 1.5),
 ('LD-0001-1_l', 2, '22222222-0000-4000-8000-000000000015', 'PARCEL-L', 1, 0, '', 'Large parcel', '6001234000028', 95.00, 8.0);
-- vehicle recovery VR-0001: collected under RA-0001, delivered under its delivery (inspection VR-0001_d);
-- CODAmountAtDelivery -1 = what the collection leaves outstanding
INSERT INTO VehicleRecoveries (VehicleRecoveryID, WorkItemGuid, FirstName, Surname, Address, ContactTel, Latitude, Longitude, MembershipNumber, InvoiceNumber, FCNumber, Amount, CODShortageReason, CODAmount, CODAmountAtCollection, CODAmountAtDelivery, TowingFee, PaymentOptionLookupCode, CODAuthorization) VALUES
 ('VR-0001', '22222222-0000-4000-8000-000000000060', 'Pieter', 'Naidoo', '23 Main Road, Observatory', '+27825550177', -33.9380, 18.4710, 'M-100234', 'INV-9001', 'FC-0001', 850.00, NULL, 500.00, NULL, -1, 350.00, NULL, NULL);
INSERT INTO VehicleRecoveryDeliveries (VehicleRecoveryDeliveryGuid, VehicleRecoveryID, WorkItemGuid, DeliveryCompanyName, DeliveryContactPerson, DeliveryContactNumber, DeliveryAddress, DeliveryLatitude, DeliveryLongitude) VALUES
 ('aaaaaaaa-0000-4000-8000-000000000101', 'VR-0001', '22222222-0000-4000-8000-000000000070', 'Bongani Motors', 'Bongani Ndlovu', '+27215550122', '45 Voortrekker Road, Bellville', -33.9000, 18.6290);
INSERT INTO VehicleRecoveryInspections VALUES
 ('VR-0001', '22222222-0000-4000-8000-000000000060'),
 ('VR-0001_d', '22222222-0000-4000-8000-000000000070');
INSERT INTO WorkItemAssistants VALUES ('22222222-0000-4000-8000-000000000060', '11111111-0000-4000-8000-000000000008');
-- checking items: IdealResult = the CheckingResults code that passes, RiskIndex against RiskRankings
INSERT INTO CheckingItems VALUES
 ('22222222-0000-4000-8000-000000000088', 1, 5, 'Green'),
 ('22222222-0000-4000-8000-000000000089', 1, 15, 'Orange'),
 ('22222222-0000-4000-8000-000000000090', 1, 30, 'Red');
-- service call CS-0001: its spares (case products) and the boot stock of driver1's vehicle
INSERT INTO Cases VALUES ('cccccccc-0000-4000-8000-000000000001', '11111111-0000-4000-8000-000000000001');
INSERT INTO CaseWorkItems VALUES ('cccccccc-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000110');
INSERT INTO CaseProducts (CaseProductGuid, CaseGuid, Title, ProductGuid, Quantity, QuantityAllocated, QuantityUsed, QuantityAbsent, StatusLookupCode, Amount, CreationDate) VALUES
 ('cccccccc-0000-4000-8000-000000000101', 'cccccccc-0000-4000-8000-000000000001', 'Jump starter', '44444444-0000-4000-8000-000000000005', 1, 1, 0, 0, 'Dispatched', 2300.00, '2026-01-01 06:00:00'),
 ('cccccccc-0000-4000-8000-000000000102', 'cccccccc-0000-4000-8000-000000000001', 'Battery 652', '44444444-0000-4000-8000-000000000003', 1, 1, 0, 0, 'Dispatched', 1450.00, '2026-01-01 06:00:00');
INSERT INTO Resources VALUES ('dddddddd-0000-4000-8000-000000000001', '11111111-0000-4000-8000-000000000001', 'CA 123-456');
INSERT INTO BootStock (BootStockGuid, AllocatedToResourceGuid, ProductGuid, Name, SerialNumber, Quantity, QuantityAllocated, QuantityAbsent, QuantityUsed, IsInspectionItem, ModifiedDate) VALUES
 ('dddddddd-0000-4000-8000-000000000101', 'dddddddd-0000-4000-8000-000000000001', '44444444-0000-4000-8000-000000000005', 'Jump starter', 'JS-4471', 1, 1, 0, 0, 1, '2026-01-01 06:00:00'),
 ('dddddddd-0000-4000-8000-000000000102', 'dddddddd-0000-4000-8000-000000000001', '44444444-0000-4000-8000-000000000006', 'Tow rope', 'TR-0192', 2, 2, 0, 0, 1, '2026-01-01 06:00:00');
INSERT INTO Messages (MessageGuid, UserGuid, MessageBody, Date, Received, Sent, CreationDate) VALUES
 ('aaaaaaaa-0000-4000-8000-000000000001', '11111111-0000-4000-8000-000000000001', 'Trip TRP-0001 has been issued to you.', strftime('%Y-%m-%d %H:%M:%S', 'now'), 0, 1, strftime('%Y-%m-%d %H:%M:%S', 'now'));
