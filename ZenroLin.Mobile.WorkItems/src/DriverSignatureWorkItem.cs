/*
 * Fills a driver signature form's SignatureBy field with the signed-in user's display name when
 * the value is missing, null or empty. A name that is already present is left unchanged, and the
 * values are then passed to the base signature work item.
 */
using ZenroLin.Mobile.Core;
using System.Collections.Generic;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(Shared.Enums.enumWorkItemTypes.DriverSignature)]
    public class DriverSignatureWorkItem : SignatureWorkItem
    {
        protected override void AssignOverrideValues(Dictionary<string, object> values)
        {
            string currentUser = GlobalData.CurrentUser.DisplayName;

            if (!values.ContainsKey("SignatureBy"))
                values.Add("SignatureBy", currentUser);
            else if (values["SignatureBy"] == null || string.IsNullOrEmpty(values["SignatureBy"].ToString()))
                values["SignatureBy"] = currentUser;

            base.AssignOverrideValues(values);
        }
    }
}
