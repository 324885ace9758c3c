/*
 * Runs a form step in which the user scans a licence barcode into a scanner text box, and the
 * result is shown, checked and saved. BeforeDialog finds the controls in the rendered XML form by
 * name, wires the scanner events and can switch the scanner on. Scanner events then do one of two
 * things. A decoded DL or VL payload fills the key/value display and colours the instruction bar
 * by expiry. Otherwise Scanned splits long raw text into matching text boxes and picks a vehicle
 * in the combo box. Save writes the decoded values to the work item's table and stops the scanner,
 * and an accepted Reject also stops it.
 */
namespace ZenroLin.Mobile.WorkItems
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ZenroLin.Mobile.Core;
    using ZenroLin.Mobile.Devices.Scanners;
    using ZenroLin.Mobile.Style;
    using ZenroLin.Exceptions;
    using ZenroLin.Shared;
    using System.Windows.Forms;
    using System.Drawing;
    using ZenroLin.Mobile.Controls;
    using ZenroLin.Mobile.DecoderService.Types;
    #endregion

    public class ScanLicenseDiskBase : DynamicFormWorkItem
    {
        /// <summary>
        /// Instruction text from before the first scan, captured once so that a subclass can put it
        /// back.
        /// </summary>
        protected string originalInstruction;
        /// <summary>
        /// Filled only by Save, from the scanner box or the key/value display; Scanned works with
        /// its own local dictionary instead.
        /// </summary>
        protected Dictionary<string, object> decodedValues;
        protected BarcodeScannerTextBox txtLicenseDiskData;
        /// <summary>
        /// Starts false and is set only by the expiry check on a decoded DL or VL scan; every other
        /// scan leaves the previous value.
        /// </summary>
        protected bool licenseDiskValid;
        protected Control helpImage;
        protected ComboBox cboVehicleCode;
        protected KeyValueDisplay keyValueDisplay;
        protected System.Windows.Forms.StatusBar statusBar;

        public ScanLicenseDiskBase()
        {
            AutomaticallyStartScanning = true;
            // With this flag set, the scan handler calls Next after every scan event, whatever
            // DoNextOnValidLicense holds.
            DoNextOnAnyLicense = true;
        }

        /// <summary>
        /// Name of the form control that must be a BarcodeScannerTextBox; subclasses set it before
        /// BeforeDialog runs.
        /// </summary>
        protected virtual string LicenseDiskColumnName { get; set; }

        public bool AutomaticallyStartScanning { get; set; }
        public bool DoNextOnValidLicense { get; set; }
        public bool DoNextOnAnyLicense { get; set; }

        protected override void DoWork()
        {
            try {
                base.DoWork();
                // Processes any text already in the scanner box, through the same path as a
                // finished scan.
                this.Scanned();

            } catch (Exception ex) {
                ExceptionHandling.HandleException(ex);
            }
        }

        public override void BeforeDialog()
        {
            base.BeforeDialog();
            
            try {

                // Direct cast: a control of another type throws here, and the catch below then
                // skips all remaining setup; a null result only skips the scanner wiring.
                txtLicenseDiskData = (BarcodeScannerTextBox)xmlRenderControl.Controls.Find(LicenseDiskColumnName);

                if (txtLicenseDiskData != null) {

                    txtLicenseDiskData.StartScanning += new EventHandler(txtLicenseDiskData_StartScanning);
                    // EndScanning and LostFocus both call Scanned, so the same text can be
                    // processed more than once.
                    txtLicenseDiskData.EndScanning += new EventHandler(txtLicenseDiskData_EndScanning);
                    txtLicenseDiskData.LostFocus += new EventHandler(txtLicenseDiskData_LostFocus);
                    txtLicenseDiskData.ScannedWithBarcodeReadEventArgs += new EventHandler<BarcodeReadEventArgs>(txtLicenseDiskData_ScannedWithBarcodeReadEventArgs);
                    
                    if (AutomaticallyStartScanning) txtLicenseDiskData.SwitchScannerOn();
                    
                    txtLicenseDiskData.TryFocus();
                }

                keyValueDisplay = xmlRenderControl.Controls.Find("KeyValueDisplay") as KeyValueDisplay;
                if (keyValueDisplay != null) {

                    keyValueDisplay.AutoScroll = false;
                    keyValueDisplay.ShowEmptyFields = false;
                    keyValueDisplay.DisplayPosition = KeyValueDisplay.KeyDisplayPosition.Next;
                    keyValueDisplay.BackColor = Color.White;
                    keyValueDisplay.BackColorOdd = Color.Gainsboro;
                }

                helpImage = xmlRenderControl.Controls.Find("HelpImage");
                if (helpImage != null) {
                    // Centres the image horizontally: a 240-wide form and a 100-wide image give
                    // Left = (240 - 100) * 0.5 = 70.
                    helpImage.Left = (int)((xmlRenderControl.Width - helpImage.Width) * 0.5);
                }

                // May be null; Scanned then skips the vehicle selection, and IsValid skips the
                // either/or check.
                cboVehicleCode = xmlRenderControl.Controls.Find("VehicleCode") as ComboBox;

                this.setOriginalInstructionStyle();


                // Scrolls the form back to the top once the controls have been placed.
                xmlRenderControl.AutoScrollPosition = new Point(0, 0);

            } catch (Exception ex) {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Gives the instruction bar the default pale yellow info look; the subclass calls it again
        /// to undo the green or red result styling.
        /// </summary>
        protected virtual void setOriginalInstructionStyle()
        {
            UIOwner.InstructionForeColor = Color.Black;
            UIOwner.InstructionBackColor = "#FFFFCC".HexToColor();
            UIOwner.InstructionIcon = StyleManager.GetImage("ZenroLin.Mobile.Style.Icons.icoInfo-64.png", true);
            UIOwner.InstructionSetDefaultFont();
        }

        protected virtual void txtLicenseDiskData_ScannedWithBarcodeReadEventArgs(object sender, BarcodeReadEventArgs e)
        {
            // An ID scan only marks the field as changed and shows "ID ZA"; nothing is decoded,
            // and licenseDiskValid keeps its earlier value.
            if ("ID ZA".Equals(e.DocumentType)) {

                xmlRenderControl.AddChanged(txtLicenseDiskData);

                UIOwner.InstructionBackColor = Color.Green;
                UIOwner.InstructionForeColor = System.Drawing.Color.White;
                UIOwner.InstructionIcon = StyleManager.GetImage("ZenroLin.Mobile.Style.Icons.icoChecked-Green-64.png", true);
                UIOwner.Instruction = "ID ZA";
                UIOwner.InstructionSetBigFontAndBold();

            } else if ("DL ZA".Equals(e.DocumentType) || "VL ZA".Equals(e.DocumentType)) {

                // Nothing is shown or marked changed unless the display exists and the scanner
                // supplied a decoded payload; the Next check at the end still runs.
                if (keyValueDisplay != null && e.DecodedPayload != null)
                {
                    xmlRenderControl.AddChanged(txtLicenseDiskData);

                    // The payload is passed with an as-cast, so a payload that is not an
                    // OICredBase arrives as null alongside the raw bytes.
                    keyValueDisplay.PopulateWithData(e.DecodedPayload as OICredBase, e.BinaryPayload);
                    
                    if (helpImage != null) {

                        helpImage.Visible = false;
                        // Moves the display up into the space the hidden help image held.
                        keyValueDisplay.Top = helpImage.Top;
                    }

                    UIOwner.Instruction = "Scanned";

                    // Takes the first DocumentExpiryDate or ValidUntil item, matched without
                    // regard to case; with neither key, FirstOrDefault yields DateTime.MinValue,
                    // so the scan shows EXPIRED.
                    DateTime licenseValidUntil = keyValueDisplay.Items.Where(p => "DocumentExpiryDate".Equals(p.Key, StringComparison.InvariantCultureIgnoreCase) || "ValidUntil".Equals(p.Key, StringComparison.InvariantCultureIgnoreCase))
                                                                .Select(p => Convert.ToDateTime(p.Value)).FirstOrDefault();

                    UIOwner.InstructionForeColor = System.Drawing.Color.White;

                    // The comparison includes the time of day, so an expiry date with no time part
                    // counts as expired from the start of that day.
                    if (licenseValidUntil < DateTime.Now)
                    {
                        UIOwner.InstructionBackColor = Color.Red;
                        UIOwner.InstructionForeColor = System.Drawing.Color.White;
                        UIOwner.InstructionIcon = Mobile.Style.StyleManager.GetImage("ZenroLin.Mobile.Style.Icons.icoWarning-Red-64.png", true);
                        UIOwner.Instruction = "EXPIRED";
                        UIOwner.InstructionSetBigFontAndBold();
                        licenseDiskValid = false;
                    } else {

                        UIOwner.InstructionBackColor = Color.Green;
                        UIOwner.InstructionForeColor = System.Drawing.Color.White;
                        UIOwner.InstructionIcon = Mobile.Style.StyleManager.GetImage("ZenroLin.Mobile.Style.Icons.icoChecked-Green-64.png", true);
                        UIOwner.Instruction = "VALID";
                        UIOwner.InstructionSetBigFontAndBold();
                        licenseDiskValid = true;
                    }


                    // Both document types use 300 units, scaled by the form's vertical factor, so
                    // a factor of 2 gives 600; the form is then made 100 taller than the display.
                    keyValueDisplay.Height = Convert.ToInt32((("DL ZA".Equals(e.DocumentType) ? 300 : 300) * xmlRenderControl.GetYScaleFactor()));
                    xmlRenderControl.Height = keyValueDisplay.Height + 100;
                    xmlRenderControl.Refresh();
                }
            }

            // Runs for every document type, including ID scans and scans that had no payload.
            if ((DoNextOnValidLicense && licenseDiskValid) || DoNextOnAnyLicense) {
                UIOwner.Next();
            }
        }

        /// <summary>
        /// txtLicenseDiskData_StartScanning - Change instruction to display state.
        /// </summary>
        void txtLicenseDiskData_StartScanning(object sender, EventArgs e)
        {
            try {
                
                // Captured only once, so later scans don't overwrite it with the scanning prompt
                // set below.
                if (string.IsNullOrEmpty(originalInstruction)) {            
                    originalInstruction = UIOwner.Instruction;
                }
                
                UIOwner.InstructionBackColor = "#0099FF".HexToColor();
                UIOwner.InstructionForeColor = Color.White;
                UIOwner.Instruction = "Scanning.... Place the license close to the scanner and pulling away slowly until the scanner beeps.";
                UIOwner.InstructionIcon = Mobile.Style.StyleManager.GetImage("ZenroLin.Mobile.Style.Icons.icoBarcode-Blue-64.png", true);
                UIOwner.InstructionSetDefaultFont();

            } catch (Exception ex) {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// txtLicenseDiskData_LostFocus
        /// Scanned(); // decode the sacanned text.
        /// </summary>
        void txtLicenseDiskData_LostFocus(object sender, EventArgs e)
        {
            Scanned();
        }

        /// <summary>
        /// txtLicenseDiskData_EndScanning
        /// Scanned(); // decode the sacanned text.
        /// </summary>
        void txtLicenseDiskData_EndScanning(object sender, EventArgs e)
        {
            Scanned();
        }

        /// <summary>
        /// Fills the form from the scanner text, then picks a vehicle in the combo box. The pick
        /// uses the decoded registration number when there is one, and otherwise the whole text as
        /// the combo value.
        /// </summary>
        protected virtual void Scanned()
        {
            try {
                try {

                    if (txtLicenseDiskData != null && !string.IsNullOrEmpty(txtLicenseDiskData.Text)) {

                        string vehRegNo = "";

                        // Scanned.....
                        if (txtLicenseDiskData.Text.Length > 50 && txtLicenseDiskData.DecodedValues == null) {

                            // Reached only for text over 50 characters that the scanner box did
                            // not decode itself; each key that names a TextBox on the form fills
                            // that box.
                            Dictionary<string, string> decodedValues = txtLicenseDiskData.Text.SplitLicenseString();

                            if (xmlRenderControl != null) {
                                foreach (KeyValuePair<string, string> kvp in decodedValues) {

                                    TextBox textBox = xmlRenderControl.Controls.Find(kvp.Key) as TextBox;

                                    if (textBox != null) {
                                        textBox.Text = kvp.Value;

                                        xmlRenderControl.AddChanged(textBox);
                                    }
                                }
                            }

                            // Without a RegNo key, vehRegNo stays empty, which sends the combo
                            // branch below to the raw-text match.
                            if (decodedValues.ContainsKey("RegNo"))
                                vehRegNo = decodedValues["RegNo"];
                        }

                        if (cboVehicleCode != null) {

                            if (string.IsNullOrEmpty(vehRegNo)) {
                                // Shorter or undecoded text is tried directly as a combo value. On
                                // a match, both controls are marked changed and the method
                                // returns, and the finally block still runs.
                                if (cboVehicleCode.SelectByValue(txtLicenseDiskData.Text)) {
                                    xmlRenderControl.AddChanged(txtLicenseDiskData);
                                    xmlRenderControl.AddChanged(cboVehicleCode);
                                    return;
                                }

                            } else {
                            
                                string barcode = "";

                                // use the barcode....
                                barcode = DataAccess.ExecuteScalar<string>(@"select Barcode from Vehicles where VehicleRegNo = '{0}'", vehRegNo.Replace("'", "''"));
                                // Looks up the vehicle's barcode by registration number, with
                                // single quotes doubled. The barcode is selected only when the
                                // query returns one and the combo holds it.
                                if (!string.IsNullOrEmpty(barcode) && cboVehicleCode.SelectByValue(barcode)) {
                                    xmlRenderControl.AddChanged(cboVehicleCode);
                                }
                            }
                        }

                    } // end if not null.....        

                } catch (Exception ex) {
                    ExceptionHandling.HandleException(ex);
                }
            } finally {

                // Runs after an early return or a handled exception too, so non-empty text is
                // marked changed whenever the box and the form exist.
                if (this.txtLicenseDiskData != null && this.xmlRenderControl != null && !string.IsNullOrEmpty(txtLicenseDiskData.Text))
                    this.xmlRenderControl.AddChanged(this.txtLicenseDiskData);
            }
        }

        public override void Delete()
        {
            // do nothing on base.......
        }

        public override bool IsValid()
        {
            // Without both controls the either/or rule can't apply, so validation falls to the
            // base class.
            if (cboVehicleCode == null || this.txtLicenseDiskData == null)
                return base.IsValid();


            if (string.IsNullOrEmpty(txtLicenseDiskData.Text) && cboVehicleCode.SelectedComboBoxItem() == null) {
                ValidationError = "Either scan a Vehilce License Disc or Select a Vehicle";
                return false;
            }

            // Once the rule passes, base validation is not consulted.
            return true;
        }

        public override void Save()
        {
            try {

                // Values decoded by the scanner box take priority over those read back from the
                // key/value display.
                if (txtLicenseDiskData != null && txtLicenseDiskData.DecodedValues != null) {
                    this.decodedValues = txtLicenseDiskData.DecodedValues;

                } else if (keyValueDisplay != null) {
                    this.decodedValues = keyValueDisplay.GetDecodedValues();
                }

                if (this.decodedValues != null && decodedValues.Count > 0) {

                    // Maps the Vehicle_ prefixed keys onto shorter names before the row is
                    // written, so Vehicle_Registration becomes RegNo.
                    decodedValues.RenameKeys(new KeyValuePair<string, string>("Vehicle_Registration", "RegNo"),
                                             new KeyValuePair<string, string>("Vehicle_Registernumber", "Registernumber"),
                                             new KeyValuePair<string, string>("Vehicle_Description", "VehicleDescription"),
                                             new KeyValuePair<string, string>("Vehicle_Make", "Make"),
                                             new KeyValuePair<string, string>("Vehicle_Model", "Model"),
                                             new KeyValuePair<string, string>("Vehicle_Colour", "Colour"),
                                             new KeyValuePair<string, string>("Vehicle_EngineNum", "EngineNum"));

                    DataAccess.SaveWorkItemData(this.PersistanceGuid, this.TableName, this.decodedValues, "ClassName", "DecodingTime", "DocumentType", "RawDataIndex");
                }

                // The raw scanner text becomes the work item's Data only when no DataField is set.
                if (txtLicenseDiskData != null && string.IsNullOrEmpty(DataField)) {
                    Data = txtLicenseDiskData.Text;
                }

                // The scanner is stopped only after the base save, and the connection is flushed
                // last.
                base.Save();
                TerminateScanning(); // kill the scanner....
                DataAccess.FlushConnection();

            } catch (Exception ex) {
                ExceptionHandling.HandleException(ex);
            }
        }

        public override bool Reject(bool confirm)
        {
            // The scanner keeps running when the base returns false.
            bool willReject = base.Reject(confirm);

            if (willReject == true) {
                TerminateScanning(); // kill the scanner....
            }

            return willReject;
        }

        protected void TerminateScanning()
        {
            // Does nothing when the scanner box was not found on the form.
            if(txtLicenseDiskData != null) {
                txtLicenseDiskData.TerminateScanning();
            }
        }
    }
}
