/*
 * A WinForms text box that takes barcode text either from a device scanner or from typed
 * characters framed by optional start and end characters. The constructor reads the framing
 * characters and the timeout from configuration, then enables the scanner and subscribes to it.
 * Turning the scanner on, or typing the start character, raises StartScanning and arms a one-shot
 * timeout timer. A device read or the end character cancels the timer and raises EndScanning. If
 * the timer fires first, its callback moves to the UI thread and raises ScanningError or
 * ScanningTimeout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

// ZenroLin
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Devices.Scanners;
using ZenroLin.Exceptions;


namespace ZenroLin.Mobile.Controls
{
    [DesignTimeVisible(true)]
    /// <summary>
    /// A text box control set up to recieve and process barcode data
    /// </summary>
    public class BarcodeScannerTextBox : TextBox, IRemoveHandlers
    {
        /// <summary>
        /// Key values that switch the scanner on when pressed while CanScan is true;
        /// frmCredentialDisplay checks the same two values.
        /// </summary>
        private const int APP_KEY = 42;
        private const int SLED_KEY = 32;

        #region Events

        public event EventHandler StartScanning;
        public event EventHandler EndScanning;
        public event EventHandler ScanningTimeout;
        public event EventHandler ScanningError;
        public event EventHandler<EventArgs<string>> StatusChanged;
        /// <summary>
        /// Raised from OnEndScanning only when its argument is a BarcodeReadEventArgs, so device
        /// reads raise it but a typed end character does not.
        /// </summary>
        public event EventHandler<BarcodeReadEventArgs> ScannedWithBarcodeReadEventArgs;
        /// <summary>
        /// Raised in place of setting Text when a device read arrives while CanScan is false.
        /// </summary>
        public event EventHandler<BarcodeReadEventArgs> ScannedButDoesntHaveFocusWithBarcodeReadEventArgs;

        #endregion

        #region Properties

        /// <summary>
        /// A null value turns off both stripping of that character from device reads and its
        /// detection in OnKeyPress.
        /// </summary>
        public Char? StartScanningChar { get; set; }
        public Char? EndScanningChar { get; set; }
        public Dictionary<string, object> DecodedValues { get; set; }

        public bool OnlyScanWithFocus { get; set; }
        /// <summary>
        /// True whenever OnlyScanWithFocus is false; otherwise it follows Focused, so an unfocused
        /// box ignores keys and reads.
        /// </summary>
        protected bool CanScan
        {
            get
            {
                if (!OnlyScanWithFocus)
                {
                    return true;
                }
                return this.Focused;
            }
        }

        /// <summary>
        /// Write-only: setting true switches the scanner on at once, while setting false does
        /// nothing and leaves the scanner as it was.
        /// </summary>
        public bool AutomaticallyStartScanning
        {
            set
            {
                if (value)
                {
                    SwitchScannerOn();
                }
            }
        }

        /// <summary>
        /// Milliseconds, used as the due time of the one-shot timer in OnStartScanning; the default
        /// of 60000 is one minute.
        /// </summary>
        protected int timeout = 60000;
        public int TimeOut
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;
            }
        }
        #endregion

        #region Constructor(s)

        public BarcodeScannerTextBox()
        {
            // Any exception from configuration or scanner setup goes to HandleException and
            // construction still completes; if it is thrown before the KeyDown subscription, the
            // hardware keys will not switch the scanner on.
            try
            {
                EndScanningChar = AppConfig.BarCodeScannerEndChar;
                StartScanningChar = AppConfig.BarCodeScannerStartChar;
                if (AppConfig.BarCodeScannerTimeOut.HasValue)
                {
                    // Configuration gives seconds, so a configured 30 becomes 30000 ms.
                    TimeOut = AppConfig.BarCodeScannerTimeOut.Value * 1000;
                }

                // Initialize the scanner
                scanner = GetBarcodeScanner();
                // Without a scanner the box still works through the typed start and end characters
                // in OnKeyPress.
                if (scanner != null)
                {
                    scanner.ScannerEnable = true;
                    scanner.BarcodeRead += new EventHandler<BarcodeReadEventArgs>(scanner_BarcodeRead);
                    scanner.StatusChanged += new EventHandler<EventArgs<string>>(scanner_StatusChanged);


                }
                this.KeyDown += new KeyEventHandler(BarcodeScannerTextBox_KeyDown);
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Virtual so subclasses can pick a different scanner; returns null when the factory
        /// reports no scanner.
        /// </summary>
        protected virtual IBarcodeScanner GetBarcodeScanner()
        {
            if (ScannerFactory.HasScanner)
            {
                return ScannerFactory.GetScannerProvider().GetBarcodeScanner();
            }

            return null;
        }

        /// <summary>
        /// Forwards with the scanner as sender, not this box.
        /// </summary>
        protected void scanner_StatusChanged(object sender, EventArgs<string> e)
        {
            if (StatusChanged != null)
            {
                StatusChanged(sender, e);
            }
        }

        protected void BarcodeScannerTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (CanScan)
            {
                if ((e.KeyValue == BarcodeScannerTextBox.APP_KEY) || (e.KeyValue == BarcodeScannerTextBox.SLED_KEY))
                {
                    SwitchScannerOn();
                }
            }
        }

        /// <summary>
        /// Sets the scanner to on
        /// </summary>
        public void SwitchScannerOn()
        {
            // The ScannerOn check keeps repeated key presses from raising StartScanning again and
            // restarting the timer; a KeyEventArgs for Enter is what StartScanning handlers
            // receive.
            if (scanner != null && !scanner.ScannerOn)
            {
                scanner.ScannerOn = true;
                OnStartScanning(new KeyEventArgs(Keys.Enter));
            }
        }

        #region Barcode Read Event Handlers
        private void scanner_BarcodeRead(object sender, BarcodeReadEventArgs e)
        {
            try
            {
                // The scanner may raise BarcodeRead off the UI thread; this re-runs the handler on
                // the UI thread through a blocking Invoke and returns, so the body runs once.
                if (this.InvokeRequired)
                {
                    this.Invoke(new EventHandler<BarcodeReadEventArgs>(scanner_BarcodeRead), new object[] { sender, e });
                    return;
                }

                if (CanScan)
                {
                    string s = e.Text;

                    // Removes start and end characters from the body of the text
                    // Note: this is required for Symbol Devices as they append the 
                    // prefix charactercodes to the actual text
                    if (!String.IsNullOrEmpty(s))
                    {
                        // At most one character is removed from each end; for example, with '*'
                        // and '#' configured, "*123#" becomes "123", and "123" is left unchanged.
                        if (StartScanningChar != null)
                        {
                            if (s.StartsWith(StartScanningChar.ToString()))
                            {
                                s = s.Remove(0, 1);
                            }
                        }
                        if (EndScanningChar != null)
                        {
                            if (s.EndsWith(EndScanningChar.ToString()))
                            {
                                s = s.Remove(s.Length - 1, 1);
                            }
                        }
                    }

                    // Text is set before OnEndScanning, so handlers see the stripped value in Text
                    // while e.Text still holds the raw read.
                    this.Text = s;
                    OnEndScanning(e);
                }
                else
                {
                    if (ScannedButDoesntHaveFocusWithBarcodeReadEventArgs != null)
                    {
                        ScannedButDoesntHaveFocusWithBarcodeReadEventArgs(sender, e);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region KeyPress Overload
        /// <summary>
        /// When CanScan is false, nothing below runs, including base.OnKeyPress, so KeyPress
        /// subscribers are not notified.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (CanScan)
            {
                if (String.IsNullOrEmpty(this.Text))
                {
                    // Think of this as a 'just in case' scenario
                    // if the start scanning character is 'missing'
                    // so fire off the StartScanning event here
                    if (StartScanningChar == null)
                    {
                        OnStartScanning(e);
                    }
                }

                // Comparing a char with a null Char? is false, so the explicit null checks only
                // make the intent visible.
                if (e.KeyChar == StartScanningChar && StartScanningChar != null)
                {
                    e.Handled = true;
                    this.Text = "";
                    OnStartScanning(e);
                }
                else if (e.KeyChar == EndScanningChar && EndScanningChar != null)
                {
                    // The end character is swallowed, and OnEndScanning gets a KeyPressEventArgs,
                    // so ScannedWithBarcodeReadEventArgs is not raised for typed input.
                    e.Handled = true;
                    OnEndScanning(e);
                }

                base.OnKeyPress(e);
            }
        }
        #endregion

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
        }

        /// <summary>
        /// Each start disposes the previous timer and creates a new one, so repeated starts restart
        /// the countdown rather than adding timers; a period of -1 makes it fire only once.
        /// </summary>
        protected virtual void OnStartScanning(EventArgs e)
        {
            // Used to time out scanning after a given period of time
            TimerCallback timerDelegate = new TimerCallback(TimeOutCallback);
            if (timeoutTimer != null)
                timeoutTimer.Dispose();
            timeoutTimer = new System.Threading.Timer(timerDelegate, null, TimeOut, -1);
            if (StartScanning != null)
            {
                StartScanning(this, e);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The catch covers the form being disposed between the
        /// IsDisposed check and Invoke (ObjectDisposedException), and a form closed but not disposed,
        /// whose box Mono's WinForms has no handle to invoke on (InvalidOperationException).
        /// </summary>
        protected void TimeOutCallback(object data)
        {
            if (this.IsDisposed)
            {
                return;     // we are going down and don't need yet more cleanup issues
            }
            try
            {
                // Invoke passes EventArgs.Empty as the single argument that ScanDelegate takes and
                // waits for OnScanningTimeout to finish on the UI thread.
                ScanDelegate d = new ScanDelegate(OnScanningTimeout);
                if (this.IsDisposed)
                {
                    return; // we are going down and don't need yet more cleanup issues
                }
                this.Invoke(d, System.EventArgs.Empty);
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Disposing and nulling the timer here stops a later timeout for a scan that has already
        /// ended; EndScanning is raised before ScannedWithBarcodeReadEventArgs.
        /// </summary>
        protected virtual void OnEndScanning(EventArgs e)
        {
            if (timeoutTimer != null)
            {
                timeoutTimer.Dispose();
                timeoutTimer = null;
            }
            if (EndScanning != null)
            {
                EndScanning(this, e);
            }

            if (ScannedWithBarcodeReadEventArgs != null && e is BarcodeReadEventArgs)
            {
                ScannedWithBarcodeReadEventArgs(this, e as BarcodeReadEventArgs);
            }
        }

        /// <summary>
        /// With an end character configured, a timeout means that character never arrived and is
        /// reported as ScanningError; without one, it is reported as ScanningTimeout.
        /// </summary>
        protected virtual void OnScanningTimeout(EventArgs e)
        {
            if (EndScanningChar != null)
            {
                if (ScanningError != null)
                {
                    ScanningError(this, e);
                }
            }
            else
            {
                if (ScanningTimeout != null)
                {
                    ScanningTimeout(this, e);
                }
            }
        }

        /// <summary>
        /// Only the timer is released here; scanner subscriptions are removed through
        /// RemoveHandlers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (timeoutTimer != null)
            {
                try
                {
                    timeoutTimer.Dispose();
                }
                catch
                {
                    // ignore exceptions when disposing
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Manual way to terminate scanning if user doesnt scan after a period of time
        /// and you don't want the scanner to time out on it's own.
        /// </summary>
        public void TerminateScanning()
        {
            // Only turns the scanner off: the timeout timer keeps running and EndScanning is not
            // raised.
            if (scanner != null)
            {
                scanner.ScannerOn = false;
            }
        }

        /// <summary>
        /// Null before the first start and after OnEndScanning; otherwise it holds the pending
        /// countdown.
        /// </summary>
        public System.Threading.Timer timeoutTimer;
        protected IBarcodeScanner scanner;

        public void RemoveHandlers()
        {
            if (scanner != null)
            {
                // Removing with a new delegate works because delegates with the same target and
                // method compare equal; only BarcodeRead is unsubscribed.
                scanner.BarcodeRead -= new EventHandler<BarcodeReadEventArgs>(scanner_BarcodeRead);
            }
        }

        /// <summary>
        /// Matches OnScanningTimeout so TimeOutCallback can pass it to Invoke.
        /// </summary>
        protected delegate void ScanDelegate(EventArgs e);
    }
}
