using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Devices.Scanners;
using ZenroLin.Mobile.Style;

namespace ZenroLin.Mobile.Controls.Xml
{
    /// <summary>
    /// Builds the form from its XML definition:
    /// <code>
    /// &lt;Form [ReadOnly="true"] [FontSize="9"]&gt;
    ///   &lt;Control Name="OdometerReading" Title="Odometer" Type="System.Windows.Forms.TextBox" Format="int" Required="true" /&gt;
    ///   &lt;Control Name="SignatureData" Type="ZenroLin.Mobile.Controls.WorkItemControls.DrawControl" Assembly="ZenroLin.Mobile.Controls" /&gt;
    /// &lt;/Form&gt;
    /// </code>
    /// Each Control element under the root becomes one child control, in document order: Type is
    /// the full type name in Assembly (System.Windows.Forms when left out, a TextBox when Type is
    /// left out), Name names the control and its value, and the element's TagInfo is its Tag. A
    /// Title becomes a label above the field, or beside it with LabelInline (LabelWidth, a
    /// percentage of the width, default a third); a check box, radio button, button or label shows
    /// it as its own text. Layout: a block element (the default) takes a row of the full width; an
    /// inline element follows the one before it on the row when it fits, and otherwise goes to a
    /// new row with WrapInline or takes what is left of the row without it; floatRight puts the
    /// element against the right edge of the row; LineBreak starts a new row. Width is a
    /// percentage of the row, Height pixels at 96 DPI. Every named field that carries a value
    /// (not a label, picture, button, grid or UnBound field) is listed in Tables under its
    /// TableName, or the control's TableName.
    /// </summary>
    public partial class XmlRenderControl
    {
        /// <summary>
        /// The vertical DPI as a factor of the designer's 96, so 60 * GetYDPI() is 60 designer
        /// pixels on this screen.
        /// </summary>
        public float GetYDPI()
        {
            return this.CurrentAutoScaleDimensions.Height / 96f;
        }

        /// <summary>
        /// Replaces any earlier content with the controls the document defines. Defaults are set
        /// and count as loaded, not changed.
        /// </summary>
        public void LoadXml(XmlDocument xmlSchema)
        {
            this.IsLoading = true;
            this.SuspendLayout();
            try
            {
                this.DisposeXmlControls();
                this.Controls.Clear();
                this.Tables.Clear();
                this.valuesBoundKeys = null;

                XmlElement form = xmlSchema.DocumentElement;

                bool readOnly = false;
                if (!string.IsNullOrEmpty(form.GetAttribute("ReadOnly")))
                {
                    readOnly = Convert.ToBoolean(form.GetAttribute("ReadOnly"));
                }

                if (!string.IsNullOrEmpty(form.GetAttribute("FontSize")))
                {
                    this.Font = new Font(this.Font.Name, Convert.ToSingle(form.GetAttribute("FontSize")), this.Font.Style);
                }

                List<XmlElement> elements = form.SelectNodes("Control").Cast<XmlElement>().ToList();

                float sx = this.GetXScaleFactor();
                float sy = this.GetYScaleFactor();
                int left = Convert.ToInt32(this.Margin.X * sx);
                int gapX = Convert.ToInt32(this.Padding.X * sx);
                int gapY = Convert.ToInt32(this.Padding.Y * sy);
                int width = Math.Max(Convert.ToInt32(100 * sx), this.ClientSize.Width - 2 * left);

                // The row being filled: its top, the x where the next inline element goes, and its
                // height so far.
                int rowTop = Convert.ToInt32(this.Margin.Y * sy);
                int rowX = left;
                int rowHeight = 0;

                for (int position = 0; position < elements.Count; position++)
                {
                    TagInfo ti = new TagInfo(elements[position], position, readOnly, elements.Count);
                    Control ctrl = this.CreateXmlControl(ti);

                    Label title = null;
                    if (!string.IsNullOrEmpty(ti.Title) && !ShowsOwnTitle(ctrl))
                    {
                        title = new Label();
                        title.Text = ti.Required && !ti.ReadOnly ? ti.Title + " *" : ti.Title;
                        title.ForeColor = ti.Required && !ti.ReadOnly ? this.RequiredColor : this.ForeColor;
                        title.Visible = ti.Visible;
                        this.xmlControls.Add(title);
                    }

                    // Width of the element: the field, and the label beside it if any.
                    int elementWidth = ti.Width.HasValue ? width * ti.Width.Value / 100 : width;
                    if (ti.Display != TagInfo.enumDisplay.block && !ti.Width.HasValue)
                    {
                        elementWidth = this.NaturalWidth(ctrl, ti, title, sx);
                    }

                    bool newRow = ti.Display == TagInfo.enumDisplay.block || ti.LineBreak || rowHeight == 0;
                    if (!newRow && rowX + elementWidth > left + width)
                    {
                        if (ti.WrapInline)
                        {
                            newRow = true;
                        }
                        else
                        {
                            elementWidth = Math.Max(1, left + width - rowX);
                        }
                    }

                    if (newRow && rowHeight > 0)
                    {
                        rowTop += rowHeight + gapY;
                        rowX = left;
                        rowHeight = 0;
                    }

                    int x = ti.Display == TagInfo.enumDisplay.floatRight ? left + width - elementWidth : rowX;
                    int y = rowTop;
                    int fieldX = x;
                    int fieldWidth = elementWidth;
                    int titleHeight = 0;

                    if (title != null)
                    {
                        if (ti.LabelInline)
                        {
                            int labelWidth = ti.LabelWidth.HasValue ? width * ti.LabelWidth.Value / 100 : width / 3;
                            title.Bounds = new Rectangle(x, y, labelWidth, this.TextHeight(title.Text, labelWidth));
                            fieldX = x + labelWidth + gapX;
                            fieldWidth = Math.Max(1, elementWidth - labelWidth - gapX);
                            titleHeight = title.Height;
                        }
                        else
                        {
                            title.Bounds = new Rectangle(x, y, elementWidth, this.TextHeight(title.Text, elementWidth));
                            y += title.Height;
                        }

                        this.Controls.Add(title);
                        this.AnchorStretched(title, ti);
                    }

                    ctrl.Bounds = new Rectangle(fieldX, y, fieldWidth, this.FieldHeight(ctrl, ti, fieldWidth, sy));
                    this.Controls.Add(ctrl);
                    this.AnchorStretched(ctrl, ti);
                    this.AfterAdd(ctrl, ti);

                    int elementHeight = Math.Max(ctrl.Bottom, title == null ? 0 : title.Bottom) - rowTop;
                    rowHeight = Math.Max(rowHeight, Math.Max(elementHeight, titleHeight));

                    if (ti.Display == TagInfo.enumDisplay.block)
                    {
                        rowTop += rowHeight + gapY;
                        rowX = left;
                        rowHeight = 0;
                    }
                    else if (ti.Display == TagInfo.enumDisplay.inline)
                    {
                        rowX = x + elementWidth + gapX;
                    }

                    if (!string.IsNullOrEmpty(ti.BadgeValue))
                    {
                        this.AddBadge(ctrl, ti);
                    }

                    this.AddToTables(ctrl, ti);
                }

                this.AutoScroll = true;
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
            finally
            {
                // Defaults count as loaded values, not changes.
                this.changedNames = new List<string>();
                this.isDirty = false;
                this.ResumeLayout(false);
                this.IsLoading = false;
                this.IsLoaded = true;
            }
        }

        /// <summary>
        /// Makes the control the element names and sets it up from the TagInfo.
        /// </summary>
        private Control CreateXmlControl(TagInfo ti)
        {
            Type type = string.IsNullOrEmpty(ti.Type) ? typeof(TextBox) : Assembly.Load(ti.Assembly).GetType(ti.Type, true);
            Control ctrl = (Control)Activator.CreateInstance(type);
            this.xmlControls.Add(ctrl);

            ctrl.Name = ti.Name;
            ctrl.Tag = ti;
            ctrl.Visible = ti.Visible;
            ctrl.TabIndex = ti.TabIndex;
            ctrl.TabStop = ti.TabStop;

            if (ctrl is IMultiValueControl)
            {
                ((IMultiValueControl)ctrl).ParentXmlRenderControl = this;
            }

            if (ctrl is TextBoxBase)
            {
                TextBoxBase tbx = (TextBoxBase)ctrl;
                tbx.ReadOnly = ti.ReadOnly;
                tbx.MaxLength = ti.MaxLength;
                tbx.Multiline = ti.MultiLine;
                if (ti.MultiLine && ctrl is TextBox)
                {
                    ((TextBox)ctrl).ScrollBars = ScrollBars.Vertical;
                }

                if (ti.Password && ctrl is TextBox)
                {
                    ((TextBox)ctrl).PasswordChar = '*';
                }

                if (ctrl is AutoCompleteTextBox)
                {
                    ((AutoCompleteTextBox)ctrl).Required = ti.Required;
                    ((AutoCompleteTextBox)ctrl).PopulateFromLookupItems(ti.GroupName);
                    ((AutoCompleteTextBox)ctrl).Selected += new EventHandler(this.control_Changed);
                }

                if (ctrl is BarcodeScannerTextBox)
                {
                    BarcodeScannerTextBox scanner = (BarcodeScannerTextBox)ctrl;
                    scanner.OnlyScanWithFocus = ti.OnlyScanWithFocus;
                    scanner.AutomaticallyStartScanning = ti.AutomaticallyStartScanning;
                    scanner.StartScanning += new EventHandler(this.XmlRenderControl_StartScanning);
                    scanner.EndScanning += new EventHandler(this.XmlRenderControl_EndScanning);
                    scanner.ScannedWithBarcodeReadEventArgs += new EventHandler<BarcodeReadEventArgs>(this.XmlRenderControl_ScannedWithBarcodeReadEventArgs);
                }

                if (!string.IsNullOrEmpty(ti.Default))
                {
                    ctrl.Text = ti.Default;
                }

                // Only numeric fields filter their keys; the filter's flags are shared by all
                // fields of the form.
                if ((ti.FormatType & enumFormatType.Numeric) == enumFormatType.Numeric)
                {
                    ctrl.KeyDown += (s, e) => this.IValidateKeyPress_KeyDown(s, e);
                    ctrl.KeyPress += (s, e) => this.IValidateKeyPress_KeyPress(s, e);
                }

                if (ti.SelectAll)
                {
                    ctrl.GotFocus += new EventHandler(this.XmlRenderControl_GotFocus);
                }

                ctrl.KeyUp += new KeyEventHandler(this.XmlRenderControl_KeyUp);
                ctrl.TextChanged += new EventHandler(this.control_Changed);
            }
            else if (ctrl is CheckBox)
            {
                ctrl.Text = ti.Title;
                ((CheckBox)ctrl).Checked = ti.Checked;
                ctrl.Enabled = !ti.ReadOnly;
                ((CheckBox)ctrl).CheckStateChanged += new EventHandler(this.control_Changed);
            }
            else if (ctrl is RadioButton)
            {
                ctrl.Text = ti.Title;
                ((RadioButton)ctrl).Checked = ti.Checked;
                ctrl.Enabled = !ti.ReadOnly;
                ((RadioButton)ctrl).CheckedChanged += new EventHandler(this.control_Changed);
            }
            else if (ctrl is ComboBox)
            {
                ComboBox cbo = (ComboBox)ctrl;
                cbo.DropDownStyle = ComboBoxStyle.DropDownList;
                ti.PopulateComboBox(cbo);
                if (!string.IsNullOrEmpty(ti.Default))
                {
                    cbo.SelectByValue(ti.Default);
                }

                ctrl.Enabled = !ti.ReadOnly;
                cbo.SelectedIndexChanged += new EventHandler(this.control_Changed);
            }
            else if (ctrl is DateTimePicker)
            {
                DateTimePicker dtp = (DateTimePicker)ctrl;
                if ((ti.FormatType & enumFormatType.DateTime) == enumFormatType.DateTime)
                {
                    dtp.Format = DateTimePickerFormat.Custom;
                    dtp.CustomFormat = "yyyy/MM/dd HH:mm";
                }
                else if ((ti.FormatType & enumFormatType.Date) == enumFormatType.Date)
                {
                    dtp.Format = DateTimePickerFormat.Short;
                }

                DateTime value;
                if (!string.IsNullOrEmpty(ti.Default) && DateTime.TryParse(ti.Default, out value))
                {
                    dtp.Value = value;
                }

                ctrl.Enabled = !ti.ReadOnly;
                dtp.ValueChanged += new EventHandler(this.control_Changed);
            }
            else if (ctrl is NullableDateTimePicker)
            {
                NullableDateTimePicker ndp = (NullableDateTimePicker)ctrl;
                if ((ti.FormatType & enumFormatType.DateTime) == enumFormatType.DateTime)
                {
                    ndp.Format = DateTimePickerFormat.Custom;
                    ndp.CustomFormat = "yyyy/MM/dd HH:mm";
                }
                else if ((ti.FormatType & enumFormatType.Date) == enumFormatType.Date)
                {
                    ndp.Format = DateTimePickerFormat.Short;
                }

                DateTime value;
                if (!string.IsNullOrEmpty(ti.Default) && DateTime.TryParse(ti.Default, out value))
                {
                    ndp.Value = value;
                }

                ctrl.Enabled = !ti.ReadOnly;
                ndp.NullableDateTimeValueChanged += (s, v) => this.control_Changed(s, EventArgs.Empty);
            }
            else if (ctrl is RadioButtonList)
            {
                RadioButtonList list = (RadioButtonList)ctrl;
                list.PopulateFromLookupItems(ti.GroupName);
                ctrl.Enabled = !ti.ReadOnly;
                list.TextChanged += new EventHandler(this.control_Changed);
            }
            else if (ctrl is CheckBoxList)
            {
                ctrl.Enabled = !ti.ReadOnly;
                ((CheckBoxList)ctrl).TextChanged += new EventHandler(this.control_Changed);
            }
            else if (ctrl is DrawControl)
            {
                DrawControl draw = (DrawControl)ctrl;
                draw.IsRequired = ti.Required;
                draw.RequiredMessage = ti.RequiredMessage;
                if (!string.IsNullOrEmpty(ti.Image))
                {
                    draw.BackgroundImage = StyleManager.GetImage(ti.Image, ti.CacheImage);
                }

                ctrl.Enabled = !ti.ReadOnly;
                draw.SetAsDirty += new EventHandler(this.control_Changed);
            }
            else if (ctrl is PictureBox)
            {
                ((PictureBox)ctrl).SizeMode = PictureBoxSizeMode.StretchImage;
                if (!string.IsNullOrEmpty(ti.Image))
                {
                    ((PictureBox)ctrl).Image = StyleManager.GetImage(ti.Image, ti.CacheImage);
                }
            }
            else if (ctrl is ImageButton)
            {
                ctrl.Text = ti.Title;
                if (!string.IsNullOrEmpty(ti.Image))
                {
                    ((ImageButton)ctrl).Image = StyleManager.GetImage(ti.Image, ti.CacheImage);
                }
            }
            else if (ctrl is ButtonBase || ctrl is Label)
            {
                ctrl.Text = string.IsNullOrEmpty(ti.Title) ? ti.Default : ti.Title;
            }
            else if (ctrl is XmlDataGridControl)
            {
                XmlDataGridControl grid = (XmlDataGridControl)ctrl;
                grid.ParentWorkItem = this.ParentWorkItem;
                grid.TableName = ti.TableName;
                grid.PreferredRowHeight = ti.PreferredRowHeight;
                grid.XmlForm = ti.XmlForm;
                if (!string.IsNullOrEmpty(ti.XmlForm))
                {
                    grid.XmlDocument = StyleManager.GetXmlRenderDocument(ti.XmlForm);
                }

                IDataTable table = this.ParentWorkItem as IDataTable;
                if (table != null)
                {
                    grid.DataTable = table.DataTable;
                }
            }
            else if (!(ctrl is KeyValueDisplay))
            {
                if (!string.IsNullOrEmpty(ti.Default))
                {
                    ctrl.Text = ti.Default;
                }

                ctrl.Enabled = !ti.ReadOnly;
                ctrl.TextChanged += new EventHandler(this.control_Changed);
            }

            return ctrl;
        }

        /// <summary>
        /// Set-up that needs the control placed on the form: lists that lay out their items to
        /// their width, and the grid, which loads its rows.
        /// </summary>
        private void AfterAdd(Control ctrl, TagInfo ti)
        {
            if (ctrl is RadioButtonList)
            {
                ((RadioButtonList)ctrl).EnsureRadioButtons();
                if (!string.IsNullOrEmpty(ti.Default))
                {
                    ctrl.Text = ti.Default;
                }
            }
            else if (ctrl is CheckBoxList)
            {
                List<IListItem> items = new List<IListItem>();
                if (!string.IsNullOrEmpty(ti.GroupName))
                {
                    DataAccess.ExecuteObjectArrayList(string.Format(QueryHelper.LookupItemsSelect, ti.GroupName.Replace("'", "''")))
                        .ForEach(p => items.Add(new CheckBoxListItem { Name = p[0].ToString(), Text = p[1].ToString() }));
                }

                ((CheckBoxList)ctrl).Items = items;
                if (!string.IsNullOrEmpty(ti.Default))
                {
                    ctrl.Text = ti.Default;
                }
            }
            else if (ctrl is XmlDataGridControl)
            {
                XmlDataGridControl grid = (XmlDataGridControl)ctrl;
                if (grid.XmlDocument != null && grid.DataTable != null)
                {
                    grid.Load();
                }
            }
        }

        private static bool ShowsOwnTitle(Control ctrl)
        {
            return ctrl is CheckBox || ctrl is RadioButton || ctrl is ButtonBase || ctrl is ImageButton || ctrl is Label;
        }

        /// <summary>
        /// Full-width fields grow and shrink with the form; the others keep their place.
        /// </summary>
        private void AnchorStretched(Control ctrl, TagInfo ti)
        {
            if (ti.Display == TagInfo.enumDisplay.block && !ti.Width.HasValue && !ti.LabelInline)
            {
                ctrl.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            }
            else if (ti.Display == TagInfo.enumDisplay.floatRight)
            {
                ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            }
        }

        // Text is measured on the screen: under Mono's WinForms CreateGraphics gives a control that
        // has no parent window yet (the hidden signature of the pallets) a top-level window of its
        // own, never put back within its parent's.
        private int TextHeight(string text, int width)
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                return Convert.ToInt32(Math.Ceiling(g.MeasureString(text, this.Font, Math.Max(1, width)).Height)) + 2;
            }
        }

        /// <summary>
        /// The width an inline element takes when the XML gives none: its text, or a quarter of
        /// the form for a field, plus the label beside it.
        /// </summary>
        private int NaturalWidth(Control ctrl, TagInfo ti, Label title, float sx)
        {
            int fieldWidth;
            if (ShowsOwnTitle(ctrl) && !(ctrl is ImageButton))
            {
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    fieldWidth = Convert.ToInt32(g.MeasureString(ctrl.Text ?? string.Empty, this.Font).Width) + Convert.ToInt32(24 * sx);
                }
            }
            else if (ctrl is ImageButton && ((ImageButton)ctrl).Image != null)
            {
                fieldWidth = Convert.ToInt32(((ImageButton)ctrl).Image.Width * sx);
            }
            else
            {
                fieldWidth = Convert.ToInt32(60 * sx);
            }

            if (title != null && ti.LabelInline)
            {
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    fieldWidth += Convert.ToInt32(g.MeasureString(title.Text, this.Font).Width) + Convert.ToInt32(this.Padding.X * sx);
                }
            }

            return fieldWidth;
        }

        /// <summary>
        /// The Height from the XML, otherwise one fitting the kind of control.
        /// </summary>
        private int FieldHeight(Control ctrl, TagInfo ti, int width, float sy)
        {
            if (ti.Height.HasValue)
            {
                return Convert.ToInt32(ti.Height.Value * sy);
            }

            if (ctrl is TextBox)
            {
                return ti.MultiLine ? Convert.ToInt32(60 * sy) : ((TextBox)ctrl).PreferredHeight;
            }

            if (ctrl is ComboBox)
            {
                return ((ComboBox)ctrl).PreferredHeight;
            }

            if (ctrl is Label)
            {
                return this.TextHeight(ctrl.Text, width);
            }

            if (ctrl is DrawControl)
            {
                return Convert.ToInt32(150 * sy);
            }

            if (ctrl is XmlDataGridControl || ctrl is KeyValueDisplay)
            {
                return Convert.ToInt32(150 * sy);
            }

            if (ctrl is PictureBox && ((PictureBox)ctrl).Image != null)
            {
                Image image = ((PictureBox)ctrl).Image;
                return Math.Max(1, image.Height * width / Math.Max(1, image.Width));
            }

            if (ctrl is ImageButton && ((ImageButton)ctrl).Image != null)
            {
                return Convert.ToInt32(((ImageButton)ctrl).Image.Height * sy) + this.TextHeight(ctrl.Text, width);
            }

            return Convert.ToInt32(24 * sy);
        }

        /// <summary>
        /// The badge: its value in a small coloured box at the right of the field.
        /// </summary>
        private void AddBadge(Control ctrl, TagInfo ti)
        {
            Label badge = new Label();
            badge.Text = ti.BadgeValue;
            badge.BackColor = ti.BadgeColor;
            badge.ForeColor = Color.White;
            badge.TextAlign = ContentAlignment.MiddleCenter;
            badge.Visible = ti.Visible;
            int badgeWidth = this.TextHeight(ti.BadgeValue, ctrl.Width) * Math.Max(1, ti.BadgeValue.Length);
            badge.Bounds = new Rectangle(ctrl.Right - Math.Min(badgeWidth, ctrl.Width), ctrl.Top, Math.Min(badgeWidth, ctrl.Width), Math.Min(ctrl.Height, this.TextHeight(ti.BadgeValue, ctrl.Width)));
            badge.Anchor = ctrl.Anchor == (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right) ? AnchorStyles.Top | AnchorStyles.Right : ctrl.Anchor;
            this.xmlControls.Add(badge);
            this.Controls.Add(badge);
            badge.BringToFront();
        }

        /// <summary>
        /// Lists a named value field under the table its value is kept in.
        /// </summary>
        private void AddToTables(Control ctrl, TagInfo ti)
        {
            if (string.IsNullOrEmpty(ti.Name) || ti.UnBound || ctrl is Label || ctrl is PictureBox || ctrl is Button
                || ctrl is ImageButton || ctrl is IMultiValueControl || ctrl is KeyValueDisplay)
            {
                return;
            }

            string table = string.IsNullOrEmpty(ti.TableName) ? this.TableName : ti.TableName;
            if (string.IsNullOrEmpty(table))
            {
                return;
            }

            if (!this.Tables.ContainsKey(table))
            {
                this.Tables.Add(table, new List<string>());
            }

            if (!this.Tables[table].Contains(ti.Name))
            {
                this.Tables[table].Add(ti.Name);
            }
        }
    }
}
