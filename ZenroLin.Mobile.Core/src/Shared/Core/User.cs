using System;
using ZenroLin.Mobile.Core;

namespace ZenroLin.Shared.Core
{
    /// <summary>
    /// The logged-in user (GlobalData.CurrentUser): set from the LoginResult and completed from the
    /// local Users table by DataAccess.PopulateCurrentUser.
    /// </summary>
    public class User
    {
        public Guid UserGuid { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string VehicleRegNo { get; set; }
        public int VehicleTypeID { get; set; }
        public int? BranchID { get; set; }
        public string PrincipalID { get; set; }
        public int UserTypeID { get; set; }
        public string IpAddress { get; set; }
        public DateTime IpAddressLastUpdated { get; set; }
        public DateTime LastEditDate { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastDeviceAccForCurrentUser { get; set; }

        /// <summary>
        /// "FirstName LastName", or the user name while the names are not known.
        /// </summary>
        public string DisplayName
        {
            get
            {
                string displayName = String.Format("{0} {1}", FirstName, LastName).Trim();
                return displayName.Length > 0 ? displayName : UserName;
            }
        }

        /// <summary>
        /// The name of the user's vehicle type, looked up in the local VehicleTypes table; null when
        /// the type is not there.
        /// </summary>
        public string VehicleTypeName
        {
            get
            {
                object[] vehicleType = DataAccess.ExecuteObjectArray(QueryHelper.VehiclesTypeSelectByID, VehicleTypeID);
                return vehicleType == null ? null : Convert.ToString(vehicleType[1]);
            }
        }
    }
}
