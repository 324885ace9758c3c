using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.Xml;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;
using ZenroLin.Shared;
using Fenriria.Shared.Core;

namespace ZenroLin.Mobile.Controls.Xml
{
    /// <summary>
    /// Holds the settings of one form field, read once from the attributes of its XML element in
    /// the constructor. After that, the properties can be changed freely, and the combo box methods
    /// write OrderBy back.
    /// </summary>
    public class TagInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TagInfo"/> class.
        /// </summary>
        public TagInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TagInfo"/> class.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <param name="position">The position.</param>
        /// <param name="parentControlReadOnly">if set to <c>true</c> [parent control read only].</param>
        /// <param name="totalElements">The total number of elements.</param>
        public TagInfo(XmlElement xml, int position, bool parentControlReadOnly, int totalElements)
        {
            // Any attribute that fails to convert (a bad bool, int, decimal or Display value)
            // jumps to the handler below, which stops parsing. Properties set before that point
            // keep their values. Later ones stay at their type defaults, not the defaults given
            // here. For example, a bad "Required" leaves TabStop false and MaxLength 0.
            try
            {

                // GetAttribute returns an empty string, never null, for a missing attribute, so
                // string properties assigned straight from it are empty rather than null when
                // absent.
                Name = xml.GetAttribute("Name");
                Default = xml.GetAttribute("Default");

                if (!string.IsNullOrEmpty(Default))
                {
                    // Placeholder replacement against the current user runs only when a default
                    // was given. An empty Default stays empty.
                    Default = SharedExtensionMethods.ExtractAndReplace(GlobalData.CurrentUser, Default, "CurrentUser");
                }
                Title = xml.GetAttribute("Title");
                Type = xml.GetAttribute("Type");
                GroupName = xml.GetAttribute("GroupName");
                TableName = xml.GetAttribute("TableName");
                Position = position;

                Assembly = xml.GetAttribute("Assembly");
                // With no Assembly attribute, the control type is taken to come from Windows
                // Forms.
                if (string.IsNullOrEmpty(Assembly)) Assembly = "System.Windows.Forms";

                Visible = true;
                if (!string.IsNullOrEmpty(xml.GetAttribute("Visible")))
                {
                    Visible = Convert.ToBoolean(xml.GetAttribute("Visible"));
                }

                Required = false;
                // -1 means no required length was set. It stays -1 unless the attribute is
                // present.
                RequiredLength = -1;
                if (!string.IsNullOrEmpty(xml.GetAttribute("RequiredLength")))
                {
                    RequiredLength = Convert.ToInt32(xml.GetAttribute("RequiredLength"));
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("ExactLength")))
                {
                    ExactLength = Convert.ToInt32(xml.GetAttribute("ExactLength"));
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("Required")))
                {
                    Required = Convert.ToBoolean(xml.GetAttribute("Required"));
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("TabIndex")))
                {
                    TabIndex = Convert.ToInt32(xml.GetAttribute("TabIndex"));
                }
                else
                {
                    // Fields without an explicit index are placed after the block of numbered
                    // ones. For example, with 10 elements, the field at position 3 gets 13.
                    TabIndex = totalElements + position;
                }
                // A negative explicit index falls back to the same computed value as a missing
                // one.
                if (TabIndex < 0) TabIndex = totalElements + position;

                // The field inherits the parent's read-only state unless its own attribute
                // overrides it, and the override may go either way.
                ReadOnly = parentControlReadOnly;
                if (!string.IsNullOrEmpty(xml.GetAttribute("ReadOnly")))
                {
                    ReadOnly = Convert.ToBoolean(xml.GetAttribute("ReadOnly"));
                }

                MultiLine = false;
                if (!string.IsNullOrEmpty(xml.GetAttribute("MultiLine")))
                {
                    MultiLine = Convert.ToBoolean(xml.GetAttribute("MultiLine"));
                }

                Password = false;
                if (!string.IsNullOrEmpty(xml.GetAttribute("Password")))
                {
                    Password = Convert.ToBoolean(xml.GetAttribute("Password"));
                }

                UnBound = false;
                if (!string.IsNullOrEmpty(xml.GetAttribute("UnBound")))
                {
                    UnBound = Convert.ToBoolean(xml.GetAttribute("UnBound"));
                }

                SelectAll = false;
                if (!string.IsNullOrEmpty(xml.GetAttribute("SelectAll")))
                {
                    SelectAll = Convert.ToBoolean(xml.GetAttribute("SelectAll"));
                }

                // MultiLine must already be parsed here, because the default maximum depends on
                // it: 255 for multi-line, 50 otherwise. An explicit attribute wins over both.
                if (!string.IsNullOrEmpty(xml.GetAttribute("MaxLength")))
                {
                    MaxLength = Convert.ToInt32(xml.GetAttribute("MaxLength"));
                }
                else if (MultiLine)
                {
                    MaxLength = 255;
                }
                else
                {
                    MaxLength = 50;
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("MinLength")))
                {
                    MinLength = Convert.ToInt32(xml.GetAttribute("MinLength"));
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("Height")))
                {
                    Height = Convert.ToInt32(xml.GetAttribute("Height"));
                }
                else
                {
                    // Null means no explicit size, so the caller picks one. This differs from 0,
                    // which would be an explicit size.
                    Height = null;
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("Width")))
                {
                    Width = Convert.ToInt32(xml.GetAttribute("Width"));
                }
                else
                {
                    // Null width leaves the width to the caller, as with height.
                    Width = null;
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("PreferredRowHeight")))
                {
                    PreferredRowHeight = Convert.ToInt32(xml.GetAttribute("PreferredRowHeight"));
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("LabelWidth")))
                {
                    LabelWidth = Convert.ToInt32(xml.GetAttribute("LabelWidth"));
                }
                else
                {
                    // Null label width likewise means no explicit width was given.
                    LabelWidth = null;
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("Image")))
                {
                    Image = xml.GetAttribute("Image");
                }
                else
                {
                    Image = null;
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("CacheImage")))
                {
                    CacheImage = Convert.ToBoolean(xml.GetAttribute("CacheImage"));
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("TabStop")))
                {
                    TabStop = Convert.ToBoolean(xml.GetAttribute("TabStop"));
                }
                else
                {
                    // Fields are tab stops unless the attribute turns this off.
                    TabStop = true;
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("Checked")))
                {
                    Checked = Convert.ToBoolean(xml.GetAttribute("Checked"));
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("Validate")))
                {
                    Validate = xml.GetAttribute("Validate");
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("badge-value")))
                {
                    // Badge settings are read only when a badge value exists. Otherwise BadgeValue
                    // stays null and BadgeColor stays the default Color, and any badge-color
                    // attribute is ignored.
                    BadgeValue = xml.GetAttribute("badge-value");

                    string badgeColor = xml.GetAttribute("badge-color");

                    if (string.IsNullOrEmpty(badgeColor))
                    {
                        // A missing color falls back to gray, passed through the same
                        // name-to-color conversion as a given one.
                        badgeColor = Color.Gray.ToString();
                    }
                    BadgeColor = badgeColor.ColorFromName();
                }


                XmlForm = xml.GetAttribute("XmlForm");
                NullText = xml.GetAttribute("NullText");

                if (!string.IsNullOrEmpty(xml.GetAttribute("Format")))
                {
                    Format = xml.GetAttribute("Format");
                    // The short names map to flag combinations: "int" gives Numeric, "dec",
                    // "decimal" and "double" give Numeric|Decimal, and "int," gives
                    // Numeric|IntComma. The comparisons ignore case.
                    if ("int".Equals(Format, StringComparison.OrdinalIgnoreCase))
                    {
                        FormatType = enumFormatType.Numeric;
                    }
                    else if ("dec".Equals(Format, StringComparison.InvariantCultureIgnoreCase)
                             || "decimal".Equals(Format, StringComparison.InvariantCultureIgnoreCase)
                             || "double".Equals(Format, StringComparison.InvariantCultureIgnoreCase))
                    {
                        FormatType = enumFormatType.Numeric | enumFormatType.Decimal;
                    }
                    else if ("int,".Equals(Format, StringComparison.OrdinalIgnoreCase))
                    {
                        FormatType = enumFormatType.Numeric | enumFormatType.IntComma;
                    }

                    // Only when no short name matched, Format is tried as an enum member name,
                    // ignoring case. An unknown name is swallowed, so FormatType keeps its prior
                    // value while Format still holds the raw text.
                    try
                    {
                        if (FormatType == enumFormatType.None)
                        {
                            FormatType = (enumFormatType)Enum.Parse(typeof(enumFormatType), Format, true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("Display")))
                {
                    // Parsed ignoring case, so "Inline" and "inline" both work. An unknown value
                    // throws, goes to the outer handler, and skips every attribute after this one.
                    Display = (enumDisplay)Enum.Parse(typeof(enumDisplay), xml.GetAttribute("Display"), true);
                }

                LookupTable = xml.GetAttribute("LookupTable");
                OrderBy = xml.GetAttribute("OrderBy");

                if (!string.IsNullOrEmpty(xml.GetAttribute("DisplayField")))
                {
                    DisplayField = xml.GetAttribute("DisplayField");
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("ValueField")))
                {
                    ValueField = xml.GetAttribute("ValueField");
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("Filter")))
                {
                    Filter = xml.GetAttribute("Filter");
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("MinValue")))
                {
                    // Convert.ToDecimal uses the current culture, so the decimal separator in the
                    // XML must match the device culture.
                    MinValue = Convert.ToDecimal(xml.GetAttribute("MinValue"));
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("MaxValue")))
                {
                    MaxValue = Convert.ToDecimal(xml.GetAttribute("MaxValue"));
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("RequiredMessage")))
                {
                    RequiredMessage = xml.GetAttribute("RequiredMessage");
                }

                WrapInline = false;
                if (!string.IsNullOrEmpty(xml.GetAttribute("WrapInline")))
                {
                    WrapInline = Convert.ToBoolean(xml.GetAttribute("WrapInline"));
                }
                LabelInline = false;
                if (!string.IsNullOrEmpty(xml.GetAttribute("LabelInline")))
                {
                    LabelInline = Convert.ToBoolean(xml.GetAttribute("LabelInline"));
                }
                if (!string.IsNullOrEmpty(xml.GetAttribute("LineBreak")))
                {
                    LineBreak = Convert.ToBoolean(xml.GetAttribute("LineBreak"));
                }

                if (!string.IsNullOrEmpty(xml.GetAttribute("OnlyScanWithFocus")))
                {
                    OnlyScanWithFocus = Convert.ToBoolean(xml.GetAttribute("OnlyScanWithFocus"));
                }
                if (!string.IsNullOrEmpty(xml.GetAttribute("AutomaticallyStartScanning")))
                {
                    AutomaticallyStartScanning = Convert.ToBoolean(xml.GetAttribute("AutomaticallyStartScanning"));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }

        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TagInfo"/> is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if visible; otherwise, <c>false</c>.
        /// </value>
        public bool Visible { get; set; }
        /// <summary>
        /// Gets or sets the index of the tab.
        /// </summary>
        /// <value>
        /// The index of the tab.
        /// </value>
        public int TabIndex { get; set; }

        /// <summary>
        /// Gets or sets the length of the max.
        /// </summary>
        /// <value>
        /// The length of the max.
        /// </value>
        public int MaxLength { get; set; }

        /// <summary>
        /// Gets or sets the length of the min.
        /// </summary>
        /// <value>
        /// The length of the min.
        /// </value>
        public int MinLength { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the format.
        /// </summary>
        /// <value>
        /// The format.
        /// </value>
        public string Format { get; set; }

        /// <summary>
        /// Gets or sets the default.
        /// </summary>
        /// <value>
        /// The default.
        /// </value>
        public string Default { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the assembly.
        /// </summary>
        /// <value>
        /// The assembly.
        /// </value>
        public string Assembly { get; set; }

        /// <summary>
        /// Gets or sets the name of the table.
        /// </summary>
        /// <value>
        /// The name of the table.
        /// </value>
        public string TableName { get; set; }
        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <value>
        /// The name of the group.
        /// </value>
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>
        /// The image.
        /// </value>
        public string Image { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [cache image].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [cache image]; otherwise, <c>false</c>.
        /// </value>
        public bool CacheImage { get; set; }

        /// <summary>
        /// Gets or sets the lookup table.
        /// </summary>
        /// <value>
        /// The lookup table.
        /// </value>
        public string LookupTable { get; set; }

        /// <summary>
        /// Gets or sets the display field.
        /// </summary>
        /// <value>
        /// The display field.
        /// </value>
        public string DisplayField { get; set; }

        /// <summary>
        /// Gets or sets the value field.
        /// </summary>
        /// <value>
        /// The lookup key value.
        /// </value>
        public string ValueField { get; set; }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        public string Filter { get; set; }

        /// <summary>
        /// Gets or sets the order by.
        /// </summary>
        /// <value>
        /// The order by.
        /// </value>
        public string OrderBy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [multi line].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [multi line]; otherwise, <c>false</c>.
        /// </value>
        public bool MultiLine { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TagInfo"/> is password.
        /// </summary>
        /// <value>
        ///   <c>true</c> if password; otherwise, <c>false</c>.
        /// </value>
        public bool Password { get; set; }

        /// <summary>
        /// Gets or sets the length of the required.
        /// </summary>
        /// <value>
        /// The length of the required.
        /// </value>
        public int RequiredLength { get; set; }

        /// <summary>
        /// Gets or sets the length of the exact.
        /// </summary>
        /// <value>
        /// The length of the exact.
        /// </value>
        public int ExactLength { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TagInfo"/> is required.
        /// </summary>
        /// <value>
        ///   <c>true</c> if required; otherwise, <c>false</c>.
        /// </value>
        public bool Required { get; set; }

        /// <summary>
        /// Gets or sets the validate callout.
        /// </summary>
        /// <value>
        /// The validate callout.
        /// </value>
        public string Validate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is read only.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [read only]; otherwise, <c>false</c>.
        /// </value>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [tab stop].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [tab stop]; otherwise, <c>false</c>.
        /// </value>
        public bool TabStop { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [select all].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [select all]; otherwise, <c>false</c>.
        /// </value>
        public bool SelectAll { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public int? Height { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public int? Width { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [wrap inline].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [wrap inline]; otherwise, <c>false</c>.
        /// </value>
        public bool WrapInline { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [label inline].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [label inline]; otherwise, <c>false</c>.
        /// </value>
        public bool LabelInline { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is un bound.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is un bound; otherwise, <c>false</c>.
        /// </value>
        public bool UnBound { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TagInfo"/> is linebreak.
        /// </summary>
        /// <value>
        ///   <c>true</c> if linebreak; otherwise, <c>false</c>.
        /// </value>
        public bool LineBreak { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [only scan with focus].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [only scan with focus]; otherwise, <c>false</c>.
        /// </value>
        public bool OnlyScanWithFocus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [automatically start scanning].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [automatically start scanning]; otherwise, <c>false</c>.
        /// </value>
        public bool AutomaticallyStartScanning { get; set; }

        /// <summary>
        /// Null means no explicit label width was given in the XML.
        /// </summary>
        public int? LabelWidth { get; set; }

        /// <summary>
        /// Gets or sets the preferred height.
        /// </summary>
        /// <value>
        /// The preferred height.
        /// </value>
        public int PreferredRowHeight { get; set; }

        /// <summary>
        /// Gets or sets the required message.
        /// </summary>
        /// <value>
        /// The required message.
        /// </value>
        public string RequiredMessage 
        {
            get 
            { 
                if (string.IsNullOrEmpty(requiredMessage))
                {
                    // The default message is built from Title on the first read and cached. For
                    // example, Title "Qty" gives "'Qty' is required". Setting this to null or
                    // empty makes the next read rebuild it from the current Title.
                    requiredMessage = string.IsNullOrEmpty(Title) ? "The Field is Required" : string.Format("'{0}' is required", Title);
                }
                return requiredMessage; 
            }
            set 
            { 
                requiredMessage = value;
            }
        }

        private string requiredMessage;

        /// <summary>
        /// Gets or sets the max value.
        /// </summary>
        /// <value>
        /// The max value.
        /// </value>
        public decimal? MaxValue { get; set; }

        /// <summary>
        /// Gets or sets the min value.
        /// </summary>
        /// <value>
        /// The min value.
        /// </value>
        public decimal? MinValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [checked].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [checked]; otherwise, <c>false</c>.
        /// </value>
        public bool Checked { get; set; }

      

        /// <summary>
        /// Gets or sets the display.
        /// </summary>
        /// <value>
        /// The display.
        /// </value>
        public enumDisplay Display { get; set; }

        /// <summary>
        /// Gets or sets the type of the format.
        /// </summary>
        /// <value>
        /// The type of the format.
        /// </value>
        public enumFormatType FormatType { get; set; }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public int Position { get; set; }

        /// <summary>
        /// Gets or sets the XML form.
        /// </summary>
        /// <value>
        /// The XML form.
        /// </value>
        public string XmlForm { get; set; }

        /// <summary>
        /// Gets or sets the null text.
        /// </summary>
        /// <value>
        /// The null text.
        /// </value>
        public string NullText { get; set; }

        /// <summary>
        /// Gets or sets the color of the badge.
        /// </summary>
        /// <value>
        /// The color of the badge.
        /// </value>
        public Color BadgeColor { get; set; }

        /// <summary>
        /// Gets or sets the badge value.
        /// </summary>
        /// <value>
        /// The badge value.
        /// </value>
        public string BadgeValue { get; set; }


        /// <summary>
        /// Lists Name first, then every other public property whose text is not empty, sorted by
        /// name, as "Key=Value," pairs. Booleans and numbers always show, because "False" and "0"
        /// are not empty.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendFormat("{0}={1},", "Name", Name);
            GetType()
                .GetProperties()
                .Where(f => f.Name != "Name" && !string.IsNullOrEmpty(Convert.ToString(f.GetValue(this, null))))
                .OrderBy(f => f.Name)
                .ToList().ForEach(f => { sb.AppendFormat("{0}={1},", f.Name, f.GetValue(this, null)); });

            // TrimEnd removes trailing commas and spaces as characters, not the ", " sequence. A
            // value ending in a space therefore loses that space too.
            return sb.ToString().TrimEnd(", ".ToCharArray());
        }

        /// <summary>
        /// Populates the combo box.
        /// </summary>
        /// <param name="cbo">The CBO.</param>
        public void PopulateComboBox(ComboBox cbo)
        {
            // With a lookup table, items come from that table. Otherwise they come from the lookup
            // items of GroupName.
            var taginfo = this;

            if (!string.IsNullOrEmpty(taginfo.LookupTable))
            {
                // The members name properties of ComboBoxItem, not database columns, because items
                // are added one by one below.
                cbo.ValueMember = "Value";
                cbo.DisplayMember = "Text";

                if (string.IsNullOrEmpty(taginfo.OrderBy))
                {
                    // OrderBy defaults to DisplayField and is stored back on this instance, so
                    // later calls and ToString see the filled-in value.
                    taginfo.OrderBy = taginfo.DisplayField;
                }

                string query = string.Empty;
                if (string.IsNullOrEmpty(taginfo.Filter))
                {
                    // Only the value column and the table name are bracketed. DisplayField, Filter
                    // and OrderBy go in as written, so they can hold expressions.
                    query = string.Format("SELECT [{0}] as ValueField, {1} as DisplayField FROM [{2}] ORDER BY {3}", taginfo.ValueField,
                        taginfo.DisplayField, taginfo.LookupTable, taginfo.OrderBy);
                }
                else
                {
                    query = string.Format("SELECT [{0}] as ValueField, {1} as DisplayField FROM [{2}] WHERE {3} ORDER BY {4}", taginfo.ValueField,
                        taginfo.DisplayField, taginfo.LookupTable, taginfo.Filter, taginfo.OrderBy);
                }

                var lookup = DataAccess.ExecuteObjectArrayList(query);

                // Column 0 becomes the value and column 1 the text, matching the SELECT order
                // above.
                lookup.ForEach(p => cbo.Items.Add(new ComboBoxItem { Value = p[0].ToString(), Text = p[1].ToString() }));
            }
            else
            {
                // When LookupTable is empty, this path is used even if GroupName is empty as well.
                cbo.PopulateFromLookupItems(taginfo.GroupName);
            }
        }

        /// <summary>
        /// Binds the combo box.
        /// </summary>
        /// <param name="cbo">The CBO.</param>
        public void BindComboBox(ComboBox cbo)
        {
            // Binds a data source instead of adding items. It has the same lookup-table or group
            // choice as PopulateComboBox, but it leaves the combo box untouched when both are
            // empty.
            var taginfo = this;

            if (!string.IsNullOrEmpty(taginfo.LookupTable))
            {
                if (string.IsNullOrEmpty(taginfo.OrderBy))
                {
                    // As in PopulateComboBox, the default order is written back onto this
                    // instance.
                    taginfo.OrderBy = taginfo.DisplayField;
                }

                string query = string.Empty;
                if (string.IsNullOrEmpty(taginfo.Filter))
                {
                    query = string.Format("SELECT [{0}] as ValueField, {1} as DisplayField FROM [{2}] ORDER BY {3}", taginfo.ValueField,
                        taginfo.DisplayField, taginfo.LookupTable, taginfo.OrderBy);
                }
                else
                {
                    query = string.Format("SELECT [{0}] as ValueField, {1} as DisplayField FROM [{2}] WHERE {3} ORDER BY {4}", taginfo.ValueField,
                        taginfo.DisplayField, taginfo.LookupTable, taginfo.Filter, taginfo.OrderBy);
                }

                var queryData = DataAccess.ExecuteDataTable(query);

                // The query names its columns ValueField and DisplayField.
                cbo.DataSource = queryData;
                cbo.ValueMember = "ValueField";
                cbo.DisplayMember = "DisplayField";
            }
            else if (!string.IsNullOrEmpty(taginfo.GroupName))
            {
                // Group lookup items use the shared select text with the group name filled in.
                // Value and Text are the member defaults unless the XML names other fields.
                var queryData = DataAccess.ExecuteDataTable(string.Format(QueryHelper.LookupItemsSelect,taginfo.GroupName));

                cbo.DataSource = queryData;
                if (string.IsNullOrEmpty(taginfo.ValueField))
                {
                    cbo.ValueMember = "Value";
                }
                else
                {
                    cbo.ValueMember = taginfo.ValueField;
                }
                if (string.IsNullOrEmpty(taginfo.DisplayField))
                {
                    cbo.DisplayMember =  "Text";
                }
                else
                {
                    cbo.DisplayMember = taginfo.DisplayField;
                }
            }
        }

        /// <summary>
        /// Member names are lowercase, and Display is parsed ignoring case, so any casing in the
        /// XML matches.
        /// </summary>
        public enum enumDisplay
        {
            block,

            inline,

            floatRight
        }

       
    }

    

}
