/*
 * Shows an about screen that lists app, device, network, GPS and update details in a two-column
 * list, filled in when the form loads. It also offers admin menu actions. Upload Log gzips the
 * exception log in memory and sends it under the current user's GUID, then deletes the local file
 * once the upload call returns. Check Updates hands the upgrade routine two callbacks that marshal
 * progress and status back onto the form's thread to show or hide the bar and the label. Test
 * Printer is disabled at load if getting a printer provider throws.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Devices;
using ZenroLin.Mobile.Devices.GPS;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.WinApi;

using ZenroLin.Mobile.Devices.Printers;

namespace ZenroLin.Mobile.Controls
{
    public class AboutForm : StyledForm
    {
	    /// <summary>
	    /// Shared by every date row on the form so all timestamps read alike, e.g. 2024/01/05
	    /// 13:07:09 with a 24-hour clock.
	    /// </summary>
	    private const string DateFormat = "yyyy/MM/dd HH:mm:ss";
        private IContainer components;
        private MainMenu mainMenu1;
        private MenuItem mnuClose;
        private MenuItem mnuAdminMenu;
        private PictureBox pcbLogo;
        private ListView lstViewDetail;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private MenuItem UploadClientExceptionsLog;
        private MenuItem mnuCheckUpdates;
        private ProgressBar upgradeProgress;
        private MenuItem mnuTestPrinter;
        private Label lblStatus;
        private MenuItem mnuResetConfig;

        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.mnuClose = new System.Windows.Forms.MenuItem();
            this.mnuAdminMenu = new System.Windows.Forms.MenuItem();
            this.UploadClientExceptionsLog = new System.Windows.Forms.MenuItem();
            this.mnuCheckUpdates = new System.Windows.Forms.MenuItem();
            this.mnuTestPrinter = new System.Windows.Forms.MenuItem();
            this.pcbLogo = new System.Windows.Forms.PictureBox();
            this.lstViewDetail = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.upgradeProgress = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.mnuResetConfig = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.mnuClose);
            this.mainMenu1.MenuItems.Add(this.mnuAdminMenu);
            // 
            // mnuClose
            // 
            this.mnuClose.Text = "Close";
            this.mnuClose.Click += new System.EventHandler(this.mnuClose_Click);
            // 
            // mnuAdminMenu
            // 
            this.mnuAdminMenu.MenuItems.Add(this.mnuResetConfig);
            this.mnuAdminMenu.MenuItems.Add(this.UploadClientExceptionsLog);
            this.mnuAdminMenu.MenuItems.Add(this.mnuCheckUpdates);
            this.mnuAdminMenu.MenuItems.Add(this.mnuTestPrinter);
            this.mnuAdminMenu.Text = "Admin Menu";
            this.mnuAdminMenu.Click += new System.EventHandler(this.mnuUploadClientExceptionsLog_Click);
            // 
            // UploadClientExceptionsLog
            // 
            this.UploadClientExceptionsLog.Text = "Upload Log";
            this.UploadClientExceptionsLog.Click += new System.EventHandler(this.mnuUploadClientExceptionsLog_Click);
            // 
            // mnuCheckUpdates
            // 
            this.mnuCheckUpdates.Text = "Check Updates";
            this.mnuCheckUpdates.Click += new System.EventHandler(this.mnuCheckUpdates_Click);
            // 
            // mnuTestPrinter
            // 
            this.mnuTestPrinter.Text = "Test Printer";
            this.mnuTestPrinter.Click += new System.EventHandler(this.mnuTestPrinter_Click);
            // 
            // pcbLogo
            // 
            this.pcbLogo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pcbLogo.Location = new System.Drawing.Point(0, 0);
            this.pcbLogo.Name = "pcbLogo";
            this.pcbLogo.Size = new System.Drawing.Size(240, 60);
            this.pcbLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // lstViewDetail
            // 
            this.lstViewDetail.Columns.Add(this.columnHeader1);
            this.lstViewDetail.Columns.Add(this.columnHeader2);
            this.lstViewDetail.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lstViewDetail.Location = new System.Drawing.Point(0, 60);
            this.lstViewDetail.Name = "lstViewDetail";
            this.lstViewDetail.Size = new System.Drawing.Size(240, 208);
            this.lstViewDetail.TabIndex = 1;
            this.lstViewDetail.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 85;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Description";
            this.columnHeader2.Width = 200;
            // 
            // upgradeProgress
            // 
            this.upgradeProgress.Location = new System.Drawing.Point(0, 40);
            this.upgradeProgress.Name = "upgradeProgress";
            this.upgradeProgress.Size = new System.Drawing.Size(240, 20);
            this.upgradeProgress.Visible = false;
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblStatus.Location = new System.Drawing.Point(0, 60);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(240, 20);
            this.lblStatus.Visible = false;
            // 
            // mnuResetConfig
            // 
            this.mnuResetConfig.Text = "Reset Config";
            this.mnuResetConfig.Click += new System.EventHandler(this.mnuResetConfig_Click);
            // 
            // AboutForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.upgradeProgress);
            this.Controls.Add(this.lstViewDetail);
            this.Controls.Add(this.pcbLogo);
            this.Menu = this.mainMenu1;
            this.Name = "AboutForm";
            this.Text = "About";
            this.Load += new System.EventHandler(this.AboutForm_Load);
            this.ResumeLayout(false);

        }

        public AboutForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        /// <summary>
        /// Rows appear in the order they are added here. Rows that depend on optional data (serial
        /// number, GPS fix, username, update times, IMEI) are added only when that data exists or
        /// its read succeeds.
        /// </summary>
        private void AboutForm_Load(object sender, EventArgs e)
        {
            if (DeviceDetailFactory.HasDetail)
            {
                // If the provider throws, the serial row is left out and loading carries on with
                // the remaining rows.
                try
                {
                    lstViewDetail.Items.Add(new ListViewItem(new String[] { "Device Serial #", DeviceDetailFactory.GetDeviceDetailProvider().GetSerialNumber() }));
                }
                catch
                {
                }
            }
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "FrameWork", "ZenroLin" }));
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "Version", DataAccess.AppVersion.ToString() }));
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "CLR Version", Environment.Version.ToString() }));
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "OS Version", Environment.OSVersion.ToString() }));
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "Client Module", StyleConfig.ClientStyleAssembly }));
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "Client Module Version", DataAccess.ClientVersion.ToString() }));
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "DeviceAssembly", "" + AppConfig.DeviceAssembly }));
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "Device DPI", this.GetXDPI().ToString() }));
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "Current Time Zone", TimeZone.CurrentTimeZone.StandardName }));
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "Current UTC Date Time", DateTimeUtil.DateTimeUtcNow.ToString(DateFormat) }));
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "Current OI UTC Date Time", DateTimeUtil.DateTimeUtcNow.ToString(DateFormat) }));
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "Current Date Time", DateTime.Now.ToString(DateFormat)}));
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "ZenroLin Service Data Url", AppConfig.ZenroLinServiceDataUrl }));
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "HostName", Connection.HostName }));
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "IP", Connection.IP }));
            // A GPS reading counts as online only when it exists and reports a valid location.
            // Otherwise a single Offline row stands in for the five coordinate rows.
            GPSLocationData gpsLocation = GPSUtil.GetGPSLocationData();
            if (gpsLocation != null && gpsLocation.LocationValid)
            {
                lstViewDetail.Items.Add(new ListViewItem(new String[] { "GPS Status", "Online" }));
                lstViewDetail.Items.Add(new ListViewItem(new String[] { "GPS Latitude", "" + gpsLocation.Latitude }));
                lstViewDetail.Items.Add(new ListViewItem(new String[] { "GPS Longitude", "" + gpsLocation.Longitude }));
                lstViewDetail.Items.Add(new ListViewItem(new String[] { "GPS Triangulated", "" + gpsLocation.Triangulated }));
                lstViewDetail.Items.Add(new ListViewItem(new String[] { "GPS LocationDate", gpsLocation.LocationDate.ToString(DateFormat) }));
            }
            else
            {
                lstViewDetail.Items.Add(new ListViewItem(new String[] { "GPS Status", "Offline" }));
            }
            // Without a signed-in user, the device ID is computed from an empty user name rather
            // than skipped, so the row is always present.
            if (GlobalData.CurrentUser != null)
            {
                lstViewDetail.Items.Add(new ListViewItem(new String[] { "Device ID", WinHelper.GetDeviceID(GlobalData.CurrentUser.UserName) }));
            }
            else
            {
                lstViewDetail.Items.Add(new ListViewItem(new String[] { "Device ID", WinHelper.GetDeviceID("") }));
            }
            if (GlobalData.CurrentUser != null)
            {
                lstViewDetail.Items.Add(new ListViewItem(new String[] { "Username", GlobalData.CurrentUser.UserName }));
            }
            lstViewDetail.Items.Add(new ListViewItem(new String[] { "Device Info", WinHelper.GetDeviceString() }));
            // DateTime.MinValue marks a check that has never happened, so the row is omitted
            // instead of showing year one.
            if (Upgrade.LastUpgradeCheck != DateTime.MinValue)
            {
                lstViewDetail.Items.Add(new ListViewItem(new String[] { "Last Check Updates", Upgrade.LastUpgradeCheck.ToString(DateFormat) }));
            }
            if (UpgradeConfig.GetLastConfigFileUpdate() != DateTime.MinValue)
            {
                lstViewDetail.Items.Add(new ListViewItem(new String[] { "Last Config Upgrade", UpgradeConfig.GetLastConfigFileUpdate().ToString(DateFormat) }));
            }
            // If the device query throws, neither the IMEI row nor the IMSI row is added. The
            // error goes to the shared exception handler and the rest of the load continues.
            try
            {
                TAPIDeviceInfo info = TAPIDeviceInfo.GetInfo();
                lstViewDetail.Items.Add(new ListViewItem(new String[] { "IMEI", info.SerialNumber }));
                lstViewDetail.Items.Add(new ListViewItem(new String[] { "IMSI", info.SubscriberID }));
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }

            // The returned provider is discarded. This call only probes whether a printer provider
            // can be obtained, and a thrown exception disables Test Printer for the life of the
            // form.
            try
            {
                PrinterFactory.GetPrinterProvider();
            }
            catch
            {
                this.mnuTestPrinter.Enabled = false;
            }
        }

        private void mnuClose_Click(object sender, EventArgs e)
		{
            Close();
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);
		}

		/// <summary>
		/// The admin menu is disabled and a wait cursor is shown for the whole upload. The finally
		/// block restores both whether the upload succeeds, fails, or finds no file.
		/// </summary>
		private void mnuUploadClientExceptionsLog_Click(object sender, EventArgs e)
		{
            mnuAdminMenu.Enabled = false;
            Cursor.Current = Cursors.WaitCursor;
			try
			{
                if (File.Exists(ExceptionHandling.ExceptionLogFileNameFullPath))
				{
                    using (FileStream fs = File.OpenRead(ExceptionHandling.ExceptionLogFileNameFullPath))
                    {
                        using (MemoryStream compressedFile = new MemoryStream())
                        {
                            // The GZip stream must be disposed before ToArray is read so its final
                            // block and footer are written. MemoryStream.ToArray still works after
                            // the wrapped stream is closed.
                            using (GZipStream compressor = new GZipStream(compressedFile, CompressionMode.Compress))
                            {
                                byte[] buffer = new byte[4096];
                                int bytesRead;
                                // Copies in 4096-byte chunks and writes only bytesRead bytes from
                                // each read, so a short final read adds no stale buffer contents.
                                while ((bytesRead = fs.Read(buffer, 0, buffer.Length)) != 0)
                                {
                                    compressor.Write(buffer, 0, bytesRead);
                                }
                            }
                            // The upload is keyed by a GUID string with dashes turned into
                            // underscores. When no user is signed in, the empty GUID is used so
                            // the log can still be sent.
                            if (GlobalData.CurrentUser == null)
                            {
                                DataAccess.ZenroLinServiceData.UploadClientExceptionsLog(Guid.Empty.ToString().Replace("-", "_"), compressedFile.ToArray());
                            }
                            else
                            {
                                DataAccess.ZenroLinServiceData.UploadClientExceptionsLog(GlobalData.CurrentUser.UserGuid.ToString().Replace("-", "_"), compressedFile.ToArray());
                            }
                        }
                    }
                    
                    ZenroLin.Mobile.Core.MessageBox.Show("Exception log file uploaded.");
					// Deletion happens only after the upload call and the message both complete.
					// If anything above throws, control jumps to the catch and the log file stays
					// for a later attempt.
					File.Delete(ExceptionHandling.ExceptionLogFileNameFullPath);
				}
				else
				{
					ZenroLin.Mobile.Core.MessageBox.Show("No exception log file to upload.");
				}
			} 
			catch(Exception ex) 
			{
                ExceptionHandling.HandleException(ex);
			}
            finally 
            {
                mnuAdminMenu.Enabled = true;
                Cursor.Current = Cursors.Default;
            }
		}

        private void mnuCheckUpdates_Click(object sender, EventArgs e) 
        {
            // Any value strictly between 0 and 100 shows the bar. For example, 0 or 100 hides both
            // the bar and the status label, so reaching 100 ends the progress display. Invoke runs
            // the update on the form's UI thread whichever thread reports progress.
            Action<int> progressAction = delegate(int progress) 
            {
                Action invoker = delegate { 
                    if (progress > 0 && progress < 100) 
                    {
                        upgradeProgress.Visible = true;
                    } 
                    else 
                    {
                        lblStatus.Visible = false;
                        upgradeProgress.Visible = false;
                    }
                    upgradeProgress.Value = progress;
                };
                this.Invoke(invoker);
            };
            // Each status message makes the label visible. It stays visible until progress reports
            // 0 or 100 or higher.
            Action<string> statusAction = delegate(string status)
            {
                Action invoker = delegate
                {
                    lblStatus.Visible = true;
                    lblStatus.Text = status;
                };
                this.Invoke(invoker);
            };
            Core.Upgrade.Ensure(progressAction, statusAction);
        }

        private void mnuTestPrinter_Click(object sender, EventArgs e)
        {
            PrintHelper.PrintTest();
        }

        /// <summary>
        /// Hands straight off to configuration, with no confirmation and no refresh of the rows
        /// already shown.
        /// </summary>
        private void mnuResetConfig_Click(object sender, EventArgs e)
        {
            AppConfig.ResetConfig();
        }
    }
}
