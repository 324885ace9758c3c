/*
 * Runs one refuelling entry: it loads an XML form, finds its controls by name in BeforeDialog, and
 * wires their events so that typing or picking values recomputes the net meter reading and litres
 * and fills vehicle capacity and the previous odometer from the local Vehicles and Refuelings
 * tables. GetXMLDocument first adjusts the form, either pointing the fuel vendor list at a
 * per-user lookup group or removing it. The private control fields start null and are set only in
 * BeforeDialog, so the handlers, IsValid and Save act only on controls the form really contains.
 * IsValid checks meter, capacity, odometer and selection rules in a fixed order. Save stores the
 * entry, can open a further refuelling entry, and then completes this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using System.Xml;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controller;
using ZenroLin.Shared.Configuration;
using ZenroLin.Shared.Enums;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Devices.Scanners;
using ZenroLin.Shared;
using ZenroLin.Mobile.Controls.Xml;

namespace ZenroLin.Mobile.WorkItems
{
    /// <summary>
    /// Work item for refuelling entries that builds on the license-disk scanning work item, saving
    /// to the Refuelings table through its own form controls.
    /// </summary>
    [WorkItemType(enumWorkItemTypes.Refuelings)]
    public class RefuelingWorkItem : ScanLicenseDiskWorkItem
    {
        /// <summary>
        /// Used as the TableName; the SQL in this class names the Refuelings table literally and
        /// does not read this constant.
        /// </summary>
        public const string RefuelingsTableName = "Refuelings";
        /// <summary>
        /// When true, Save asks after saving whether to open another refuelling entry; when false,
        /// Save completes without asking.
        /// </summary>
        public bool PromptRepeat
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the target table, turns on SelfPersist and names the embedded XML form resource
        /// that defines the controls.
        /// </summary>
        public RefuelingWorkItem()
        {
            TableName = RefuelingsTableName;
            SelfPersist = true;
            XmlForm = "ZenroLin.Mobile.WorkItems.Refuel.Refueling.xml";
        }

        /// <summary>
        /// The XPath matches only a FuelVendorCode control whose GroupName is still the literal
        /// placeholder text. For a user named abc the group becomes FuelVendor_abc; if the count
        /// query returns more than zero for that group, the control is bound to it, otherwise it is
        /// removed from the form.
        /// </summary>
        protected override XmlDocument GetXMLDocument()
        {
            string fuelVendorGroup = "FuelVendor_{UserName}".Replace("{UserName}", GlobalData.CurrentUser.UserName);

            XmlDocument xmlDocument = base.GetXMLDocument();
            XmlNode xmlNode = xmlDocument.SelectSingleNode("/Form/Control[@Name='FuelVendorCode' and @GroupName='FuelVendor_{UserName}']");
            if (xmlNode != null)
            {
                // Removing the node here leaves cboFuelVendor null after BeforeDialog, and
                // Calculate then reads only refuellings that have no vendor code.
                int vendorLookupCount = DataAccess.ExecuteScalar<int>(string.Format(QueryHelper.LookupItems_Select_Count, fuelVendorGroup));
                if (vendorLookupCount > 0)
                    xmlNode.Attributes["GroupName"].Value = fuelVendorGroup;
                else
                    xmlDocument.SelectSingleNode("/Form").RemoveChild(xmlNode);
            }
            return xmlDocument;
        }

        /// <summary>
        /// Each of these fields is filled by BeforeDialog when a direct child of the rendered form
        /// has the matching name, and stays null when the form lacks it.
        /// </summary>
        private TextBox txtPreMeterReading;
        private TextBox txtPostMeterReading;
        private TextBox txtNetMeterReading;
        private TextBox txtLitres;
        private TextBox txtSignatureBy;
        private AutoCompleteTextBox cboDriverUserGuid;
        private AutoCompleteTextBox cboCustomerID;
        private BarcodeScannerComboBox cboVehicleCode;
        private TextBox txtVehicleRegNo;
        private TextBox txtCapacity;
        private TextBox txtOdometerReading;
        private TextBox txtPreviousOdometerReading;
        private TextBox txtValidationReason;
        private Label txtValidationReason_Label;
        private ComboBox cboFuelVendor;

        /// <summary>
        /// Calls the base first, then finds controls by name without regard to case. Fields
        /// assigned with a cast throw InvalidCastException when a same-named control has another
        /// type; that exception skips the rest of this method and goes to the handler at the end.
        /// </summary>
        public override void BeforeDialog()
        {
            base.BeforeDialog();
            try
            {
                foreach (Control child in xmlRenderControl.Controls)
                {
                    if ("PreMeterReading".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        txtPreMeterReading = (TextBox)child;
                    }
                    else if ("PostMeterReading".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        txtPostMeterReading = (TextBox)child;
                    }
                    else if ("NetMeterReading".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        txtNetMeterReading = (TextBox)child;
                    }
                    else if ("Litres".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        txtLitres = (TextBox)child;
                    }
                    else if ("SignatureBy".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        txtSignatureBy = child as TextBox;
                    }
                    else if ("Capacity".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        txtCapacity = child as TextBox;
                    }
                    else if ("PreviousOdometerReading".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        txtPreviousOdometerReading = child as TextBox;
                    }
                    else if ("ValidationReason".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        txtValidationReason = child as TextBox;
                    }
                    else if ("ValidationReason_Label".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        txtValidationReason_Label = (Label)child;
                    }
                    else if ("OdometerReading".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        txtOdometerReading = child as TextBox;
                    }
                    else if ("DriverUserGuid".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        cboDriverUserGuid = child as AutoCompleteTextBox;
                    }
                    else if ("CustomerID".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        cboCustomerID = child as AutoCompleteTextBox;
                    }
                    else if ("VehicleCode".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        cboVehicleCode = child as BarcodeScannerComboBox;
                    }
                    else if ("VehicleRegNo".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        txtVehicleRegNo = child as TextBox;
                    }
                    else if ("FuelVendorCode".Equals(child.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        cboFuelVendor = child as ComboBox;
                    }
                }

                if (txtPreMeterReading != null)
                {
                    // Recalculates on every key release and again on leaving the box, both with
                    // vendorChanged false, so a pre-reading the user typed is not replaced by the
                    // looked-up value.
                    txtPreMeterReading.KeyUp += new KeyEventHandler(Txt_ValueChanged);
                    txtPreMeterReading.LostFocus += new EventHandler(txt_LostFocus);
                }

                if (txtPostMeterReading != null)
                {
                    txtPostMeterReading.KeyUp += new KeyEventHandler(Txt_ValueChanged);
                    txtPostMeterReading.LostFocus += new EventHandler(txt_LostFocus);
                }

                if (cboVehicleCode != null)
                {
                    // A vehicle pick fills capacity and previous odometer; a scan with no matching
                    // barcode goes to the enrolment handler.
                    cboVehicleCode.SelectedIndexChanged += new EventHandler(cboVehicleCode_SelectedIndexChanged);
                    cboVehicleCode.BarCodeNotFound += new EventHandler<ZenroLin.Mobile.Devices.Scanners.EventArgs<string>>(cboVehicleCode_BarCodeNotFound);
                }

                if (cboDriverUserGuid != null)
                {
                    cboDriverUserGuid.CleverFilter = true;
                    // Selected and LostFocus both update whether SignatureBy can be edited and
                    // what it holds.
                    cboDriverUserGuid.Selected += new EventHandler(cboDriverUserGuid_Selected);
                    cboDriverUserGuid.LostFocus += new EventHandler(cboDriverUserGuid_LostFocus);
                }

                {
                    // Preselects the customer from the most recent refuelling that has one, and
                    // marks the control changed so the value is saved even if the user never
                    // touches it.
                    if (cboCustomerID != null)
                    {
                        string lastCustomerID = DataAccess.ExecuteScalar<string>("select top (1) CustomerID from Refuelings where CustomerID is not null order by CreationDate desc");
                        if (!String.IsNullOrEmpty(lastCustomerID))
                        {
                            cboCustomerID.SelectByValue(lastCustomerID);
                            xmlRenderControl.AddChanged(cboCustomerID);
                        }
                    }
                }

                // A change of vendor reloads the starting meter reading from that vendor's
                // refuellings.
                if (cboFuelVendor != null)
                {
                    cboFuelVendor.SelectedIndexChanged += new EventHandler(cboFuelVendor_SelectedIndexChanged);
                }

                // With vendorChanged true, the pre-reading is filled from the highest earlier
                // post-reading before the user types anything.
                Calculate(true);

                // The handler ignores its arguments, so it is called directly here to set the
                // starting read-only state and value of SignatureBy.
                cboDriverUserGuid_Selected(this, null);

                // When the form has no vehicle list, the registration number comes from the
                // current user instead of a vehicle lookup.
                if (txtVehicleRegNo != null && cboVehicleCode == null)
                {
                    txtVehicleRegNo.Text = GlobalData.CurrentUser.VehicleRegNo;
                    xmlRenderControl.AddChanged(txtVehicleRegNo);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Passes true so the pre-reading is replaced by the value for the newly chosen vendor.
        /// </summary>
        private void cboFuelVendor_SelectedIndexChanged(object sender, EventArgs e)
        {
            Calculate(true);
        }

        /// <summary>
        /// The scanned text is split as a license string; if it yields both
        /// VehicleIdentificationNumber and RegNo, the vehicle barcode is looked up by registration,
        /// otherwise the raw scan is used as the barcode. A null lookup result falls through to the
        /// enrolment prompt.
        /// </summary>
        private void cboVehicleCode_BarCodeNotFound(object sender, ZenroLin.Mobile.Devices.Scanners.EventArgs<string> e)
        {
            var values = e.Value.SplitLicenseString();
            string barCode = e.Value;
            if (values.ContainsKey("VehicleIdentificationNumber") && values.ContainsKey("RegNo"))
            {
                barCode = DataAccess.ExecuteScalarParams<string>("select Barcode from Vehicles where VehicleRegNo = @VehicleRegNo",
                    new SqlCeParameter("VehicleRegNo", values["RegNo"]));
            }

            // The selection handler is called directly after a successful SelectByValue, so
            // capacity and previous odometer are filled for the found vehicle.
            if (!string.IsNullOrEmpty(barCode) && cboVehicleCode.SelectByValue(barCode))
            {
                cboVehicleCode_SelectedIndexChanged(this, e);
                xmlRenderControl.AddChanged(cboVehicleCode);
            }
            else
            {
                // The default button is No, so an accidental confirm does not start enrolment.
                if (ZenroLin.Mobile.Core.MessageBox.Show("Vehicle not found. Do you want to enroll this vehicle?", "Add Vehicle", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, (Form)UIOwner) == DialogResult.Yes)
                {
                    // Clears the dirty flag before Cancel so this entry is dropped without further
                    // prompts about unsaved changes.
                    xmlRenderControl.SetIsDirty(false);
                    UIOwner.Cancel();

                    // The new item's order index is one below this item's; if this item has
                    // OrderIndex 5, the template items are created with 4.
                    int index = DataAccess.ExecuteScalarParams<int>("SELECT OrderIndex - 1 FROM WorkItems WHERE WorkItemGuid = @WorkItemGuid",
                        new SqlCeParameter("WorkItemGuid", WorkItemGuid));

                    var workItemGuid = DataAccess.CreateWorkItemsFromTemplate(new Guid("6BD498EF-AB56-45AB-A6CF-C6A9EF75A799"), false, index, ParentWorkItemGuid).FirstOrDefault();

                    // Stores the whole scanned text as the Text1 property of the new item, which
                    // is then opened.
                    DataAccess.Insert("WorkItemProperties",
                        ZenroLinExtensionMethods.ToKeyValuePair("WorkItemPropertyGuid", Guid.NewGuid()),
                        ZenroLinExtensionMethods.ToKeyValuePair("WorkItemGuid", workItemGuid),
                        ZenroLinExtensionMethods.ToKeyValuePair("WorkItemPropertyName", "Text1"),
                        ZenroLinExtensionMethods.ToKeyValuePair("WorkItemPropertyValue", e.Value));

                    WIController.Current.OpenWorkItem(workItemGuid);
                }
            }
        }

        /// <summary>
        /// SignatureBy becomes editable only when the selected driver's value is the empty-GUID
        /// string; any other selection, or none, makes it read-only.
        /// </summary>
        private void cboDriverUserGuid_Selected(object sender, EventArgs e)
        {
            if (txtSignatureBy != null)
            {
                if (cboDriverUserGuid.SelectedItem != null && cboDriverUserGuid.SelectedItem.Value == Guid.Empty.ToString())
                {
                    txtSignatureBy.ReadOnly = false;
                }
                else
                {
                    txtSignatureBy.ReadOnly = true;
                }

                EnsureSignatureBy();
            }
        }

        private void txt_LostFocus(object sender, EventArgs e)
        {
            Calculate(false);
        }

        /// <summary>
        /// Reapplies the driver rules on leaving the box, covering text that was typed without a
        /// Selected event.
        /// </summary>
        private void cboDriverUserGuid_LostFocus(object sender, EventArgs e)
        {
            cboDriverUserGuid_Selected(sender, e);
        }

        /// <summary>
        /// Overwrites SignatureBy only when it is hidden or read-only, so a name the user typed
        /// into an editable box is kept. A driver whose value is the empty-GUID string is never
        /// copied.
        /// </summary>
        protected void EnsureSignatureBy()
        {
            if (txtSignatureBy != null && cboDriverUserGuid != null)
            {
                if (!txtSignatureBy.Visible || txtSignatureBy.ReadOnly)
                {
                    var driver = cboDriverUserGuid.SelectedItem;
                    if (driver != null && driver.Value != Guid.Empty.ToString())
                    {
                        txtSignatureBy.Text = driver.Display;
                        xmlRenderControl.AddChanged(txtSignatureBy);
                    }
                }
            }
        }

        /// <summary>
        /// Capacity comes from the vehicle's row, or empty text if there is none. The previous
        /// odometer comes from the newest refuelling for the same vehicle code, or "0" if there is
        /// none; only the odometer is marked changed.
        /// </summary>
        void cboVehicleCode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cboVehicleCode.SelectedComboBoxItem() != null)
            {
                if (txtCapacity != null)
                {
                    txtCapacity.Text = DataAccess.ExecuteScalarParams<string>("select Capacity from Vehicles where Barcode = @Barcode", new SqlCeParameter("Barcode", cboVehicleCode.SelectedComboBoxItem().Value)) ?? "";
                }

                if (txtPreviousOdometerReading != null)
                {
                    txtPreviousOdometerReading.Text = DataAccess.ExecuteScalarParams<string>("select top (1) OdometerReading from Refuelings where VehicleCode = @VehicleCode order by CreationDate desc", new SqlCeParameter("VehicleCode", cboVehicleCode.SelectedComboBoxItem().Value)) ?? "0";
                    xmlRenderControl.AddChanged(txtPreviousOdometerReading);
                }
            }
        }

        void Txt_ValueChanged(object sender, KeyEventArgs e)
        {
            Calculate(false);
        }

        /// <summary>
        /// Looks up the pre-reading when it is empty or a vendor list exists, but writes it only
        /// when vendorChanged is true. The net reading is then post minus pre, and it is copied to
        /// litres unless a visible Litres box holds the user's own value.
        /// </summary>
        protected void Calculate(bool vendorChanged)
        {
            try
            {
                if (txtPreMeterReading != null && txtPostMeterReading != null)
                {
                    if (string.IsNullOrEmpty(txtPreMeterReading.Text) || cboFuelVendor != null)
                    {
                        try
                        {
                            // Without a selected vendor, the query uses only rows whose vendor
                            // code is null or empty, so each vendor keeps its own meter sequence.
                            string query = " where FuelVendorCode is null or FuelVendorCode = ''";
                            List<SqlCeParameter> parameters = new List<SqlCeParameter>();
                            if (cboFuelVendor != null && cboFuelVendor.SelectedComboBoxItem() != null)
                            {
                                query = " where FuelVendorCode = @FuelVendorCode";
                                parameters.Add(new SqlCeParameter("FuelVendorCode", cboFuelVendor.SelectedComboBoxItem().Value));
                            }

                            // The highest post-reading seen becomes the next pre-reading; for
                            // earlier post-readings of 1200 and 1250.5 the pre-reading becomes
                            // 1250.5.
                            double? currentPreMeterReading = DataAccess.ExecuteScalarParams<double?>("select max(PostMeterReading) from Refuelings" + query, parameters.ToArray());

                            if (vendorChanged)
                            {
                                if (currentPreMeterReading.HasValue)
                                {
                                    txtPreMeterReading.Text = currentPreMeterReading.GetValueOrDefault().ToString();
                                }
                                else
                                { 
                                    // No earlier refuelling for this vendor clears the
                                    // pre-reading, leaving the user to type it.
                                    txtPreMeterReading.Text = "";
                                }
                            }
                            xmlRenderControl.AddChanged(txtPreMeterReading);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (!String.IsNullOrEmpty(txtPreMeterReading.Text) && !String.IsNullOrEmpty(txtPostMeterReading.Text))
                    {
                        // With pre 1250.5 and post 1300, the result is 49.5, shown as "49.50". The
                        // ##.00 format drops a leading zero, so 0.5 shows as ".50". Non-numeric
                        // text throws, and the outer handler takes it.
                        txtNetMeterReading.Text = (Convert.ToDouble(txtPostMeterReading.Text) - Convert.ToDouble(txtPreMeterReading.Text)).ToString("##.00");
                        xmlRenderControl.AddChanged(txtNetMeterReading);
                    }
                }

                if (txtNetMeterReading != null)
                {
                    xmlRenderControl.AddChanged(txtNetMeterReading);
                    if (txtLitres == null)
                    {
                        // Without a Litres control, the net value is written straight into the
                        // form's value set under the name Litres so it is still saved.
                        xmlRenderControl.Values["Litres"] = txtNetMeterReading.Text;
                        xmlRenderControl.AddChanged("Litres");
                    }
                    else if (!txtLitres.Visible)
                    {
                        txtLitres.Text = txtNetMeterReading.Text;
                        xmlRenderControl.AddChanged(txtLitres);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Runs the base checks first, then stops at the first failed rule and sets
        /// ValidationError. An unselected driver does not fail validation.
        /// </summary>
        public override bool IsValid()
        {
            bool result = base.IsValid();
            if (result)
            {
                if (txtNetMeterReading != null)
                {
                    if (String.IsNullOrEmpty(txtNetMeterReading.Text))
                    {
                        ValidationError = "Nett Meter Reading cannot be empty";
                        return false;
                    }
                    double value = Convert.ToDouble(txtNetMeterReading.Text);
                    if (value <= 0)
                    {
                        ValidationError = ((TagInfo)txtNetMeterReading.Tag).Title + " must be greater than 0";
                        return false;
                    }

                    if (txtCapacity != null && !String.IsNullOrEmpty(txtCapacity.Text))
                    {
                        // Allows 15% over the tank size: a capacity of 60 gives 69.00, so a net
                        // reading of 70 fails. A capacity of zero or less skips this check.
                        double capacity = Convert.ToDouble(txtCapacity.Text) * 1.15;
                        if (value > capacity && capacity > 0)
                        {
                            ValidationError = string.Format("{2} ({0}) exceeds capacity ({1})", txtNetMeterReading.Text, capacity.ToString("0.00"), ((TagInfo)txtNetMeterReading.Tag).Title);
                            return false;
                        }
                    }
                }

                // Runs before the remaining checks so SignatureBy reflects the current driver when
                // the entry is saved.
                this.EnsureSignatureBy();

                if (txtPreviousOdometerReading != null && txtOdometerReading != null)
                {
                    if (!String.IsNullOrEmpty(txtPreviousOdometerReading.Text) && !String.IsNullOrEmpty(txtOdometerReading.Text))
                    {
                        // Both odometer values must be whole numbers. Non-numeric or decimal text
                        // produces a validation message.
                        int previous;
                        int current;
                        try
                        {
                            previous = Convert.ToInt32(txtPreviousOdometerReading.Text);
                            current = Convert.ToInt32(txtOdometerReading.Text);
                        }
                        catch (FormatException)
                        {
                            ValidationError = "Odometer Reading must be a whole number";
                            return false;
                        }

                        // An odometer below the previous reading shows the reason box and its
                        // label. It passes only with a reason of at least five characters:
                        // previous 1000, current 950 and reason "reset" passes, while an empty
                        // reason fails. Equal readings pass.
                        if (current < previous)
                        {
                            if (txtValidationReason != null)
                            {
                                txtValidationReason.Visible = current < previous;
                                if (txtValidationReason_Label != null)
                                {
                                    txtValidationReason_Label.Visible = current < previous;
                                }
                            }

                            if (current < previous)
                            {
                                if (txtValidationReason == null || (txtValidationReason.Text ?? "").Length < 5)
                                {
                                    ValidationError = String.Format("Odometer Reading must be greater than previous ({0})", previous);
                                    if (txtValidationReason != null)
                                    {
                                        // The extra hint is added only when the form offers a
                                        // reason box to fill in.
                                        ValidationError += ". Or supply reason.";
                                    }
                                    return false;
                                }
                            }
                        }
                    }
                }

                // The vehicle and customer must each match an item in their lists, not just hold
                // typed text.
                if (cboVehicleCode != null)
                {
                    if (!cboVehicleCode.IsSelected())
                    {
                        ValidationError = "Please specify valid " + ((TagInfo)cboVehicleCode.Tag).Title;
                        return false;
                    }
                }

                if (cboCustomerID != null)
                {
                    if (!cboCustomerID.IsSelected())
                    { 
                        ValidationError = "Please specify valid " + ((TagInfo)cboCustomerID.Tag).Title;
                        return false;
                    }
                }

                if (cboDriverUserGuid != null)
                {
                    // Instead of failing, an unmatched driver is set to the empty-GUID entry and
                    // its text is copied into SignatureBy.
                    if (!cboDriverUserGuid.IsSelected())
                    {
                        cboDriverUserGuid.SelectByValue(Guid.Empty.ToString());
                        txtSignatureBy.Text = cboDriverUserGuid.Text;
                        xmlRenderControl.AddChanged(txtSignatureBy);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds nothing to the base work.
        /// </summary>
        protected override void DoWork()
        {
            base.DoWork();
        }

        /// <summary>
        /// Marks the vehicle changed and, when both vehicle controls exist, replaces the
        /// registration with the one stored for the selected barcode, or empty text if there is
        /// none. The registration is marked changed only when the lookup found one.
        /// </summary>
        public override void Save()
        {
            if (cboVehicleCode != null)
            {
                xmlRenderControl.AddChanged(cboVehicleCode);
            }

            if (txtVehicleRegNo != null && cboVehicleCode != null)
            {
                txtVehicleRegNo.Text = DataAccess.ExecuteScalarParams<string>("select VehicleRegNo from Vehicles where Barcode = @Barcode", new SqlCeParameter("Barcode", cboVehicleCode.SelectedComboBoxItem().Value)) ?? "";
                if (!string.IsNullOrEmpty(txtVehicleRegNo.Text))
                {
                    xmlRenderControl.AddChanged(txtVehicleRegNo);
                }
            }

            base.Save();

            // The repeat prompt defaults to Yes, and the new entry goes one place after this item,
            // from OrderIndex 5 to 6.
            if (PromptRepeat && ZenroLin.Mobile.Core.MessageBox.Show("Create new Refuel Entry?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
            {
                int index = DataAccess.ExecuteScalarParams<int>("SELECT OrderIndex + 1 FROM WorkItems WHERE WorkItemGuid = @WorkItemGuid", new SqlCeParameter("WorkItemGuid", WorkItemGuid));
                
                WIController.Current.OpenWorkItem(DataAccess.CreateWorkItemsFromTemplate(SharedConfig._RefuelingTemplateItemGuid, false, index, ParentWorkItemGuid).FirstOrDefault());
            }
            // Runs whether or not a new entry was opened, so this item is completed after any
            // repeat entry has been created.
            Complete();
        }
    }
}
