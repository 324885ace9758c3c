/*
 * Records a checkpoint scan by checking a scanned barcode against a barcode-to-checkpoint-ID map
 * read from the database. A valid match fills the CheckpointID field and can advance the form.
 * GetXMLDocument first picks the form and the checkpoint query from the system type, and
 * BeforeDialog wires the scanner and loads the map. The scan handler fills or clears the fields,
 * and IsValid refuses an empty checkpoint ID. Save stores the barcode as Data, with a new guid per
 * scanned row.
 */
using System;
using System.Collections.Generic;
using ZenroLin.Mobile.Core;
using System.Windows.Forms;
using ZenroLin.Mobile.Controls;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Devices.Scanners;
using System.Xml;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemTypeAttribute(enumWorkItemTypes.ScanCheckPoint)]
    public class ScanCheckPointWorkItem : SelfPersistableDynamicFormWorkItem
    {
        const string c_xmlForm = "ZenroLin.Mobile.WorkItems.ScanCheckPoint.ScanCheckPointWorkItem.xml";
        const string c_xmlFormUnAvailable = "ZenroLin.Mobile.WorkItems.ScanCheckPoint.ScanCheckPointWorkItem_UnAvailable.xml";

        public const string CheckPointTableName = "CheckPoints";

        public string CheckPointsSelectSQL { get; set; }

        /// <summary>
        /// Both default to true: a valid scan moves straight to the next step, and the scanner is
        /// switched on at start and after each rejected scan.
        /// </summary>
        public bool DoNextOnCheckpointScanned { get; set; }
        public bool AutomaticallyStartScanning { get; set; }
        public bool IsCustomerCheckPoint { get; set; }
        public ScanCheckPointWorkItem()
            : base()
        {
            this.TableName = "ScannedCheckPoints";
            this.XmlForm = c_xmlForm;
            this.CheckPointsSelectSQL = "SELECT [Barcode],[CheckpointID], [CheckpointName] FROM CheckPoints";

            this.DoNextOnCheckpointScanned = true;
            this.AutomaticallyStartScanning = true;
        }


        protected override XmlDocument GetXMLDocument()
        {
            // For LineHaul, the unavailable form and a query restricted to one fixed barcode are
            // used, but only where the defaults are still in place, so configured values are kept.
            // For Stop, the query is always replaced with one matching barcodes that start with 0,
            // overriding any configured query.
            if (this.WorkItemSystemType == enumWorkItemSystemTypes.LineHaul)
            {
                if (this.XmlForm == c_xmlForm)
                    this.XmlForm = c_xmlFormUnAvailable;
                if (this.CheckPointsSelectSQL == "SELECT [Barcode],[CheckpointID], [CheckpointName] FROM CheckPoints")
                    this.CheckPointsSelectSQL = "SELECT [Barcode],[CheckpointID], [CheckpointName] FROM CheckPoints where [Barcode] = '--ENDOD'";
            }
            else if (this.WorkItemSystemType == enumWorkItemSystemTypes.Stop)
            {
                this.CheckPointsSelectSQL = "SELECT [Barcode],[CheckpointID], [CheckpointName] FROM CheckPoints where [Barcode] like '0%'";
            }

            return base.GetXMLDocument();
        }

        protected Control helpImage;

        protected BarcodeScannerTextBox txtBarcode;
        protected TextBox txtCheckpointID;
        protected Dictionary<string, int> barcodes;

        public override void BeforeDialog()
        {
            try
            {
                // When the hour-of-day check fails, the form is flagged to exit to the list, the
                // item is cancelled and the form closed. Returning early skips base.BeforeDialog
                // and all scanner setup.
                if (!this.MinimumHourOfDayIsValid())
                {
                    WorkItemForm form = this.UIOwner as WorkItemForm;
                    MessageBox.Show(form, this.ValidationError, this.Name, 60);
                    Alert.StopActiveAlert();
                    form.ExitToList = true;
                    base.Cancel = true;
                    form.CloseForm();
                    return;
                }
                base.BeforeDialog();

                txtBarcode = this.xmlRenderControl.Controls.Find("Barcode") as BarcodeScannerTextBox;
                txtCheckpointID = this.xmlRenderControl.Controls.Find("CheckpointID") as TextBox;

                if (txtBarcode != null)
                {
                    // The map is loaded only when a barcode box exists, and before the scan
                    // handler is attached, so the handler's lookups find it populated.
                    loadBarcodes();
                    txtBarcode.ScannedWithBarcodeReadEventArgs += new EventHandler<BarcodeReadEventArgs>(txtBarcode_ScannedWithBarcodeReadEventArgs);
                    if (AutomaticallyStartScanning)
                        txtBarcode.SwitchScannerOn();
                }

                helpImage = this.xmlRenderControl.Controls.Find("HelpImage");
                if (helpImage != null)
                {
                    // Centres the help image horizontally; a 240-wide render control and a
                    // 100-wide image give Left 70.
                    helpImage.Left = (int)((xmlRenderControl.Width - helpImage.Width) * 0.5);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        protected virtual void loadBarcodes()
        {
            // The map is loaded once and cached, so later changes to CheckPointsSelectSQL do not
            // reload it. Column 0 is the barcode key and column 1 the checkpoint ID; a duplicate
            // barcode keeps the ID of the last row read.
            if (barcodes == null)
            {
                barcodes = new Dictionary<string, int>();
                List<object[]> dbBarcodes = DataAccess.ExecuteObjectArrayList(this.CheckPointsSelectSQL);
                dbBarcodes.ForEach(p =>
                {
                    barcodes[p[0].ToString()] = Convert.ToInt32(p[1]);
                });
            }
        }

        protected virtual void txtBarcode_ScannedWithBarcodeReadEventArgs(object sender, BarcodeReadEventArgs e)
        {
            try
            {
                // The scanned text replaces the box only when it is a known barcode. The check
                // below then uses the box text, so text already in the box is validated the same
                // way.
                if (barcodes.ContainsKey(e.Text) && txtBarcode.Text != e.Text)
                    txtBarcode.Text = e.Text;

                if (barcodes.ContainsKey(txtBarcode.Text))
                {
                    txtCheckpointID.Text = barcodes[txtBarcode.Text].ToString();
                    if (DoNextOnCheckpointScanned)
                        this.UIOwner.Next();
                }
                else
                {
                    // An unknown barcode clears both fields. When auto-scanning, the scanner is
                    // then restarted by terminating the current scan and switching it on again.
                    txtCheckpointID.Text = "";
                    MessageBox.Show(UIOwner as Form, txtBarcode.Text + " not valid for " + this.Name, "Invalid Checkpoint", 30);
                    txtBarcode.Text = "";
                    if (AutomaticallyStartScanning)
                    {
                        txtBarcode.TerminateScanning();
                        txtBarcode.SwitchScannerOn();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        public override bool IsValid()
        {
            bool result = base.IsValid();
            // The extra check applies only on top of a passing base result and only when the
            // CheckpointID field exists. An empty ID fails validation and the scanner is switched
            // back on for another try.
            if (result && txtCheckpointID != null && String.IsNullOrEmpty(txtCheckpointID.Text))
            {
                this.ValidationError = "Checkpoint not valid.";
                if (AutomaticallyStartScanning)
                    txtBarcode.SwitchScannerOn();
                return false;
            }
            return result;
        }

        public override void Save()
        {
            if (txtBarcode != null)
                this.Data = txtBarcode.Text;

            base.Save();
        }

        protected override void SaveWorkItemData(KeyValuePair<string, List<string>> table, Dictionary<string, object> changedValues)
        {
            // Each save that changes the checkpoint ID gets a new ScannedCheckPointGuid, so every
            // scan is stored under its own key.
            if (table.Key == "ScannedCheckPoints" && changedValues.ContainsKey("CheckPointID"))
                changedValues["ScannedCheckPointGuid"] = Guid.NewGuid();

            base.SaveWorkItemData(table, changedValues);
        }
    }
}
