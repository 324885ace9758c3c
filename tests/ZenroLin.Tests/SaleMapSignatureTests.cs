using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;
using static ZenroLin.Tests.WorkItemRunner;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Tests
{
    // The battery sale and its assistance note, the delivery area map, the signature pads.
    public class SaleMapSignatureTests
    {
        // The battery sale (Battery 652 at 1450) on to the assistance note, a printer in range:
        // what the note printed. The user acts on the sale's screen, then Next.
        private static string SaleAndNote(Action<Form> onSale)
        {
            string output = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("ZENROLIN_PRINTER_OUTPUT", output);
            Environment.SetEnvironmentVariable("ZENROLIN_BT_DEVICES", "PR3 Printer=00:11:22:33:44:55");
            try
            {
                Run(Item(64), form =>
                {
                    if (Descendants(form).Any(c => c.Name == "ProductQuantity")) onSale(form);
                    return !Descendants(form).OfType<FindBTPrinter>().Any() || Find<Label>(form, "lblStatus").Text == "Done." ? Fill(form) : false;
                }, new KeyValuePair<string, string>("ShowWorkListOnWorkItemCompletion", "false")).AssertCompleted("Diagnoses");
                return File.ReadAllText(output, Encoding.GetEncoding(28591));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ZENROLIN_PRINTER_OUTPUT", null);
                Environment.SetEnvironmentVariable("ZENROLIN_BT_DEVICES", null);
                File.Delete(output);
            }
        }

        [Fact]
        public void TheSaleKeepsTheQuantityShownAndTheNotePrintsIt()
        {
            // The quantity left at the 1 the form shows.
            string printed = SaleAndNote(form => { });
            Assert.Equal(1, DataAccess.ExecuteScalar<double>("SELECT ProductQuantity FROM Diagnoses WHERE WorkItemGuid = '22222222-0000-4000-8000-000000000060'"));
            Assert.Contains("Battery 652", printed);
        }

        [Fact]
        public void TheSalesTotalsFollowTheQuantityShown()
        {
            string shown = null;
            Run(Item(64), form =>
            {
                Find<ComboBox>(form, "ProductGuid").SelectedIndex = 0; // Battery 652, 1450; the old one kept: -150
                var quantity = Find<NumericUpDown>(form, "ProductQuantity");
                for (int taps = 0; taps < 5 && quantity.Text != "2"; taps++) quantity.UpButton(); // the up arrow tapped until it shows 2
                shown = Find<TextBox>(form, "TotalPrice").Text + " " + Find<TextBox>(form, "VatAmount").Text;
                return Fill(form);
            }).AssertCompleted("Diagnoses");
            Assert.Equal("2750.00 385.00", shown);
        }

        [Fact]
        public void TheNotesVATIsTheVATOfItsAmount()
        {
            // The old battery returned (a tap on the box): the sale is 1450, of which VAT 178.07.
            string printed = SaleAndNote(form => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Find<CheckBox>(form, "OldProductReturned"), new object[] { EventArgs.Empty }));
            Assert.Matches(@"Amount: 1450\s+VAT: 178\.07", printed);
        }

        [Fact]
        public void TheDeliveryAreaMapShowsTheAreasName()
        {
            // The name is drawn at the map's top left: what lies there is the map, not the +/-/Me bar.
            Control atName = null;
            var r = Run(Item(142), form =>
            {
                var map = Find<MapShapeImageControl>(form);
                atName = map.Parent.GetChildAtPoint(new Point(map.Left + 10, map.Top + 5));
                ((IWorkItemForm)form).Next();
                return true;
            });
            r.AssertCompleted();
            Assert.IsType<MapShapeImageControl>(atName);
        }

        [Fact]
        public void EachStrokeOnASignaturePadShowsAsItIsDrawn()
        {
            // Device acceptance: two strokes across the pad, the second along its foot; then what
            // the screen shows along that foot.
            int inked = 0, across = 0;
            var r = Run(Item(137), form =>
            {
                Control pad = Descendants(form).First(c => c.GetType().Name == "DrawArea");
                foreach (int y in new[] { 10, pad.Height - 10 })
                {
                    Pen(pad, "OnMouseDown", 10, y);
                    for (int x = 10; x <= pad.Width - 10; x += 20) Pen(pad, "OnMouseMove", x, y);
                    Pen(pad, "OnMouseUp", pad.Width - 10, y);
                }
                using (var shot = new Bitmap(pad.Width, pad.Height))
                {
                    using (Graphics g = Graphics.FromImage(shot)) g.CopyFromScreen(pad.PointToScreen(Point.Empty), Point.Empty, pad.Size);
                    across = pad.Width - 20;
                    inked = Enumerable.Range(10, across).Count(x => shot.GetPixel(x, pad.Height - 10).GetBrightness() < 0.25);
                }
                return Fill(form);
            });
            r.AssertCompleted();
            Assert.True(inked > across * 9 / 10, inked + " of " + across + " pixels inked");
        }

        private static void Pen(Control pad, string what, int x, int y) =>
            typeof(Control).GetMethod(what, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pad, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
    }
}
