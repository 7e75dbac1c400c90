namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;
	using Norlelia.Common;

	#region Class: SchemaMethodArgument

	/// <summary>
	/// Method argument of the diagram item.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", DefNamePrefix = "Argument")]
	[DesignModeProperty(Name = "Name", UsageType = DesignModeUsageType.General, IsRequired = true)]
	[DesignModeProperty(Name = "Direction", UsageType = DesignModeUsageType.General, MetaPropertyName = DirectionPropertyName)]
	[DesignModeProperty(Name = "ValueTypeName", UsageType = DesignModeUsageType.General, MetaPropertyName = ValueTypeNamePropertyName)]
	[DesignModeProperty(Name = "IsParams", UsageType = DesignModeUsageType.General, MetaPropertyName = IsParamsPropertyName)]
	public class SchemaMethodArgument : MetaItem, IDesignItem
	{
		#region Constants: Private

		private const string DirectionPropertyName = "AA1";
		private const string ValueTypeNamePropertyName = "AA2";
		private const string IsParamsPropertyName = "AA3";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Arguments default to type "string" when no type is read.
		/// </summary>
		private string _valueTypeName = "string";
		private LocalizableString _caption;
		private bool _isIsInheritedInitialized;
		private bool _isInherited;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Generates an instance of <see cref="SchemaMethodArgument"/> class.
		/// </summary>
		public SchemaMethodArgument() {}

		/// <summary>
		/// Generates an instance of <see cref="SchemaMethodArgument"/> class.
		/// </summary>
		/// <param name="method">Method instance.</param>
		public SchemaMethodArgument(SchemaMethod method) {
			// A new argument gets a fresh UId and takes its created and modified schema and its
			// package from the method that owns it.
			UId = Guid.NewGuid();
			CreatedInSchemaUId = method.CreatedInSchemaUId;
			ModifiedInSchemaUId = method.ModifiedInSchemaUId;
			CreatedInPackageId = method.CreatedInPackageId;
		}

		/// <summary>
		/// Generates an instance of <see cref="SchemaMethodArgument"/> class.
		/// </summary>
		/// <param name="source">Source instance.</param>
		public SchemaMethodArgument(SchemaMethodArgument source) : base(source) {
			Direction = source.Direction;
			ValueTypeName = source.ValueTypeName;
			IsParams = source.IsParams;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets a value that defines the ID.
		/// </summary>
		/// <value>ID-name.</value>
		[CLSCompliant(false)]
		public string ID { get; set; }

		/// <summary>
		/// Gets or sets the argument caption.
		/// </summary>
		[MetaTypeProperty("{1CBD6474-E4C4-455F-9454-E0F10E3A9BCE}")]
		public virtual LocalizableString Caption {
			get { return _caption; }
			set { _caption = LocalizableString.Merge(_caption, value); }
		}

		/// <summary>
		/// Gets or sets a value of method argument direction.
		/// </summary>
		/// <value>Argument direction.</value>
		public ParameterDirection Direction { get; set; }

		/// <summary>
		/// Gets or sets type name of method argument value.
		/// </summary>
		/// <value>Type name of method argument value.</value>
		public string ValueTypeName {
			get {
				return _valueTypeName;
			}
			set {
				_valueTypeName = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether the argument is passed as an array or as an individual value.
		/// </summary>
		/// <value>Flag indicating whether the argument is an array.</value>
		public bool IsParams { get; set; }

		/// <summary>
		/// Parent Scheme.
		/// </summary>
		public IMetaSchema ParentSchema { get; set; }

		/// <summary>
		/// Получает является ли объект виртуальным (не был определен в текущем пакете).
		/// </summary>
		/// <value>Значение.</value>
		public bool IsInherited {
			get {
				if (_isIsInheritedInitialized) {
					return _isInherited;
				}
				// With no parent schema, the result is false and is not cached, so it is computed
				// again once a parent is assigned.
				if (ParentMetaSchema == null) {
					return false;
				}
				Guid createdInSchemaUId = CreatedInSchemaUId;
				// Computed once and cached. Later changes to CreatedInSchemaUId or to the parent
				// do not change the result.
				_isInherited = !createdInSchemaUId.Equals(ParentMetaSchema.UId);
				_isIsInheritedInitialized = true;
				return _isInherited;
			}
		}

		/// <summary>
		/// Получает является ли свойство переопределенным.
		/// </summary>
		/// <value>Значение.</value>
		public bool IsOverride { get; set; }

		/// <summary>
		/// Получает является ли свойство текущим, т.е. для добавления необходимо использовать текущий пакет.
		/// </summary>
		/// <value>Значение.</value>
		public bool IsDesignMode { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Reads argument details from reader.
		/// </summary>
		/// <param name="reader">Designer.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			string name = reader.CurrentName;
			switch (name) {
				case DirectionPropertyName:
					Direction = reader.GetEnumValue<ParameterDirection>();
					break;
				case ValueTypeNamePropertyName:
					ValueTypeName = reader.GetStringValue();
					break;
				case IsParamsPropertyName:
					IsParams = reader.GetBoolValue();
					break;
			}
		}

		/// <summary>
		/// Creates an empty caption when there is none, so that resource info can always be
		/// attached to it.
		/// </summary>
		protected internal virtual void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName, string resourceGroupName) {
			if (Caption == null) {
				Caption = new LocalizableString();
			}
			Caption.SetResourceInfo(storage, resourceManagerName, StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Caption", "."), false);
		}

		protected internal virtual void GetLocalizableValues(ICollection<LocalizableValue> values) {
			if (Caption != null) { values.Add(Caption); }
		}

		protected internal virtual void LoadLocalizableValues() {
			if (Caption != null) { Caption.LoadCultureValues(); }
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Saves diagram details to the data recorder.
		/// </summary>
		/// <param name="writer">Data recorder.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(DirectionPropertyName, Direction, default(ParameterDirection));
			// The default here is an empty string while the field defaults to "string". So
			// "string" is always written, and an empty type name is not written and reads back as
			// "string".
			writer.WriteValue(ValueTypeNamePropertyName, ValueTypeName, string.Empty);
			writer.WriteValue(IsParamsPropertyName, IsParams, false);
		}

		/// <summary>
		/// Creates copy of current object.
		/// </summary>
		/// <returns>Copy of current object.</returns>
		public override object Clone() {
			return new SchemaMethodArgument(this);
		}

		public void GetMetaItems(ICollection<IMetaItem> metaItems) {
			metaItems.Add(this);
		}

		#endregion
	}

	#endregion

	#region Class: SchemaMethodArgumentCollection

	/// <summary>
	/// The collection of data schema arguments of the methods of design items.
	/// </summary>
	public class SchemaMethodArgumentCollection : FactoryMetaItemCollection<SchemaMethodArgument>
	{

		#region Constructors: Public

		/// <summary>
		/// Initializes a new empty instance of the <see cref="SchemaMethodArgumentCollection"/> class.
		/// </summary>
		public SchemaMethodArgumentCollection() {}

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaMethodArgumentCollection"/>.
		/// </summary>
		/// <param name="source">Source argument collection.</param>
		public SchemaMethodArgumentCollection(SchemaMethodArgumentCollection source) {
			foreach (SchemaMethodArgument argument in source) {
				Add((SchemaMethodArgument)argument.Clone());
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Tries prefix+1, prefix+2 and so on until no existing item has that name, ignoring case.
		/// For example, with "Argument1" present the result is "Argument2".
		/// </summary>
		private string GetUniqueNameAndCaptionForItem(Type type) {
			string prefix = GetDefNamePrefix(type);
			int index = 0;
			string name;
			do {
				index++;
				name = prefix + index.ToString(CultureInfo.InvariantCulture);
			} while (FindByCaseInsensetiveName(name) != null);
			return name;
		}

		#endregion

		#region Methods: Protected

		protected override void SetUniqueNameAndCaptionForItem(IDesignItem designItem) {
			designItem.Name = GetUniqueNameAndCaptionForItem(designItem.GetType());
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Assumes ParentMetaSchema is a Schema. Any other parent makes the cast throw.
		/// </summary>
		internal virtual string GetDefNamePrefix(Type type) {
			DesignModeClassResolver resolver = ((Schema) ParentMetaSchema).AppManagerProvider.AppConnection.
					DesignModeClassResolver;
			DesignModeClassDescriptor classDescriptor = resolver.ResolveClass(type, DesignModeItemKind.All,
					DesignModeUsageType.Available);
			return string.IsNullOrEmpty(classDescriptor.DefNamePrefix) ? type.Name : classDescriptor.DefNamePrefix;
		}

		internal void GetMetaItems(ICollection<IMetaItem> metaItems) {
			foreach (SchemaMethodArgument schemaItem in this) {
				schemaItem.GetMetaItems(metaItems);
			}
		}
		#endregion

		/// <summary>
		/// Renders the arguments as a signature list, for example "string a, params int b".
		/// </summary>
		public override string ToString() {
			var methodJustString = new StringBuilder();
			bool hasItem = false;
			foreach (SchemaMethodArgument argument in this) {
				if (hasItem) {
					methodJustString.Append(", ");
				}
				hasItem = true;
				methodJustString.AppendFormat("{0} {1}",
					argument.IsParams ? "params " + argument.ValueTypeName : argument.ValueTypeName, argument.Name);
			}
			return methodJustString.ToString();
		}
	}

	#endregion
}
