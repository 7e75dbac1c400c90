namespace Norlelia.Common
{
	using System;

	#region Class: EventUtilities

	/// <summary>
	/// Methods that raise events.
	/// </summary>
	public static class EventUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Raises <paramref name="handler"/> with <paramref name="sender"/> and <paramref name="args"/>;
		/// does nothing when the event has no subscribers.
		/// </summary>
		public static void RaiseSafe<TEventArgs>(this EventHandler<TEventArgs> handler, object sender,
				TEventArgs args) {
			handler?.Invoke(sender, args);
		}

		/// <summary>
		/// Raises <paramref name="handler"/> with <paramref name="sender"/> and <paramref name="args"/>;
		/// does nothing when the event has no subscribers.
		/// </summary>
		public static void RaiseSafe(this EventHandler handler, object sender, EventArgs args) {
			handler?.Invoke(sender, args);
		}

		#endregion

	}

	#endregion

}
