/*
 * Sets up the licence step for vehicle licence discs stored in the LicenseDisks table. It adds
 * optional checks that tell a trailer disc from a vehicle disc by the engine number. It also
 * refuses driving licence and ID scans before they reach the base handler.
 */
namespace ZenroLin.Mobile.WorkItems
{
    #region Using Directives
    using System;
    using System.Windows.Forms;
    using ZenroLin.Mobile.Core;
    using ZenroLin.Shared.Enums;

    #endregion

    [WorkItemType(enumWorkItemTypes.ScanLicenseDisk)]
    public class ScanLicenseDiskWorkItem : ScanLicenseDiskBase
    {
        public ScanLicenseDiskWorkItem()
        {
            XmlForm = @"ZenroLin.Mobile.WorkItems.ScanLicenseDisk.VehicleLicenseDisk.xml";
            LicenseDiskColumnName = "LicenseDiskData";
            TableName = "LicenseDisks";
            SelfPersist = true;
            // The base constructor has already set DoNextOnAnyLicense, so scans still advance
            // whether or not the disc is valid.
            DoNextOnValidLicense = true;
        }

        public bool ValidateTrailer { get; set; }

        public bool ValidateEngineNum { get; set; }

        public override bool IsValid()
        {
            // Trailer mode fails when the engine number has more than one non-blank character,
            // such as "AB12"; a missing key or a null value passes.
            if(this.ValidateTrailer && keyValueDisplay != null) {
                
                // Display a trailer error message if a driving license is scanned...
                var dValues = keyValueDisplay.GetDecodedValues();

                if(dValues.ContainsKey("Vehicle_EngineNum") && dValues["Vehicle_EngineNum"] != null) {
                    
                    string engineNum = dValues["Vehicle_EngineNum"].ToString() ?? "";

                    if (engineNum.Trim().Length > 1) {
                        this.ValidationError = "It seems that you have not scanned a Trailer, if the trailer is not present reject from the left menu.";
                        return false;
                    }
                }
            }

            if(this.ValidateEngineNum && keyValueDisplay != null) {

                var dValues = keyValueDisplay.GetDecodedValues();

                // Unlike the trailer check, a null value is treated as an empty engine number here.
                if(dValues.ContainsKey("Vehicle_EngineNum")) {

                    string engineNum = (dValues["Vehicle_EngineNum"] ?? "").ToString();

                    // Vehicle mode fails when the engine number has at most one character after
                    // trimming, such as "-" or ""; a missing key passes.
                    if (engineNum.Trim().Length <= 1) {
                        this.ValidationError = "It seems that you didn't scan a vehicle, but a trailer.";
                        return false;
                    }
                }
            }

            // Both checks run when both flags are set, and the base either/or rule runs last.
            return base.IsValid();
        }
        
        protected override void txtLicenseDiskData_ScannedWithBarcodeReadEventArgs(object sender, Devices.Scanners.BarcodeReadEventArgs e)
        {
            // The early return below skips the base handler, including its call to Next, so the
            // user stays on this step to scan again.
            if ("DL ZA".Equals(e.DocumentType) || "ID ZA".Equals(e.DocumentType)) {

                string msg = "It seems that you did not scan a vehicle license disc, but a drivers license or ID instead.";
               Core.MessageBox.Show((Form)UIOwner, msg, "Incorrect Scan", MessageBoxIcon.Warning);

                // (cont) Reset and restart the scanner.
                this.txtLicenseDiskData.Text = "";
                this.txtLicenseDiskData.SwitchScannerOn();

                // (cont)  Reapply the original ui decoration.
                this.UIOwner.Instruction = originalInstruction;
                setOriginalInstructionStyle();

                return;
            }

            base.txtLicenseDiskData_ScannedWithBarcodeReadEventArgs(sender, e);
        }
    }
}
