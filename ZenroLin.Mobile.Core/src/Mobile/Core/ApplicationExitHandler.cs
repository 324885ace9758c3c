/*
 * Shuts the application down. Exit raises a global exiting flag, then stops or disposes a fixed
 * sequence of services: power monitor, memory debugger, CPU usage, phone radio, push listener and
 * GPS. Each step is wrapped in timestamped start and end log lines and has its own try/catch, so a
 * failure is written to the local log and the next step still runs. After all steps,
 * CleanupCompleted subscribers are raised, then the message loop is told to exit and the process
 * ends with code 0.
 */
using System;
using System.Windows.Forms;
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.Core
{
	public static class ApplicationExitHandler
	{
		/// <summary>
		/// Backing delegate for CleanupCompleted; the static add and remove accessors are
		/// Synchronized, so they lock on the type and concurrent subscriptions cannot lose
		/// handlers.
		/// </summary>
		private static EventHandler cleanupCompleted;
		public static event EventHandler CleanupCompleted
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { cleanupCompleted += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { cleanupCompleted -= value; }
		}

		/// <summary>
		/// Проперти описывает что приложение закрывается
		/// </summary>
		public static bool AppExiting { get; private set; }

		/// <summary>
		/// Выход из приложения
		/// </summary>
		public static void Exit()
		{
			// Set before any service is stopped, so code reading AppExiting during the steps below
			// already sees true.
			AppExiting = true;

			Logging.LogToFile(AppConfig.LogFileNameFullPath, "PowerMonitor.Current.Stop(); Start - " + DateTime.Now.ToString("HH:mm:ss.ffff"));
			try
			{
				// Only the power monitor and CPU usage steps check IsActive first; the other
				// services are called unconditionally.
				if (WinApi.PowerMonitor.IsActive)
				{
					WinApi.PowerMonitor.Current.Stop();
				}
			}
			catch (Exception ex)
			{
				ZenroLin.Exceptions.ExceptionHandling.LogDataToLocalLogFile(ex);
			}
			Logging.LogToFile(AppConfig.LogFileNameFullPath, "PowerMonitor.Current.Stop(); End - " + DateTime.Now.ToString("HH:mm:ss.ffff"));

			Logging.LogToFile(AppConfig.LogFileNameFullPath, "MemoryDebugger.Current.Stop(); Start - " + DateTime.Now.ToString("HH:mm:ss.ffff"));
			try
			{
				MemoryDebugger.Current.Stop();
			}
			catch (Exception ex)
			{
				ZenroLin.Exceptions.ExceptionHandling.LogDataToLocalLogFile(ex);
			}
			Logging.LogToFile(AppConfig.LogFileNameFullPath, "MemoryDebugger.Current.Stop(); End - " + DateTime.Now.ToString("HH:mm:ss.ffff"));

			Logging.LogToFile(AppConfig.LogFileNameFullPath, "CPUUsage.Current.Stop(); Start - " + DateTime.Now.ToString("HH:mm:ss.ffff"));
			try
			{
				if (WinApi.CPUUsage.IsActive)
				{
					WinApi.CPUUsage.Current.Stop();
				}
			}
			catch (Exception ex)
			{
				ZenroLin.Exceptions.ExceptionHandling.LogDataToLocalLogFile(ex);
			}
			Logging.LogToFile(AppConfig.LogFileNameFullPath, "CPUUsage.Current.Stop(); End - " + DateTime.Now.ToString("HH:mm:ss.ffff"));

			Logging.LogToFile(AppConfig.LogFileNameFullPath, "PhoneRadio.Current.Dispose(); Start - " + DateTime.Now.ToString("HH:mm:ss.ffff"));
			try
			{
				WinApi.PhoneRadio.Current.Dispose();
			}
			catch (Exception ex)
			{
				ZenroLin.Exceptions.ExceptionHandling.LogDataToLocalLogFile(ex);
			}
			Logging.LogToFile(AppConfig.LogFileNameFullPath, "PhoneRadio.Current.Dispose(); End - " + DateTime.Now.ToString("HH:mm:ss.ffff"));


			Logging.LogToFile(AppConfig.LogFileNameFullPath, "PushListener.Current.Stop(); Start - " + DateTime.Now.ToString("HH:mm:ss.ffff"));
			try
			{
				Push.PushListener.Current.Stop();
				// Stop and Reset share one try, so if Stop throws, Reset is skipped.
				Push.PushListener.Reset();
			}
			catch (Exception ex)
			{
				ZenroLin.Exceptions.ExceptionHandling.LogDataToLocalLogFile(ex);
			}
			Logging.LogToFile(AppConfig.LogFileNameFullPath, "PushListener.Current.Stop(); End - " + DateTime.Now.ToString("HH:mm:ss.ffff"));


			Logging.LogToFile(AppConfig.LogFileNameFullPath, "ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Dispose(); Start - " + DateTime.Now.ToString("HH:mm:ss.ffff"));
			try
			{
				// The Gps exiting flag is set before the GPS utility is disposed; if setting it
				// throws, Dispose is skipped.
				Microsoft.WindowsMobile.Samples.Location.Gps.Exiting = true;
				Devices.GPS.GPSUtil.Current.Dispose();
			}
			catch (Exception ex)
			{
				ZenroLin.Exceptions.ExceptionHandling.LogDataToLocalLogFile(ex);
			}
			Logging.LogToFile(AppConfig.LogFileNameFullPath, "ZenroLin.Mobile.Devices.GPS.GPSUtil.Current.Dispose(); End - " + DateTime.Now.ToString("HH:mm:ss.ffff"));


			// Handlers get a null sender; a handler that throws escapes Exit uncaught, so neither
			// exit call below is reached.
			if (cleanupCompleted != null) cleanupCompleted(null, EventArgs.Empty);
			Application.Exit();
			// Mono's Application.Exit posts one quit, which only the innermost loop takes (e.g. the
			// About box's ShowDialog); the loops beneath it, down to Application.Run, wait for ever.
			Environment.Exit(0);
		}
	}
}
