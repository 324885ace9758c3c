using System;
using System.Xml;
using System.Linq;
using System.Windows.Forms;
using ZenroLin.Mobile.Configuration;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Exceptions;
using ZenroLin.Mobile.Core.WebCompression;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.WinApi;
using ZenroLin.Mobile.Sync;

namespace ZenroLin.Mobile.Controls
{
    public static class ZenroLinApplication
    {
        public static bool AppExiting
        {
            get { return ZenroLin.Mobile.Core.ApplicationExitHandler.AppExiting; }
        }

        /// <summary>
        /// Kiosk settings are undone first, while the statics that StyledForm.Reset may use still
        /// exist; ClearAll runs last.
        /// </summary>
        public static void Exit()
        {
            //ensure settings change incase app is in kiosk mode
            if (AppConfig.KioskMode)
                StyledForm.Reset();

            ZenroLin.Mobile.Core.ApplicationExitHandler.Exit();

            //destroys all static singleton instances to ensure a clean exit
            StyledForm.ClearAll();
        }

        public static void TroubleshootZenroLin(Form owner)
        {
            try
            {
                // A sync that is running and not expired blocks troubleshooting; an expired sync
                // is not waited on.
                if (ClientSyncAgent.IsSyncing && !ClientSyncAgent.SyncExpired)
                {
                    ZenroLin.Mobile.Core.MessageBox.Show(owner, "Background sync is in progress. Last Sync at : " + ClientSyncAgent.GetSyncStartTime.ToShortTimeString(), "Background Sync", 30);
                    return;
                }

                // This placeholder name is logged when nobody is logged in, so CurrentUser must
                // not be dereferenced directly.
                string username = "notloggedin";

                if (GlobalData.CurrentUser != null)
                {
                    username = GlobalData.CurrentUser.UserName;
                }

                //its so important to have a connection to the server we can log any key steps for trouble shooting
                ExceptionHandling.LogExceptionThroughWebService(new Exception("TroubleshootZenroLin : " + username), username);

                // This five second pause gives the web service log call time to go out before the
                // app or the radio goes down.
                System.Threading.Thread.Sleep(5000);

                // RestartZenroLin ends this process, so nothing should follow it in this method.
                RestartZenroLin();
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleExceptionWithOwnerForm(ex, true, owner);
            }
        }

        public static void RestartZenroLin()
        {
            // CodeBase names the assembly that called this method, so the restart helper is looked
            // for next to that caller and not next to this library.
            string cBase = new Uri(Assembly.GetCallingAssembly().GetName().CodeBase).LocalPath;
            string appPath = Path.GetDirectoryName(cBase);

            // Config.exe must be started before Exit, because this process stops once Exit runs;
            // the "-r" switch is passed as is.
            Process.Start(appPath + "\\Config.exe", "-r");

            ZenroLin.Mobile.Core.ApplicationExitHandler.Exit();
        }

        public static void TroubleshootRadio(Form owner)
        {
            try
            {
                // This uses the same sync guard as TroubleshootZenroLin, so that a sync is not cut
                // off by dropping the radio.
                if (ClientSyncAgent.IsSyncing && !ClientSyncAgent.SyncExpired)
                {
                    ZenroLin.Mobile.Core.MessageBox.Show(owner, "Background sync is in progress. Last Sync at : " + ClientSyncAgent.GetSyncStartTime.ToShortTimeString(), "Background Sync", 30);
                    return;
                }

                string username = "notloggedin";

                if (GlobalData.CurrentUser != null)
                {
                    username = GlobalData.CurrentUser.UserName;
                }

                //its so important to have a connection to the server we can log any key steps for trouble shooting
                ExceptionHandling.LogExceptionThroughWebService(new Exception("TroubleshootZenroLin : " + username), username);

                System.Threading.Thread.Sleep(5000);

                // SwitchOff must come before SwitchOn; together they make the radio reconnect.
                ZenroLin.Mobile.WinApi.PhoneRadio.Current.SwitchOff();
                ZenroLin.Mobile.WinApi.PhoneRadio.Current.SwitchOn();

                ZenroLin.Mobile.Core.MessageBox.Show(owner, "Radio restarted please verify if connection has been restored.", "Phone Radio", 30);

            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleExceptionWithOwnerForm(ex, true, owner);
            }
        }

        public static void TestSynchronizingProgressForm()
        {
            Application.Run(SingletonStyledForm<SynchronizingProgressForm>.Instance);
        }

        private const int ERROR_ALREADY_EXISTS = 183;
        private static Stream debugLogFile;
        private static System.Diagnostics.TextWriterTraceListener debugTextListener;


        /// <summary>
        /// Starts the app once per device. If either config file is missing, Config.exe is launched
        /// and this process returns without showing any form.
        /// </summary>
        public static void Run(string username, string password)
        {
            string cBase = new Uri(Assembly.GetCallingAssembly().GetName().CodeBase).LocalPath;
            string appPath = Path.GetDirectoryName(cBase);

            if (!File.Exists(appPath + "\\App.config") || !File.Exists(appPath + "\\Style.config"))
            {
                Process.Start(appPath + "\\Config.exe", "");
                return;
            }

            //enable debugging by using the debugger class to capture specific problems
            if (AppConfig.DebugApplicationLog)
            {
                string logFile = appPath + "\\debugging.log";

                // The debug log starts empty on each run because any earlier file is deleted.
                if (File.Exists(logFile))
                    File.Delete(logFile);

                debugLogFile = File.Create(logFile);
                debugTextListener = new System.Diagnostics.TextWriterTraceListener(debugLogFile);
                System.Diagnostics.Debug.Listeners.Add(debugTextListener);
                System.Diagnostics.Debug.AutoFlush = true;
            }

            //Add the zhttp protocal
            ZHttpProtocol.Register();

            //stops multiple instances of the application from running by creating a named event
            IntPtr handleApp = Functions.CreateEvent(IntPtr.Zero, false, false, "ZenroLin");

            // The error must be read right after CreateEvent, before any other call can overwrite
            // it. 183 means the named event already exists, so another copy is running and this
            // one quietly does nothing.
            int error = Marshal.GetLastWin32Error();

            if (error != ERROR_ALREADY_EXISTS)
            {
                try
                {
                    if (AppConfig.DebugMemoryUsage)
                        MemoryDebugger.Current.Start();


                    // EnsureKioskMode returns false when it has started a reboot, and then the
                    // login form must not be shown.
                    if (EnsureKioskMode(cBase))
                    {
                        SingletonStyledForm<LoginForm>.Instance.LoginWithCredentials(username, password);

                        Application.Run(SingletonStyledForm<LoginForm>.Instance);
                    }
                }
                catch (Exception ex)
                {
                    //last ditch effort to log any unhandle errors
                    try
                    {
                        Logging.LogToFile(AppConfig.LogFileNameFullPath, "Application.Run Ex : " + DateTime.Now.ToString("HH:mm:ss.ffff") + Environment.NewLine + ExceptionHelper.FormatException(ex));
                    }
                    catch { }
                }
                finally
                {
                    // Kiosk settings are undone however Run ends, whether normally or through an
                    // exception.
                    if (AppConfig.KioskMode)
                        ZenroLin.Mobile.Style.StyledForm.Reset();
                }
            }
        }

        /// <summary>
        /// Despite its name, the parameter receives the CodeBase file path of the executable, which
        /// is the path registered for wakeup. Returns false only when a reboot has been started.
        /// </summary>
        public static bool EnsureKioskMode(string appPath) // check and ensure we should be in kiosk mode.
        {
            RegisterAppWakeup(appPath);

            //only for Windows mobile 6.5 and up
            if (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 2) //>= Windows Mobile 6.5
            {
                bool rebootRequired = false;

                if (AppConfig.KioskMode && AppConfig.HideStartOnWinMo65)
                {
                    //switch windows start 6.5 to kiosk mode
                    Microsoft.Win32.RegistryKey wkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Shell\\BubbleTiles", true);

                    if (wkey != null)
                    {
                        //TextModeEnabled (0=off;1=on)
                        int v = Convert.ToInt32(wkey.GetValue("TextModeEnabled", 0));
                        // A key is written only when its value differs, so rebootRequired is set
                        // only by a real change; a second run finds nothing to change and does not
                        // reboot again.
                        if (v == 0)
                        {
                            wkey.SetValue("TextModeEnabled", 1, RegistryValueKind.DWord);
                            rebootRequired = true;
                        }

                        //HardwareStartKeyEnabled (0=off;1=on)
                        v = Convert.ToInt32(wkey.GetValue("HardwareStartKeyEnabled", 0));
                        if (v == 0)
                        {
                            wkey.SetValue("HardwareStartKeyEnabled", 1, RegistryValueKind.DWord);
                            rebootRequired = true;
                        }

                        //HardwareDoneKeyEnabled (0=off;1=on)
                        v = Convert.ToInt32(wkey.GetValue("HardwareDoneKeyEnabled", 0));
                        if (v == 0)
                        {
                            wkey.SetValue("HardwareDoneKeyEnabled", 1, RegistryValueKind.DWord);
                            rebootRequired = true;
                        }
                    }
                }
                else
                {
                    //switch windows start back to normal if previously enabled
                    Microsoft.Win32.RegistryKey wkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Shell\\BubbleTiles", true);

                    if (wkey != null)
                    {
                        //TextModeEnabled (0=off;1=on)
                        int v = Convert.ToInt32(wkey.GetValue("TextModeEnabled", 0));
                        // When kiosk mode is not wanted, each value set to 1 is put back to 0, and
                        // this also asks for a reboot.
                        if (v == 1)
                        {
                            wkey.SetValue("TextModeEnabled", 0, RegistryValueKind.DWord);
                            rebootRequired = true;
                        }

                        //HardwareStartKeyEnabled (0=off;1=on)
                        v = Convert.ToInt32(wkey.GetValue("HardwareStartKeyEnabled", 0));
                        if (v == 1)
                        {
                            wkey.SetValue("HardwareStartKeyEnabled", 0, RegistryValueKind.DWord);
                            rebootRequired = true;
                        }

                        //HardwareDoneKeyEnabled (0=off;1=on)
                        v = Convert.ToInt32(wkey.GetValue("HardwareDoneKeyEnabled", 0));
                        if (v == 1)
                        {
                            wkey.SetValue("HardwareDoneKeyEnabled", 0, RegistryValueKind.DWord);
                            rebootRequired = true;
                        }
                    }
                }

                if (rebootRequired)
                {
                    ZenroLin.Mobile.Core.MessageBox.Show("Some changes were made to your device that requires it to be restarted.");
                    WinHelper.Reboot();
                    return false;
                }
            }

            // Notification changes are wrapped in a try so that a failure here is handled and
            // still returns true, letting the app start.
            try
            {
                //allow kiosk mode to be switched off without using management program incase of emergency
                if (AppConfig.KioskMode)
                {
                    //create restore file containing list of notifications we have changed
                    XmlDocument notificationList = new XmlDocument();
                    notificationList.LoadXml("<RestoreData/>");

                    bool modified = false;

                    //loop through notifications and disabled them
                    Microsoft.Win32.RegistryKey notificationsKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("ControlPanel\\Notifications");
                    // Only DWord Options values that are not zero are saved with their old value
                    // and then set to 0. Keys that are already 0 are left out, so a restore never
                    // changes them.
                    foreach (var key in notificationsKey.GetSubKeyNames())
                    {
                        Microsoft.Win32.RegistryKey notificationItemKey = notificationsKey.OpenSubKey(key, true);

                        if (notificationItemKey != null)
                        {
                            if (notificationItemKey.GetValueNames().Contains("Options"))
                            {
                                if (notificationItemKey.GetValueKind("Options") == RegistryValueKind.DWord)
                                {
                                    if ((int)notificationItemKey.GetValue("Options") != 0)
                                    {
                                        XmlElement e = notificationList.CreateElement("NotificationKey");
                                        e.SetAttribute("KeyName", key);
                                        e.SetAttribute("Value", notificationItemKey.GetValue("Options").ToString());
                                        notificationList.DocumentElement.AppendChild(e);

                                        notificationItemKey.SetValue("Options", 0, RegistryValueKind.DWord);
                                        modified = true;
                                    }
                                }
                            }

                            notificationItemKey.Close();
                        }
                    }

                    // The restore file is written only when something changed, so a second kiosk
                    // start with everything already silenced does not overwrite the saved values
                    // with an empty list.
                    if (modified)
                        notificationList.Save(AppConfig.ApplicationStartupPath + "\\RestoreNotifications.dat");

                    notificationList = null; //free up xml document for garbage collection
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }

            return true; // ZenroLin can be started.
        }

        /// <summary>
        /// Puts back the saved Options values. Keys that no longer exist are skipped. The file is
        /// deleted afterwards so the values are not restored twice.
        /// </summary>
        public static void RestoreNotifications()
        {
            XmlDocument notificationList = new XmlDocument();

            string fileToRestore = AppConfig.ApplicationStartupPath + "\\RestoreNotifications.dat";

            if (File.Exists(fileToRestore))
            {
                notificationList.Load(fileToRestore);

                Microsoft.Win32.RegistryKey notificationsKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("ControlPanel\\Notifications");

                //loop through notifications and restored them
                foreach (XmlElement node in notificationList.DocumentElement.ChildNodes)
                {
                    Microsoft.Win32.RegistryKey notificationItemKey = notificationsKey.OpenSubKey(node.GetAttribute("KeyName"), true);

                    if (notificationItemKey != null)
                    {
                        //restore backup value for this key
                        notificationItemKey.SetValue("Options", Convert.ToInt32(node.GetAttribute("Value")), RegistryValueKind.DWord);
                        notificationItemKey.Close();
                    }
                }
            }

            File.Delete(fileToRestore); //remove file since restore is complete.

            notificationList = null; //free up xml document for garbage collection
        }

        //clean up code for the appwakeup registry setting that can cause chicken / egg issue on device
        public static void RegisterAppWakeup(string appPath)
        {
            // Older wakeup entries are cleared before the current one is registered, so only this
            // executable keeps a wakeup entry.
            UnregisterOldWakeup();    // make sure any past *.EXEs registered in AppWakeUp are removed.

            if (AppConfig.KioskMode)
            {
                //register app startup event ( event=11 wakeup as soon as device power is on starts app )
                Functions.CeRunAppAtEvent(appPath, NotificationEvent.INKODEVICE);
            }
            else
            {
                //register app startup event ( event=0 quht normal wake up stops app restarting after emulator close )
                Functions.CeRunAppAtEvent(appPath, NotificationEvent.NONE);
            }
        }

        /// <summary>
        /// Sets every exe in a folder that holds ZenroLin.Mobile.Core.dll to
        /// NotificationEvent.NONE, except ZenroLin.Mobile.Restore. This is done for both Program
        /// Files roots.
        /// </summary>
        public static void UnregisterOldWakeup() // Removes all ZenroLin .exe's that may still be in AppWakeUp.
        {   // We will put it back in when the executeable is found.
            // Start off in the Program Files directory
            // Get the folders
            string[] saDirs = Directory.Exists("\\Program Files\\") ? Directory.GetDirectories("\\Program Files\\") : new string[0];

            // Take the list of sub directories and look for ZenroLin.mobile.Core.dll files to see if they are OI directories
            foreach (string s in saDirs)
            {
                // See if its an OI directory
                if (File.Exists(s + "\\ZenroLin.Mobile.Core.dll"))
                {
                    // It is, find all possible exe's in the directory
                    string[] possibleEXEs = Directory.GetFiles(s, "*.exe");

                    // Remove all exes that are OI exes
                    foreach (string possibleEXE in possibleEXEs)
                    {
                        // Make sure we do not remove OI exe for restore
                        if (Path.GetFileNameWithoutExtension(possibleEXE) != "ZenroLin.Mobile.Restore")
                            Functions.CeRunAppAtEvent(possibleEXE, NotificationEvent.NONE);
                    }
                }
            }

            // Check if there are any Internal Storage OI registrations
            if (Directory.Exists("\\Internal Storage\\Program Files\\"))
            {
                // Get the folders
                saDirs = Directory.GetDirectories("\\Internal Storage\\Program Files\\");

                // Take the list of sub directories and look for ZenroLin.mobile.Core.dll files to see if they are OI directories
                foreach (string s in saDirs)
                {
                    // See if its an OI directory
                    if (File.Exists(s + "\\ZenroLin.Mobile.Core.dll"))
                    {
                        // It is, find all possible exe's in the directory
                        string[] possibleEXEs = Directory.GetFiles(s, "*.exe");

                        // Remove all exes that are OI exes
                        foreach (string possibleEXE in possibleEXEs)
                        {
                            // Make sure we do not remove OI exe for restore
                            if (Path.GetFileNameWithoutExtension(possibleEXE) != "ZenroLin.Mobile.Restore")
                                Functions.CeRunAppAtEvent(possibleEXE, NotificationEvent.NONE);
                        }
                    }
                }
            }
        }
    }
}
