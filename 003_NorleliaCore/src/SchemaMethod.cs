namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;

	using Norlelia.Common;

	/// <summary>
	/// Дизайнтайм представление схемы серверного метода.
	/// </summary>
	[MetaType("{7890C9D7-1E2F-4691-B7AC-E4219C3E3EB8}")]
	[DesignModeClass(ResourceManager = "Norlelia.Core", DefNamePrefix = "Method")]
	[DesignModeProperty(Name = "Name", Position = 1, AllowEditInherited = false)]
	[DesignModeProperty(Name = "Caption", Position = 2, UsageType = DesignModeUsageType.General,
			ValuesProvider = "LocalizableStringProvider",
			Editor = "xtype=localizabletextedit", ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "IsOverride", Position = 3, UsageType = DesignModeUsageType.General,
			MetaPropertyName = "C2", AllowEditInherited = true)]
	[DesignModeProperty(Name = "IsCustom", Position = 4, UsageType = DesignModeUsageType.None,
			MetaPropertyName = "C3")]
	[DesignModeProperty(Name = "UseFlowEngineScriptVersion", Position = 5, UsageType = DesignModeUsageType.General,
			MetaPropertyName = "C8")]
	[DesignModeProperty(Name = "ResultValueTypeName", Position = 6, UsageType = DesignModeUsageType.General,
			MetaPropertyName = "C1", AllowEditInherited = false)]
	[DesignModeProperty(Name = "Body", Position = 7, UsageType = DesignModeUsageType.General,
			MetaPropertyName = "C4", Editor = "xtype=memoedit;height=440;margin=1;isScriptEditor=true;",
			AllowEditInherited = true)]
	[DesignModeProperty(Name = "References", UsageType = DesignModeUsageType.None,
			MetaPropertyName = "C6")]
	[DesignModeProperty(Name = "Arguments", UsageType = DesignModeUsageType.None,
			MetaPropertyName = "C7", InnerProperty = true, ForeignPackageEditMode = ForeignPackageEditMode.None)]
	public class SchemaMethod : MetaItem, IDesignItem, ISchemaMethod
	{
		#region Constants: Private

		/// <summary>
		/// Имя свойства <see cref="ResultValueTypeName"/> при сериализации.
		/// </summary>
		private const string ResultValueTypeNamePropertyName = "C1";

		/// <summary>
		/// Имя свойства <see cref="IsOverride"/> при сериализации.
		/// </summary>
		private const string IsOverridePropertyName = "C2";

		/// <summary>
		/// Имя свойства <see cref="IsCustom"/> при сериализации.
		/// </summary>
		private const string IsCustomPropertyName = "C3";

		/// <summary>
		/// Имя свойства <see cref="Body"/> при сериализации.
		/// </summary>
		private const string BodyPropertyName = "C4";

		/// <summary>
		/// Имя свойства Usings при сериализации.
		/// </summary>
		private const string UsingsPropertyName = "C5";

		/// <summary>
		/// Имя свойства <see cref="References"/> при сериализации.
		/// </summary>
		private const string ReferencesPropertyName = "C6";

		/// <summary>
		/// Имя свойства <see cref="Arguments"/> при сериализации.
		/// </summary>
		private const string ArgumentsPropertyName = "C7";

		/// <summary>
		/// Имя свойства <see cref="UseFlowEngineScriptVersion"/> при сериализации.
		/// </summary>
		private const string UseFlowEngineScriptVersionPropertyName = "C8";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Архиватор.
		/// </summary>
		private CompressionUtilities _compressor;

		// Default result type when none is set; the one-argument constructor overwrites it.
		private string _resultValueTypeName = "void";

		private LocalizableString _caption;

		private bool _isOverride;
		private bool _isIsInheritedInitialized;
		private bool _isInherited;
		private string _body = string.Empty;
		private CodeGeneration.CodeCompilerReferenceCollection _references;
		private SchemaMethodArgumentCollection _arguments;

		#endregion

		#region Constructors: Public

		public SchemaMethod() {}

		public SchemaMethod(string resultValueTypeName) {
			ResultValueTypeName = resultValueTypeName;
		}

		/// <summary>
		/// Инициализирует новый экземпляр объекта <see cref="SchemaMethod"/>
		/// как копию указанного экземпляра.
		/// </summary>
		/// <param name="source">Исходный объект для копирования.</param>
		public SchemaMethod(SchemaMethod source) : base(source) {
			// Only a non-empty source gets its own argument collection, built from the source
			// arguments; otherwise Arguments creates a new empty one on first read, attached to
			// this method's parent schema.
			if (source.Arguments.Count > 0) {
				_arguments = new SchemaMethodArgumentCollection(source.Arguments);
			}
			// Properties are set after the base copy; References and Caption are not copied here,
			// so the copy gets a fresh empty References collection on first access.
			ResultValueTypeName = source.ResultValueTypeName;
			IsOverride = source.IsOverride;
			UseFlowEngineScriptVersion = source.UseFlowEngineScriptVersion;
			IsCustom = source.IsCustom;
			Body = source.Body;
		}

		#endregion

		#region Properties: Private

		private CompressionUtilities Compressor {
			get {
				return _compressor ?? (_compressor = new CompressionUtilities());
			}
		}

		#endregion

		#region Properties: Public

		public override IMetaSchema ParentMetaSchema {
			set {
				base.ParentMetaSchema = value;
				// Reading Arguments here may create an empty collection, which takes the parent
				// value read before the base setter runs.
				foreach (SchemaMethodArgument argumentSchema in Arguments) {
					argumentSchema.ParentMetaSchema = value;
				}
			}
		}

		[CLSCompliant(false)]
		public string ID { get; set; }

		/// <summary>
		/// Название параметра.
		/// </summary>
		[MetaTypeProperty("{CD632B94-3B75-4A0D-8CDB-F13CDCF35D16}")]
		public virtual LocalizableString Caption {
			get { return _caption; }
			// Caption is merged into the existing value rather than replaced, so assigning null or
			// a partial string may leave earlier values in place.
			set { _caption = LocalizableString.Merge(_caption, value); }
		}

		/// <summary>
		/// Возвращает или задает признак принадлежности схемы текущему пакету.
		/// </summary>
		public bool IsInherited {
			get {
				// The result is computed once and cached; later changes to ParentMetaSchema or
				// CreatedInSchemaUId do not update it.
				if (_isIsInheritedInitialized) {
					return _isInherited;
				}
				// Without a parent schema nothing is cached, so the value is computed again once a
				// parent is set.
				if (ParentMetaSchema == null) {
					return false;
				}
				Guid createdInSchemaUid = CreatedInSchemaUId;
				// An empty CreatedInSchemaUId leaves the flag false but still marks it
				// initialized, so it stays false from then on.
				if(!GuidUtilities.IsEmpty(createdInSchemaUid)){
					_isInherited = !createdInSchemaUid.Equals(ParentMetaSchema.UId);
				}
				_isIsInheritedInitialized = true;
				return _isInherited;
			}
		}

		/// <summary>
		/// Коллекция ссылок на внешние зависимости, указанные на схеме.
		/// </summary>
		public CodeGeneration.CodeCompilerReferenceCollection References {
			get {
				return _references ?? (_references = new CodeGeneration.CodeCompilerReferenceCollection());
			}
		}

		/// <summary>
		/// Коллекция параметров передаваемых в метод.
		/// </summary>
		public SchemaMethodArgumentCollection Arguments {
			get {
				// The collection takes the parent schema at the moment it is created; a parent
				// that is not a MetaSchema gives null.
				return _arguments ?? (_arguments = new SchemaMethodArgumentCollection {ParentMetaSchema = ParentMetaSchema as MetaSchema});
			}
		}

		/// <summary>
		/// Выполняет доступ к наименованию типа значения, возвращаемого методом.
		/// Значение по умолчанию - void.
		/// </summary>
		[MetaTypeProperty("{FCB6BCD8-CFB8-4c9e-8A07-10555A651B8A}")]
		public string ResultValueTypeName {
			get { return _resultValueTypeName; }
			set { _resultValueTypeName = value; }
		}

		/// <summary>
		/// Определяет перегружен ли метод.
		/// </summary>
		[MetaTypeProperty("{2872755A-3CE1-432e-93B7-3587BD998217}")]
		public bool IsOverride {
			get { return _isOverride; }
			set { _isOverride = value; }
		}

		/// <summary>
		/// Определяет, необходимо ли использовать актуальную версию FlowServerScript при компиляции метода.
		/// </summary>
		[MetaTypeProperty("{F64A1DA2-70ED-11E5-9560-8B491E5D46B0}")]
		public bool UseFlowEngineScriptVersion { get; set; }

		/// <summary>
		/// Определяет кастомизирован ли метод.
		/// </summary>
		[MetaTypeProperty("{205DB018-9814-4c37-A23C-320BF64B2E4B}")]
		public bool IsCustom { get; set; }

		/// <summary>
		/// Выполняет доступ к телу метода в сжатом виде.
		/// </summary>
		public byte[] ZipBody {
			// The bytes are unzipped and decoded as UTF-8; there is no getter, so Body is the only
			// way to read the result.
			set { _body = System.Text.Encoding.UTF8.GetString(Compressor.UnZip(value)); }
		}

		/// <summary>
		/// Выполняет доступ к телу метода.
		/// </summary>
		[MetaTypeProperty("{3DCB4795-E257-4bc5-9FE6-A903E1F44760}")]
		public string Body {
			get { return _body; }
			set { _body = value; }
		}

		/// <summary>
		/// Родительская схема.
		/// </summary>
		public IMetaSchema ParentSchema { get; set; }

		/// <summary>
		/// Схема используется при отображении на странице исходного кода серверного метода.
		/// </summary>
		public bool IsDesignMode { get; set; }

		#endregion

		#region Methods: Protected
		/// <summary>
		/// Считывает данные мета схемы из <see cref="DataReader" />. При расширении элементов схемы следует переопределить,
		/// чтобы считать данные всех дополнительных свойств.
		/// </summary>
		/// <param name="reader">Объект для считывания данных, предоставленный фабрикой.</param>
		/// <seealso cref="MetaItem.ApplyMetaDataValue"/>
		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class reads its own properties first; names that match none of the cases
			// below are ignored here.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case ResultValueTypeNamePropertyName:
					ResultValueTypeName = reader.GetStringValue();
					break;
				case IsOverridePropertyName:
					IsOverride = reader.GetBoolValue();
					break;
				case IsCustomPropertyName:
					IsCustom = reader.GetBoolValue();
					break;
				case UseFlowEngineScriptVersionPropertyName:
					UseFlowEngineScriptVersion = reader.GetBoolValue();
					break;
				case BodyPropertyName:
					Body = reader.GetStringValue();
					break;
				case ReferencesPropertyName:
					// Nested collections are read between ReadInto and ReadOut so the reader
					// returns to this item's level afterwards.
					reader.ReadInto();
					References.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case ArgumentsPropertyName:
					reader.ReadInto();
					Arguments.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		/// <summary>
		/// Устанавливает информацию о хранилище ресурсов.
		/// </summary>
		/// <param name="storage">Хранилище ресурсов.</param>
		/// <param name="resourceManagerName">Имя менеджера ресурсов.</param>
		/// <param name="resourceGroupName">Группа ресурсов.</param>
		/// <param name="resetCachedValues">Сбросить кешированные значения.</param>
		protected internal virtual void InitializeLocalizableValues(IResourceStorage storage,
				string resourceManagerName, string resourceGroupName, bool resetCachedValues = false) {
			if (Caption == null) {
				// A missing caption is created first, so SetResourceInfo below always has a
				// target.
				Caption = new LocalizableString();
			}
			// The resource key gets a ".Caption" suffix, e.g. group "Methods.Run" gives
			// "Methods.Run.Caption"; with an empty group only "Caption" is used.
			Caption.SetResourceInfo(storage, resourceManagerName, StringUtilities.ConcatIfNotEmpty(resourceGroupName,
				"Caption", "."), resetCachedValues);
		}

		/// <summary>
		/// Перенаправляет локализуемые значения в список параметр.
		/// </summary>
		/// <param name="values">Список параметров.</param>
		protected internal virtual void GetLocalizableValues(ICollection<LocalizableValue> values) {
			if (Caption != null) {
				values.Add(Caption);
			}
		}

		/// <summary>
		/// Загружает все локализуемые значения в кешированные.
		/// </summary>
		protected internal virtual void LoadLocalizableValues() {
			LoadLocalizableValues(GeneralResourceStorage.Cultures);
		}

		/// <summary>
		/// Загружает все локализуемые значения в кешированные для набора пользовательских культур.
		/// </summary>
		/// <param name="culturesInfo">Набор пользовательских культур.</param>
		protected internal virtual void LoadLocalizableValues(IEnumerable<System.Globalization.CultureInfo> culturesInfo) {
			if (Caption != null) {
				Caption.LoadCultureValues(culturesInfo);
			}
		}

		#endregion

		#region Methods: Public
		/// <summary>
		/// Записывает данные мета схемы при помощи <see cref="DataWriter" />.
		/// При расширении элементов схемы следует переопределить, чтобы записать данные всех дополнительных свойств.
		/// </summary>
		/// <param name="writer">Объект для записывания данных, предоставленный фабрикой.</param>
		/// <seealso cref="MetaItem.WriteMetaData"/>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Each WriteValue call passes a third argument, which is the default value for that
			// property.
			writer.WriteValue(ResultValueTypeNamePropertyName, ResultValueTypeName, string.Empty);
			writer.WriteValue(IsOverridePropertyName, IsOverride, false);
			writer.WriteValue(IsCustomPropertyName, IsCustom, false);
			writer.WriteValue(UseFlowEngineScriptVersionPropertyName, UseFlowEngineScriptVersion, false);
			writer.WriteValue(BodyPropertyName, Body, string.Empty);
			// The References and Arguments collections are always written, even when empty, and
			// are read back by ApplyMetaDataValue under the same names.
			writer.WriteStartCollection(ReferencesPropertyName);
			References.WriteMetaData(writer);
			writer.WriteFinishCollection();
			writer.WriteStartCollection(ArgumentsPropertyName);
			Arguments.WriteMetaData(writer);
			writer.WriteFinishCollection();
		}

		/// <summary>
		/// Создает копию схемы.
		/// </summary>
		public override object Clone() {
			return new SchemaMethod(this);
		}

		/// <summary>
		/// Выполняет поиск элемента в мета коллекции по его <see cref="Guid"/>
		/// </summary>
		/// <param name="uid">Уникальный идентификатор.</param>
		/// <returns>Элемент, отвчающий критериям поиска.</returns>
		public MetaItem FindItemByUId(Guid uid) {
			// Only the arguments are searched; the method's own UId is not matched here.
			foreach (SchemaMethodArgument schemaMethodArgument in Arguments) {
				if (schemaMethodArgument.UId == uid) {
					return schemaMethodArgument;
				}
			}
			return null;
		}

		/// <summary>
		/// Указывали все мета элементы в указанную коллекцию.
		/// </summary>
		/// <param name="metaItems">Добавляемая коллекция. Не может быть null.</param>
		public void GetMetaItems(ICollection<IMetaItem> metaItems) {
			// The method itself is added before its arguments.
			metaItems.Add(this);
			Arguments.GetMetaItems(metaItems);
		}

		#endregion
	}
}
