namespace Norlelia.Core.Entities
{
	#region Using Directives

	using global::System;
	using global::System.Collections.Generic;
	using global::System.Collections.ObjectModel;
	using global::Norlelia.Common;

	#endregion

	/// <summary>
	/// This is a collection that represents group of filters (complex filter) with logical operation.
	/// </summary>
	public class EntitySchemaQueryFilterCollection : Collection<IEntitySchemaQueryFilterItem>,
		IEntitySchemaQueryFilterItem, ICloneable, IMetaDataSerializable
	{
		#region Constants: Private

		/// <summary>
		/// Property name: name of the filter.
		/// </summary>
		private const string NamePropertyName = "N1";

		/// <summary>
		/// Property name: whether filter is enabled.
		/// </summary>
		private const string IsEnabledPropertyName = "N2";

		/// <summary>
		/// Property name: whether to set invert condition flag.
		/// </summary>
		private const string IsNotPropertyName = "N3";

		/// <summary>
		/// Property name: logical operation of the filter.
		/// </summary>
		private const string LogicalOperationPropertyName = "N4";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Starts true so a new group is active until switched off; WriteMetaData omits the value
		/// while it stays true, and ReadMetaData leaves it alone when absent.
		/// </summary>
		private bool _isEnabled = true;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryFilterCollection"/> class.
		/// </summary>
		/// <param name="parentQuery">Query that will use current <see cref="EntitySchemaQueryFilterCollection"/>.</param>
		public EntitySchemaQueryFilterCollection(EntitySchemaQuery parentQuery) {
			ParentQuery = parentQuery;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryFilterCollection"/> class
		/// with specified comparision (logical) operator.
		/// </summary>
		/// <param name="parentQuery">Query that will use current <see cref="EntitySchemaQueryFilterCollection"/>.</param>
		/// <param name="logicalOperation">Logical operation of the filter. <see cref="LogicalOperationStrict"/></param>
		public EntitySchemaQueryFilterCollection(EntitySchemaQuery parentQuery,
			LogicalOperationStrict logicalOperation) {
			ParentQuery = parentQuery;
			LogicalOperation = logicalOperation;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryFilterCollection"/> class with
		/// specified comparision (logical) operator and <see cref="EntitySchemaQueryFilter"/>
		/// and <see cref="EntitySchemaQueryFilterCollection"/> items.
		/// </summary>
		/// <param name="parentQuery">Query that will use current <see cref="EntitySchemaQueryFilterCollection"/>.</param>
		/// <param name="logicalOperation">Logical operation of the filter. <see cref="LogicalOperationStrict"/></param>
		/// <param name="items">Filter items to add.</param>
		public EntitySchemaQueryFilterCollection(EntitySchemaQuery parentQuery,
			LogicalOperationStrict logicalOperation, params IEntitySchemaQueryFilterItem[] items) {
			ParentQuery = parentQuery;
			LogicalOperation = logicalOperation;
			CollectionUtilities.AddRange(this, items);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryFilterCollection"/> class with
		/// specified comparision (logical) operator and <see cref="EntitySchemaQueryFilter"/> and
		/// <see cref="EntitySchemaQueryFilterCollection"/> items.
		/// </summary>
		/// <param name="parentQuery">Query that will use current <see cref="EntitySchemaQueryFilterCollection"/>.</param>
		/// <param name="items">Filter items to add.</param>
		public EntitySchemaQueryFilterCollection(EntitySchemaQuery parentQuery,
			params IEntitySchemaQueryFilterItem[] items) {
			ParentQuery = parentQuery;
			CollectionUtilities.AddRange(this, items);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryFilterCollection"/> class from source.
		/// </summary>
		/// <param name="source">The <see cref="EntitySchemaQueryFilterCollection"/> object to copy.</param>
		public EntitySchemaQueryFilterCollection(EntitySchemaQueryFilterCollection source) {
			// The copy gets the same parent query, Name, IsEnabled, IsNot and LogicalOperation
			// as the source.
			ParentQuery = source.ParentQuery;
			Name = source.Name;
			IsEnabled = source.IsEnabled;
			IsNot = source.IsNot;
			LogicalOperation = source.LogicalOperation;
			foreach (IEntitySchemaQueryFilterItem item in source) {
				// Every item must implement ICloneable or this cast throws; each item is
				// deep-copied, so changes to the clone leave the source items untouched.
				Add((IEntitySchemaQueryFilterItem)((ICloneable)item).Clone());
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets and sets the filter name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets and sets a boolean value that indicates whether the filter is enabled.
		/// </summary>
		public bool IsEnabled {
			get {
				return _isEnabled;
			}
			set {
				_isEnabled = value;
			}
		}

		/// <summary>
		/// Gets and sets inverted condition flag.
		/// </summary>
		public bool IsNot { get; set; }

		/// <summary>
		/// Gets and sets the logical operation of the filter.
		/// </summary>
		public LogicalOperationStrict LogicalOperation { get; set; }
		
		/// <summary>
		/// Gets and sets parent object.
		/// </summary>
		public EntitySchemaQuery ParentQuery { get; set; }

		#endregion

		#region Methods: Protected

		/// <inheritdoc cref="Collection{T}.InsertItem" />
		protected override void InsertItem(int index, IEntitySchemaQueryFilterItem item) {
			// Each added item takes this group's parent query, overwriting whatever it had, so
			// nested items always point at the same query as their group.
			item.ParentQuery = ParentQuery;
			base.InsertItem(index, item);
		}

		/// <inheritdoc cref="Collection{T}.SetItem" />
		protected override void SetItem(int index, IEntitySchemaQueryFilterItem item) {
			// Replacing an item gives the new one this group's parent query; the replaced item
			// keeps its old reference.
			item.ParentQuery = ParentQuery;
			base.SetItem(index, item);
		}

		/// <inheritdoc cref="Collection{T}.ClearItems" />
		protected override void ClearItems() {
			// Removed items are detached from the query before the list is emptied; the base call
			// runs last because the loop needs the items still present.
			foreach (IEntitySchemaQueryFilterItem filterItem in this) {
				filterItem.ParentQuery = null;
			}
			base.ClearItems();
		}

		/// <inheritdoc cref="Collection{T}.RemoveItem" />
		protected override void RemoveItem(int index) {
			// Detach before removal, since after base.RemoveItem the index no longer refers to
			// this item.
			this[index].ParentQuery = null;
			base.RemoveItem(index);
		}

		/// <summary>
		/// Processes metadata.
		/// </summary>
		/// <param name="reader">Metadata reader.</param>
		protected virtual void ApplyMetaDataValue(DataReader reader) {
			switch (reader.CurrentName) {
				case NamePropertyName:
					Name = reader.GetStringValue();
					break;
				case IsEnabledPropertyName:
					IsEnabled = reader.GetBoolValue();
					break;
				case IsNotPropertyName:
					IsNot = reader.GetBoolValue();
					break;
				case LogicalOperationPropertyName:
					LogicalOperation = reader.GetEnumValue<LogicalOperationStrict>();
					break;
				// Element names match the type name written by WriteMetaData, so a filter type
				// outside these two cases is silently skipped when read back.
				case nameof(EntitySchemaQueryFilter):
					IEntitySchemaQueryFilterItem entitySchemaQueryFilter = new EntitySchemaQueryFilter {
						ParentQuery = ParentQuery
					};
					// ReadInto and ReadOut bracket the nested object so the child reads only its
					// own values and the outer loop resumes on the next sibling.
					reader.ReadInto();
					entitySchemaQueryFilter.ReadMetaData(reader);
					reader.ReadOut();
					// Added after reading so InsertItem sets the parent query once the child's own
					// nested items already exist.
					Add(entitySchemaQueryFilter);
					break;
				case nameof(EntitySchemaQueryFilterCollection):
					IEntitySchemaQueryFilterItem entitySchemaQueryFilterGroup = new
						EntitySchemaQueryFilterCollection(ParentQuery);
					reader.ReadInto();
					entitySchemaQueryFilterGroup.ReadMetaData(reader);
					reader.ReadOut();
					Add(entitySchemaQueryFilterGroup);
					break;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Specifies a filter metadata saving way to writer.
		/// </summary>
		/// <param name="writer">Writer to save data.</param>
		public virtual void WriteMetaData(DataWriter writer) {
			// Each value is written with its default; a value equal to the default (empty name,
			// enabled, not inverted, And) is left out of the output.
			writer.WriteValue(NamePropertyName, Name, string.Empty);
			writer.WriteValue(IsEnabledPropertyName, IsEnabled, true);
			writer.WriteValue(IsNotPropertyName, IsNot, false);
			writer.WriteValue(LogicalOperationPropertyName, LogicalOperation, LogicalOperationStrict.And);
			foreach (IEntitySchemaQueryFilterItem item in this) {
				// The element name is the item's runtime type name, which ApplyMetaDataValue
				// relies on to pick the type to create.
				writer.WriteStartObject(item.GetType().Name);
				item.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		/// <summary>
		/// Specifies a filter metadata reading way from reader.
		/// </summary>
		/// <param name="reader">Reader to read values from.</param>
		public virtual void ReadMetaData(DataReader reader) {
			// Existing items are cleared first, so reading replaces the group's items rather than
			// merging with them; cleared items lose their parent query.
			Clear();
			// Reading stops at the first null or empty name, which marks the end of the current
			// object's values.
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				ApplyMetaDataValue(reader);
				reader.Read();
			}
		}

		/// <summary>
		/// Sets the flag that filter will be enabled.
		/// </summary>
		/// <param name="isEnabled">True - the filter is enabled; otherwise, false.</param>
		/// <returns>An instance of the object itself.</returns>
		public EntitySchemaQueryFilterCollection SetEnabled(bool isEnabled) {
			IsEnabled = isEnabled;
			return this;
		}

		/// <summary>
		/// Looks for a filter set by its nmae.
		/// </summary>
		/// <param name="name">The name of the object that is being searched.</param>
		/// <returns>Returns the first <see cref="EntitySchemaQueryFilter"/> object found in the collection.
		/// If such an object is not found, it returns null.</returns>
		public IEntitySchemaQueryFilterItem FindByName(string name) {
			// Returns the first match only; with duplicate names later items are never found. A
			// null name matches the first unnamed item.
			foreach (IEntitySchemaQueryFilterItem filterItem in this) {
				if (filterItem.Name == name) {
					return filterItem;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets a filter selected by name.
		/// </summary>
		/// <param name="name">The name of the object that is being requested.</param>
		/// <returns>The <see cref="EntitySchemaQueryFilter"/> object that is being requested.</returns>
		public EntitySchemaQueryFilter GetByName(string name) {
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullOrEmptyException("name");
			}
			// Items that are not single filters, such as nested groups, are skipped; unnamed
			// items never match.
			foreach (IEntitySchemaQueryFilterItem filterItem in this) {
				EntitySchemaQueryFilter item = filterItem as EntitySchemaQueryFilter;
				if (item != null && name.Equals(item.Name)) {
					return item;
				}
			}
			throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
				"EntitySchemaQueryFilterCollection.Exception." +
				"EntitySchemaQueryFilterByNameNotFound"), name);
		}
		
		/// <inheritdoc cref="ICloneable" />
		public object Clone() {
			return new EntitySchemaQueryFilterCollection(this);
		}

		/// <inheritdoc cref="EntitySchemaQueryFilter.AddUsingJoinedExpressions(Collection{EntitySchemaQueryExpression})" />
		public void AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions) {
			foreach (IEntitySchemaQueryFilterItem item in this) {
				// Disabled items and their children contribute no joined expressions.
				if (item.IsEnabled) {
					item.AddUsingJoinedExpressions(expressions);
				}
			}
		}

		#endregion

		#region Methods: Explicit

		/// <summary>
		/// Flattens nested groups recursively into single filters, ignoring IsEnabled, IsNot and
		/// logical operation, so disabled filters are included.
		/// </summary>
		IEnumerable<EntitySchemaQueryFilter> IEntitySchemaQueryFilterItem.GetFilterInstances() {
			foreach (IEntitySchemaQueryFilterItem filterGroup in this) {
				foreach	(EntitySchemaQueryFilter filter in filterGroup.GetFilterInstances()) {
					yield return filter;
				}
			}
		}

		#endregion

	}
}
