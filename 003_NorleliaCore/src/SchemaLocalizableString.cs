namespace Norlelia.Core
{

	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using Norlelia.Common;

	#endregion

	/// <summary>
	/// Экземпляр класса описывает метаданные Локализуемая строка.
	/// </summary>
	[MetaType("{9F0FFB95-B193-4FB9-8D5C-CE98F830F636}")]
	[DesignModeClass(OverrideResources = true)]
	[DesignModeProperty(Name = "Caption", UsageType = DesignModeUsageType.Advanced,
		ValuesProvider = "LocalizableStringProvider", Editor = "xtype=localizabletextedit",
		ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "Name", IsRequired = true, AllowEditInherited = false)]
	[DesignModeProperty(Name = "Value", UsageType = DesignModeUsageType.General,
		ValuesProvider = "LocalizableStringProvider", Editor = "xtype=localizabletextedit")]
	public class SchemaLocalizableString : MetaItem, IDesignItem
	{

		#region Fields: Private

		/// <summary>
		/// Признак инициализированности значения свойства <see cref="IsInherited"/>.
		/// </summary>
		private bool _isIsInheritedInitialized;

		/// <summary>
		/// Флаг наследованности текущей схемы <see cref="MetaItem.ParentMetaSchema"/> от текущей <see cref="MetaItem.CreatedInSchemaUId"/>.
		/// </summary>
		private bool _isInherited;

		/// <summary>
		/// Заголовок элемента управления в режиме просмотра.
		/// </summary>
		private LocalizableString _caption;

		/// <summary>
		/// Локализуемое значение строки.
		/// </summary>
		private LocalizableString _value;

		/// <summary>
		/// Признак инициализированности значения свойства <see cref="Value"/>.
		/// </summary> 
		private bool _isValueInitialized;

		#endregion

		#region Constructors: Public
		/// <inheritdoc/>
		public SchemaLocalizableString() { }
		/// <inheritdoc/>
		public SchemaLocalizableString(SchemaLocalizableString source) : base(source) {
			// Wraps the source values in new LocalizableString instances, so the copy does not
			// hold the source's references.
			Value = new LocalizableString(source.Value);
			Caption = new LocalizableString(source.Caption);
			IsOverride = source.IsOverride;
		}

		public SchemaLocalizableString(Guid uid, string name) {
			UId = uid;
			Name = name;
		}

		#endregion

		#region Properties: Public

		/// <inheritdoc/>
		[CLSCompliant(false)]
		public string ID { get; set; }
		public IMetaSchema ParentSchema { get; set; }
		public bool IsDesignMode { get; set; }

		/// <summary>
		/// The computed value is cached only once ParentMetaSchema is set. While it is null the
		/// getter returns false without caching, so a parent assigned later is still taken into
		/// account. For example, CreatedInSchemaUId A and parent UId B give true.
		/// </summary>
		public bool IsInherited {
			get {
				if (_isIsInheritedInitialized) {
					return _isInherited;
				}
				if (ParentMetaSchema == null) {
					return false;
				}
				_isInherited = !CreatedInSchemaUId.Equals(ParentMetaSchema.UId);
				_isIsInheritedInitialized = true;
				return _isInherited;
			}
			// An assigned value is fixed from then on and is not recomputed from the parent
			// schema.
			set {
				_isInherited = value;
				_isIsInheritedInitialized = true;
			}
		}

		[MetaTypeProperty("{77C6EB37-1541-4BF4-B5D5-46CA48EE0A9D}")]
		public bool IsOverride { get; set; }
		
		/// <summary>
		/// Заголовок для отображения значения.
		/// </summary>
		public LocalizableString Caption {
			get {
				// Never returns null. Assigning null just makes the next read create a new empty
				// caption.
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				_caption = value;
			}
		}
		/// <summary>
		/// Значение.
		/// </summary>
		public LocalizableString Value {
			// Unlike Caption, an assigned null is kept: the initialized flag stays set, so the
			// getter then returns null.
			get {
				if (!_isValueInitialized) {
					_value = new LocalizableString();
					_isValueInitialized = true;
				}
				return _value;
			}
			set {
				_value = value;
				_isValueInitialized = true;
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Both values are cast to LocalizableValue. The Value and Caption resource keys are built
		/// from resourceGroupName plus "Value" or "Caption", joined with ".".
		/// </summary>
		internal void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
				string resourceGroupName, bool resetCachedValues = false) {
			((LocalizableValue)Value).SetResourceInfo(storage, resourceManagerName,
				StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Value", "."), resetCachedValues);
			((LocalizableValue)Caption).SetResourceInfo(storage, resourceManagerName,
				StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Caption", "."), resetCachedValues);
		}

		/// <summary>
		/// Value is always added before Caption.
		/// </summary>
		internal void GetLocalizableValues(ICollection<LocalizableValue> values) {
			values.Add(Value);
			values.Add(Caption);
		}

		/// <summary>
		/// Загружает в текущую культуру текста со всеми культурами из хранилища ресурсов.
		/// </summary>
		internal void LoadLocalizableValues() {
			// Loads text for every culture known to GeneralResourceStorage.
			LoadLocalizableValues(GeneralResourceStorage.Cultures);
		}

		/// <summary>
		/// Загружает для текущей культуры текст со всеми культурами из хранилища ресурсов.
		/// </summary>
		/// <param name="culturesInfo">Культуры для загрузки.</param>
		internal void LoadLocalizableValues(IEnumerable<CultureInfo> culturesInfo) {
			Value.LoadCultureValues(culturesInfo);
			Caption.LoadCultureValues(culturesInfo);
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc/>
		public override object Clone() {
			return new SchemaLocalizableString(this);
		}

		#endregion

	}

}
