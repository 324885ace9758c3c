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
[Bit1] bit NULL,
[Int1] int NULL,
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
-- WorkItemTypes: ID = the member's number in enumWorkItemTypes (Shared/Core/enums.cs); classes whose
-- [WorkItemType] names a member the enum lacks get an ID from 1001 and their TypeFullName.
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (-1, 'Client Type', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (0, 'Manual', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (1, 'Location', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (2, 'Scan In', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (3, 'Scan Out', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (4, 'Signature', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (5, 'Customer Detail', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (6, 'Vehicle Recovery', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (7, 'Dynamic Form', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (8, 'Device Acceptance Signature', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (9, 'Send SMS', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (10, 'Phone', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (11, 'Browser', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (12, 'Take Photo', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (13, 'Execute SQL', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (14, 'Lookup Item Multi Select', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (15, 'Odometer Reading', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (16, 'CODAt Collection', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (17, 'CODAt Delivery', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (18, 'Collection Summary', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (19, 'Self Persistable Dynamic Form', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (20, 'Assign Assistant', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (21, 'Scan Check Point', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (22, 'Pallet', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (23, 'Offload Products', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (24, 'Vechicle Inspection', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (25, 'Validate Customer Visit Documents', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (26, 'Create Customer Visit Documents Work Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (27, 'Scan Offload Products Work Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (28, 'Refuelings', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (29, 'Check Invoices', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (30, 'Collect Documents', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (31, 'Review Documents', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (32, 'Document Acceptance', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (33, 'Pick List', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (34, 'Grouping', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (35, 'Grand Parent Persistable Dynamic Form', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (36, 'Editable Worklist', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (37, 'Deliver Documents', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (38, 'Collect Documents And Parcels', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (39, 'Deliver Documents And Parcels', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (40, 'Select Customer', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (41, 'Automatic', 1);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (42, 'Toll Road', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (43, 'Weighbridge', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (44, 'Traffic Accident', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (45, 'Traffic Offence', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (46, 'Breakdown', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (47, 'Rest Break', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (48, 'Traffic Issue', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (49, 'Spillage', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (50, 'Refueling Stations', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (51, 'Generic Multi Select', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (52, 'Custom Control', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (53, 'Generic Absent Item Check', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (54, 'Collect Parent Work Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (55, 'Vehicle Registration Validation', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (56, 'Document Imaging', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (57, 'Load Documents And Parcels', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (58, 'Driver Observation Admin', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (59, 'Driver Briefing', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (60, 'Change Driver', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (61, 'Print Customer Visit Note', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (62, 'Validate Remaing Parcels', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (63, 'Return Security Check Point', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (64, 'Vehicle Select', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (65, 'Cell Test', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (66, 'Battery Sale', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (67, 'Root Persistable Dynamic Form', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (68, 'Scan License Disk', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (69, 'Roadside Assistance Capture Payment', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (70, 'Scan Lic Odometer Reading', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (71, 'Custom Navigation', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (72, 'Generic Confirmation', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (73, 'Print Pickup Dropoff Assistance Work Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (74, 'Print And Or Search', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (75, 'Vehicle Select Inspection', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (76, 'Synchronize', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (77, 'Logout', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (78, 'Collection Summary Sign', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (79, 'Lookup Item Combo', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (80, 'Cascading Lookup Item Combo', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (81, 'Repair Cascading Lookup Item Combo', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (82, 'Map Shape Work Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (83, 'Hot Swap Login', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (84, 'Driver Signature', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (85, 'Tank Levels', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (86, 'Collect Products', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (87, 'Stock Take Products', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (88, 'Deliver Products', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (89, 'Confirm Signature Work Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (90, 'Principal Select', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (91, 'Route Dynamic Form Work Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (92, 'Customer Visit Dynamic Form Work Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (93, 'Checking Dynamic Form Work Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (94, 'Checking Items Summary Work Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (95, 'Generic Confirmation Show Hide', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (96, 'Scan Drivers License Disk', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (97, 'Add Vehicle', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (98, 'Refueling Summary', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (99, 'Access Control Work Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (100, 'Access Approval Work Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (101, 'Customer Visit Summary Dynamic Form Work Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (102, 'ANPRWork Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic) VALUES (103, 'Customer Contacts Work Item', 0);
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1001, 'AA_CELL_TEST', 0, 'ZenroLin.Mobile.WorkItems.CellTestWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1002, 'Print Pickup Dropoff Assistance', 0, 'ZenroLin.Mobile.WorkItems.PrintPickupDropoffAssistanceWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1003, 'ANPR', 0, 'ZenroLin.Mobile.WorkItems.ANPRWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1004, 'Access Approval', 0, 'ZenroLin.Mobile.WorkItems.AccessApprovalWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1005, 'Register Breakdown', 0, 'ZenroLin.Mobile.WorkItems.BreakdownWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1006, 'File', 0, 'ZenroLin.Mobile.WorkItems.BrowserWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1007, 'CODAmount At Collection', 0, 'ZenroLin.Mobile.WorkItems.CODAtCollection');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1008, 'Multi Driver Changeover', 0, 'ZenroLin.Mobile.WorkItems.ChangeDriverWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1009, 'Check Invoice Documents', 0, 'ZenroLin.Mobile.WorkItems.CheckInvoicesWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1010, 'checkingdynamicformitem', 0, 'ZenroLin.Mobile.WorkItems.CheckingDynamicFormWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1011, 'Checking Summary', 0, 'ZenroLin.Mobile.WorkItems.CheckingItemsSummaryWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1012, 'Collect Documents And Parcels', 0, 'ZenroLin.Mobile.WorkItems.CollectDocumentsAndParcelsWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1013, 'Collect Base', 0, 'ZenroLin.Mobile.WorkItems.CollectParentWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1014, 'Sign Collection', 0, 'ZenroLin.Mobile.WorkItems.CollectionSummarySignWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1015, 'Create Customer Visit Documents', 0, 'ZenroLin.Mobile.WorkItems.CreateCustomerVisitDocumentsWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1016, 'Custom Control', 0, 'ZenroLin.Mobile.WorkItems.CustomControlWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1017, 'Customer Contacts', 0, 'ZenroLin.Mobile.WorkItems.CustomerContactsWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1018, 'Customer Details', 0, 'ZenroLin.Mobile.WorkItems.CustomerDetailWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1019, 'Dynamic Customer Visit', 0, 'ZenroLin.Mobile.WorkItems.CustomerVisitDynamicFormWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1020, 'Photo', 0, 'ZenroLin.Mobile.WorkItems.DocumentImagingWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1021, 'Mobile Worklist', 0, 'ZenroLin.Mobile.WorkItems.EditableWorklistWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1022, 'genericconfirmationshowhideworkitem', 0, 'ZenroLin.Mobile.WorkItems.GenericConfirmationShowHideWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1023, 'Generic Confirmation', 0, 'ZenroLin.Mobile.WorkItems.GenericConfirmationWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1024, 'Load Documents And Parcels', 0, 'ZenroLin.Mobile.WorkItems.LoadDocumentsAndParcelsWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1025, 'Lookup Item Combo', 0, 'ZenroLin.Mobile.WorkItems.LookupItemComboWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1026, 'Check List Group Name Check Box And String Values', 0, 'ZenroLin.Mobile.WorkItems.LookupItemsMultiValuesWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1027, 'Map Shape', 0, 'ZenroLin.Mobile.WorkItems.MapShapeWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1028, 'Offload Product', 0, 'ZenroLin.Mobile.WorkItems.OffloadProductsWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1029, 'Collect Pallet', 0, 'ZenroLin.Mobile.WorkItems.PalletWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1030, 'BTDevice Finder', 0, 'ZenroLin.Mobile.WorkItems.PrinterSearchWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1031, 'Refuel', 0, 'ZenroLin.Mobile.WorkItems.RefuelingWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1032, 'Root Persistable Dynamic Form', 0, 'ZenroLin.Mobile.WorkItems.RootPersistableDynamicFormWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1033, 'Drivers License Scan', 0, 'ZenroLin.Mobile.WorkItems.ScanDriversLicenseDiskWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1034, 'Scan Items', 0, 'ZenroLin.Mobile.WorkItems.ScanItemsInWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1035, 'Lic Reader Odometer Capture', 0, 'ZenroLin.Mobile.WorkItems.ScanLicOdometerReadingWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1036, 'Scan Offload Documents', 0, 'ZenroLin.Mobile.WorkItems.ScanOffloadDocumentsWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1037, 'Endorsed Out', 0, 'ZenroLin.Mobile.WorkItems.ScanOffloadProductsWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1038, 'Roadside Assistance Waiting On Assistant', 0, 'ZenroLin.Mobile.WorkItems.SygicNavigationWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1039, 'Data Synchronization', 0, 'ZenroLin.Mobile.WorkItems.SyncWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1040, 'Validate Remaining Parcels', 0, 'ZenroLin.Mobile.WorkItems.ValidateRemaingParcelsWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1041, 'Vehicle Inspection', 0, 'ZenroLin.Mobile.WorkItems.VehicleInspectionWorkItem');
INSERT INTO WorkItemTypes (WorkItemTypeID, WorkItemTypeName, IsAutomatic, TypeFullName) VALUES (1042, 'weighbridgeworkitem', 0, 'ZenroLin.Mobile.WorkItems.WeighbridgeWorkItem');
INSERT INTO WorkItemStatusses VALUES (0, 'Pending');
INSERT INTO WorkItemStatusses VALUES (1, 'Issued');
INSERT INTO WorkItemStatusses VALUES (2, 'Synchronized');
INSERT INTO WorkItemStatusses VALUES (3, 'Accepted');
INSERT INTO WorkItemStatusses VALUES (4, 'InProgress');
INSERT INTO WorkItemStatusses VALUES (5, 'Completed');
INSERT INTO WorkItemStatusses VALUES (6, 'Rejected');
INSERT INTO WorkItemStatusses VALUES (7, 'Closed');
INSERT INTO WorkItemStatusses VALUES (8, 'Deleted');
INSERT INTO WorkItemSystemTypes VALUES (0, 'None');
INSERT INTO WorkItemSystemTypes VALUES (1, 'LeaveHomeBaseOdometerReading');
INSERT INTO WorkItemSystemTypes VALUES (2, 'PickupStartedOdometerReading');
INSERT INTO WorkItemSystemTypes VALUES (3, 'PickupCompletedOdometerReading');
INSERT INTO WorkItemSystemTypes VALUES (4, 'ArrivedAtDropOff');
INSERT INTO WorkItemSystemTypes VALUES (5, 'DropOffCompletedOdometerReading');
INSERT INTO WorkItemSystemTypes VALUES (6, 'GoToSafePlaceOdometerReading');
INSERT INTO WorkItemSystemTypes VALUES (7, 'ReturnToHomeBaseOdometerReading');
INSERT INTO WorkItemSystemTypes VALUES (8, 'GoToSafePlace');
INSERT INTO WorkItemSystemTypes VALUES (9, 'CustomerVisit');
INSERT INTO WorkItemSystemTypes VALUES (10, 'CustomerVisitDocument');
INSERT INTO WorkItemSystemTypes VALUES (11, 'DriverObservationReport');
INSERT INTO WorkItemSystemTypes VALUES (12, 'TrafficIssue');
INSERT INTO WorkItemSystemTypes VALUES (13, 'Spillage');
INSERT INTO WorkItemSystemTypes VALUES (14, 'ChangeTruck');
INSERT INTO WorkItemSystemTypes VALUES (15, 'RestBreak');
INSERT INTO WorkItemSystemTypes VALUES (16, 'AttendantSignature');
INSERT INTO WorkItemSystemTypes VALUES (17, 'DriverSignature');
INSERT INTO WorkItemSystemTypes VALUES (18, 'SparesCheck');
INSERT INTO WorkItemSystemTypes VALUES (19, 'Case');
INSERT INTO WorkItemSystemTypes VALUES (20, 'CallMe');
INSERT INTO WorkItemSystemTypes VALUES (21, 'ArrivedAtPickupOdometerReading');
INSERT INTO WorkItemSystemTypes VALUES (22, 'Adhoc');
INSERT INTO WorkItemSystemTypes VALUES (23, 'PunctureRepair');
INSERT INTO WorkItemSystemTypes VALUES (24, 'Authorization');
INSERT INTO WorkItemSystemTypes VALUES (25, 'CapturePayment');
INSERT INTO WorkItemSystemTypes VALUES (26, 'BatteryTest');
INSERT INTO WorkItemSystemTypes VALUES (27, 'WinchDown');
INSERT INTO WorkItemSystemTypes VALUES (28, 'WinchUp');
INSERT INTO WorkItemSystemTypes VALUES (29, 'Locksmith');
INSERT INTO WorkItemSystemTypes VALUES (30, 'Route');
INSERT INTO WorkItemSystemTypes VALUES (31, 'RoadsideAssistance');
INSERT INTO WorkItemSystemTypes VALUES (32, 'Collection');
INSERT INTO WorkItemSystemTypes VALUES (33, 'Delivery');
INSERT INTO WorkItemSystemTypes VALUES (34, 'Diagnosis');
INSERT INTO WorkItemSystemTypes VALUES (35, 'Available');
INSERT INTO WorkItemSystemTypes VALUES (36, 'UnAvailable');
INSERT INTO WorkItemSystemTypes VALUES (37, 'Completion');
INSERT INTO WorkItemSystemTypes VALUES (38, 'Survey');
INSERT INTO WorkItemSystemTypes VALUES (39, 'Invoice');
INSERT INTO WorkItemSystemTypes VALUES (40, 'SelectCustomer');
INSERT INTO WorkItemSystemTypes VALUES (41, 'StartOffload');
INSERT INTO WorkItemSystemTypes VALUES (42, 'DeviceAcceptance');
INSERT INTO WorkItemSystemTypes VALUES (44, 'StatusUpdate');
INSERT INTO WorkItemSystemTypes VALUES (45, 'EndOffload');
INSERT INTO WorkItemSystemTypes VALUES (46, 'Left');
INSERT INTO WorkItemSystemTypes VALUES (47, 'Right');
INSERT INTO WorkItemSystemTypes VALUES (48, 'Back');
INSERT INTO WorkItemSystemTypes VALUES (49, 'Front');
INSERT INTO WorkItemSystemTypes VALUES (50, 'Inside');
INSERT INTO WorkItemSystemTypes VALUES (51, 'Full');
INSERT INTO WorkItemSystemTypes VALUES (52, 'Empty');
INSERT INTO WorkItemSystemTypes VALUES (53, 'ScanVehicleLicense');
INSERT INTO WorkItemSystemTypes VALUES (54, 'ScanDriversLicense');
INSERT INTO WorkItemSystemTypes VALUES (55, 'ScanTrailerLicense');
INSERT INTO WorkItemSystemTypes VALUES (56, 'SecurityCheckEntrance');
INSERT INTO WorkItemSystemTypes VALUES (57, 'SecurityCheckExit');
INSERT INTO WorkItemSystemTypes VALUES (76, 'Synchronize');
INSERT INTO WorkItemSystemTypes VALUES (77, 'Logout');

-- ---- users: passwords as the client sends them (plain text; Login and the device's local login compare them as typed)
INSERT INTO Users (UserGuid, UserName, Password, FirstName, LastName, VehicleRegNo, BranchID, PrincipalID, UserTypeID, Active, CreationDate) VALUES
 ('11111111-0000-4000-8000-000000000001', 'driver1', 'pass1', 'Thabo', 'Mokoena', 'CA 123-456', 1, 'P01', 1, 1, '2026-01-01 08:00:00'),
 ('11111111-0000-4000-8000-000000000002', 'driver2', 'pass2', 'Anna', 'van Wyk', 'CA 987-654', 1, 'P01', 1, 1, '2026-01-01 08:00:00'),
 ('11111111-0000-4000-8000-000000000003', 'super1', '4321', 'Sipho', 'Dlamini', NULL, 1, NULL, 4, 1, '2026-01-01 08:00:00'),
 ('11111111-0000-4000-8000-000000000004', 'runner1', 'pass4', 'Lerato', 'Khumalo', NULL, 1, 'P01', 2, 1, '2026-01-01 08:00:00'),
 ('11111111-0000-4000-8000-000000000005', 'admin1', 'pass5', 'Pieter', 'Botha', NULL, 2, NULL, 3, 1, '2026-01-01 08:00:00'),
 ('11111111-0000-4000-8000-000000000006', 'attendant1', 'pass6', 'Nomsa', 'Zulu', NULL, 1, NULL, 7, 1, '2026-01-01 08:00:00');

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
INSERT INTO Contacts VALUES ('33333333-0000-4000-8000-000000000001', 'C001', 'John Petersen', '+27215550111', NULL);
INSERT INTO Products (ProductGuid, Barcode, ProductTypeLookupCode, ProductTitle, Amount, Active) VALUES
 ('44444444-0000-4000-8000-000000000001', '6001234000011', 'Parcel', 'Small parcel', 45.00, 1),
 ('44444444-0000-4000-8000-000000000002', '6001234000028', 'Parcel', 'Large parcel', 95.00, 1),
 ('44444444-0000-4000-8000-000000000003', '6001234000035', 'Battery', 'Battery 652', 1450.00, 1),
 ('44444444-0000-4000-8000-000000000004', '6001234000042', 'Battery', 'old', -150.00, 1);
INSERT INTO VehicleTypes VALUES (1, 'Automatic', 'Automatic.png', NULL), (2, 'Manual', 'Manual.png', NULL), (17, 'Bus', 'Bus.png', NULL);
INSERT INTO Vehicles (VehicleGuid, Barcode, VehicleRegNo, SIM, Capacity, VehicleTypeID, Active, CreationDate) VALUES
 ('55555555-0000-4000-8000-000000000001', 'V001', 'CA 123-456', '+27825550101', 200, 2, 1, '2026-01-01 08:00:00'),
 ('55555555-0000-4000-8000-000000000002', 'V002', 'CA 987-654', '+27825550102', 120, 1, 1, '2026-01-01 08:00:00');
INSERT INTO CheckPoints VALUES (1, '0001', 'Main Gate'), (2, '0002', 'Warehouse'), (3, '$C001', 'Acme Retail');
INSERT INTO PalletTypes VALUES ('CHEP', 'CHEP pallet'), ('WOOD', 'Wooden pallet');
INSERT INTO LookupItems (LookupItemGuid, GroupName, Code, Name, Sequence) VALUES
 ('66666666-0000-4000-8000-000000000001', 'CustomerVisitReasonCodes', 'CLOSED', 'Customer closed', 1),
 ('66666666-0000-4000-8000-000000000002', 'CustomerVisitReasonCodes', 'NOACCESS', 'No access', 2),
 ('66666666-0000-4000-8000-000000000003', 'DeliveryReasonCodes', 'REFUSED', 'Delivery refused', 1),
 ('66666666-0000-4000-8000-000000000004', 'CollectionReasonCodes', 'NOTREADY', 'Goods not ready', 1),
 ('66666666-0000-4000-8000-000000000005', 'ProductReasonCodes', 'DAMAGED', 'Damaged', 1),
 ('66666666-0000-4000-8000-000000000006', 'ProductReasonCodes', 'SHORT', 'Short supplied', 2),
 ('66666666-0000-4000-8000-000000000007', 'CustomerVisitDocumentReasonCodes', 'REFUSED', 'Document refused', 1),
 ('66666666-0000-4000-8000-000000000008', 'CustomerVisitDocumentReasonCodes', 'NOTFOUND', 'Document not found', 2),
 ('66666666-0000-4000-8000-000000000009', 'YesNos', 'Y', 'Yes', 1),
 ('66666666-0000-4000-8000-000000000010', 'YesNos', 'N', 'No', 2),
 ('66666666-0000-4000-8000-000000000011', 'RiskRankings', 'LOW', 'Low', 1),
 ('66666666-0000-4000-8000-000000000012', 'RiskRankings', 'HIGH', 'High', 2),
 ('66666666-0000-4000-8000-000000000013', 'Customer-Survey', 'Q1', 'Was the driver courteous?', 1),
 ('66666666-0000-4000-8000-000000000014', 'FuelVendor_driver1', 'ENGEN', 'Engen Bellville', 1),
 ('66666666-0000-4000-8000-000000000015', 'FuelVendor_driver1', 'SHELL', 'Shell Paarden Eiland', 2);

-- ---- templates for "Create New" (type 2 Client / 3 Both) and those the code creates by GUID
INSERT INTO WorkItemTemplates VALUES
 ('6bd498ef-ab56-45ab-a6cf-c6a9ef75a799', 'Refuel', 3),
 ('77777777-0000-4000-8000-000000000002', 'Odometer Reading', 2),
 ('77777777-0000-4000-8000-000000000003', 'Take Photo', 2),
 ('77777777-0000-4000-8000-000000000004', 'Rest Break', 2),
 ('77777777-0000-4000-8000-000000000005', 'Traffic Offence', 2),
 ('77777777-0000-4000-8000-000000000006', 'Ad-hoc Collection', 2),
 ('d6d5b136-055a-4ae9-801c-762cae9202db', 'Route', 1),
 ('d50bf82c-589c-4fb1-a47c-6e01d2df03e9', 'Customer Visit', 1);
INSERT INTO WorkItemTemplateItems (WorkItemTemplateItemGuid, WorkItemTemplateGuid, ParentWorkItemTemplateItemGuid, Name, Description, WorkItemTypeID, WorkItemSystemTypeID, OrderIndex, CanReject, NotifyOnStatusChanged, Condition) VALUES
 ('78787878-0000-4000-8000-000000000001', '6bd498ef-ab56-45ab-a6cf-c6a9ef75a799', NULL, 'Refuel', 'Refuel {DisplayName}''s vehicle', 1031, 0, 0, 1, 1, NULL),
 ('78787878-0000-4000-8000-000000000002', '77777777-0000-4000-8000-000000000002', NULL, 'Odometer Reading', NULL, 15, 0, 0, 0, 1, NULL),
 ('78787878-0000-4000-8000-000000000003', '77777777-0000-4000-8000-000000000003', NULL, 'Take Photo', NULL, 12, 0, 0, 1, 0, NULL),
 ('78787878-0000-4000-8000-000000000004', '77777777-0000-4000-8000-000000000004', NULL, 'Rest Break', NULL, 47, 15, 0, 1, 1, NULL),
 ('78787878-0000-4000-8000-000000000005', '77777777-0000-4000-8000-000000000005', NULL, 'Traffic Offence', NULL, 45, 0, 0, 1, 1, NULL),
 ('78787878-0000-4000-8000-000000000006', '77777777-0000-4000-8000-000000000006', NULL, 'Ad-hoc Collection', NULL, 0, 9, 0, 1, 1, NULL),
 ('78787878-0000-4000-8000-000000000007', '77777777-0000-4000-8000-000000000006', '78787878-0000-4000-8000-000000000006', 'Collect Parcels', NULL, 1012, 32, 10, 1, 1, NULL),
 ('78787878-0000-4000-8000-000000000008', '77777777-0000-4000-8000-000000000006', '78787878-0000-4000-8000-000000000006', 'Signature', NULL, 4, 0, 20, 0, 0, NULL),
 ('78787878-0000-4000-8000-000000000009', 'd6d5b136-055a-4ae9-801c-762cae9202db', NULL, 'Ad-hoc Route', NULL, 0, 30, 0, 0, 0, NULL),
 ('78787878-0000-4000-8000-000000000010', 'd50bf82c-589c-4fb1-a47c-6e01d2df03e9', NULL, 'Customer Visit', NULL, 0, 9, 0, 1, 1, NULL),
 ('78787878-0000-4000-8000-000000000011', 'd50bf82c-589c-4fb1-a47c-6e01d2df03e9', '78787878-0000-4000-8000-000000000010', 'Deliver Parcels', NULL, 39, 33, 10, 1, 1, 'Delivery'),
 ('78787878-0000-4000-8000-000000000012', 'd50bf82c-589c-4fb1-a47c-6e01d2df03e9', '78787878-0000-4000-8000-000000000010', 'Collect Parcels', NULL, 1012, 32, 20, 1, 1, 'Collection'),
 ('78787878-0000-4000-8000-000000000013', 'd50bf82c-589c-4fb1-a47c-6e01d2df03e9', '78787878-0000-4000-8000-000000000010', 'Signature', NULL, 4, 0, 30, 0, 0, NULL);
INSERT INTO WorkItemTemplateItemProperties VALUES
 ('79797979-0000-4000-8000-000000000001', '78787878-0000-4000-8000-000000000006', 'AllowBrowseChildren', 'True'),
 ('79797979-0000-4000-8000-000000000002', '78787878-0000-4000-8000-000000000007', 'IsAddHoc', 'True'),
 ('79797979-0000-4000-8000-000000000003', '78787878-0000-4000-8000-000000000007', 'AllowAdhocDocumentAndParcels', 'True'),
 ('79797979-0000-4000-8000-000000000004', '78787878-0000-4000-8000-000000000007', 'SpecifyCustomerForAdhoc', 'True'),
 ('79797979-0000-4000-8000-000000000005', '78787878-0000-4000-8000-000000000009', 'AllowBrowseChildren', 'True'),
 ('79797979-0000-4000-8000-000000000006', '78787878-0000-4000-8000-000000000010', 'AllowBrowseChildren', 'True'),
 ('79797979-0000-4000-8000-000000000007', '78787878-0000-4000-8000-000000000002', 'VehicleRegNoFromRoute', 'True'),
 ('79797979-0000-4000-8000-000000000008', '78787878-0000-4000-8000-000000000003', 'ValidateRequired', 'True');

-- ---- issued work for driver1: trip TRP-0001 with an odometer reading, a delivery (documents and
-- parcels, signature, photo), a collection (documents and parcels, signature), a refuel and a
-- closing odometer reading
INSERT INTO WorkItems (WorkItemGuid, WorkItemName, WorkItemDescription, WorkItemTypeID, WorkItemSystemTypeID, OrderIndex, UserGuid, ParentWorkItemGuid, WorkItemStatusID, IsAdHoc, CanReject, NotifyOnStatusChanged, WorkItemTemplateItemGuid, CreationDate) VALUES
 ('22222222-0000-4000-8000-000000000001', 'Trip TRP-0001', 'Cape Town deliveries and collections', 0, 0, 10, '11111111-0000-4000-8000-000000000001', NULL, 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000002', 'Start Odometer', 'Odometer reading leaving the depot', 15, 1, 10, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000003', 'Acme Retail', 'Deliver INV-5001, 12 Long Street', 0, 9, 20, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000004', 'INV-5001', NULL, 41, 10, 0, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000005', 'Deliver Parcels', NULL, 39, 33, 10, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000006', 'Customer Signature', NULL, 4, 0, 20, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000007', 'Proof of Delivery Photo', NULL, 12, 0, 30, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000003', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000008', 'Bongani Motors', 'Collect WB-7001, 45 Voortrekker Road', 0, 9, 30, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000009', 'WB-7001', NULL, 41, 10, 0, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000008', 1, 0, 1, 0, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000010', 'Collect Parcels', NULL, 1012, 32, 10, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000008', 1, 0, 1, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000011', 'Collection Signature', NULL, 4, 0, 20, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000008', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000012', 'Refuel', NULL, 1031, 0, 40, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 1, 1, '78787878-0000-4000-8000-000000000001', '2026-01-01 06:00:00'),
 ('22222222-0000-4000-8000-000000000013', 'End Odometer', 'Odometer reading back at the depot', 15, 7, 50, '11111111-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 1, 0, 0, 1, NULL, '2026-01-01 06:00:00');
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
 ('88888888-0000-4000-8000-000000000011', '22222222-0000-4000-8000-000000000011', 'PrepopulateSignatureBy', 'True');
INSERT INTO Routes (RouteGuid, WorkItemGuid, RouteNumber, UserGuid, VehicleRegNo, RouteDate, CreationDate) VALUES
 ('99999999-0000-4000-8000-000000000001', '22222222-0000-4000-8000-000000000001', 'TRP-0001', '11111111-0000-4000-8000-000000000001', 'CA 123-456', '2026-01-01 06:00:00', '2026-01-01 06:00:00');
INSERT INTO CustomerVisits (ReferenceID, WorkItemGuid, UserGuid, Date, VehicleRegNo, AccountNumber, PrincipalID, OrderNumber, ContactName, Address1, Address2, PickupTimeFrom, PickupTimeTo, CustomerVisitStatusCode, CustomerID, CustomerName, ContactNumber, CustomerVisitTypeID, CreationDate) VALUES
 ('CV-1001', '22222222-0000-4000-8000-000000000003', '11111111-0000-4000-8000-000000000001', '2026-01-01 09:00:00', 'CA 123-456', 'ACC-C001', 'P01', 'SO-1001', 'John Petersen', '12 Long Street', 'Cape Town', '2026-01-01 08:00:00', '2026-01-01 17:00:00', NULL, 'C001', 'Acme Retail', '+27215550111', 2, '2026-01-01 06:00:00'),
 ('CV-1002', '22222222-0000-4000-8000-000000000008', '11111111-0000-4000-8000-000000000001', '2026-01-01 11:00:00', 'CA 123-456', 'ACC-C002', 'P01', 'SO-1002', 'Bongani Ndlovu', '45 Voortrekker Road', 'Bellville', '2026-01-01 09:00:00', '2026-01-01 16:00:00', NULL, 'C002', 'Bongani Motors', '+27215550122', 1, '2026-01-01 06:00:00');
INSERT INTO CustomerVisitDocuments (DocumentID, WorkItemGuid, ReferenceID, NumberOfPages, Collect, COD, QuantityOrdered, QuantityDelivered, DocumentTypeID, DocumentStatusCode, FlagID, DocumentBarcode, OrderNumber, PrincipalID, CustomerID) VALUES
 ('INV-5001_d', '22222222-0000-4000-8000-000000000004', 'CV-1001', 1, 0, 0, 3, 0, 2, '', 0, 'INV-5001', 'SO-1001', 'P01', 'C001'),
 ('WB-7001_c', '22222222-0000-4000-8000-000000000009', 'CV-1002', 1, 1, 0, 2, 0, 1, '', 0, 'WB-7001', 'SO-1002', 'P01', 'C002');
INSERT INTO CustomerVisitDocumentProducts (DocumentID, LineNumber, WorkItemGuid, ProductCode, QuantityOrdered, QuantityDelivered, QuantityStatusCode, ProductDescription, ProductBarcode, ProductUnitPrice, ProductWeight) VALUES
 ('INV-5001_d', 1, '22222222-0000-4000-8000-000000000004', 'PARCEL-S', 2, 0, '', 'Small parcel', '6001234000011', 45.00, 1.5),
 ('INV-5001_d', 2, '22222222-0000-4000-8000-000000000004', 'PARCEL-L', 1, 0, '', 'Large parcel', '6001234000028', 95.00, 8.0),
 ('WB-7001_c', 1, '22222222-0000-4000-8000-000000000009', 'PARCEL-S', 1, 0, '', 'Small parcel', '6001234000011', 45.00, 1.2),
 ('WB-7001_c', 2, '22222222-0000-4000-8000-000000000009', 'PARCEL-L', 1, 0, '', 'Large parcel', '6001234000028', 95.00, 6.5);
INSERT INTO Messages (MessageGuid, UserGuid, MessageBody, Date, Received, Sent, CreationDate) VALUES
 ('aaaaaaaa-0000-4000-8000-000000000001', '11111111-0000-4000-8000-000000000001', 'Trip TRP-0001 has been issued to you.', strftime('%Y-%m-%d %H:%M:%S', 'now'), 0, 1, strftime('%Y-%m-%d %H:%M:%S', 'now'));
