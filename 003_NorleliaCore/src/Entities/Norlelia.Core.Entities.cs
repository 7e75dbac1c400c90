namespace Norlelia.Core.Entities
{
	#region Class: EntitySchemaColumnCollection
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data.SqlClient;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Process;
	using Norlelia.Core.Store;
	/// <summary>
	/// Represents the collection of <see cref="EntitySchemaColumn"/> classes.
	/// </summary>
	[MetaType("{4FFDE9C3-86BB-45ab-94B1-16C82B761DBC}")]
	public class EntitySchemaColumnCollection : UniqueNameMetaItemCollection<EntitySchemaColumn>, ICloneable
	{
		#region Fields: Private
		private readonly EntitySchema _entitySchema;
		#endregion

		#region Constructors: Public
		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaColumnCollection"/> class.
		/// </summary>
		/// <param name="entitySchema">The entity schema.</param>
		public EntitySchemaColumnCollection(EntitySchema entitySchema) {
			if (entitySchema == null) {
				throw new ArgumentNullException("entitySchema");
			}
			_entitySchema = entitySchema;
			ParentMetaSchema = entitySchema;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaColumnCollection"/> class.
		/// </summary>
		/// <param name="source">The source.</param>
		public EntitySchemaColumnCollection(EntitySchemaColumnCollection source) {
			// The parent is set before any column is added, so InsertItem links each copied column
			// to this same schema.
			_entitySchema = source._entitySchema;
			ParentMetaSchema = source.ParentMetaSchema;
			foreach (EntitySchemaColumn column in source) {
				// Each column is copied rather than shared, so the new collection's columns can
				// change without affecting the source.
				Add(new EntitySchemaColumn(column));
			}
		}
		#endregion

		#region Properties: Public
		public EntitySchema EntitySchema {
			get {
				return _entitySchema;
			}
		}
		#endregion

		#region Methods: Protected
		protected override void InsertItem(int index, EntitySchemaColumn item) {
			// Every added column is linked back to this collection; RemoveItem undoes this link.
			item.ParentCollection = this;
			// A column that already has a parent schema keeps it; only unlinked columns take this
			// collection's parent.
			if (item.ParentMetaSchema == null) {
				item.ParentMetaSchema = ParentMetaSchema;
			}
			// Only columns with no creation schema are stamped. Both the created and modified ids
			// then get the parent's id, and columns that already carry an origin keep it.
			if (GuidUtilities.IsEmpty(item.CreatedInSchemaUId)) {
				item.CreatedInSchemaUId = item.ModifiedInSchemaUId = ParentMetaSchema.UId;
			}
			// A type manager can only be filled in when the parent is an EntitySchema; otherwise
			// the column keeps its null manager.
			if (item.DataValueTypeManager == null) {
				var entitySchema = ParentMetaSchema as EntitySchema;
				if (entitySchema != null) {
					item.DataValueTypeManager = entitySchema.DataValueTypeManager;
				}
			}
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index) {
			// The item is read before removal, because after base.RemoveItem the index points to a
			// different item or lies past the end.
			EntitySchemaColumn item = this[index];
			base.RemoveItem(index);
			// Clearing the links after removal makes the removed column stop resolving anything
			// through this schema.
			item.ParentCollection = null;
			item.ParentMetaSchema = null;
			item.DataValueTypeManager = null;
		}
		#endregion

		#region Methods: Internal
		/// <summary>
		/// Columns are appended to the given collection in list order; items already in it are
		/// kept.
		/// </summary>
		internal void GetMetaItems(ICollection<IMetaItem> metaItems) {
			foreach (EntitySchemaColumn column in this) {
				metaItems.Add(column);
			}
		}

		internal void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
				string resourceGroupName, bool resetCachedValues = false) {
			foreach (EntitySchemaColumn column in this) {
				// The resource key is the group name, a dot, then the column name, e.g. "Group"
				// and "Name" give "Group.Name".
				string resourceItemName = resourceGroupName + "." + column.Name;
				column.InitializeLocalizableValues(storage, resourceManagerName, resourceItemName, resetCachedValues);
			}
		}

		internal void InitializeSysLocalizableValues(string resourceManagerName,
				string resourceGroupName, bool resetCachedValues = false) {
			foreach (EntitySchemaColumn column in this) {
				string resourceItemName = resourceGroupName + "." + column.Name;
				column.InitializeSysLocalizableValues(resourceManagerName, resourceItemName, resetCachedValues);
			}
		}
		#endregion

		#region Methods: Public
		/// <summary>
		/// Creates a new EntitySchemaColumnCollection object that is a deep copy of the current instance.
		/// </summary>
		/// <returns>A new EntitySchemaColumnCollection object that is a deep copy of this instance.</returns>
		public object Clone() {
			return new EntitySchemaColumnCollection(this);
		}

		/// <summary>
		/// Gets the entity schema column by the specified caption.
		/// </summary>
		/// <param name="caption">The caption the <see cref="EntitySchemaColumn"/> object.</param>
		/// <returns><see cref="EntitySchemaColumn"/> object or null if none was found by the specified caption.</returns>
		public EntitySchemaColumn FindByCaption(string caption) {
			foreach (var item in this) {
				// This is an ordinal, case-sensitive match, and the first matching column wins. A
				// null caption argument never matches.
				if (item.Caption.Equals(caption)) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the column by the specified column value name.
		/// </summary>
		/// <param name="columnValueName">Column value name <see cref="EntitySchemaColumn"/> object.</param>
		/// <returns><see cref="EntitySchemaColumn"/> object or null if none was found.</returns>
		public EntitySchemaColumn FindByColumnValueName(string columnValueName) {
			foreach (var item in this) {
				// This is an ordinal, case-sensitive match, and the first matching column wins.
				// Unlike GetByColumnValueName, null or empty input is not rejected and simply
				// finds nothing.
				if (item.ColumnValueName.Equals(columnValueName)) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the column by the specified column value name.
		/// </summary>
		/// <param name="columnValueName">Column value name <see cref="EntitySchemaColumn"/> object.</param>
		/// <returns><see cref="EntitySchemaColumn"/> object.</returns>
		/// <exception cref="ArgumentNullOrEmptyException">Column value name is null or empty</exception>
		/// <exception cref="ItemNotFoundException">Column with the specified column value name not found</exception>
		public EntitySchemaColumn GetByColumnValueName(string columnValueName) {
			// Null or empty input is rejected before the search, so it does not surface as an
			// ItemNotFoundException.
			if (string.IsNullOrEmpty(columnValueName)) {
				throw new ArgumentNullOrEmptyException("columnValueName");
			}
			foreach (var item in this) {
				if (item.ColumnValueName.Equals(columnValueName)) {
					return item;
				}
			}
			// Reaching this point means no column matched; the message is localized and reports
			// the requested name.
			throw new ItemNotFoundException((string)new LocalizableString("Norlelia.Core",
				"EntitySchemaColumnCollection.Exception.ColumnItemByColumnValueNameNotFound"), columnValueName);
		}
		#endregion
	}
	#endregion

	#region Class: ClientEntitySchemaColumn
	/// <summary>
	/// Represents the scheme column for the client side.
	/// </summary>
	public class ClientEntitySchemaColumn
	{
		#region Properties: Public

		/// <summary>
		/// Schema column unique identifier.
		/// </summary>
		public System.Guid UId {
			get;
			set;
		}

		/// <summary>
		/// Gets the column name.
		/// </summary>
		public string Name {
			get;
			set;
		}

		/// <summary>
		/// Gets the column caption.
		/// </summary>
		public string Caption {
			get;
			set;
		}

		/// <summary>
		/// Gets the column data type identifier.
		/// </summary>
		public System.Guid DataValueTypeUId {
			get;
			set;
		}

		/// <summary>
		/// Gets whether the column required or not.
		/// </summary>
		public bool IsRequired {
			get;
			set;
		}

		/// <summary>
		/// Gets whether the column is reference column or not.
		/// </summary>
		public bool IsLookup {
			get;
			set;
		}

		/// <summary>
		/// Column reference schema uid if column is reference column.
		/// </summary>
		public System.Guid ReferenceSchemaUId {
			get;
			set;
		}

		#endregion
	}
	#endregion
}
