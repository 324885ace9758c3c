/*
 * Shows navigation to a vehicle recovery's location. DoWork reads the coordinates and address for
 * the parent work item and hands them to a navigation control inside a modal form. Each route
 * calculation from that control writes the estimated arrival time and remaining distance back
 * through UpdateRecoveryETA, but only when a source table is known. IsValid lets the user leave
 * once navigation is done, or during a sync after a one-time prompt. This item saves and deletes
 * nothing itself.
 */
using System;
using ZenroLin.Mobile.Core;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Sync;

namespace ZenroLin.Mobile.WorkItems {
    
    [WorkItemType(ZenroLin.Shared.Enums.enumWorkItemTypes.CustomNavigation)]
    public class SygicNavigationWorkItem:WorkItemBase
    {
        private WorkItemForm<SygicNavigationControl> wi;
        /// <summary>
        /// Shared between DoWork and IsValid, so IsValid needs DoWork to have run first.
        /// </summary>
        private SygicNavigationControl sygicNavigationControl;

        /// <summary>
        /// Table name put into the ETA update; while it is null RouteCalculated writes nothing.
        /// </summary>
        private string locationSourceTable;

        /// <summary>
        /// Null until the sync prompt is first answered; true means the user chose to skip
        /// navigation.
        /// </summary>
        private bool? messageBoxResult;

        protected override void DoWork()
        {
            object[] rowVals = Core.DataAccess.ExecuteObjectArray(String.Format(QueryHelper.VehicleRecoveryLocationDetails, ParentWorkItemGuid));
            
            // A null or DBNull column becomes 0 for a coordinate and null for the address.
            double Latitude = (rowVals[0] != null && rowVals[0] != DBNull.Value ? Convert.ToDouble(rowVals[0]) : 0);
            double Longitude = (rowVals[1] != null && rowVals[1] != DBNull.Value ? Convert.ToDouble(rowVals[1]) : 0);
            string address = (rowVals[2] != null && rowVals[2] != DBNull.Value ? Convert.ToString(rowVals[2]) : null);
            
            sygicNavigationControl = new SygicNavigationControl();
            sygicNavigationControl.Latitude = Latitude;
            sygicNavigationControl.Longitude = Longitude;
            sygicNavigationControl.Address = address;
            sygicNavigationControl.RouteCalculated +=
                new EventHandler<SygicNavigationControl.RouteInfoEventArgs>(sygicNavigationControl_RouteCalculated);

            wi = WorkItemForm.GetWIForm(this, sygicNavigationControl);

            // Initialize runs after the form is built and before it is shown.
            sygicNavigationControl.Initialize();
            if (wi.ShowDialog() != DialogResult.OK)
            {
                Cancel = true;
                return;
            }
            
            // Reset on OK so a Cancel left from an earlier run does not carry over.
            Cancel = false;
        }

        void sygicNavigationControl_RouteCalculated(object sender, SygicNavigationControl.RouteInfoEventArgs e)
        {
            if (locationSourceTable != null)
            {
                try
                {
                    ushort year=0;
                    byte month=0;
                    byte day=0;
                    byte hour=0;
                    byte min=0;
                    byte sec=0;
                    e.RouteInfo.GetEstimatedTimeArival(out year, out month, out day, out hour, out min, out sec);

                    // Any invalid component, such as a month of 0, makes the DateTime constructor
                    // throw, and the catch below reports it without updating the ETA.
                    DateTime eta = new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day), Convert.ToInt32(hour), Convert.ToInt32(min), Convert.ToInt32(sec));

                    Core.DataAccess.ExecuteObjectArray(string.Format(QueryHelper.UpdateRecoveryETA,
                                                               locationSourceTable, ParentWorkItemGuid,
                                                               eta.ToString("yyyy-MM-dd HH:mm:ss"),
                                                               e.RouteInfo.RemainingDistance));
                }
                catch (Exception exGetETA)
                {
                    ExceptionHandling.HandleException(exGetETA);
                }
            }
        }


        public override void Delete()
        {
        }

        public override void Save()
        {
        }

        public override bool IsValid()
        {
            // Done lets the user continue at once; otherwise the sync state decides.
            if (sygicNavigationControl.Done) return true;
            
            if (ClientSyncAgent.IsSyncing)
            {
                if (this.messageBoxResult == null)
                {
                    // The prompt is asked only once per work item instance, and later calls reuse
                    // the stored answer, so a No keeps IsValid false while the sync lasts.
                    this.messageBoxResult = Core.MessageBox.Show(
                        "Sync is in progress and navigation will start shortly. Would you like to skip Navigation?",
                        MessageBoxButtons.YesNo) == DialogResult.Yes;
                }
                return this.messageBoxResult == true;
            }
            else
            {
                return base.IsValid();
            }
        }
    }
}
