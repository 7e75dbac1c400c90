namespace Norlelia.Core.Process
{
	using System;

	/// <summary>
	/// Represents a void implementation of the <see cref="IProcessNotifier"/> interface.
	/// </summary>
	public class EmptyProcessNotifier : IProcessNotifier
	{
		#region Methods: Public

		/// <summary>
		/// Creates a new notification item.
		/// </summary>
		/// <param name="notification">New notification details.</param>
		public void Publish(ProcessElementNotification notification) {}

		/// <summary>
		/// Cancels a registered notification event.
		/// </summary>
		/// <param name="id">Identifier of the registered notification event.</param>
		public void Cancel(Guid id) {}

		#endregion
	}

}
