/*
 * Work item for a vehicle recovery bound to the VehicleRecoveries table; it shows no dialog, saves
 * and deletes nothing itself, and leaves rejection to the base class.
 */
using ZenroLin.Mobile.Core;

namespace ZenroLin.Mobile.WorkItems 
{    
    [WorkItemType(ZenroLin.Shared.Enums.enumWorkItemTypes.VehicleRecovery)]
    public class VehicleRecoveryWorkItem:WorkItemBase
    {
        public override string TableName
        {
            get
            {
                return "VehicleRecoveries";
            }
        }

        public override void Save()
        {
        }

        public override void Delete()
        {
          
        }

        protected override void DoWork()
        {
        }

        public override bool Reject(bool confirm)
        {
            return base.Reject(confirm);
        }
    }
}
