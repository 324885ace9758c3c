using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenroLin.Mobile.DecoderService.Types;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// Draws a list of key/value rows, such as the fields of a scanned licence, in alternating
    /// BackColor and BackColorOdd bands. A value may be text or an Image. The rows are painted, not
    /// made of child controls, so after changing Items call Refresh.
    /// </summary>
    public class KeyValueDisplay : UserControl
    {
        /// <summary>
        /// Where a row's key label goes: Next puts it in a left column beside the value; Auto does
        /// the same when key and value fit on one line, and otherwise puts the value below the key.
        /// </summary>
        public enum KeyDisplayPosition
        {
            Auto,
            Next
        }

        /// <summary>
        /// One row: Key names the field, KeyDisplay is the label shown (Key when empty).
        /// </summary>
        public class KeyValueRow
        {
            public string Key { get; set; }
            public string KeyDisplay { get; set; }
            public object Value { get; set; }
        }

        private const int RowPadding = 2;

        private Font valueFont;
        private Dictionary<string, object> decodedValues;

        public KeyValueDisplay()
        {
            this.Items = new List<KeyValueRow>();
            this.BackColorOdd = Color.White;
            this.ShowEmptyFields = true;
            this.DisplayPosition = KeyDisplayPosition.Auto;
        }

        public List<KeyValueRow> Items { get; private set; }

        public Color BackColorOdd { get; set; }

        public bool ShowEmptyFields { get; set; }

        public KeyDisplayPosition DisplayPosition { get; set; }

        /// <summary>
        /// The font of the values; the keys use the control's Font. Defaults to the control's Font.
        /// </summary>
        public Font ValueFont
        {
            get { return this.valueFont ?? this.Font; }
            set { this.valueFont = value; }
        }

        public bool ContainsKey(string key)
        {
            return this.Items.Any(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Replaces the rows with the displayable fields of the payload, and keeps every field,
        /// displayable or not, for GetDecodedValues. A person's photo becomes the last row; it comes
        /// from the binary payload, given by name or as the image bytes alone.
        /// </summary>
        public void PopulateWithData(OICredBase payload, object binaryPayload)
        {
            this.Items.Clear();
            this.decodedValues = new Dictionary<string, object>();

            if (payload != null)
            {
                foreach (var field in payload.GetFields())
                {
                    this.decodedValues[field.FieldName] = field.FieldValue;

                    if (field.CanDisplay && !this.ContainsKey(field.FieldName))
                    {
                        this.Items.Add(new KeyValueRow { Key = field.FieldName, KeyDisplay = field.FieldDisplayLabel, Value = field.FieldValue });
                    }
                }

                OICredPerson person = payload as OICredPerson;
                if (person != null)
                {
                    Dictionary<string, object> binary = binaryPayload as Dictionary<string, object>;
                    if (binary == null && binaryPayload is byte[])
                    {
                        binary = new Dictionary<string, object> { { OICredPerson.FacialImageKey, binaryPayload } };
                    }

                    Image faceImage = person.GetFacialImage(binary);
                    if (faceImage != null)
                    {
                        this.Items.Add(new KeyValueRow { Key = "facialimage", KeyDisplay = "Facial Image", Value = faceImage });
                    }
                }
            }

            this.Refresh();
        }

        /// <summary>
        /// The decoded values by field name: every field of the last populated payload, or, when
        /// the rows were filled directly, the non-image row values.
        /// </summary>
        public Dictionary<string, object> GetDecodedValues()
        {
            if (this.decodedValues != null)
            {
                return new Dictionary<string, object>(this.decodedValues);
            }

            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (var row in this.Items.Where(p => !(p.Value is Image)))
            {
                values[row.Key] = row.Value;
            }

            return values;
        }

        private IEnumerable<KeyValueRow> VisibleRows
        {
            get
            {
                return this.Items.Where(p => this.ShowEmptyFields || (p.Value != null && !string.IsNullOrEmpty(Convert.ToString(p.Value))));
            }
        }

        private static string ValueText(object value)
        {
            if (value is DateTime)
            {
                return ((DateTime)value).ToShortDateString();
            }

            return Convert.ToString(value);
        }

        /// <summary>
        /// Lays out one row from the top y: the key box, the value box and the row height.
        /// </summary>
        private void LayoutRow(Graphics g, KeyValueRow row, int width, out RectangleF keyRect, out RectangleF valueRect, out int height)
        {
            string key = string.IsNullOrEmpty(row.KeyDisplay) ? row.Key : row.KeyDisplay;
            int keyWidth = width * 2 / 5;
            SizeF keySize = g.MeasureString(key, this.Font);
            SizeF valueSize;
            Image image = row.Value as Image;

            bool beside = this.DisplayPosition == KeyDisplayPosition.Next;
            if (this.DisplayPosition == KeyDisplayPosition.Auto)
            {
                float oneLine = image != null ? image.Width : g.MeasureString(ValueText(row.Value), this.ValueFont).Width;
                beside = keySize.Width + oneLine + 3 * RowPadding <= width;
                keyWidth = (int)Math.Min(keySize.Width + RowPadding, width);
            }

            int valueLeft = beside ? keyWidth + RowPadding : RowPadding;
            int valueWidth = Math.Max(1, width - valueLeft - RowPadding);

            if (image != null)
            {
                float scale = Math.Min(1f, valueWidth / (float)image.Width);
                valueSize = new SizeF(image.Width * scale, image.Height * scale);
            }
            else
            {
                valueSize = g.MeasureString(ValueText(row.Value), this.ValueFont, valueWidth);
            }

            keySize = g.MeasureString(key, this.Font, beside ? keyWidth : width - 2 * RowPadding);
            keyRect = new RectangleF(RowPadding, RowPadding, beside ? keyWidth : width - 2 * RowPadding, keySize.Height);
            float valueTop = beside ? RowPadding : RowPadding + keySize.Height;
            valueRect = new RectangleF(valueLeft, valueTop, valueWidth, valueSize.Height);
            height = (int)Math.Ceiling(Math.Max(keyRect.Bottom, valueRect.Bottom)) + RowPadding;
            if (image != null)
            {
                valueRect.Width = valueSize.Width;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(this.BackColor);

            int width = this.ClientSize.Width;
            int y = this.AutoScrollPosition.Y;
            int index = 0;

            using (SolidBrush keyBrush = new SolidBrush(this.ForeColor))
            using (SolidBrush evenBrush = new SolidBrush(this.BackColor))
            using (SolidBrush oddBrush = new SolidBrush(this.BackColorOdd))
            {
                foreach (var row in this.VisibleRows)
                {
                    RectangleF keyRect;
                    RectangleF valueRect;
                    int height;
                    this.LayoutRow(g, row, width, out keyRect, out valueRect, out height);

                    g.FillRectangle(index % 2 == 1 ? oddBrush : evenBrush, 0, y, width, height);

                    keyRect.Offset(0, y);
                    valueRect.Offset(0, y);
                    g.DrawString(string.IsNullOrEmpty(row.KeyDisplay) ? row.Key : row.KeyDisplay, this.Font, keyBrush, keyRect);

                    Image image = row.Value as Image;
                    if (image != null)
                    {
                        g.DrawImage(image, Rectangle.Round(valueRect), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
                    }
                    else
                    {
                        g.DrawString(ValueText(row.Value), this.ValueFont, keyBrush, valueRect);
                    }

                    y += height;
                    index++;
                }
            }

            // With AutoScroll on, the painted height sets the scroll range, so the last row can
            // be reached.
            int total = y - this.AutoScrollPosition.Y;
            if (this.AutoScroll && this.AutoScrollMinSize.Height != total)
            {
                this.AutoScrollMinSize = new Size(0, total);
            }

            base.OnPaint(e);
        }
    }
}
