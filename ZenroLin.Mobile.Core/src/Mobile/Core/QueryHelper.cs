/*
 * Centralises the SQL the mobile client sends to its local database: most members are const
 * strings or getter-only static properties returning fixed statement text, and a few static
 * methods build and run statements themselves through DataAccess. Two binding styles coexist:
 * @name parameters that the caller binds, and {n} placeholders filled with string.Format, where
 * the template itself decides whether a value is quoted. Two templates also carry named brace
 * tokens that must be swapped by text replacement before formatting. Many queries walk the work
 * item tree through ParentWorkItemGuid and pair customer visit documents through '_c' and '_d'
 * suffixes on DocumentID. The class holds no state, so members can be read in any order.
 */
using System;
using System.Text;
using System.Data.SqlServerCe;

namespace ZenroLin.Mobile.Core
{
    public static class QueryHelper
    {
        public const String OdometerReading_Latest_Select_DateCompleted = @"SELECT TOP(1) OdometerReading, DateCompleted, OdometerReadingGuid 
            FROM (
            SELECT OdometerReadings.OdometerReading, WorkItems.DateCompleted, OdometerReadings.OdometerReadingGuid 
            FROM WorkItems 
	            INNER JOIN OdometerReadings 
		            ON WorkItems.WorkItemGuid = OdometerReadings.WorkItemGuid 
	            INNER JOIN Users
		            ON WorkItems.UserGuid = Users.UserGuid
            WHERE WorkItems.UserGuid = @UserGuid
                AND (@WorkItemGuid = Convert(uniqueidentifier,'00000000-0000-0000-0000-000000000000') OR OdometerReadings.WorkItemGuid <> @WorkItemGuid)
                AND OdometerReadings.VehicleRegNo = @VehicleRegNo
	            AND OdometerReadings.OdometerReading is not null 
	            AND WorkItems.DateCompleted <= @DateCompleted
            ) as x  
            ORDER BY DateCompleted DESC";

        /// <summary>
        /// Same shape and parameters as OdometerReading_Latest_Select_DateCompleted, but it reads
        /// the odometer value stored on a refuelling row. The third column is RefuelingGuid, so
        /// that column holds a key from a different table depending on which of the two queries
        /// ran.
        /// </summary>
        public const String Refueling_Latest_Select_DateCompleted = @"SELECT TOP(1) OdometerReading, DateCompleted, RefuelingGuid 
            FROM (
            SELECT Refuelings.OdometerReading, WorkItems.DateCompleted, Refuelings.RefuelingGuid 
            FROM WorkItems 
	            INNER JOIN Refuelings 
		            ON WorkItems.WorkItemGuid = Refuelings.WorkItemGuid 
	            INNER JOIN Users
		            ON WorkItems.UserGuid = Users.UserGuid
            WHERE WorkItems.UserGuid = @UserGuid
                AND (@WorkItemGuid = Convert(uniqueidentifier,'00000000-0000-0000-0000-000000000000') OR Refuelings.WorkItemGuid <> @WorkItemGuid)
                AND Refuelings.VehicleRegNo = @VehicleRegNo
	            AND Refuelings.OdometerReading is not null 
	            AND WorkItems.DateCompleted <= @DateCompleted
            ) as x  
            ORDER BY DateCompleted DESC";

        public const String OdometerReading_Latest_Select = @"SELECT TOP(1) OdometerReading, DateCompleted, OdometerReadingGuid 
            FROM (
            SELECT OdometerReadings.OdometerReading, WorkItems.DateCompleted, OdometerReadings.OdometerReadingGuid 
            FROM WorkItems 
	            INNER JOIN OdometerReadings 
		            ON WorkItems.WorkItemGuid = OdometerReadings.WorkItemGuid 
	            INNER JOIN Users
		            ON WorkItems.UserGuid = Users.UserGuid
            WHERE WorkItems.UserGuid = @UserGuid
                AND (@WorkItemGuid = Convert(uniqueidentifier,'00000000-0000-0000-0000-000000000000') OR OdometerReadings.WorkItemGuid <> @WorkItemGuid)
                AND OdometerReadings.VehicleRegNo = @VehicleRegNo
	            AND OdometerReadings.OdometerReading is not null 
            ) as x  
            ORDER BY DateCompleted DESC";

        public const String HasTableChanged = @"SELECT count(*) FROM [{0}] Tbl 
                                   WHERE (((Tbl.__sysInsertTxBsn IS NOT NULL) AND ((Tbl.__sysInsertTxBsn NOT IN (select __sysTxBsn from __sysTxCommitSequence)  
                                            AND Tbl.__sysInsertTxBsn > @LCSN) OR (exists(select __sysTxBsn from __sysTxCommitSequence where Tbl.__sysInsertTxBsn = __sysTxBsn  AND __sysTxCsn > @LCSN))
                                          ))  OR ((Tbl.__sysChangeTxBsn IS NOT NULL) AND ((Tbl.__sysChangeTxBsn NOT IN (select __sysTxBsn from __sysTxCommitSequence)  
                                           AND Tbl.__sysChangeTxBsn > @LCSN) OR (exists(select __sysTxBsn from __sysTxCommitSequence where Tbl.__sysChangeTxBsn = __sysTxBsn AND __sysTxCsn > @LCSN)))
                                          ))";

        /// <summary>
        /// Returns the tracker row, if any, keyed by its start odometer reading. The row carries
        /// the accumulated GPSDistanceTraveled and the last stored position, which
        /// DistanceTrackers_Update_Distance overwrites.
        /// </summary>
        public const String DistanceTrackers_Select_FromStartODO = @"
                         SELECT DistanceTrackerGuid, StartOdometerReadingGuid, 
                                StopOdometerReadingGuid, GPSDistanceTraveled,
                                LastLongitude, LastLatitude, LastAltitude 
                         FROM DistanceTrackers
                         WHERE StartOdometerReadingGuid = @StartOdometerReadingGuid";

        /// <summary>
        /// Closes a tracker by stamping the stop reading. It matches on StartOdometerReadingGuid,
        /// so every tracker sharing that start reading is closed by one call.
        /// </summary>
        public const String DistanceTrackers_Close = @"
                         UPDATE DistanceTrackers SET StopOdometerReadingGuid = @StopOdometerReadingGuid
                         WHERE StartOdometerReadingGuid = @StartOdometerReadingGuid";

        public const String DistanceTrackers_Update_Distance = @"UPDATE DistanceTrackers SET GPSDistanceTraveled = @GPSDistanceTraveled, 
                                                LastLongitude = @LastLongitude, LastLatitude = @LastLatitude, LastAltitude = @LastAltitude
                                               WHERE DistanceTrackerGuid = @DistanceTrackerGuid";

        /// <summary>
        /// Nothing here limits the count, so zero, one or several reading GUIDs may come back for
        /// one work item.
        /// </summary>
        public const String OdometerReadings_Select_FromWorkItemGuid = @"SELECT OdometerReadingGuid FROM OdometerReadings 
                                                                         WHERE WorkItemGuid = @WorkItemGuid";

        /// <summary>
        /// Keys on the reading's own GUID, unlike the tracker statements, which key on the tracker
        /// or on its start reading.
        /// </summary>
        public const String OdometerReading_Update_Distance = @"UPDATE OdometerReadings SET GPSDistanceTraveled = @GPSDistanceTraveled 
                                                                WHERE OdometerReadingGuid = @OdometerReadingGuid";

        /// <summary>
        /// {0} is the parent GUID and sits inside quotes, so it is passed bare. The second column
        /// is the item's own name, falling back to its type name when WorkItemName is NULL.
        /// Children with status 6 or 7 are left out, and the rest come in OrderIndex order.
        /// </summary>
        public const String WorkItems_Select_WorkItemNames_ByParentGuid = @"SELECT WorkItems.WorkItemGuid, CASE WHEN WorkItems.WorkItemName IS NULL THEN WorkItemTypes.WorkItemTypeName ELSE WorkItems.WorkItemName END
                         FROM WorkItems 
                            INNER JOIN WorkItemTypes 
                                ON WorkItems.WorkItemTypeID = WorkItemTypes.WorkItemTypeID 
                         WHERE WorkItems.ParentWorkItemGuid = '{0}' AND WorkItems.WorkItemStatusID not in (6,7) 
                         Order BY WorkItems.OrderIndex";

        /// <summary>
        /// Selects the item {0} itself and its direct children whose description contains a '{'
        /// character. string.Format throws a FormatException on a lone brace, so {0} in this text
        /// has to be filled by text replacement rather than by string.Format.
        /// </summary>
        public const String WorkItems_Select_WorkItemDescriptionsToReplace_ByParentGuid = @"SELECT WorkItems.WorkItemGuid, WorkItems.WorkItemDescription
                         FROM WorkItems 
                         WHERE (WorkItems.ParentWorkItemGuid = '{0}' or WorkItems.WorkItemGuid = '{0}') and WorkItemDescription like '%{%'
                         Order BY WorkItems.OrderIndex";

        /// <summary>
        /// {0} is the value column and is bracketed, so it must be a bare name. {1} is the display
        /// expression and is not bracketed, so it may be an expression. {2} is the table and {3}
        /// the ORDER BY list. Rows always expose the aliases ValueField and DisplayField, whatever
        /// the source columns are called.
        /// </summary>
        public const String DropDown_Select = @"SELECT [{0}] as ValueField, {1} as DisplayField FROM [{2}] ORDER BY {3}";
        /// <summary>
        /// Same as DropDown_Select, except that {3} is a WHERE predicate and the ORDER BY list
        /// moves to {4}.
        /// </summary>
        public const String DropDown_Select_Where = @"SELECT [{0}] as ValueField, {1} as DisplayField FROM [{2}] WHERE {3} ORDER BY {4}";
        public const String CheckPointsSelectAll = @"SELECT [Barcode],[CheckpointID], [CheckpointName] FROM CheckPoints";
        /// <summary>
        /// Only checkpoints whose barcode starts with the character 0 are returned; the column
        /// order matches CheckPointsSelectAll.
        /// </summary>
        public const String CheckPointsSelectAll_Available = @"SELECT [Barcode],[CheckpointID], [CheckpointName] FROM CheckPoints where [Barcode] like '0%'";
        public const String CheckPointsSelectAll_Unavailable = @"SELECT [Barcode],[CheckpointID], [CheckpointName] FROM CheckPoints where [Barcode] = '--ENDOD'";

        /// <summary>
        /// {0} is inserted without quotes, so the caller supplies either a number or an already
        /// quoted literal.
        /// </summary>
        public const String CheckPointsSelect = @"SELECT [CheckpointID], [CheckpointName] FROM CheckPoints WHERE Barcode = {0}";
        /// <summary>
        /// Finds checkpoints for the customer visited by work item {0}. Only customers with
        /// CustomerTypeID 1 are considered. A checkpoint matches when its barcode, with every '$'
        /// removed, equals the CustomerID; for example, barcode '$123' becomes '123' and matches
        /// customer 123.
        /// </summary>
        public const String CheckPointsCustomerVisitSelect = @"SELECT cp.[Barcode],cp.[CheckpointID], cp.[CheckpointName]
	FROM WorkItems wi 
		INNER JOIN  CustomerVisits cv
			ON cv.WorkItemGuid = wi.WorkItemGuid
			AND wi.WorkItemGuid = '{0}'
		INNER JOIN Customers c
			ON c.CustomerID = cv.CustomerID
			AND c.CustomerTypeID =1
		INNER JOIN CheckPoints cp
			ON REPLACE(cp.Barcode,'$','') = c.[CustomerID]";
        /// <summary>
        /// Lists branches in name order, leaving out the branch whose ID is {0}; {0} is unquoted.
        /// </summary>
        public const String BranchesSelect = @"SELECT [BranchID], [BranchName] FROM [Branches] where [BranchID] <> {0} ORDER BY [BranchName]";
        public const String CompaniesSelect = @"SELECT DISTINCT [PrincipalID] FROM [Principals] ORDER BY [PrincipalID]";
        /// <summary>
        /// DISTINCT applies to the barcode and registration pair, so the same registration can
        /// still appear twice with different barcodes.
        /// </summary>
        public const String VehiclesSelect = @"SELECT DISTINCT [Barcode],[VehicleRegNo] FROM [Vehicles] ORDER BY [VehicleRegNo]";
        public const String VehiclesTypesSelect = @"SELECT VehicleTypeID, VehicleTypeName, VehicleImage, InspectionWorkItemTemplateGuid FROM [VehicleTypes]";
        /// <summary>
        /// {0} is an unquoted type ID. The column list is the same as VehiclesTypesSelect, so both
        /// return the same row shape.
        /// </summary>
        public const String VehiclesTypeSelectByID = @"SELECT VehicleTypeID, VehicleTypeName, VehicleImage, InspectionWorkItemTemplateGuid FROM [VehicleTypes]
                                                       WHERE vehicleTypeID = {0}";
        /// <summary>
        /// The unnamed second column is the first name and last name joined by one space. Only
        /// users with UserTypeID 1 are listed.
        /// </summary>
        public const String DriversSelect = @"SELECT [UserGuid], [FirstName] + ' ' + [LastName] FROM [Users] where UserTypeID = 1 ORDER BY [FirstName]";

        public const String PalletTypesSelect = @"SELECT [PalletTypeCode], [PalletTypeName] FROM PalletTypes";
        /// <summary>
        /// {0} is the work item GUID. Rows are told apart by PalletTypeCode and Collected, which,
        /// together with WorkItemGuid, is the key that the update and delete below use.
        /// </summary>
        public const String PalletsSelect = @"SELECT [PalletTypeCode], [Quantity], [Collected] FROM Pallets WHERE WorkItemGuid = '{0}'";
        /// <summary>
        /// The placeholders are not in column order: {0} is the work item, {1} the pallet type
        /// code, {2} the new quantity and {3} the Collected flag. {2} and {3} are unquoted and must
        /// be numeric literals.
        /// </summary>
        public const String PalletsUpdate = "UPDATE Pallets SET Quantity = {2} WHERE [WorkItemGuid] = '{0}' and [PalletTypeCode] = '{1}' and [Collected] = {3}";
        /// <summary>
        /// {0} is the work item, {1} the pallet type code and {2} the Collected flag; only rows
        /// with that Collected value are removed.
        /// </summary>
        public const String PalletsDelete = "Delete FROM Pallets WHERE [WorkItemGuid] = '{0}' and [PalletTypeCode] = '{1}' and [Collected] = {2}";
        /// <summary>
        /// The server generates the row key with newid(), so the caller passes none. {0} is the
        /// work item, {1} the type code, {2} the quantity and {3} the Collected flag, following the
        /// column list.
        /// </summary>
        public const String PalletsInsert = @"INSERT INTO Pallets (
                        PalletGuid, 
                        WorkItemGuid,
                        PalletTypeCode,
                        Quantity,
                        Collected)
                        VALUES(newid(),'{0}','{1}',{2},{3})";

        /// <summary>
        /// Walks from document {0} to the work item that owns it, then to that item's parent, and
        /// returns the customer visit stored on the parent. Every join is inner, so a missing link
        /// at any step gives no row.
        /// </summary>
        public const String CustomerVisitDocuments_DocumentCVWorkItem_Select = @"SELECT CV.WorkItemGuid FROM CustomerVisitDocuments CVD 
                                                  INNER JOIN WorkItems CVDW ON CVDW.WorkItemGuid = CVD.WorkItemGuid 
                                                  INNER JOIN CustomerVisits CV ON CV.WorkItemGuid = CVDW.ParentWorkItemGuid
                                                  WHERE CVD.DocumentID = '{0}'";

        /// <summary>
        /// {0} is the grandparent work item: wi are its children, wiCV are their children, and
        /// documents are read from wiCV. The LEFT JOIN attaches the lookup row in group {1} whose
        /// code is the document ID, stored against {0}. Checked is NULL for documents that have no
        /// such row. DISTINCT removes repeats produced by the visit join on ReferenceID.
        /// </summary>
        public const String CustomerVisitDocuments_CheckInvoices_Select = @"select DISTINCT c.CustomerName, d.[DocumentID], d.[NumberOfPages], W.Checked FROM WorkItems wi 
	            INNER JOIN WorkItems wiCV 
		            ON wi.ParentWorkItemGuid = '{0}'
		            AND wiCV.ParentWorkItemGuid = wi.WorkItemGuid
	            INNER JOIN CustomerVisitDocuments d
		            ON d.WorkItemGuid = wiCV.WorkItemGuid
                INNER JOIN CustomerVisits c
                    ON c.ReferenceID = d.ReferenceID
	            LEFT JOIN WorkItemLookupItems W ON W.[Code] = d.DocumentID AND W.[WorkItemGuid] = wi.ParentWorkItemGuid AND W.[GroupName] = '{1}'";

        /// <summary>
        /// {0} is the document ID and {1} the new status code; every row with that DocumentID is
        /// updated.
        /// </summary>
        public const String CustomerVisitDocuments_SetDocumentStatusCode = @"UPDATE CustomerVisitDocuments SET [DocumentStatusCode] = '{1}' WHERE DocumentID = '{0}'";

        public const String CustomerVisitDocuments_GetDeliveryCVDetails = @"SELECT CV.ReferenceID, CV.OrderNumber, CV.WorkItemGuid, count(CW.WorkItemGuid) AS delivery FROM [WorkItems] W
                                                 INNER JOIN [CustomerVisits] CV ON CV.WorkItemGuid = W.WorkItemGuid
                                                 LEFT JOIN [WorkItems] CW ON CW.ParentWorkItemGuid = W.WorkItemGuid AND CW.WorkItemTypeID = @DeliveryTypeID
                                                 WHERE W.ParentWorkItemGuid = @WorkItemGuid AND W.WorkItemStatusID not in (5, 6, 7, 8)
                                                       AND CV.CustomerID = @CustomerID
                                                 GROUP BY CV.ReferenceID, CV.OrderNumber, CV.WorkItemGuid";

        /// <summary>
        /// Lists documents whose work items are children of {0}. The signature columns are NULL
        /// when the document's work item has no Signatures row, and a work item with several
        /// signatures repeats the document once per signature.
        /// </summary>
        public const String CustomerVisitDeliverDocuments_Select = @"SELECT colDoc.WorkItemGuid, colDoc.DocumentID, colDoc.DocumentStatusCode, s.SignatureBy, s.SignatureData 
		from WorkItems wiDoc
	    INNER JOIN CustomerVisitDocuments colDoc
		    ON wiDoc.WorkItemGuid = colDoc.WorkItemGuid	  
	    LEFT JOIN Signatures s
			ON wiDoc.WorkItemGuid = s.WorkItemGuid
		where  wiDoc.ParentWorkItemGuid = '{0}'";

        /// <summary>
        /// Sibling documents are found by cutting the last two characters off the ID and appending
        /// '_c' or '_d'; for example, 'D100_i' gives 'D100_c' and 'D100_d'. QuantityCollected comes
        /// from the _c sibling and QuantityDelivered from the _d sibling, each NULL when that
        /// sibling is absent. Rows whose _c sibling exists with a quantity of 0 or less are
        /// filtered out, while rows with no _c sibling are kept.
        /// </summary>
        public const String CustomerVisitDeliverDocumentsParcels_Select = @"SELECT i.WorkItemGuid, i.DocumentID, c.QuantityDelivered as QuantityCollected, i.QuantityOrdered, d.QuantityDelivered, i.DocumentStatusCode, s.SignatureBy, s.SignatureData, i.DocumentTypeID, i.FlagID, i.DocumentBarcode, wi.WorkItemDescription
		from CustomerVisitDocuments i
		LEFT JOIN CustomerVisitDocuments c 
			ON c.DocumentID = SUBSTRING(i.DocumentID,1,len(i.DocumentID) -2) + '_c'
		LEFT JOIN CustomerVisitDocuments d
			ON d.DocumentID = SUBSTRING(i.DocumentID,1,len(i.DocumentID) -2) + '_d'
		LEFT JOIN WorkItems wi on 
	           i.WorkItemGuid = wi.WorkItemGuid	            	           
	   	LEFT JOIN Signatures s
			ON i.WorkItemGuid = s.WorkItemGuid
        WHERE i.DocumentTypeID in (2, 4) AND (wi.ParentWorkItemGuid =  '{0}' or (i.DocumentTypeID = 3 AND d.DocumentID IS NULL)) 
            AND (c.QuantityDelivered is null OR (c.QuantityDelivered IS NOT null AND c.QuantityDelivered > 0))
        ORDER BY i.DocumentID ";

        /// <summary>
        /// Single-document variant in the same column order as
        /// CustomerVisitDeliverDocumentsParcels_Select. All quantities come from the document
        /// itself, so QuantityCollected and QuantityDelivered hold the same value, and there is no
        /// sibling lookup or quantity filter.
        /// </summary>
        public const String CustomerVisitDeliverDocumentsParcelsOneLine_Select = @"SELECT i.WorkItemGuid, i.DocumentID, i.QuantityDelivered as QuantityCollected, i.QuantityOrdered, i.QuantityDelivered, i.DocumentStatusCode, s.SignatureBy, s.SignatureData, i.DocumentTypeID, i.FlagID, i.DocumentBarcode, wi.WorkItemDescription
		from CustomerVisitDocuments i
		LEFT JOIN WorkItems wi on 
	           i.WorkItemGuid = wi.WorkItemGuid	            	           
	   	LEFT JOIN Signatures s
			ON i.WorkItemGuid = s.WorkItemGuid
        WHERE i.DocumentTypeID in (2, 4) AND (wi.ParentWorkItemGuid =  '{0}')
        ORDER BY i.DocumentID ";

        /// <summary>
        /// Returns one 0-or-1 value per document under work item {0}: 1 when its '_c' or '_d'
        /// sibling ID has no document row. The sibling ID is built from the document's own ID, so a
        /// document ending in '_c' finds itself as the _c sibling. For example, 'D100_c' with no
        /// 'D100_d' row yields 1.
        /// </summary>
        public const String CustomerVisitDocumentProduct_AppContainsNoDeliveryCollection_Select =
        @"
        SELECT CASE WHEN c.DocumentID IS NULL OR d.DocumentID IS NULL THEN 1 ELSE 0 END FROM [CustomerVisitDocuments] i
        LEFT JOIN WorkItems wi on i.WorkItemGuid = wi.WorkItemGuid	            	           
        LEFT JOIN [CustomerVisitDocuments] c ON c.DocumentID = SUBSTRING(i.DocumentID,1,len(i.DocumentID) -2) + '_c'
        LEFT JOIN [CustomerVisitDocuments] d ON d.DocumentID = SUBSTRING(i.DocumentID,1,len(i.DocumentID) -2) + '_d'
        WHERE (wi.ParentWorkItemGuid =  '{0}')";

        /// <summary>
        /// Direct child documents of {0}, with QuantityOrdered exposed under the name Ordered that
        /// the scanning variant below also uses.
        /// </summary>
        public const String CustomerVisitReviewDocuments_Select = @"SELECT d.WorkItemGuid, d.DocumentID, d.QuantityOrdered as Ordered, d.QuantityDelivered, d.DocumentStatusCode from WorkItems wiDoc
	        INNER JOIN CustomerVisitDocuments d
		        ON wiDoc.ParentWorkItemGuid = '{0}'
		        AND d.WorkItemGuid = wiDoc.WorkItemGuid";

        /// <summary>
        /// Per-document scan totals. Ordered is COUNT(p.QuantityDelivered), which counts product
        /// rows with a non-NULL delivered value, not the ordered quantity; Delivered is the sum of
        /// those values. For example, products delivered as 1, 0 and NULL give Ordered 2 and
        /// Delivered 1. Documents with no product rows drop out because the product join is inner.
        /// </summary>
        public const String CustomerVisitReviewDocuments_Scanning_Select = @"SELECT d.WorkItemGuid, d.DocumentID, COUNT(p.QuantityDelivered) as Ordered, SUM(p.QuantityDelivered) as Delivered, d.DocumentStatusCode from WorkItems wiDoc
	    INNER JOIN CustomerVisitDocuments d
		    ON wiDoc.ParentWorkItemGuid = '{0}'
		    AND d.WorkItemGuid = wiDoc.WorkItemGuid
	    INNER JOIN CustomerVisitDocumentProducts p
		    ON p.DocumentID = d.DocumentID
	    GROUP BY d.DocumentID, d.WorkItemGuid, d.DocumentStatusCode";

        public const String CustomVisitReferenceID_Select = @"SELECT ReferenceID FROM CustomerVisits WHERE WorkItemGuid = '{0}'";
        public const String LoadLoadNumber_Select = @"SELECT LoadNumber FROM Loads WHERE WorkItemGuid = '{0}'";

        public const String ValidateRemaingParcels_Select =
            @"SELECT *
            FROM (SELECT CollectionProducts.[ProductCode], 
                    CASE WHEN CollectionProducts.[QuantityStatusCode] is null THEN DeliveryProducts.[QuantityStatusCode] ELSE CollectionProducts.[QuantityStatusCode] END as QuantityStatusCode,
                    CollectionProducts.[ProductDescription], 
                    CollectionProducts.[ProductBarcode],
                    CASE WHEN CollectionProducts.QuantityStatusCode like '[*]%' THEN CollectionProducts.[QuantityOrdered] - CollectionProducts.[QuantityDelivered] ELSE 0 END +
                    --CASE WHEN CHARINDEX('_x_c', CollectionProducts.DocumentID, LEN(CollectionProducts.DocumentID) - 4)  > 0 AND CollectionProducts.[QuantityOrdered] > 0 THEN CollectionProducts.[QuantityDelivered] ELSE 0 END +
                    CASE WHEN DeliveryProducts.QuantityStatusCode not like '[*]%' THEN CollectionProducts.[QuantityDelivered] - DeliveryProducts.QuantityDelivered ELSE 0 END +
                    CASE WHEN DeliveryProducts.QuantityDelivered is null OR DeliveryWorkItems.WorkItemStatusID in (6, 7, 8) THEN CollectionProducts.[QuantityDelivered] ELSE 0 END
                        as QuantityRemaining
                    FROM WorkItems
                        INNER JOIN CustomerVisits
	                        ON WorkItems.WorkItemGuid = CustomerVisits.WorkItemGuid
                        INNER JOIN CustomerVisitDocuments as CollectionDocs
	                        ON CustomerVisits.ReferenceID = CollectionDocs.ReferenceID 
		                        AND SUBSTRING(CollectionDocs.DocumentID, len(CollectionDocs.DocumentID) - 1, len(CollectionDocs.DocumentID)) = '_c'
                        INNER JOIN CustomerVisitDocumentProducts as CollectionProducts
	                        ON CollectionDocs.DocumentID = CollectionProducts.DocumentID 
                        LEFT JOIN [CustomerVisitDocumentProducts] DeliveryProducts 
	                        ON DeliveryProducts.DocumentID = SUBSTRING(CollectionProducts.DocumentID, 1, len(CollectionProducts.DocumentID) -2) + '_d' AND DeliveryProducts.ProductCode = CollectionProducts.ProductCode
                        LEFT JOIN CustomerVisitDocuments as DeliveryDocs
                            ON DeliveryProducts.DocumentID = DeliveryDocs.DocumentID 
                        LEFT JOIN CustomerVisits as DeliveryCustomerVisits
                            ON DeliveryDocs.ReferenceID = DeliveryCustomerVisits.ReferenceID
                                --AND SUBSTRING(DeliveryDocs.DocumentID, len(DeliveryDocs.DocumentID) - 1, len(DeliveryDocs.DocumentID)) = '_d'
                        LEFT JOIN WorkItems as DeliveryWorkItems
                            ON DeliveryCustomerVisits.WorkItemGuid = DeliveryWorkItems.WorkItemGuid
                    WHERE WorkItems.ParentWorkItemGuid = @PersistanceWorkItemGuid 
                        AND WorkItems.WorkItemStatusID not in (6, 7, 8)) as remaining
            WHERE remaining.QuantityRemaining > 0";

        public const String ReturnSecurityCheckPoint_Query = @"SELECT CASE WHEN c.TotalCollected IS NULL THEN 0 ELSE c.TotalCollected END as TotalCollected, 
                CASE WHEN d.TotalDelivered IS NULL THEN 0 ELSE d.TotalDelivered END as TotalDelivered
        FROM (
	        SELECT 1 as ID, SUM(
		        CASE 
			        WHEN DeliveryProducts.QuantityDelivered IS NULL THEN 0 
			        ELSE 
				        CASE 
					        WHEN LEN(DeliveryProducts.QuantityStatusCode) > 0 AND DeliveryProducts.QuantityStatusCode like '[*]%' THEN CollectionProducts.QuantityDelivered 
					        WHEN LEN(DeliveryProducts.QuantityStatusCode) > 0 AND DeliveryProducts.QuantityStatusCode not like '[*]%' THEN DeliveryProducts.QuantityDelivered  
					        ELSE CollectionProducts.QuantityDelivered 
				        END 
		        END) as TotalDelivered 
	        FROM WorkItems 
		        INNER JOIN CustomerVisits 
			        ON WorkItems.WorkItemGuid = CustomerVisits.WorkItemGuid 
		        INNER JOIN CustomerVisitDocuments as DeliveryDocs  
			        ON CustomerVisits.ReferenceID = DeliveryDocs.ReferenceID 
				        AND SUBSTRING(DeliveryDocs.DocumentID, len(DeliveryDocs.DocumentID) - 1, len(DeliveryDocs.DocumentID)) = '_d' 
		        INNER JOIN CustomerVisitDocumentProducts as DeliveryProducts 
			        ON DeliveryDocs.DocumentID = DeliveryProducts.DocumentID 
		        LEFT JOIN CustomerVisitDocumentProducts as CollectionProducts 
			        ON CollectionProducts.DocumentID = SUBSTRING(DeliveryProducts.DocumentID, 1, len(DeliveryProducts.DocumentID) -2) + '_c' 
				        AND CollectionProducts.ProductCode = DeliveryProducts.ProductCode 
		        WHERE WorkItems.ParentWorkItemGuid = @PersistanceWorkItemGuid 
			        AND WorkItems.WorkItemStatusID not in (6, 7, 8)
	        ) as d 
	        INNER JOIN (
	        SELECT 1 as ID, SUM(
		        CASE 
			        WHEN CollectionProducts.QuantityDelivered IS NULL THEN 0 
			        ELSE 
				          CASE 
					        --WHEN CollectionProducts.QuantityStatusCode = 'M' THEN 0 
					        WHEN LEN(CollectionProducts.QuantityStatusCode) > 0 AND CollectionProducts.QuantityStatusCode like '[*]%' THEN CollectionProducts.QuantityOrdered 
					        ELSE CollectionProducts.QuantityDelivered 
				        END 
		        END) as TotalCollected 
	        FROM WorkItems 
		        INNER JOIN CustomerVisits 
			        ON WorkItems.WorkItemGuid = CustomerVisits.WorkItemGuid 
		        INNER JOIN CustomerVisitDocuments as CollectionDocs 
			        ON CustomerVisits.ReferenceID = CollectionDocs.ReferenceID 
				        AND SUBSTRING(CollectionDocs.DocumentID, len(CollectionDocs.DocumentID) - 1, len(CollectionDocs.DocumentID)) = '_c' 
		        INNER JOIN CustomerVisitDocumentProducts as CollectionProducts 
			        ON CollectionDocs.DocumentID = CollectionProducts.DocumentID 
        WHERE WorkItems.ParentWorkItemGuid = @PersistanceWorkItemGuid 
		        AND WorkItems.WorkItemStatusID not in (6, 7, 8)
	        ) as c ON d.ID = c.ID";

        public const String ReturnSecurityCheckPoint_Select = @"SELECT CASE WHEN (TotalCollected - TotalDelivered) = 
                CASE WHEN LEN(@ReturnSecurityParcelLoadCount) = 0 THEN null ELSE Convert(int, @ReturnSecurityParcelLoadCount) END THEN null 
                    ELSE 'Cylinder Count must match the quantity remaining' END ";

        /// <summary>
        /// {0} is the ReferenceID, and {1} is a comma-separated list of type IDs pasted inside IN
        /// (...). Documents with a NULL type are included whatever {1} holds. {1} must not be
        /// empty, because IN () is not valid SQL.
        /// </summary>
        public const String CustomerVisitDocument_CollectDocumentsAndParcels_Select = @"select d.[WorkItemGuid], d.[DocumentID], d.[DocumentTypeID], d.[QuantityOrdered], d.[QuantityDelivered], d.[DocumentStatusCode], w.[WorkItemDescription], d.FlagID, d.DocumentBarcode FROM CustomerVisitDocuments d
	            INNER JOIN WorkItems w  
		        ON w.WorkItemGuid = d.WorkItemGuid
	            where  d.ReferenceID = '{0}'
                AND (d.[DocumentTypeID] in ({1}) or d.[DocumentTypeID] is null)
            ";

        /// <summary>
        /// Same nine columns as the collect variant, limited to DocumentTypeID 5 and without rows
        /// whose type is NULL.
        /// </summary>
        public const String CustomerVisitDocument_LoadDocumentsAndParcels_Select = @"SELECT d.[WorkItemGuid], d.[DocumentID], d.[DocumentTypeID], d.[QuantityOrdered], d.[QuantityDelivered], d.[DocumentStatusCode], w.[WorkItemDescription], d.FlagID, d.DocumentBarcode FROM CustomerVisitDocuments d
	          INNER JOIN WorkItems w ON w.WorkItemGuid = d.WorkItemGuid
	          WHERE d.ReferenceID = '{0}' AND d.[DocumentTypeID] = 5
            ";

        public const String CustomerVisit_DocumentsAndParcels_Select = @"select d.[WorkItemGuid], d.[DocumentID], d.[DocumentTypeID], d.[QuantityOrdered], d.[QuantityDelivered], d.[DocumentStatusCode], w.[WorkItemDescription], d.FlagID, d.DocumentBarcode, d.OrderNumber FROM CustomerVisitDocuments d
	            INNER JOIN WorkItems w  
		        ON w.WorkItemGuid = d.WorkItemGuid
	            where  w.ParentWorkItemGuid = @WorkItemGuid AND w.WorkItemStatusID not in (6,7,8) 
                ORDER BY d.[DocumentID], d.DocumentTypeID desc 
            ";

        /// <summary>
        /// {0} is the document's own work item, not its parent, and only type 3 documents are
        /// returned.
        /// </summary>
        public const string CustomerVisitDocument_CollectDocuments_Select = @"select d.[DocumentID], d.[QuantityOrdered] FROM CustomerVisitDocuments d
	            where d.WorkItemGuid = '{0}'
                AND d.[DocumentTypeID] = 3";

        /// <summary>
        /// {0} is the work item, {1} the ReferenceID and {2} the DocumentID; NumberOfPages, Collect
        /// and COD are fixed at 0, 1 and 0.
        /// </summary>
        public const string CustomerVisitDocumentConsignments_Doc_Insert = "INSERT INTO CustomerVisitDocuments ([WorkItemGuid],[ReferenceID],[DocumentID],[NumberOfPages],[Collect],[COD]) VALUES ('{0}','{1}','{2}',0,1,0)";
        /// <summary>
        /// Extends the plain insert with {3} ordered, {4} delivered and {5} type, all unquoted, and
        /// {6} the status code, which is quoted.
        /// </summary>
        public const string CustomerVisitDocumentConsignments_DocWithQuantities_Insert = "INSERT INTO CustomerVisitDocuments ([WorkItemGuid],[ReferenceID],[DocumentID],[NumberOfPages],[Collect],[COD], [QuantityOrdered], [QuantityDelivered], [DocumentTypeID], [DocumentStatusCode]) VALUES ('{0}','{1}','{2}',0,1,0,{3},{4},{5},'{6}')";
        public const string CustomerVisitDocumentConsignments_Doc_Delete = "DELETE FROM CustomerVisitDocuments WHERE [WorkItemGuid] = '{0}' AND [ReferenceID]= '{1}' AND [DocumentID] = '{2}'";
        /// <summary>
        /// Adds a single product line per call, with LineNumber 1, ProductCode 'Carton' and {2} as
        /// the ordered quantity.
        /// </summary>
        public const string CustomerVisitDocumentConsignments_Product_Insert = "INSERT INTO CustomerVisitDocumentProducts ([WorkItemGuid],[DocumentID],[LineNumber],[ProductCode],[QuantityOrdered]) VALUES ('{0}','{1}',1,'Carton',{2})";
        /// <summary>
        /// Changes only the 'Carton' line, matched by the same work item, document and product code
        /// that the insert above writes.
        /// </summary>
        public const string CustomerVisitDocumentConsignments_Product_Update = "UPDATE CustomerVisitDocumentProducts SET [QuantityOrdered] = {2} WHERE [WorkItemGuid] = '{0}' AND [DocumentID] = '{1}' AND [ProductCode] = 'Carton'";
        /// <summary>
        /// Sets both quantities on every product row of the document, not only on the 'Carton'
        /// line.
        /// </summary>
        public const string CustomerVisitDocumentConsignments_DocQuantities_Update = "UPDATE CustomerVisitDocumentProducts SET [QuantityOrdered] = {2}, [QuantityDelivered] = {3} WHERE [WorkItemGuid] = '{0}' AND [DocumentID] = '{1}'";
        /// <summary>
        /// Document-level counterpart of the product update above, with the same placeholder order:
        /// {0} work item, {1} document, {2} ordered, {3} delivered.
        /// </summary>
        public const string CustomerVisitDocuments_DocQuantities_Update = "UPDATE CustomerVisitDocuments SET [QuantityOrdered] = {2}, [QuantityDelivered] = {3} WHERE [WorkItemGuid] = '{0}' AND [DocumentID] = '{1}'";
        public const string CustomerVisitDocument_DocQuantities_Update = @"UPDATE CustomerVisitDocuments SET [QuantityDelivered] = {2} WHERE CustomerVisitDocuments.WorkItemGuid = '{0}' AND CustomerVisitDocuments.DocumentID = '{1}'";
        /// <summary>
        /// Keyed on DocumentID alone, so every product row of the document gets delivered quantity
        /// {1}.
        /// </summary>
        public const string CustomerVisitDocument_QuantityDelivered_Update = @"UPDATE CustomerVisitDocumentProducts SET [QuantityDelivered] = {1} WHERE [DocumentID] = '{0}'";
        /// <summary>
        /// Keyed on DocumentID alone; {1} is the ordered quantity, {2} the delivered quantity and
        /// {3} the status code.
        /// </summary>
        public const string CustomerVisitDocument_ReviewDocuments_Update = @"UPDATE CustomerVisitDocuments SET [QuantityOrdered] = {1}, [QuantityDelivered] = {2}, [DocumentStatusCode] = '{3}' WHERE [DocumentID] = '{0}'";
        public const string CustomerVisitDocumentConsignments_Product_Delete = "Delete FROM CustomerVisitDocumentProducts WHERE [WorkItemGuid] = '{0}' AND [DocumentID] = '{1}' AND [ProductCode] = 'Carton'";
        /// <summary>
        /// Together with the delete above, splits a document's product rows: the delete above
        /// removes only the 'Carton' line, and this one removes every other product.
        /// </summary>
        public const string CustomerVisitDocumentConsignments_Product_DeleteAll = "Delete FROM CustomerVisitDocumentProducts WHERE [WorkItemGuid] = '{0}' AND [DocumentID] = '{1}' AND [ProductCode] <> 'Carton'";
        public const string CustomerVisitDocumentProducts_Document_ProductCode_Delete = @"Delete FROM CustomerVisitDocumentProducts WHERE [DocumentID] = '{0}' AND [ProductCode] = '{1}'";
        /// <summary>
        /// Lists products of documents whose work items are children of {0}. Scanned is 1 when at
        /// least one unit was delivered and 0 otherwise, including when QuantityDelivered is NULL.
        /// </summary>
        public const string CustomerVisitDocumentScanOffloadProducts_Select = @"select d.[DocumentID],p.[ProductCode], p.[QuantityStatusCode], CASE WHEN p.[QuantityDelivered] >= 1 THEN 1 ELSE 0 END as Scanned FROM WorkItems wi
	            INNER JOIN CustomerVisitDocuments d
		            ON d.WorkItemGuid = wi.WorkItemGuid
					AND wi.ParentWorkItemGuid = '{0}'					
				INNER JOIN CustomerVisitDocumentProducts p
					ON p.DocumentID = d.DocumentID";
        /// <summary>
        /// {0} is the document, {1} the product code, {2} the delivered quantity (unquoted) and {3}
        /// the status code.
        /// </summary>
        public const string CustomerVisitDocumentScanOffloadProducts_Update = @"UPDATE CustomerVisitDocumentProducts SET [QuantityDelivered] = {2}, [QuantityStatusCode] = '{3}' WHERE [DocumentID] = '{0}' AND [ProductCode] = '{1}'";
        /// <summary>
        /// Returns descriptions and ordered quantities from every document that shares a
        /// ReferenceID with the customer visit of work item {0}.
        /// </summary>
        public const string CustomerVists_PickList_Products_Select = @"SELECT prod.[ProductDescription],prod.[QuantityOrdered] FROM CustomerVisitDocumentProducts prod
	INNER JOIN CustomerVisitDocuments doc
		ON doc.DocumentID = prod.DocumentID
	INNER JOIN CustomerVisits
		ON CustomerVisits.ReferenceID = doc.ReferenceID
		AND CustomerVisits.WorkItemGuid = '{0}'";


        /// <summary>
        /// Product lines of document {0}, skipping 'Carton' and NULL product codes. The two unnamed
        /// trailing columns are weight times ordered and unit price times ordered, each NULL when
        /// either factor is NULL. For example, weight 2.5 with 4 ordered gives 10.
        /// </summary>
        public const string CustomerVisitDocumentProduct_CollectDocumentsParcels_Select = @"
        SELECT p.[LineNumber], p.[ProductCode], p.[QuantityOrdered], p.[QuantityDelivered], p.[QuantityStatusCode], p.[ProductDescription], p.[ProductBarcode], p.[ProductInfo], p.[ProductUnitPrice], p.[ProductWeight], p.[ProductWeight] * p.[QuantityOrdered], p.[ProductUnitPrice] * p.[QuantityOrdered]
        FROM [CustomerVisitDocumentProducts] p
        WHERE p.DocumentID = '{0}' AND p.[ProductCode] <> 'Carton' and p.[ProductCode] is not null
        ORDER BY p.[ProductCode]";

        /// <summary>
        /// Pairs each line of document {0} with the lines of the same number on its '_c' and '_d'
        /// siblings, whose IDs are built by replacing the last two characters. A line is kept only
        /// when its collected sibling has a positive delivered quantity and its own ordered
        /// quantity is not 0. DISTINCT collapses repeats that the sibling joins can produce.
        /// </summary>
        public const string CustomerVisitDocumentProduct_DeliverDocumentsParcels_Select = @"
        SELECT DISTINCT i.[ProductCode], c.[QuantityDelivered] AS QuantityCollected, i.[QuantityOrdered], d.[QuantityDelivered], i.[QuantityStatusCode], i.[ProductBarcode], i.LineNumber, i.[ProductDescription]
        FROM [CustomerVisitDocumentProducts] i
        LEFT JOIN [CustomerVisitDocumentProducts] c ON c.DocumentID = SUBSTRING(i.DocumentID,1,len(i.DocumentID) -2) + '_c' AND c.LineNumber = i.LineNumber
        LEFT JOIN [CustomerVisitDocumentProducts] d ON d.DocumentID = SUBSTRING(i.DocumentID,1,len(i.DocumentID) -2) + '_d' AND d.LineNumber = i.LineNumber
        WHERE i.DocumentID = '{0}' AND i.[ProductCode] <> 'Carton' 
            AND c.[QuantityDelivered] is not null and c.[QuantityDelivered] > 0 AND i.QuantityOrdered != 0
        ORDER BY i.[ProductCode]";

        /// <summary>
        /// Single-document variant in the same column order. QuantityCollected is the line's own
        /// ordered quantity, and there is no sibling or quantity filter.
        /// </summary>
        public const string CustomerVisitDocumentProduct_DeliverDocumentsParcelsOneLine_Select = @"
        SELECT i.[ProductCode], i.[QuantityOrdered] AS QuantityCollected, i.[QuantityOrdered], i.[QuantityDelivered], i.[QuantityStatusCode], i.[ProductBarcode], i.LineNumber, i.[ProductDescription]
        FROM [CustomerVisitDocumentProducts] i
        WHERE i.DocumentID = '{0}' AND i.[ProductCode] <> 'Carton'
        ORDER BY i.[ProductCode]";

        /// <summary>
        /// {2} line number, {4} ordered and {5} delivered are unquoted; {3} product code and {6}
        /// status code are quoted.
        /// </summary>
        public const string CustomerVisitDocumentProduct_CollectDocumentsParcels_Insert = @"INSERT INTO CustomerVisitDocumentProducts ([WorkItemGuid],[DocumentID],[LineNumber],[ProductCode],[QuantityOrdered], [QuantityDelivered],[QuantityStatusCode]) VALUES ('{0}','{1}',{2},'{3}',{4},{5},'{6}')";
        /// <summary>
        /// Matches by {1} product code within {0} document, then sets {2} ordered, {3} delivered,
        /// {4} status code and {5} product info.
        /// </summary>
        public const string CustomerVisitDocumentProduct_CollectDocumentsParcels_Collect_Update = @"UPDATE CustomerVisitDocumentProducts SET [QuantityOrdered] = {2}, [QuantityDelivered] = {3}, QuantityStatusCode = '{4}', ProductInfo = '{5}' WHERE [ProductCode] = '{1}' AND DocumentID = '{0}'";
        /// <summary>
        /// Marks the listed products fully delivered by copying QuantityOrdered into
        /// QuantityDelivered. {1} is a comma-separated list of quoted product codes.
        /// </summary>
        public const string CustomerVisitDocumentProduct_CollectDocumentsParcels_Collect_Bulk_Update = @"UPDATE CustomerVisitDocumentProducts SET [QuantityDelivered] = [QuantityOrdered] WHERE [ProductCode] in ({1}) AND DocumentID = '{0}'";
        /// <summary>
        /// Same as the bulk update above, except that {1} lists unquoted line numbers.
        /// </summary>
        public const string CustomerVisitDocumentProduct_CollectDocumentsParcels_Collect_Bulk_Update_LineNumber = @"UPDATE CustomerVisitDocumentProducts SET [QuantityDelivered] = [QuantityOrdered] WHERE [LineNumber] in ({1}) AND DocumentID = '{0}'";

        /// <summary>
        /// Keyed on the product rows' own WorkItemGuid rather than on a document ID.
        /// </summary>
        public const string CustomerVisitDocumentProduct_OffloadProducts_Select = @"SELECT [LineNumber],[ProductDescription],[QuantityOrdered],[QuantityDelivered],[QuantityStatusCode] FROM CustomerVisitDocumentProducts WHERE WorkItemGuid = '{0}'";

        /// <summary>
        /// {0} is the work item, {1} the line number, {2} the delivered quantity and {3} the status
        /// code.
        /// </summary>
        public const string CustomerVisitDocumentProduct_OffloadProducts_Update = @"UPDATE CustomerVisitDocumentProducts SET [QuantityDelivered] = {2},[QuantityStatusCode] = '{3}' WHERE [LineNumber] = '{1}' AND WorkItemGuid = '{0}'";

        /// <summary>
        /// Joins each document of work item {0} to its customer visit by ReferenceID and to that
        /// visit's principal, giving document, principal and customer address fields in one row. A
        /// missing visit or principal gives no row.
        /// </summary>
        public const string CustomerVisitDocument_OffloadProducts_Select = @"SELECT doc.[DocumentID], doc.[OrderNumber],[NumberOfPages],cv.PrincipalID, p.PrincipalName, p.VatNumber, p.RegistrationNumber, p.Address, p.Website, cv.AccountNumber, cv.CustomerName, cv.ContactNumber, cv.Address1, cv.Address2, cv.Address3, cv.Address4, cv.Address5
	                                                                        FROM CustomerVisitDocuments doc                                                                                
	                                                                        INNER JOIN CustomerVisits cv on cv.ReferenceID = doc.ReferenceID AND doc.WorkItemGuid = '{0}'
                                                                            INNER JOIN Principals p on p.PrincipalID = cv.PrincipalID";

        /// <summary>
        /// MAX over no rows returns one row holding NULL, so a document with no products gives NULL
        /// rather than 0, and the reader must handle that case.
        /// </summary>
        public const string CustomerVisitDocumentProduct_MaxLineNumber_Select = @"SELECT Max(LineNumber) FROM CustomerVisitDocumentProducts Where DocumentID = '{0}' ";        

        public const String CustomerVisitDocument_UndeliverableDeliveries_WorkItems_Select = @"SELECT DWI.ParentWorkItemGuid FROM WorkItems DWI
            INNER JOIN CustomerVisitDocuments CVDD ON CVDD.WorkItemGuid = DWI.WorkItemGuid
            INNER JOIN CustomerVisitDocuments CVCD ON replace(CVCD.DocumentID, '_c', '_d') = CVDD.DocumentID
            INNER JOIN WorkItems CWI ON CWI.WorkItemGuid = CVCD.WorkItemGuid
            INNER JOIN WorkItems PCWI ON PCWI.WorkItemGuid = CWI.ParentWorkItemGuid AND (PCWI.WorkItemStatusID in (5,6,7,8) OR PCWI.WorkItemGuid = @WorkItemGuid)
            INNER JOIN WorkItems PDWI ON PDWI.WorkItemGuid = DWI.ParentWorkItemGuid AND PDWI.WorkItemStatusID not in (5,6,7,8)
            WHERE CVCD.DocumentID = @DocumentID
            GROUP BY DWI.ParentWorkItemGuid
            HAVING sum(CASE WHEN CVCD.QuantityDelivered IS NULL THEN 0 ELSE CVCD.QuantityDelivered END) = 0";

        /// <summary>
        /// The principal is the one named on the visit itself.
        /// </summary>
        public const string CustomerVisit_Principal_Select = @"SELECT cv.PrincipalID, p.PrincipalName, p.VatNumber, p.RegistrationNumber, p.Address, p.Website, cv.AccountNumber, cv.CustomerName, cv.ContactNumber, cv.Address1, cv.Address2, cv.Address3, cv.Address4, cv.Address5, cv.OrderNumber
                                                               FROM CustomerVisits cv
                                                               INNER JOIN Principals p on p.PrincipalID = cv.PrincipalID
                                                               WHERE cv.WorkItemGuid = @WorkItemGuid";        

        public const string User_CustomerVisit_Principal_Select = @"SELECT p.PrincipalID, p.PrincipalName, p.VatNumber, p.RegistrationNumber, p.Address, p.Website, cv.AccountNumber, cv.CustomerName, cv.ContactNumber, cv.Address1, cv.Address2, cv.Address3, cv.Address4, cv.Address5, cv.OrderNumber
                                                               FROM CustomerVisits cv
                                                               INNER JOIN Principals p on p.PrincipalID = @PrincipalID
                                                               WHERE cv.WorkItemGuid = @WorkItemGuid";

        public const string Driver_Principal_Select = @"SELECT p.PrincipalID, p.PrincipalName, p.VatNumber, p.RegistrationNumber, p.Address, p.Website
                                                          FROM Principals p
                                                          INNER JOIN Users u ON U.PrincipalID = p.PrincipalID
                                                          WHERE u.userGuid = @UserGuid";

        /// <summary>
        /// A recovery matches either through its own work item or through one of its deliveries. A
        /// recovery with several deliveries returns one row per delivery, and SELECT * returns the
        /// columns of both tables.
        /// </summary>
        public const string VehicleRecoveries_Select = @"SELECT * FROM VehicleRecoveries V 
                                                        LEFT JOIN VehicleRecoveryDeliveries D
                                                             ON D.VehicleRecoveryID = V.VehicleRecoveryID
                                                        WHERE D.WorkItemGuid = @WorkItemGuid OR V.WorkItemGuid = @WorkItemGuid";

        /// <summary>
        /// Builds the first name and surname, turning empty or NULL parts into empty strings; the
        /// space is added only after a present first name. For example, FirstName 'X' with Surname
        /// NULL gives 'X ', and two empty parts give ''. The recovery row may sit on any of the
        /// three work item levels passed in.
        /// </summary>
        public const string VehicleRecovery_SignatureBy_Select = @"SELECT CASE WHEN VehicleRecoveries.FirstName = '' OR VehicleRecoveries.FirstName is null THEN '' ELSE VehicleRecoveries.FirstName + ' ' END + 
	                                                                    CASE WHEN VehicleRecoveries.Surname = '' OR VehicleRecoveries.Surname is null THEN '' ELSE VehicleRecoveries.Surname END 
                                                                    FROM VehicleRecoveries
                                                                    WHERE VehicleRecoveries.WorkItemGuid = @WorkItemGuid OR
	                                                                    VehicleRecoveries.WorkItemGuid = @ParentWorkItemGuid OR
	                                                                    VehicleRecoveries.WorkItemGuid = @RootWorkItemGuid";

        /// <summary>
        /// SELECT * returns every inspection column for the work item.
        /// </summary>
        public const string VehicleRecoveryInspection_Select = @"SELECT * FROM VehicleRecoveryInspections VI WHERE VI.WorkItemGuid = @WorkItemGuid";

        /// <summary>
        /// The inner join drops diagnoses that have no matching product, and SELECT * returns the
        /// columns of both tables.
        /// </summary>
        public const string Diagnosis_Select = @"SELECT * FROM Diagnoses D INNER JOIN Products P ON P.ProductGuid = D.ProductGuid WHERE D.WorkItemGuid = @WorkItemGuid";

        /// <summary>
        /// {0} is an unquoted user type ID; DisplayName is the first name and last name joined by
        /// one space.
        /// </summary>
        public const String UsersSelectByUserType = @"SELECT [UserGuid], [FirstName] + ' ' + [LastName] as DisplayName FROM Users WHERE UserTypeID = {0} ORDER BY [FirstName]";

        /// <summary>
        /// {0} row key, {1} work item, {2} group and {3} code are quoted; {4} Checked is unquoted,
        /// and both dates are set by the server.
        /// </summary>
        public const String WorkItemLookupItemsInsert = @"INSERT INTO WorkItemLookupItems (
                        WorkItemLookupItemGuid, 
                        WorkItemGuid,
                        GroupName,
                        Code,
                        Checked,
                        LastEditDate,
                        CreationDate)
                        VALUES('{0}','{1}','{2}','{3}',{4}, GetUTCDate(), GetUTCDate())";
        /// <summary>
        /// {3} is the new Checked value. The row is found by work item, group and code, the same
        /// triple that the delete below uses.
        /// </summary>
        public const String WorkItemLookupItemsUpdate = @"UPDATE WorkItemLookupItems SET Checked = {3} WHERE [WorkItemGuid] = '{0}' AND [GroupName] = '{1}' AND [Code] = '{2}'";
        public const String WorkItemLookupItemsDelete = @"DELETE FROM WorkItemLookupItems WHERE [WorkItemGuid] = '{0}' AND [GroupName] = '{1}' AND [Code] = '{2}'";

        /// <summary>
        /// Follows a work item to its recovery row, then to the recovery's delivery rows, and
        /// returns the delivery work items: one row per delivery, and none if the item has no
        /// recovery.
        /// </summary>
        public const String WorkItem_Select_WorkItemGuid_VehicleRecoveryDelivery = @"SELECT wiD.WorkItemGuid
            FROM WorkItems as wiC
	            INNER JOIN Users 
		            ON wiC.UserGuid = Users.UserGuid
	            INNER JOIN VehicleRecoveries
		            ON wiC.WorkItemGuid = VehicleRecoveries.WorkItemGuid
	            INNER JOIN VehicleRecoveryDeliveries 
		            ON VehicleRecoveries.VehicleRecoveryID = VehicleRecoveryDeliveries.VehicleRecoveryID
	            INNER JOIN WorkItems as wiD
		            ON VehicleRecoveryDeliveries.WorkItemGuid = wiD.WorkItemGuid
            WHERE wiC.WorkItemGuid = @WorkItemGuid";

        /// <summary>
        /// {0} signature key, {1} work item, {2} signature data and {3} signer are all quoted;
        /// DateLogged is the server's UTC time.
        /// </summary>
        public static string SignatureSave_Insert
        {
            get
            {
                return @"INSERT Signatures(SignatureGuid, WorkItemGuid, SignatureData, SignatureBy, DateLogged) 
                            VALUES ('{0}', '{1}', '{2}', '{3}', GetUTCDate())";
            }
        }

        /// <summary>
        /// Keyed by work item, so it rewrites every signature row of that item and leaves
        /// SignatureBy unchanged.
        /// </summary>
        public static string SignatureSave_Update
        {
            get
            {
                return @"UPDATE Signatures SET SignatureData = '{1}', DateLogged = GetUTCDate()
                         WHERE WorkItemGuid = '{0}'";
            }
        }

        /// <summary>
        /// {0} is the table to read and {1} the work item.
        /// </summary>
        public static string Signature_Select
        {
            get
            {
                return @"SELECT SignatureData, SignatureBy FROM {0} WHERE WorkItemGuid = '{1}'";
            }
        }

        /// <summary>
        /// Fully parameterised. Only the two dates are set on the server, so every other @ value
        /// must be bound, with DBNull.Value for an empty column as ADO.NET requires.
        /// </summary>
        public const String WorkItemInsert_Params = @"INSERT INTO WorkItems
                    (
                        WorkItemGuid, 
                        WorkItemName,
                        WorkItemDescription, 
                        WorkItemTypeID,
                        WorkItemSystemTypeID,
                        OrderIndex,
                        UserGuid,
                        ParentWorkItemGuid,
                        WorkItemStatusID,
                        IsAdHoc,
                        CanReject,
                        NotifyOnStatusChanged,
                        LastEditDate,
                        CreationDate
                    )
                    Values
                    (
                        @WorkItemGuid,
                        @WorkItemName,
                        @WorkItemDescription,
                        @WorkItemTypeID,
                        @WorkItemSystemTypeID,
                        @OrderIndex,
                        @UserGuid,
                        @ParentWorkItemGuid,
                        @WorkItemStatusID,
                        @IsAdHoc,
                        @CanReject,
                        @NotifyOnStatusChanged,
                        GetUTCDate(),--LastEditDate
                        GetUTCDate()--CreationDate
                    )";

        /// <summary>
        /// Matches a recovery to the inspection whose ID is the recovery ID with '_d' appended; for
        /// example, recovery 'R7' matches inspection 'R7_d'. It then returns the children of the
        /// inspection's work item that have type {0}. {1} is the recovery's work item, so the type
        /// ID is the first format argument.
        /// </summary>
        public const String SelectDeliveryWorkItemGuid = @"SELECT wi.WorkItemGuid
	    FROM VehicleRecoveries vr 
		    INNER JOIN VehicleRecoveryInspections vi on vr.VehicleRecoveryID + '_d' = vi.VehicleRecoveryID 
		    AND vr.WorkItemGuid = '{1}'
		    INNER JOIN WorkItems wi
			    ON wi.ParentWorkItemGuid = vi.WorkItemGuid
			    AND wi.WorkItemTypeID = {0}";

        /// <summary>
        /// Plain concatenation with no NULL or empty handling, unlike
        /// VehicleRecovery_SignatureBy_Select, so a NULL part makes the whole name NULL under SQL's
        /// usual rules.
        /// </summary>
        public const String DriversLicenseDisks_SignatureBy_Select = @"select Firstname + ' ' + LastName from DriversLicenseDisks
                                                                    WHERE DriversLicenseDisks.WorkItemGuid = @WorkItemGuid OR
	                                                                    DriversLicenseDisks.WorkItemGuid = @ParentWorkItemGuid OR
	                                                                    DriversLicenseDisks.WorkItemGuid = @RootWorkItemGuid";

        /// <summary>
        /// {0} photo key, {1} work item, {2} data, {3} file name, {4} text, {5} country code and
        /// {8} metadata are quoted. {6} confidence and {7} recognition time are unquoted, so they
        /// must be rendered as SQL numeric literals.
        /// </summary>
        public static string PhotoSave_Insert
        {
            get
            {
                return @"INSERT Photos(PhotoGuid, WorkItemGuid, PhotoData, FileName, DateLogged, PhotoText, CountryCode, ConfidenceLevel, RecognitionTime, Metadata) 
                            VALUES ('{0}', '{1}', '{2}', '{3}', GetUTCDate(),'{4}','{5}',{6},{7},'{8}')";
            }
        }

        /// <summary>
        /// Keyed by work item. The key itself is not written, so the placeholders shift against the
        /// insert: {1} data through {7} metadata, with {5} and {6} unquoted.
        /// </summary>
        public static string PhotoSave_Update
        {
            get
            {
                return @"UPDATE Photos SET PhotoData = '{1}', FileName = '{2}', DateLogged = GetUTCDate(), PhotoText = '{3}' , CountryCode = '{4}', ConfidenceLevel = {5}, RecognitionTime = {6}, Metadata = '{7}'
                         WHERE WorkItemGuid = '{0}'";
            }
        }

        /// <summary>
        /// Returns one PhotoData row per photo, so a work item with several photos gives several
        /// rows.
        /// </summary>
        public static string Photo_Select
        {
            get
            {
                return @"SELECT PhotoData FROM Photos WHERE WorkItemGuid = '{0}'";
            }
        }

        /// <summary>
        /// Every value is a bound parameter except DateLogged, LastEditDate and CreationDate, which
        /// take the server's UTC time.
        /// </summary>
        public static string LocationSave_Insert
        {
            get
            {
                return @"INSERT Locations(LocationGuid, UserGuid, WorkItemGuid, Longitude, Latitude, LocationDate, DateLogged, Triangulated, LastEditDate, CreationDate, WorkItemStatusID, NotifiedOnStatusChanged, WorkItemSystemTypeID, CellTowerID, CellSignalLevel, SpeedKmph, Heading, Altitude, Satelites, [Data]) 
                         VALUES (@LocationGuid, @UserGuid, @WorkItemGuid, @Longitude, @Latitude, @LocationDate, GetUTCDate(), @Triangulated, GetUTCDate(), GetUTCDate(), @WorkItemStatusID, @NotifiedOnStatusChanged, @WorkItemSystemTypeID, @CellTowerID, @CellSignalLevel, @SpeedKmph, @Heading, @Altitude, @Satelites, @Data)";
            }
        }

        public static string LocationSave_Update
        {
            get
            {
                return @"UPDATE Locations SET 
                                Longitude = @Longitude,
                                Latitude = @Latitude, 
                                LocationDate = @LocationDate, 
                                DateLogged = GetUTCDate(), 
                                Triangulated = @Triangulated, 
                                LastEditDate = GetUTCDate(), 
                                WorkItemStatusID = @WorkItemStatusID, 
                                NotifiedOnStatusChanged = @NotifiedOnStatusChanged,
                                WorkItemSystemTypeID = @WorkItemSystemTypeID,
                                CellTowerID = @CellTowerID, 
                                CellSignalLevel = @CellSignalLevel, 
                                SpeedKmph = @SpeedKmph, 
                                Heading = @Heading, 
                                Altitude = @Altitude, 
                                Satelites = @Satelites, 
                                [Data] = @Data 
                         WHERE WorkItemGuid = @WorkItemGuid";
            }
        }

        /// <summary>
        /// {0} is the table, {1} the work item, and {2} to {5} are the first name, surname, address
        /// and telephone.
        /// </summary>
        public static string ClientDetail_Update
        {
            get
            {
                return @"UPDATE {0} SET FirstName = '{2}', Surname = '{3}', Address = '{4}', ContactTel = '{5}'
                         WHERE WorkItemGuid = '{1}'";
            }
        }

        /// <summary>
        /// {0} names the table both inside COUNT and after FROM, and {1} is the work item; a result
        /// of 0 means no row.
        /// </summary>
        public static string HasData
        {
            get
            {
                return @"SELECT Count({0}.WorkItemGuid) FROM {0} WHERE WorkItemGuid = '{1}'";
            }
        }

        /// <summary>
        /// Uses the same convention as HasData and ClientDetail_Update: {0} is the table and {1}
        /// the work item.
        /// </summary>
        public static string CustomerDetailSelect
        {
            get
            {
                return @"SELECT FirstName, Surname, Address, ContactTel FROM {0} WHERE WorkItemGuid = '{1}'";
            }
        }

        /// <summary>
        /// {1} is the barcode and {0} the work item. A barcode row locked to another work item is
        /// hidden, while an unlocked row is visible to any work item.
        /// </summary>
        public static string LookupBarcodeDataSelect
        {
            get
            {
                return @"SELECT LookupGuid, Data FROM BarcodeItems WHERE BarCode = '{1}' AND (LockToWorkItemGuid IS NULL OR LockToWorkItemGuid = '{0}')";
            }
        }

        /// <summary>
        /// Here {0} is the barcode, unlike LookupBarcodeDataSelect. ScanItemGuid is NULL when no
        /// scan item matches, and a barcode with several scans repeats once per scan.
        /// </summary>
        public static string LookupBarcodeDataFromInSelect
        {
            get
            {
                return @"SELECT bi.LookupGuid, bi.Data, si.ScanItemGuid FROM BarcodeItems bi
                         LEFT JOIN ScanItems si ON si.LookupGuid = bi.LookupGuid
                         WHERE bi.BarCode = '{0}'";
            }
        }

        public static string Products_Select
        {
            get
            {
                return @"SELECT Barcode, ProductTypeLookupCode, ProductTitle, Amount FROM Products
                         WHERE Active = 1 ";
            }
        }

        public static string WorkItemTemplate_Select_WorkItemTemplateName
        {
            get
            {
                return @"SELECT WorkItemTemplates.WorkItemTemplateName FROM WorkItemTemplates WHERE WorkItemTemplateGuid = '{0}'";
            }
        }

        public static string WorkItem_Update_WorkItems
        {
            get { return @"UPDATE WorkItems SET WorkItemStatusID = @WorkItemStatusID WHERE WorkItemGuid in ({0})"; }
        }

        /// <summary>
        /// Uses the same list form. Rows already at status 5 or already holding a DateCompleted are
        /// left alone, so a repeated call does not move an existing completion date.
        /// </summary>
        public static string WorkItem_Update_WorkItems_WorkItemStatusID_DateCompleted
        {
            get { return @"UPDATE WorkItems SET WorkItemStatusID = @WorkItemStatusID, DateCompleted = @DateCompleted, LastEditDate = GetUTCDate()  WHERE WorkItemGuid in ({0}) and WorkItemStatusID != 5 and DateCompleted is null "; }
        }

        /// <summary>
        /// {1} is pasted between the parent test and the status test, so it must be empty or start
        /// with AND. Children at status 8 are not counted.
        /// </summary>
        public static string WorkItem_Select_HasChildren
        {
            get
            {
                return @"SELECT Count(WorkItems.WorkItemGuid) 
                        FROM WorkItems 
                        WHERE ParentWorkItemGuid = '{0}'
                            {1}
                        AND WorkItemStatusID <> 8";
            }
        }

        /// <summary>
        /// Counts root items not at status 5 to 8; a result of 0 means every root item is at one of
        /// those statuses.
        /// </summary>
        public static string WorkItems_Select_IsAllRootItemsComplete
        {
            get
            {
                return @"SELECT Count(WorkItems.WorkItemGuid) 
                        FROM WorkItems 
                        WHERE ParentWorkItemGuid is null
                            AND WorkItems.WorkItemStatusID NOT IN (5,6,7,8)";
            }
        }

        /// <summary>
        /// Applies the same status test to the children of {0}; a result of 0 means none is
        /// outstanding.
        /// </summary>
        public static string WorkItem_Select_CanComplete_ParentWorkItem
        {
            get
            {
                return @"SELECT Count(WorkItems.WorkItemGuid) 
                        FROM WorkItems 
                        WHERE ParentWorkItemGuid = '{0}'
                            AND WorkItems.WorkItemStatusID NOT IN (5,6,7,8)";
            }
        }

        public static string WorkItem_Select_ParentWorkItemGuid
        {
            get
            {
                return @"SELECT WorkItems.ParentWorkItemGuid FROM WorkItems WHERE WorkItemGuid = '{0}'";
            }
        }

        public static string WorkItem_Select_WorkItemGuids_From_ParentWorkItemGuid
        {
            get
            {
                return @"SELECT WorkItems.WorkItemGuid FROM WorkItems WHERE ParentWorkItemGuid = @ParentWorkItemGuid";
            }
        }

        /// <summary>
        /// Returns the parent only when the parent's IsAdhoc is NULL or 0. An ad hoc parent, or no
        /// parent at all, gives no row.
        /// </summary>
        public static string WorkItem_Select_ParentWorkItemGuid_NonAdhoc
        {
            get
            {
                return @"SELECT WorkItems.ParentWorkItemGuid FROM WorkItems 
                         INNER JOIN WorkItems PW ON PW.WorkitemGuid = WorkItems.ParentWorkItemGuid
                         WHERE WorkItems.WorkItemGuid = '{0}' AND (PW.IsAdhoc IS NULL OR PW.IsAdhoc = 0)";
            }
        }

        /// <summary>
        /// The LEFT JOIN keeps the row when the parent has no AllowBrowseChildren property, giving
        /// NULL for the value; a root item gets NULL in both columns.
        /// </summary>
        public static string WorkItem_Select_ParentWorkItemGuid_And_ParentWorkItemAllowBrowseChildren
        {
            get
            {
                return @"SELECT WorkItems.ParentWorkItemGuid, WorkItemProperties.WorkItemPropertyValue FROM WorkItems LEFT JOIN WorkItemProperties ON WorkItems.ParentWorkItemGuid = WorkItemProperties.WorkItemGuid AND WorkItemProperties.WorkItemPropertyName = 'AllowBrowseChildren' WHERE WorkItems.WorkItemGuid = @WorkItemGuid";
            }
        }

        /// <summary>
        /// {0} is an extra filter and must be empty or start with AND. Automatic item types are
        /// dropped once they reach status 5, manual types are kept, and status 8 is always dropped.
        /// </summary>
        public static string WorkItems_Select_Roots_WorkItemData
        {
            get
            {
                return @"SELECT 
                            --WorkItems.ParentWorkItemGuid, 
                            WorkItemTypes.IsAutomatic, 
                            WorkItems.WorkItemGuid,
                            WorkItems.CanReject,
                            WorkItems.WorkItemStatusID
                         FROM WorkItems 
                             INNER JOIN WorkItemTypes 
                                ON WorkItems.WorkItemTypeID = WorkItemTypes.WorkItemTypeID 
                         WHERE WorkItems.ParentWorkItemGuid IS NULL 
                            AND WorkItemStatusID <> 8
                            {0}
                            AND ((WorkItemTypes.IsAutomatic = 1 AND WorkItems.WorkItemStatusID <> 5) OR WorkItemTypes.IsAutomatic = 0)
                         ORDER BY WorkItems.OrderIndex, WorkItems.CreationDate";
            }
        }

        /// <summary>
        /// Same as the roots query, but {ParentWorkItemGuid} must be replaced with the rest of the
        /// comparison, such as = '...' or IS NULL, by text replacement before string.Format runs.
        /// string.Format throws a FormatException on a non-numeric placeholder.
        /// </summary>
        public static string WorkItems_Select_Child_WorkItemData
        {
            get
            {
                return @"SELECT 
                            --WorkItems.ParentWorkItemGuid, 
                            WorkItemTypes.IsAutomatic, 
                            WorkItems.WorkItemGuid,
                            WorkItems.CanReject,
                            WorkItems.WorkItemStatusID
                         FROM WorkItems 
                             INNER JOIN WorkItemTypes 
                                ON WorkItems.WorkItemTypeID = WorkItemTypes.WorkItemTypeID 
                         WHERE WorkItems.ParentWorkItemGuid {ParentWorkItemGuid}
                            AND WorkItemStatusID <> 8
                            {0} 
                            AND ((WorkItemTypes.IsAutomatic = 1 AND WorkItems.WorkItemStatusID <> 5) OR WorkItemTypes.IsAutomatic = 0) 
                         ORDER BY WorkItems.OrderIndex, WorkItems.CreationDate";
            }
        }

        /// <summary>
        /// {0} is a list of quoted GUIDs. The status and automatic filters match the queries above,
        /// and ordering is by OrderIndex only.
        /// </summary>
        public static string WorkItems_Select_From_WorkItemGuidsIDs_WorkItemData
        {
            get
            {
                return @"SELECT 
                            --WorkItems.ParentWorkItemGuid, 
                            WorkItemTypes.IsAutomatic, 
                            WorkItems.WorkItemGuid,
                            WorkItems.CanReject,
                            WorkItems.WorkItemStatusID
                         FROM WorkItems 
                             INNER JOIN WorkItemTypes 
                                ON WorkItems.WorkItemTypeID = WorkItemTypes.WorkItemTypeID 
                         WHERE WorkItems.WorkItemGuid in ({0})
                            AND WorkItemStatusID <> 8
                            AND ((WorkItemTypes.IsAutomatic = 1 AND WorkItems.WorkItemStatusID <> 5) OR WorkItemTypes.IsAutomatic = 0) 
                         ORDER BY WorkItems.OrderIndex";
            }
        }

        public static string WorkItem_Select_HasOutstandingRequiredWorkItems
        {
            get
            {
                return @"SELECT Count(WorkItems.WorkItemGuid)
                        FROM WorkItems
	                        INNER JOIN WorkItemProperties 
		                        ON WorkItems.WorkItemGuid = WorkItemProperties.WorkItemGuid 
			                        AND WorkItemProperties.WorkItemPropertyName = 'Required' 
			                        AND WorkItemProperties.WorkItemPropertyValue like 'True'
	                        INNER JOIN (SELECT OrderIndex FROM WorkItems WHERE WorkItemGuid = @WorkItemGuid) as x
		                        ON WorkItems.OrderIndex < x.OrderIndex
                        WHERE WorkItems.WorkItemStatusID NOT IN (5,6,7,8) 
	                        AND WorkItems.ParentWorkItemGuid = @ParentWorkItemGuid";
            }
        }

        public static string WorkItem_Select_CurrentWorkItem
        {
            get
            {
                return @"SELECT 
                                WorkItemTypes.WorkItemTypeID, --0 
                                CASE WHEN WorkItems.WorkItemName IS NULL THEN WorkItemTypes.WorkItemTypeName ELSE WorkItems.WorkItemName END,  --1
                                WorkItems.WorkItemDescription, --2 
                                WorkItems.WorkItemStatusID, --3 
                                WorkItems.NotifyOnStatusChanged, --4
                                WorkItems.WorkItemSystemTypeID, --5 
                                WorkItems.CanReject, --6, 
                                WorkItemTypes.TypeFullName --7
                         FROM WorkItems 
                            INNER JOIN WorkItemTypes 
                                ON WorkItems.WorkItemTypeID = WorkItemTypes.WorkItemTypeID 
                         WHERE WorkItems.WorkItemGuid = '{0}'";
            }
        }

        public static string WorkItem_Select_WorkItemTitle
        {
            get
            {
                return @"SELECT CASE WHEN WorkItems.WorkItemName IS NULL THEN WorkItemTypes.WorkItemTypeName ELSE WorkItems.WorkItemName END
                         FROM WorkItems 
                            INNER JOIN WorkItemTypes 
                                ON WorkItems.WorkItemTypeID = WorkItemTypes.WorkItemTypeID 
                         WHERE WorkItems.WorkItemGuid = '{0}'";
            }
        }

        /// <summary>
        /// Returns TypeFullName, or the type ID when the full name is NULL or empty.
        /// </summary>
        public static string WorkItem_Select_WorkItemType
        {
            get
            {
                return @"SELECT CASE WHEN WorkItemTypes.TypeFullName is null OR LEN(WorkItemTypes.TypeFullName) = 0 THEN WorkItemTypes.WorkItemTypeID ELSE WorkItemTypes.TypeFullName END
                        FROM WorkItems 
                            INNER JOIN WorkItemTypes 
                                ON WorkItems.WorkItemTypeID = WorkItemTypes.WorkItemTypeID 
                         WHERE WorkItemGuid = '{0}'";
            }
        }

        public static string WorkItem_Select_WorkItemStatus
        {
            get { return @"SELECT WorkItemStatusID FROM WorkItems 
                         WHERE WorkItemGuid = '{0}'"; }
        }

        /// <summary>
        /// {0} is the new name and {1} the work item, the reverse of the order most work item
        /// templates here use.
        /// </summary>
        public static string WorkItems_Update_Name
        {
            get
            {
                return @"UPDATE WorkItems SET WorkItemName = '{0}' WHERE WorkItemGuid = '{1}'";
            }
        }

        /// <summary>
        /// {0} is a list of quoted GUIDs. Column 11 counts children that are not at status 5 to 8
        /// and have IsAdHoc equal to 0; a NULL IsAdHoc fails that test. The count is 0 when the
        /// LEFT JOIN finds no child. Every non-aggregate column, including WorkItemName and
        /// WorkItemTypeName used in the CASE, must stay in the GROUP BY.
        /// </summary>
        public static string WorkItems_Select_Current
        {
            get
            {
                return @"SELECT
                                WorkItems.WorkItemGuid, --0
                                WorkItemTypes.WorkItemTypeID, --1
                                CASE WHEN WorkItems.WorkItemName IS NULL THEN WorkItemTypes.WorkItemTypeName ELSE WorkItems.WorkItemName END, --2
                                WorkItems.WorkItemDescription,--3
                                WorkItemTypes.IsAutomatic, --4
                                WorkItems.CreationDate,--5
                                WorkItems.ParentWorkItemGuid,--6
                                WorkItems.WorkItemStatusID,--7
                                WorkItems.CanReject,--8
                                WorkItems.NotifyOnStatusChanged,--9
                                WorkItems.WorkItemSystemTypeID, --10
                                Count(Children.WorkItemGuid), --11
                                WorkItems.OrderIndex --12
                         FROM WorkItems 
                            INNER JOIN WorkItemTypes 
                                ON WorkItems.WorkItemTypeID = WorkItemTypes.WorkItemTypeID 
                            LEFT JOIN WorkItems as Children 
                                ON WorkItems.WorkItemGuid = Children.ParentWorkItemGuid
                                    AND Children.WorkItemStatusID not in (5,6,7,8) AND Children.IsAdHoc = 0 
                         WHERE WorkItems.WorkItemGuid in ({0})
                         GROUP BY  WorkItems.WorkItemGuid, 
                                WorkItemTypes.WorkItemTypeID, 
                                WorkItems.WorkItemName,
                                WorkItemTypes.WorkItemTypeName, 
                                WorkItems.WorkItemDescription, 
                                WorkItemTypes.IsAutomatic,
                                WorkItems.CreationDate,
                                WorkItems.ParentWorkItemGuid,
                                WorkItems.WorkItemStatusID,
                                WorkItems.CanReject,
                                WorkItems.NotifyOnStatusChanged,
                                WorkItems.WorkItemSystemTypeID,
                                WorkItems.OrderIndex
                        ORDER BY WorkItems.OrderIndex, WorkItems.CreationDate";
            }
        }

        /// <summary>
        /// Counts only the GUIDs in {0} that exist and have a matching type row, so the result can
        /// be lower than the number of GUIDs listed.
        /// </summary>
        public static string WorkItems_Select_Current_Count
        {
            get
            {
                return @"SELECT count(*) AS WICount
                         FROM WorkItems 
                            INNER JOIN WorkItemTypes 
                                ON WorkItems.WorkItemTypeID = WorkItemTypes.WorkItemTypeID 
                         WHERE WorkItems.WorkItemGuid in ({0})";
            }
        }

        /// <summary>
        /// Returns root items only, with {0} as an optional AND clause. Status 8 is excluded, and
        /// TypeFullName is column 11.
        /// </summary>
        public static string WorkItemsCurrentSelect
        {
            get
            {
                return @"SELECT
                                WorkItems.WorkItemGuid, --0
                                WorkItemTypes.WorkItemTypeID, --1
                                CASE WHEN WorkItems.WorkItemName IS NULL THEN WorkItemTypes.WorkItemTypeName ELSE WorkItems.WorkItemName END, --2
                                WorkItems.WorkItemDescription,--3
                                WorkItemTypes.IsAutomatic, --4
                                WorkItems.CreationDate,--5
                                WorkItems.ParentWorkItemGuid,--6
                                WorkItems.WorkItemStatusID,--7
                                WorkItems.CanReject,--8
                                WorkItems.NotifyOnStatusChanged,--9
                                WorkItems.WorkItemSystemTypeID,--10
                                WorkItemTypes.TypeFullName --11
                         FROM WorkItems 
                         INNER JOIN WorkItemTypes ON WorkItems.WorkItemTypeID = WorkItemTypes.WorkItemTypeID 
                         WHERE WorkItems.ParentWorkItemGuid IS NULL 
                            {0} 
                            AND WorkItems.WorkItemStatusID <> 8 
                            --AND WorkItemTypes.WorkItemTypeID != 8 
                         ORDER BY WorkItems.OrderIndex";
            }
        }

        /// <summary>
        /// The getter runs string.Format on every read to insert the type ID 8 that is excluded. Ad
        /// hoc items come newest first, with the name falling back to the type name.
        /// </summary>
        public static string WorkItemsLastAdHocSelect
        {
            get
            {
                return string.Format(@"SELECT CASE WHEN w.WorkItemName IS NULL THEN wt.WorkItemTypeName ELSE w.WorkItemName END, w.CreationDate FROM WorkItems w 
                         INNER JOIN WorkItemTypes wt ON wt.WorkItemTypeID = w.WorkItemTypeID 
                         WHERE w.IsAdHoc = 1 and wt.WorkItemTypeID != {0}
                         ORDER BY w.CreationDate DESC", 8);
            }
        }

        public static string WorkItemPropertiesSelect
        {
            get
            {
                return @"SELECT WorkItemPropertyName, WorkItemPropertyValue FROM WorkItemProperties WHERE WorkItemGuid = @WorkItemGuid";
            }
        }

        /// <summary>
        /// {0} is the new value, quoted, and {1} is a comma-separated list of quoted property
        /// GUIDs.
        /// </summary>
        public static string WorkItemPropertiesUpdateMany
        {
            get
            {
                return @"UPDATE WorkItemProperties SET WorkItemPropertyValue = '{0}'
                         WHERE WorkItemPropertyGuid in ({1})";
            }
        }

        public static string WorkItems_Select_Id_ByParentId
        {
            get
            {
                return @"SELECT WorkItemGuid FROM WorkItems 
                         WHERE ParentWorkItemGuid = @ParentWorkItemGuid";
            }
        }

        public static string WorkItems_Select_Id_ByUserId
        {
            get
            {
                return @"SELECT WorkItemGuid FROM WorkItems 
                         WHERE UserGuid = @UserGuid";
            }
        }
        
        /// <summary>
        /// Sets status 8 on every direct child of {0}; grandchildren are not touched.
        /// </summary>
        public static string WorkItems_UpdateDeleted_ByParentWorkItemGuid
        {
            get
            {
                return @"UPDATE WorkItems SET WorkItemStatusID = 8 WHERE ParentWorkItemGuid = '{0}'";
            }
        }

        /// <summary>
        /// Gets the data to populate a lookup item
        /// </summary>
        public static string LookupItemsSelect
        {
            // {0} is the group name; items with the same Sequence are ordered by Name.
            get { return @"SELECT [Code], [Name], [Sequence] FROM LookupItems WHERE [GroupName] = '{0}' ORDER BY [Sequence], [Name]"; }
        }                

        public static string LookupItems_Select_Count
        {
            get { return @"SELECT Count([GroupName]) FROM LookupItems WHERE [GroupName] = '{0}'"; }
        }

        /// <summary>
        /// Deletes every row of the named table whose WorkItemGuid matches. The table name is
        /// bracketed, and string.Format writes the GUID inside quotes in its default hyphenated
        /// form.
        /// </summary>
        public static void DeleteWorkItemData(String tableName, String primaryKey, Guid workItemGuid)
        {
            DataAccess.ExecuteNonQuery(string.Format(@"DELETE FROM [{0}] WHERE WorkItemGuid = '{1}'", tableName, workItemGuid)); 
        }

        /// <summary>
        /// {0} is a list of quoted work item GUIDs and {1} an unquoted type ID; properties of items
        /// at status 8 are skipped.
        /// </summary>
        public static string VehicleInspectionImageWorkItemPropertiesSelectByWorkItemGuids
        {
            get { return @"SELECT WorkItemPropertyGuid FROM WorkItemProperties WP 
                              INNER JOIN WorkItems W ON W.WorkItemGuid = WP.WorkItemGuid
                                AND W.WorkItemGuid in ({0})
                                AND W.WorkItemTypeID = {1}
                                AND W.WorkItemStatusID != 8 
                              WHERE WP.WorkItemPropertyName = 'VehicleInspectionImage'"; }
        }

        /// <summary>
        /// Four empty-string columns sit between Address and PickupTimeFrom, so the row has 13
        /// columns, with PrincipalID last.
        /// </summary>
        public static string CustomerFromPrincipal_Select
        {
            get
            {
                return @"SELECT 
                            PrincipalName,
                            PrincipalTelNo,
                            ContactName,
                            Address,
                            '',
                            '',
                            '',
                            '',
                            PickupTimeFrom,
                            PickupTimeTo,
                            Longitude,
                            Latitude,
                            PrincipalID 
                        FROM [Principals]";
            }
        }

        /// <summary>
        /// Date and CreationDate are set on the server, and every other value is bound.
        /// </summary>
        public static string CustomerVisit_Insert
        {
            get
            {
                return @"INSERT CustomerVisits(
                        ReferenceID, WorkItemGuid, UserGuid, Date, VehicleRegNo, 
                        AccountNumber, PrincipalID, OrderNumber, ContactName, Address1,
                        Address2, Address3, Address4, Address5, PickupTimeFrom, PickupTimeTo,
                        CustomerVisitStatusCode, CreationDate, CustomerID, CustomerName, ContactNumber, CustomerVisitTypeID) 
                       VALUES ( @ReferenceID, @WorkItemGuid, @UserGuid, GetUTCDate(), 
                        @VehicleRegNo, @AccountNumber, @PrincipalID, @OrderNumber, @ContactName, @Address1, @Address2,
                        @Address3, @Address4, @Address5, @PickupTimeFrom, @PickupTimeTo, @CustomerVisitStatusCode, GetUTCDate(), 
                        @CustomerID, @CustomerName, @ContactNumber, @CustomerVisitTypeID )";
            }
        }

        public static string CustomerVisitsRefByRoute_Select
        {
            get
            {
                return @"SELECT C.ReferenceID FROM CustomerVisits C
						 INNER JOIN WorkItems wi
							ON wi.WorkItemGuid = C.WorkItemGuid
                            AND wi.ParentWorkItemGuid = '{0}'";
            }
        }

        /// <summary>
        /// {0} is the route's work item and {1} an unquoted document type ID; documents with a NULL
        /// type are included as well.
        /// </summary>
        public static string CustomerVisitsDocuments_By_Route_DocumentTypeID_Select
        {
            get
            {
                return @"SELECT d.DocumentID, d.DocumentTypeID FROM CustomerVisits C
		                 INNER JOIN WorkItems wi
			                ON wi.WorkItemGuid = C.WorkItemGuid
                            AND wi.ParentWorkItemGuid = '{0}'
                          INNER JOIN CustomerVisitDocuments d
			                ON d.ReferenceID = c.ReferenceID
			                AND (d.DocumentTypeID = {1} or d.DocumentTypeID is null)";
            }
        }

        public static string RouteNumber_Select
        {
            get
            {
                return @"SELECT R.RouteNumber FROM Routes R
                         WHERE R.WorkItemGuid = '{0}'";
            }
        }

        /// <summary>
        /// Returns a single 1 when a route numbered {0} exists, and no row otherwise.
        /// </summary>
        public static string Route_Exists_Select
        {
            get
            {
                return @"SELECT 1 FROM Routes R
                         WHERE R.RouteNumber = '{0}'";
            }
        }


        public static string ReferenceID_Select
        {
            get
            {
                return @"SELECT cv.ReferenceID FROM CustomerVisits cv
                         WHERE cv.WorkItemGuid = '{0}'";
            }
        }

        public static string RouteVehicleRegNo_Select
        {
            get
            {
                return @"SELECT R.VehicleRegNo FROM Routes R
                         WHERE R.WorkItemGuid = '{0}'";
            }
        }

        /// <summary>
        /// Matches the route's VehicleRegNo against either the vehicle registration or its barcode.
        /// An empty or NULL value on the route matches nothing, and TOP (1) keeps one SIM when
        /// several vehicles match.
        /// </summary>
        public static string RouteVehicle_SIM_Select
        {
            get
            {
                return @"SELECT TOP (1) V.SIM FROM Routes R
	                    INNER JOIN Vehicles V
		                    ON (V.VehicleRegNo = R.VehicleRegNo or V.Barcode = R.VehicleRegNo)
		                    AND R.VehicleRegNo != '' AND R.VehicleRegNo is not null
                         WHERE R.WorkItemGuid = '{0}'";
            }
        }

        /// <summary>
        /// {0} is the route's work item and {1} the new registration.
        /// </summary>
        public static string RouteVehicleRegNo_Update
        {
            get
            {
                return @"UPDATE Routes SET VehicleRegNo = '{1}' 
                         WHERE WorkItemGuid = '{0}'";
            }
        }

        public static string Principal_PrincipalTelNo_Select
        {
            get
            {
                return @"SELECT TOP (1) p.PrincipalTelNo FROM Principals p
	                     WHERE p.PrincipalID = '{0}'";
            }
        }

        /// <summary>
        /// Removes the children of {0} that have the unquoted type {1}; their own children are not
        /// removed by this statement.
        /// </summary>
        public static string DeleteWorkitemByParentAndType_Delete
        {
            get
            {
                return @"DELETE WorkItems WHERE ParentWorkItemGuid = '{0}' AND WorkItemTypeID = {1}";
            }
        }

        /// <summary>
        /// {0} is the new description and {1} the work item.
        /// </summary>
        public static string WorkItemDescription_Update
        {
            get
            {
                return @"UPDATE WorkItems SET WorkItemDescription = '{0}' WHERE WorkItemGuid = '{1}'";
            }
        }

        /// <summary>
        /// {tablename} must be swapped by text replacement before string.Format fills {0}, since
        /// string.Format throws a FormatException on a non-numeric placeholder.
        /// </summary>
        public static string CustomerDataByWorkItemGuid_Count
        {
            get
            {
                return @"SELECT count(*) FROM {tablename} WHERE WorkItemGuid = '{0}'";
            }
        }

        public static string CustomerVisitByWorkItemGuid_Select
        {
            get
            {
                return @"SELECT 
                            CustomerName,
                            ContactName, 
                            ContactNumber,
                            Address1,
                            PickupTimeFrom,
                            PickupTimeTo,
                            PrincipalID,
                            CustomerID
                        FROM CustomerVisits 
                        WHERE WorkItemGuid = '{0}'";
            }
        }

        /// <summary>
        /// The four NULL columns give this query the same eight-column layout as
        /// CustomerVisitByWorkItemGuid_Select, with company, contact, number and address in the
        /// first four positions.
        /// </summary>
        public static string VehicleRecoveryDeliveryByWorkItemGuid_Select
        {
            get
            {
                return @"SELECT 
                            DeliveryCompanyName,
                            DeliveryContactPerson, 
                            DeliveryContactNumber,
                            DeliveryAddress,
                            null,
                            null,
                            null,
                            null
                        FROM VehicleRecoveryDeliveries 
                        WHERE WorkItemGuid = '{0}'";
            }
        }

        /// <summary>
        /// {0} is pasted after FROM, so it may be empty or a complete WHERE clause.
        /// </summary>
        public static string CustomersByPrincipal_Select
        {
            get
            {
                return @"SELECT 
                            CustomerName,
                            ContactName, 
                            ContactNumber,
                            Address,
                            PickupTimeFrom,
                            PickupTimeTo,
                            Longitude,
                            Latitude,
                            PrincipalID,
                            CustomerID
                        FROM Customers
                        {0}";
            }
        }

        /// <summary>
        /// {0} is a list of quoted work item GUIDs, and only visits of type 2 are joined. TOP (1)
        /// without ORDER BY returns one matching customer with no defined preference.
        /// </summary>
        public static string GetFirstDeliveryCustomer_Select
        {
            get
            {
                return @"SELECT TOP (1) 
                            C.CustomerName,
                            C.ContactName, 
                            C.ContactNumber,
                            C.Address,
                            C.PickupTimeFrom,
                            C.PickupTimeTo,
                            C.Longitude,
                            C.Latitude,
                            C.PrincipalID,
                            C.CustomerID
                        FROM Customers C    
                        INNER JOIN CustomerVisits CV ON CV.CustomerID = C.CustomerID 
                            AND CV.CustomerVisitTypeID = 2
                        WHERE CV.WorkItemGuid in ({0})";
            }
        }

        /// <summary>
        /// Returns the earliest start and the latest end across the service activities of the case
        /// linked to work item {0}. With no activity, the single row holds NULL in both columns.
        /// </summary>
        public static string ServiceActivities_TimeSlot_ScheduledDates
        {
            get
            {
                return @"SELECT MIN(ScheduledStart), MAX(ScheduledEnd) FROM ServiceActivities INNER JOIN CaseWorkItems ON ServiceActivities.CaseGuid = CaseWorkItems.CaseGuid WHERE CaseWorkItems.WorkItemGuid = '{0}'";
            }
        }
        
        /// <summary>
        /// Despite the name, this only reads the pickup window of the visit for work item {0}.
        /// </summary>
        public static string CustomerVisits_Update_PickupTimeDates
        {
            get
            {
                return @"SELECT [PickupTimeFrom], [PickupTimeTo] FROM CustomerVisits WHERE WorkItemGuid = '{0}'";
            }
        }

        /// <summary>
        /// Lists every lookup item in group {1}, with work item {0}'s saved row where one exists.
        /// Checked, Value and the row GUID are NULL for items never saved.
        /// </summary>
        public static string CheckboxLookupItemsSelect
        {
            get
            {
                return @"SELECT L.[Code], L.[Name], W.Checked, W.[Value], W.[WorkItemLookupItemGuid], L.[Description],L.[Action]
                         FROM LookupItems L
                         LEFT JOIN WorkItemLookupItems W ON W.[GroupName] = L.[GroupName] AND W.[Code] = L.[Code] AND W.[WorkItemGuid] = '{0}' AND W.[GroupName] = '{1}'
                         WHERE L.[GroupName] = '{1}'
                         ORDER BY L.Sequence ";
            }
        }

        public static string MessagesSelect
        {
            get
            {
                // Subtracting 1 from the server's UTC datetime goes back one day, so only messages
                // from the last 24 hours are returned.
                return @"SELECT Date, MessageBody FROM Messages WHERE Date >= (GetUTCDate() - 1)";
            }
        }

        public static string MessagesSelectCount
        {
            get
            {
                return @"SELECT count(*) FROM Messages WHERE Date >= (GetUTCDate() - 1)";
            }
        }

        /// <summary>
        /// {1} status and {2} completion date are pasted unquoted, so {2} must already be a quoted
        /// date literal or NULL.
        /// </summary>
        public static string WorkItemComplete
        {
            get
            {
                return @"UPDATE WorkItems SET WorkItemStatusID = {1}, DateCompleted = {2}, LastEditDate = GetUTCDate() 
                         WHERE WorkItemGuid = '{0}'";
            }
        }

        /// <summary>
        /// Both dates are set on the server, and the four @ values must be bound.
        /// </summary>
        public static string WorkItemPropertyInsert
        {
            get
            {
                return @"INSERT WorkItemProperties
                    (
                        WorkItemPropertyGuid, 
                        WorkItemGuid,
                        WorkItemPropertyName, 
                        WorkItemPropertyValue,
                        LastEditDate,
                        CreationDate
                    )
                    Values
                    (
                        @WorkItemPropertyGuid,--WorkItemPropertyGuid
                        @WorkItemGuid,--WorkItemGuid
                        @WorkItemPropertyName,--WorkItemPropertyName
                        @WorkItemPropertyValue,--WorkItemPropertyValue
                        GetUTCDate(),--LastEditDate
                        GetUTCDate()--CreationDate
                    )";
            }
        }

        /// <summary>
        /// A row already at status 5 is left unchanged, and the statement then affects 0 rows.
        /// </summary>
        public static string WorkItem_Update_WorkItemStatus
        {
            get
            {
                return @"UPDATE WorkItems SET WorkItems.WorkItemStatusID = @WorkItemStatusID, LastEditDate = GetUTCDate()
                         WHERE WorkItemGuid = @WorkItemGuid AND WorkItems.WorkItemStatusID <> 5";
            }
        }

        /// <summary>
        /// Uses the same status 5 guard as WorkItem_Update_WorkItemStatus and sets DateCompleted in
        /// the same statement.
        /// </summary>
        public static string WorkItem_Update_WorkItemStatus_DateCompleted
        {
            get
            {
                return @"UPDATE WorkItems SET 
                            WorkItems.WorkItemStatusID = @WorkItemStatusID, 
                            DateCompleted = @DateCompleted,
                            LastEditDate = GetUTCDate()
                         WHERE WorkItemGuid = @WorkItemGuid 
                            AND WorkItems.WorkItemStatusID <> 5";
            }
        }

        /// <summary>
        /// Deletes only the item itself; its children keep a ParentWorkItemGuid that no longer has
        /// a row.
        /// </summary>
        public static void DeleteSingleWorkItem(Guid workItemGuid)
        {
            DataAccess.ExecuteNonQuery(string.Format(@"DELETE FROM WorkItems WHERE WorkItemGuid = '{0}'", workItemGuid)); 
        }

        /// <summary>
        /// Works depth first: each child's subtree is deleted before its parent, so no deleted item
        /// leaves children behind. Recursion goes as deep as the tree, and each item costs one
        /// SELECT for its children plus one DELETE.
        /// </summary>
        public static void DeleteSingleWorkItemRecursive(Guid workItemGuid)
        {
            // The cast unboxes the first column as a Guid, and a value of any other type throws
            // InvalidCastException.
            foreach (object[] childGuid in DataAccess.ExecuteObjectArrayList(string.Format(@"SELECT WorkItemGuid FROM WorkItems WHERE ParentWorkItemGuid = '{0}'", workItemGuid)))
            {
                DeleteSingleWorkItemRecursive((Guid)childGuid[0]);
            }
            DataAccess.ExecuteNonQuery(string.Format(@"DELETE FROM WorkItems WHERE WorkItemGuid = '{0}'", workItemGuid)); 
        }

        public static String UserSelect
        {
            get
            {
                // {0} is the user GUID, and an inactive user gives no row; UserTypeID is column 8
                // here.
                return @"SELECT UserGuid,
                    UserName,
                    Password,
                    FirstName,
                    LastName,
                    VehicleRegNo,
                    BranchID,
                    PrincipalID,
                    UserTypeID,
                    IpAddress,
                    IpAddressLastUpdated,
                    LastEditDate,
                    CreationDate
                    FROM Users
                    WHERE UserGuid = '{0}' and Active = 1";
            }
        }

        public static String UsersSelect
        {
            get { 
                // There is no UserTypeID column, so IpAddress and the columns after it sit one
                // position earlier than in UserSelect.
                return @"SELECT UserGuid,
                    UserName,
                    Password,
                    FirstName,
                    LastName,
                    VehicleRegNo,
                    BranchID,
                    PrincipalID,
                    IpAddress,
                    IpAddressLastUpdated,
                    LastEditDate,
                    CreationDate
                    FROM Users 
                    WHERE Active = 1"; }
        }

        public static String UserTypeSelect
        {
            get
            {
                return @"SELECT UserTypeID FROM Users WHERE Active = 1 AND UserGuid = '{0}'";
            }
        }

        public static string VehicleRecoveryLocationDetails
        {
            get
            {
                // Latitude, longitude and address each prefer the recovery value and fall back to
                // the delivery value on their own. Column 4 names the source by V.Address alone,
                // so a row can mix values from both tables when only some recovery columns are
                // NULL.
                return @"SELECT COALESCE(V.Latitude, VD.DeliveryLatitude), COALESCE (V.Longitude, VD.DeliveryLongitude), COALESCE (V.Address, VD.DeliveryAddress), CASE WHEN V.Address IS NOT NULL THEN 'VehicleRecoveries' ELSE 'VehicleRecoveryDeliveries' END 
                         FROM Workitems W
                         LEFT JOIN VehicleRecoveries V ON V.WorkItemGuid = W.WorkItemGuid
                         LEFT JOIN VehicleRecoveryDeliveries VD ON VD.WorkItemGuid = W.WorkItemGuid
                         WHERE W.WorkItemGuid = '{0}'";
            }
        }

        public static string UpdateRecoveryETA
        {
            get
            {
                // {1} selects the location row, {2} is the ETA and {3} the remaining distance.
                // Because {3} is used, string.Format needs at least four arguments.
                return @"UPDATE Locations SET ETA = '{2}', RemainingDistance = '{3}' WHERE WorkitemID = '{1}'";
            }
        }

        public static String WorkItemTemplateItemSelect
        {
            get
            {
                return @"SELECT WorkItems.WorkItemTemplateItemGuid FROM WorkItems WHERE WorkItemGuid = '{0}'";
            }
        }

        public static String WorkItemTemplatesSelect_FromParentWorkitemGuid
        {
            get
            {
                // The join to WorkItems only filters: templates come back only if
                // @ParentWorkItemGuid exists, and DISTINCT removes the repeats that the joins
                // produce. Only template types 2 and 3 that have at least one top-level item are
                // listed.
                return @"SELECT DISTINCT WorkItemTemplates.WorkItemTemplateGuid, WorkItemTemplates.WorkItemTemplateName
                    FROM WorkItemTemplates
	                    INNER JOIN WorkItemTemplateItems
		                    ON WorkItemTemplates.WorkItemTemplateGuid = WorkItemTemplateItems.WorkItemTemplateGuid 
                        INNER JOIN WorkItems
                            ON WorkItems.WorkItemGuid = @ParentWorkItemGuid
                    WHERE (WorkItemTemplates.WorkItemTemplateTypeID = 2 OR WorkItemTemplates.WorkItemTemplateTypeID = 3)
                        AND WorkItemTemplateItems.ParentWorkItemTemplateItemGuid is null";
            }
        }

        public static String WorkItemTemplatesSelect
        {
            get
            {
                // Same list as the query above, without the work item check.
                return @"SELECT DISTINCT WorkItemTemplates.WorkItemTemplateGuid, WorkItemTemplates.WorkItemTemplateName
                    FROM WorkItemTemplates
	                    INNER JOIN WorkItemTemplateItems
		                    ON WorkItemTemplates.WorkItemTemplateGuid = WorkItemTemplateItems.WorkItemTemplateGuid
                    WHERE (WorkItemTemplates.WorkItemTemplateTypeID = 2 OR WorkItemTemplates.WorkItemTemplateTypeID = 3)
                        AND WorkItemTemplateItems.ParentWorkItemTemplateItemGuid is null";
            }
        }

        public static string WorkItemTemplateItemsSelect
        {
            get
            {
                // {1} completes the ParentWorkItemTemplateItemGuid comparison, for example IS NULL
                // for top-level items or = '...' for the children of one item.
                return @"SELECT [WorkItemTemplateItemGuid], [Name], [Description], 
                                [WorkItemTypeID],  [WorkItemSystemTypeID], [OrderIndex], [CanReject], [NotifyOnStatusChanged], 
                                [Condition]
                         FROM WorkItemTemplateItems 
                               WHERE [WorkItemTemplateGuid] = '{0}' AND [ParentWorkItemTemplateItemGuid] {1}
                         ORDER BY [OrderIndex]";
            }
        }

        public static string WorkItemTemplateItemPropertiesSelect
        {
            get
            {
                return @"SELECT WorkItemTemplateItemPropertyName, WorkItemTemplateItemPropertyValue
                         FROM WorkItemTemplateItemProperties
                         WHERE WorkItemTemplateItemGuid = '{0}'";
            }
        }

        /// <summary>
        /// Builds and runs a count over the bracketed table, with the join text and a WHERE filter
        /// added only when they are not null. For example, GetCount("WorkItems", "IsAdHoc = 1")
        /// runs SELECT count(*) FROM [WorkItems], a newline, then WHERE IsAdHoc = 1. Only null
        /// omits WHERE; an empty-string filter still emits the keyword with nothing after it.
        /// </summary>
        public static int GetCount(String tableName, String filter, String join)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT count(*) FROM [");
            sql.Append(tableName);
            sql.Append("]");
            sql.Append(Environment.NewLine);
            // The join text goes before WHERE and is added verbatim, so it must be complete JOIN
            // clauses.
            if (join != null)
            {
                sql.Append(join);
                sql.Append(Environment.NewLine);
            }
            if (filter != null)
            {
                sql.Append(" WHERE ");
                sql.Append(filter);
            }
            return DataAccess.ExecuteScalar<int>(sql.ToString()); 
        }

        /// <summary>
        /// Passes a null join to the three-argument overload.
        /// </summary>
        public static int GetCount(String tableName, String filter)
        {
            return GetCount(tableName, filter, null);
        }

        /// <summary>
        /// Passes a null filter, and so also a null join, which counts every row of the table.
        /// </summary>
        public static int GetCount(String tableName)
        {
            return GetCount(tableName, null);
        }

        /// <summary>
        /// Guid.Empty selects root items in the overload below.
        /// </summary>
        public static int GetCountOpenWorkItems()
        {
            return GetCountOpenWorkItems(Guid.Empty);
        }

        /// <summary>
        /// Counts items under a parent, or root items, that are not at status 5 to 8 and not ad
        /// hoc, retrying on failure. counter starts at 0 and grows after each failed attempt; the
        /// third failure finds it at 2, goes to the exception handler and returns -1. So at most
        /// three attempts are made, and -1 means the count could not be read, not that there were
        /// no items.
        /// </summary>
        public static int GetCountOpenWorkItems(Guid parentWorkItemGuid)
        {
            int counter = 0;
            while (true)
            {
                try
                {
                    StringBuilder sql = new StringBuilder();
                    sql.Append("SELECT count(WorkItemGuid) FROM WorkItems WHERE ");
                    if (parentWorkItemGuid != Guid.Empty)
                    {
                        sql.Append(" WorkItems.ParentWorkItemGuid = '");
                        sql.Append(parentWorkItemGuid);
                        sql.Append("'");
                    }
                    else
                    {
                        // The Guid.Empty case selects items with no parent.
                        sql.Append(" WorkItems.ParentWorkItemGuid IS NULL ");
                    }
                    // IsAdHoc = 0 leaves out rows whose IsAdHoc is NULL as well as ad hoc rows.
                    sql.Append(" AND WorkItems.WorkItemStatusID not in (5,6,7, 8) AND WorkItems.IsAdHoc = 0 ");

                    return DataAccess.ExecuteScalar<int>(sql.ToString());

                }
                catch (Exception ex)
                {
                    // A failure with counter at 0 or 1 only increments it, and the while loop
                    // rebuilds and reruns the same statement.
                    if (counter >= 2)
                    {
                        Exceptions.ExceptionHandling.HandleException(ex, true);
                        return -1;
                    }
                    counter++;
                }
            }
        }


        #region Exception Logs
        public static String ExceptionLogs_Count
        {
            get
            {
                return @"SELECT count(*) FROM [ExceptionLogs]";
            }
        }

        public static String ExceptionLogs_Insert
        {
            get
            {
                // Both dates are set on the server, and the four @ values are bound.
                return @"
                        INSERT INTO [ExceptionLogs]
                        ([ExceptionLogGuid],[UserGuid],[ExceptionType],[ExceptionMessage],[LastEditDate],[CreationDate])
                        VALUES(@ExceptionLogGuid,@UserGuid,@ExceptionType,@ExceptionMessage,GetUTCDate(), GetUTCDate())";
            }
        }

        public static String ExceptionLogs_DeleteAll
        {
            get
            {
                // Removes every exception log row with no filter.
                return @"DELETE FROM [ExceptionLogs]";
            }
        }
        #endregion

        public static String LocalLogin
        {
            get
            {
                // {0} is the user name and {1} the password; the query returns the matching user's
                // GUID, or no row.
                return @"SELECT userGuid FROM Users WHERE username = '{0}' and password = '{1}'";
            }
        }

        public static String SupervisorLogin
        {
            get
            {
                // Any user of type 4 whose password equals @Password matches, and more than one
                // row can come back because the user name is not part of the test.
                return @"SELECT UserGuid, FirstName + ' ' + LastName FROM Users WHERE Password = @Password AND UserTypeID = 4";
            }
        }

        public static String SetLastLogin
        {
            get
            {
                return @"UPDATE Users SET LastLoginDate = GetUTCDate() WHERE UserGuid = '{0}'";
            }
        }

        public static String GetLastLogin
        {
            get
            {
                return @"SELECT LastLoginDate FROM Users WHERE UserGuid = '{0}'";
            }
        }

        public static String SetLastDeviceAcceptance
        {
            get
            {
                return @"UPDATE Users SET LastDeviceAcceptanceDate = GetUTCDate() WHERE UserGuid = '{0}'";
            }
        }

        public static String GetLastDeviceAcceptance
        {
            get
            {
                return @"SELECT LastDeviceAcceptanceDate FROM Users WHERE UserGuid = '{0}'";
            }
        }

        public static String GetLastCompletedDeviceAcceptance
        {
            get
            {
                // Returns the newest completion date among status-5 work items of @UserGuid that
                // were created from items of template @WorkItemTemplateGuid.
                return @"SELECT TOP (1) WorkItems.DateCompleted
                        FROM WorkItems
	                        INNER JOIN WorkItemTemplateItems
		                        ON WorkItems.WorkItemTemplateItemGuid = WorkItemTemplateItems.WorkItemTemplateItemGuid
                        WHERE WorkItemTemplateItems.WorkItemTemplateGuid = @WorkItemTemplateGuid
							AND WorkItems.WorkItemStatusID = 5
							AND WorkItems.UserGuid = @UserGuid
                        ORDER BY WorkItems.DateCompleted DESC";
            }
        }

        public static string LastLoggedInUser
        {
            get
            {
                // Returns the credentials of one user who logged in on the current UTC day, where
                // datediff(day) is 0 for the same date. The LEFT JOIN to work items orders
                // candidates by their newest work item creation, then by login date.
                return @"SELECT TOP (1) username, password 
                            FROM Users 
                                LEFT JOIN WorkItems
		                            ON Users.UserGuid = WorkItems.UserGuid
                            WHERE datediff(day, LastLoginDate, GetUTCDate()) = 0 
                            ORDER BY WorkItems.CreationDate DESC, LastLoginDate";
            }
        }

        public static String DatabaseVersionSelect
        {
            get
            {
                // Returns the newest version row by CreationDate.
                return @"SELECT TOP(1) DatabaseVersionID
                    FROM DatabaseVersions
                    ORDER BY CreationDate Desc";
            }
        }

        public static String CountTables
        {
            get
            {
                // ESCAPE '\' turns '\_' into a literal underscore, since a bare _ matches any one
                // character in LIKE, so tables whose names start with '_' are left out.
                return @"SELECT count(*) FROM INFORMATION_SCHEMA.TABLES 
                         WHERE table_name not like '\_%' ESCAPE '\' and table_type = 'TABLE'";
            }
        }


    }
}
