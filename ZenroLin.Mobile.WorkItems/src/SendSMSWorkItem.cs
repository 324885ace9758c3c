/*
 * Lets the user compose and send a text message, and offers a static helper that logs a message
 * and then sends it. DoWork shows an SMS control addressed to Number and sends only when the
 * dialog returns OK. Save and Delete do nothing, so the work item stores no data of its own.
 * SendSMS records the message in the Messages table as unsent, sends it, and then marks that
 * record as sent.
 */
using System;
using System.Collections.Generic;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.WinApi;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls.WorkItemControls;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.SendSMS)]
    public class SendSMSWorkItem : WorkItemBase   
    {
        public string NumberDisplay { get; set; }
        public string Number { get; set; }

        protected override void DoWork()
        {
            SMSControl c = new SMSControl();
            c.Destination = Number;
            // NumberDisplay replaces the displayed destination only when it is given; otherwise
            // the control's own display is kept.
            if (!string.IsNullOrEmpty(NumberDisplay))
                c.DestinationDisplay = NumberDisplay;
            WorkItemForm wi = WorkItemForm.ShowControl<SMSControl>(this, c);
            if (wi.DialogResult == DialogResult.OK)
            { 
                c.SendSMS();
            }
            // The form is disposed only after the control has sent, so the control is still usable
            // during SendSMS.
            wi.Dispose();
            wi = null;
        }

        public override void Save()
        {
        }

        public override void Delete()
        {
        }

        public static bool SendSMS(string sim, string smsMSg)
        {
            // The result reports only whether sending succeeded; a failed insert is handled and
            // doesn't stop the send.
            bool result = false;
            Guid messageGuid = Guid.NewGuid();
            try
            {
                //save it to the DB
                DataAccess.Insert("Messages",
                                  "UserGuid".ToKeyValuePair(GlobalData.CurrentUser.UserGuid),
                                  "MessageGuid".ToKeyValuePair(messageGuid),
                                  "MessageBody".ToKeyValuePair(smsMSg),
                                  "Sent".ToKeyValuePair(false),
                                  "Received".ToKeyValuePair(true),
                                  "Date".ToKeyValuePair(DateTime.Now.ToUniversalTime()),
                                  "CreationDate".ToKeyValuePair(DateTime.Now.ToUniversalTime())
                                  );
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }

            try
            {
                //send the message
                Functions.SendSmsMessage(sim, smsMSg);
                // The result is set before the update, so a failure while marking the record as
                // sent still returns true.
                result = true;

                var values = new List<KeyValuePair<string, object>>();
                values.Add("Sent".ToKeyValuePair(true));
                values.Add("SentDate".ToKeyValuePair(DateTime.Now.ToUniversalTime()));
                DataAccess.Update(values, "Messages",
                        "MessageGuid".ToKeyValuePair(messageGuid));
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }

            return result;
        }
    }
}
