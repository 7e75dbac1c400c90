namespace Norlelia.Core.Process
{
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Norlelia.Core.DB;

	/// <summary>
	/// Exception about used process.
	/// </summary>
	public class EntityUsedByProcessException : InvalidOperationException
	{
		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="EntityUsedByProcessException"/> class.
		/// </summary>
		/// <param name="processListeners">List of using processes.</param>
		public EntityUsedByProcessException(Collection<ProcessListener> processListeners) : base(ErrorMessage) {
			// The processes that still use the record are passed on so the caller can list them.
			ProcessListeners = processListeners;
		}

		#endregion

		#region Properties: Private

		/// <summary>
		/// Gets ProcessException error message.
		/// </summary>
		private static string ErrorMessage {
			get {
				// The message is resolved from the localizable resource each time it is read.
				return new LocalizableString("Norlelia.Core", "Entity.Exception.UsedByProcess");
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets collection of using processes.
		/// </summary>
		public Collection<ProcessListener> ProcessListeners {
			get;
			set;
		}

		#endregion
	}
}
