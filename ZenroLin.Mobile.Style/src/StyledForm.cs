/*
 * Supplies a Windows Forms base form for a mobile device that can run in a kiosk mode, which hides
 * the taskbar, the window chrome and the menu, and it restyles the form's controls shortly after
 * construction. Each instance built outside design time reads the kiosk setting from AppConfig and
 * creates a message window used to register record keys. It also starts a one-millisecond timer
 * whose first tick applies StyleManager styles, and it adds itself to a shared static list. The
 * activation, deactivation, load and focus handlers re-apply the full-screen flags and
 * phone-button capture while kiosk mode is on. Static methods act on every listed form at once,
 * and closing a form removes it from that list.
 */
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.WinApi;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

namespace ZenroLin.Mobile.Style
{
    public class StyledForm : Form
    {
        /// <summary>
        /// Height of the strip the primary screen keeps outside its working area, computed once and
        /// reused by UnhideTaskbar to size the taskbar.
        /// </summary>
        static int taskbarHeight;
        /// <summary>
        /// Forms built outside design time, in construction order; OnClosed removes entries, and
        /// ClearAll empties the list and replaces it with null.
        /// </summary>
        static List<StyledForm> forms;

        /// <summary>
        /// Cached result of IsDesignTime; stays null until the first read.
        /// </summary>
        bool? isDesignTime = null;
        private bool closing;
        /// <summary>
        /// Read together with topMostSet: once SetTopMost has run, SetKioskMode uses this value
        /// instead of forcing TopMost on.
        /// </summary>
        private bool TopMostOverride { get; set; }
        private bool topMostSet;
        /// <summary>
        /// One-shot timer that defers TimerLoad until after construction; it is disposed and
        /// cleared on its first tick.
        /// </summary>
        private Timer loadTimer;
        /// <summary>
        /// Message window owned by this form; its handle receives the record-key registration, and
        /// Dispose releases it.
        /// </summary>
        private internalMessageWindow mw;
        /// <summary>
        /// Menu saved when a kiosk deactivation swaps in a placeholder; the next kiosk activation
        /// puts it back.
        /// </summary>
        private MainMenu lMenu;

        static StyledForm()
        {
            // For example, bounds height 320 and working-area height 294 give 26.
            taskbarHeight = Screen.PrimaryScreen.Bounds.Height - Screen.PrimaryScreen.WorkingArea.Height;
            forms = new List<StyledForm>();
        }

        protected bool IsDesignTime
        {
            get
            {
                // Computed once: true only when the core library's full name ends with the given
                // suffix, compared case-insensitively through ToUpper, and no Mono.Runtime type is
                // found.
                if (isDesignTime == null)
                {
                    var at = typeof(int).Assembly;
                    if (at != null && at.FullName.ToUpper().EndsWith("B77A5C561934E089") && Type.GetType("Mono.Runtime") == null)
                    {
                        isDesignTime = true;
                    }

                    if (isDesignTime == null)
                        isDesignTime = false;
                }

                return isDesignTime.Value;
            }
        }

        public bool IsLandscape
        {
            get
            {
                // A square screen counts as portrait, because width must be strictly greater than
                // height.
                return Screen.PrimaryScreen.Bounds.Width > Screen.PrimaryScreen.Bounds.Height;
            }
        }

        public float XDPI { get { return CurrentAutoScaleDimensions.Width; } }
        public float YDPI { get { return CurrentAutoScaleDimensions.Height; } }

        public float XScaleFactor
        {
            // For example, a current auto-scale width twice DefaultDPI gives 2.
            get { return CurrentAutoScaleDimensions.Width / StyleManager.DefaultDPI; }
        }

        public float YScaleFactor
        {
            get { return CurrentAutoScaleDimensions.Height / StyleManager.DefaultDPI; }
        }

        public bool KioskMode { get; set; }

        public bool NoFocus { get; set; }

        public bool CapturePhoneButtons { get; set; }

        public bool SetMenuNullOnDeActivate { get; set; }

        /// <summary>
        /// Design-time instances skip InitializeForm, so they get no message window and no load
        /// timer, and they are never added to the shared list.
        /// </summary>
        public StyledForm()
            : base()
        {
            AutoScroll = false;

            SetMenuNullOnDeActivate = false;

            KeyPreview = true;

            if (!IsDesignTime)
            {

                InitializeForm();
            }
        }

        /// <summary>
        /// Releases the message window before the base form and clears the field, so a second
        /// Dispose call skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (mw != null && mw is internalMessageWindow)
            {
                var m = mw as internalMessageWindow;
                m.Dispose();
                mw = null;
            }
            base.Dispose(disposing);
        }

        void InitializeForm()
        {
            // The kiosk setting is read before SetKioskMode applies it. CapturePhoneButtons copies
            // it, so a kiosk form captures phone buttons unless a caller turns the property off.
            KioskMode = AppConfig.KioskMode;
            CapturePhoneButtons = KioskMode;

            SuspendLayout();

            KeyPreview = true;

            SetKioskMode(KioskMode);

            KeyPreview = true;
            ResumeLayout(false);

            mw = new internalMessageWindow(this);

            // Registered against the message window's handle, not the form's.
            RegisterHardwareKeys.RegisterRecordKeys(mw.Hwnd);

            loadTimer = new Timer();
            // With a one-millisecond interval, TimerLoad runs from the message loop on the first
            // tick, after any derived constructor has returned.
            loadTimer.Interval = 1;
            loadTimer.Enabled = true;
            loadTimer.Tick += new EventHandler(loadTimer_Tick);

            forms.Add(this);
        }

        /// <summary>
        /// Change menubar state
        /// </summary>
        /// <param name="kiosk"></param>
        public void SetKioskMode(bool kiosk)
        {
            // Functions.AllKeys receives the flag first. Leaving kiosk mode always clears TopMost
            // and restores the fixed 3D border and the window buttons.
            Functions.AllKeys(kiosk);

            if (kiosk)
            {
                MaximizeBox = false;
                MinimizeBox = false;
                FormBorderStyle = FormBorderStyle.None;
                WindowState = FormWindowState.Maximized;
                ControlBox = false;
                // Before any SetTopMost call, topMostSet is false, so this gives true; after
                // SetTopMost(false) it gives false, and after SetTopMost(true) it gives true.
                TopMost = !topMostSet || TopMostOverride;
            }
            else
            {
                FormBorderStyle = FormBorderStyle.Fixed3D;
                WindowState = FormWindowState.Normal;
                TopMost = false;
                MaximizeBox = true;
                MinimizeBox = true;
                ControlBox = true;
            }
        }

        /// <summary>
        /// Does nothing on a disposed form; otherwise it records the choice, so later
        /// SetKioskMode(true) calls keep it, and applies it at once.
        /// </summary>
        public void SetTopMost(bool kiosk)
        {
            if (IsDisposed == false)
            {
                this.topMostSet = true;
                this.TopMostOverride = kiosk;
                TopMost = kiosk;
            }
        }

        private void loadTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first, so no second tick can run TimerLoad again.
            loadTimer.Enabled = false;

            TimerLoad();

            // Dispose failures are ignored, and the field is cleared either way.
            try
            {
                loadTimer.Dispose();
            }
            catch { }

            loadTimer = null;
        }

        /// <summary>
        /// Overridable; returns at once if the form was disposed before the first tick, otherwise
        /// styles the form itself and then its controls.
        /// </summary>
        protected virtual void TimerLoad()
        {
            if (IsDisposed) return;

            SuspendLayout();
            StyleManager.SetControlStyle(this);

            if (Controls.Count > 0)
            {
                SetControlStyles(this.Controls);
            }

            ResumeLayout(false);

        }

        /// <summary>
        /// In kiosk mode, and while the form is not closing, the current menu is saved and replaced
        /// by one with two empty items. Unless a top-most override is set, the window now in the
        /// foreground gets full-screen flags that hide the taskbar, the input-panel button and the
        /// bottom toolbar. Any exception goes to ExceptionHandling.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            try
            {
                if (!IsDesignTime)
                {
                    if (!closing)
                    {
                        if (KioskMode)
                        {
                            lMenu = Menu;

                            Menu = new MainMenu();
                            Menu.MenuItems.Add(new MenuItem());
                            Menu.MenuItems.Add(new MenuItem());

                            if (TopMostOverride == false)
                            {
                                var hwnd = Functions.GetForegroundWindow();
                                Functions.SHFullScreen(hwnd, SHFS.HideTaskbar | SHFS.ShowsipbuttonNot | SHFS.Hidebottomtoolbar);
                            }
                        }
                    }

                    base.OnDeactivate(e);

                    if (KioskMode && CapturePhoneButtons)
                    {
                        RegisterHardwareKeys.CapturePhoneButtons(this.Handle);
                    }

                }
                else
                {
                    base.OnDeactivate(e);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex, true);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Marked as closing only when no handler cancelled the close, so a cancelled close still
        /// gets the menu swap on later deactivations.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
            {
                closing = true;
            }
        }

        /// <summary>
        /// With NoFocus set, the menu restore, the foreground and full-screen calls, the base
        /// handler and the cursor reset are all skipped. The input-panel button is still shown and
        /// phone buttons are still recaptured.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            try
            {
                if (!IsDesignTime)
                {
                    if (NoFocus == false)
                    {
                        if (KioskMode)
                        {
                            if (lMenu != null)
                            {
                                Menu = lMenu;
                            }

                            Functions.SetForegroundWindow(Handle);
                            Functions.SHFullScreen(this.Handle, SHFS.HideTaskbar | SHFS.Showsipbutton | SHFS.Hidebottomtoolbar);
                            HideTaskbar();
                        }

                        base.OnActivated(e);

                        Cursor.Current = Cursors.Default;
                    }

                    // Shows the window found by this class and title whenever it exists, kiosk
                    // mode or not.
                    var sipButton = Functions.FindWindow("MS_SIPBUTTON", "MS_SIPBUTTON");
                    if (sipButton != IntPtr.Zero)
                        Functions.ShowWindow(sipButton, ShowWindow.Show);

                    if (KioskMode && CapturePhoneButtons)
                    {
                        RegisterHardwareKeys.CapturePhoneButtons(this.Handle);
                    }
                }
                else
                {
                    base.OnActivated(e);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex, true);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!IsDesignTime && KioskMode && CapturePhoneButtons)
            {
                RegisterHardwareKeys.CapturePhoneButtons(this.Handle);
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (!IsDesignTime && KioskMode && CapturePhoneButtons)
            {
                RegisterHardwareKeys.CapturePhoneButtons(this.Handle);
            }
        }

        /// <summary>
        /// Descends into nested controls only when not in design time and with kiosk mode and
        /// phone-button capture both on; otherwise no control below the form gets styled.
        /// </summary>
        private void SetControlStyles(Control.ControlCollection cc)
        {
            if (!IsDesignTime && KioskMode && CapturePhoneButtons)
            {
                foreach (Control c in cc)
                {
                    StyleManager.SetControlStyle(c);
                    if (c.Controls.Count > 0)
                    {
                        SetControlStyles(c.Controls);
                    }
                }
            }

        }

        #region Kiosk mode controls

        /// <summary>
        /// Shrinks the taskbar to zero size with the hide flag. A missing taskbar is raised as an
        /// exception and passed to ExceptionHandling, so callers never see it.
        /// </summary>
        public static void HideTaskbar()
        {
            try
            {
                var taskbar = Functions.FindWindow("HHTaskBar", null);
                if (taskbar != IntPtr.Zero)
                    Functions.SetWindowPos(taskbar, 0, 0, 0, 0, 0, SWP.HIDEWINDOW);
                else
                    throw new Exception("Could not find start menu by API class name - HIDE");
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Puts the taskbar back at the top-left corner, full screen width and taskbarHeight tall.
        /// </summary>
        public static void UnhideTaskbar()
        {
            try
            {
                var taskbar = Functions.FindWindow("HHTaskBar", null);
                if (taskbar != IntPtr.Zero)
                    Functions.SetWindowPos(taskbar, 0, 0, 0, Screen.PrimaryScreen.Bounds.Width, taskbarHeight, SWP.SHOWWINDOW);
                else
                    throw new Exception("Could not find start menu by API class name - SHOW");
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        /// <summary>
        /// Applies the show flags to whichever window is in the foreground, then restores the
        /// taskbar.
        /// </summary>
        public static void Reset()
        {
            var hwnd = Functions.GetForegroundWindow();
            Functions.SHFullScreen(hwnd, SHFS.ShowTaskbar | SHFS.Showsipbutton | SHFS.ShowStartIcon);
            UnhideTaskbar();
        }

        /// <summary>
        /// Turning kiosk mode on visits forms in creation order, and turning it off visits the
        /// newest first; Reverse works on the lazy sequence, so the list itself keeps its order.
        /// </summary>
        public static void SetKioskAll(bool onoff)
        {
            var items = forms.Select(f => f);
            if (onoff == false)
                items = items.Reverse();

            foreach (var f in items)
            {
                f.SetKioskMode(onoff);
            }

        }

        public static void SetTopMostAll(bool onoff)
        {
            foreach (var f in forms)
            {
                f.SetTopMost(onoff);
            }

        }

        /// <summary>
        /// Changes only the window state; border and TopMost stay as they are.
        /// </summary>
        public static void RestoreAll()
        {
            foreach (var f in forms)
            {
                f.WindowState = FormWindowState.Normal;
            }
        }

        public static void ClearAll()
        {
            forms.Clear();
            forms = null;
        }

        #endregion


        /// <summary>
        /// Designer-style layout: inherited auto-scaling and a client size of 240 by 294.
        /// </summary>
        void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleMode = AutoScaleMode.Inherit;
            ClientSize = new System.Drawing.Size(240, 294);

            Name = "StyledForm";

            ResumeLayout(false);
        }

        /// <summary>
        /// Handlers are removed from the whole control tree before the form leaves the list; the
        /// null check covers a list already dropped by ClearAll.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            RemoveHandlers(Controls);

            if(forms != null && forms.Contains(this))
                forms.Remove(this);

            base.OnClosed(e);
        }

        /// <summary>
        /// Depth-first over every nested control, whether or not its parent implements
        /// IRemoveHandlers.
        /// </summary>
        void RemoveHandlers(Control.ControlCollection cc)
        {
            foreach (Control c in cc)
            {
                if (c is IRemoveHandlers)
                {
                    ((IRemoveHandlers)c).RemoveHandlers();
                }

                RemoveHandlers(c.Controls);
            }
        }

        #region Static Lookups

        /// <summary>
        /// Exact type match, so subclasses of matchType are not returned.
        /// </summary>
        public static List<StyledForm> GetStaticReferences(Type matchType)
        {
            return forms.Where(t => t != null && t.GetType() == matchType).ToList();
        }

        public static StyledForm GetStaticReference(Type matchType)
        {
            return forms.Where(t => t != null && t.GetType() == matchType).FirstOrDefault();
        }

        /// <summary>
        /// ToList copies the matches first, so removals that OnClosed makes while forms close do
        /// not disturb the enumeration. A form is skipped only when its type name is exactly
        /// LoginForm.
        /// </summary>
        public static void CloseAll()
        {
            forms.Where(t => t != null && t.GetType().Name != "LoginForm").ToList().ForEach(f => f.Close());
        }
        #endregion

    }

    public enum ControlType
    {
        Control,
        Header,
        WorkItem,
        MenuItem,
        TemplateItem,
        Grid,
        Menu,
        Standard
    }
}
