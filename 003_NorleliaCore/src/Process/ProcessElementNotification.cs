namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;

	#endregion

	#region Class: ProcessElementNotification

	/// <summary>
	/// Notification about a process element (a user task) for its performer: the values of the
	/// columns of the notification record, by column name.
	/// </summary>
	public class ProcessElementNotification : Dictionary<string, object>
	{

		#region Constants: Private

		private const string IdColumnName = "Id";
		private const string StartDateColumnName = "StartDate";

		#endregion

		#region Properties: Public

		/// <summary>
		/// Identifier of the process element.
		/// </summary>
		public Guid Id {
			get {
				return TryGetValue(IdColumnName, out object value) && value is Guid id ? id : Guid.Empty;
			}
			set {
				this[IdColumnName] = value;
			}
		}

		/// <summary>
		/// When the element started.
		/// </summary>
		public DateTime StartDate {
			get {
				return TryGetValue(StartDateColumnName, out object value) && value is DateTime date ? date : DateTime.MinValue;
			}
			set {
				this[StartDateColumnName] = value;
			}
		}

		#endregion

	}

	#endregion

}
