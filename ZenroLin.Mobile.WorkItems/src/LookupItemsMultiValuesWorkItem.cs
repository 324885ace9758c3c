/*
 * Builds a dynamic checklist form from the lookup items of one group and writes each answer back
 * to the WorkItemLookupItems table. GetXMLDocument loads the items once, builds the form XML and
 * keeps their stored state keyed by code. GetValues fills the form from that state and marks which
 * codes are check boxes. Save then updates or inserts a row per bound value. After saving,
 * unchecked check boxes whose action names an SMS action send a text to the route vehicle's SIM or
 * the principal's SIM, and SMS failures are reported without undoing the saved rows.
 */
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Controls.Xml;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.CheckListGroupNameCheckBoxAndStringValues)]
    public class LookupItemsMultiValuesWorkItem : DynamicFormWorkItem
    {        
        /// <summary>
        /// Stored state of one lookup item for this work item; a null WorkItemLookupItemGuid means
        /// no row exists yet, so Save inserts instead of updating.
        /// </summary>
        protected class WorkItemLookupItem
        {
            public Guid? WorkItemLookupItemGuid { get; set; }
            public string Value { get; set; }
            public bool Checked { get; set; }
            public bool IsCheckBox { get; set; }

            public string Action { get; set; }
        }

        protected XmlDocument xmlDoc;
        /// <summary>
        /// Keyed by lookup item code and filled by GetXMLDocument; GetValues and Save both index
        /// it, so GetXMLDocument must have run first.
        /// </summary>
        protected Dictionary<string, WorkItemLookupItem> initialWorkItemLookupItems;
        public string GroupName { get; set; }

        public LookupItemsMultiValuesWorkItem()
            : base()
        {
            // GroupName starts as a fixed group and can be replaced before the form is built,
            // since GetXMLDocument reads it only on its first call.
            this.XmlForm = "Dynamic";
            this.TableName = "WorkItemLookupItems";
            this.GroupName = "Customer-Survey";
            SelfPersist = true;
        }

        protected override Dictionary<string, object> GetValues(XmlRenderControl rc, string sql)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // IsCheckBox is only learned here, from the rendered control's type, so Save relies on
            // GetValues having run; a code whose control is not a CheckBox, or is not found, is
            // treated as a text value.
            foreach (string key in initialWorkItemLookupItems.Keys)
            {
                var ctrl = rc.Controls.Find(key);
                if (ctrl is CheckBox)
                {
                    result[key] = initialWorkItemLookupItems[key].Checked;
                    initialWorkItemLookupItems[key].IsCheckBox = true;
                }
                else
                {
                    result[key] = initialWorkItemLookupItems[key].Value;
                }
            }
            return result;
        }

        protected override XmlDocument GetXMLDocument()
        {
            if (xmlDoc == null)
            {
                List<XmlLookupItem> list = new List<XmlLookupItem>();
                initialWorkItemLookupItems = new Dictionary<string, WorkItemLookupItem>();
                // Columns are read by position: 0 code, 1 name, 2 checked flag, 3 value, 4
                // existing row guid, 5 description, 6 action. A repeated code keeps the last row's
                // state in the dictionary, while every row is still added to the list.
                List<object[]> lookupItems = DataAccess.ExecuteObjectArrayList(string.Format(QueryHelper.CheckboxLookupItemsSelect, this.WorkItemGuid, GroupName));
                foreach (object[] item in lookupItems)
                {
                    XmlLookupItem lookupItem = new XmlLookupItem();
                    lookupItem.Code = item[0].ToString();
                    lookupItem.Name = item[1].ToString();
                    lookupItem.GroupName = GroupName;
                    lookupItem.Description = item[5].ToString();
                    lookupItem.Action = item[6].ToString();
                    initialWorkItemLookupItems[lookupItem.Code] = new LookupItemsMultiValuesWorkItem.WorkItemLookupItem() { Checked = CoreConvert.ChangeType<bool>(item[2]), Value = Convert.ToString(item[3]), WorkItemLookupItemGuid = CoreConvert.ToNullableGuid(item[4]), Action = lookupItem.Action };
                    list.Add(lookupItem);
                }
                // The document is cached, so later calls return the same form and do not reload
                // stored values.
                xmlDoc = list.ToXmlDocument();
            }
            return xmlDoc;
        }


        string principalSIM;
        public string PrincipalSIM
        {
            get
            {
                // The number is cached only once a non-null result comes back; a null result is
                // queried again on the next read.
                if (principalSIM == null)
                {
                    principalSIM = DataAccess.ExecuteScalar<string>(QueryHelper.Principal_PrincipalTelNo_Select, GlobalData.CurrentUser.PrincipalID);
                }
                return principalSIM;
            }
        }

        string rootVehicleSIM;
        public string RootVehicleSIM
        {
            get
            {
                if (rootVehicleSIM == null)
                {
                    // Keyed on the controller's root work item, not on this one.
                    rootVehicleSIM = DataAccess.ExecuteScalar<string>(QueryHelper.RouteVehicle_SIM_Select, WIController.Current.RootWorkItemGuid);
                }
                return rootVehicleSIM;
            }
        }

        public override void Save()
        {
            if (this.wi != null)
            {
                Dictionary<string, object> values = new Dictionary<string, object>();
                object txtValue;
                foreach (string name in xmlRenderControl.ValuesBoundKeys)
                {
                    if (xmlRenderControl.Values.ContainsKey(name))
                    {
                        txtValue = xmlRenderControl.Values[name];
                        // Empty answers are kept as empty strings, except for drop-down and
                        // decimal-list fields, which become null.
                        if (txtValue == null || string.IsNullOrEmpty(txtValue.ToString()))
                        {
                            if (xmlRenderControl.FindControlTagInfo(name).FormatType.HasEnum(TagFormatType.DropDown) ||
                                xmlRenderControl.FindControlTagInfo(name).FormatType.HasEnum(TagFormatType.DecimalList))
                                txtValue = null;
                        }
                        values.Add(name, txtValue);
                    }
                }
                SetData();
                WorkItemLookupItem lookupItem;
                string field;
                KeyValuePair<string, object> fieldValue;
                foreach (string itemKey in values.Keys)
                {
                    // Each bound key must be a code loaded by GetXMLDocument, otherwise the
                    // indexer throws. Check boxes write the Checked column and other fields write
                    // the Value column. For example, a box with a stored guid updates Checked on
                    // that row, while a code with no row gets a new row under a fresh guid.
                    lookupItem = initialWorkItemLookupItems[itemKey];
                    field = lookupItem.IsCheckBox ? "Checked" : "Value";
                    fieldValue = field.ToKeyValuePair(values[itemKey]);
                    if (lookupItem.WorkItemLookupItemGuid.HasValue)
                    {
                        DataAccess.Update(fieldValue, this.TableName, "WorkItemLookupItemGuid".ToKeyValuePair(lookupItem.WorkItemLookupItemGuid));
                    }
                    else
                    {
                        DataAccess.Insert(TableName, fieldValue,
                            "WorkItemGuid".ToKeyValuePair(this.WorkItemGuid),
                            "Code".ToKeyValuePair(itemKey),
                            "GroupName".ToKeyValuePair(GroupName),
                            "WorkItemLookupItemGuid".ToKeyValuePair(Guid.NewGuid()));
                    }
                }

                // Declared outside the try so that the catch can report the number and message in
                // use when sending failed.
                string PhoneNo = "";
                string Msg = "";
                #region Send SWITCH OFF SMS
                try
                {
                    foreach (string key in xmlRenderControl.ValuesBoundKeys)
                    {
                        if (xmlRenderControl.Values.ContainsKey(key))
                        {
                            var item = initialWorkItemLookupItems[key];

                            if (item.IsCheckBox && !string.IsNullOrEmpty(item.Action) && item.Action != null && item.Action.Contains("SMS"))
                            {
                                var value = xmlRenderControl.Values[key];

                                // Only unchecked items send, that is, where the value is null, "0"
                                // or "false" in any case. For example, an unchecked item coded
                                // Brakes with action SendVehicleSMS sends "SWITCHOFF-Brakes" to
                                // the route vehicle SIM.
                                if (value == null || value.ToString() == "0" || "false".Equals(value.ToString(), StringComparison.OrdinalIgnoreCase))
                                {
                                    if (item.Action == "SendVehicleSMS")
                                    {
                                        if (string.IsNullOrEmpty(RootVehicleSIM))
                                        {
                                            // A missing SIM throws into the catch below, which
                                            // skips the remaining items but lets Save go on to
                                            // dispose the form.
                                            throw new Exception("SendVehicleSMS - NO SIM :" + this.WorkItemGuid + ".Item:" + key);
                                        }
                                        PhoneNo = RootVehicleSIM;
                                        Msg = "SWITCHOFF-" + key;
                                    }
                                    else if (item.Action == "SendPrincipalSMS")
                                    {
                                        if (string.IsNullOrEmpty(PrincipalSIM))
                                        {
                                            throw new Exception("SendPrincipalSMS - NO SIM :" + this.WorkItemGuid + ".Item:" + key);
                                        }
                                        PhoneNo = PrincipalSIM;
                                        Msg = string.Format("Driver:{0},\r\nVehicle:{1},\r\nCheckList:{2},\r\nItem:{3}",
                                            GlobalData.CurrentUser.UserName,GlobalData.CurrentUser.VehicleRegNo,this.GroupName,key);
                                    }
                                    if (!string.IsNullOrEmpty(PhoneNo))
                                    {
                                        SendSMSWorkItem.SendSMS(PhoneNo, Msg);
                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception exc)
                {
                    ExceptionHandling.HandleException(new Exception(string.Format("Error in LookupItemsMultiValuesWorkItem SendSMS. SIM:{0}, MSG:{1}", PhoneNo, Msg) + Environment.NewLine + exc, exc));
                }
                #endregion
                // Disposing and clearing the form makes later Save calls do nothing until wi is
                // set again.
                wi.Dispose();
                wi = null;
            }
        }
    }
}
