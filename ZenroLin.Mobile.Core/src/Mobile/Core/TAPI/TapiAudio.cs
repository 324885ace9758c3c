/*
 * DTMFEvent is a public delegate field, not an event, so callers can assign or invoke it directly.
 */
using System;

namespace ZenroLin.Mobile.Core.TAPI
{
	public class TapiAudio
	{
		public class DTMFEventArgs : EventArgs
		{
			public int Number
			{
				get;
				set;
			}
		}

		public EventHandler<DTMFEventArgs> DTMFEvent;

		public void ListenForToneOnCurrentCall()
		{
		}
	}
}
