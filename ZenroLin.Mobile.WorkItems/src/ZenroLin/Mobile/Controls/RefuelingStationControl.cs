/*
 * Records a refuelling for a vehicle picked by barcode, with attendant and driver signatures, and
 * stores it as local work items that are then queued for sync. Setting ParentMainMenuForm runs
 * LoadControls, which builds the XML-rendered general form, the two signature controls and a
 * message label, and hooks the parent's Next menu. While the tabs are hidden, Next or a vehicle
 * selection calls Ensure to reveal and prefill them. While they are visible, Next calls Save and,
 * on success, ResetForm hides them again. WorkItemGuid and CreationDate carry state between these
 * steps, and sync and push events keep the status bar and vehicle list current until
 * RemoveHandlers detaches them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using ZenroLin.Mobile.Core;
using System.Xml;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Sync;
using ZenroLin.Shared;
using ZenroLin.Shared.Enums;
using MessageBox = ZenroLin.Mobile.Core.MessageBox;
using Push = ZenroLin.Mobile.Core.Push;

namespace ZenroLin.Mobile.Controls
{
	public partial class RefuelingStationControl : UserControl, IMenuControl, IRemoveHandlers
	{
		/// <summary>
		/// Put into lblMessage by LoadControls as the prompt shown before any vehicle is chosen.
		/// </summary>
		protected const string c_VehicleRegNoMessage = @"Please start by scanning or selecting the vehicle barcode.";
		
		public RefuelingStationControl()
		{
			InitializeComponent();

			// ClientSyncAgent.Current keeps a reference to this control through this handler until
			// RemoveHandlers unsubscribes it.
			ClientSyncAgent.Current.Synchronized += Current_Synchronized;
		}

		/// <summary>
		/// Re-reads the Vehicles table and rebuilds the combo only when the row count differs from
		/// the cached dictionary's count. For example, 12 cached against 13 rows clears the cache
		/// and reloads all 13.
		/// </summary>
		public void RefreshLocalData()
		{
			try
			{
				if(Vehicles.Count != DataAccess.ExecuteObjectArrayList(@"SELECT DISTINCT [Barcode],[VehicleRegNo] FROM [Vehicles] ORDER BY [VehicleRegNo]").Count)
				{
					// Nulling the cache makes the Vehicles getter re-run its query on the next
					// line that reads it.
					vehicles = null;

					cboVehicleBarcodes.Items.Clear();
					cboVehicleBarcodes.Items.AddRange(ComboBoxItem.FromDictionary(Vehicles));
				}
			}
			catch(Exception ex)
			{
				ExceptionHandling.HandleException(ex);
			}
		}

		private void Current_Synchronized(object sender, SyncStatisticsEventArgs e)
		{
			// Synchronized can be raised off the UI thread, so the refresh is marshalled with
			// Invoke before the combo box is touched.
			Action del = RefreshLocalData;
			if(InvokeRequired)
				Invoke(del);
			else
				del();
		}
		
		protected MainMenuForm parentMainMenuForm;
		/// <summary>
		/// The setter also builds the UI through LoadControls, so setting it more than once repeats
		/// that work, including the Next handler subscription.
		/// </summary>
		public MainMenuForm ParentMainMenuForm
		{
			set
			{
				parentMainMenuForm = value;
				try
				{
					LoadControls();
				}
				catch(Exception ex)
				{
					ExceptionHandling.HandleException(ex);
				}
			}
			get { return parentMainMenuForm; }
		}
		
		/// <summary>
		/// Needs parentMainMenuForm already set, because it enables and subscribes to that form's
		/// mnuNext.
		/// </summary>
		public void LoadControls()
		{
			try
			{							
				cboVehicleBarcodes.ValueMember = "Value";
				cboVehicleBarcodes.DisplayMember = "Text";
				cboVehicleBarcodes.Items.AddRange(ComboBoxItem.FromDictionary(Vehicles));
				
				XmlDocument doc = Style.StyleManager.GetXmlRenderDocument("ZenroLin.Mobile.WorkItems.RefuelingStation.RefuelingStation.xml");
				// The general form is rendered from the XML layout and is not tied to any stored
				// work item. Save later reads its values and Ensure prefills them.
				xmlRefuelingStation = new Xml.XmlRenderControl(doc, new EmptyWorkItem());
				tabGeneral.Controls.Add(xmlRefuelingStation);
				
				xmlRefuelingStation.ControlValueChanged += xmlRefuelingStation_ControlValueChanged;
				
				parentMainMenuForm.mnuNext.Enabled = true;
				parentMainMenuForm.mnuNext.Click += mnuNext_Click;
				
				attendantSignature = new SignatureControl(false);
				attendantSignature.Load();
				attendantSignature.Dock = DockStyle.Fill;
				tabAttendantSignature.Controls.Add(attendantSignature);

				driverSignature = new SignatureControl(false);
				driverSignature.Load();
				// The driver's name box is locked and filled from the DriverUserGuid combo by
				// xmlRefuelingStation_ControlValueChanged.
				driverSignature.SignatureByControl.Enabled = false;
				driverSignature.Dock = DockStyle.Fill;
				tabDriverSignature.Controls.Add(driverSignature);
				
				lblMessage = new Label { Height = 100, Width = 230 };
				pnlMain.Controls.Add(lblMessage);
				
				lblMessage.Text = c_VehicleRegNoMessage;

				// Stays empty until Save creates the parent work item.
				WorkItemGuid = Guid.Empty;
				
				// Hidden until Ensure runs, so only the vehicle prompt is visible at first.
				xmlRefuelingStation.Visible = false;

				InitializeStatus();
			}
			catch(Exception ex)
			{
				ExceptionHandling.HandleException(ex);
			}
		}
		
		private void xmlRefuelingStation_ControlValueChanged(object sender, EventArgs e)
		{
			// Acts only for the combo named DriverUserGuid. A cleared selection fails the
			// ComboBoxItem check, so the signature name keeps its last text.
			if(sender is ComboBox && ((ComboBox)sender).Name == "DriverUserGuid" && xmlRefuelingStation.Controls.Find<ComboBox>("DriverUserGuid").SelectedItem is ComboBoxItem)
			{
				driverSignature.SignatureByControl.Text = ((ComboBoxItem)xmlRefuelingStation.Controls.Find<ComboBox>("DriverUserGuid").SelectedItem).Text;
			}
		}

		/// <summary>
		/// Each subscription here is undone in RemoveHandlers.
		/// </summary>
		public void InitializeStatus()
		{
			ClientSyncAgent.Current.StateChanged += Current_StateChanged;
			ClientSyncAgent.Current.SessionProgress += Current_SessionProgress;
			
			Push.PushListener.Current.ConnectedStatusChanged += Current_ConnectedStatusChanged;
		}

		void Current_ConnectedStatusChanged(object sender, EventArgs e)
		{
			// These events can arrive after the control has been disposed, and touching the status
			// bar then would fail.
			if(IsDisposed)
				return;

			if(InvokeRequired)
				Invoke(new Action(UpdateConnectionStatus));
			else
				UpdateConnectionStatus();
		}

		/// <summary>
		/// Holds -1 until a progress event reports a percentage. UpdateConnectionStatus shows the
		/// percentage only when it is 0 or more.
		/// </summary>
		private int syncProgress = -1;
		void Current_SessionProgress(object sender, SynchronizationProgressEventArgs e)
		{
			if(IsDisposed)
				return;

			syncProgress = e.PercentCompleted;

			if(InvokeRequired)
				Invoke(new Action(UpdateConnectionStatus));
			else
				UpdateConnectionStatus();
		}

		void Current_StateChanged(object sender, Microsoft.Synchronization.SessionStateChangedEventArgs e)
		{
			if(IsDisposed)
				return;

			if(InvokeRequired)
				Invoke(new Action(UpdateConnectionStatus));
			else
				UpdateConnectionStatus();
		}

		/// <summary>
		/// For example, while syncing with syncProgress 40 the bar shows "Connection: Synchronizing
		/// (40%)". While syncing with -1 it shows just "Synchronizing". When not syncing it shows
		/// Connected or Disconnected, from the push listener.
		/// </summary>
		void UpdateConnectionStatus()
		{
			if(IsDisposed || statusBar1.IsDisposed)
				return;
			
			if(ClientSyncAgent.IsSyncing && syncProgress >= 0)
				statusBar1.Text = string.Format(@"Connection: Synchronizing ({0}%)", syncProgress);
			else
				statusBar1.Text = string.Format(@"Connection: {0}", ClientSyncAgent.IsSyncing ? @"Synchronizing" : Push.PushListener.Current.Connected ? @"Connected" : @"Disconnected");
		}
		
		/// <summary>
		/// Guid of the parent refuelling work item. It is set by Save and reset to Guid.Empty by
		/// ResetForm.
		/// </summary>
		protected Guid WorkItemGuid;
		
		/// <summary>
		/// Child work item for the attendant signature. Save points its ParentWorkItemGuid at
		/// WorkItemGuid.
		/// </summary>
		private Guid attendantSignatureWorkItemGuid;
		protected Guid AttendantSignatureWorkItemGuid
		{
			get { return attendantSignatureWorkItemGuid; }
		}
		
		private Guid driverSignatureWorkItemGuid;
		protected Guid DriverSignatureWorkItemGuid
		{
			get { return driverSignatureWorkItemGuid; }
		}
		
		/// <summary>
		/// Lazily filled map from barcode to registration number. If one barcode has several
		/// registrations, the last row read wins.
		/// </summary>
		private Dictionary<string, string> vehicles;
		protected Dictionary<string, string> Vehicles
		{
			get
			{
				if(vehicles == null)
				{
					vehicles = new Dictionary<string, string>();
					
					List<object[]> vs = DataAccess.ExecuteObjectArrayList(@"SELECT DISTINCT [Barcode],[VehicleRegNo] FROM [Vehicles] ORDER BY [VehicleRegNo]");
					vs.ForEach(p => vehicles[p[0].ToString()] = p[1].ToString());
				}
				
				return vehicles;
			}
		}
		
		/// <summary>
		/// Set on the first Ensure and kept if Ensure runs again, then cleared by Save and
		/// ResetForm. Save reads .Value, which works because Save is only reached while the tabs
		/// are visible, and Ensure sets both.
		/// </summary>
		protected DateTime? CreationDate;
		
		protected Xml.XmlRenderControl xmlRefuelingStation;
		protected Label lblMessage;
		protected SignatureControl attendantSignature;
		protected SignatureControl driverSignature;
		
		
		/// <summary>
		/// Reveals the form, preselects the vehicle's most recent driver and blanks the entry
		/// fields and both signatures.
		/// </summary>
		private void Ensure()
		{
			try
			{
				// The chained assignment sets all three to true.
				btnClearVehicleRegNo.Enabled = tabs.Visible = xmlRefuelingStation.Visible = true;
				
				if(CreationDate == null)
					CreationDate = DateTimeUtil.DateTimeUtcNow;
				
				// Single quotes in the barcode are doubled for the SQL literal, so O'B becomes
				// O''B.
				Guid? lastDriverUserGuid = DataAccess.ExecuteScalar<Guid>(string.Format(@"SELECT TOP(1) DriverUserGuid FROM Refuelings WHERE VehicleCode = '{0}' ORDER BY CreationDate DESC", Convert.ToString((object)cboVehicleBarcodes.SelectedValueOrEmpty()).Replace(@"'", @"''")));
				
				// Both null and Guid.Empty count as no earlier driver. In that case focus goes to
				// the driver combo instead of the odometer.
				if((lastDriverUserGuid != null) && (lastDriverUserGuid != Guid.Empty))
				{
					xmlRefuelingStation.Controls.Find<ComboBox>("DriverUserGuid").SelectByValue(lastDriverUserGuid.ToString());
					xmlRefuelingStation.Controls.Find("OdometerReading").TryFocus();
				}
				else
				{
					xmlRefuelingStation.Controls.Find<ComboBox>("DriverUserGuid").SelectedIndex = -1;
					xmlRefuelingStation.Controls.Find("DriverUserGuid").TryFocus();
				}
				
				// The driver selection made above is left in place; only these three fields are
				// blanked.
				xmlRefuelingStation.Controls.SetControlText(@"OdometerReading", @"");
				xmlRefuelingStation.Controls.SetControlText(@"Litres", @"");
				xmlRefuelingStation.Controls.SetControlText(@"Amount", @"");
				
				attendantSignature.SignatureData = @"";
				driverSignature.SignatureData = @"";
			}
			catch(Exception ex)
			{
				ExceptionHandling.HandleException(ex);
			}
		}
		
		void mnuNext_Click(object sender, EventArgs e)
		{
			DoNext();
		}
		
		/// <summary>
		/// Next works in two phases: with the tabs hidden it opens the form, and with them visible
		/// it saves. The form resets only when Save returns true.
		/// </summary>
		protected void DoNext()
		{
			try
			{
				if(tabs.Visible)
				{
					if(Save())
						ResetForm();
				}
				else
					Ensure();
			}
			catch(Exception ex)
			{
				ExceptionHandling.HandleException(ex);
			}
		}
		
		/// <summary>
		/// Checks in order the general form, the attendant signature and the driver signature, and
		/// jumps to the tab of the first failure. A signature message appears only if the user was
		/// already on that tab or a later one. For example, Next from General with no attendant
		/// signature just switches to tab 1, and Next again shows the message.
		/// </summary>
		protected bool Save()
		{
			bool valid = true;
			
			int selectedTab = tabs.SelectedIndex;
			
			Dictionary<string,object> values = new Dictionary<string, object>();
			
			if(!xmlRefuelingStation.Validate())
			{
				tabs.SelectedIndex = 0;
				MessageBox.Show(@"General detail required.");
				return false;
			}
			
			if(!attendantSignature.IsValid())
			{
				tabs.SelectedIndex = 1;
				attendantSignature.SignatureByControl.TryFocus();
				
				if(selectedTab >= 1)
					MessageBox.Show(@"Attendant signature required.");
				
				return false;
			}

			if(!driverSignature.IsValid())
			{
				tabs.SelectedIndex = 2;
				
				if(selectedTab >= 2)
					MessageBox.Show(@"Driver signature required.");
				
				return false;
			}
			
			//Compose work item...
			WorkItemGuid = Guid.NewGuid();	
			// Parent work item, saved as already completed. All timestamps use the yyyy/MM/dd
			// HH:mm:ss text form.
			DataAccess.Insert(@"WorkItems", 
			                  new KeyValuePair<string, object>(@"WorkItemGuid", WorkItemGuid),
			                  @"UserGuid".ToKeyValuePair(GlobalData.CurrentUser.UserGuid),
			                  @"WorkItemTypeID".ToKeyValuePair(0),
			                  @"OrderIndex".ToKeyValuePair(0),
			                  @"WorkItemStatusID".ToKeyValuePair(enumWorkItemStatusses.Completed),
			                  @"WorkItemSystemTypeID".ToKeyValuePair(0),
			                  @"IsAdHoc".ToKeyValuePair(true),
			                  @"CreationDate".ToKeyValuePair(CreationDate.Value.ToString(@"yyyy/MM/dd HH:mm:ss")),
			                  @"DateCompleted".ToKeyValuePair(DateTimeUtil.DateTimeUtcNow.ToString(@"yyyy/MM/dd HH:mm:ss")),
			                  @"LastEditDate".ToKeyValuePair(DateTimeUtil.DateTimeUtcNow.ToString(@"yyyy/MM/dd HH:mm:ss")),
			                  @"NotifyOnStatusChanged".ToKeyValuePair(true)
			                 );
			
			//Compose attendant signature work item...
			attendantSignatureWorkItemGuid = Guid.NewGuid();
			// Child of WorkItemGuid with OrderIndex 0. The driver child below uses OrderIndex 1.
			DataAccess.Insert(@"WorkItems",
			                  new KeyValuePair<string, object>(@"WorkItemGuid", AttendantSignatureWorkItemGuid),
			                  @"ParentWorkItemGuid".ToKeyValuePair(WorkItemGuid),
			                  @"UserGuid".ToKeyValuePair(GlobalData.CurrentUser.UserGuid),
			                  @"WorkItemTypeID".ToKeyValuePair(0),
			                  @"OrderIndex".ToKeyValuePair(0),
			                  @"WorkItemStatusID".ToKeyValuePair(enumWorkItemStatusses.Completed),
			                  @"WorkItemSystemTypeID".ToKeyValuePair(enumWorkItemSystemTypes.AttendantSignature),
			                  @"IsAdHoc".ToKeyValuePair(true),
			                  @"CreationDate".ToKeyValuePair(CreationDate.Value.ToString(@"yyyy/MM/dd HH:mm:ss")),
			                  @"DateCompleted".ToKeyValuePair(DateTimeUtil.DateTimeUtcNow.ToString(@"yyyy/MM/dd HH:mm:ss")),
			                  @"LastEditDate".ToKeyValuePair(DateTimeUtil.DateTimeUtcNow.ToString(@"yyyy/MM/dd HH:mm:ss")),
			                  @"NotifyOnStatusChanged".ToKeyValuePair(true)
			                 );
			
			//Compose driver signatures work item...
			driverSignatureWorkItemGuid = Guid.NewGuid();
			DataAccess.Insert(@"WorkItems", 
			                  @"WorkItemGuid".ToKeyValuePair(DriverSignatureWorkItemGuid),
			                  @"ParentWorkItemGuid".ToKeyValuePair(WorkItemGuid),
			                  @"UserGuid".ToKeyValuePair(GlobalData.CurrentUser.UserGuid),
			                  @"WorkItemTypeID".ToKeyValuePair(0),
			                  @"OrderIndex".ToKeyValuePair(1),
			                  @"WorkItemStatusID".ToKeyValuePair(enumWorkItemStatusses.Completed),
			                  @"WorkItemSystemTypeID".ToKeyValuePair(enumWorkItemSystemTypes.DriverSignature),
			                  @"IsAdHoc".ToKeyValuePair(true),
			                  @"CreationDate".ToKeyValuePair(CreationDate.Value.ToString(@"yyyy/MM/dd HH:mm:ss")),
			                  @"DateCompleted".ToKeyValuePair(DateTimeUtil.DateTimeUtcNow.ToString(@"yyyy/MM/dd HH:mm:ss")),
			                  @"LastEditDate".ToKeyValuePair(DateTimeUtil.DateTimeUtcNow.ToString(@"yyyy/MM/dd HH:mm:ss")),
			                  @"NotifyOnStatusChanged".ToKeyValuePair(true)
			                 );
			
			//Save server data for all work items...
			values = xmlRefuelingStation.Values;
			// These keys are written after the rendered form's values, so they replace any keys of
			// the same name that came from the form.
			values[@"VehicleCode"] = (string)cboVehicleBarcodes.SelectedValueOrEmpty();
			values[@"VehicleRegNo"] = (string)cboVehicleBarcodes.SelectedTextOrEmpty();
			values[@"CreationDate"] = CreationDate;
			values[@"LastEditDate"] = DateTimeUtil.DateTimeUtcNow.ToString(@"yyyy/MM/dd HH:mm:ss");
			// The optional Amount left empty is no amount: a money column takes no ''.
			if((string)values[@"Amount"] == @"")
				values[@"Amount"] = DBNull.Value;
			
			// The refuelling row is keyed by the parent guid, and each signature row by its own
			// child guid.
			DataAccess.SaveWorkItemData(WorkItemGuid, @"Refuelings", values);
			DataAccess.SaveWorkItemData(AttendantSignatureWorkItemGuid, @"Signatures", attendantSignature.Values);
			DataAccess.SaveWorkItemData(DriverSignatureWorkItemGuid, @"Signatures", driverSignature.Values);
			
			tabs.SelectedIndex = 0;
			
			//Clear the saved creation date...
			CreationDate = null;
			
			// Queues a client sync so the new rows are sent to the server.
			if(valid)
				Push.PushListener.Current.QueueAClientSync();

			return valid;
		}
		
		private void cboVehicleBarcodes_SelectedIndexChanged(object sender, EventArgs e)
		{
			// ResetForm sets SelectedIndex to -1, which raises this event. This guard keeps that
			// from reopening the form.
			if(cboVehicleBarcodes.SelectedIndex == -1)
				return;

			Ensure();
		}
		
		private void btnClearVehicleRegNo_Click(object sender, EventArgs e)
		{
			ResetForm();
		}
		
		/// <summary>
		/// Signatures are not cleared here; Ensure blanks them the next time the form opens.
		/// </summary>
		protected void ResetForm()
		{
			WorkItemGuid = Guid.Empty;
			CreationDate = null;

			xmlRefuelingStation.Clear();
			cboVehicleBarcodes.SelectedIndex = -1;
			
			btnClearVehicleRegNo.Enabled = false;
			xmlRefuelingStation.Visible = false;
			tabs.Visible = false;
		}
		
		#region IRemoveHandlers implementation
		/// <summary>
		/// Undoes the subscriptions made in the constructor, InitializeStatus and LoadControls. The
		/// null check covers a control whose parent form was never set, so LoadControls never
		/// hooked mnuNext.
		/// </summary>
		public void RemoveHandlers()
		{
			ClientSyncAgent.Current.Synchronized -= Current_Synchronized;
			
			ClientSyncAgent.Current.StateChanged -= Current_StateChanged;
			ClientSyncAgent.Current.SessionProgress -= Current_SessionProgress;
			
			Push.PushListener.Current.ConnectedStatusChanged -= Current_ConnectedStatusChanged;
			
			if(parentMainMenuForm != null)
				parentMainMenuForm.mnuNext.Click -= mnuNext_Click;
		}
		#endregion
	}
}
