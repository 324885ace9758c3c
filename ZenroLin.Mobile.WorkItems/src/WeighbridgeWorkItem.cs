/*
 * Captures a weighbridge ticket in a barcode scanner textbox, parses its text into form fields and
 * saves the form to the Weighbridges table. Parsing is triggered in three ways: when a scan ends,
 * when the textbox loses focus, and by a one-second timer that picks up keyboard edits flagged in
 * KeyUp. Save parses once more before the base save, so the latest ticket text is stored. When
 * PromptRepeat is set, Save then asks whether to create a new trip from the trip template, placed
 * right after the parent work item, and reloads.
 */
using System;
using ZenroLin.Mobile.Core;
using System.Windows.Forms;
using ZenroLin.Mobile.Controller;
using System.Threading;
using System.Data.SqlServerCe;
using ZenroLin.Shared.Configuration;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Controls;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.Weighbridge)]
    public class WeighbridgeWorkItem : SelfPersistableDynamicFormWorkItem
    {
        public const string XmlFormFile = "ZenroLin.Mobile.WorkItems.Weighbridge.Scan_Ticket.xml";
        public const string WeighbridgesTableName = "Weighbridges";

        /// <summary>
        /// Set by KeyUp and cleared by the timer after parsing, so several keystrokes within one
        /// tick lead to a single parse.
        /// </summary>
        private bool ticketDataModified;

        public bool PromptRepeat { get; set; }

        protected BarcodeScannerTextBox txtTicketData;
        protected TextBox txtGrossMass;
        protected TextBox txtNettMass;
        protected TextBox txtTareMass;
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so timer-driven parsing runs there
        /// alongside the event handlers.
        /// </summary>
        protected System.Windows.Forms.Timer timer;

        public WeighbridgeWorkItem()
        {
            XmlForm = XmlFormFile;
            TableName = WeighbridgesTableName;

            timer = new System.Windows.Forms.Timer();
        }

        public override void BeforeDialog()
        {
            try
            {
                base.BeforeDialog();


                // A found control of another type makes this cast throw; the catch below handles
                // it and the remaining setup is skipped.
                txtTicketData = (BarcodeScannerTextBox)xmlRenderControl.Controls.Find("TicketData");
                if (txtTicketData != null)
                {
                    txtTicketData.KeyUp += new KeyEventHandler(txtTicketData_KeyUp);
                    txtTicketData.EndScanning += new EventHandler(txtTicketData_EndScanning);
                    txtTicketData.LostFocus += new EventHandler(txtTicketData_LostFocus);
                }

                txtGrossMass = (TextBox)xmlRenderControl.Controls.Find("GrossMass");
                txtTareMass = (TextBox)xmlRenderControl.Controls.Find("TareMass");
                txtNettMass = (TextBox)xmlRenderControl.Controls.Find("NettMass");

                // Started here with a 1000 ms interval, so typed edits are parsed at most about a
                // second after the last key.
                timer.Interval = 1000;
                timer.Tick += new EventHandler(timer_Tick);
                timer.Enabled = true;
            }
            catch (Exception exception)
            {
                Exceptions.ExceptionHandling.HandleException(exception);
            }
        }

        void txtTicketData_LostFocus(object sender, EventArgs e)
        {
            Scanned();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (ticketDataModified)
                {
                    // Pauses the UI thread for 100 ms before parsing.
                    Thread.Sleep(100);
                    Scanned();
                    // Scanned handles its own exceptions, so the flag is cleared even when parsing
                    // fails.
                    ticketDataModified = false;
                }
            }
            catch (Exception exception)
            {
                Exceptions.ExceptionHandling.HandleException(exception);
            }
        }

        void txtTicketData_KeyUp(object sender, KeyEventArgs e)
        {
            ticketDataModified = true;
        }

        void txtTicketData_EndScanning(object sender, EventArgs e)
        {
            Scanned();
        }

        protected void Scanned()
        {
            try
            {
                // Stops work when events such as a timer tick or a focus loss arrive after the
                // form or textbox has been disposed.
                if (xmlRenderControl == null
                    || xmlRenderControl.IsDisposed
                    || txtTicketData == null
                    || txtTicketData.IsDisposed)
                {
                    return;
                }

                // Entering this value replaces the text with a fixed sample ticket before parsing.
                if ("tester123".Equals(txtTicketData.Text, StringComparison.OrdinalIgnoreCase))
                {
                    txtTicketData.Text = @"10301-045 ABC XY-SAMPLE TRANSPORT-20580-2013/02/25 03:22:11PM-56140-2013/02/25 04:57:10 PM-35560-";
                }

                // The ticket text is split into a dictionary that the render control uses to fill
                // the matching form fields.
                var dictionary = txtTicketData.Text.SplitWeighBridge();

                xmlRenderControl.AssignValuesThreadSafe(dictionary);
            }
            catch(Exception exception)
            {
                ExceptionHandling.HandleException(exception);
            }
        }


        void Mass_TextChanged(object sender, EventArgs e)
        {
            // Recomputes nett mass only when all three boxes exist and gross and tare are filled;
            // e.g. gross 30000 and tare 12000 give nett 18000.
            if (txtNettMass != null
                && txtGrossMass != null 
                && txtTareMass !=null
                && !string.IsNullOrEmpty(txtGrossMass.Text) 
                && !string.IsNullOrEmpty(txtTareMass.Text))
            {
                txtNettMass.Text = (CoreConvert.ToInt32(txtGrossMass.Text) - CoreConvert.ToInt32(txtTareMass.Text)).ToString();
            }
        }

        public override void Save()
        {
            try
            {
                // Parses first so fields reflect the current ticket text before base.Save stores
                // them.
                Scanned();
                
                base.Save();

                if (PromptRepeat)
                {
                    if (Core.MessageBox.Show("Create new Trip?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        // The new trip goes one position after the parent work item; e.g. a parent
                        // OrderIndex of 4 gives 5.
                        int orderIndex = DataAccess.ExecuteScalarParams<int>("SELECT OrderIndex + 1 FROM WorkItems WHERE WorkItemGuid = @WorkItemGuid",
                            new SqlCeParameter(enumWorkItemFields.WorkItemGuid.ToString(), ParentWorkItemGuid));

                        // The created work items are handed to ExecuteAndReload, under the current
                        // root work item.
                        WIController.Current.ExecuteAndReload(
                            DataAccess.CreateWorkItemsFromTemplate(SharedConfig._TripTemplateGuid, false, orderIndex, WIController.Current.RootWorkItemGuid));
                        
                    }
                }
            }
            catch (Exception exception)
            {
                Exceptions.ExceptionHandling.HandleException(exception);
            }

        }
    }
}
