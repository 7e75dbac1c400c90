namespace Norlelia.Core.Packages {
	using System;
	using global::Common.Logging;
	using Norlelia.Common;

	/// <summary>
	/// Represents descriptor object.
	/// </summary>
	[Serializable]
	[System.Diagnostics.DebuggerDisplay("Name={Name};State={State}")]
	public abstract class Descriptor {

		/// <summary>
		/// The logger is not serialized; after deserialization this field is null.
		/// </summary>
		[NonSerialized]
		private readonly ILog _log = LogManager.GetLogger<Descriptor>();

		private string _name;
		private string _oldName;
		private DateTime _modifiedOnUtc;
		private PackageStorageObjectState _state;

		#region Constructors: Protected

		/// <summary>
		/// Initializes a new instance of the <see cref="Descriptor"/> class.
		/// </summary>
		protected Descriptor() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Descriptor"/> class.
		/// </summary>
		/// <param name="uid">The identifier of object.</param>
		/// <param name="name">The name of object.</param>
		protected Descriptor(Guid uid, string name) {
			UId = uid;
			Name = name;
		}

		#endregion

		#region Properties: Internal

		internal bool IsConflicted {
			get {
				return _state == PackageStorageObjectState.Conflicted;
			}
		}

		internal bool IsModifiedOrConflicted {
			get {
				return IsModified || IsConflicted;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Contains object type.
		/// </summary>
		public abstract PackageStorageObjectType Type {
			get;
		}

		/// <summary>
		/// Name of object.
		/// </summary>
		public virtual string Name {
			get {
				return _name;
			}
			set {
				// Invalid identifiers throw before anything is assigned, so the old name is kept.
				if (!StringUtilities.IsValidIdentifier(value)) {
					throw new InvalidNameException(string.Format(
						new LocalizableString("Norlelia.Core", "MetaItem.Exception.NameIsNotValidIdentifier"), value));
				}
				_name = value;
				// The first valid name also becomes OldName, so IsRenamed stays false until a
				// later rename.
				if (string.IsNullOrEmpty(_oldName)) {
					_oldName = _name;
				}
			}
		}

		/// <summary>
		/// Идентификатор объекта.
		/// </summary>
		public Guid UId {
			get;
			set;
		}

		/// <summary>
		/// Old name of object. Use for renaming operation only, otherwise it is the same as <see cref="P:Name" />.
		/// </summary>
		public string OldName {
			get {
				return _oldName;
			}
			set {
				_oldName = value;
			}
		}

		/// <summary>
		/// Дата модификации объекта.
		/// </summary>
		public DateTime ModifiedOnUtc {
			get {
				return _modifiedOnUtc;
			}
			set {
				// Truncated to whole seconds so values compare equal after a round trip through
				// storage.
				_modifiedOnUtc = value.GetDateTimeTillSeconds();
			}
		}

		/// <summary>
		/// Текущее состояние объекта.
		/// </summary>
		public PackageStorageObjectState State {
			get {
				return _state;
			}
			set {
				_state = value;
			}
		}

		/// <summary>
		/// Признак "Объект был переименован".
		/// </summary>
		public bool IsRenamed {
			get {
				// False when no old name exists; otherwise true whenever the current name differs
				// from it.
				return !string.IsNullOrEmpty(_oldName) && _oldName != _name;
			}
		}

		/// <summary>
		/// Признак "Объект был удален".
		/// </summary>
		public bool IsDeleted {
			get {
				return State == PackageStorageObjectState.Deleted;
			}
		}

		/// <summary>
		/// Пакет, который содержит объект.
		/// </summary>
		public Package Package {
			get;
			set;
		}

		public bool IsModified {
			get {
				// Only Added and Updated count; Deleted and Conflicted do not.
				return (_state == PackageStorageObjectState.Added || _state == PackageStorageObjectState.Updated);
			}
		}

		/// <summary>
		/// Была ли обьект изменен.
		/// </summary>
		public bool IsChanged {
			get {
				// Any state other than Unchanged, including Deleted and Conflicted, counts as
				// changed.
				return State == PackageStorageObjectState.Unchanged ? false : true;
			}
		}
		
		/// <summary>
		/// Признак "Объект заблокирован".
		/// </summary>
		public bool IsLocked {
			get;
			set;
		}

		public bool IsModifiedByUser {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a content checksum.
		/// </summary>
		public string Checksum {
			get;
			set;
		}

		#endregion

	}
}
