/*
 * Calls the wakeup, notification, style and LED reset helpers, clears three BubbleTiles shell
 * flags on OS version 5.2 and later, then kills the first running Application.exe.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Win32;
using ZenroLin.Mobile.Style;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.WinApi;

namespace ZenroLin.Mobile.Restore
{
	class Program
	{
		static void Main(string[] args)
		{
			// Any exception is swallowed, so a failing step silently skips every later step.
			try
			{
				ZenroLinApplication.UnregisterOldWakeup();
				ZenroLinApplication.RestoreNotifications();
				StyledForm.Reset();
				LED.LEDOff();
				RegistryKey bt;
				int val;
				if(Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 2)
				{
					bt = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Shell\BubbleTiles", true);
					if(bt != null)
					{
						// A flag is written only when it reads 1; a missing value defaults to 0
						// and stays unwritten.
						val = Convert.ToInt32(bt.GetValue("TextModeEnabled", 0));
						if(val == 1)
                            bt.SetValue("TextModeEnabled", 0, RegistryValueKind.DWord);
						val = Convert.ToInt32(bt.GetValue("HardwareStartKeyEnabled", 0));
						if(val == 1)
                            bt.SetValue("HardwareStartKeyEnabled", 0, RegistryValueKind.DWord);
						val = Convert.ToInt32(bt.GetValue("HardwareDoneKeyEnabled", 0));
						if(val == 1)
                            bt.SetValue("HardwareDoneKeyEnabled", 0, RegistryValueKind.DWord);
					}
				}
				// The first failure sets tries to 1 and retries; the second sets 2 and breaks, so
				// at most two attempts run.
				int tries = 0;
				while(true)
				{
					try
					{
						List<ProcEntry> procs = WinHelper.EnumerateProcesses();
						var appexes = from e in procs where e.ExeName == "Application.exe" select e;
						// With no match the loop simply ends.
						if(appexes.Count() > 0)
						{
                            WinHelper.KillProcess(appexes.First().ID);
						}
						break;
					}
					catch(Exception)
					{
						try
						{
							++tries;
							if(tries < 2)
								continue;
						}
						catch
						{ }
						break;
					}
				}
			}
			catch
			{ }
		}
	}
}
