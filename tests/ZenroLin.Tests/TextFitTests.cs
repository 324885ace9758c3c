using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static ZenroLin.Tests.WorkItemRunner;
using ZenroLin.Mobile.Controls;
using CoreMessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Tests
{
    // Text that must show whole in the room the device gives it: a message box's lines, a low button's caption.
    public class TextFitTests
    {
        [Fact]
        public void EveryLineOfALongMessageShows()
        {
            var box = new FirstMessageBox();
            Application.AddMessageFilter(box);
            try
            {
                CoreMessageBox.Show("The server has been modified and your device is out of sync. Your sync may fail until you have logged out and re-synchronized. Logout now?",
                    "Full Sync Required", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
            }
            finally
            {
                Application.RemoveMessageFilter(box);
            }
            Size needed = TextRenderer.MeasureText(box.Label.Text, box.Label.Font, new Size(box.Label.Width, int.MaxValue), TextFormatFlags.WordBreak);
            Assert.True(needed.Height <= box.Label.Height, "the text needs " + needed.Height + " px, the box shows " + box.Label.Height);
        }

        [Fact]
        public void ASignaturePadsButtonsShowTheirText()
        {
            int darkPixels = -1;
            WorkItemRunner.Run(Item(38), form =>
            {
                var ok = Descendants(Find<SignatureControl>(form)).OfType<Button>().First(b => b.Name == "btnOK");
                using (var shot = new Bitmap(ok.Width, ok.Height))
                {
                    ok.DrawToBitmap(shot, new Rectangle(Point.Empty, ok.Size));
                    darkPixels = Enumerable.Range(4, ok.Width - 8).SelectMany(x => Enumerable.Range(4, ok.Height - 8).Select(y => shot.GetPixel(x, y)))
                        .Count(c => c.GetBrightness() < 0.3);
                }
                return darkPixels > 0 && WorkItemRunner.Fill(form); // the form takes its style (font) from a timer once shown: looked at again
            });
            Assert.True(darkPixels > 0, "OK draws no text (" + darkPixels + ")");
        }

        /// <summary>Keeps the label of the first message box that takes a message, before any answer reaches it, and answers No.</summary>
        private class FirstMessageBox : IMessageFilter
        {
            public Label Label;

            public bool PreFilterMessage(ref Message m)
            {
                if (Label == null && Control.FromHandle(m.HWnd)?.TopLevelControl is CoreMessageBox box && box.Visible)
                {
                    Label = Descendants(box).OfType<Label>().Single();
                    box.DialogResult = DialogResult.No;
                }
                return false;
            }
        }
    }
}
