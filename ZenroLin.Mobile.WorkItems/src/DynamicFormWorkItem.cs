/*
 * Shows an XML-defined form as a work item dialog, loads its field values from the database,
 * validates them and saves only the fields that changed. DoWork builds the render control once,
 * resolves the persistence key, reads each table the control lists, lays OverrideValues over the
 * result and shows the dialog; later calls reuse the control. IsValid chains base checks, control
 * checks, odometer checks and an optional SQL check with retries and supervisor approval, then
 * marks override keys as changed. Save writes those changed values per table, updates GPS distance
 * on the odometer row and disposes the dialog. GetMenuItems offers Add entries built from work
 * item templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.Core;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using System.Xml;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.Controller;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Devices.GPS;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.DynamicForm)]
    public class DynamicFormWorkItem : WorkItemBase, IHasMenuItems, IDynamicFormWorkItem
    {
        /// <summary>
        /// Defaults: values go to the WorkItemValues table and odometer checks run in IsValid.
        /// </summary>
        public DynamicFormWorkItem()
        {
            TitleTemplates = new Dictionary<string, string>();
            TableName = "WorkItemValues";
            ValidateOdometerReading = true;
        }

        /// <summary>
        /// When true and the form has an OdometerReading field, IsValid passes the decision to
        /// OdometerReadingExtensionMethods.ValidateOdometerReading after the control's own checks
        /// succeed.
        /// </summary>
        public bool ValidateOdometerReading { get; set; }

        public Dictionary<string, string> TitleTemplates { get; private set; }

        public virtual string ValidateWorkItemSQL { get; set; }

        /// <summary>
        /// Null lets ValidateWorkItemSQL reject without limit. A number is how many rejections are
        /// shown before IsValid takes the supervisor path. It is decremented in place, so the count
        /// carries across calls.
        /// </summary>
        public int? ValidateWorkItemSQLRetryCounter { get; set; }

        public bool SupervisorAuthorization { get; set; }

        /// <summary>
        /// Name of the form value that SetData copies into Data; when empty or absent, SetData
        /// falls back to a form with exactly one value.
        /// </summary>
        public string DataField { get; set; }

        private string xmlForm;
        public virtual string XmlForm
        {
            get
            {
                return xmlForm;
            }
            set
            {
                this.xmlForm = value;
            }
        }

        private bool selfPersist = false;
        /// <summary>
        /// Setting this true clears RootPersist, so at most one of the two is true; setting it
        /// false leaves RootPersist as it was.
        /// </summary>
        public bool SelfPersist
        {
            get
            {
                return this.selfPersist;
            }
            set
            {
                this.selfPersist = value;
                if (this.selfPersist)
                {
                    this.RootPersist = false;
                }
            }
        }

        private bool rootPersist = false;
        /// <summary>
        /// Mirror of SelfPersist. The two setters call each other only when the new value is true,
        /// and the other side is then set false, so they never loop.
        /// </summary>
        public bool RootPersist
        {
            get
            {
                return this.rootPersist;
            }
            set
            {
                this.rootPersist = value;
                if (this.rootPersist)
                {
                    this.SelfPersist = false;
                }
            }
        }

        Dictionary<string, object> overrideValues = new Dictionary<string, object>();
        /// <summary>
        /// Values laid over those loaded from the database when the form is first built. They are
        /// marked as changed once the form validates, so Save writes them even if the user never
        /// touched them. ODOTraveledOverride fills the GPS distance and odometer entries.
        /// </summary>
        public virtual Dictionary<string, object> OverrideValues
        {
            get
            {
                return this.overrideValues;
            }
        }

        /// <summary>
        /// Picks the guid the data is stored under, in this order: its own guid when SelfPersist,
        /// the controller's root work item when RootPersist, the parent when one is set, else its
        /// own guid. For example, with neither flag set and no parent, the work item's own guid is
        /// used.
        /// </summary>
        public override Guid PersistanceWorkItemGuid
        {
            get
            {
                if (this.SelfPersist)
                {
                    return this.WorkItemGuid;
                }
                else if (this.RootPersist)
                {
                    return WIController.Current.RootWorkItemGuid;
                }
                else if (this.ParentWorkItemGuid != Guid.Empty)
                {
                    return this.ParentWorkItemGuid;
                }
                else
                {
                    return this.WorkItemGuid;
                }
            }
        }

        /// <summary>
        /// Builds the SELECT for one table from the control's column list, keyed by
        /// PersistanceKeyName and PersistanceGuid. It must therefore run after DoWork has resolved
        /// PersistanceGuid.
        /// </summary>
        protected virtual string GetSelectStatement(XmlRenderControl rc, string tableName, string[] columns)
        {
            return DynamicFormWorkItemExtensionMehods.GetSelectStatement(rc, tableName, PersistanceKeyName, PersistanceGuid, columns);
        }

        protected virtual Dictionary<string, object> GetValues(XmlRenderControl rc, string sql)
        {
            return DynamicFormWorkItemExtensionMehods.GetValues(rc, sql);
        }

        protected virtual XmlDocument GetXMLDocument()
        {
            return StyleManager.GetXmlRenderDocument(this.XmlForm);
        }

        /// <summary>
        /// Kept between DoWork calls. While it is non-null, DoWork reuses the built form instead of
        /// reloading it, and IsValid, SetData, Save and GetChangedValues read the entered values
        /// from it.
        /// </summary>
        public XmlRenderControl xmlRenderControl;
        protected WorkItemForm<XmlRenderControl> wi;
        /// <summary>
        /// Any exception here, including the missing-form check, is reported through
        /// ExceptionHandling and cancels the work item instead of propagating.
        /// </summary>
        protected override void DoWork()
        {
            try
            {
                if (XmlForm == null)
                {
                    throw new Exception(string.Format("Workitem '{0}' ({1}) has no specified xml form to display.", this.Name, this.WorkItemGuid));
                }

                // Only the first call, or the first after a cancelled dialog, builds the control
                // and loads data.
                if(this.xmlRenderControl == null)
                {
                    XmlDocument xmlDoc = GetXMLDocument();
                    XmlRenderControl xmlRenderControl = new XmlRenderControl(xmlDoc, this);
                    xmlRenderControl.ControlValueChanged += new EventHandler<EventArgs>(ControlValueChanged);
                    xmlRenderControl.Dock = DockStyle.Fill;

                    wi = WorkItemForm.GetWIForm(this, xmlRenderControl);

                    // An optional query can replace the persistence guid; it receives this work
                    // item's guid and its parent's guid. This must come before the table reads
                    // below, which select by PersistanceGuid.
                    if (!string.IsNullOrEmpty(this.PersistanceGuidSelectSQL))
                    {
                        PersistanceGuid = DataAccess.ExecuteScalarParams<Guid>(this.PersistanceGuidSelectSQL, new SqlCeParameter("WorkItemGuid", this.WorkItemGuid), new SqlCeParameter("ParentWorkItemGuid", this.ParentWorkItemGuid));
                    }
                    // Assigned before ODOTraveledOverride, which returns at once while the field
                    // is null.
                    this.xmlRenderControl = xmlRenderControl;

                    // Reads the control's Values before the database values are assigned and only
                    // fills OverrideValues; AssignOverrideValues then lays those over the loaded
                    // values.
                    ODOTraveledOverride();

                    Dictionary<string, object> values = new Dictionary<string, object>();
                    // Merges every table's row into one dictionary keyed by field name. A name
                    // loaded from two tables makes Add throw, and the outer catch turns that into
                    // a cancelled work item.
                    foreach (KeyValuePair<string, List<string>> table in xmlRenderControl.Tables)
                    {
                        string sql = GetSelectStatement(xmlRenderControl, table.Key, table.Value.ToArray());
                        foreach (KeyValuePair<string, object> kvp in GetValues(xmlRenderControl, sql))
                        {
                            try
                            {
                                values.Add(kvp.Key, kvp.Value);
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                        }
                    }

                    // Overrides replace loaded values with the same key and add keys that no table
                    // returned.
                    AssignOverrideValues(values);
                    xmlRenderControl.Values = values;
                    Cursor.Current = Cursors.Default;

                    this.BeforeDialog();
                }
                else
                {
                    ODOTraveledOverride();
                }

                if (this.wi != null)
                {
                    // Any result other than OK drops the control, so the next DoWork rebuilds and
                    // reloads the form, and the work item is cancelled.
                    if (wi.ShowDialog() != DialogResult.OK)
                    {
                        this.xmlRenderControl = null;
                        base.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
                base.Cancel = true;
            }
        }

        /// <summary>
        /// Assigns by key, so an override wins over any loaded value.
        /// </summary>
        protected virtual void AssignOverrideValues(Dictionary<string, object> values)
        {
            foreach (KeyValuePair<string, object> keyValue in OverrideValues)
            {
                values[keyValue.Key] = keyValue.Value;
            }
        }


        public virtual void ControlValueChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Fills OverrideValues for forms with a GPSDistanceTraveled field: the tracked distance
        /// and, optionally, a default odometer reading derived from the previous one. Errors are
        /// reported and swallowed, so DoWork carries on.
        /// </summary>
        public void ODOTraveledOverride()
        {
            try
            {
                if (this.xmlRenderControl == null || this.xmlRenderControl.IsDisposed)
                {
                    return;
                }

                Dictionary<string, object> values = this.xmlRenderControl.Values;
                if (values.ContainsKey("GPSDistanceTraveled"))
                {
                    double distanceTraveled = 0;
                    // The distance stays 0 unless tracking is on and the status is Active,
                    // Cancelled, Completed or Forfeit; any other status, or a zero tracked
                    // distance, leaves 0.
                    if (AppConfig.TrackDistance)
                    {
                        if (this.WorkItemStatus == enumWorkItemStatusses.Active || this.WorkItemStatus == enumWorkItemStatusses.Cancelled || this.WorkItemStatus == enumWorkItemStatusses.Completed || this.WorkItemStatus == enumWorkItemStatusses.Forfeit)
                        {
                            GPSUtil.Current.FlushDistance();
                            if (GPSUtil.Current.Distance != 0)
                            {
                                // Divides by 1000 and rounds to two places; for example, 12340
                                // becomes 12.34.
                                distanceTraveled = Math.Round((GPSUtil.Current.Distance / 1000), 2);
                            }
                        }
                    }

                    // Written whenever the field exists, so a form that is not tracking gets 0
                    // rather than the loaded value.
                    OverrideValues["GPSDistanceTraveled"] = distanceTraveled;

                    string odometerReadingName = "OdometerReading";

                    // The odometer default applies only when config asks for it, the form has an
                    // OdometerReading field, and that field's Validate tag is OdoAgainstPrevious
                    // in any letter case.
                    if (AppConfig.DefaultdometerReadingWhenValidatingPrevious)
                    {
                        if (values.ContainsKey(odometerReadingName))
                        {
                            TagInfo tagInfo = this.xmlRenderControl.FindControlTagInfo(odometerReadingName);
                            if (tagInfo != null)
                            {
                                if ("OdoAgainstPrevious".Equals(tagInfo.Validate, StringComparison.OrdinalIgnoreCase))
                                {
                                    OdometerReadingExtensionMethods.Odo odo = OdometerReadingExtensionMethods.GetPreviousOdometer(this);
                                    if (odo != null)
                                    {
                                        if (odo.Value != null)
                                        {
                                            // Previous reading plus the whole part of the
                                            // distance: with a previous reading of 50000 and 12.34
                                            // travelled, the field defaults to 50012.
                                            OverrideValues[odometerReadingName] = odo.Value + (int)distanceTraveled;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        public virtual void BeforeDialog()
        {

        }
        /// <summary>
        /// Copies one form value into Data as a string. It uses the DataField value when present,
        /// otherwise the only value of a one-field form unless that field is SignatureData or
        /// LicenseDiskData; in any other case Data is left unchanged.
        /// </summary>
        protected virtual void SetData()
        {
            if (this.xmlRenderControl != null && !this.xmlRenderControl.IsDisposed)
            {
                try
                {
                    Dictionary<string, object> values = this.xmlRenderControl.Values;
                    if (!string.IsNullOrEmpty(this.DataField) && values.ContainsKey(this.DataField))
                    {
                        this.Data = values[DataField].ToString();
                    }
                    else if (values.Count == 1 && !values.ContainsKey("SignatureData") && !values.ContainsKey("LicenseDiskData"))
                    {
                        // With exactly one entry, FirstOrDefault returns it. A null value there
                        // throws, and the catch reports it with the DataField name.
                        this.Data = values.FirstOrDefault().Value.ToString();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandling.HandleException(new Exception("Error DynamicFormWorkItem.SetData('" + this.DataField + "')", ex));
                }
            }
        }

        public bool isValid = false;

        /// <summary>
        /// Runs the checks in order: base rules, a live control, the control's own rules, then
        /// SetData, odometer validation and ValidateWorkItemSQL. Each later check runs only if the
        /// earlier ones passed.
        /// </summary>
        public override bool IsValid()
        {
            this.isValid = base.IsValid();
            if (this.isValid)
            {
                try
                {
                    // No control means DoWork never built the form, so the work item cannot be
                    // valid.
                    if (this.xmlRenderControl == null)
                    {
                        return false;
                    }
                    this.isValid = this.xmlRenderControl.IsValid();
                    if (this.isValid && !this.xmlRenderControl.IsDisposed)
                    {

                        // Data is set before the odometer and SQL checks, so it holds the entered
                        // value even when those checks reject.
                        SetData();

                        Dictionary<string, object> values = xmlRenderControl.Values;

                        if(ValidateOdometerReading && values.ContainsKey("OdometerReading"))
                        {

                            // For the license-and-odometer work item, a non-empty VehicleRegNo
                            // from the form is stored on the current user before the odometer
                            // check runs.
                            if (this is ScanLicOdometerReadingWorkItem
                                && !string.IsNullOrEmpty(values.GetValue<string>("VehicleRegNo")))
                            {
                                GlobalData.CurrentUser.VehicleRegNo = values.GetValue<string>("VehicleRegNo");
                            }

                            this.isValid = OdometerReadingExtensionMethods.ValidateOdometerReading(this);
                        }

                        if(this.isValid)
                        {
                            if (!string.IsNullOrEmpty(ValidateWorkItemSQL))
                            {
                                // Parameter names are the form's value keys, so the SQL can refer
                                // to any form field by name alongside @PersistanceWorkItemGuid.
                                List<SqlCeParameter> parameters = new List<SqlCeParameter>()
                                {
                                    new SqlCeParameter(){ ParameterName = "PersistanceWorkItemGuid", Value = this.PersistanceWorkItemGuid}
                                };

                                foreach (KeyValuePair<string, object> kvp in values)
                                {
                                    parameters.Add(new SqlCeParameter() { ParameterName = kvp.Key, Value = kvp.Value });
                                }

                                string errMsg = DataAccess.ExecuteScalarParams<string>(ValidateWorkItemSQL, parameters.ToArray());

                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    // Without a retry counter every failure shows the message
                                    // and rejects. While retries remain, each failure uses one,
                                    // shows the message and rejects. For example, with a counter
                                    // of 2, the third failure moves on to supervisor approval.
                                    if (this.ValidateWorkItemSQLRetryCounter == null || this.ValidateWorkItemSQLRetryCounter > 0)
                                    {
                                        if (this.ValidateWorkItemSQLRetryCounter != null)
                                        {
                                            this.ValidateWorkItemSQLRetryCounter--;
                                        }

                                        MessageBox.Show(errMsg);
                                        return false;
                                    }
                                    else
                                    {
                                        // Reached only with a counter at 0 or below. Once a
                                        // supervisor has approved, later failures fall through as
                                        // valid without another prompt. Without
                                        // SupervisorAuthorization, the form is rejected with no
                                        // message.
                                        if (this.ValidateWorkItemSQLRetryCounter != null && this.ValidateWorkItemSQLRetryCounter <= 0 && !this.isValidSupervisorAuthorization)
                                        {
                                            if (this.SupervisorAuthorization)
                                            {
                                                SupervisorAuthorization sauth = new SupervisorAuthorization();
                                                if (sauth.ShowDialog() != DialogResult.OK)
                                                {
                                                    return false;
                                                }
                                                else
                                                {
                                                    isValidSupervisorAuthorization = true;
                                                }
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Marks each override key as changed, skipping keys already listed, so
                        // GetChangedValues includes the overrides in the next Save.
                        if (isValid)
                        {
                            foreach (KeyValuePair<string, object> item in this.OverrideValues.Where(p => !xmlRenderControl.ChangedNames.Contains(p.Key)))
                            {
                                this.xmlRenderControl.ChangedNames.Add(item.Key);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandling.HandleException(ex);
                }
            }
            return this.isValid;
        }

        /// <summary>
        /// Set after a supervisor approves a failed ValidateWorkItemSQL check. Nothing in this
        /// class clears it, so the approval holds for later IsValid calls on this instance.
        /// </summary>
        public bool isValidSupervisorAuthorization = false;

        /// <summary>
        /// Saves only the changed values whose names are columns of this table, under
        /// PersistanceGuid and PersistanceKeyName.
        /// </summary>
        protected virtual void SaveWorkItemData(KeyValuePair<string, List<string>> table, Dictionary<string, object> changedValues)
        {
            DataAccess.SaveWorkItemData(this.PersistanceGuid, table.Key, this.PersistanceKeyName, changedValues.Where(kv => table.Value.Contains(kv.Key)).ToDictionary(v => v.Key, v => v.Value));
        }

        /// <summary>
        /// Writes changed values, updates the odometer row's GPS distance when tracking, offers a
        /// repeat, then disposes the dialog form. Failures are reported and also shown to the user
        /// in a message box.
        /// </summary>
        public override void Save()
        {
            try
            {
                if (this.xmlRenderControl != null && !this.xmlRenderControl.IsDisposed)
                {
                    Dictionary<string, object> values = this.xmlRenderControl.Values;
                    // Only names the control records as changed, plus override keys added by
                    // IsValid, are saved; untouched fields keep their stored values.
                    Dictionary<string, object> changedValues = this.GetChangedValues(values);

                    foreach (KeyValuePair<string, List<string>> table in xmlRenderControl.Tables)
                    {
                        this.SaveWorkItemData(table, changedValues);
                    }

                    if (AppConfig.TrackDistance && values.ContainsKey("GPSDistanceTraveled"))
                    {
                        // The odometer row is found by this work item's own guid, not by
                        // PersistanceGuid.
                        Guid odometerReadingGuid = DataAccess.ExecuteScalarParams<Guid>(@"SELECT OdometerReadingGuid FROM OdometerReadings 
                                                                         WHERE WorkItemGuid = @WorkItemGuid", new SqlCeParameter("WorkItemGuid", this.WorkItemGuid));

                        GPSUtil.Current.FlushDistance();

                        // Flushed just before and written as the raw distance, unlike the divided
                        // and rounded value ODOTraveledOverride puts in the form.
                        DataAccess.ExecuteNonQueryParams(@"UPDATE OdometerReadings SET GPSDistanceTraveled = @GPSDistanceTraveled 
                                                                WHERE OdometerReadingGuid = @OdometerReadingGuid", new SqlCeParameter("OdometerReadingGuid", odometerReadingGuid), new SqlCeParameter("GPSDistanceTraveled", GPSUtil.Current.Distance));

                        // The tracker's distance is reset with this odometer row's guid after the
                        // distance has been stored.
                        GPSUtil.Current.ResetDistance(odometerReadingGuid);

                    }

                    this.PromptRepeat();
                }
                // Runs even when the control is gone, so the dialog form is released after every
                // save that does not throw.
                if (this.wi != null)
                {
                    this.wi.Dispose();
                    this.wi = null;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex, true);
                MessageBox.Show(this.UIOwner as Form, String.Format("Save Failed: {0}. Please recomplete the form and try again.", ex));
            }
        }

        /// <summary>
        /// Builds the values to save from ChangedNames, skipping names with no current value. Null
        /// or empty values of Date or DateTime fields become null; other empty values are kept, so
        /// an empty text field saves an empty string.
        /// </summary>
        protected virtual Dictionary<string, object> GetChangedValues(Dictionary<string, object> values)
        {
            Dictionary<string, object> changedValues = new Dictionary<string, object>();
            foreach (string name in this.xmlRenderControl.ChangedNames)
            {
                if (values.ContainsKey(name))
                {
                    object value = values[name];
                    if (value == null || string.IsNullOrEmpty(value.ToString()))
                    {
                        if ((this.xmlRenderControl.FindControlTagInfo(name).FormatType & enumFormatType.Date) == enumFormatType.Date || (this.xmlRenderControl.FindControlTagInfo(name).FormatType & enumFormatType.DateTime) == enumFormatType.DateTime)
                        {
                            value = null;
                        }
                    }

                    changedValues.Add(name, value);
                }
            }

            return changedValues;
        }

        public override void Delete()
        {
            this.wi.Dispose();
            this.wi = null;
        }

        public bool? addMenuItems = null;
        /// <summary>
        /// An explicit value set here wins; otherwise the AddLeaveMenuItems setting decides.
        /// </summary>
        public bool AddMenuItems
        {
            get
            {
                if (this.addMenuItems != null)
                {
                    return this.addMenuItems.Value;
                }

                return AppConfig.AddLeaveMenuItems;
            }
            set
            {
                this.addMenuItems = value;
            }
        }

        /// <summary>
        /// Returns at most one top-level item: none when disabled or when no template matches, a
        /// single "Add &lt;name&gt;" item for one template, or an "Add" item with one child per
        /// template.
        /// </summary>
        public MenuItem[] GetMenuItems()
        {
            if (!this.AddMenuItems)
            {
                return new MenuItem[] { };
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(QueryHelper.WorkItemTemplatesSelect_FromParentWorkitemGuid);

            // An optional config filter is appended to the base query as an extra AND condition.
            if (!string.IsNullOrEmpty(AppConfig.MenuWorkItemTemplateFilter))
            {
                sb.Append(" AND ");
                sb.Append(AppConfig.MenuWorkItemTemplateFilter);
            }
            // Sorting by template name is added only if the query text does not already contain
            // that exact ORDER BY.
            if (!sb.ToString().Contains("ORDER BY WorkItemTemplates.WorkItemTemplateName"))
            {
                sb.Append(" ORDER BY WorkItemTemplates.WorkItemTemplateName");
            }

            List<object[]> data = DataAccess.ExecuteObjectArrayList(sb.ToString(),
                                        new SqlCeParameter() { ParameterName = "UserTypeID", Value = GlobalData.CurrentUser.UserTypeID },
                                        new SqlCeParameter() { ParameterName = "WorkItemGuid", Value = this.WorkItemGuid },
                                        new SqlCeParameter() { ParameterName = "ParentWorkItemGuid", Value = this.ParentWorkItemGuid });

            MenuItem mnuItem = null;
            if (data.Count == 0)
            {
                return new MenuItem[] { };
            }
            else if (data.Count == 1)
            {
                // Each row holds the template guid at index 0 and its display name at index 1.
                object[] objList = data[0];
                mnuItem = new TemplateMenuItem();
                mnuItem.Text = string.Format("Add {0}", objList[1]);
                ((TemplateMenuItem)mnuItem).WorkItemTemplateGuid = new Guid(Convert.ToString(objList[0]));
                mnuItem.Click += new EventHandler(mnuAddWorkItem_Click);

            }
            else
            {
                mnuItem = new MenuItem();
                mnuItem.Text = "Add";

                foreach (object[] objList in data)
                {
                    TemplateMenuItem mnu = new TemplateMenuItem();
                    mnu.Text = Convert.ToString(objList[1]);
                    mnu.WorkItemTemplateGuid = new Guid(Convert.ToString(objList[0]));
                    mnu.Click += new EventHandler(mnuAddWorkItem_Click);
                    mnuItem.MenuItems.Add(mnu);
                }
            }

            return new MenuItem[] { mnuItem };
        }

        void mnuAddWorkItem_Click(object sender, EventArgs e)
        {
            Guid wiTemplateGuid = ((TemplateMenuItem)sender).WorkItemTemplateGuid;
            // New work items are created from the chosen template under the parent of the
            // controller's current work item, not this work item's own parent, and then passed to
            // ExecuteAndReload.
            WIController.Current.ExecuteAndReload(DataAccess.CreateWorkItemsFromTemplate(wiTemplateGuid, false, true,WIController.Current.CurrentWorkItem.ParentWorkItemGuid));
        }

        /// <summary>
        /// Passes the name to the control's AddChanged; does nothing before DoWork has built the
        /// control.
        /// </summary>
        protected void AddChanged(string name)
        {
            if (this.xmlRenderControl != null)
            {
                this.xmlRenderControl.AddChanged(name);
            }
        }
    }

}
