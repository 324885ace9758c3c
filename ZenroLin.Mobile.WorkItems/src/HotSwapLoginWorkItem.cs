/*
 * Validates a dynamic login form against the server and accepts only users of the Driver type.
 * Each login result is cached per username and password for the lifetime of the instance, so
 * repeated validation of the same pair does not call the server again. Failed and null results are
 * cached too. A pair that once failed therefore keeps failing in this instance without a new
 * server call.
 */
using System;
using System.Collections.Generic;
using ZenroLin.Shared.Enums;
using ZenroLin.Mobile.Core;
using ZenroLin.Exceptions;
using ZenroLin.Shared.Core;
using ZenroLin.Shared;
using System.Windows.Forms;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.WorkItems;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile;
using ZenroLin.Mobile.Controller;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.HotSwapLogin)]
    public class HotSwapLoginWorkItem : SelfPersistableDynamicFormWorkItem
    {
        private Dictionary<string, ZenroLin.Shared.Core.LoginResult> logins;

        public HotSwapLoginWorkItem()
            : base()
        {
            // Embedded XML form and value table used by the base dynamic-form work item.
            XmlForm = "ZenroLin.Mobile.WorkItems.Login.HotSwapLoginWorkItem.xml";
            TableName = "WorkItemValues";

            //Cache the results of the logins already tried
            logins = new Dictionary<string, ZenroLin.Shared.Core.LoginResult>();
        }

        public override bool IsValid()
        {
            try
            {
                // Server login is attempted only once the base form validation has passed.
                if (base.IsValid())
                {
                    //ServerLogin login to the Server
                    string username = xmlRenderControl.Values["Varchar1"].ToString();
                    string password = xmlRenderControl.Controls.Find("password").Text;

                    // For example, user driver1 with password pw gives the key "driver1_pw".
                    string key = username + "_" + password;

                    ZenroLin.Shared.Core.LoginResult loginResult = null;
                    if (logins.ContainsKey(key))
                    {
                        loginResult = logins[key];
                    }
                    else
                    {
                        // The result is stored even when it is null or a rejection, so it is
                        // reused the next time.
                        logins[key] = loginResult = DataAccess.ServerLogin(username, password, false);
                    }

                    if (loginResult == null)
                    {
                        ValidationError = "Login failed.";
                        return false;
                    }

                    // An empty UserGuid marks a rejected login, and the server's message becomes
                    // the validation error.
                    if (loginResult.UserGuid == Guid.Empty)
                    {
                        ValidationError = loginResult.Message;
                        return false;
                    }
                    else
                    {
                        if (loginResult.UserTypeID == (int)enumUserTypes.Driver)
                        {
                            return true;
                        }
                        else
                        {
                            ValidationError = "Login failed. User is not a Driver";
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message is shown as the validation error and also reported.
                ValidationError = ex.Message;
                ExceptionHandling.HandleException(ex);
                return false;
            }

            // Reached when base validation fails, leaving the base class's error in place.
            return false;
        }
    }
}
