/*
 * Lets the user pick a customer for a parent work item and writes that choice to the table named
 * in TableName. DoWork either loads the customer already stored against the parent work item or
 * lists the customers for the current user's principal. It then shows the selection control in a
 * modal form and keeps that form in wiForm. Save later reads the chosen customer from the same
 * control. For CustomerVisits it inserts a new visit with generated numbers and an optional
 * collection document and work item, or it updates the existing visit; for
 * VehicleRecoveryDeliveries it copies delivery details onto the parent's row. Save relies on
 * DoWork having set both TypedMainControl and wiForm.
 */
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared;

using System;
using System.Collections.Generic;

namespace ZenroLin.Mobile.WorkItems
{
    using Shared.Enums;

    [WorkItemType(enumWorkItemTypes.SelectCustomer)]
    public class SelectCustomerWorkItem : WorkItemBase
    {
        /// <summary>
        /// Form returned by DoWork; it is kept after the dialog closes so Save can dispose it once
        /// the data is written.
        /// </summary>
        WorkItemForm<Controls.SelectCustomer> wiForm;

        /// <summary>
        /// When true, Save updates the existing CustomerVisits row for the parent work item instead
        /// of inserting a new visit with new numbers and a default document.
        /// </summary>
        public bool UpdateOnly { get; set; }

        /// <summary>
        /// Used to determine if a default document should be generated when a new customer is created.
        /// </summary>
        public bool GenerateDefaultDocument { get; set; }

        public SelectCustomerWorkItem()
        {
            // CustomerVisits is the default target. Save writes nothing for names other than
            // CustomerVisits and VehicleRecoveryDeliveries, and DoWork throws for any other name
            // once a stored record exists.
            TableName = "CustomerVisits";
            GenerateDefaultDocument = true;
        }

        /// <summary>
        /// The selection control shown by DoWork; Save and IsValid read SelectedCustomer from it.
        /// </summary>
        SelectCustomer TypedMainControl { get; set; }

        /// <summary>
        /// The steps run in order and a failure stops the remaining ones. The wrapped exceptions
        /// thrown by each step reach the outer catch, which shows a message and passes the
        /// exception to ExceptionHandling instead of to the caller.
        /// </summary>
        public override void Save()
        {
            try
            {
                try
                {
                    // Data carries the chosen customer's ID. If no customer is selected, the
                    // failure is only logged here and Save goes on.
                    this.Data = TypedMainControl.SelectedCustomer.CustomerID;
                }
                catch (Exception ex)
                {
                    ExceptionHandling.HandleException(ex);
                }

                // DoWork sets ReadOnly when it loaded an existing CustomerVisits record, so in
                // that case only Data is set and no row is written.
                if (!this.ReadOnly)
                {
                    switch (TableName)
                    {
                        case "CustomerVisits":
                            // Looks up a guid from the parent work item. It scopes the ad hoc
                            // order count and the route number below, and Guid.Empty switches the
                            // reference to a tick-based suffix.
                            var vehicleRecoveryDeliveryGuid = DataAccess.ExecuteScalar<Guid>(
                                string.Format(QueryHelper.WorkItem_Select_ParentWorkItemGuid, ParentWorkItemGuid));

                            var data = new Dictionary<string, object>();

                            // AccountNumber receives the principal ID, the same value as
                            // PrincipalID.
                            data["AccountNumber"] = TypedMainControl.SelectedCustomer.PrincipalID;
                            data["PrincipalID"] = TypedMainControl.SelectedCustomer.PrincipalID;
                            data["ContactName"] = TypedMainControl.SelectedCustomer.ContactName;
                            data["Address1"] = TypedMainControl.SelectedCustomer.Address1;
                            data["Address2"] = TypedMainControl.SelectedCustomer.Address2;
                            data["Address3"] = TypedMainControl.SelectedCustomer.Address3;
                            data["Address4"] = TypedMainControl.SelectedCustomer.Address4;
                            data["Address5"] = TypedMainControl.SelectedCustomer.Address5;
                            // The pickup window and the creation date are all stamped with the
                            // current UTC time at save.
                            data["PickupTimeFrom"] = System.DateTime.Now.ToUniversalTime();
                            data["PickupTimeTo"] = System.DateTime.Now.ToUniversalTime();
                            data["CreationDate"] = System.DateTime.Now.ToUniversalTime();
                            data["CustomerID"] = TypedMainControl.SelectedCustomer.CustomerID;
                            data["CustomerName"] = TypedMainControl.SelectedCustomer.Name;
                            data["ContactNumber"] = TypedMainControl.SelectedCustomer.ContactNumber;
                            data["CustomerVisitTypeID"] = TypedMainControl.SelectedCustomer.CustomerVisitTypeID;

                            var parentGuid = this.ParentWorkItemGuid;

                            // Insert path: it generates numbers, inserts the visit, optionally
                            // creates the default collection document, then removes a detail-view
                            // child item chosen by visit type.
                            if (!UpdateOnly)
                            {
                                var orderNumber = string.Empty;

                                var refID = string.Empty;
                                var routeNumber = string.Empty;

                                // A fresh GUID string. It becomes the visit's ReferenceID and the
                                // collection document's ReferenceID, and it is the fallback route
                                // prefix.
                                data["ReferenceID"] = Guid.NewGuid().ToString();
                                
                                try
                                {
                                    // Counts the ad hoc collection documents already recorded
                                    // under the route guid.
                                    var orders = DataAccess.ExecuteObjectArrayList(
                                        string.Format(QueryHelper.CustomerVisitsDocuments_By_Route_DocumentTypeID_Select, 
                                            vehicleRecoveryDeliveryGuid, (int)ZenroLin.Shared.Enums.enumCustomerVisitDocumentType.AdHocCollection));

                                    // Next position in the route is the existing count plus one,
                                    // so two existing documents give 3.
                                    int countInRoute = orders.Count + 1;
                                    routeNumber = DataAccess.ExecuteScalar<string>(
                                        string.Format(QueryHelper.RouteNumber_Select, vehicleRecoveryDeliveryGuid));
                                    // With no route number stored, the new ReferenceID GUID is
                                    // used as the prefix.
                                    if (string.IsNullOrEmpty(routeNumber))
                                        routeNumber = data["ReferenceID"].ToString();

                                    // Ticks elapsed since a fixed start date give a suffix that
                                    // grows with time when no route guid is known.
                                    long Tcnow = System.DateTime.Now.Ticks;
                                    DateTime TcStart = DateTime.Parse("2010/01/01");

                                    // Example: route number R12 with two existing documents gives
                                    // refID R12-003, with the count padded to three digits. With
                                    // Guid.Empty, the refID is R12 followed by the elapsed tick
                                    // count.
                                    refID = (vehicleRecoveryDeliveryGuid == Guid.Empty)
                                            ? string.Format("{0}-{1}", routeNumber, (Tcnow - TcStart.Ticks).ToString())
                                            : string.Format("{0}-{1}", routeNumber, countInRoute.ToString("000"));

                                    // Order numbers carry an A- prefix, so the example becomes
                                    // A-R12-003.
                                    orderNumber = string.Format("A-{0}", refID);
                                }
                                catch (Exception ex)
                                {
                                    // Any failure in number generation is wrapped with a label
                                    // naming this step before it reaches the outer catch.
                                    throw new Exception("Error in 'Generate Numbers'", ex);
                                }

                                data["OrderNumber"] = orderNumber;
                                // The visit row is keyed to the parent work item, which is the key
                                // the update path matches on.
                                data["WorkItemGuid"] = this.ParentWorkItemGuid;
                                data["UserGuid"] = GlobalData.CurrentUser.UserGuid;
                                data["Date"] = System.DateTime.Now.ToUniversalTime();
                                data["VehicleRegNo"] = GlobalData.CurrentUser.VehicleRegNo;

                                try
                                {
                                    DataAccess.Insert(data, "CustomerVisits");
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error in 'CustomerVisit_Insert'", ex);
                                }
                                // Default document: a new child work item under the same parent,
                                // named after the order number, plus a CustomerVisitDocuments row
                                // linked to it.
                                if (GenerateDefaultDocument)
                                {
                                    try
                                    {
                                        Guid workItemGuid = Guid.NewGuid();
                                        // The child is issued, flagged ad hoc and set to notify on
                                        // status change, with a collect-and-select-products work
                                        // item type.
                                        DataAccess.SaveWorkItemData(workItemGuid, "WorkItems", new[]
                                        {
                                            "ParentWorkItemGuid".ToKeyValuePair(parentGuid),
                                            "WorkItemName".ToKeyValuePair(data["OrderNumber"]),
                                            "UserGuid".ToKeyValuePair(GlobalData.CurrentUser.UserGuid),
                                            "OrderIndex".ToKeyValuePair(100000),
                                            "WorkItemTypeID".ToKeyValuePair((int)ZenroLin.Shared.Enums.enumWorkItemTypes.CustomerVisitCollectSelectProducts),
                                            "WorkItemStatusID".ToKeyValuePair((int)ZenroLin.Shared.Enums.enumWorkItemStatusses.Issued),
                                            "WorkItemSystemTypeID".ToKeyValuePair((int)ZenroLin.Shared.Enums.enumWorkItemSystemTypes.CustomerVisitDocument),
                                            "IsAdHoc".ToKeyValuePair(true),
                                            "NotifyOnStatusChanged".ToKeyValuePair(true)
                                        });

                                        var collectionDocument = new Dictionary<string, object>();
                                        collectionDocument["ReferenceID"] = data["ReferenceID"];
                                        // Both DocumentID and OrderNumber get the order number
                                        // with _c appended, so A-R12-003 becomes A-R12-003_c.
                                        collectionDocument["DocumentID"] = collectionDocument["OrderNumber"] = data["OrderNumber"] + "_c";
                                        collectionDocument["WorkItemGuid"] = workItemGuid;
                                        collectionDocument["NumberOfPages"] = 1;
                                        collectionDocument["PrincipalID"] = data["PrincipalID"];
                                        collectionDocument["CustomerID"] = data["CustomerID"];
                                        collectionDocument["DocumentTypeID"] = (int)ZenroLin.Shared.Enums.enumCustomerVisitDocumentType.AdHocCollection;
                                        collectionDocument["Collect"] = true;
                                        collectionDocument["COD"] = false;
                                        DataAccess.Insert(collectionDocument, "CustomerVisitDocuments");
                                    }
                                    catch (Exception ex)
                                    {
                                        throw new Exception("Error in 'CustomerVisitDocuments_Insert'", ex);
                                    }
                                }

                                try
                                {
                                    // Visit type 1 deletes the parent's DynamicCustomerDetailView
                                    // children and type 2 deletes its DynamicCINDetailView
                                    // children; any other type deletes neither.
                                    if (TypedMainControl.SelectedCustomer.CustomerVisitTypeID == 1)
                                        DataAccess.ExecuteNonQuery(string.Format(QueryHelper.DeleteWorkitemByParentAndType_Delete, 
                                            parentGuid, ((int)enumWorkItemTypes.DynamicCustomerDetailView).ToString()));
                                    else if (TypedMainControl.SelectedCustomer.CustomerVisitTypeID == 2)
                                        DataAccess.ExecuteNonQuery(string.Format(QueryHelper.DeleteWorkitemByParentAndType_Delete,
                                            parentGuid, ((int)enumWorkItemTypes.DynamicCINDetailView).ToString()));
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error in 'DeleteWorkitemByParentAndType_Delete'", ex);
                                }
                            }
                            else
                            {
                                try
                                {
                                    // Update path: it rewrites the customer fields on the existing
                                    // visit row for this parent. It keeps the ReferenceID and
                                    // OrderNumber and creates no document.
                                    DataAccess.Update(data, "CustomerVisits", new[] { "WorkItemGuid".ToKeyValuePair(parentGuid) });
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error in 'CustomerVisit_Insert'", ex);
                                }
                            }

                            try
                            {
                                // On both paths the parent work item's description is set to the
                                // customer name.
                                DataAccess.ExecuteNonQuery(QueryHelper.WorkItemDescription_Update, TypedMainControl.SelectedCustomer.Name, ParentWorkItemGuid);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Error in 'WorkItemDescription_Update'", ex);
                            }
                            break;

                        case "VehicleRecoveryDeliveries":
                            // Copies the name, first address line, contact number and contact
                            // person onto the parent's delivery row.
                            DataAccess.SaveWorkItemData(ParentWorkItemGuid, TableName, new[]
                            {
                                "DeliveryCompanyName".ToKeyValuePair(TypedMainControl.SelectedCustomer.Name),
                                "DeliveryAddress".ToKeyValuePair(TypedMainControl.SelectedCustomer.Address1),
                                "DeliveryContactNumber".ToKeyValuePair(TypedMainControl.SelectedCustomer.ContactNumber),
                                "DeliveryContactPerson".ToKeyValuePair(TypedMainControl.SelectedCustomer.ContactName)
                            });
                            break;
                    }
                }
                
                // Save ends the form's life. If wiForm is already null, the resulting exception is
                // swallowed by the empty catch.
                try
                {
                    wiForm.Dispose();
                    wiForm = null;
                }
                catch { }
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Save Failed: {0}. Please recomplete the form and try again,", e));
                ExceptionHandling.HandleException(e);
            }
        }

        public override void Delete()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Chooses between showing a stored customer and offering a list. The {tablename}
        /// placeholder in the count query is filled with TableName, and the parent guid is the
        /// query argument.
        /// </summary>
        protected override void DoWork()
        {
            TypedMainControl = new Controls.SelectCustomer();
            
            if (DataAccess.ExecuteScalar<int>(
                QueryHelper.CustomerDataByWorkItemGuid_Count.Replace("{tablename}", TableName), ParentWorkItemGuid) > 0)
            {
                // Column positions 0 to 7 of both select queries must be: name, contact, number,
                // address, time from, time to, principal, customer ID.
                object[] customerData = null;
                switch (TableName)
                {
                    case "CustomerVisits":
                        customerData = DataAccess.ExecuteObjectArray(QueryHelper.CustomerVisitByWorkItemGuid_Select, ParentWorkItemGuid);
                        break;

                    case "VehicleRecoveryDeliveries":
                        customerData = DataAccess.ExecuteObjectArray(QueryHelper.VehicleRecoveryDeliveryByWorkItemGuid_Select, ParentWorkItemGuid);
                        break;

                    default:
                        throw new NotImplementedException(string.Format("{0} does not have an implementation for tablename:{1}",
                            this.GetType().Name, TableName));
                }

                // Database nulls in the two time columns become null DateTime values; the other
                // columns go through Convert.ToString.
                TypedMainControl.SelectedCustomer = new Customer()
                {
                    Name = Convert.ToString(customerData[0]),
                    ContactName = Convert.ToString(customerData[1]),
                    ContactNumber = Convert.ToString(customerData[2]),
                    Address1 = Convert.ToString(customerData[3]),
                    TimeFrom = customerData[4] == DBNull.Value ? null : (DateTime?)customerData[4],
                    TimeTo = customerData[5] == DBNull.Value ? null : (DateTime?)customerData[5],
                    PrincipalID = Convert.ToString(customerData[6]),
                    CustomerID = Convert.ToString(customerData[7])
                };

                // A stored CustomerVisits choice is locked, so the user cannot change it and Save
                // writes no visit. A stored VehicleRecoveryDeliveries choice stays editable.
                if (TableName == "CustomerVisits")
                {
                    TypedMainControl.ReadOnly();
                    this.ReadOnly = true;
                }
            }
            else
            {
                var customersToBeLoaded = new List<Customer>();
                // When the user has a PrincipalID, the query gets a WHERE clause with single
                // quotes doubled, so a'b becomes a''b. Without one, no clause is inserted.
                var customersList =
                    DataAccess.ExecuteObjectArrayList(
                        string.Format(QueryHelper.CustomersByPrincipal_Select,
                            (string.IsNullOrEmpty(GlobalData.CurrentUser.PrincipalID))
                                ? string.Empty
                                : string.Format("WHERE PrincipalID = '{0}'", GlobalData.CurrentUser.PrincipalID.Replace("'", "''"))));
                foreach (var customer in customersList)
                {
                    // This query's columns differ from the stored-record query: longitude and
                    // latitude sit at 6 and 7, so principal and customer ID move to 8 and 9.
                    customersToBeLoaded.Add(new Customer()
                    {
                        Name = Convert.ToString(customer[0]),
                        ContactName = Convert.ToString(customer[1]),
                        ContactNumber = Convert.ToString(customer[2]),
                        Address1 = Convert.ToString(customer[3]),
                        TimeFrom = customer[4] == DBNull.Value ? null : (DateTime?)customer[4],
                        TimeTo = customer[5] == DBNull.Value ? null : (DateTime?)customer[5],
                        Longitude = customer[6] == DBNull.Value ? null : (decimal?)customer[6],
                        Latitude = customer[7] == DBNull.Value ? null : (decimal?)customer[7],
                        PrincipalID = Convert.ToString(customer[8]),
                        CustomerID = Convert.ToString(customer[9])
                    });
                }

                TypedMainControl.LoadCustomers(customersToBeLoaded.ToArray());
            }

            // The form from ShowControl is kept in wiForm. On OK, the form's control replaces the
            // local one so Save reads the user's selection; otherwise the step is cancelled.
            wiForm = WorkItemForm.ShowControl(this, TypedMainControl);

            if (wiForm.DialogResult == System.Windows.Forms.DialogResult.OK)
                TypedMainControl = wiForm.TypedMainControl;
            else
                this.Cancel = true;
        }

        /// <summary>
        /// A customer must be chosen before the base checks run.
        /// </summary>
        public override bool IsValid()
        {
            if (TypedMainControl.SelectedCustomer == null)
            {
                ValidationError = "Please select a customer first";
                return false;
            }
            return base.IsValid();
        }

        /// <summary>
        /// Renders a nullable int as SQL text: its digits, or the literal null.
        /// </summary>
        private string IntIsNull(int? val)
        {
            if (val != null && val.HasValue)
                return val.Value.ToString();
            return "null";
        }

        /// <summary>
        /// Same as IntIsNull for dates, formatted through StringHelper.SQLStringFormat.
        /// </summary>
        private string DateTimeIsNull(DateTime? val)
        {
            if (val != null && val.HasValue)
                return StringHelper.SQLStringFormat(val.Value);
            return "null";
        }

        /// <summary>
        /// Formats a string for SQL, or gives the literal null when the reference is null.
        /// </summary>
        private string StringIsNull(string val)
        {
            if (val != null)
                return StringHelper.SQLStringFormat(val);
            return "null";
        }

        /// <summary>
        /// Like DateTimeIsNull, but falls back to formatting defaultVal instead of returning null.
        /// </summary>
        private string DefaultTimeIsNull(DateTime? val, string defaultVal)
        {
            if (val != null && val.HasValue)
                return StringHelper.SQLStringFormat(val.Value);
            return StringHelper.SQLStringFormat(defaultVal);
        }
    }
}
