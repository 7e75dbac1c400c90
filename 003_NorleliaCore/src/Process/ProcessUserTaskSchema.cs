/*
 * Defines the metadata schema of a user task: an availability script body, usage type, parameter
 * edit page identifiers, behaviour flags, a color, a localizable group caption and eight
 * localizable images. The base class calls ApplyMetaDataValue once per stored key, and then
 * CompleteApplyingMetaDataValues binds parameters to the data value type manager, attaches the
 * localizable values to resource storage and loads them. WriteMetaData writes the same keys back,
 * pairing each value with a default. Still-empty SVG images are filled first from an SVG text
 * resource and then from embedded default files. The parent schema is resolved lazily from its UId
 * and cached until the UId changes, and CreateProcessUserTask builds the compiled run-time task
 * class by name from the workspace assembly.
 */
namespace Norlelia.Core.Process
{
	#region Imports

	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core;

	#endregion

	#region Class: ProcessUserTaskSchema

	/// <summary>
	/// Схема пользовательской задачи.
	/// </summary>
	///
	[MetaTypeAttribute("{40BDA81D-0238-46f2-90C8-3C23B5540820}")]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeGroup(Name = "Appearance", Position = 2)]
	[DesignModeGroup(Name = "Behaviour", Position = 3)]
	[DesignModeProperty(Name = "Caption", Position = 1, Group = "General",
		ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "Name", Position = 2, IsRequired = true, Group = "General")]
	[DesignModeProperty(Name = "Description", Position = 3, Group = "General")]
	[DesignModeProperty(Name = "UsageType", Position = 4, IsRequired = true,
		Group = "General", MetaPropertyName = "FK2", UsageType = DesignModeUsageType.Advanced)]
	[DesignModeProperty(Name = "ParametersEditPageSchemaUId", Position = 1, Group = "Appearance",
		ValuesProvider = "PageSchemaManagerExceptedUIdValuesProvider", MetaPropertyName = "FK3")]
	[DesignModeProperty(Name = "ParametersEditPageSchemaV2UId", Position = 2, Group = "Appearance",
		ValuesProvider = "ClientUnitSchemaProvider", MetaPropertyName = "FK11")]
	[DesignModeProperty(Name = "DcmParametersEditPageSchemaV2UId", Position = 3, Group = "Appearance",
		ValuesProvider = "ClientUnitSchemaProvider", MetaPropertyName = "FK14")]
	[DesignModeProperty(Name = "SmallImage", Group = "Appearance", Position = 4,
		FormatType = DesignModePropertyScriptFormatType.SetMethod,
		ClientScriptFormat = "{0}.setImage({1});", Editor = "xtype=fileuploadedit")]
	[DesignModeProperty(Name = "LargeImage", Group = "Appearance", Position = 5,
		FormatType = DesignModePropertyScriptFormatType.SetMethod,
		ClientScriptFormat = "{0}.setImage({1});", Editor = "xtype=fileuploadedit")]
	[DesignModeProperty(Name = "SmallSvgImage", Group = "Appearance", Position = 6,
		FormatType = DesignModePropertyScriptFormatType.SetMethod,
		ClientScriptFormat = "{0}.setImage({1});", Editor = "xtype=fileuploadedit")]
	[DesignModeProperty(Name = "LargeSvgImage", Group = "Appearance", Position = 7,
		FormatType = DesignModePropertyScriptFormatType.SetMethod,
		ClientScriptFormat = "{0}.setImage({1});", Editor = "xtype=fileuploadedit")]
	[DesignModeProperty(Name = "TitleSvgImage", Group = "Appearance", Position = 8,
		FormatType = DesignModePropertyScriptFormatType.SetMethod,
		ClientScriptFormat = "{0}.setImage({1});", Editor = "xtype=fileuploadedit")]
	[DesignModeProperty(Name = "MainLargeImage", Group = "Appearance", Position = 9,
		FormatType = DesignModePropertyScriptFormatType.SetMethod,
		ClientScriptFormat = "{0}.setImage({1});", Editor = "xtype=fileuploadedit")]
	[DesignModeProperty(Name = "DcmSmallSvgImage", Group = "Appearance", Position = 10,
		FormatType = DesignModePropertyScriptFormatType.SetMethod,
		ClientScriptFormat = "{0}.setImage({1});", Editor = "xtype=fileuploadedit")]
	[DesignModeProperty(Name = "NotificationImage", Group = "Appearance", Position = 11,
		FormatType = DesignModePropertyScriptFormatType.SetMethod,
		ClientScriptFormat = "{0}.setImage({1});", Editor = "xtype=fileuploadedit")]
	[DesignModeProperty(Name = "Color", Group = "Appearance", Position = 12, MetaPropertyName = "FK12")]
	[DesignModeProperty(Name = "Group", Position = 2, Group = "Appearance", UsageType = DesignModeUsageType.None,
		ValuesProvider = "LocalizableStringProvider", Editor = "xtype=localizabletextedit")]
	[DesignModeProperty(Name = "ExecuteBody", Editor = "xtype=memoedit;height=440;margin=1;isScriptEditor=true;",
		MetaPropertyName = "FK1", Group = "Behaviour", Position = 1)]
	[DesignModeProperty(Name = "SerializeToDB", UsageType = DesignModeUsageType.General, MetaPropertyName = "FK4",
		Group = "Behaviour", Position = 2)]
	[DesignModeProperty(Name = "IsUserTask", UsageType = DesignModeUsageType.General, MetaPropertyName = "FK7",
		Group = "Behaviour", Position = 3)]
	[DesignModeProperty(Name = "EnableCustomEventHandlers", UsageType = DesignModeUsageType.General,
		MetaPropertyName = "FK6", Group = "Behaviour", Position = 4)]
	[DesignModeProperty(Name = "EntitySchemaUId", MetaPropertyName = "FK5", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "ExtendParent", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "IsPartial", Group = "Behaviour", UsageType = DesignModeUsageType.Advanced,
		Position = 11, MetaPropertyName = "FK13")]
	public class ProcessUserTaskSchema : BaseProcessUserTaskSchema,
		ISchemaManagerSchema<ProcessUserTaskSchema>
	{

		#region Constants: Private
		
		// Metadata keys under which each property is read in ApplyMetaDataValue and written in
		// WriteMetaData. The same strings appear as MetaPropertyName in the class attributes, so a
		// change must be made in both places, and stored metadata written under an old key would
		// no longer be read.
		private const string ExecuteBodyPropertyName = "FK1";
		
		private const string UsageTypePropertyName = "FK2";
		
		private const string ParametersEditPageSchemaUIdPropertyName = "FK3";
		
		private const string SerializeToDBPropertyName = "FK4";
		
		private const string EntitySchemaUIdPropertyName = "FK5";
		
		private const string EnableCustomEventHandlersPropertyName = "FK6";
		
		private const string IsUserTaskPropertyName = "FK7";
		
		// Initial value of the script body field and of the protected default handed to the writer
		// for ExecuteBody.
		private const string ExecuteBodyDefaultValue = "return true;";

		private const string ParametersEditPageSchemaV2UIdPropertyName = "FK11";

		private const string ColorPropertyName = "FK12";

		private const string IsPartialPropertyName = "FK13";

		// Reported by Color whenever the stored value is null or empty.
		private const string ColorDefaultValue = "#839DC3";

	#endregion

	#region Constants: Internal
		
		// Holds the names of the two virtual methods declared at the end of this class.
		internal static readonly List<string> DesignSchemaMethods = new List<string>() {
			"GetResultParameterAllValues", "SynchronizeDynamicParameters"};
		
		private const string DcmParametersEditPageSchemaV2UIdPropertyName = "FK14";

	#endregion

	#region Fields: Private

		private Norlelia.Common.CompressionUtilities _compressor;

		// Created on first use and then reused by this schema instance; only the ZipExecuteBody
		// setter needs it.
		private CompressionUtilities Compressor {
			get {
				return _compressor ?? (_compressor = new CompressionUtilities());
			}
		}

		// Set only in the constructors; the copy constructor shares the source's manager instead
		// of creating one.
		private readonly ProcessUserTaskSchemaManager _processUserTaskSchemaManager;

		// Together with the next two fields this forms a lazy cache: the flag says whether
		// _parentSchema matches the current UId, even when the lookup found nothing and left it
		// null.
		private Guid _parentSchemaUId;

		private bool _isParentSchemaInitialized;

		private ProcessUserTaskSchema _parentSchema;

		// The group and image backing fields stay null until a getter creates an empty instance,
		// which lets the copy constructor tell whether the source ever used them.
		private LocalizableString _group;

		private LocalizableImage _smallImage;

		private LocalizableImage _largeImage;

		private LocalizableImage _notificationImage;

		private LocalizableImage _largeSvgImage;

		private LocalizableImage _smallSvgImage;

		private LocalizableImage _titleSvgImage;

		private LocalizableImage _mainLargeImage;

		private LocalizableImage _dcmSmallSvgImage;

		// Null or empty means the default color is reported.
		private string _color;
		#endregion

	#region Fields: Protected
		
		// Default handed to the writer for ExecuteBody; it is a mutable protected field, so a
		// derived schema can supply its own default.
		[CLSCompliant(false)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
			"CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultExecuteBody = ExecuteBodyDefaultValue;
		
		// Default handed to the writer for UsageType, in the same way as the default script body.
		[CLSCompliant(false)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
			"CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected ProcessSchemaUsageType _defaultUsageType = ProcessSchemaUsageType.Advanced;

		// Starts at the default, so a schema whose metadata has no body still has a script.
		private string _executeBody = ExecuteBodyDefaultValue;
		
		private ProcessSchemaUsageType _usageType = ProcessSchemaUsageType.Advanced;
		#endregion

	#region Constructors: Public

		public ProcessUserTaskSchema(ProcessUserTaskSchemaManager processUserTaskSchemaManager)
			: base(processUserTaskSchemaManager) {
			_processUserTaskSchemaManager = processUserTaskSchemaManager;
		}
		
		// Used by Clone. The parent is copied only as a UId, so the copy looks up its own parent
		// on first access. Group and each image are copied only when the source field is non-null,
		// and each gets a new instance built from the source value instead of a shared reference;
		// Group goes through its merging setter.
		public ProcessUserTaskSchema(ProcessUserTaskSchema source)
			: base(source) {
			_processUserTaskSchemaManager = source._processUserTaskSchemaManager;
			_parentSchemaUId = source._parentSchemaUId;
			ParametersEditPageSchemaUId = source.ParametersEditPageSchemaUId;
			ParametersEditPageSchemaV2UId = source.ParametersEditPageSchemaV2UId;
			DcmParametersEditPageSchemaV2UId = source.DcmParametersEditPageSchemaV2UId;
			if (source._group != null) {
				Group = new LocalizableString(source.Group);
			}

			if (source._smallSvgImage != null) {
				SmallSvgImage = new LocalizableImage(source.SmallSvgImage);
			}

			if (source._largeSvgImage != null) {
				LargeSvgImage = new LocalizableImage(source.LargeSvgImage);
			}

			if (source._titleSvgImage != null) {
				TitleSvgImage = new LocalizableImage(source.TitleSvgImage);
			}

			if (source._dcmSmallSvgImage != null) {
				DcmSmallSvgImage = new LocalizableImage(source.DcmSmallSvgImage);
			}

			if (source._smallImage != null) {
				SmallImage = new LocalizableImage(source.SmallImage);
			}

			if (source._largeImage != null) {
				LargeImage = new LocalizableImage(source.LargeImage);
			}
			
			if (source._mainLargeImage != null) {
				MainLargeImage = new LocalizableImage(source.MainLargeImage);
			}

			if (source._notificationImage != null) {
				NotificationImage = new LocalizableImage(source.NotificationImage);
			}

			// Reads through the Color getter, so a source with no color gives the copy the default
			// color stored explicitly, e.g. a source _color of null makes the copy's _color
			// "#839DC3".
			Color = source.Color;
			UsageType = source.UsageType;
			EntitySchemaUId = source.EntitySchemaUId;
			IsInitialized = true;
		}

		// Parses the same fixed text into a new Guid on each read; InitializeProperties assigns it
		// as the schema UId.
		public static Guid BaseSchemaUId {
			get {
				return new Guid("{0C164723-AFDF-4cc4-ABF9-5B5ECCE2836B}");
			}
		}
		
		#endregion

		#region Properties: Public

		// Exposes the typed manager passed to the constructor through the general manager
		// interface.
		public override IManager Manager {
			get {
				return _processUserTaskSchemaManager;
			}
		}

		public ProcessUserTaskSchemaManager ProcessUserTaskSchemaManager {
			get {
				return _processUserTaskSchemaManager;
			}
		}

		public Guid ParentSchemaUId {
			get {
				return _parentSchemaUId;
			}
			// Changing the UId drops the cached parent and clears the flag, so the next
			// ParentSchema read looks the parent up again.
			set {
				_parentSchemaUId = value;
				_parentSchema = null;
				_isParentSchemaInitialized = false;
			}
		}

		public ProcessUserTaskSchema ParentSchema {
			// Looks the parent up at most once per UId: from the manager's instances when this
			// schema was not read from metadata, otherwise from metadata using the system user
			// connection. A missing parent is cached as null too, so a failed lookup is not
			// repeated until the UId is set again.
			get {
				if (!_isParentSchemaInitialized)
				{
					if (!IsSerializedFromMetaData) {
						_parentSchema = ProcessUserTaskSchemaManager.FindInstanceByUId(ParentSchemaUId);
					} else {
						var schemaItem = ProcessUserTaskSchemaManager
							.GetItemFromMetaData(ParentSchemaUId, SystemUserConnection);
						_parentSchema = schemaItem != null ? schemaItem.Instance : null;
					}
					_isParentSchemaInitialized = true;
				}
				return _parentSchema;
			}
			// Sets UId and cache together; assigning null stores Guid.Empty and caches null, so no
			// lookup happens afterwards.
			set {
				_parentSchemaUId = (value == null) ? Guid.Empty : value.UId;
				_parentSchema = value;
				_isParentSchemaInitialized = true;
			}
		}

		// Write-only: the bytes are unzipped and decoded as UTF-8 into the script body; reading
		// goes through ExecuteBody.
		public byte[] ZipExecuteBody {
			set {
				_executeBody = Encoding.UTF8.GetString(Compressor.UnZip(value));
			}
		}

		/// <summary>
		/// Текст функции, возвращающей истину, если задача доступна, и ложь в противном случае.
		/// </summary>
		///
		[MetaTypeProperty("{0D0C5378-DD20-414A-83C0-F2C29DDDE880}")]
		public string ExecuteBody {
			get {
				return _executeBody;
			}
			set {
				_executeBody = value;
			}
		}

		/// <summary>
		/// Страница параметров задачи.
		/// </summary>
		///
		[MetaTypeProperty("{193C2663-9501-43dd-B48B-21BF4101BC39}")]
		public Guid ParametersEditPageSchemaUId {
			get;
			set;
		}

		/// <summary>
		/// Страница параметров задачи V2.
		/// </summary>
		///
		[MetaTypeProperty("{D79E4F12-03E2-4063-8FE8-62C2A8AE7A76}")]
		public Guid ParametersEditPageSchemaV2UId {
			get;
			set;
		}
		
		/// <summary>
		/// Страница параметров задачи V2 для DCM.
		/// </summary>
		///
		[MetaTypeProperty("{B8A32C96-579B-48B6-A530-75ADE8066C35}")]
		public Guid DcmParametersEditPageSchemaV2UId {
			get;
			set;
		}

		/// <summary>
		/// Тип использования.
		/// </summary>
		///
		[MetaTypeProperty("{1DA394F3-1AEC-444F-AA79-B7689E75FB75}")]
		public ProcessSchemaUsageType UsageType {
			get {
				return _usageType;
			}
			set {
				_usageType = value;
			}
		}

		/// <summary>
		/// Группа размещения на странице настроек пользовательской задачи.
		/// </summary>
		///
		[MetaTypeProperty("{8BEA70C6-FA50-427B-BC94-1BB8CFFE2B76}")]
		public LocalizableString Group {
			// Created empty on first read so callers never get null. The setter hands the current
			// and new values to LocalizableString.Merge instead of assigning directly, unlike the
			// image setters.
			get {
				return _group ?? (_group = new LocalizableString());
			}
			set {
				_group = LocalizableString.Merge(_group, value);
			}
		}

		/// <summary>
		/// Признак сериализации в базу данных.
		/// </summary>
		///
		[MetaTypeProperty("{33454AD9-9D47-4FC5-BB36-9C4287584E6C}")]
		public bool SerializeToDB {
			get;
			set;
		}

		/// <summary>
		/// Признак пользовательской задачи.
		/// </summary>
		///
		[MetaTypeProperty("{8887FB96-81AB-40CD-A990-52CC64501662}")]
		public bool IsUserTask {
			get;
			set;
		}

		[MetaTypeProperty("{9D26E698-8C31-4DBE-B5AF-4F6C07AABC61}")]
		public virtual Guid EntitySchemaUId {
			get;
			set;
		}

		public LocalizableImage SmallImage {
			// Like every image property, created empty on first read; the setter assigns directly,
			// so null can be stored and the next read creates a fresh empty image.
			get {
				return _smallImage ?? (_smallImage = new LocalizableImage());
			}
			set {
				_smallImage = value;
			}
		}

		public LocalizableImage LargeImage {
			get {
				return _largeImage ?? (_largeImage = new LocalizableImage());
			}
			set {
				_largeImage = value;
			}
		}

		/// <summary>
		/// Картинка уведомлений.
		/// </summary>
		///
		public LocalizableImage NotificationImage {
			get {
				return _notificationImage ?? (_notificationImage = new LocalizableImage());
			}
			set {
				_notificationImage = value;
			}
		}

		/// <summary>
		/// Большой векторный значок.
		/// </summary>
		public LocalizableImage LargeSvgImage {
			get {
				return _largeSvgImage ?? (_largeSvgImage = new LocalizableImage());
			}
			set {
				_largeSvgImage = value;
			}
		}

		/// <summary>
		/// Маленький векторный значок.
		/// </summary>
		public LocalizableImage SmallSvgImage {
			get {
				return _smallSvgImage ?? (_smallSvgImage = new LocalizableImage());
			}
			set {
				_smallSvgImage = value;
			}
		}

		/// <summary>
		/// Значок пользовательской задачи.
		/// </summary>
		public LocalizableImage TitleSvgImage {
			get {
				return _titleSvgImage ?? (_titleSvgImage = new LocalizableImage());
			}
			set {
				_titleSvgImage = value;
			}
		}
		
		public LocalizableImage MainLargeImage {
			get {
				return _mainLargeImage ?? (_mainLargeImage = new LocalizableImage());
			}
			set {
				_mainLargeImage = value;
			}
		}

		/// <summary>
		/// Векторное изображение для ДЦУ.
		/// </summary>
		public LocalizableImage DcmSmallSvgImage {
			get {
				return _dcmSmallSvgImage ?? (_dcmSmallSvgImage = new LocalizableImage());
			}
			set {
				_dcmSmallSvgImage = value;
			}
		}

		/// <summary>
		/// Цвет элемента схемы.
		/// </summary>
		[MetaTypeProperty("{FA56FEA0-CC8D-42DD-A586-5A8B3C60E1D8}")]
		public string Color {
			get {
				// Example: stored null or "" yields "#839DC3"; any other text, whitespace
				// included, is returned unchanged.
				if (!string.IsNullOrEmpty(_color)) {
					return _color;
				}
				return ColorDefaultValue;
			}
			set {
				_color = value;
			}
		}

		/// <summary>
		/// Признак использования пользовательских обработчиков событий.
		/// </summary>
		[MetaTypeProperty("{BF52EACD-90FC-4C7A-8F76-742FF9A03CB0}")]
		public bool EnableCustomEventHandlers {
			get;
			set;
		}

		/// <summary>
		/// Партиция.
		/// </summary>
		[MetaTypeProperty("{3115447E-ADDC-4076-AD4F-9BEBEB4D30E9}")]
		public bool IsPartial {
			get;
			set;
		}
		#endregion

	#region Methods: Private

		// Last fallback for an SVG image: when it has no value yet, the named resource is looked
		// up in the core resource group and parsed as SVG. A missing resource leaves the image
		// empty, and the stored object is cast to a byte array, so the resource must hold raw
		// bytes.
		private void LoadDefaultSvgImage(LocalizableImage image, string defResourceName) {
			if (image.HasValue) {
				return;
			}

			if (GeneralResourceStorage.TryGetObject("Norlelia.Core", defResourceName, out var content)) {
				using (var ms = new MemoryStream((byte[])content)) {
					image.Value = NorleliaImage.FromSvgStream(ms);
				}
			}
		}

		// Earlier fallback for an SVG image: when the image has both a resource manager name and
		// an item name, that resource is read as a localizable string and its text is parsed as
		// SVG. Nothing happens if the image already has a value, either name is empty, or the
		// string is empty.
		private void LoadLocalizableStringSvgImage(LocalizableImage image) {
			if (image.HasValue) {
				return;
			}
			var resourceName = image.ResourceManagerName;
			var resourceKey = image.ResourceItemName;
			if (StringUtilities.IsNotNullOrEmpty(resourceName) && StringUtilities.IsNotNullOrEmpty(resourceKey)) {
				var svgString = new LocalizableString(Storage, resourceName, resourceKey).Value;
				if (StringUtilities.IsNotNullOrEmpty(svgString)) {
					image.Value = NorleliaImage.FromSvgStream(svgString.ToStream());
				}				
			}
		}

		// Only the four SVG images get embedded defaults; SmallImage, LargeImage, MainLargeImage
		// and NotificationImage are left as loaded.
		private void LoadDefaultUserTaskSvgImages() {
			LoadDefaultSvgImage(SmallSvgImage, "userTask_small.svg");
			LoadDefaultSvgImage(LargeSvgImage, "userTask_large.svg");
			LoadDefaultSvgImage(TitleSvgImage, "userTask_title.svg");
			LoadDefaultSvgImage(DcmSmallSvgImage, "dcm_userTask_small.svg");
		}

		// Applies the string-resource fallback to the same four SVG images as the embedded
		// defaults.
		private void LoadLocalizableStringSvgImages() {
			LoadLocalizableStringSvgImage(SmallSvgImage);
			LoadLocalizableStringSvgImage(LargeSvgImage);
			LoadLocalizableStringSvgImage(TitleSvgImage);
			LoadLocalizableStringSvgImage(DcmSmallSvgImage);
		}

		// Copies the image's current value into the ru-RU culture slot when the general resource
		// storage knows that culture; otherwise nothing changes.
		private void UpdateRusSvnImage(LocalizableImage image) {
			var ruSvgCulture = GeneralResourceStorage.FindCulture("ru-RU");
			if (ruSvgCulture != null) {
				image.SetCultureValue(ruSvgCulture, image.Value);
			}
		}

		[Obsolete("7.11.0 | Method will be removed in upcoming builds after full multilanguage product release")]
		private void UpdateRusSvgImages() {
			UpdateRusSvnImage(SmallSvgImage);
			UpdateRusSvnImage(LargeSvgImage);
			UpdateRusSvnImage(TitleSvgImage);
			UpdateRusSvnImage(DcmSmallSvgImage);
		}

	#endregion
	
	#region Методы: Protected

		/// <inheritdoc />
		protected override void InitializeProperties() {
			// Called by InitializePrimaryInfo before the base initialization, so the base already
			// sees the fixed UId and name.
			UId = BaseSchemaUId;
			Name = "ProcessUserTask";
		}

		// The base handles its own keys first; then the current key is matched against this
		// schema's constants, and keys not listed fall through the switch unchanged. Color goes
		// through its setter, so an empty stored color later reads as the default.
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			var propertyName = reader.CurrentName;
			switch (propertyName) {
				case ExecuteBodyPropertyName:
					ExecuteBody = reader.GetStringValue();
					break;
				case UsageTypePropertyName:
					UsageType = reader.GetEnumValue<ProcessSchemaUsageType>();
					break;
				case ParametersEditPageSchemaUIdPropertyName:
					ParametersEditPageSchemaUId = reader.GetGuidValue();
					break;
				case ParametersEditPageSchemaV2UIdPropertyName:
					ParametersEditPageSchemaV2UId = reader.GetGuidValue();
					break;
				case DcmParametersEditPageSchemaV2UIdPropertyName:
					DcmParametersEditPageSchemaV2UId = reader.GetGuidValue();
					break;
				case SerializeToDBPropertyName:
					SerializeToDB = reader.GetBoolValue();
					break;
				case IsUserTaskPropertyName:
					IsUserTask = reader.GetBoolValue();
					break;
				case EntitySchemaUIdPropertyName:
					EntitySchemaUId = reader.GetGuidValue();
					break;
				case EnableCustomEventHandlersPropertyName:
					EnableCustomEventHandlers = reader.GetBoolValue();
					break;
				case ColorPropertyName:
					Color = reader.GetStringValue();
					break;
				case IsPartialPropertyName:
					IsPartial = reader.GetBoolValue();
					break;
			}
		}

		// Runs after every key is read: each parameter is pointed at this schema's data value type
		// manager, and only then are localizable values bound and loaded. Binding must precede
		// loading because the SVG fallback in LoadLocalizableValues reads the resource names that
		// binding sets.
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			foreach (var parameter in Parameters) {
				parameter.DataValueTypeManager = DataValueTypeManager;
			}
			InitializeLocalizableValues();
			LoadLocalizableValues();
		}
		
		protected void SetParametersDefInheritance() {
		}

	#endregion

		#region Methods: Public

		/// <summary>
		/// Creates the run-time user task of the schema from its compiled class.
		/// </summary>
		public virtual ProcessUserTask CreateProcessUserTask(UserConnection userConnection) {
			// The class is looked up by the manager namespace, a dot and the schema name, e.g.
			// namespace N and name "ProcessUserTask" give "N.ProcessUserTask". A missing assembly
			// or type throws ItemNotFoundException with that name. The type needs a constructor
			// taking a UserConnection, and the new task is stamped with this schema's UId.
			System.Reflection.Assembly assembly = userConnection.Workspace.WorkspaceAssembly;
			string typeName = ProcessUserTaskSchemaManager.Namespace + "." + Name;
			Type userTaskType = assembly == null ? null : assembly.GetType(typeName, false);
			if (userTaskType == null) {
				throw new ItemNotFoundException(typeName);
			}
			var userTask = (ProcessUserTask)Activator.CreateInstance(userTaskType, userConnection);
			userTask.SchemaUId = UId;
			return userTask;
		}

		/// <summary>
		/// Инициализирует информацию локализованных значений.
		/// </summary>
		/// <param name="resourceManagerName">Имя менеджера ресурсов.</param>
		/// <param name="resourceGroupName">Имя группы ресурсов.</param>
		public override void InitializeLocalizableValues(string resourceManagerName, string resourceGroupName = null) {
			// Attaches Group and all eight images to storage under the resource manager name, each
			// with an item name built by ConcatIfNotEmpty from the group name, the property name
			// and a dot separator. The getters create any missing value first, so every one of the
			// nine ends up bound.
			base.InitializeLocalizableValues(resourceManagerName, resourceGroupName);
			Group.SetResourceInfo(Storage, resourceManagerName,
				resourceGroupName.ConcatIfNotEmpty("Group", "."), false);
			SmallSvgImage.SetResourceInfo(Storage, resourceManagerName,
				resourceGroupName.ConcatIfNotEmpty("SmallSvgImage", "."), false);
			LargeSvgImage.SetResourceInfo(Storage, resourceManagerName,
				resourceGroupName.ConcatIfNotEmpty("LargeSvgImage", "."), false);
			TitleSvgImage.SetResourceInfo(Storage, resourceManagerName,
				resourceGroupName.ConcatIfNotEmpty("TitleSvgImage", "."), false);
			SmallImage.SetResourceInfo(Storage, resourceManagerName,
				resourceGroupName.ConcatIfNotEmpty("SmallImage", "."), false);
			LargeImage.SetResourceInfo(Storage, resourceManagerName,
				resourceGroupName.ConcatIfNotEmpty("LargeImage", "."), false);
			MainLargeImage.SetResourceInfo(Storage, resourceManagerName,
				resourceGroupName.ConcatIfNotEmpty("MainLargeImage", "."), false);
			DcmSmallSvgImage.SetResourceInfo(Storage, resourceManagerName,
				resourceGroupName.ConcatIfNotEmpty("DcmSmallSvgImage", "."), false);
			NotificationImage.SetResourceInfo(Storage, resourceManagerName,
				resourceGroupName.ConcatIfNotEmpty("NotificationImage", "."), false);
		}
		
		// Adds the same nine values after the base's values; includeInherited only reaches the
		// base call.
		public override void GetLocalizableValues(ICollection<LocalizableValue> values, bool includeInherited) {
			base.GetLocalizableValues(values, includeInherited);
			values.Add(Group);
			values.Add(SmallSvgImage);
			values.Add(LargeSvgImage);
			values.Add(TitleSvgImage);
			values.Add(DcmSmallSvgImage);
			values.Add(SmallImage);
			values.Add(LargeImage);
			values.Add(MainLargeImage);
			values.Add(NotificationImage);
		}

		// Loads culture values for all nine, then fills still-empty SVG images from string
		// resources and last from embedded defaults. Each loader skips an image that already has a
		// value, so this order lets a loaded culture value win over a string-resource SVG, and
		// either of those win over the default file.
		public override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			Group.LoadCultureValues();
			SmallSvgImage.LoadCultureValues();
			LargeSvgImage.LoadCultureValues();
			TitleSvgImage.LoadCultureValues();
			DcmSmallSvgImage.LoadCultureValues();
			SmallImage.LoadCultureValues();
			LargeImage.LoadCultureValues();
			MainLargeImage.LoadCultureValues();
			NotificationImage.LoadCultureValues();
			LoadLocalizableStringSvgImages();
			LoadDefaultUserTaskSvgImages();
		}

		// Goes through the copy constructor, so the clone is marked initialized and resolves its
		// parent lazily.
		public override object Clone() {
			return new ProcessUserTaskSchema(this);
		}

		public override void InitializeCreatedInSchemaUId() {
		}

		public override void InitializeModifiedInSchemaUId() {
		}

		// Writes each property under the same key ApplyMetaDataValue reads, paired with a default.
		// Color is written through its getter, so an unset color is written as "#839DC3" rather
		// than matching the empty-string default.
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(ExecuteBodyPropertyName, ExecuteBody, _defaultExecuteBody);
			writer.WriteValue(UsageTypePropertyName, UsageType, _defaultUsageType);
			writer.WriteValue(ParametersEditPageSchemaUIdPropertyName, ParametersEditPageSchemaUId, Guid.Empty);
			writer.WriteValue(ParametersEditPageSchemaV2UIdPropertyName, ParametersEditPageSchemaV2UId, Guid.Empty);
			writer.WriteValue(DcmParametersEditPageSchemaV2UIdPropertyName, DcmParametersEditPageSchemaV2UId, Guid.Empty);
			writer.WriteValue(SerializeToDBPropertyName, SerializeToDB, false);
			writer.WriteValue(IsUserTaskPropertyName, IsUserTask, false);
			writer.WriteValue(EnableCustomEventHandlersPropertyName, EnableCustomEventHandlers, false);
			writer.WriteValue(EntitySchemaUIdPropertyName, EntitySchemaUId, Guid.Empty);
			writer.WriteValue(ColorPropertyName, Color, string.Empty);
			writer.WriteValue(IsPartialPropertyName, IsPartial, false);
		}
		#endregion
	
	#region Методы: Interface

		/// <inheritdoc />
		public override void InitializePrimaryInfo() {
			// UId and name are set before the base initialization, and localizable values are
			// bound after it.
			InitializeProperties();
			base.InitializePrimaryInfo();
			InitializeLocalizableValues();
		}

		// Passes the UId lookups of parameters, methods, localizable strings and usings, in that
		// order, to Schema.FindItem.
		public MetaItem FindItemByUId(Guid uid) {
			return Schema.FindItem(uid,
				Parameters.FindByUId,
				Methods.FindByUId,
				LocalizableStrings.FindByUId,
				Usings.FindByUId
			);
		}

		// Same search as FindItemByUId, matching by name instead of UId.
		public MetaItem FindItemByName(string name) {
			return Schema.FindItem(name,
				Parameters.FindByName,
				Methods.FindByName,
				LocalizableStrings.FindByName,
				Usings.FindByName
			);
		}

		// Returns the first method in collection order that contains an item with this UId, or
		// null when none does.
		public SchemaMethod FindMethodByArgumentUId(Guid uid) {
			foreach (SchemaMethod method in Methods) {
				if (method.FindItemByUId(uid) != null) {
					return method;
				}
			}
			return null;
		}

		public bool AssignParentSchema(ProcessUserTaskSchema parentSchema) {
			return false;
		}

		// Virtual hook; this implementation returns null, so callers must handle a null
		// dictionary.
		public virtual Dictionary<Guid, string> GetResultParameterAllValues(UserConnection userConnection, ProcessSchemaUserTask userTask) {
			return null;
		}

		// Does nothing here; it is virtual, so a derived schema can supply its own synchronization
		// with the target.
		public virtual void SynchronizeDynamicParameters(UserConnection userConnection,
			ProcessUserTaskSchema target) {}
		
		#endregion
	}

	#endregion
}
