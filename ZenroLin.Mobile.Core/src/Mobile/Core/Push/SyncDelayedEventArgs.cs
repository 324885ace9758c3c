/*
 * Carries the CPU load, as a percentage, that made the push listener postpone a queued sync;
 * SyncDelayed raises it each time the load reaches the configured threshold and a sync is held
 * back.
 */
using System;
namespace ZenroLin.Mobile.Core.Push
{
	/// <summary>
	/// Sync delayed event arguments.
	/// </summary>
	public class SyncDelayedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the CPU percentage.
        /// </summary>
        /// <value>The CPU percentage.</value>
		public int CPUPercentage
		{
			get;
			set;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="ZenroLin.Mobile.Core.Push.SyncDelayedEventArgs"/> class.
        /// </summary>
        /// <param name="cpuPerc">CPU percentage.</param>
		public SyncDelayedEventArgs(int cpuPerc)
        {
			CPUPercentage = cpuPerc;
        }
	}
}
