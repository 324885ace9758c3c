/*
 * Event data pairing a message's text with the time it was sent; both are plain settable
 * properties with no checks, so MessageBody may be null and Sent may hold the default DateTime.
 */
using System;
namespace ZenroLin.Mobile.Sync
{
	/// <summary>
    /// Message received event arguments.
	/// </summary>
	public class MessageReceivedEventArgs : EventArgs
	{
        /// <summary>
        /// Gets or sets the message body.
        /// </summary>
        /// <value>The message body.</value>
		public string MessageBody
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the sent.
        /// </summary>
        /// <value>The sent.</value>
        public DateTime Sent
        {
            get;
            set;
        }
	}
}
