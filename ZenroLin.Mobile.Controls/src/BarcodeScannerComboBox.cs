using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZenroLin.Mobile.Devices.Scanners;
using System.Threading;
using ZenroLin.Mobile.Core;
using System.ComponentModel;

namespace ZenroLin.Mobile.Controls
{
    /// <summary>
    /// ComboBox with BarcodeScaner support
    /// </summary>
    [DesignTimeVisible(true)]
    public class BarcodeScannerComboBox : ComboBox, IRemoveHandlers
    {
        private delegate void ScanDelegate(EventArgs e);

        /// <summary>
        /// Defaults to 5000 ms; the constructor overrides it from configuration given in seconds,
        /// e.g. 3 becomes 3000.
        /// </summary>
        private int timeout = 5000;

        /// <summary>
        /// Gets or sets Time period in miliseconds
        /// </summary>
        public int TimeOut
        {
            get { return timeout; }
            set { timeout = value; }
        }

        /// <summary>
        /// Occurs when barcode scanner was activated (Start character was read).
        /// </summary>
        public event EventHandler StartScanning;
        /// <summary>
        /// Occurs when barcode scanning was finished (End character was read).
        /// </summary>
        public event EventHandler EndScanning;
        /// <summary>
        /// Occurs when barcode scanning timed out (time is up).
        /// </summary>
        public event EventHandler ScanningTimeout;
        /// <summary>
        /// Occurs when error was happened.
        /// </summary>
        public event EventHandler ScanningError;
        /// <summary>
        /// Occurs when barcode was not found in items collection.
        /// </summary>
        public event EventHandler<EventArgs<string>> BarCodeNotFound;
        /// <summary>
        /// Last barcode;
        /// </summary>
        public string LastBarcode { get; set; }
        /// <summary>
        /// Start scanning char.
        /// </summary>
        public char? StartScanningChar { get; set; }
        /// <summary>
        /// End scanning char.
        /// </summary>
        public char? EndScanningChar { get; set; }
        /// <summary>
        /// Scanner timeout
        /// </summary>
        public System.Threading.Timer timeoutTimer;

        IBarcodeScanner scanner = null;

        /// <summary>
        /// Cretae BarcodeScannerComboBox instance.
        /// </summary>
        public BarcodeScannerComboBox()
            : base()
        {
            try
            {
                //Get symbols and timeout
                EndScanningChar = Configuration.AppConfig.BarCodeScannerEndChar;
                StartScanningChar = Configuration.AppConfig.BarCodeScannerStartChar;
                if (Configuration.AppConfig.BarCodeScannerTimeOut.HasValue)
                    TimeOut = Configuration.AppConfig.BarCodeScannerTimeOut.Value * 1000;
                //Create provider
                if (ScannerFactory.HasScanner)
                {
                    //Get provider instance
                    scanner = ScannerFactory.GetScannerProvider().GetBarcodeScanner();
                    //Enable barcode service of the device.
                    scanner.ScannerEnable = true;
                    //Add barcode read event handler
                    scanner.BarcodeRead += new EventHandler<BarcodeReadEventArgs>(scanner_BarcodeRead);
                }
            }
            catch (Exception exc)
            {
                ZenroLin.Exceptions.ExceptionHandling.HandleException(exc);
            }
        }

        /// <summary>
        /// Barcode read event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void scanner_BarcodeRead(object sender, BarcodeReadEventArgs e)
        {
            // The reader raises this on its own thread; the list, its handlers and their forms are the UI's.
            // It is handed over without waiting, as a handler may open forms and the reader reads on.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<BarcodeReadEventArgs>(scanner_BarcodeRead), new object[] { sender, e });
                return;
            }
            string text = e.Text;
            bool found = false; //Code was found or not.
            //Handle barcode text.
            if (!string.IsNullOrEmpty(text))
            {
                //String starts with special symbol
                if (StartScanningChar != null)
                    if (text.StartsWith(StartScanningChar.ToString()))
                        text = text.Remove(0, 1);
                //String starts with special stop symbol
                if (EndScanningChar != null)
                    if (text.EndsWith(EndScanningChar.ToString()))
                        text = text.Remove(text.Length - 1, 1);

            }
            //Move through the items collection and find barcode text in item properties.
            for (int i = 0; i < this.Items.Count; i++)
            {
                var item = this.Items[i];
                if (item != null)
                {
                    //Check whether ValueMember specified or not
                    bool isValueMemberEmpty = ValueMember == null || string.IsNullOrEmpty(ValueMember);
                    // With no ValueMember the item's ToString() is compared; otherwise the value
                    // the combo box binds under ValueMember, an item's property or a bound row's
                    // column.
                    if (isValueMemberEmpty && item.ToString() == text ||
                        (!isValueMemberEmpty &&
                        Convert.ToString(FilterItemOnProperty(item, ValueMember)) == text))
                    {
                        found = true;
                        //Select barcode based item.
                        SelectedIndex = i;
                        // Only the first matching item is selected; later duplicates are ignored.
                        break;
                    }
                }
            }
            //Invoke binding fail event.
            if (!found)
            {
                // Fires with the text after the markers are stripped, so handlers see the bare
                // code.
                if (BarCodeNotFound != null)
                    BarCodeNotFound(this, new EventArgs<string>(text));
            }
            // EndScanning fires after every scanner read, whether or not a match was found.
            OnEndScanning(e);
        }

        /// <summary>
        /// OnKeyPress event handler.
        /// </summary>
        /// <param name="e">Data store.</param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // With no start marker configured, the first key typed into an empty box is treated as
            // the start of a scan and starts the timeout.
            if (string.IsNullOrEmpty(this.Text))
            {
                if (StartScanningChar == null)
                    OnStartScanning(e);
            }

            // A nullable comparison, so when StartScanningChar is null no key ever matches here.
            if (e.KeyChar == StartScanningChar)
            {
                e.Handled = true;
                // Clearing the selection when the start marker arrives means the scanned
                // characters replace the current entry rather than adding to it.
                this.SelectedIndex = -1;
                OnStartScanning(e);
            }
            else if (e.KeyChar == EndScanningChar)
            {
                e.Handled = true;
                OnEndScanning(e);
            }

            base.OnKeyPress(e);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
        }

        /// <summary>
        /// OnStartScanningEvent hander
        /// </summary>
        /// <param name="e">EventArgs.Empty</param>
        protected virtual void OnStartScanning(EventArgs e)
        {
            TimerCallback timerCB = new TimerCallback(TimeOutCallback);
            // A one-shot timer: due after TimeOut milliseconds, with period -1 so it never
            // repeats. Each start disposes any earlier timer and creates a new one.
            if (timeoutTimer != null)
                timeoutTimer.Dispose();
            timeoutTimer = new System.Threading.Timer(timerCB, null, TimeOut, -1);
            if (StartScanning != null)
                StartScanning(this, e);
        }
        /// <summary>
        /// Timeout Event handler.
        /// </summary>
        /// <param name="data"></param>
        private void TimeOutCallback(object data)
        {
            // The timer callback runs on a thread-pool thread, so events are marshalled to the UI
            // thread with Invoke; a disposed control has no handle to invoke on, nor has, under
            // Mono's WinForms, the box of a form closed but not disposed.
            if (IsDisposed) return;
            try { Invoke(new ScanDelegate(OnScanningTimeout), new object[] { EventArgs.Empty }); }
            catch (InvalidOperationException) { }
        }
        /// <summary>
        /// OnEndScanning event handler
        /// </summary>
        /// <param name="e">EventArgs.Empty</param>
        protected virtual void OnEndScanning(EventArgs e)
        {
            if (timeoutTimer != null)
            {
                timeoutTimer.Dispose();
                timeoutTimer = null;
            }
            if (EndScanning != null)
                EndScanning(this, e);
        }
        /// <summary>
        /// OnScanningTimeout event handler
        /// </summary>
        /// <param name="e">EventArgs.Empty</param>
        protected virtual void OnScanningTimeout(EventArgs e)
        {
            // When an end marker is expected, running out of time means the scan never completed
            // and is reported as an error; without an end marker the timeout is the normal way a
            // scan ends.
            if (EndScanningChar != null)
            {
                if (ScanningError != null)
                    ScanningError(this, e);
            }
            else
            {
                if (ScanningTimeout != null)
                    ScanningTimeout(this, e);
            }
        }
        /// <summary>
        /// Cleans up resources used by this instance
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (timeoutTimer != null)
            {
                try
                {
                    // Any exception from disposing the timer is swallowed so that base disposal
                    // still runs.
                    timeoutTimer.Dispose();
                }
                catch { }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Stop barcode scanner and free resources.
        /// </summary>
        public void TerminateScanning()
        {
            //Disable barcode services and stop scanner.
            if (this.scanner != null)
                this.scanner.ScannerOn = false;
        }
        #region IRemoveHandlers Members

        public void RemoveHandlers()
        {
            if (scanner != null)
                scanner.BarcodeRead -= new EventHandler<BarcodeReadEventArgs>(scanner_BarcodeRead);
        }

        #endregion
    }
}
