/*
 * Defines the event argument types for adding, removing and saving schema manager items, each
 * carrying the affected item in the shared Item property. The before-add, before-remove and
 * before-save types add a settable IsCanceled flag that handlers can set. The after-save type also
 * reports whether the item was new and which user connection was in effect. These classes only
 * hold values and perform no action themselves.
 */
namespace Norlelia.Core
{
	#region Using directives

	using System;

	#endregion

	#region Class: SchemaManagerItemActionEventArgs

	public abstract class SchemaManagerItemActionEventArgs : EventArgs
	{
		#region Properties: Public

		public ISchemaManagerItem Item {
			get;
			set;
		}

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// This constructor is protected so that only derived argument types exist; each derived
		/// constructor assigns Item itself.
		/// </summary>
		protected SchemaManagerItemActionEventArgs() {
		}

		#endregion
	}

	#endregion

	#region Class: SchemaManagerItemBeforeAddEventArgs

	public class SchemaManagerItemBeforeAddEventArgs : SchemaManagerItemActionEventArgs
	{
		#region Properties: Public

		/// <summary>
		/// Starts as false; nothing in these classes reads it, so any effect depends on the code
		/// that raises the event.
		/// </summary>
		public bool IsCanceled {
			get;
			set;
		}

		#endregion

		#region Constructors: Public

		public SchemaManagerItemBeforeAddEventArgs(ISchemaManagerItem item) {
			Item = item;
		}

		#endregion
	}

	#endregion

	#region Class: SchemaManagerItemAfterAddEventArgs

	public class SchemaManagerItemAfterAddEventArgs : SchemaManagerItemActionEventArgs
	{
		#region Constructors: Public

		public SchemaManagerItemAfterAddEventArgs(ISchemaManagerItem item) {
			Item = item;
		}

		#endregion
	}

	#endregion

	#region Class: SchemaManagerItemBeforeRemoveEventArgs

	public class SchemaManagerItemBeforeRemoveEventArgs : SchemaManagerItemActionEventArgs
	{
		#region Properties: Public

		public bool IsCanceled {
			get;
			set;
		}

		#endregion

		#region Constructors: Public

		public SchemaManagerItemBeforeRemoveEventArgs(ISchemaManagerItem item) {
			Item = item;
		}

		#endregion
	}

	#endregion

	#region Class: SchemaManagerItemAfterRemoveEventArgs

	public class SchemaManagerItemAfterRemoveEventArgs : SchemaManagerItemActionEventArgs
	{
		#region Constructors: Public

		public SchemaManagerItemAfterRemoveEventArgs(ISchemaManagerItem item) {
			Item = item;
		}

		#endregion
	}

	#endregion

	#region Class: SchemaManagerItemBeforeSaveEventArgs

	public class SchemaManagerItemBeforeSaveEventArgs : SchemaManagerItemActionEventArgs
	{
		#region Properties: Public

		public bool IsCanceled {
			get;
			set;
		}

		#endregion

		#region Constructors: Public

		public SchemaManagerItemBeforeSaveEventArgs(ISchemaManagerItem item) {
			Item = item;
		}

		#endregion
	}

	#endregion

	#region Class: SchemaManagerItemAfterSaveEventArgs

	public class SchemaManagerItemAfterSaveEventArgs : SchemaManagerItemActionEventArgs
	{
		#region Fields: Private

		/// <summary>
		/// Fixed at construction and read-only, while Item and UserConnection stay settable
		/// afterward.
		/// </summary>
		private readonly bool _isNew;

		#endregion

		#region Properties: Public

		public bool IsNew {
			get {
				return _isNew;
			}
		}

		public UserConnection UserConnection {
			get;
			set;
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// The item and connection are stored as given, without null checks.
		/// </summary>
		public SchemaManagerItemAfterSaveEventArgs(ISchemaManagerItem item, bool isNew, UserConnection userConnection) {
			Item = item;
			UserConnection = userConnection;
			_isNew = isNew;
		}

		#endregion
	}

	#endregion
}
