namespace Norlelia.Core
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.Reflection;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core.Packages;

	#endregion

	/// <summary>
	/// Element <see cref="SchemaManager{TSchemaManagerSchema}"/>.
	/// </summary>
	/// <typeparam name="TSchemaManagerSchema">Type <see cref="SchemaManager{TSchemaManagerSchema}"/>,
	/// to which this element is added.</typeparam>
	public class SchemaManagerItem<TSchemaManagerSchema> : ManagerItem<TSchemaManagerSchema>, ISchemaManagerItem<TSchemaManagerSchema>,
		ISchemaManagerItem, IManagerItem, IManagerItem<TSchemaManagerSchema>, ICloneable
		where TSchemaManagerSchema : Schema, ISchemaManagerSchema<TSchemaManagerSchema>,
		IManagerItemInstance, ICloneable
	{
		#region Fields: Private

		private string _name;
		private LocalizableString _caption;
		private LocalizableString _description;
		private Assembly _assembly;
		private int _assemblyRefCount;
		private string _managerName;
		private Dictionary<Guid, string> _referenceSchemaUIds;
		private bool _isTypeNameInitialized;
		private string _typeName;
		private ExtraPropertyCollection _extraProperties;
		private UserPropertyCollection _userProperties;
		/// <summary>
		/// Volatile so the unlocked fast-path read in the lazy getters sees a collection published
		/// under the lock.
		/// </summary>
		private volatile bool _extraPropertiesResolved;
		private volatile bool _userPropertiesResolved;
		private bool _isInstanceInitialized;
		private readonly object _extraPropertiesSyncObject = new object();
		private readonly object _userPropertiesSyncObject = new object();
		private readonly object _instanceSyncObject = new object();
		private readonly SchemaManager<TSchemaManagerSchema> _manager;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaManagerItem{TSchemaManagerSchema}"/> class.
		/// </summary>
		/// <param name="manager"> Diagram Manager.</param>
		public SchemaManagerItem(SchemaManager<TSchemaManagerSchema> manager) {
			_manager = manager;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaManagerItem{TSchemaManagerSchema}"/> class.
		/// </summary>
		/// <param name="source">Source element.</param>
		/// <param name="isShallowClone">Flag of the surface copy.</param>
		public SchemaManagerItem(ISchemaManagerItem<TSchemaManagerSchema> source, bool isShallowClone = false) {
			// The manager is taken from the source and becomes null when the source's manager is
			// not this exact generic manager type.
			_manager = source.Manager as SchemaManager<TSchemaManagerSchema>;
			if (!isShallowClone) {
				Assign(source);
				TSchemaManagerSchema sourceInstance = source.Instance;
				// A deep copy clones the source schema, then restores the source's Id onto the
				// clone.
				Instance = (TSchemaManagerSchema)sourceInstance.Clone();
				// Id is copied back after cloning so the copy keeps the source's identity.
				Instance.Id = sourceInstance.Id;
			} else {
				// A shallow copy shares no schema instance and leaves it uninitialized until first
				// access.
				AssignShallow(source);
			}
		}

		#endregion

		#region Attributes: Internal

		internal string SchemaName {
			get {
				// For example, a Name of "Account" gives "AccountSchema".
				return Name + "Schema";
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// User connection that will be used in scripts of schema discriptors.
		/// </summary>
		public UserConnection UserConnection { get; set;  }

		/// <summary>
		/// Flag that indicates whether the scheme instance is initialized.
		/// </summary>
		public bool IsInstanceInitialized => _isInstanceInitialized;

		/// <summary>
		/// Scheme. By accessing this property, the create-create-get property is implemented.
		/// </summary>
		public override TSchemaManagerSchema Instance {
			get {
				// Double-checked lock: the fast path avoids locking once the schema exists;
				// initialization runs at most once per drop.
				if (_isInstanceInitialized) {
					return base.Instance;
				}
				lock (_instanceSyncObject) {
					if (_isInstanceInitialized) {
						return base.Instance;
					}
					// Core schemas load from the item's own assembly, others from the manager's
					// assembly.
					Assembly assembly = IsCoreSchema ? Assembly : Manager.Assembly;
					base.Instance = Manager.InitializeSchema(this, assembly) as TSchemaManagerSchema;
					_isInstanceInitialized = true;
				}
				return base.Instance;
			}
			set {
				lock (_instanceSyncObject) {
					base.Instance = value;
					_isInstanceInitialized = true;
				}
			}
		}

		/// <summary>
		/// Scheme without initializing.
		/// </summary>
		public override TSchemaManagerSchema SafeInstance {
			get {
				if (_isInstanceInitialized) {
					return base.Instance;
				}
				lock (_instanceSyncObject) {
					if (_isInstanceInitialized) {
						return base.Instance;
					}
					// Unlike Instance, this never forces the manager's assembly to load; without
					// one, no assembly is passed.
					Assembly assembly = IsCoreSchema ? Assembly :
						Manager.IsAssemblyInitialized ? Manager.Assembly : null;
					base.Instance = Manager.InitializeSafeSchema(this, assembly) as TSchemaManagerSchema;
					// A null result is not cached, so the next access tries again.
					if (base.Instance != null) {
						_isInstanceInitialized = true;
					}
				}
				return base.Instance;
			}
			set {
				lock (_instanceSyncObject) {
					base.Instance = value;
					_isInstanceInitialized = true;
				}
			}
		}

		/// <summary>
		/// Item name.
		/// </summary>
		/// <remarks>Name is used for quick search of scheme items by name.</remarks>
		public override string Name {
			get {
				return _name;
			}
			set {
				string oldName = _name;
				// Setting the same name again does nothing and keeps the cached type name.
				if (string.CompareOrdinal(oldName, value) == 0) {
					return;
				}
				_name = value;
				HandleNameChanging(oldName);
				// The type name depends on Name, so it is rebuilt on next read.
				_isTypeNameInitialized = false;
			}
		}

		/// <summary>
		/// Localized header.
		/// </summary>
		public override LocalizableString Caption {
			get {
				return _caption;
			}
			set {
				// Values are merged into the existing localized string instead of replacing it.
				_caption = LocalizableString.Merge(_caption, value);
			}
		}

		/// <summary>
		/// Diagram Manager.
		/// </summary>
		public SchemaManager<TSchemaManagerSchema> Manager {
			get {
				return _manager;
			}
		}

		/// <summary>
		/// Localized diagram description.
		/// </summary>
		public LocalizableString Description {
			get {
				return _description;
			}
			set {
				_description = LocalizableString.Merge(_description, value);
			}
		}

		/// <summary>
		/// Element folder identifier.
		/// </summary>
		public Guid FolderId { get; set; }

		/// <summary>
		/// Flag that the core scheme is located in the core.
		/// </summary>
		public bool IsCoreSchema { get; set; }

		/// <summary>
		/// Scheme manager.
		/// </summary>
		IManager IManagerItem.Manager {
			get {
				return _manager;
			}
		}

		/// <summary>
		/// Meta-object wrapper for scheme manager to avoid serialization of the manager.
		/// </summary>
		public IManagerItem ManagerItem { get; set; }

		/// <summary>
		/// User identifier.
		/// </summary>
		public Guid UserId { get; set; }

		/// <summary>
		/// Assembly of the scheme element.
		/// </summary>
		public Assembly Assembly {
			get {
				return _assembly;
			}
			set {
				_assembly = value;
				if (_assembly != null) {
					// The count grows on every non-null assignment, including reassigning the same
					// assembly; it never decreases here.
					_assemblyRefCount++;
				}
			}
		}

		/// <summary>
		/// Number of links to the diagram item assembly.
		/// </summary>
		public int AssemblyRefCount => _assemblyRefCount;

		/// <summary>
		/// Diagram Manager Name.
		/// </summary>
		public string ManagerName {
			get {
				// The manager's name is used while no name was set; assigning null or empty falls
				// back to it again.
				if (StringUtilities.IsNullOrEmpty(_managerName)) {
					_managerName = _manager.Name;
				}
				return _managerName;
			}
			set {
				_managerName = value;
			}
		}

		/// <summary>
		/// Parent element identifier.
		/// </summary>
		public Guid ParentUId { get; set; }

		/// <summary>
		/// Dictionary of connected schemes.
		/// </summary>
		public Dictionary<Guid, string> ReferenceSchemaUIds {
			get {
				return _referenceSchemaUIds ?? (_referenceSchemaUIds = new Dictionary<Guid, string>());
			}
		}

		/// <summary>
		/// Name of .NET type corresponding to the diagram item.
		/// Changed when <see cref="SchemaManagerItem{TSchemaManagerSchema}.Name"/> is changed.
		/// </summary>
		public string TypeName {
			get {
				if (_isTypeNameInitialized) {
					return _typeName;
				}
				// Non-core types are named from the manager namespace, e.g.
				// "<Namespace>.AccountSchema"; core types are looked up in the manager's own
				// assembly.
				if (!IsCoreSchema) {
					_typeName = $"{Manager.Namespace}.{SchemaName}";
				} else {
					Type schemaType = Manager.GetType().Assembly.FindTypeByShortName(SchemaName);
					_typeName = schemaType.FullName;
				}
				_isTypeNameInitialized = true;
				return _typeName;
			}
		}

		/// <summary>
		/// Additional item properties.
		/// </summary>
		public virtual ExtraPropertyCollection ExtraProperties {
			get {
				if (_extraPropertiesResolved) {
					return _extraProperties;
				}
				lock (_extraPropertiesSyncObject) {
					if (_extraPropertiesResolved) {
						return _extraProperties;
					}
					// The collection is filled before the resolved flag is set, so the unlocked
					// read never returns a half-filled collection.
					_extraProperties = new ExtraPropertyCollection();
					var resolver = new ExtraPropertyResolver();
					resolver.ResolveProperties(typeof(TSchemaManagerSchema), _extraProperties);
					_extraPropertiesResolved = true;
					return _extraProperties;
				}
			}
		}

		/// <summary>
		/// User item properties.
		/// </summary>
		public virtual UserPropertyCollection UserProperties {
			get {
				if (_userPropertiesResolved) {
					return _userProperties;
				}
				lock (_userPropertiesSyncObject) {
					if (_userPropertiesResolved) {
						return _userProperties;
					}
					_userProperties = new UserPropertyCollection();
					var resolver = new UserPropertyResolver();
					resolver.ResolveProperties(typeof(TSchemaManagerSchema), _userProperties);
					_userPropertiesResolved = true;
					return _userProperties;
				}
			}
		}

		/// <summary>
		/// Solution diagram identifier.
		/// </summary>
		public Guid SysSchemaInSolutionId { get; set; }

		/// <summary>
		/// Extension schema flag.
		/// </summary>
		public bool ExtendParent { get; set; }

		/// <summary>
		/// Package unique identifier.
		/// </summary>
		public Guid PackageUId { get; set; }

		/// <summary>
		/// Package name.
		/// </summary>
		public string PackageName { get; set; }

		/// <summary>
		/// Item package priority.
		/// </summary>
		public int PackagePosition { get; set; }

		/// <summary> 
		/// Scheme descriptor. 
		/// </summary>
		public SchemaManagerItemDescriptor Descriptor { get; set; }

		/// <summary>
		/// Real parent scheme identifier in the database and file storage.
		/// </summary>
		public Guid RealParentItemUId { get; set; }

		/// <summary>
		/// Prohibit extend.
		/// </summary>
		public bool DenyExtending { get; set; }

		/// <summary>
		/// Scheme depends on the source.
		/// </summary>
		public bool IncludeDependenciesSource { get; set; }

		/// <summary>
		/// Date and time the scheme was last changed.
		/// </summary>
		public DateTime ModifiedOn { get; set; }

		/// <summary>
		/// Date and time of last change in scheme resources.
		/// </summary>
		public DateTime ResourceModifiedOn { get; set; }

		/// <summary>
		/// Gets or sets checksum.
		/// </summary>
		public string Checksum { get; set; }

		#endregion

		#region Methods: Private

		private void AssignSchemaUserProperties(TSchemaManagerSchema source) {
			// Held across the loop so the collection is not replaced while values are written.
			lock (_userPropertiesSyncObject) {
				foreach (UserProperty property in UserProperties) {
					property.Value = source.GetPropertyValue(property.Name);
				}
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Returns data to create a hash.
		/// </summary>
		/// <returns>Data for hash creation.</returns>
		protected virtual StringBuilder GetHashData() {
			var data = new StringBuilder();
			data.Append(RealUId);
			data.Append(ModifiedOn);
			data.Append(ResourceModifiedOn);
			data.Append(Checksum);
			// The parent's hash data is appended recursively, so any change in an ancestor changes
			// this item's hash.
			if (RealParentItemUId.IsNotEmpty()) {
				var parentItem = (SchemaManagerItem<TSchemaManagerSchema>)Manager.GetItemByRealUId(RealParentItemUId);
				data.Append(parentItem.GetHashData());
			}
			return data;
		}

		/// <summary>
		/// Actualize <see cref="SchemaManagerItem{TSchemaManagerSchema}"/>.
		/// </summary>
		/// <param name="source">Source item.</param>
		protected virtual void Actualize(ISchemaManagerItem<TSchemaManagerSchema> source) {
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// For <see cref="SchemaManagerItem{TSchemaManagerSchema}"/> items that support the scheme, the scheme is enforced.
		/// </summary>
		/// <returns>Scheme.</returns>
		public TSchemaManagerSchema ForceGetInstance() {
			TSchemaManagerSchema schema = Instance;
			if (schema == null) {
				// Falls back to the manager only when lazy initialization yielded null.
				schema = Manager.InternalInitializeInstance(this);
			}
			return schema;
		}

		/// <summary>
		/// Clears the <see cref="SchemaManagerItem{TSchemaManagerSchema}"/> schema.
		/// </summary>
		public void DropInstance() {
			lock (_instanceSyncObject) {
				base.Instance = null;
				_isInstanceInitialized = false;
			}
		}

		/// <summary>
		/// Copies the property values of the specified <see cref="ISchemaManagerItem{TSchemaManagerSchema}"/>
		/// to the current instance.
		/// </summary>
		/// <param name="source">Source element.</param>
		public void Assign(ISchemaManagerItem<TSchemaManagerSchema> source) {
			// Schema fields are copied first; item-level values below then override those taken
			// from the schema.
			Assign(source.Instance);
			UserConnection = source.UserConnection;
			FolderId = source.FolderId;
			IsCoreSchema = source.IsCoreSchema;
			Descriptor = source.Descriptor;
			Id = source.Id;
			ReferenceSchemaUIds.Clear();
			foreach (KeyValuePair<Guid, string> item in source.ReferenceSchemaUIds) {
				ReferenceSchemaUIds.Add(item.Key, item.Value);
			}
			AssignExtraProperties(source.ExtraProperties);
			AssignUserProperties(source.UserProperties);
			// Called last so subclasses see a fully copied item.
			Actualize(source);
		}

		/// <summary>
		/// Copies the property values of the <see cref="ISchemaManagerItem{TSchemaManagerSchema}"/> specified in the current instance.
		/// </summary>
		/// <param name="source">Source item.</param>
		public void AssignShallow(ISchemaManagerItem<TSchemaManagerSchema> source) {
			UId = source.UId;
			RealUId = source.RealUId;
			ExtendParent = source.ExtendParent;
			Name = source.Name;
			Caption = source.Caption;
			Description = source.Description;
			Descriptor = source.Descriptor;
			ParentUId = source.ParentUId;
			UserConnection = source.UserConnection;
			FolderId = source.FolderId;
			IsCoreSchema = source.IsCoreSchema;
			Id = source.Id;
			ReferenceSchemaUIds.Clear();
			foreach (KeyValuePair<Guid, string> item in source.ReferenceSchemaUIds) {
				ReferenceSchemaUIds.Add(item.Key, item.Value);
			}
			AssignExtraProperties(source.ExtraProperties);
			AssignUserProperties(source.UserProperties);
		}

		/// <summary>
		/// Copies the property values of the specified <see cref="TSchemaManagerSchema"/> to the current instance.
		/// </summary>
		/// <param name="source">Source diagram.</param>
		public void Assign(TSchemaManagerSchema source) {
			UId = source.UId;
			Name = source.Name;
			Caption = source.Caption;
			Description = source.Description;
			ParentUId = source.ParentSchemaUId;
			ExtendParent = source.ExtendParent;
			RealUId = source.RealUId;
			ExtraProperties.ParseObject(source);
			AssignSchemaUserProperties(source);
		}

		/// <summary>
		/// Copies the values of the properties of the specified <see cref="ExtraPropertyCollection"/>
		/// to the current instance.
		/// </summary>
		/// <param name="source">Source item.</param>
		public void AssignExtraProperties(ExtraPropertyCollection source) {
			ExtraProperties.Clear();
			foreach (ExtraProperty property in source) {
				ExtraProperties.Add(property);
			}
		}

		/// <summary>
		/// Copies the values of the properties of the specified <see cref="UserPropertyCollection"/>
		/// to the current instance.
		/// </summary>
		/// <param name="source">Source item.</param>
		public void AssignUserProperties(UserPropertyCollection source) {
			lock (_userPropertiesSyncObject) {
				UserProperties.Clear();
				foreach (UserProperty property in source) {
					UserProperties.Add(property);
				}
			}
		}

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		public virtual object Clone() {
			return new SchemaManagerItem<TSchemaManagerSchema>(this);
		}

		/// <summary>
		/// Creates a shallow copy of the current diagram.
		/// </summary>
		/// <returns>Copy of the diagram.</returns>
		public virtual object CloneShallow() {
			return new SchemaManagerItem<TSchemaManagerSchema>(this, true);
		}

		/// <summary>
		/// Returns the hash for the scheme.
		/// </summary>
		/// <returns>Scheme hash.</returns>
		public string GetHash() {
			return FileUtilities.GetMD5HashFromString(GetHashData().ToString());
		}

		/// <summary>
		/// Invalidates the scheme for new scheme download.
		/// </summary>
		public void Invalidate() {
			DropInstance();
			Manager.RemoveSchemaFromMetaDataCache(this);
		}

		/// <summary>
		/// Putting on the scheme with the specified value of the specified property.
		/// </summary>
		/// <param name="expression">Property expression.</param>
		/// <param name="value">Put value.</param>
		/// <typeparam name="TValue">Target property type.</typeparam>
		public virtual void SetPropertyValue<TValue>(Expression<Func<TSchemaManagerSchema, TValue>> expression, TValue value) {
			// Value types never fail this check; null references are rejected before anything is
			// changed.
			value.CheckArgumentNull("value");
			UserConnection userConnection = Manager.AppConnection.SystemUserConnection;
			PropertyInfo schemaPropertyInfo = expression.GetPropertyInfo<TSchemaManagerSchema, TValue>();
			string schemaPropertyName = schemaPropertyInfo.Name;
			// A user-level override is stored only when the property is declared as a user
			// property.
			if (UserProperties.FindByName(schemaPropertyName) != null) {
				Manager.SysUserPropertyHelper.SetProperty(this, schemaPropertyName, value.ToString());
			}
			// The cached schema is dropped before saving so later reads reload it.
			Invalidate();
			// Schemas in foreign packages get only the user override; the schema itself is saved
			// only for own packages.
			if (!userConnection.GetIsPackageForeignByUId(PackageUId)) {
				var schemaManagerItem = (ISchemaManagerItem<TSchemaManagerSchema>)CloneShallow();
				// The schema is reread from metadata so the saved copy starts from stored state,
				// not the dropped cache.
				TSchemaManagerSchema schemaManagerSchema = Manager.GetInstanceFromMetaData(UId);
				schemaPropertyInfo.SetValue(schemaManagerSchema, value);
				schemaManagerItem.Instance = schemaManagerSchema;
				Manager.SaveSchema(schemaManagerItem, userConnection, true, true);
			}
		}

		/// <summary>
		/// Getting a scheme with found property value.
		/// </summary>
		/// <param name="propertyExpression">Property expression.</param>
		/// <typeparam name="TValue">Target property type.</typeparam>
		/// <returns>Behind the searched property value.</returns>
		public virtual TValue GetPropertyValue<TValue>(Expression<Func<TSchemaManagerSchema, TValue>> propertyExpression) {
			string propertyName = propertyExpression.GetPropertyInfo<TSchemaManagerSchema, TValue>().Name;
			UserProperty userProperty = UserProperties.FindByName(propertyName);
			// Lookup order: a set user property, then an extra property, then the schema itself,
			// which may load it.
			if (userProperty != null && userProperty.Value != null) {
				return userProperty.GetValue<TValue>(default(TValue));
			}
			ExtraProperty extraProperty = ExtraProperties.FindByName(propertyName);
			if (extraProperty != null) {
				return extraProperty.GetValue<TValue>(default(TValue));
			}
			// The expression is compiled on every call that reaches this point.
			Func<TSchemaManagerSchema, TValue> getPropertyFunc = propertyExpression.Compile();
			return getPropertyFunc(Instance);
		}
		#endregion
	}
}
