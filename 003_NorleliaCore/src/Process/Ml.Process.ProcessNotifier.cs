namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;

	#region Class: ProcessNotifier

	/// <summary>
	/// Manages notifications on the process items.
	/// </summary>
	public class ProcessNotifier: IProcessNotifier
	{
		#region Fields: Private

		/// <summary>
		/// The notifications manager.
		/// </summary>
		private readonly IProcessNotificationManager _notificationManager;

		#endregion
		
		#region Constructors: Internal

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessNotifier"/> class.
		/// </summary>
		/// <filterpriority>1</filterpriority>
		/// <exception cref="System.ArgumentNullException"><c>notificationManager</c> is <c>null</c>.</exception> 
		/// <param name="notificationManager">The notifications manager.</param>
		internal ProcessNotifier(IProcessNotificationManager notificationManager) {
			// Used to supply another notification manager in place of the default one.
			ValidateUtilities.CheckArgumentNull(notificationManager, "notificationManager");
			_notificationManager = notificationManager;
		}
		
		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessNotifier"/> class.
		/// </summary>
		/// <filterpriority>1</filterpriority>
		/// <exception cref="System.ArgumentNullException"><c>userConnection</c> is <c>null</c>.</exception> 
		/// <param name="userConnection"><see cref="UserConnection"/> class instance.</param>
		public ProcessNotifier(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			// Notifications are stored as records through the default manager for this connection.
			_notificationManager = new ProcessNotificationManager(userConnection);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates a new notification item.
		/// </summary>
		/// <exception cref="System.ArgumentNullException"><c>notification</c> is <c>null</c>.</exception>
		/// <param name="notification">New notification details.</param>
		public void Publish(ProcessElementNotification notification) {
			ValidateUtilities.CheckArgumentNull(notification, "notification");
			// Checked here as well as in the manager, so an empty Id fails before the manager is
			// reached.
			ValidateUtilities.CheckArgumentEmpty(notification.Id, "notification.Id");
			_notificationManager.Create(notification);
		}

		/// <summary>
		/// Cancels a registered notification event.
		/// </summary>
		/// <param name="id">Identifier of the registered notification event.</param>
		public void Cancel(Guid id) {
			// The Delete result is discarded, so cancelling an unknown id does nothing and reports
			// nothing.
			_notificationManager.Delete(id);
		}
		#endregion
	}
	#endregion
}
