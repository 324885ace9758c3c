using System;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static ZenroLin.Tests.WorkItemRunner;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Tests
{
    // Form work items done as a driver does them: the values the screen asks for, from the seed
    // data, typed in; boxes ticked, buttons tapped, the scanner, imager and camera fed through
    // their stand-ins; then Next.
    public class WorkItemFormsTests
    {
        // The action on each screen of the item, then Next (a supervisor's PIN box gets the PIN).
        // A turn that comes while Next waits on a dialog of its own is let go.
        private static Func<Form, bool> Do(Action<Form> onScreen, string pin = null)
        {
            bool busy = false;
            return form =>
            {
                if (form is SupervisorAuthorization)
                {
                    WorkItemRunner.Find<BarcodeScannerTextBox>(form).Text = pin;
                    WorkItemRunner.Find<Button>(form, "btnOk").PerformClick();
                    return true;
                }
                if (busy) return false;
                busy = true;
                onScreen(form);
                (form as IWorkItemForm)?.Next();
                busy = false;
                return true;
            };
        }

        // Types the text into the box as keys do: the text, then a key released.
        private static void Type(Form form, string name, string text)
        {
            Control box = WorkItemRunner.Find<Control>(form, name);
            box.Focus();
            box.Text = text;
            typeof(Control).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.End) });
        }

        // A tap on the control: a check box toggles (and, under Mono, only a tap raises its
        // CheckStateChanged, which the form's change tracking listens to).
        private static void Tap(Form form, string name) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(WorkItemRunner.Find<Control>(form, name), new object[] { EventArgs.Empty });

        // Picks the entry with the value from the list.
        private static void Pick(Form form, string name, string value) =>
            Assert.True(WorkItemRunner.Find<ComboBox>(form, name).SelectByValue(value), name + ": no " + value);

        // One step per turn on the same screen, each followed by Next.
        private static Func<Form, bool> Steps(params Action<Form>[] steps)
        {
            int done = 0;
            return form =>
            {
                steps[done++](form);
                ((IWorkItemForm)form).Next();
                return done == steps.Length;
            };
        }

        // Runs with the stand-in's input variable naming an empty file, the same one each time:
        // a device keeps reading the file it first opened.
        private static T With<T>(string variable, Func<T> run)
        {
            string file = Path.Combine(Path.GetTempPath(), "zenrolin-" + variable.ToLowerInvariant());
            File.WriteAllText(file, "");
            Environment.SetEnvironmentVariable(variable, file);
            try { return run(); }
            finally { Environment.SetEnvironmentVariable(variable, null); }
        }

        // What the scanner reads or the imager takes (a picture's path): a line of its input file.
        private static void Feed(string variable, string line) =>
            File.AppendAllText(Environment.GetEnvironmentVariable(variable), line + "\n");

        // Feeds the line at the screen's first turn, waits until the screen has what was read, then Next.
        private static Func<Form, bool> FeedThenNext(string variable, string line, Func<Form, bool> read)
        {
            bool fed = false;
            return form =>
            {
                if (!fed) { Feed(variable, line); fed = true; }
                if (!read(form)) return false;
                ((IWorkItemForm)form).Next();
                return true;
            };
        }

        // A picture file, as the camera or the imager gives.
        private static string Picture()
        {
            string file = Path.Combine(Path.GetTempPath(), "wif-" + Guid.NewGuid().ToString("N") + ".png");
            using (var bitmap = new Bitmap(64, 48))
            {
                using (Graphics g = Graphics.FromImage(bitmap)) g.FillRectangle(Brushes.SteelBlue, 8, 8, 48, 32);
                bitmap.Save(file, ImageFormat.Png);
            }
            return file;
        }

        [Fact]
        public void GenericConfirmationIsTickedAndConfirmed()
        {
            var r = WorkItemRunner.Run(Item(96), Do(f => Tap(f, "Bit1")));
            r.AssertCompleted("WorkItemValues");
        }

        [Fact]
        public void ReturnSecurityCheckPointCountsWhatIsLeftOnTheVehicle()
        {
            // nothing collected or delivered yet on the trip: no cylinders come back
            var r = WorkItemRunner.Run(Item(54), Do(f => Type(f, "ReturnSecurityParcelLoadCount", "0")));
            r.AssertCompleted("Routes");
        }

        [Fact]
        public void ScanCheckPointTakesTheScannedDepotGate()
        {
            var r = With("ZENROLIN_SCANNER_INPUT", () => WorkItemRunner.Run(Item(98), f => { Feed("ZENROLIN_SCANNER_INPUT", "0001"); return true; }));
            r.AssertCompleted("ScannedCheckPoints");
        }

        [Fact]
        public void TankLevelsNetIsWorkedOutFromTheMeterReadings()
        {
            TestHost.YesNoAnswer = DialogResult.No; // More Tanks?
            try
            {
                var r = WorkItemRunner.Run(Item(34), Do(f => { Type(f, "TankNumber", "T1"); Type(f, "PreDeliveryMeterReading", "1000"); Type(f, "PostDeliveryMeterReading", "1250.5"); }));
                r.AssertCompleted("TankLevels");
            }
            finally { TestHost.YesNoAnswer = DialogResult.Yes; }
        }

        [Fact]
        public void RefuelingTakesTheMeterAndOdometerReadings()
        {
            TestHost.YesNoAnswer = DialogResult.No; // Create new Refuel Entry?
            try
            {
                var r = WorkItemRunner.Run(Item(12), Do(f => { Pick(f, "VehicleCode", "V001"); Pick(f, "FuelVendorCode", "ENGEN"); Type(f, "PreMeterReading", "5000"); Type(f, "PostMeterReading", "5080"); Type(f, "OdometerReading", "120500"); }));
                r.AssertCompleted("Refuelings");
            }
            finally { TestHost.YesNoAnswer = DialogResult.Yes; }
        }

        [Fact]
        public void VehicleRegistrationValidationKeepsTheScheduledVehicle()
        {
            var r = WorkItemRunner.Run(Item(20), Do(f => Assert.Equal("CA 123-456", WorkItemRunner.Find<TextBox>(f, "VehicleRegNo").Text)));
            r.AssertCompleted("OdometerReadings");
        }

        [Fact]
        public void HotSwapLoginTakesAnotherDriversLogin()
        {
            try
            {
                var r = WorkItemRunner.Run(Item(140), Do(f => { Type(f, "Varchar1", "driver2"); Type(f, "password", "pass2"); }));
                r.AssertCompleted("WorkItemValues");
            }
            finally { DataAccess.Login("driver1", "pass1"); DataAccess.PopulateCurrentUser(); }
        }

        [Fact]
        public void TakePhotoTakesTheProofOfDeliveryPhoto()
        {
            string picture = Picture();
            Environment.SetEnvironmentVariable("ZENROLIN_CAMERA_IMAGE", picture);
            try
            {
                var r = WorkItemRunner.Run(Item(7), Do(f => WorkItemRunner.Find<Button>(f, "btnTakePhoto").PerformClick()));
                r.AssertCompleted("Photos");
            }
            finally { Environment.SetEnvironmentVariable("ZENROLIN_CAMERA_IMAGE", null); File.Delete(picture); }
        }

        [Fact]
        public void CODAtDeliveryTakesWhatTheCollectionLeftOutstanding()
        {
            // R 300 of the R 500 COD was taken when the vehicle was collected (RA-0001)
            TestHost.ServerStore("UPDATE VehicleRecoveries SET CODAmountAtCollection = @p0 WHERE VehicleRecoveryID = @p1", 300, "VR-0001");
            try
            {
                // the member pays R 150 of the R 200 left: the shortage needs a reason
                string outstanding = null;
                var r = WorkItemRunner.Run(Item(72), Steps(f => { outstanding = WorkItemRunner.Find<TextBox>(f, "CODAmountAtDelivery").Text; Type(f, "CODAmountAtDelivery", "150"); },
                    f => Type(f, "CODShortageReason", "Member pays the rest by EFT")));
                Assert.Equal("200", outstanding);
                r.AssertCompleted("VehicleRecoveries");
            }
            finally { TestHost.ServerStore("UPDATE VehicleRecoveries SET CODAmountAtCollection = @p0 WHERE VehicleRecoveryID = @p1", null, "VR-0001"); }
        }

        [Fact]
        public void AddVehicleEnrolsTheVehicleFromItsLicenceDisc()
        {
            // the disc of a vehicle the depot does not know yet: the scan fills the registration and moves on
            const string disc = "%MVL1CC24%0154%4024T09F%1%4024046VVWXX%CA 555-001%VWV123X%Hatch back / Luikrug%VOLKSWAGEN%POLO%White / Wit%WVWZZZ6RZJY123456%CJZ123456%2027-03-31%";
            var r = With("ZENROLIN_SCANNER_INPUT", () => WorkItemRunner.Run(Item(99), f => { Feed("ZENROLIN_SCANNER_INPUT", disc); return true; }));
            r.AssertCompleted("Vehicles");
            Assert.Equal("CA 555-001", DataAccess.ExecuteScalarParams<string>("SELECT Barcode FROM Vehicles WHERE VehicleRegNo = @VehicleRegNo", new SqlCeParameter("VehicleRegNo", "CA 555-001")));
        }

        [Fact]
        public void AccessControlTakesThePinTheGateIssued()
        {
            // the case the gate opened for the delivery at Harbour Pharmacy, with its PIN
            string caseId = DateTime.UtcNow.ToString("yyyyMMdd") + "-90-48213";
            TestHost.ServerStore("DELETE FROM __Cases WHERE CaseID = @p0", caseId);
            TestHost.ServerStore("INSERT INTO __Cases VALUES (@p0, @p1, @p2, @p3, @p4, @p2, @p5, @p6, @p7, @p8)",
                caseId, 90, "C003", "+27215550133", "Back gate", "Approved", "Phone-Auth", "super1", DateTime.UtcNow);
            try
            {
                // a valid PIN moves on by itself
                var r = WorkItemRunner.Run(Item(43), f => { Type(f, "ServiceCode", "48213"); return true; });
                r.AssertCompleted("CustomerVisits");
                Assert.Equal("Redeemed", TestHost.ServerStore("SELECT StatusCode FROM __Cases WHERE CaseID = @p0", caseId));
            }
            finally { TestHost.ServerStore("DELETE FROM __Cases WHERE CaseID = @p0", caseId); }
        }

        [Fact]
        public void ChangeDriverHandsTheTripOverToTheReliefDriver()
        {
            Guid trip = Item(6055), driver2 = new Guid("11111111-0000-4000-8000-000000000002");
            try
            {
                // the relief driver signs for the trip, then gives his own password
                var r = WorkItemRunner.Run(Item(55), Do(f =>
                {
                    var drivers = WorkItemRunner.Find<ComboBox>(f, "cmbDrivers");
                    drivers.SelectedIndex = drivers.FindStringExact("Anna van Wyk");
                    WorkItemRunner.Find<DrawControl>(f).Load(new[] { new[] { new Point(5, 5), new Point(40, 30), new Point(80, 10) } });
                }, "pass2"));
                r.AssertCompleted("Signatures");
                Assert.Equal(driver2, GlobalData.CurrentUser.UserGuid);
                // the hand-over reached the server: the item is the relief driver's
                Assert.Equal(driver2, new Guid(TestHost.ServerStore("SELECT UserGuid FROM WorkItems WHERE WorkItemGuid = @p0", Item(55).ToString()).ToString()));
                // and so is the trip itself, the root of the hand-over
                Assert.Equal(driver2, new Guid(TestHost.ServerStore("SELECT UserGuid FROM WorkItems WHERE WorkItemGuid = @p0", trip.ToString()).ToString()));
            }
            finally
            {
                // the trip back to driver1 on the server, and driver1 logged in again
                TestHost.ServerStore("UPDATE WorkItems SET UserGuid = @p0, WorkItemStatusID = 1 WHERE WorkItemGuid IN (@p1, @p2)", TestHost.Driver1.ToString(), trip.ToString(), Item(55).ToString());
                TestHost.ServerStore("DELETE FROM Signatures WHERE WorkItemGuid = @p0", Item(55).ToString());
                DataAccess.Login("driver1", "pass1");
                DataAccess.PopulateCurrentUser();
            }
        }
    }
}
