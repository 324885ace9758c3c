/*
 * Shows a header with a stretched logo and, in a narrow right-hand strip, a battery icon above a
 * coverage icon. The constructor picks the battery source once from StyleConfig.ShowBatteryPerc:
 * either system battery-strength notifications or percentage events from PowerMonitor. Both
 * sources end in SetBattery, which sets the image and writes the percentage to GlobalData. Changes
 * in connection count and GSM status both lead to SetConnState. stateList holds the SystemState
 * notifiers so RemoveHandlers can detach their handlers later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Status;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.WinApi;

namespace ZenroLin.Mobile.Controls
{
    public class MainHeaderControl : ContainerControl, IRemoveHandlers
    {
        /// <summary>
        /// Lets Control.Invoke run SetBattery on the UI thread when a PowerMonitor event arrives on
        /// another thread.
        /// </summary>
        private delegate void SetBatteryDelegate(int level, int perc, bool pluggedIn);

        private IContainer components;
        private Panel pnlLogo;
        private PictureBox pcbLogo;
        private Panel pnlStatus;
        private PictureBox pcbCoverage;
        private Panel panel1;
        private PictureBox pcbBatery;

        private SetBatteryDelegate setBattDel;

        /// <summary>
        /// Order matters. In strength mode, index 0 is battery strength, 1 is connections and 2 is
        /// GSM. In percentage mode, 0 is connections and 1 is GSM.
        /// </summary>
        private List<SystemState> stateList;

        public MainHeaderControl()
        {
            this.InitializeComponent();
            this.stateList = new List<SystemState>();
            // Skips all live subscriptions when the control is hosted in a designer.
            if (this.Site == null || this.Site.DesignMode == false)
            {
                this.setBattDel = new SetBatteryDelegate(this.SetBattery);

                if (StyleConfig.ShowBatteryPerc == false)
                {
                    SystemState powerLevel = new SystemState(SystemProperty.PowerBatteryStrength);
                    powerLevel.Changed += new ChangeEventHandler(this.powerState_Changed);
                    // Paints the initial icon by calling the handler directly; it ignores its
                    // arguments, so null is fine.
                    this.powerState_Changed(this, null);
                    this.stateList.Add(powerLevel);
                }
                else
                {
                    PowerMonitor.Current.BatteryPercChanged += new EventHandler(this.Current_BatteryPercChanged);
                    // In percentage mode the level is fixed at VeryHigh, and the percentage value
                    // is passed as perc.
                    this.SetBattery((int)BatteryLevel.VeryHigh, PowerMonitor.Current.LastBatteryLifePerc, PowerMonitor.Current.PluggedIn);
                }

                SystemState con = new SystemState(SystemProperty.ConnectionsCount);
                con.Changed += new ChangeEventHandler(this.connState_Changed);
                this.stateList.Add(con);

                SystemState coverage = new SystemState(SystemProperty.GsmNetworkStatus);
                coverage.Changed += new ChangeEventHandler(this.connState_Changed);
                this.stateList.Add(coverage);

                // The coverage icon starts in the connected state, whatever the actual network
                // status.
                this.SetConnState(Connection.Connected);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Only the PowerMonitor subscription is removed here; the SystemState handlers are
            // detached in RemoveHandlers.
            if (disposing && StyleConfig.ShowBatteryPerc)
                PowerMonitor.Current.BatteryPercChanged -= new EventHandler(this.Current_BatteryPercChanged);
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlLogo = new Panel();
            this.pcbLogo = new PictureBox();
            this.pnlStatus = new Panel();
            this.pcbCoverage = new PictureBox();
            this.panel1 = new Panel();
            this.pcbBatery = new PictureBox();
            this.pnlLogo.SuspendLayout();
            this.pnlStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLogo
            // 
            this.pnlLogo.Controls.Add(this.pcbLogo);
            this.pnlLogo.Controls.Add(this.pnlStatus);
            this.pnlLogo.Dock = DockStyle.Top;
            this.pnlLogo.Location = new Point(0, 0);
            this.pnlLogo.Name = "pnlLogo";
            this.pnlLogo.Size = new Size(240, 60);
            // 
            // pcbLogo
            // 
            this.pcbLogo.Dock = DockStyle.Top;
            this.pcbLogo.Location = new Point(0, 0);
            this.pcbLogo.Name = "pcbLogo";
            this.pcbLogo.Size = new Size(222, 60);
            this.pcbLogo.SizeMode = PictureBoxSizeMode.StretchImage;
            // 
            // pnlStatus
            // 
            this.pnlStatus.Controls.Add(this.pcbCoverage);
            this.pnlStatus.Controls.Add(this.panel1);
            this.pnlStatus.Controls.Add(this.pcbBatery);
            this.pnlStatus.Dock = DockStyle.Right;
            this.pnlStatus.Location = new Point(222, 0);
            this.pnlStatus.Name = "pnlStatus";
            this.pnlStatus.Size = new Size(18, 60);
            // 
            // pcbCoverage
            // 
            this.pcbCoverage.Dock = DockStyle.Top;
            this.pcbCoverage.Location = new Point(0, 22);
            this.pcbCoverage.Name = "pcbCoverage";
            this.pcbCoverage.Size = new Size(18, 14);
            this.pcbCoverage.SizeMode = PictureBoxSizeMode.StretchImage;
            // 
            // panel1
            // 
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(0, 14);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(18, 8);
            // 
            // pcbBatery
            // 
            this.pcbBatery.Dock = DockStyle.Top;
            this.pcbBatery.Location = new Point(0, 0);
            this.pcbBatery.Name = "pcbBatery";
            this.pcbBatery.Size = new Size(18, 14);
            this.pcbBatery.SizeMode = PictureBoxSizeMode.StretchImage;
            // 
            // MainHeaderControl
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.pnlLogo);
            this.Name = "MainHeaderControl";
            this.Size = new Size(240, 60);
            this.pnlLogo.ResumeLayout(false);
            this.pnlStatus.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void powerState_Changed(object sender, ChangeEventArgs args)
        {
            bool pluggedIn = ((int)SystemState.GetValue(SystemProperty.PowerSource)) == 2;
            // In this mode the percentage argument is a fixed 101 rather than a reading, and that
            // value also reaches GlobalData.
            this.SetBattery((int)SystemState.GetValue(SystemProperty.PowerBatteryStrength), 101, pluggedIn);
        }

        private void Current_BatteryPercChanged(object sender, EventArgs e)
        {
            // PowerMonitor can still raise the event after this control is disposed, so such calls
            // are ignored.
            if (this.IsDisposed)
                return;

            if (this.InvokeRequired)
            {
                // Invoke blocks the raising thread until SetBattery has finished on the UI thread.
                this.Invoke(this.setBattDel, new object[] { (int)BatteryLevel.VeryHigh, PowerMonitor.Current.LastBatteryLifePerc, PowerMonitor.Current.PluggedIn });
            }
            else
            {
                this.SetBattery((int)BatteryLevel.VeryHigh, PowerMonitor.Current.LastBatteryLifePerc, PowerMonitor.Current.PluggedIn);
            }
        }

        private void SetBattery(int level, int perc, bool pluggedIn)
        {
            BatteryLevel currentLevel = (BatteryLevel)level;
            this.pcbBatery.Image = StyleManager.GetBattery(currentLevel, perc, pluggedIn);
            this.pcbBatery.Invalidate();

            GlobalData.BatteryPercentage = perc;
        }

        private void connState_Changed(object sender, ChangeEventArgs args)
        {
            try
            {
                this.SetConnState(Connection.Connected);
            }
            catch (Exception ex)
            {
                // Errors from the notification callback go to the shared handler instead of
                // propagating to the caller.
                Exceptions.ExceptionHandling.HandleException(ex);
            }
        }

        private void SetConnState(bool coverage)
        {
            // The image is only replaced when the style gives a non-empty icon name; otherwise the
            // previous image stays.
            if (!string.IsNullOrEmpty(StyleConfig.GetCoverageIcon(coverage)))
                this.pcbCoverage.Image = StyleManager.GetImage(StyleConfig.GetCoverageIcon(coverage), true);
        }

        public void RemoveHandlers()
        {
            try
            {
                if (StyleConfig.ShowBatteryPerc)
                    PowerMonitor.Current.BatteryPercChanged -= new EventHandler(this.Current_BatteryPercChanged);
                if (this.stateList.Count > 0)
                {
                    // Index 0 holds either the power or the connections notifier depending on
                    // mode, so both handlers are removed. Removing a handler that was never
                    // attached has no effect.
                    this.stateList[0].Changed -= new ChangeEventHandler(this.powerState_Changed);
                    this.stateList[0].Changed -= new ChangeEventHandler(this.connState_Changed);
                    if (this.stateList.Count > 1)
                    {
                        this.stateList[1].Changed -= new ChangeEventHandler(this.connState_Changed);
                        if (this.stateList.Count > 2)
                            this.stateList[2].Changed -= new ChangeEventHandler(this.connState_Changed);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
