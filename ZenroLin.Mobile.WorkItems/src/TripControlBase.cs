/*
 * Base control that asks the trip web service for vehicle and driver details without blocking the
 * UI. GetTripVehicleDetails starts the call with VehicleRegNo, which is empty unless a subclass
 * overrides it. The completion callback runs off the UI thread and uses Invoke to pass a non-null
 * result to the overridable bool VehicleDetailsRetrieved on the UI thread.
 */
using System;
using System.Windows.Forms;

namespace ZenroLin.Mobile.WorkItems
{
    public class TripControlBase : UserControl
    {
        AsyncCallback getVehicleDetailsRetrievedCallback;

        wsTripDataService.TripDataService dataService;
        public wsTripDataService.TripDataService DataService
        {
            get
            {
                if (dataService == null)
                {
                    dataService = new wsTripDataService.TripDataService();
                    // The URL is derived from the configured data URL: after lowercasing,
                    // ".../Sync/Data.asmx" becomes ".../services/TripData.asmx". The proxy and its
                    // URL are built once and reused.
                    dataService.Url = Configuration.AppConfig.ZenroLinServiceDataUrl.ToLower().Replace("/sync", "/services").Replace("/data.asmx", "/TripData.asmx");
                }
                return dataService;
            }
        }

        public virtual string Message { get; set; }


        public virtual bool LoadingVehicleDetails { get; set; }


        public virtual string VehicleRegNo
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns without ending the call if the control was disposed first. A null contract is
        /// also ignored, so the typed overload is not called.
        /// </summary>
        public virtual void VehicleDetailsRetrieved(IAsyncResult ar)
        {
            if (this.IsDisposed)
                return;

            wsTripDataService.TripVehicleContract trip;
            trip = DataService.EndGetTripVehicleContract(ar);

            if (trip == null)
                return;

            // The Func type selects the typed overload rather than this IAsyncResult one.
            Func<wsTripDataService.TripVehicleContract, bool> deleg = VehicleDetailsRetrieved;

            this.Invoke(deleg, trip);

        }

        /// <summary>
        /// Message and LoadingVehicleDetails are set before the request starts. The control itself
        /// is passed as the async state object.
        /// </summary>
        protected void GetTripVehicleDetails()
        {

            Message = "Retrieving Vehicle / Driver Details ...";


            LoadingVehicleDetails = true;

            getVehicleDetailsRetrievedCallback = new AsyncCallback(VehicleDetailsRetrieved);

            DataService.BeginGetTripVehicleContract(VehicleRegNo, getVehicleDetailsRetrievedCallback, this);
        }

        /// <summary>
        /// Default hook that does nothing. Subclasses override it to apply the retrieved trip on
        /// the UI thread.
        /// </summary>
        public virtual bool VehicleDetailsRetrieved(wsTripDataService.TripVehicleContract trip)
        {
            return true;
        }
    }
}
