/*
 * A server-side image control that keeps each setting in ViewState and falls back to a protected
 * default field when nothing is stored. Settings leave the control three ways: WriteMetaData
 * writes them as metadata under the short keys below and ApplyMetaDataValue reads them back,
 * WriteInitialConfig sends them as the client's initial config, and SetImageUrl, SetAltText,
 * SetAlign and SetImage queue client script calls. Every write passes a value together with its
 * default. The copy constructor and Clone copy only the values that differ from the defaults.
 * InitializeLocalizableValues gives resource info to the alternate text and the ControlImage,
 * which GetLocalizableValues and LoadLocalizableValues then work on.
 */
namespace Norlelia.UI.WebControls.Controls {
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing.Design;
	using System.Web.UI;
	using System.Web.UI.Design;
	using System.Web.UI.WebControls;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using Newtonsoft.Json;

	#endregion

	#region Class: ImageBox

	/// <summary>
	/// Реализует элемент управления, позволяющий отображать изображения.
	/// </summary>
	/// <seealso cref="LayoutControl" />
	[DesignModeClass(DefProperty = nameof(AlternateText), UsageType = DesignModeUsageType.Hidden)]
	[PageDesigner(typeof(PageSchemaBlankControlDesigner))]
	[ContainerStyle("display:inline;")]
	[DesignModeProperty(Name = "HelpContextId", UsageType = DesignModeUsageType.Hidden)]
	[DesignModeProperty(Name = "Caption", Group = "Appearance", Position = 2, UsageType = DesignModeUsageType.Server,
		ForeignPackageEditMode = ForeignPackageEditMode.Enabled)]
	[DesignModeProperty(Name = "CaptionColor", Group = "Appearance", Position = 3, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "CaptionNumber", Group = "Appearance", Position = 4, UsageType = DesignModeUsageType.Server)]
	[DesignModeProperty(Name = "Image", Group = "Appearance", Position = 7, UsageType = DesignModeUsageType.ClientServer, Editor = "xtype=controlimageedit;dataProvider=controlimagedataprovider",
		ClientScriptFormat = "{0}.setImage({1});", FormatType = DesignModePropertyScriptFormatType.SimpleType, ValuesProvider = "ControlImageProvider")]
	[DesignModeProperty(Name = "ImageUrl", Group = "Appearance", Position = 21, UsageType = DesignModeUsageType.Server, DefValue = "", MetaPropertyName = _imageUrlPropertyName)]
	[DesignModeProperty(Name = "AlternateText", Group = "Appearance", Position = 8, ValuesProvider = "LocalizableStringProvider", UsageType = DesignModeUsageType.ClientServer, Editor = "xtype=localizabletextedit", DefValue = "",
		ClientScriptFormat = "{0}.setAltText({1});", FormatType = DesignModePropertyScriptFormatType.LocalizableString)]
	[DesignModeProperty(Name = "Stretch", Group = "Appearance", Position = 9, UsageType = DesignModeUsageType.Server, DefValue = false, MetaPropertyName = _stretchPropertyName,
		FormatType = DesignModePropertyScriptFormatType.SimpleType)]
	[DesignModeProperty(Name = "Center", Group = "Appearance", Position = 10, UsageType = DesignModeUsageType.ClientServer, DefValue = false, MetaPropertyName = _centerPropertyName,
		FormatType = DesignModePropertyScriptFormatType.SimpleType)]
	[DesignModeProperty(Name = "Height", Position = 11, UsageType = DesignModeUsageType.ClientServer, Group = "Layout", DefValue = "100")]
	[DesignModeProperty(Name = "Width", Position = 12, UsageType = DesignModeUsageType.ClientServer, Group = "Layout", DefValue = "300")]
	[DesignModeProperty(Name = "CaptionPosition", Group = "Layout", Position = 13, UsageType = DesignModeUsageType.Server, DefValue = CaptionPosition.None, MetaPropertyName = _captionPositionPropertyName)]
	[DesignModeProperty(Name = "CaptionVerticalAlign", Position = 14, UsageType = DesignModeUsageType.Server, Group = "Layout")]
	[DesignModeProperty(Name = "AlignedByCaption", Position = 15, UsageType = DesignModeUsageType.Server, Group = "Layout")]
	[DesignModeProperty(Name = "Margins", Position = 16, UsageType = DesignModeUsageType.Hidden, Group = "Layout")]
	[DesignModeProperty(Name = "DataSource", Position = 17, Group = "Data", UsageType = DesignModeUsageType.Server, DefValue = "", MetaPropertyName = _dataSourcePropertyName)]
	[DesignModeProperty(Name = "Hidden", Position = 19, UsageType = DesignModeUsageType.ClientServer)]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.Server, MetaPropertyName = _ajaxEventsPropertyName)]
	[DesignModeProperty(Name = "Cls", Position = 20, UsageType = DesignModeUsageType.Server, MetaPropertyName = _clsPropertyName)]
	[DesignModeProperty(Name = "Edges", Position = 13, UsageType = DesignModeUsageType.Hidden, ClientScriptFormat = "{0}.setEdges({1});", Group = "Layout",
		FormatType = DesignModePropertyScriptFormatType.LocalizableString, Editor = "xtype=frameedit", MetaPropertyName = _edgesPropertyName)]
	[DesignModeProperty(Name = "ColumnUId", UsageType = DesignModeUsageType.Server, DefValue = "00000000-0000-0000-0000-000000000000", Group = "Data", Position = 18,
		MetaPropertyName = _columnUIdPropertyName, ValuesProvider = "DataSourceStructureColumnNamesProvider", FormatType = DesignModePropertyScriptFormatType.SimpleType)]
	[InstanceOf(ClassName = "Norlelia.ImageBox")]
	public class ImageBox : LayoutControl {

		#region Constants: Private

		// These are the metadata keys. WriteMetaData writes values under them and
		// ApplyMetaDataValue matches on them, so renaming one stops values already stored under
		// the old key from being read back.
		private const string _imageUrlPropertyName = "AE1";
		private const string _stretchPropertyName = "AE3";
		private const string _centerPropertyName = "AE4";
		private const string _captionPositionPropertyName = "AE5";
		private const string _dataSourcePropertyName = "AE6";
		private const string _columnNamePropertyName = "AE7";
		private const string _ajaxEventsPropertyName = "AE9";
		private const string _clsPropertyName = "AE10";
		// This key holds a nested object with the ControlImage's own metadata, bracketed by
		// WriteStartObject and WriteFinishObject when written.
		private const string _controlImagePropertyName = "AE11";
		private const string _edgesPropertyName = "AE12";
		private const string _columnUIdPropertyName = "AE13";

		#endregion "Constants: Private"

		#region Fields: Private

		// This and the default fields below are what the matching getters return when ViewState
		// has no entry. They are also the value each property is compared against when copying,
		// writing metadata and writing client config.
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultStretch;
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultCenter;
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultEdges = string.Empty;
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultImageUrl = string.Empty;
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultDataSource = string.Empty;
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultColumnName = string.Empty;
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultColumnUId = Guid.Empty;
		// In this class this default is passed only to the altText client config; the
		// AlternateText getter stores a new empty LocalizableString rather than returning this
		// field.
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected LocalizableString _defaultAlternateText = LocalizableString.Empty;
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected CaptionPosition _defaultCaptionPosition;
		// This is the backing field for AjaxEvents. It is kept outside ViewState, is created
		// lazily by the getter and does its own state tracking.
		private LayoutControlAjaxEvents _ajaxEvents;

		#endregion "Fields: Private"

		#region Constructors: Public

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ImageBox" />. 
		/// </summary>
		public ImageBox() {
			StringLists.Add("Norlelia.UI.WebControls.ControlImage");
			// The values 300 and 100 match the DefValue of the Width and Height design properties.
			_defaultWidth = new Unit(300);
			_defaultHeight = new Unit(100);
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ImageBox" /> на основе переданного
		/// экземпляра.  
		/// </summary>
		/// <param name="source">Исходный элемент.</param>
		public ImageBox(ImageBox source) : base(source) {
			// The base copy has already run; the same size defaults are then set, and each
			// property below is assigned only when the source's value differs from this instance's
			// default, so unchanged values create no ViewState entry.
			_defaultWidth = new Unit(300);
			_defaultHeight = new Unit(100);
			if (source.Edges != _defaultEdges) {
				Edges = source.Edges;
			}
			if (source.ImageUrl != _defaultImageUrl) {
				ImageUrl = source.ImageUrl;
			}
			if (source.AlternateText.HasValue && (LocalizableString)source.AlternateText.Value != _defaultCaption) {
				AlternateText = new LocalizableString(source.AlternateText);
			}
			if (source.Stretch != _defaultStretch) {
				Stretch = source.Stretch;
			}
			if (source.CaptionPosition != _defaultCaptionPosition) {
				CaptionPosition = source.CaptionPosition;
			}
			if (source.DataSource != _defaultDataSource) {
				DataSource = source.DataSource;
			}
			if (source.ColumnName != _defaultColumnName) {
				ColumnName = source.ColumnName;
			}
			if (source.ColumnUId != _defaultColumnUId) {
				ColumnUId = source.ColumnUId;
			}
			if (source.Center != _defaultCenter) {
				Center = source.Center;
			}
			if (source.Cls != _defaultCls) {
				Cls = source.Cls;
			}
			// This reads the field, not the property, so the source's lazy getter doesn't create
			// an empty collection; the new collection is bound to this control through the private
			// setter.
			if (source._ajaxEvents != null) {
				AjaxEvents = new LayoutControlAjaxEvents(source._ajaxEvents);
			}
			// The image is copied unconditionally through a new ControlImage built from the
			// source's image.
			Image = new ControlImage(source.Image);
		}

		#endregion "Constructors: Public"

		#region Properties: Internal

		/// <exclude/>
		[DefaultValue("")]
		internal virtual string ImageUrlProxy => ResolveUrlLink(ImageUrl);

		#endregion "Properties: Internal"

		#region Properties: Public

		/// <exclude/>
		public override string XTypeName => "imagebox";

		/// <summary>
		/// Возвращает или задает ссылку на изображение.
		/// </summary>
		[TypeConverter(typeof(ControlImageConverter))]
		[AjaxEventUpdate(MethodName = "SetImage")]
		public ControlImage Image {
			get {
				// On first read this creates an empty ControlImage and stores it, so callers get a
				// non-null value and changes made to the returned object act on the instance that
				// ViewState holds.
				if (ViewState["Image"] == null) {
					ViewState["Image"] = new ControlImage();
				}
				return (ControlImage)ViewState["Image"];
			}
			set {
				ViewState["Image"] = value;
			}
		}

		/// <summary>
		/// Возвращает или задает скругленные края элемента управления.
		/// </summary>
		/// <value>
		/// Скругленные края элемента управления. Значение по умолчанию является пустой строкой. 
		/// </value>
		[DefaultValue("")]
		public string Edges {
			get {
				// A null entry means the value was never set; the default is returned without
				// being stored, so reading alone adds nothing to ViewState.
				object result = ViewState["Edges"];
				if (result != null) {
					return (string)result;
				}
				return _defaultEdges;
			}
			set {
				ViewState["Edges"] = value;
			}
		}

		/// <summary>
		/// Возвращает или задает имя изображения.
		/// </summary>
		/// <value>
		/// Имя изображения. Значение по умолчанию является пустой строкой. 
		/// </value>
		[DefaultValue("")]
		public string ImageName {
			// This property has no default field and no metadata key; in this class it reaches
			// only the client config, where an empty name is passed with empty as its default.
			get => (string)ViewState["ImageName"] ?? string.Empty;
			set => ViewState["ImageName"] = value;
		}

		/// <summary>
		/// Возвращает или задает способ расположения подписи.
		/// </summary>
		/// <value>
		/// Это значение типа <see cref="CaptionPosition" />. Значение по умолчанию — <see cref="CaptionPosition.None"/>. 
		/// </value>
		[DefaultValue(CaptionPosition.None)]
		public virtual CaptionPosition CaptionPosition {
			get {
				object result = ViewState["CaptionPosition"];
				if (result != null) {
					return (CaptionPosition)result;
				}
				return _defaultCaptionPosition;
			}
			set {
				ViewState["CaptionPosition"] = value;
			}
		}

		/// <summary>
		/// Возвращает или задает имя колонки источника данных, для которой предназначен элемент управления.
		/// </summary>
		/// <value>Имя колонки источника данных. Значение по умолчанию является пустой строкой.</value>
		[DefaultValue("")]
		public virtual string ColumnName {
			get {
				object result = ViewState["ColumnName"];
				if (result != null) {
					return (string)result;
				}
				return _defaultColumnName;
			}
			set {
				ViewState["ColumnName"] = value;
			}
		}

		/// <summary>
		/// Возвращает или задает уникальный идентификатор колонки источника данных, для которой предназначен 
		/// элемент управления.
		/// </summary>
		/// <value>
		/// Уникальный идентификатор колонки источника данных. Значение по умолчанию — пустое значение
		/// <see cref="System.Guid.Empty" />.
		/// </value>
		[DefaultValue(typeof(Guid), "00000000-0000-0000-0000-000000000000")]
		public virtual Guid ColumnUId {
			get {
				object result = ViewState["ColumnUId"];
				if (result != null) {
					return (Guid)result;
				}
				return _defaultColumnUId;
			}
			set {
				ViewState["ColumnUId"] = value;
			}
		}

		/// <summary>
		/// Возвращает или задает источник данных, из которого отображается информация в элементе управления.
		/// </summary>
		/// <value>
		/// Ссылка на источник данных. Это значение типа <see cref="EntityDataSource" />.
		/// Значение по умолчанию является пустой строкой.
		/// </value>
		[Description("The data source to use.")]
		[IDReferenceProperty(typeof(EntityDataSource))]
		[DefaultValue("")]
		public virtual string DataSource {
			get {
				// This holds the ID of a data source control; WriteInitialConfig passes it through
				// ToClientIdJsonConverter instead of writing the raw value.
				object result = ViewState["DataSource"];
				if (result != null) {
					return (string)result;
				}
				return _defaultDataSource;
			}
			set {
				ViewState["DataSource"] = value;
			}
		}

		/// <summary>
		/// Возвращает или задает URL-адрес изображения, которое должно быть выведено.
		/// </summary>
		/// <value>
		/// URL-адрес изображения, выводимого в элемент управления. Значение по умолчанию является пустой строкой.
		/// </value>
		[DefaultValue("")]
		[AjaxEventUpdate(MethodName = "SetImageUrl")]
		public virtual string ImageUrl {
			// Only a null entry falls back to the default; an explicitly stored empty string is
			// returned as empty.
			get => (string)ViewState["ImageUrl"] ?? _defaultImageUrl;
			set => ViewState["ImageUrl"] = value;
		}

		/// <summary>
		/// Возвращает или задает значение, согласно которому изображение будет растянуто при отображении его на элементе
		/// управления.
		/// </summary>
		/// <value>
		/// Это значение типа <see cref="bool" />. Значение по умолчанию — <code>false</code>.
		/// </value>
		[DefaultValue(false)]
		public bool Stretch {
			get {
				object result = ViewState["Stretch"];
				if (result != null) {
					return (bool)result;
				}
				return _defaultStretch;
			}
			set {
				ViewState["Stretch"] = value;
			}
		}

		/// <summary>
		/// Возвращает или задает значение, указывающее на то, что содержимое центрируется внутри строки таблицы HTML.
		/// </summary>
		/// <value>
		/// <code>true</code>, если содержимое центрируется внутри строки таблицы HTML; в противном случае — значение
		/// <code>false</code>. Значение по умолчанию — <code>false</code>.
		/// </value>
		[DefaultValue(false)]
		public bool Center {
			get {
				object result = ViewState["Center"];
				if (result != null) {
					return (bool)result;
				}
				return _defaultCenter;
			}
			set {
				ViewState["Center"] = value;
			}
		}

		/// <summary>
		/// Возвращает или задает альтернативный текст, выводимый в случае недоступности изображения.
		/// </summary>
		/// <value>
		/// Альтернативный текст, выводимый в случае недоступности заданного изображения. Значение по умолчанию является
		/// пустой строкой.
		/// </value>
		[DefaultValue("")]
		[AjaxEventUpdate(MethodName = "SetAltText")]
		public virtual LocalizableString AlternateText {
			get {
				// This lazily creates and stores an empty LocalizableString, so
				// InitializeLocalizableValues, GetLocalizableValues and LoadLocalizableValues all
				// act on the same stored instance.
				if (ViewState["AlternateText"] == null) {
					ViewState["AlternateText"] = new LocalizableString();
				}
				return (LocalizableString)ViewState["AlternateText"];
			}
			set {
				ViewState["AlternateText"] = value;
			}
		}

		/// <summary>
		/// Возвращает или задает выравнивание изображения.
		/// </summary>
		/// <value>
		/// Одно из значений перечисления <see cref="ImageAlign" />. Значение по умолчанию
		/// — <code>System.Web.UI.WebControls.ImageAlign.NotSet</code>.
		/// </value>
		[DefaultValue(ImageAlign.NotSet)]
		[AjaxEventUpdate(MethodName = "SetAlign")]
		public ImageAlign Align {
			get {
				// There is no default field here: NotSet is used directly both in this getter and
				// in WriteInitialConfig, and Align has no metadata key.
				object result = ViewState["Align"];
				if (result != null) {
					return (ImageAlign)result;
				}
				return ImageAlign.NotSet;
			}
			set {
				ViewState["Align"] = value;
			}
		}

		/// <summary>
		/// Возвращает или задает ajax-события, подписанные на контрол.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public LayoutControlAjaxEvents AjaxEvents {
			get {
				// The collection is created on first access with this control as its owner; if
				// ViewState tracking has already begun, tracking is started on the new collection
				// as well so its later changes are recorded.
				if (_ajaxEvents == null) {
					_ajaxEvents = new LayoutControlAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}

			// The setter is private, so in this class only the copy constructor assigns a
			// collection; it sets the parent and owners to this control and starts tracking the
			// same way the getter does.
			private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		#endregion "Properties: Public"

		#region Methods: Private
		
		// Null or empty input returns an empty string without calling ResolveUrl; otherwise
		// Control.ResolveUrl maps an app-relative path, e.g. "~/img/a.png" under application
		// "/app" becomes "/app/img/a.png".
		private string ResolveUrlLink(string url) {
			if (string.IsNullOrEmpty(url)) {
				return string.Empty;
			}
			return ResolveUrl(url);
		}

		#endregion

		#region Methods: Protected

		/// <exclude/>
		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base handles its own keys first; this switch then handles the keys this class
			// writes, and any other key is ignored here.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case _edgesPropertyName:
					Edges = reader.GetStringValue();
					break;
				case _imageUrlPropertyName:
					ImageUrl = reader.GetStringValue();
					break;
				case _clsPropertyName:
					Cls = reader.GetStringValue();
					break;
				case _stretchPropertyName:
					Stretch = reader.GetBoolValue();
					break;
				case _centerPropertyName:
					Center = reader.GetBoolValue();
					break;
				case _captionPositionPropertyName:
					CaptionPosition = reader.GetEnumValue<CaptionPosition>();
					break;
				case _dataSourcePropertyName:
					DataSource = reader.GetStringValue();
					break;
				case _columnUIdPropertyName:
					ColumnUId = reader.GetGuidValue();
					break;
				// Nested objects are read between ReadInto and ReadOut, mirroring WriteStartObject
				// and WriteFinishObject in WriteMetaData, so the child reads its own members
				// inside the nested object.
				case _ajaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case _controlImagePropertyName:
					reader.ReadInto();
					Image.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		/// <exclude/>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}

		/// <exclude/>
		protected override void InitializeLocalizableValues(IResourceStorage storage,
				string resourceManagerName, string resourceGroupName, bool resetCachedValue) {
			base.InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName, resetCachedValue);
			// The image's resource group joins resourceGroupName and Name with "."; e.g. "Page"
			// and "Img1" give "Page.Img1", and AlternateText below gets "Page.Img1.AlternateText".
			Image.InitializeLocalizableValues(storage, resourceManagerName, new[] {resourceGroupName, Name}
				.ConcatIfNotEmpty("."), resetCachedValue);
			AlternateText.SetResourceInfo(storage, resourceManagerName, resourceGroupName.
				ConcatIfNotEmpty(Name, ".").ConcatIfNotEmpty("AlternateText", "."), resetCachedValue);
		}

		/// <exclude/>
		protected virtual void SetImageUrl(string url) {
			// The URL is resolved the same way as ImageUrlProxy, then JSON-serialized so it is
			// emitted as a script string literal.
			AddScript("{0}.setImageUrl({1});", ClientID, Json.Serialize(ResolveUrlLink(url)));
		}

		/// <exclude/>
		protected virtual void SetAltText(string altText) {
			AddScript("{0}.setAltText({1});", ClientID, Json.Serialize(altText));
		}

		/// <exclude/>
		protected virtual void SetAlign(ImageAlign align) {
			// The enum name is lowercased, as for the align config value, e.g.
			// ImageAlign.AbsMiddle is sent as "absmiddle".
			AddScript("{0}.setAlign({1});", ClientID, Json.Serialize(align.ToString().ToLower()));
		}

		#endregion

		#region Methods: Public

		/// <exclude />
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			// The base config is written first; each value below is then passed with the same
			// default that WriteMetaData uses for it.
			base.WriteInitialConfig(writer, owner);
			// The client receives the resolved URL from ImageUrlProxy, not the raw ImageUrl.
			writer.WriteValue("imageUrl", ImageUrlProxy, string.Empty);
			// The image is serialized with ControlImageJsonConverter, the same converter SetImage
			// uses, so the initial config and later updates have the same shape.
			writer.WriteValue("imageConfig", new ControlImageJsonConverter(), Image, null);
			writer.WriteValue("edges", Edges, _defaultEdges);
			writer.WriteValue("imageName", ImageName, string.Empty);
			// The enum name is lowercased for the client, e.g. CaptionPosition.None is sent as
			// "none".
			writer.WriteValueToLower("captionPosition", CaptionPosition, _defaultCaptionPosition);
			writer.WriteValue("columnName", ColumnName, _defaultColumnName);
			writer.WriteValue("columnUId", ColumnUId, _defaultColumnUId);
			// The data source ID is converted by ToClientIdJsonConverter with ConfigOwner instead
			// of being written as the server-side string.
			writer.WriteValue("dataSource", new ToClientIdJsonConverter(), DataSource, _defaultDataSource, ConfigOwner);
			writer.WriteValue("stretch", Stretch, _defaultStretch);
			writer.WriteValue("center", Center, _defaultCenter);
			writer.WriteValue("altText", AlternateText, _defaultAlternateText);
			writer.WriteValueToLower("align", Align, ImageAlign.NotSet);
		}

		/// <exclude />
		public override void GetLocalizableValues(ICollection<LocalizableValue> values) {
			// After the base values, this adds the alternate text and lets the image add its own
			// localizable values to the caller's collection.
			base.GetLocalizableValues(values);
			values.Add(AlternateText);
			Image.GetLocalizableValues(values);
		}

		/// <exclude />
		public override void LoadLocalizableValues() {
			// Culture values are loaded for the alternate text and the image after the base has
			// loaded its own.
			base.LoadLocalizableValues();
			AlternateText.LoadCultureValues();
			Image.LoadLocalizableValues();
		}

		/// <exclude />
		public override void WriteMetaData(DataWriter writer) {
			// Each key written here must match a case in ApplyMetaDataValue; ImageName, ColumnName
			// and Align are not written, so metadata doesn't restore them.
			base.WriteMetaData(writer);
			writer.WriteValue(_edgesPropertyName, Edges, _defaultEdges);
			writer.WriteValue(_imageUrlPropertyName, ImageUrl, _defaultImageUrl);
			writer.WriteValue(_clsPropertyName, Cls, _defaultCls);
			writer.WriteValue(_stretchPropertyName, Stretch, _defaultStretch);
			writer.WriteValue(_centerPropertyName, Center, _defaultCenter);
			writer.WriteValue(_captionPositionPropertyName, CaptionPosition, _defaultCaptionPosition);
			writer.WriteValue(_dataSourcePropertyName, DataSource, _defaultDataSource);
			writer.WriteValue(_columnUIdPropertyName, ColumnUId, _defaultColumnUId);
			// The image is written as a nested object on every call, even when it holds nothing.
			writer.WriteStartObject(_controlImagePropertyName);
			Image.WriteMetaData(writer);
			writer.WriteFinishObject();
			if (AjaxEvents != null) {
				// Ajax events are written as a nested object that ApplyMetaDataValue reads back
				// between ReadInto and ReadOut.
				writer.WriteStartObject(_ajaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		/// <exclude />
		public override object Clone() => new ImageBox(this);

		/// <summary>
		/// Загружает на страницу изображение по умолчанию.
		/// <remarks>
		/// Устанавливает на страницу изображение, представленное переданным экземпляром.
		/// </remarks>
		/// </summary>
		/// <param name="controlImage">Экземпляр <see cref="ControlImage"/>, представляющий загружаемое по умолчанию
		/// изображение.</param>
		public void SetImage(ControlImage controlImage) {
			// Unlike the protected Set methods, this goes through ScriptManager.AddScript with an
			// interpolated string; the image is JSON-serialized with the same converter used for
			// imageConfig.
			ScriptManager.AddScript($"{ClientID}.setImage({Json.Serialize(controlImage, new ControlImageJsonConverter())});");
		}

		#endregion "Methods: Public"

	} // class ImageBox

	#endregion

}
