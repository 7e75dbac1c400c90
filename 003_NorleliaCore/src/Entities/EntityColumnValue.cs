namespace Norlelia.Core.Entities
{
	using System;
	using Norlelia.Common;

	#region Class: EntityColumnValue

	/// <summary>
	/// Value of one column of an <see cref="Entity"/>, with the value it had when it was loaded.
	/// </summary>
	[Serializable]
	public class EntityColumnValue
	{

		#region Fields: Private

		private object _value;

		#endregion

		#region Constructors: Public

		public EntityColumnValue(string name, EntitySchemaColumn column) {
			Name = name;
			Column = column;
		}

		public EntityColumnValue(EntityColumnValue source) {
			Name = source.Name;
			Column = source.Column;
			_value = source._value;
			OldValue = source.OldValue;
			IsLoaded = source.IsLoaded;
			IsChanged = source.IsChanged;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name under which the entity keeps the value (the column value name of the column).
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Schema column of the value; null for a value of a query column with no schema column.
		/// </summary>
		public EntitySchemaColumn Column { get; }

		public Guid UId => Column?.UId ?? Guid.Empty;

		public LocalizableString Caption => Column?.Caption;

		public DataValueType DataValueType => Column?.DataValueType;

		/// <summary>
		/// Current value.
		/// </summary>
		public object Value {
			get {
				return _value;
			}
			set {
				_value = value;
				IsLoaded = true;
			}
		}

		/// <summary>
		/// Value before the first change after loading.
		/// </summary>
		public object OldValue { get; set; }

		/// <summary>
		/// Whether the value was set or loaded.
		/// </summary>
		public bool IsLoaded { get; set; }

		/// <summary>
		/// Whether the value differs from the one loaded.
		/// </summary>
		public bool IsChanged { get; set; }

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Sets the value as loaded from storage: it becomes the old value too and is not changed.
		/// </summary>
		internal void SetLoadedValue(object value) {
			_value = value;
			OldValue = value;
			IsLoaded = true;
			IsChanged = false;
		}

		/// <summary>
		/// Sets a new value, keeping the loaded one as old value. Returns whether the value changed.
		/// </summary>
		internal bool SetChangedValue(object value) {
			if (IsLoaded && Equals(_value, value)) {
				return false;
			}
			if (!IsChanged) {
				OldValue = _value;
			}
			_value = value;
			IsLoaded = true;
			IsChanged = true;
			return true;
		}

		/// <summary>
		/// Marks the current value as stored.
		/// </summary>
		internal void AcceptChanges() {
			OldValue = _value;
			IsChanged = false;
		}

		#endregion

		#region Methods: Public

		public override string ToString() {
			return Name + "=" + Convert.ToString(_value);
		}

		#endregion

	}

	#endregion

}
