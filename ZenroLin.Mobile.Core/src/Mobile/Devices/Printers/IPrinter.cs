/*
 * Printer contract with two output paths: formatted text through Write, WriteLine and NewLine,
 * styled with PrintStyle values and fonts, and a drawing surface from GetGraphics(width, height)
 * that PrintGraphics sends, optionally scaled. Open, Flush, Close, Cancel and FormFeed control the
 * job itself.
 */
using System.Drawing;

namespace ZenroLin.Mobile.Devices.Printers
{
    public interface IPrinter
    {
        PrinterDetail SelectedPrinter { get; set; }
        void Write(string text, params object[] format);
        void Write(char[] chars);
        void NewLine();
        void WriteLine(string text, params object[] format);
        void SetStyleOn(PrintStyle style);
        void SetStyleOff(PrintStyle style);
        void ResetStyle();
        void SetFont(Font font);
        void ResetFont();
        void Cancel();
        void FormFeed();
        Graphics GetGraphics(int width, int height);
        void PrintGraphics();
        void PrintGraphics(float xScale, float yScale);
        void Open();
        void Flush();
        void Close();
    }
}
