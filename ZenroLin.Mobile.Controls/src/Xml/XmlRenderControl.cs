/*
 * Renders a set of child controls and moves a flat dictionary of values, keyed by control name, in
 * and out of them for a work item. Reading Values builds a fresh snapshot from every bound
 * control, on the UI thread when needed. Setting Values pushes a dictionary back by control name
 * and resets the change list and the dirty flag. SetValuesXml and GetValuesXml carry the same
 * dictionary through XML, with a type attribute per value. Handlers for changes, keys, focus and
 * barcode scans record changed names, mark the control dirty and move focus along the child order.
 * IsValid, Validate and AllValid check required, numeric and email rules kept in each child's
 * TagInfo tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Devices.Scanners;
using ZenroLin.Exceptions;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using ZenroLin.Mobile.Controls.WorkItemControls;
using System.Threading;
using System.Net.Sockets;
using System.Xml.Linq;
using System.Linq;
using ZenroLin.Shared;

namespace ZenroLin.Mobile.Controls.Xml
{
    public partial class XmlRenderControl : UserControl, IDirty, IValidate, IValidateKeyPress
    {
        /// <summary>
        /// Raised from control_Changed with the changed child as sender, after its name is recorded
        /// and the dirty flag is set.
        /// </summary>
        public event EventHandler<EventArgs> ControlValueChanged;
        /// <summary>
        /// Raised from the key-up handler when a barcode text box reaches its RequiredLength.
        /// </summary>
        public event EventHandler AutoComplete;
        /// <summary>
        /// Set by control_Changed or SetIsDirty, and cleared when Values is assigned or ResetValues
        /// runs. AssignValuesThreadSafe and AddChanged do not touch it.
        /// </summary>
        private bool isDirty = false;
        /// <summary>
        /// Entries that implement IDisposable are disposed by DisposeXmlControls, which then
        /// empties the list.
        /// </summary>
        private List<object> xmlControls = new List<object>();
        /// <summary>
        /// Names of children edited since the last Values assignment or ResetValues. Both of those
        /// replace the list with a new one rather than clearing it, so a list obtained earlier from
        /// ChangedNames keeps its old entries.
        /// </summary>
        private List<String> changedNames = new List<String>();
        /// <summary>
        /// Filled lazily by ValuesBoundKeys and never rebuilt afterwards.
        /// </summary>
        private List<String> valuesBoundKeys = null;

        /// <summary>
        /// uses the _parentWorkItem to resolve the control
        /// </summary>
        public IWorkItem ParentWorkItem { get; set; }

        public Point Margin { get; set; }
        public Point Padding { get; set; }

        public Color RequiredColor { get; set; }

        public void SetIsDirty(bool value) { isDirty = value; }
        public bool IsDirty { get { return isDirty; } }

        /// <summary>
        /// Returns null if the control is disposed, if no child has that name, or if the child's
        /// Tag is not a TagInfo.
        /// </summary>
        public TagInfo FindControlTagInfo(string name)
        {
            if (this.IsDisposed) { return null; }
            Control ctrl = this.Controls.Find(name);
            return ctrl == null ? null : ctrl.Tag as TagInfo;
        }

        /// <summary>
        /// Stops at the first failing child. It paints that child pink and returns false, and
        /// ClearValidation later turns pink children back to white. Labels, hidden children and
        /// read-only or optional fields are skipped. A required field passes only if its text is
        /// longer than RequiredLength: with RequiredLength 3, "abc" fails and "abcd" passes. If
        /// ExactLength is set, the length must match it exactly. An exception is passed to
        /// ExceptionHandling, and the method then returns true.
        /// </summary>
        public bool IsValid()
        {
            bool result = true;
            try
            {
                if (this.IsDisposed) { return true; }
                foreach (Control c in this.Controls)
                {
                    if (c.Tag != null && 
                        c.Tag is TagInfo &&
                        !(c is Label) && 
                        c.Visible) 
                    {
                        TagInfo ti = (TagInfo)c.Tag;
                        if (!ti.ReadOnly && ti.Required)
                        {
                            if (string.IsNullOrEmpty(c.Text) || c.Text.Length <= ti.RequiredLength)
                            {
                                c.BackColor = Color.Pink;
                                return false;
                            }

                            if (ti.ExactLength > 0 && c.Text.Length != ti.ExactLength)
                            {
                                c.BackColor = Color.Pink;
                                return false;
                            }
                        } 
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }

            return result;
        }

        /// <summary>
        /// Any pink child is set to White, not to the colour it had before IsValid ran.
        /// </summary>
        public void ClearValidation()
        {
            foreach (Control c in this.Controls)
            {
                if (c.BackColor == Color.Pink)
                {
                    c.BackColor = Color.White;
                }
            }
        }

        /// <summary>
        /// Invoke blocks until the UI thread has applied the values, so the caller sees them in
        /// place once this returns.
        /// </summary>
        public void AssignValuesThreadSafe(Dictionary<string, string> values)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(()=>{
                    assignValuesThreadSafe(values);
                }));
                return;
            }

            assignValuesThreadSafe(values);
        }

        /// <summary>
        /// Keys with no child of that name are ignored. Each child that is set is added to
        /// ChangedNames, but the dirty flag is left as it was.
        /// </summary>
        protected void assignValuesThreadSafe(Dictionary<string, string> values)
        {
            Control ctrl;
            foreach (var item in values)
            {
                ctrl = this.Controls.Find(item.Key);
                if (ctrl != null)
                {
                    ctrl.Text = item.Value;
                    AddChanged(ctrl);
                }
            }
        }

        /// <summary>
        /// Built on first access from a full Values read. Later calls return the same cached list,
        /// even if the set of bound children has changed since.
        /// </summary>
        public List<string> ValuesBoundKeys
        {
            get
            {
                if (valuesBoundKeys == null)
                {
                    valuesBoundKeys = Values.Keys.ToList();
                }
                return valuesBoundKeys;
            }
        }

        /// <summary>
        /// Unlike Clear, a DateTimePicker gets its MinDate here, and changes and the dirty
        /// flag are reset.
        /// </summary>
        public void ResetValues()
        {
            // Skipped entirely when there are no children, but the change list and dirty flag
            // below are still reset.
            if (this.Controls.Count > 0)
            {
                List<IMultiValueControl> multiValueControls = new List<IMultiValueControl>();

                foreach (Control cntrl in this.Controls)
                {
                    if (cntrl is Label) { continue; }

                    if (cntrl is IMultiValueControl)
                    {
                        throw new NotImplementedException();
                    }

                    if (cntrl is CheckBox)
                    {
                        ((CheckBox)cntrl).Checked = false;
                    }
                    else if (cntrl is RadioButton)
                    {
                        ((RadioButton)cntrl).Checked = false;
                    }
                    else if (cntrl is ComboBox)
                    {
                        ((ComboBox)cntrl).SelectedIndex = -1;
                    }
                    else if (cntrl is AutoCompleteTextBox)
                    {
                        ((AutoCompleteTextBox)cntrl).SelectByValue(null);
                    }
                    else if (cntrl is DateTimePicker)
                    {
                        ((DateTimePicker)cntrl).Value = ((DateTimePicker)cntrl).MinDate;
                    }
                    else if (cntrl is NullableDateTimePicker)
                    { 
                        ((NullableDateTimePicker)cntrl).Value = null;
                    }
                    else
                    {
                        // Any other child, such as a plain or barcode text box, is blanked through
                        // its Text.
                        cntrl.Text = null;
                    }
                }

                multiValueControls.ForEach(c => c.ReloadValues());
                multiValueControls.Clear(); multiValueControls = null;
            }

            // A new list is assigned, not the old one cleared, so references taken from
            // ChangedNames earlier are left unchanged.
            changedNames = new List<string>();
            this.isDirty = false;
        }

        /// <summary>
        /// Every attribute whose name does not start with an underscore becomes a dictionary entry.
        /// The result replaces the current values through the Values setter, which also resets the
        /// change list and the dirty flag.
        /// </summary>
        public void SetValuesXml(XElement xml)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();

            foreach (var attrib in xml.Attributes())
            {
                if (attrib.Name.LocalName.StartsWith("_")) { continue; }

                Type type = typeof(object);
                // The type of each attribute comes from a companion attribute named
                // "_<name>_Type", as written by GetValuesXml. Without that attribute the value is
                // converted with type object. An empty type name, written for a null value, gives
                // null.
                var typeAttrib = xml.Attributes("_" + attrib.Name.LocalName + "_Type").FirstOrDefault();
                if (typeAttrib != null)
                {
                    type = Type.GetType(typeAttrib.Value);
                }

                // Add throws if two attributes share a local name, such as the same name in
                // different namespaces.
                values.Add(attrib.Name.LocalName, type == null ? null : CoreConvert.ChangeType(attrib.Value, type));
            }

            Values = values;
        }

        /// <summary>
        /// Writes each value as an attribute, with an empty string for null, next to a
        /// "_&lt;key&gt;_Type" attribute holding the value's full type name. For example, Qty = 5
        /// as an int becomes Qty="5" and _Qty_Type="System.Int32". SetValuesXml reads the pair back
        /// into the same typed value.
        /// </summary>
        public XElement GetValuesXml()
        {
            return new XElement("Values", 
                this.Values.Select(p => new XAttribute(p.Key, p.Value ?? ""))
                .Union(
                    this.Values.Select(p => new XAttribute("_" + p.Key + "_Type", (p.Value == null ? "" : p.Value.GetType().FullName)) 
                    )
                )
            );
        }

        /// <summary>
        /// Each read rebuilds savedValues from the children, so the caller gets a new dictionary
        /// every time. Once the control is disposed, the last snapshot is returned unchanged.
        /// </summary>
        public Dictionary<string, object> Values
        {
            get
            {
                if (this.IsDisposed)
                {
                    return savedValues;
                }

                if (this.InvokeRequired)
                {
                    // getSavedControlValueAction is the delegate created in Init, so a read from
                    // another thread does not allocate a new one.
                    this.Invoke(getSavedControlValueAction);
                }
                else { GetSavedControlValues(); }

                return savedValues;
            }
            set
            {
                // With no children or an empty dictionary, nothing is pushed into the controls.
                // The change list and the dirty flag are still reset at the end.
                if (this.Controls.Count > 0 && value.Count > 0)
                {
                    List<IMultiValueControl> multiValueControls = new List<IMultiValueControl>();

                    foreach (Control cntrl in this.Controls)
                    {
                        if (cntrl is Label) { continue; }

                        // A multi-value child takes only the keys it already holds. Keys in the
                        // incoming dictionary that the child does not know are left out.
                        // ReloadValues is called on each such child once the loop has finished.
                        if (cntrl is IMultiValueControl)
                        {
                            if (((IMultiValueControl)cntrl).Values != null)
                            {
                                var controlKeys = ((IMultiValueControl)cntrl).Values.Keys;
                                var sharedKeys = controlKeys.Where(k => value.ContainsKey(k)).ToList();
                                sharedKeys.ForEach(k => ((IMultiValueControl)cntrl).Values[k] = value[k]);
                                multiValueControls.Add((IMultiValueControl)cntrl);
                            }
                        }
                        else if (value.ContainsKey(cntrl.Name) && !string.IsNullOrEmpty(cntrl.Name))
                        {
                            // Check boxes and radio buttons use Convert.ToBoolean, so values such
                            // as true or "True" work. Combo boxes and auto-complete boxes select
                            // by the value's string form.
                            if (cntrl is CheckBox)
                            {
                                ((CheckBox)cntrl).Checked = System.Convert.ToBoolean(value[cntrl.Name]);
                            }
                            else if (cntrl is RadioButton)
                            {
                                ((RadioButton)cntrl).Checked = System.Convert.ToBoolean(value[cntrl.Name]);
                            }
                            else if (cntrl is ComboBox)
                            {
                                ((ComboBox)cntrl).SelectByValue(value[cntrl.Name].ToString());
                            }
                            else if (cntrl is AutoCompleteTextBox)
                            {
                                ((AutoCompleteTextBox)cntrl).SelectByValue(value[cntrl.Name].ToString());
                            }
                            else if (cntrl is DateTimePicker)
                            {
                                ((DateTimePicker)cntrl).Value = System.Convert.ToDateTime(value[cntrl.Name]);
                            }
                            else if (cntrl is NullableDateTimePicker)
                            {
                                // Null, or a value whose string form is empty, clears the picker.
                                // Anything else goes through Convert.ToDateTime.
                                NullableDateTimePicker ndp = (NullableDateTimePicker)cntrl;
                                ndp.Value =
                                    (!value.ContainsKey(cntrl.Name) || value[cntrl.Name] == null || string.IsNullOrEmpty(value[cntrl.Name].ToString()) ? (DateTime?)null:
                                        System.Convert.ToDateTime(value[cntrl.Name]));
                            }
                            else
                            {
                                cntrl.Text =  System.Convert.ToString(value[cntrl.Name]);
                                // A multiline text box needs "\r\n" line breaks, so a CR is added
                                // before any LF that lacks one. For example, "a\nb" becomes
                                // "a\r\nb" and "a\r\nb" stays as it is. The result is then trimmed
                                // of outer whitespace.
                                if (cntrl is TextBox && ((TextBox)cntrl).Multiline)
                                {
                                    string src = "";
                                    for (int i = 0; i < cntrl.Text.Length; i++)
                                    {
                                        if (cntrl.Text[i] == '\n') { if (i == 0 || cntrl.Text[i - 1] != '\r') { src += '\r'; } }
                                        src += cntrl.Text[i];
                                    }
                                    cntrl.Text = src.Trim();
                                }
                            }
                        }
                    }

                    multiValueControls.ForEach(c => c.ReloadValues());
                    multiValueControls.Clear(); multiValueControls = null;
                }

                changedNames = new List<string>();
                this.isDirty = false;
            }
        }

        /// <summary>
        /// A null control is ignored. AddChanged(string) keeps the list free of duplicates.
        /// </summary>
        public void AddChanged(Control ctrl) { if (ctrl != null) { AddChanged(ctrl.Name); } }
        public void AddChanged(string name) { if (!this.ChangedNames.Contains(name)) { this.ChangedNames.Add(name); } }
        public List<string> ChangedNames { get { return this.changedNames; } }

        /// <summary>
        /// Looser than IsValid: it checks only that required children have non-empty text. Hidden,
        /// read-only and label children are not skipped, and nothing is painted or shown.
        /// </summary>
        public bool AllValid
        {
            get
            {
                if (this.Controls.Count > 0)
                {
                    foreach (Control cntrl in this.Controls)
                    {
                        if (cntrl.Tag is TagInfo && ((TagInfo)cntrl.Tag).Required && string.IsNullOrEmpty(cntrl.Text))
                        { return false; }
                    }
                }
                return true;
            }
        }

        public bool IsLoading { get; set; }

        public bool IsLoaded { get; set; }

        public string TableName { get; set; }

        /// <summary>
        /// Uses an empty table name.
        /// </summary>
        public XmlRenderControl() : this(string.Empty) { }

        public XmlRenderControl(string tableName)
	    {
            InitializeComponent();
            Init(tableName);
        }

        /// <summary>
        /// Builds the children from the schema through LoadXml. The ParentChanged hook is what
        /// later attaches to the host form's Closing event.
        /// </summary>
        public XmlRenderControl(XmlDocument xmlSchema, string tableName)
        {
            Init(tableName);
            LoadXml(xmlSchema);

            this.ParentChanged += new EventHandler(XmlRenderControl_ParentChanged);

        }

        /// <summary>
        /// The table name is taken from the work item, so parentWorkItem must not be null. The work
        /// item's UIOwner is later used for scan navigation and as the owner of message boxes.
        /// </summary>
        public XmlRenderControl(XmlDocument xmlSchema, IWorkItem parentWorkItem)
        {
            InitializeComponent();
            this.ParentWorkItem = parentWorkItem;

            Init(parentWorkItem.TableName);
            LoadXml(xmlSchema);

            this.ParentChanged += new EventHandler(XmlRenderControl_ParentChanged);
        }

        /// <summary>
        /// Sets the layout defaults and creates the Tables dictionary. It also caches the delegate
        /// the Values getter uses with Invoke, so it must run before Values is read.
        /// </summary>
        private void Init(string tableName)
        {
            this.Dock = DockStyle.Fill;
            Margin = new Point(6, 6);
            Padding = new Point(3, 3);
            RequiredColor = Color.DarkRed;

            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            AutoScroll = false;

            TableName = tableName;
            Tables = new Dictionary<string, List<string>>();
            this.getSavedControlValueAction = new Action(GetSavedControlValues);
        }

        /// <summary>
        /// The last snapshot built by GetSavedControlValues. It is returned as-is once the control
        /// is disposed.
        /// </summary>
        Dictionary<string, object> savedValues = null;
        private Action getSavedControlValueAction;

        /// <summary>
        /// Skips labels, AutoCompleteTextboxInternal children and children whose TagInfo is marked
        /// UnBound. A multi-value child copies all of its entries, overwriting any keys already
        /// present. Other children add only their first occurrence by name, and unnamed children
        /// are skipped. So if a name occurs twice, the first plain child wins, but a later
        /// multi-value child still overwrites it.
        /// </summary>
        private void GetSavedControlValues()
        {
            savedValues = null;
            savedValues = new Dictionary<string, object>();

            if (this.Controls.Count > 0)
            {
                foreach (Control cntrl in this.Controls)
                {
                    try
                    {
                        if (cntrl is Label || cntrl is AutoCompleteTextboxInternal || (cntrl.HasTagInfo() && cntrl.GetTagInfo().UnBound))
                        {
                            continue;
                        }

                        if (cntrl.HasTagInfo())
                        {
                            cntrl.GetTagInfo();
                        }

                        if (cntrl is IMultiValueControl)
                        {
                            if (((IMultiValueControl)cntrl).Values != null)
                            {
                                foreach (var item in ((IMultiValueControl)cntrl).Values)
                                {
                                    this.savedValues[item.Key] = item.Value;
                                }
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(cntrl.Name) || savedValues.ContainsKey(cntrl.Name)) { continue; }

                            if (cntrl is CheckBox)
                            {
                                savedValues.Add(cntrl.Name, ((CheckBox)cntrl).Checked);
                            }
                            else if (cntrl is RadioButton)
                            {
                                savedValues.Add(cntrl.Name, ((RadioButton)cntrl).Checked);
                            }
                            else if (cntrl is ComboBox)
                            {
                                var item = ((ComboBox)cntrl).SelectedItem as ComboBoxItem;
                                // An empty string is stored when nothing is selected, or when the
                                // selected item is not a ComboBoxItem. Otherwise the item's Value
                                // is stored, not its display text.
                                savedValues.Add(cntrl.Name, item == null ? "" : item.Value);
                            }
                            else if (cntrl is AutoCompleteTextBox)
                            {
                                var item = ((AutoCompleteTextBox)cntrl).SelectedItem;
                                // The item's Tag is used when it is a string. Otherwise its
                                // Display text is used, and an empty string when nothing is
                                // selected.
                                savedValues.Add(cntrl.Name, item == null ? "" : (item.Tag == null || !(item.Tag is string) ? item.Display : item.Tag));
                            }
                            else if (cntrl is DateTimePicker)
                            {
                                savedValues.Add(cntrl.Name, ((DateTimePicker)cntrl).Value);
                            }
                            else if (cntrl is NullableDateTimePicker)
                            {
                                savedValues.Add(cntrl.Name, ((NullableDateTimePicker)cntrl).Value);
                            }
                            else
                            {
                                savedValues.Add(cntrl.Name, cntrl.Text);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Wraps the failure with the child's name, so the caller can tell which
                        // control could not be read.
                        throw new Exception("Error in 'GetSavedControlValues' for : " + cntrl.Name, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every parent change. Once the control sits under a top-level form, it subscribes
        /// to that form's Closing event.
        /// </summary>
        private void XmlRenderControl_ParentChanged(object sender, EventArgs e)
        {
            if (this.IsDisposed) { return; }
            
            if(this.TopLevelControl != null)
            {
                ((Form)this.TopLevelControl).Closing += new CancelEventHandler(XmlRenderControl_Closing);
            }
        }

        /// <summary>
        /// Stops scanning on each barcode text box while the form closes. It never sets Cancel, so
        /// closing goes ahead. Errors are reported and not rethrown.
        /// </summary>
        private void XmlRenderControl_Closing(object sender, CancelEventArgs e)
        {
            this.AutoScroll = false;
            if (!this.IsDisposed)
            {
                try
                {
                    foreach (object ctrl in this.Controls)
                    {
                        if (ctrl is BarcodeScannerTextBox)
                        {
                            ((BarcodeScannerTextBox)ctrl).TerminateScanning();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandling.HandleException(ex);
                }
            }
        }

        public Dictionary<string, List<string>> Tables { get; private set; }

        /// <summary>
        /// Each Dispose runs in its own try block, so one child that throws does not stop the
        /// others from being disposed.
        /// </summary>
        protected void DisposeXmlControls()
        {
            xmlControls.OfType<IDisposable>().ToList().ForEach(x =>
            {
                try
                {
                    x.Dispose();
                }
                catch (Exception) { }
            });
            xmlControls.Clear();
        }

        /// <summary>
        /// A scan counts as a change, so the scanned box's name goes into ChangedNames. The dirty
        /// flag is not set here.
        /// </summary>
        void XmlRenderControl_ScannedWithBarcodeReadEventArgs(object sender, BarcodeReadEventArgs e)
        {
            AddChanged((Control)sender);
        }

        void XmlRenderControl_StartScanning(object sender, EventArgs e) { }

        /// <summary>
        /// Acts only when the scanner box holds text. If its TagInfo.Validate is "NextControl", a
        /// focus move is handed to At.Do with a one-second delay, and Invoke runs it on the UI
        /// thread. Otherwise the handler sleeps for half a second on the calling thread and then
        /// calls Next on the work item's UIOwner, if there is one.
        /// </summary>
        void XmlRenderControl_EndScanning(object sender, EventArgs e)
        {
            Action action = null;
            try
            {
                if (sender is BarcodeScannerTextBox && ((BarcodeScannerTextBox)sender).Text.Length > 0)
                {
                    if (((BarcodeScannerTextBox)sender).Tag is TagInfo && "NextControl".Equals(((TagInfo)((BarcodeScannerTextBox)sender).Tag).Validate))
                    {
                        action = action ?? new Action(delegate()  {
                            this.Invoke(new Action(() => { focusNextControl((BarcodeScannerTextBox)sender); }));
                        });
                        ZenroLinExtensionMethods.At.Do(action, TimeSpan.FromSeconds(1));      
                    }
                    else
                    {
                        Thread.Sleep(500);
                        if (this.ParentWorkItem != null && this.ParentWorkItem.UIOwner != null)
                        {                            
                            this.ParentWorkItem.UIOwner.Next();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Selecting all the text on focus means the next keystroke replaces the old value.
        /// </summary>
        void XmlRenderControl_GotFocus(object sender, EventArgs e)
        {
            TextBox tbx = sender as TextBox;
            if (tbx != null) { tbx.SelectAll(); }
        }

        /// <summary>
        /// Shared change handler. It records the sender's name once, sets the dirty flag and raises
        /// ControlValueChanged. A named check box also moves focus on, because ticking it needs no
        /// further typing.
        /// </summary>
        void control_Changed(object sender, EventArgs e)
        {
            try
            {
                Control ctrl = (Control)sender;
                string name = ctrl.Name;
                if (!changedNames.Contains(name))
                {
                    changedNames.Add(name);
                }

                this.isDirty = true;

                if (!string.IsNullOrEmpty(name) && (ctrl is CheckBox)) { focusNextControl(ctrl); }

                if (this.ControlValueChanged != null)
                {
                    this.ControlValueChanged(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Walks the siblings after ctrl in the parent's child order. It skips labels, picture
        /// boxes, panels, hidden children and read-only text boxes, and focuses the first child
        /// left. For example, from index 2 with a Label at 3 and a TextBox at 4, the TextBox gets
        /// focus. If no candidate is left, focus stays where it is.
        /// </summary>
        private void focusNextControl(Control ctrl)
        {
            int idx = ctrl.Parent.Controls.GetChildIndex(ctrl);

            while (ctrl.Parent.Controls.Count > idx + 1)
            {
                Control nextCtrl = ctrl.Parent.Controls[idx + 1];
                if ((nextCtrl is Label) || (nextCtrl is PictureBox) || (nextCtrl is Panel) || 
                    (!nextCtrl.Visible) || (nextCtrl is TextBoxBase && ((TextBoxBase)nextCtrl).ReadOnly))
                {
                    idx++;
                }
                else
                {
                    nextCtrl.Focus();
                    return;
                }
            }
        }

        /// <summary>
        /// In a barcode field with RequiredLength above zero, Enter does not move focus. Instead
        /// AutoComplete is raised on the key-up that brings the text to exactly RequiredLength:
        /// with a length of 12, it fires on the twelfth character. Back and Delete never fire it.
        /// </summary>
        void XmlRenderControl_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                TextBoxBase tbx = sender as TextBoxBase;
                TagInfo ti = tbx.Tag as TagInfo;
                if (ti.FormatType == enumFormatType.BarCode && ti.RequiredLength > 0)
                {
                    //reset
                    if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete) { return; }

                    if (ti != null && ti.FormatType == enumFormatType.BarCode && tbx.Text.Length == ti.RequiredLength)
                    {
                        if (this.AutoComplete != null)
                        {
                            AutoComplete(this, EventArgs.Empty);
                        }
                    }
                }
                else if (e.KeyCode == Keys.Enter)
                {
                    focusNextControl(tbx);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Unlike ResetValues, unnamed children are skipped and date pickers are set to the current
        /// time. An auto-complete box falls through to an empty Text. Multi-value children have
        /// their Values emptied but not reloaded. The change list and dirty flag stay as they are.
        /// </summary>
        public void Clear()
        {
            if (this.Controls.Count > 0)
            {
                foreach (Control cntrl in this.Controls)
                {
                    if (cntrl is Label) { continue; }

                    if (cntrl is IMultiValueControl)
                    {
                        if (((IMultiValueControl)cntrl).Values != null)
                        {
                            ((IMultiValueControl)cntrl).Values.Clear();
                        }
                    }
                    else if (!string.IsNullOrEmpty(cntrl.Name))
                    {
                        if (cntrl is CheckBox)
                        {
                            ((CheckBox)cntrl).Checked = false;
                        }
                        else if (cntrl is RadioButton)
                        {
                            ((RadioButton)cntrl).Checked = false;
                        }
                        else if (cntrl is ComboBox)
                        {
                            ((ComboBox)cntrl).SelectedIndex = -1;
                        }
                        else if (cntrl is DateTimePicker)
                        {
                            ((DateTimePicker)cntrl).Value = DateTime.Now;
                        }
                        else if (cntrl is NullableDateTimePicker)
                        {
                            ((NullableDateTimePicker)cntrl).Value = null;
                        }
                        else
                        {
                            cntrl.Text = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops at the first problem. For a visible required child, it either scrolls to the child
        /// or shows the child's RequiredMessage, then returns false. A check box counts as filled
        /// only when it is checked; other children need non-empty text.
        /// </summary>
        public bool Validate()
        {
            if (this.Controls.Count > 0)
            {
                foreach (Control cntrl in this.Controls)
                {
                    if (cntrl.Tag is TagInfo)
                    {
                        TagInfo ti = (TagInfo)cntrl.Tag;
                        if (ti.Required && cntrl.Visible)
                        {
                            bool isValid = !string.IsNullOrEmpty(cntrl.Text);
                            if (cntrl is CheckBox)
                            {
                                isValid = ((CheckBox)cntrl).Checked;
                            }

                            if (!isValid)
                            {
                                cntrl.TryFocus();
                                int curTop = cntrl.Top;

                                // A field lying in the bottom 50 pixels or below, and below the
                                // current scroll position, is scrolled into view without a
                                // message. For example, with a height of 300, a field at Top 280
                                // is scrolled to, while one at Top 100 gets the message box.
                                if (curTop > this.Height - 50 &&
                                    this.AutoScrollPosition.Y < curTop && !(cntrl is WorkItemControls.DrawControl))
                                {
                                    this.AutoScrollPosition = new Point(0, curTop);
                                }
                                else
                                {
                                    ZenroLin.Mobile.Core.MessageBox.Show(ti.RequiredMessage, "Required", MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, ParentWorkItem == null ? null : ParentWorkItem.UIOwner as Form, 30);
                                } 

                                return false;
                            }
                        }

                        // Numeric is treated as a flag, so a format that also carries Decimal is
                        // checked here too. Empty text is not checked, because emptiness belongs
                        // to the required rule above.
                        if ((cntrl is TextBox) && (ti.FormatType & enumFormatType.Numeric) == enumFormatType.Numeric && !string.IsNullOrEmpty(cntrl.Text))
                        {
                            decimal d;
                            try
                            {
                                d = decimal.Parse(cntrl.Text);

                                // The bounds are strict: with MinValue 1, the value 1 passes and
                                // 0.5 is rejected.
                                if (ti.MinValue.HasValue && d < ti.MinValue.Value && ti.MinValue.HasValue)
                                {
                                    ZenroLin.Mobile.Core.MessageBox.Show(string.Format("{0} should be larger than {1}.", ti.Title, ti.MinValue), "Invalid",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                                    return false;
                                }

                                if (ti.MaxValue.HasValue && d > ti.MaxValue.Value && ti.MaxValue.HasValue)
                                {
                                    ZenroLin.Mobile.Core.MessageBox.Show(string.Format("{0} should be smaller than {1}.", ti.Title, ti.MaxValue), "Invalid",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                                    return false;
                                }

                                // Only formats with the Decimal flag are limited to two decimal
                                // places, tested on the value converted to double.
                                if ((ti.FormatType & enumFormatType.Decimal) == enumFormatType.Decimal && !CoreConvert.LessThan2DecimalPlaces((double)d))
                                {
                                    ZenroLin.Mobile.Core.MessageBox.Show(string.Format("{0} exceeds decimal precision of 2.", ti.Title), "Invalid",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                                    return false;
                                }      
                            }
                            catch
                            {
                                // A text that decimal.Parse cannot read ends up here and is
                                // reported as not numeric.
                                ZenroLin.Mobile.Core.MessageBox.Show(string.Format("{0} should be numeric.", ti.Display), "Invalid",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                                return false; 
                            }
                        }

                        if ((cntrl is TextBox) && ti.FormatType == enumFormatType.Email && !string.IsNullOrEmpty(cntrl.Text))
                        {
                            cntrl.Text = cntrl.Text.Trim().Replace(" ", "").Trim(',');

                            foreach (var email in cntrl.Text.Split(','))
                            {
                                if (!ZenroLinExtensionMethods.EmailValidationRegEx.IsMatch(email)) {
                                    ZenroLin.Mobile.Core.MessageBox.Show(string.Format("{0} is not a valid email addr. Check spaces and other invalid chars.",
                                        ti.Display), "Invalid Email Chars", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        public bool NonNumberEntered
        {
            get;
            set;
        }

        public string MappedKey
        {
            get;
            set;
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Tracked controls are disposed first. AutoScroll is reset only on the UI thread, and
        /// errors from that step are ignored, so the base Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DisposeXmlControls();
            try
            {
                if (!this.InvokeRequired)
                {
                    this.AutoScroll = false;
                }
            }
            catch { }
            
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // XmlRenderControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.Name = "XmlRenderControl";
            this.Size = new System.Drawing.Size(240, 297);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
