/*
 * Runs each seeded work item type from the work list with the runner's default driver, then checks
 * the rules the types depend on. These are container descent, required fields, which key
 * dynamic-form values are stored under, the repeat prompt, and upload at the next sync. Items are
 * named by the last three digits of their seeded guid. Tests that change the server store or the
 * shared YesNoAnswer undo it in finally.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenroLin.Mobile.Controller;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Sync;

namespace ZenroLin.Tests
{
    // Each work item type of the seed, run from the work list as the program runs it (WorkItemRunner),
    // then the rules the types rest on: required fields, persistence keys, repeat prompts, sync.
    public class WorkItemTypesTests
    {
        /// <summary>
        /// int.Parse drops leading zeros, so "006" becomes 6 before WorkItemRunner.Item builds the
        /// guid.
        /// </summary>
        private static Guid Item(string last3) => WorkItemRunner.Item(int.Parse(last3));

        // type, seeded item (last digits of its guid), the synchronised table it writes (null: only
        // its own status)
        [Theory]
        [InlineData("ExecuteSQLWorkItem", "136", "Users")]
        [InlineData("SelfPersistableDynamicFormWorkItem", "100", "WorkItemValues")]
        [InlineData("PhoneWorkItem", "134", null)]
        [InlineData("BreakdownWorkItem", "051", "Breakdowns")]
        [InlineData("LookupItemComboWorkItem", "094", "WorkItemValues")]
        [InlineData("SignatureWorkItem", "006", "Signatures")]
        [InlineData("RoadsideAssistanceCapturePayment", "066", "VehicleRecoveries")]
        [InlineData("DynamicFormWorkItem", "031", "WorkItemValues")]
        [InlineData("DeviceAcceptanceSignatureWorkItem", "137", "Signatures")]
        [InlineData("ScanOffloadDocumentsWorkItem", "036", "CustomerVisitDocuments")]
        [InlineData("CellTestWorkItem", "063", "Diagnoses")]
        [InlineData("ValidateRemaingParcelsWorkItem", "053", null)]
        [InlineData("CollectionSummarySignWorkItem", "038", "Signatures")]
        [InlineData("ScanDriversLicenseDiskWorkItem", "085", "DriversLicenseDisks")]
        [InlineData("RestBreakWorkItem", "047", "OdometerReadings")]
        [InlineData("GenericConfirmationShowHideWorkItem", "097", "WorkItemValues")]
        [InlineData("ConfirmSignatureWorkItem", "029", "Signatures")]
        [InlineData("MapShapeWorkItem", "142", null)]
        [InlineData("LogoutWorkItem", "148", null)]
        [InlineData("RefuelingSummaryWorkItem", "121", "Refuelings")]
        [InlineData("ScanLicOdometerReadingWorkItem", "019", "LicenseDisks")]
        [InlineData("SpillageWorkItem", "052", "OdometerReadings")]
        [InlineData("CODAtCollection", "065", "VehicleRecoveries")]
        [InlineData("DocumentImagingWorkItem", "087", "Photos")]
        [InlineData("SendSMSWorkItem", "133", null)]
        [InlineData("RouteDynamicFormWorkItem", "018", null)]
        [InlineData("TrafficAccidentWorkItem", "050", "TrafficAccidents")]
        [InlineData("BatterySaleWorkItem", "064", "Diagnoses")]
        [InlineData("CascadingLookupItemComboWorkItem", "095", "WorkItemValues")]
        [InlineData("TrafficOffenceWorkItem", "049", "TrafficOffences")]
        [InlineData("SyncWorkItem", "139", null)]
        [InlineData("VehicleSelectInspectionWorkItem", "083", null)]
        [InlineData("VehicleInspectionWorkItem", "082", null)]
        [InlineData("LocationWorkItem", "131", "Locations")]
        [InlineData("BrowserWorkItem", "135", null)]
        [InlineData("OdometerReadingWorkItem", "002", "OdometerReadings")]
        [InlineData("PrincipalSelectFormWorkItem", "141", "WorkItemValues")]
        [InlineData("LookupItemsMultiValuesWorkItem", "093", "WorkItemLookupItems")]
        [InlineData("ScanLicenseDiskWorkItem", "084", "LicenseDisks")]
        [InlineData("CustomerVisitDynamicFormWorkItem", "022", "CustomerVisits")]
        [InlineData("AutomaticPlaceHolderWorkItem", "015", null)]
        [InlineData("AssignAssistantWorkItem", "062", null)]
        [InlineData("PalletWorkItem", "037", null)]
        [InlineData("TollRoadWorkItem", "048", "TollRoads")]
        [InlineData("CheckingDynamicFormWorkItem", "088", "WorkItemValues")]
        [InlineData("GrandParentPersistableDynamicFormWorkItem", "032", "WorkItemValues")]
        [InlineData("DriverSignatureWorkItem", "028", "Signatures")]
        [InlineData("OffloadProductsWorkItem", "021", "Signatures")]
        [InlineData("CustomerVisitSummaryDynamicFormWorkItem", "027", null)]
        public void EachTypeRunsFromTheWorkListAndCompletes(string type, string item, string table)
        {
            // Checking the class name first makes a wrong seed mapping fail on the type, not on
            // some later completion check.
            WorkItemRunner.Result run = WorkItemRunner.Run(Item(item));
            Assert.Equal(type, run.WorkItem.GetType().Name);
            run.AssertCompleted();
            // null marks a type that writes only its own status, so only completion is checked for
            // it.
            if (table != null)
                Assert.Contains(table, run.Changed);
        }

        [Fact]
        public void TheVisitSummaryShowsADocumentThatHasNoBarcode()
        {
            // a document added on the device has no barcode, the summary grid's key column
            TestHost.ServerStore("INSERT INTO CustomerVisitDocuments (DocumentID, WorkItemGuid, ReferenceID, QuantityOrdered, QuantityDelivered, DocumentTypeID) VALUES (@p0, @p1, 'CV-1001', 1, 0, 3)",
                "ADHOC-1_d", Item("004").ToString());
            try { WorkItemRunner.Run(Item("027")).AssertCompleted(); }
            finally { TestHost.ServerStore("DELETE FROM CustomerVisitDocuments WHERE DocumentID = @p0", "ADHOC-1_d"); }
        }

        // Containers: the item is not completed, the controller goes down to its children (created
        // from a template by the vehicle select).
        [Theory]
        [InlineData("VehicleRecoveryWorkItem", "060")]
        [InlineData("EditableWorklistWorkItem", "144")]
        [InlineData("CollectParentWorkItem", "044")]
        [InlineData("VehicleSelectWorkItem", "081")]
        public void ContainerTypesGoDownToTheirChildren(string type, string item)
        {
            // A container must end at status 3, not stuck and with no errors. The controller must
            // now have the container as its parent, with children to work through or a parent type
            // that is completed by hand.
            WorkItemRunner.Result run = WorkItemRunner.Run(Item(item));
            Assert.Equal(type, run.WorkItem.GetType().Name);
            Assert.True(run.Status == 3 && !run.Stuck && run.Errors.Count == 0, run.ToString());
            Assert.Equal(Item(item), WIController.Current.ParentWorkItemGuid);
            Assert.True(WIController.Current.Count > 0 || WIController.Current.CurrentWorkItemsData.ParentWIType.ManualComplete);
        }

        [Fact]
        public void ARequiredFieldLeftEmptyKeepsTheScreenAndTheItemOpen()
        {
            int tries = 0;
            // The first call presses Next with no signature and returns false. The second cancels
            // and returns true.
            WorkItemRunner.Result run = WorkItemRunner.Run(Item("006"), form =>
            {
                // Next without signing, once; then the driver gives up (Cancel).
                if (tries++ == 0) ((IWorkItemForm)form).Next();
                else ((IWorkItemForm)form).Cancel();
                return tries > 1;
            });
            // The required message appears, the status stays 3, and no Signatures row is written.
            Assert.Contains("'Signature' is required", run.Messages);
            Assert.Equal(3, run.Status);
            Assert.DoesNotContain("Signatures", run.Changed);
        }

        [Fact]
        public void DynamicFormsKeepTheirValuesUnderTheParentThemselvesOrTheRoot()
        {
            // Damage / condition (under the Acme Retail visit of trip TRP-0001), Fuel card on board
            // (self), Tools returned (root: Device tools)
            Assert.Equal(5, WorkItemRunner.Run(Item("031")).Status);
            Assert.Equal(1, ValuesRows(Item("003")));
            Assert.Equal(0, ValuesRows(Item("031")) + ValuesRows(Item("001")));
            Assert.Equal(5, WorkItemRunner.Run(Item("100")).Status);
            Assert.Equal(1, ValuesRows(Item("100")));
            Assert.Equal(0, ValuesRows(Item("080")));
            Assert.Equal(5, WorkItemRunner.Run(Item("147"), form =>
            {
                // Mono raises CheckStateChanged (what a tap raises) only when CheckState is set.
                foreach (CheckBox box in WorkItemRunner.Descendants(form).OfType<CheckBox>()) box.CheckState = CheckState.Checked;
                return WorkItemRunner.Fill(form);
            }).Status);
            Assert.Equal(1, ValuesRows(Item("130")));
        }

        /// <summary>
        /// Counts the WorkItemValues rows stored under one key guid.
        /// </summary>
        private static int ValuesRows(Guid key) => DataAccess.ExecuteScalarParams<int>(
            "SELECT count(*) FROM WorkItemValues WHERE WorkItemGuid = @WorkItemGuid", new SqlCeParameter("WorkItemGuid", key));

        [Fact]
        public void ARepeatPromptAnsweredYesAddsTheTemplatesItemToDo()
        {
            // Damage / condition repeats with the Rest Break template.
            string restBreaks = "SELECT count(*) FROM WorkItems WHERE WorkItemTypeID = 47 AND ParentWorkItemGuid = @ParentWorkItemGuid";
            var parent = new SqlCeParameter("ParentWorkItemGuid", Item("003"));
            // With the default Yes answer, one rest break is added under 003, still not at status
            // 5, 6 or 7, while 031 itself completes.
            WorkItemRunner.Result yes = WorkItemRunner.Run(Item("031"));
            Assert.Contains("Create Another?", yes.Messages);
            Assert.Equal(1, DataAccess.ExecuteScalarParams<int>(restBreaks, parent));
            Assert.Equal(5, yes.Status);
            Assert.Equal(1, DataAccess.ExecuteScalarParams<int>(restBreaks + " AND WorkItemStatusID NOT IN (5,6,7)", new SqlCeParameter("ParentWorkItemGuid", Item("003"))));

            TestHost.YesNoAnswer = DialogResult.No;
            try
            {
                // Answered No, item 031 still completes, and no rest break child under 003 must
                // remain after the run.
                WorkItemRunner.Result no = WorkItemRunner.Run(Item("031"));
                Assert.Equal(5, no.Status);
                Assert.Equal(0, DataAccess.ExecuteScalarParams<int>(restBreaks, new SqlCeParameter("ParentWorkItemGuid", Item("003"))));
            }
            finally
            {
                TestHost.YesNoAnswer = DialogResult.Yes;
            }
        }

        [Fact]
        public void ACompletedItemAndItsRowsReachTheServerAtTheNextSync()
        {
            // Signature item 006 is completed and synced. Afterwards its server status must be 5
            // and one Signatures row must exist there.
            Guid signature = Item("006");
            try
            {
                Assert.Equal(5, WorkItemRunner.Run(signature).Status);
                Assert.True(ClientSyncAgent.Current.SetupPushOrRequestSync());
                Assert.NotNull(ClientSyncAgent.Current.SyncOrInitializeAndSync());
                Assert.Equal(5L, Convert.ToInt64(TestHost.ServerStore("SELECT WorkItemStatusID FROM WorkItems WHERE WorkItemGuid = @p0", signature.ToString())));
                Assert.Equal(1L, Convert.ToInt64(TestHost.ServerStore("SELECT count(*) FROM Signatures WHERE WorkItemGuid = @p0", signature.ToString())));
            }
            finally
            {
                // Resets the server row to status 1 and removes its signatures, so later runs find
                // the seed as it was.
                TestHost.ServerStore("UPDATE WorkItems SET WorkItemStatusID = 1 WHERE WorkItemGuid = @p0", signature.ToString());
                TestHost.ServerStore("DELETE FROM Signatures WHERE WorkItemGuid = @p0", signature.ToString());
            }
        }
    }
}
