/*
 * Lets the user pick a principal on a dynamic form stored in WorkItemValues, where the Varchar1
 * field holds the principal ID. Save copies a changed ID onto the current user, both in memory and
 * in the Users table, then lets the base class persist the form values. Errors in either step go
 * to ExceptionHandling and are not rethrown.
 */
using System;
using System.Collections.Generic;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;
using ZenroLin.Shared.Enums;
using ZenroLin.Shared;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.PrincipalSelect)]
    public class PrincipalSelectFormWorkItem : SelfPersistableDynamicFormWorkItem
    {
        public PrincipalSelectFormWorkItem()
        {
            XmlForm = "ZenroLin.Mobile.WorkItems.Principal.PrincipalSelectWorkItem.xml";
            TableName = "WorkItemValues";
        }

        public override void BeforeDialog()
        {
            base.BeforeDialog();

            // A failure while marking Varchar1 is handled here and does not stop the dialog.
            try
            {
                // Mark as active
                xmlRenderControl.AddChanged("Varchar1");
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        public override void Save()
        {
            try
            {
                if (xmlRenderControl.Values.ContainsKey("Varchar1"))
                {
                    // Mark as active
                    xmlRenderControl.AddChanged("Varchar1");

                    var newPrincipalID = xmlRenderControl.Values["Varchar1"].ToString();

                    // A missing or empty principal ID leaves the user unchanged, but base.Save
                    // below still runs.
                    if (!string.IsNullOrEmpty(newPrincipalID))
                    {
                        // Check if principalid was specified
                        if (GlobalData.CurrentUser.PrincipalID != newPrincipalID)
                        {
                            // Update denormalized PrincipalID
                            GlobalData.CurrentUser.PrincipalID = newPrincipalID;

                            // Update
                            var insertedValues = new List<KeyValuePair<string, object>>();
                            // The Users row is written only when the ID differs, so saving the
                            // same principal again causes no Users update.
                            insertedValues.Add("PrincipalID".ToKeyValuePair(GlobalData.CurrentUser.PrincipalID));

                            // Update the principal
                            DataAccess.Update(insertedValues, "Users", "UserGuid".ToKeyValuePair(GlobalData.CurrentUser.UserGuid));
                        }
                    }
                }

                // Save the rest
                base.Save();
            }
            catch (Exception ex)
            {
                // If the principal update throws, base.Save is skipped and the exception is
                // handled, not rethrown.
                ExceptionHandling.HandleException(ex);
            }
        }
    }
}
