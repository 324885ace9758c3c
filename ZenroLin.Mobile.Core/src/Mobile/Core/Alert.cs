/*
 * Drives a user alert on a background thread: LEDs blink and a configured sound replays at an
 * interval until a timeout, a stop request or application exit. AlertUser builds an alert from
 * AppConfig and keeps it in the static runningAlert slot, starting it only while that slot is
 * empty. StopActiveAlert stops the alert in the slot and clears it. The static constructor wires
 * StopActiveAlert to work-item and depth changes. Run clears the slot itself when it finishes, but
 * only if the slot still holds that same alert.
 */
using System;
using Microsoft.Win32;
using ZenroLin.Mobile.WinApi;
using System.Threading;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Controller;
using ZenroLin.Exceptions;

namespace ZenroLin.Mobile.Core
{
    public class Alert
    {
        /// <summary>
        /// A value of -1 means every LED, and 0 to LED.LEDCount-1 picks one LED. Any other value,
        /// such as the -2 that AlertUser sets, leaves the LEDs untouched.
        /// </summary>
        private int ledIndex = -1;
        public int LEDIndex 
        {
            get { return ledIndex; }
            set { ledIndex = value; }
        }
        public string SoundConfigKey { get; set; }
        /// <summary>
        /// Timeout is in milliseconds. Zero or below keeps the alert running until Stop or
        /// application exit, because dataInputCount in Run stays 0.
        /// </summary>
        public int Timeout { get; set; }

        private int soundInterval = 6000; // 6 seconds default
        public int SoundInterval
        {
            get { return soundInterval; }
            set { soundInterval = value; }
        }

        private Thread thread;
        private bool running;

        /// <summary>
        /// This is the alert that StopActiveAlert acts on. AlertUser starts a new alert only while
        /// this is null.
        /// </summary>
        private static Alert runningAlert;

        /// <summary>
        /// This runs once, before Alert is first used, so every later change of work item or depth
        /// stops whatever alert is held.
        /// </summary>
        static Alert()
        {
            WIController.Current.CurrentWorkItemChanging += new EventHandler(Current_CurrentWorkItemChanging);
            WIController.Current.DepthChanged +=new EventHandler(Current_DepthChanged);
        }

        static void Current_DepthChanged(object sender, EventArgs e)
        {
            Alert.StopActiveAlert();
        }

        static void Current_CurrentWorkItemChanging(object sender, EventArgs e)
        {
            Alert.StopActiveAlert();
        }
        public void Start()
        {
            this.running = true;
            thread = new Thread(new ThreadStart(this.Run));
            // A background thread lets the process exit without waiting for the alert loop.
            thread.IsBackground = true;
            thread.Start();
        }

        private void Run()
        {
            try
            {
                DateTime start = DateTimeUtil.DateTimeUtcNow;
                int dataInputCount = 0;

                if (LEDIndex == -1)
                {
                    LED.BlinkOn();
                }
                else if (LEDIndex >= 0 && LEDIndex < LED.LEDCount)
                {
                    LED.BlinkOn(LEDIndex);
                }

                // MinValue makes the first pass play the sound at once. For example, with an
                // interval of 6000 and a timeout of 20000, the sound plays at about 0, 6, 12 and
                // 18 seconds.
                DateTime lastSoundPlay = DateTime.MinValue;

                while (this.running
                    && !ApplicationExitHandler.AppExiting
                    && ((DateTimeUtil.DateTimeUtcNow - start).TotalMilliseconds < Timeout || (Timeout <= 0 && dataInputCount == 0)))
                {

                    if (((DateTimeUtil.DateTimeUtcNow - lastSoundPlay).TotalMilliseconds  >= this.SoundInterval) && !String.IsNullOrEmpty(SoundConfigKey))
                    {
                        StyleConfig.PlaySound(SoundConfigKey, false);
                        lastSoundPlay = DateTimeUtil.DateTimeUtcNow;
                    }

                    // The 50 ms sleep bounds how late a Stop or an expired timeout is noticed.
                    if (this.running && this.Timeout != 0)
                    {
                        Thread.Sleep(50);
                    }
                }

                if (LEDIndex == -1)
                {
                    LED.LEDOff();
                }
                else if (LEDIndex >= 0 && LEDIndex < LED.LEDCount)
                {
                    LED.LEDOff(LEDIndex);
                }

                // Reset the instance flag and release runningAlert if it still refers to this
                // alert, so new alerts can start.
                this.running = false;
                Interlocked.CompareExchange(ref runningAlert, null, this);
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        public void Stop()
        {
            this.running = false;
        }

        public static void AlertUser(string soundConfig)
        {
            // A new alert is built when sound is on, or when only flashing is on and no alert is
            // held.
            if (AppConfig.SoundEnabled || 
                (AppConfig.FlashLEDEnabled && runningAlert == null))
            {
                Alert alert = new Alert();

                if (AppConfig.SoundEnabled)
                {
                    alert.SoundConfigKey = soundConfig;
                }

                if (AppConfig.OnlyFlashLEDIndex >= 0)
                {
                    alert.LEDIndex = AppConfig.OnlyFlashLEDIndex;
                }

                // -2 falls outside both LED branches in Run, so a sound-only alert leaves the LEDs
                // alone.
                if (!AppConfig.FlashLEDEnabled)
                {
                    alert.LEDIndex = -2;
                }

                alert.Timeout = AppConfig.StandardAlertTimeout;
                alert.SoundInterval = AppConfig.StandardAlertInterval;
                
                // If an alert is already held, the alert just built is dropped without being
                // started, so its sound is not played.
                if (runningAlert == null)
                {
                    runningAlert = alert;                
                    alert.Start();
                }
            }
        }
        /// <summary>
        /// This only signals the loop, and Run turns the LEDs off after its current pass. Clearing
        /// the slot here lets AlertUser start a new alert before the old thread ends.
        /// </summary>
        public static void StopActiveAlert()
        {
            if (runningAlert != null)
            {
                runningAlert.Stop();
                runningAlert = null;
            }
        }


    }
}
