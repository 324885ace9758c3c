/*
 * Carries one ClientCommand to subscribers of the push listener's ClientCommandReceived event; the
 * listener creates one instance per distinct command byte in a received batch and raises it from a
 * background thread.
 */
using System;
using ZenroLin.Shared.Core;

namespace ZenroLin.Mobile.Core.Push
{
	/// <summary>
    /// Client command event args.
	/// </summary>
	public class ClientCommandEventArgs : EventArgs
	{
        /// <summary>
        /// Gets or sets the client command.
        /// </summary>
        /// <value>The client command.</value>
        public ClientCommand ClientCommand { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ZenroLin.Mobile.Core.Push.ClientCommandEventArgs"/> class.
		/// </summary>
        /// <param name="clientCommand">Client command.</param>
        public ClientCommandEventArgs(ClientCommand clientCommand)
		{
            ClientCommand = clientCommand;
		}
	}

   

}
