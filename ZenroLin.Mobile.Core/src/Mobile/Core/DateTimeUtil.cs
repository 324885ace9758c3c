/*
 * Keeps the device's time in line with the server after login. DateTimeUtcNow derives UTC from
 * local time and the server time zone when the device's own UTC reading disagrees.
 * SetLocalUctDateTime writes the server's UTC time to the system clock once the gap passes a
 * configured threshold, and may then reboot. SetTimeZoneInformation applies the server's time
 * zone.
 */
using System;
using ZenroLin.Mobile.WinApi;
using System.Windows.Forms;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Core;
using ZenroLin.Shared.WinApi;

namespace ZenroLin.Mobile.Core
{
    public class DateTimeUtil
    {
        /// <summary>
        /// Used only once a login result with a server time is present. If the device's UtcNow
        /// differs by more than 5 minutes from local time plus the server time zone's Bias minutes,
        /// that sum is returned instead.
        /// </summary>
        public static DateTime DateTimeUtcNow
        {
            get
            {
                if (GlobalData.LoginResult != null && GlobalData.LoginResult.ServerUtcDateTime != DateTime.MinValue)
                {
                    // For example, with Bias 60 and local time 10:00, the sum is 11:00. If UtcNow
                    // reads 10:00, the gap is 60 minutes, which is over 5, so 11:00 is returned.
                    if (Math.Abs((DateTime.UtcNow - DateTime.Now.AddMinutes(GlobalData.LoginResult.ServerTimeZoneInformation.Bias)).TotalMinutes) > 5)
                        return DateTime.Now.AddMinutes(GlobalData.LoginResult.ServerTimeZoneInformation.Bias);
                }

                return DateTime.UtcNow;
            }
        }

        public static void SetLocalUctDateTime(DateTime serverUtcDateTime)
        {
            // The gap is measured in whole minutes in either direction against
            // AppConfig.ClientServerTimeDiffRebootThreshold. The system clock is only touched when
            // the gap exceeds it.
            var reboot = Math.Abs((DateTime.UtcNow - serverUtcDateTime).TotalMinutes) > AppConfig.ClientServerTimeDiffRebootThreshold;

            if (reboot)
            {
                var sysTime = SYSTEMTIME.FromDateTime(serverUtcDateTime);
                Functions.SetSystemTime(ref sysTime);

                // A reboot follows only when configured. The user is shown a warning first, and
                // the reboot runs after it is dismissed.
                if (AppConfig.RebootOnExceedingClientServerThreshold)
                {
                    if (reboot)
                    {
                        MessageBox.Show("System date time has been updated in order for this to take effect device need to reboot. Click ok to reboot.", "System date time updated", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        WinHelper.Reboot();
                    }
                }
            }
        }

        /// <summary>
        /// Passes the server's time zone structure to the native setter unchanged.
        /// </summary>
        public static void SetTimeZoneInformation(LoginResult loginResult)
        {
            var timeZoneInformation = loginResult.ServerTimeZoneInformation;
            Functions.SetTimeZoneInformation(ref timeZoneInformation);
        }
    }
}
