/*
 * Defines an add-vehicle work item built on the license-disk scan work item, whose form holds the
 * scanned disk data in Text1 and a vehicle registration number. Before the dialog it finds both
 * text boxes, loads Text1 into its box and runs Scanned to copy Text1 into an empty registration
 * box. On save, values for the Vehicles table are inserted as a new vehicle row with a generated
 * key, an active flag, the creation time and a barcode equal to the registration number. Other
 * tables use the base saving, and Save then completes the item.
 */
using System;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Controls.Xml;
using System.Windows.Forms;
using ZenroLin.Mobile.WorkItems;
using ZenroLin.Shared.Enums;
using System.Data;
using System.Data.SqlServerCe;
using ZenroLin.Exceptions;
using System.Collections.Generic;
using System.Linq;

namespace ZenroLin.Mobile.WorkItems
{

    [WorkItemType(enumWorkItemTypes.AddVehicle)]
    public class AddVehicleWorkItem : ScanLicenseDiskWorkItem
    {
        public AddVehicleWorkItem()
        {
            TableName = "WorkitemValues";
            SelfPersist = true;
            // Scanned disk data is stored in the Text1 column, which is also the form control name
            // BeforeDialog looks for.
            LicenseDiskColumnName = "Text1";
            XmlForm = "ZenroLin.Mobile.WorkItems.Vehicle.Add.xml";
        }

        public string Text1 { get; set; }
        TextBox txtVehicleRegNo { get; set; }
        TextBox txtText1 { get; set; }

        public override void BeforeDialog()
        {
            base.BeforeDialog();
            if (!string.IsNullOrEmpty("Text1"))
            {
                try
                {

                    foreach (Control c in xmlRenderControl.Controls)
                    {
                        if ("Text1".Equals(c.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            // A hard cast: a Text1 control that is not a TextBox throws
                            // InvalidCastException, which the catch below passes to
                            // HandleException, ending the search.
                            txtText1 = (TextBox)c;
                            txtText1.Text = this.Text1;
                            // AddChanged is called after the prefill so the render control tracks
                            // the box among its changed controls.
                            xmlRenderControl.AddChanged(txtText1);
                        }
                        else if ("VehicleRegNo".Equals(c.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            txtVehicleRegNo = c as TextBox;
                        }
                    }
                    // Scanned dereferences txtVehicleRegNo, so it is run here only once both boxes
                    // were found.
                    if (txtText1 != null && txtVehicleRegNo != null)
                    {
                        Scanned(); //pre-populate with the orig reading where we could.
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandling.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Example: with Text1 "X" and an empty registration box, the box becomes "X" and is marked
        /// changed; a box that already holds a value is left alone.
        /// </summary>
        protected override void Scanned()
        {
            base.Scanned();
            //this should only happen if we havent scanned the vehicleregnumber
            if (string.IsNullOrEmpty(txtVehicleRegNo.Text) && !string.IsNullOrEmpty(Text1))
            {
                txtVehicleRegNo.Text = Text1;
                xmlRenderControl.AddChanged(txtVehicleRegNo);
            }
        }

        protected override string GetSelectStatement(XmlRenderControl rc, string tableName, string[] columns)
        {
            // Returns an empty string for the Vehicles table instead of the base statement; every
            // other table uses the base.
            if (tableName.Equals("Vehicles", StringComparison.CurrentCultureIgnoreCase))
            {
                return string.Empty;
            }
            return base.GetSelectStatement(rc, tableName, columns);
        }

        protected override void SaveWorkItemData(KeyValuePair<String, List<String>> table, Dictionary<string, object> changedValues)
        {
            if (table.Key.Equals("Vehicles", StringComparison.CurrentCultureIgnoreCase))
            {
                var listOfTableValues = new List<KeyValuePair<string, object>>();
                // Keeps only the changed values whose names are columns listed for this table,
                // e.g. changed {VehicleRegNo, Text1, Colour} with columns [VehicleRegNo, Colour]
                // keeps VehicleRegNo and Colour.
                listOfTableValues.AddRange(changedValues.Where(kv => table.Value.Contains(kv.Key)).ToDictionary(v => v.Key, v => v.Value));
                //now add the rest
                listOfTableValues.Add(new KeyValuePair<string, object>("VehicleGuid", Guid.NewGuid()));
                listOfTableValues.Add(new KeyValuePair<string, object>("Active", true));
                listOfTableValues.Add(new KeyValuePair<string, object>("CreationDate", DateTime.Now));
                //barcode should be the same at VehicleRegNo
                listOfTableValues.Add(new KeyValuePair<string, object>("Barcode", changedValues["VehicleRegNo"]));
                DataAccess.Insert(listOfTableValues, "Vehicles");
            }
            else
            {
                base.SaveWorkItemData(table, changedValues);
            }
        }

        public override void Save()
        {
            // Complete runs only after base.Save returns, so an exception while saving leaves the
            // item not completed.
            base.Save();
            Complete();
        }
    }
}
