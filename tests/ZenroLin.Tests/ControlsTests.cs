/*
 * Drives the client's WinForms controls inside real Form instances. An XML form definition is
 * rendered by XmlRenderControl and read back through its Controls, Tables, Values, IsDirty and
 * Validate. A WorkItemsControl is filled from WIController and stepped into a parent item.
 * PrintHelper fills a text template, and a file printer writes the result to a temporary file.
 * Each test first calls TestHost.Init or TestHost.LoggedInDriver1. TestHost.TakeUiErrors and
 * TakeMessages drain what earlier steps collected, so each assertion sees only its own step's
 * errors or messages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Tests
{
    // The controls part (005): the dynamic XML forms, the work list and printing from templates.
    public class ControlsTests
    {
        /// <summary>
        /// Five controls, one for each case the tests check. Reference is required and names its
        /// own table. Quantity has an int format that Validate checks. Damaged and Note are a
        /// CheckBox and a Label whose Title becomes their Text. Scratch is unbound. Neither Note
        /// nor Scratch shows up in Tables or Values.
        /// </summary>
        private const string DeliveryForm = @"<Form>
  <Control Name=""Reference"" Title=""Reference"" Required=""true"" RequiredMessage=""Enter the reference."" TableName=""WorkItemValues"" />
  <Control Name=""Quantity"" Title=""Quantity"" Format=""int"" />
  <Control Name=""Damaged"" Title=""Damaged"" Type=""System.Windows.Forms.CheckBox"" />
  <Control Name=""Note"" Title=""Check the seal"" Type=""System.Windows.Forms.Label"" />
  <Control Name=""Scratch"" UnBound=""true"" />
</Form>";

        /// <summary>
        /// The EmptyWorkItem's TableName becomes the table of every control that names none, which
        /// is how Quantity and Damaged land under Deliveries. The form is shown before callers read
        /// control positions.
        /// </summary>
        private static XmlRenderControl Render(Form form)
        {
            var doc = new XmlDocument();
            doc.LoadXml(DeliveryForm);
            var xml = new XmlRenderControl(doc, new EmptyWorkItem { TableName = "Deliveries" });
            form.Controls.Add(xml);
            form.Show();
            return xml;
        }

        [Fact]
        public void LoadXmlBuildsTheFormsControlsAndValuesGivesWhatWasTyped()
        {
            TestHost.Init();
            using (var form = new Form { ClientSize = new Size(240, 300) })
            {
                XmlRenderControl xml = Render(form);
                Control reference = xml.Controls["Reference"], quantity = xml.Controls["Quantity"];

                Assert.IsType<TextBox>(reference);
                Assert.IsType<CheckBox>(xml.Controls["Damaged"]);
                Assert.Equal("Damaged", xml.Controls["Damaged"].Text);
                Assert.Equal("Check the seal", xml.Controls["Note"].Text);
                // A required field's title label gets " *" appended and takes the control's
                // RequiredColor.
                Label title = xml.Controls.OfType<Label>().Single(l => l.Text == "Reference *");
                Assert.Equal(xml.RequiredColor, title.ForeColor);
                // Controls are stacked in document order, each with its title above it.
                Assert.True(title.Bottom <= reference.Top && reference.Bottom <= quantity.Top);
                Assert.Equal(reference.Width, quantity.Width);
                Assert.Equal(new[] { "Reference" }, xml.Tables["WorkItemValues"]);
                Assert.Equal(new[] { "Quantity", "Damaged" }, xml.Tables["Deliveries"]);
                Assert.False(xml.IsDirty);

                reference.Text = "INV-5001";
                quantity.Text = "12";
                ((CheckBox)xml.Controls["Damaged"]).Checked = true;
                // Text typed into the unbound control is left out of Values below.
                xml.Controls["Scratch"].Text = "not kept";

                Dictionary<string, object> values = xml.Values;
                // Dictionary order is not asserted, so the keys are sorted first. Damaged comes
                // back as a bool, the text boxes as strings.
                Assert.Equal(new[] { "Damaged", "Quantity", "Reference" }, values.Keys.OrderBy(k => k).ToArray());
                Assert.Equal("INV-5001", values["Reference"]);
                Assert.Equal("12", values["Quantity"]);
                Assert.Equal(true, values["Damaged"]);
                Assert.True(xml.IsDirty);
                // Pending window messages are run so that an error raised by a handler is
                // collected before TakeUiErrors is checked.
                Application.DoEvents();
                Assert.Empty(TestHost.TakeUiErrors());
            }
        }

        /// <summary>
        /// A Default of "2026/01/05" with Format Date gives a DateTime at midnight in Values. It is
        /// read straight after the control is added, without showing the form.
        /// </summary>
        [Fact]
        public void ADateFieldKeepsTheDateItStartsWith()
        {
            TestHost.Init();
            var doc = new XmlDocument();
            doc.LoadXml(@"<Form><Control Name=""Delivered"" Title=""Delivered"" Type=""ZenroLin.Mobile.Controls.NullableDateTimePicker"" Assembly=""ZenroLin.Mobile.Controls"" Format=""Date"" Default=""2026/01/05"" /></Form>");
            using (var form = new Form { ClientSize = new Size(240, 300) })
            {
                var xml = new XmlRenderControl(doc, new EmptyWorkItem { TableName = "Deliveries" });
                form.Controls.Add(xml);
                Assert.Equal(new DateTime(2026, 1, 5), xml.Values["Delivered"]);
            }
        }

        [Fact]
        public void ValidateStopsAtAnEmptyRequiredFieldAndAtANonNumber()
        {
            TestHost.Init();
            using (var form = new Form { ClientSize = new Size(240, 300) })
            {
                XmlRenderControl xml = Render(form);
                // Clears whatever rendering produced, so the next assertion sees only Validate's
                // message.
                TestHost.TakeMessages();

                // Validate returns false at a failing field and shows exactly one message. The
                // empty required Reference gives its RequiredMessage; once Reference is filled,
                // the non-numeric Quantity gives one ending in "should be numeric.".
                Assert.False(xml.Validate());
                Assert.Equal(new[] { "Enter the reference." }, TestHost.TakeMessages());

                xml.Controls["Reference"].Text = "INV-5001";
                xml.Controls["Quantity"].Text = "twelve";
                Assert.False(xml.Validate());
                Assert.EndsWith("should be numeric.", TestHost.TakeMessages().Single());

                xml.Controls["Quantity"].Text = "12";
                Assert.True(xml.Validate());
                Assert.Empty(TestHost.TakeMessages());
            }
        }

        /// <summary>
        /// The row count is the server's open top-level work items plus the locally added parent.
        /// Its two children appear only once DoNextItem goes into the parent, first then second.
        /// </summary>
        [Fact]
        public void WorkItemsControlListsTheControllersWorkItemsAndDoNextItemOpensTheSelectedOne()
        {
            TestHost.LoggedInDriver1();
            Guid parent = TestHost.AddLocalWorkItem("Collect keys", null, 90);
            Guid first = TestHost.AddLocalWorkItem("Key box", parent, 1);
            Guid second = TestHost.AddLocalWorkItem("Spare key", parent, 2);
            WIController.Current.Reload(null, true, false, Guid.Empty);

            using (var form = new Form { ClientSize = new Size(240, 300) })
            {
                var list = new WorkItemsControl { Dock = DockStyle.Fill };
                form.Controls.Add(list);
                form.Show();

                TestHost.TakeUiErrors();
                Assert.True(list.LoadItems());
                Application.DoEvents();
                Assert.Empty(TestHost.TakeUiErrors());
                var rows = list.Items.Cast<WorkItemsControlItem>().ToList();
                Assert.Equal(TestHost.ServerOpenWorkItems(null) + 1, rows.Count);
                Assert.Equal("Trip TRP-0001", rows.Single(r => r.WorkItemGuid == TestHost.Trip).Display);
                Assert.Equal("Collect keys", rows.Single(r => r.WorkItemGuid == parent).Display);
                Assert.Equal(0, list.SelectedIndex);

                // Selecting a row makes its item the controller's CurrentWorkItem.
                list.SelectedIndex = rows.FindIndex(r => r.WorkItemGuid == parent);
                Assert.Equal(parent, WIController.Current.CurrentWorkItem.WorkItemGuid);

                Assert.True(list.DoNextItem());
                Assert.Equal(parent, WIController.Current.ParentWorkItemGuid);
                Assert.Equal(new[] { first, second }, list.Items.Cast<WorkItemsControlItem>().Select(r => r.WorkItemGuid).ToArray());
                Application.DoEvents();
                Assert.Empty(TestHost.TakeUiErrors());
                // Leaves the shared controller back at the top level before the form is disposed.
                WIController.Current.Reload(null, true, false, Guid.Empty);
            }
        }

        /// <summary>
        /// Each {Name} tag is replaced by its value padded to the tag's own width. "Acme Retail"
        /// (11 characters) fills the 14 of "{CustomerName}" with three spaces, ahead of the
        /// template's own space. Driver, taken from CustomData, pads "Thabo" to the 8 of
        /// "{Driver}". The ProductLines block skips PARCEL-L, whose quantity is 0, then adds a rule
        /// of '=' and a Totals line of 2 + 0 + 1 = 3.
        /// </summary>
        [Fact]
        public void PrintHelperFillsATemplateWithTheValuesAndPrintsIt()
        {
            TestHost.LoggedInDriver1();
            // Written into the startup folder, where the relative path passed to Print finds it.
            string template = Path.Combine(AppConfig.ApplicationStartupPath, "DeliveryNote.txt");
            string output = Path.GetTempFileName();
            File.WriteAllText(template,
                "Customer: {CustomerName} ({Driver})\r\n" +
                "{ProductLines|[ProductCode]     [QuantityAddressed]}\r\n" +
                "<if[FirstDocument]>Original<endif>\r\n" +
                "<if[LastDocument]>Last page<endif>\r\n" +
                "{HEX|41}{HEX|42}");
            // The file printer chosen below writes to the file named by this variable.
            Environment.SetEnvironmentVariable("ZENROLIN_PRINTER_OUTPUT", output);
            using (TestHost.Setting("LockToPrinter", "FilePrinter")) // else a printer is chosen in a dialog
            {
                var vars = new PrintHelper.DocumentPrintVariables
                {
                    CustomerName = "Acme Retail", FirstDocument = true, CustomData = new Dictionary<string, object> { { "Driver", "Thabo" } },
                };
                var lines = new[] { "PARCEL-S", "PARCEL-L", "PARCEL-XXLARGE" }.Zip(new double[] { 2, 0, 1 },
                    (code, quantity) => new PrintHelper.PrintProductLine { ProductCode = code, QuantityAddressed = quantity }).ToArray();

                Assert.True(PrintHelper.Print(vars, lines, @".\DeliveryNote.txt", false));
            }

            // Code page 28591 is ISO-8859-1, so each byte written comes back as one character.
            string[] printed = File.ReadAllText(output, Encoding.GetEncoding(28591)).Split(new[] { "\r\n" }, StringSplitOptions.None);
            File.Delete(output);
            File.Delete(template);
            Assert.Equal("Customer: Acme Retail    (Thabo   )", printed[0]);
            Assert.Equal(new[] { "PARCEL-S", "2" }, printed[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            // a code longer than its tag eats into the padding, so the quantities stay in one column
            Assert.Equal(new[] { "PARCEL-XXLARGE", "1" }, printed[2].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal(printed[1].IndexOf('2'), printed[2].IndexOf('1'));
            Assert.Matches("^=+$", printed[3]);
            Assert.Equal(new[] { "Totals", "3" }, printed[4].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal("Original", printed[5]);
            // LastDocument is not set, so its if block leaves an empty line.
            Assert.Equal("", printed[6]);
            Assert.Equal("AB", printed[7].TrimEnd());
        }
    }
}
