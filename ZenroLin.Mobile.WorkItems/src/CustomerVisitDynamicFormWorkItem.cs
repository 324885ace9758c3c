/*
 * Runs a customer visit form that is partly filled from a barcode scanner text box, whose text is
 * split into named values and pushed into the form. Scanner text is parsed when scanning ends,
 * when the box loses focus, on the first timer tick after a key-up, before saving, and once at
 * dialog start if text is already there. On save, a route for the root work item is found or
 * created. The changed values gain generated document, reference, date and pickup-window fields,
 * and the table column lists are widened to include them. Sub work item descriptions that hold
 * templates are then refilled from the form and scanned values.
 */
using ZenroLin.Shared.Enums;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.CustomerVisitDynamicFormWorkItem)]
    public class CustomerVisitDynamicFormWorkItem : DynamicFormWorkItem
    {
        /// <summary>
        /// Name of the form control that is looked up as the scanner box. The constructor sets it
        /// to "ProductInfo", and subclasses can change it before BeforeDialog runs.
        /// </summary>
        protected string scannerName { get; set; }

        /// <summary>
        /// Key/value pairs parsed from the scanner text by Scanned. It stays null until a scan has
        /// been parsed, and both GetChangedValues and IsValid check for that.
        /// </summary>
        protected Dictionary<string, string> scannedStringValues;

        protected BarcodeScannerTextBox txtScanner;
        protected AutoCompleteTextBox cboCustomerID;

        /// <summary>
        /// Set on every key-up in the scanner box and cleared by the timer tick after it re-parses,
        /// so typed input is parsed once per tick at most.
        /// </summary>
        private bool txtScannerModified;

        /// <summary>
        /// Route number for this visit. createRoute reads it from the root work item's existing
        /// route, or takes newRouteNumber when there is none.
        /// </summary>
        protected string routeNumber;
        /// <summary>
        /// Candidate route number built once at construction. It also becomes the DocumentID when
        /// the form supplies none.
        /// </summary>
        protected string newRouteNumber;
        protected System.Windows.Forms.Timer timer;

        /// <summary>
        /// Scanner text supplied from outside. BeforeDialog copies it only into an empty scanner
        /// box.
        /// </summary>
        public string ProductInfo { get; set; }

        public override string TableName
        {
            get { return "CustomerVisits"; }
        }

        public CustomerVisitDynamicFormWorkItem()
            : base()
        {
            // A Windows Forms timer, so its Tick runs on the UI thread. It is configured and
            // started only in BeforeDialog.
            timer = new System.Windows.Forms.Timer();
            SelfPersist = false;
            // A local timestamp down to the second, then a hyphen and the current user name; for
            // user "driver1" the value ends in "-driver1".
            newRouteNumber = DateTime.Now.ToString("yyyMMdd_HHmmss") + "-" + GlobalData.CurrentUser.UserName;
            scannerName = "ProductInfo";
        }

        /// <summary>
        /// Adds generated fields to the base result and appends their names to the render control's
        /// per-table column lists. As a side effect, it rewrites templated sub work item
        /// descriptions in the database before returning.
        /// </summary>
        protected override Dictionary<string, object> GetChangedValues(Dictionary<string, object> values)
        {
            Dictionary<string, object> ret = base.GetChangedValues(values);



            DateTime now = DateTime.Now;
            // A form-supplied DocumentID such as "4711" becomes "4711_d"; without one,
            // newRouteNumber is used. In both cases a missing ReferenceID copies the final
            // DocumentID.
            if (ret.ContainsKey("DocumentID"))
            {
                ret["DocumentID"] = ret["DocumentID"].ToString() + "_d";
                if (!ret.ContainsKey("ReferenceID"))
                {
                    ret["ReferenceID"] = ret["DocumentID"];
                }
            }
            else
            {
                ret["DocumentID"] = newRouteNumber;
                if (!ret.ContainsKey("ReferenceID"))
                {
                    ret["ReferenceID"] = ret["DocumentID"];
                }
            }

            // Date and UserGuid are always overwritten, whatever the form held.
            ret["Date"] = now;
            ret["UserGuid"] = GlobalData.CurrentUser.UserGuid;

            

            // The list is changed in place, so the added names stay on the render control's table
            // for later calls. Each add is guarded by Contains so repeated calls do not duplicate
            // names.
            List<string> columns = xmlRenderControl.Tables["CustomerVisits"];
            DateTime PickupTimeFrom = now;
            if (ret.ContainsKey("PickupTimeFrom"))
            {
                // DateTime.Parse uses the current culture, so a value it cannot read throws out of
                // this method.
                PickupTimeFrom = DateTime.Parse(ret["PickupTimeFrom"].ToString());
            }
            else
            {
                if (!columns.Contains("PickupTimeFrom"))
                {
                    columns.Add("PickupTimeFrom");
                }
                ret["PickupTimeFrom"] = PickupTimeFrom;
            }
            // The pickup window always ends four hours after it starts; a start of 08:30 gives an
            // end of 12:30. With no start value, the window runs from now.
            DateTime PickupTimeTo = PickupTimeFrom.AddHours(4);

            ret["PickupTimeTo"] = PickupTimeTo;
            ret["CustomerVisitTypeID"] = 2;

            if (!columns.Contains("PickupTimeTo"))
            {
                columns.Add("PickupTimeTo");
            }

            if (!columns.Contains("CustomerVisitTypeID"))
            {
                columns.Add("CustomerVisitTypeID");
            }

            if (!columns.Contains("UserGuid"))
            {
                columns.Add("UserGuid");
            }
            if (!columns.Contains("ReferenceID"))
            {
                columns.Add("ReferenceID");
            }
            if (!columns.Contains("Date"))
            {
                columns.Add("Date");
            }
            // Only when the form has a document table: fixed values for page count, COD, Collect
            // and document type go into the same dictionary as the visit fields, and their column
            // names are added to that table's list.
            if (xmlRenderControl.Tables.ContainsKey("CustomerVisitDocuments"))
            {
                List<string> docColumns = xmlRenderControl.Tables["CustomerVisitDocuments"];
                ret["NumberOfPages"] = 1;
                ret["COD"] = 0;
                ret["Collect"] = 0;
                ret["CustomerVisitDocumentTypeID"] = 2;
                if (!docColumns.Contains("Collect"))
                {
                    docColumns.Add("Collect");
                }
                if (!docColumns.Contains("COD"))
                {
                    docColumns.Add("COD");
                }
                if (!docColumns.Contains("ReferenceID"))
                {
                    docColumns.Add("ReferenceID");
                }
                if (!docColumns.Contains("NumberOfPages"))
                {
                    docColumns.Add("NumberOfPages");
                }
                if (!docColumns.Contains("DocumentID"))
                {
                    docColumns.Add("DocumentID");
                }
                if (!docColumns.Contains("ReferenceID"))
                {
                    docColumns.Add("ReferenceID");
                }
            }

            // Product rows get DocumentID and LineNumber columns, and LineNumber is fixed to 1.
            if (xmlRenderControl.Tables.ContainsKey("CustomerVisitDocumentProducts"))
            {
                List<string> productColumns = xmlRenderControl.Tables["CustomerVisitDocumentProducts"];
                if (!productColumns.Contains("DocumentID"))
                {
                    productColumns.Add("DocumentID");
                }
                if (!productColumns.Contains("LineNumber"))
                {
                    productColumns.Add("LineNumber");
                }
                ret["LineNumber"] = 1;
            }

            // Selects this work item and its direct children whose description contains '{', in
            // OrderIndex order. The GUID text replaces each {0} in the query string.
            List<object[]> subItems = DataAccess.ExecuteObjectArrayList(@"SELECT WorkItems.WorkItemGuid, WorkItems.WorkItemDescription
                         FROM WorkItems 
                         WHERE (WorkItems.ParentWorkItemGuid = '{0}' or WorkItems.WorkItemGuid = '{0}') and WorkItemDescription like '%{%'
                         Order BY WorkItems.OrderIndex".Replace("{0}", PersistanceWorkItemGuid.ToString()));

            // The parameter is replaced by the render control's full value set, so descriptions
            // can draw on every form field, not only the changed ones. ReferenceID is added there
            // when missing so it is available as well.
            values = xmlRenderControl.Values;
            if(!values.ContainsKey("ReferenceID"))
            {
                values["ReferenceID"] = ret["ReferenceID"];
            }

            foreach (object[] objSubItem in subItems)
            {
                string subWorkitemDescription = Convert.ToString(objSubItem[1]);
                // Form values are applied before scanned values, and the result is written back as
                // the sub work item's WorkItemDescription.
                subWorkitemDescription = subWorkitemDescription.DoReplace(values);
                if (scannedStringValues != null)
                {
                    subWorkitemDescription = subWorkitemDescription.DoReplace(scannedStringValues);
                }
                DataAccess.SaveWorkItemData(new Guid(objSubItem[0].ToString()), "WorkItems", new KeyValuePair<string, object>("WorkItemDescription", subWorkitemDescription));
            }

            return ret;
        }

        /// <summary>
        /// Prepares the form after the base class: wires up the scanner box, preselects the last
        /// customer and starts the one-second timer. Any exception goes to ExceptionHandling, which
        /// skips the rest of the setup, and the call still returns normally.
        /// </summary>
        public override void BeforeDialog()
        {
            try
            {
                base.BeforeDialog();
                txtScanner = xmlRenderControl.Controls.Find(scannerName) as BarcodeScannerTextBox;
                if (txtScanner != null)
                {
                    // ProductInfo fills the box only when it is empty, so text already in the
                    // control wins.
                    if (string.IsNullOrEmpty(txtScanner.Text) && !string.IsNullOrEmpty(ProductInfo))
                    {
                        txtScanner.Text = ProductInfo;
                    }
                    
                    txtScanner.KeyUp += new KeyEventHandler(txtScanner_KeyUp);
                    txtScanner.EndScanning += txtScanner_EndScanning;
                    txtScanner.LostFocus += new EventHandler(txtScanner_LostFocus);
                    // Text already present at this point is parsed straight away, because no scan
                    // or key event will fire for it.
                    if (!string.IsNullOrEmpty(txtScanner.Text))
                    {
                        Scanned();
                    }
                }
                
                // This is null when the form has no CustomerID control, and both
                // selectLastCustomer and IsValid allow for that.
                cboCustomerID = xmlRenderControl.Controls.Find("CustomerID") as AutoCompleteTextBox;
                selectLastCustomer();
                
                // Each tick checks the key-up flag, so typed text is parsed within about a second
                // of the last key release.
                timer.Interval = 1000;
                timer.Tick += new EventHandler(timer_Tick);
                timer.Enabled = true;
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Preselects the customer from the most recently created visit that had one. AddChanged
        /// makes this programmatic selection count as a change to the form.
        /// </summary>
        protected virtual void selectLastCustomer()
        {
            if (cboCustomerID != null)
            {
                String lastCustomerID = DataAccess.ExecuteScalar<String>(
                    @"select top (1) CustomerID from CustomerVisits where CustomerID is not null order by CreationDate desc");
                // An empty or null result leaves the customer box untouched.
                if (!string.IsNullOrEmpty(lastCustomerID))
                {
                    cboCustomerID.SelectByValue(lastCustomerID);
                    this.xmlRenderControl.AddChanged(cboCustomerID);
                }
            }
        }

        private void txtScanner_LostFocus(object sender, EventArgs e)
        {
            Scanned();
        }

        /// <summary>
        /// The sleep blocks the UI thread for 100 ms before parsing. The flag is cleared after
        /// Scanned, and a later key-up sets it again for the next tick.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (txtScannerModified)
                {
                    Thread.Sleep(100);
                    Scanned();
                    txtScannerModified = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        private void txtScanner_KeyUp(object sender, KeyEventArgs e)
        {
            txtScannerModified = true;
        }

        private void txtScanner_EndScanning(object sender, EventArgs e)
        {
            Scanned();
        }

        /// <summary>
        /// Parses the scanner text into scannedStringValues and assigns them to the form through
        /// the thread-safe path. It returns early when the form or scanner box is null or disposed,
        /// since it is reached from timer and control events as well as from Save.
        /// </summary>
        protected virtual void Scanned()
        {
            try
            {
                if (this.xmlRenderControl == null || this.xmlRenderControl.IsDisposed ||
                    this.txtScanner == null || this.txtScanner.IsDisposed)
                {
                    return;
                }

                // Text equal to "random", in any case, is replaced with a generated test string
                // before parsing.
                if ("random".Equals(txtScanner.Text, StringComparison.OrdinalIgnoreCase))
                {
                    txtScanner.Text = ZenroLinExtensionMethods.GetRandomReadyMixTestString();
                }

                // scannedStringValues is replaced on each parse, not merged with the earlier
                // values.
                this.scannedStringValues = txtScanner.Text.SplitReadyMixLoad();
                this.xmlRenderControl.AssignValuesThreadSafe(this.scannedStringValues);
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// The extra checks run only when base validation passed. Each failure sets ValidationError
        /// and returns false.
        /// </summary>
        public override bool IsValid()
        {
            bool ret = base.IsValid();
            if (ret)
            {

                // For ClientID 54, a parsed VehicleCode must equal the current user name, ignoring
                // case. On a mismatch, the scanner text is cleared and validation fails.
                if (GlobalData.ClientID == 54 && this.scannedStringValues != null)
                {
                    //check if Vehicle No is correct
                    if (this.scannedStringValues.ContainsKey("VehicleCode") && !scannedStringValues["VehicleCode"].Equals(GlobalData.CurrentUser.UserName, StringComparison.OrdinalIgnoreCase))
                    {
                        txtScanner.Text = "";
                        this.ValidationError = string.Format("This document is for another vehicle : {0}. Current Vehicle : {1}", this.scannedStringValues["VehicleCode"], GlobalData.CurrentUser.UserName);
                        return false;
                    }
                }
                // Required and Title come from the control's TagInfo. A required customer box with
                // no selection fails validation.
                if (cboCustomerID != null && cboCustomerID.Tag.As<TagInfo>().Required && !cboCustomerID.IsSelected())
                {
                    this.ValidationError = "Please specify valid " + cboCustomerID.Tag.As<TagInfo>().Title;
                    return false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Reuses the route number already stored for the root work item. Only when none exists is
        /// newRouteNumber saved as a new Routes row with the user and the current time, so later
        /// visits under the same root can find it.
        /// </summary>
        protected virtual void createRoute()
        {
            routeNumber = DataAccess.ExecuteScalar<string>(QueryHelper.RouteNumber_Select, WIController.Current.RootWorkItemGuid);
            if (string.IsNullOrEmpty(routeNumber))
            {
                routeNumber = newRouteNumber;
                DataAccess.SaveWorkItemData(WIController.Current.RootWorkItemGuid, "Routes",
                    new KeyValuePair<string, object>("RouteNumber", routeNumber),
                    new KeyValuePair<string, object>("UserGuid", GlobalData.CurrentUser.UserGuid),
                    new KeyValuePair<string, object>("RouteDate", DateTime.Now)
                 );
            }
        }

        /// <summary>
        /// Order matters: Scanned refreshes the scanned values from the box and createRoute sets
        /// routeNumber before base.Save runs. Afterwards, a work item titled "New Route" gets the
        /// route number as its description. Exceptions are handled here and not rethrown.
        /// </summary>
        public override void Save()
        {
            try
            {
                this.Scanned();
                createRoute();
                base.Save();

                if ("New Route".Equals(DataAccess.ExecuteScalar<string>(string.Format(QueryHelper.WorkItem_Select_WorkItemTitle, PersistanceWorkItemGuid))))
                {
                    DataAccess.SaveWorkItemData(PersistanceWorkItemGuid, "WorkItems", new KeyValuePair<string,object>("WorkItemDescription", routeNumber)
                    );
                }

            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }

        }
    }
}
