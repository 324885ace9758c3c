/*
 * Saves a dynamic form into the Routes table under the root work item. On a route's first save, a
 * generated route number, the current user's guid and the current time are added to the changed
 * values.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.RouteDynamicFormWorkItem)]
    public class RouteDynamicFormWorkItem : RootPersistableDynamicFormWorkItem
    {
        public override string TableName
        {
            get
            {
                return "Routes";
            }
        }

        protected override Dictionary<string, object> GetChangedValues(Dictionary<string, object> values)
        {
            var ret = base.GetChangedValues(values);

            // A number already stored for this root work item means the route was saved before, so
            // the generated fields are left unchanged.
            var number = DataAccess.ExecuteScalar<string>(QueryHelper.RouteNumber_Select, 
                PersistanceWorkItemGuid);

            if (string.IsNullOrEmpty(number))
            {
                // The number is the four-digit year, month and day, an underscore, hours and
                // minutes, a hyphen, then the user name.
                number = DateTime.Now.ToString("yyyMMdd_HHmm") + "-" + GlobalData.CurrentUser.UserName;
                ret["RouteNumber"] = number;
                ret["UserGuid"] = GlobalData.CurrentUser.UserGuid;
                ret["RouteDate"] = DateTime.Now;
                // The extra columns are registered on the form's Routes table so that the save
                // writes them; the Contains checks keep them from being added twice.
                var table = xmlRenderControl.Tables["Routes"];
                if (!table.Contains("RouteNumber"))
                    table.Add("RouteNumber");

                if (!table.Contains("UserGuid"))
                    table.Add("UserGuid");

                if (!table.Contains("RouteDate"))
                    table.Add("RouteDate");
            }

            return ret;
        }
    }
}
