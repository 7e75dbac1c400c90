/*
 * Holds the data source structures of one data source and keeps each member tied to that owner and
 * to the page schema being edited. Inserting a structure stamps it with the collection's owner,
 * design-mode flag and parent schema, and removing one clears its schema. Setting ParentSchema in
 * design mode pushes the schema and design flag down to the inner design properties and to every
 * structure in the collection. It also resets the cached inheritance flags. Design mode is read
 * from the owner when there is one, otherwise from a local flag.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Collections.ObjectModel;
	using System.Web;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: DataSourceStructureCollection

	public class DataSourceStructureCollection : Collection<DataSourceStructure>, IDesignItem,
		IPageSchemaControlInstance, IContainerControl
	{
		#region Fields: Private

		private AppConnection _appConnection;
		private LocalizableString _caption;
		/// <summary>
		/// Each "initialized" flag caches its paired result once it has been computed against a
		/// non-null parent schema; both are cleared whenever the parent schema is re-applied in
		/// design mode.
		/// </summary>
		private bool _isIsInheritedInitialized;
		private bool _isInherited;
		private bool _isIsOverrideInitialized;
		private bool _isOverride;
		private IMetaSchema _parentSchema;
		private bool _isDesignMode;

		#endregion

		#region Constructors: Public

		public DataSourceStructureCollection(DataSource owner) {
			Owner = owner;
		}

		#endregion

		#region Properties: Internal

		internal DataSource Owner {
			get;
			private set;
		}

		#endregion

		#region Properties: Public

		public virtual bool IsVisibleControl {
			get {
				return false;
			}
		}

		public virtual Collection<string> CaptionDependences {
			get {
				return _captionDependences;
			}
		}

		/// <summary>
		/// Ordinal, case-sensitive linear scan where the first match wins on duplicate names;
		/// unlike FindByName, a miss throws ItemNotFoundException instead of returning null.
		/// </summary>
		public DataSourceStructure this[string structureName] {
			get {
				foreach (DataSourceStructure item in this) {
					if (item.Name.Equals(structureName, StringComparison.Ordinal)) {
						return item;
					}
				}
				throw new ItemNotFoundException("structureName");
			}
		}

		public AppConnection AppConnection {
			get {
				// Resolved once and then cached: with no parent schema it comes from the HTTP
				// application state, which needs a live HttpContext; otherwise the parent schema
				// must be a PageSchema, or the cast below throws.
				if (_appConnection == null) {
					if (ParentSchema == null) {
						_appConnection = HttpContext.Current.Application["AppConnection"] as AppConnection;
					} else {
						var schema = (PageSchema)ParentSchema;
						_appConnection = schema.SchemaManagerProvider.Workspace.AppConnection;
					}
				}
				return _appConnection;
			}
		}

		public string ID {
			get;
			set;
		}

		public string Name {
			get;
			set;
		}

		public Guid UId {
			get;
			set;
		}

		public LocalizableString Caption {
			get {
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				_caption = LocalizableString.Merge(_caption, value);
			}
		}

		public bool IsInherited {
			get {
				if (_isIsInheritedInitialized) {
					return _isInherited;
				}
				// With no parent schema nothing is cached, so a schema assigned later still gets a
				// computed answer.
				if (ParentSchema == null) {
					return false;
				}
				// Example: created in schema A while the parent is schema B gives true; created in
				// B gives false.
				_isInherited = !CreatedInSchemaUId.Equals(ParentSchema.UId);
				_isIsInheritedInitialized = true;
				return _isInherited;
			}
		}

		public bool IsOverride {
			get {
				if (_isIsOverrideInitialized) {
					return _isOverride;
				}
				if (ParentSchema == null) {
					return false;
				}
				// Example: created in A, modified in B, parent B gives true; when created,
				// modified and parent are all B, it gives false.
				_isOverride = ModifiedInSchemaUId.Equals(ParentSchema.UId)
					&& !ModifiedInSchemaUId.Equals(CreatedInSchemaUId);
				_isIsOverrideInitialized = true;
				return _isOverride;
			}
		}

		public Guid CreatedInSchemaUId {
			get;
			set;
		}

		public Guid ModifiedInSchemaUId {
			get;
			set;
		}

		public IMetaSchema ParentSchema {
			get {
				return _parentSchema;
			}
			set {
				_parentSchema = value;
				if (IsDesignMode) {
					InitializeInnerPropertiesParentSchema();
				}
			}
		}

		public bool IsDesignMode {
			get {
				var owner = Owner;
				// An owner's design mode always wins, and the setter then has no visible effect.
				return owner == null ? _isDesignMode : owner.IsDesignMode;
			}
			set {
				_isDesignMode = value;
			}
		}

		#endregion

		#region Methods: Private

		private void InitializeInnerPropertiesParentSchema() {
			// A structure set with no creation schema takes the parent as both its creation and
			// modification schema, so IsInherited and IsOverride later evaluate to false.
			if (CreatedInSchemaUId.IsEmpty()) {
				CreatedInSchemaUId = ModifiedInSchemaUId = _parentSchema.UId;
			}
			_isIsInheritedInitialized = false;
			_isIsOverrideInitialized = false;
			// Finds the design-mode properties of this concrete type that hold nested design
			// items, so they receive the same schema and mode as the structures.
			DesignModeClassDescriptor classDescriptor = AppConnection.DesignModeClassResolver.ResolveClass(
				GetType(),
				DesignModeItemKind.Structure,
				DesignModeUsageType.All,
				null,
				null
			);
			foreach (DesignModePropertyDescriptor propertyDescriptor in classDescriptor.InnerProperties) {
				var designItem = propertyDescriptor.PropertyInfo.GetValue(this, null) as IDesignItem;
				designItem.IsDesignMode = IsDesignMode;
				designItem.ParentSchema = _parentSchema;
			}
			foreach (IDesignItem designItem in this) {
				designItem.IsDesignMode = IsDesignMode;
				designItem.ParentSchema = _parentSchema;
			}
		}

		/// <summary>
		/// Add goes through here too, so every structure is bound to this owner, mode and schema
		/// before it becomes visible in the collection.
		/// </summary>
		protected override void InsertItem(int index, DataSourceStructure item) {
			item.Owner = Owner;
			item.IsDesignMode = IsDesignMode;
			item.ParentSchema = ParentSchema;
			base.InsertItem(index, item);
		}

		/// <summary>
		/// The removed structure is detached from the schema before it leaves the list.
		/// </summary>
		protected override void RemoveItem(int index) {
			DataSourceStructure existingItem = this[index];
			if (existingItem != null) {
				existingItem.ParentSchema = null;
			}
			base.RemoveItem(index);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns null on a miss instead of throwing; string.Equals also tolerates a structure
		/// whose Name is null.
		/// </summary>
		public DataSourceStructure FindByName(string structureName) {
			foreach (DataSourceStructure item in this) {
				if (string.Equals(item.Name, structureName, StringComparison.Ordinal)) {
					return item;
				}
			}
			return null;
		}

		#endregion

		#region Fields: Private

		/// <summary>
		/// One static list shared by every instance, holding the single entry "Name".
		/// </summary>
		private static readonly Collection<string> _captionDependences = new Collection<string>() {
			"Name"
		};

		#endregion
	}

	#endregion
}
