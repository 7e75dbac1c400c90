/*
 * Declares the abstract base for menu items, which keeps caption, image, colour, click and
 * activation settings in ViewState and sends them to the client in several ways. Each property
 * getter falls back to a default when ViewState has no entry. The protected _default* fields hold
 * those defaults, and the copy constructor and both writers compare against them. Caption colour,
 * group-collapsed state and the image are saved to metadata by WriteMetaData and read back by
 * ApplyMetaDataValue under the same short keys. WriteInitialConfig emits the client configuration.
 * SetCaptionColor and SetImage queue script calls that change a rendered item.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using

	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using Newtonsoft.Json;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.Process;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using System.Web.UI.WebControls;

	#endregion
	
	[CLSCompliant(false)]
	[DesignModeProperty(Name = "GroupCollapsed", UsageType = DesignModeUsageType.Server, 
		MetaPropertyName = GroupCollapsedPropertyName, DefValue = false, 
		FormatType = DesignModePropertyScriptFormatType.BoolLiteral)]
	
	[DesignModeProperty(Name = "Caption", Group = "Appearance", Position = 1, UsageType = DesignModeUsageType.Server,
		OverrideResources = true, FormatType = DesignModePropertyScriptFormatType.StringLiteral, DefValue = "",
		ForeignPackageEditMode = ForeignPackageEditMode.SaveToExternalPackage)]
	
	[DesignModeProperty(Name = "CaptionColor", Group = "Appearance", UsageType = DesignModeUsageType.Server,
		MetaPropertyName = CaptionColorPropertyName, DefValue = "#024D9C",
		FormatType = DesignModePropertyScriptFormatType.StringLiteral)]
	
	[DesignModeProperty(Name = "Image", Position = 4, Group = "Appearance",
		ValuesProvider = "ControlImageProvider", UsageType = DesignModeUsageType.Client,
		Editor = "xtype=controlimageedit;dataProvider=controlimagedataprovider",
		FormatType = DesignModePropertyScriptFormatType.StringLiteral,
		ClientScriptFormat = "{0}.setImage({1});")]
	public abstract class BaseMenuItem : Component
	{
		/// <summary>
		/// Shared converter that turns CaptionColor into a JSON string for metadata and back again,
		/// so writing and reading use the same format.
		/// </summary>
		protected static readonly ColorJsonConverter ColorConverter = new ColorJsonConverter();
		/// <summary>
		/// Short metadata keys: ApplyMetaDataValue matches on these exact strings, so renaming one
		/// breaks reading of metadata saved under the old key.
		/// </summary>
		private const string ImagePropertyName = "AN4";
		private const string CaptionColorPropertyName = "AN5";
		private const string GroupCollapsedPropertyName = "AN6";

		protected BaseMenuItem()
		{
			CancelRenderToParameter = true;
			_defaultCaption = string.Empty;
		}

		/// <summary>
		/// Copies caption, colour and collapsed state only when they differ from the defaults, so
		/// the copy stores no ViewState entries for default values. The image is always copied into
		/// a new ControlImage instance.
		/// </summary>
		protected BaseMenuItem(BaseMenuItem source) : base(source)
		{
			CancelRenderToParameter = true;
			_defaultCaption = string.Empty;
			// Caption is skipped when it has no value or equals the empty default caption.
			if (source.Caption.HasValue && source.Caption.Value != _defaultCaption)
			{
				Caption = new LocalizableString(source.Caption);
			}
			if (source.CaptionColor != _defaultCaptionColor)
			{
				CaptionColor = source.CaptionColor;
			}
			Image = new ControlImage(source.Image);
			if (source.GroupCollapsed != _defaultGroupCollapsed)
			{
				GroupCollapsed = source.GroupCollapsed;
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue("")]
		public override LocalizableString Caption
		{
			get
			{
				if (ViewState["Caption"] == null)
				{
					ViewState["Caption"] = new LocalizableString();
				}
				return (LocalizableString)ViewState["Caption"];
			}
			set
			{
				// Merges the incoming value into the stored LocalizableString instead of replacing
				// it outright. The stored entry may still be null if the getter has never run.
				ViewState["Caption"] = LocalizableString.Merge((LocalizableString)ViewState["Caption"], value);
			}
		}

		[TypeConverter(typeof(ControlImageConverter))]
		[NotifyParentProperty(true)]
		[AjaxEventUpdate(MethodName = "SetImage")]
		public virtual ControlImage Image
		{
			get
			{
				// The image is created on first read and stored, so callers can change it in place
				// and the change stays in ViewState.
				if (ViewState["Image"] == null)
				{
					ViewState["Image"] = new ControlImage();
				}
				return (ControlImage)ViewState["Image"];
			}
			set
			{
				ViewState["Image"] = value;
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue("")]
		[Description("The CSS class to use when the item becomes activated(defaults to \"x-menu-item-active\").")]
		public virtual string ActiveClass
		{
			get
			{
				return (string)ViewState["ActiveClass"] ?? string.Empty;
			}
			set
			{
				ViewState["ActiveClass"] = value;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultCanActivate;

		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		[Description("True if this item can be visually activated (defaults to false).")]
		public virtual bool CanActivate
		{
			get
			{
				return (bool)(ViewState["CanActivate"] ?? _defaultCanActivate);
			}
			set
			{
				ViewState["CanActivate"] = value;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Color _defaultCaptionColor = Color.FromArgb(0, 2, 77, 156);

		[DefaultValue("#024D9C")]
		[TypeConverter(typeof(WebColorConverter))]
		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		public virtual Color CaptionColor
		{
			get
			{
				object value = ViewState["CaptionColor"];
				return (value == null) ? _defaultCaptionColor : (Color)value;
			}
			set
			{
				ViewState["CaptionColor"] = value;
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue("")]
		[Description("A function that will handle the click event ofthis menu item (defaults to undefined).")]
		public virtual string Handler
		{
			get
			{
				return (string)ViewState["Handler"] ?? string.Empty;
			}
			set
			{
				ViewState["Handler"] = value;
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(100)]
		[Description("Length of time in milliseconds to wait beforehiding after a click (defaults to 100).")]
		public virtual int HideDelay
		{
			get
			{
				object value = ViewState["HideDelay"];
				// The literal 100 must match the default passed for hideDelay in
				// WriteInitialConfig.
				return (value == null) ? 100 : (int)value;
			}
			set
			{
				ViewState["HideDelay"] = value;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultHideOnClick = true;

		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		[Description("True to hide the containing menu afterthis item is clicked (defaults to true).")]
		public virtual bool HideOnClick
		{
			get
			{
				return (bool)(ViewState["HideOnClick"] ?? _defaultHideOnClick);
			}
			set
			{
				ViewState["HideOnClick"] = value;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultGroupCollapsed;

		[DefaultValue(false)]
		public bool GroupCollapsed
		{
			get
			{
				object cachedValue = ViewState["GroupCollapsed"];
				return cachedValue == null ? _defaultGroupCollapsed : (bool)cachedValue;
			}
			set
			{
				ViewState["GroupCollapsed"] = value;
			}
		}

		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);

			// Keys handled by the base class reach this switch too but match no case, so they are
			// ignored here.
			switch (reader.CurrentName)
			{
				case CaptionColorPropertyName:
					// The metadata value is a JSON string written by WriteMetaData with the same
					// ColorConverter.
					CaptionColor = JsonConvert.DeserializeObject<Color>(reader.GetStringValue(), ColorConverter);
					break;
				case ImagePropertyName:
					// ReadInto and ReadOut bracket the nested object that WriteMetaData opens with
					// WriteStartObject, so the image reads only its own values.
					reader.ReadInto();
					Image.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case GroupCollapsedPropertyName:
					GroupCollapsed = reader.GetBoolValue();
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues()
		{
			base.CompleteApplyingMetaDataValues();
		}

		protected override void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
				string resourceGroupName, bool resetCachedValue)
		{
			base.InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName, resetCachedValue);
			// The image's resources sit one level below this item's group. For example, group
			// "Page1" and Name "Item1" give "Page1.Item1".
			Image.InitializeLocalizableValues(storage, resourceManagerName,
				StringUtilities.ConcatIfNotEmpty(new string[] { resourceGroupName, Name }, "."), resetCachedValue);
		}

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("caption", Caption, _defaultCaption);
			// The image config is serialized with ControlImageJsonConverter, the same converter
			// SetImage uses, so the initial config and later updates have one shape.
			writer.WriteValue("imageConfig", new ControlImageJsonConverter(), Image, null);
			writer.WriteValue("activeClass", ActiveClass, string.Empty);
			writer.WriteValue("canActivate", CanActivate, _defaultCanActivate);
			writer.WriteValue("captionColor", new ColorJsonConverter(), CaptionColor, _defaultCaptionColor);
			// Handler goes through RawStringJsonConverter, unlike the other string values written
			// here.
			writer.WriteValue("handler", new RawStringJsonConverter(), Handler, string.Empty);
			writer.WriteValue("hideDelay", HideDelay, 100);
			writer.WriteValue("hideOnClick", HideOnClick, _defaultHideOnClick);
			writer.WriteValue("groupCollapsed", GroupCollapsed, _defaultGroupCollapsed);
		}

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			// The colour is compared as serialized strings, because both the value and the default
			// pass through ColorConverter first.
			writer.WriteValue(GroupCollapsedPropertyName, GroupCollapsed, _defaultGroupCollapsed);
			writer.WriteValue(CaptionColorPropertyName, Json.Serialize(CaptionColor, ColorConverter),
				Json.Serialize(_defaultCaptionColor, ColorConverter));
			// The image is always written as a nested object, and it must be closed before any
			// later value is written.
			writer.WriteStartObject(ImagePropertyName);
			Image.WriteMetaData(writer);
			writer.WriteFinishObject();
		}
		
		public override void GetLocalizableValues(System.Collections.Generic.ICollection<LocalizableValue> values)
		{
			base.GetLocalizableValues(values);
			Image.GetLocalizableValues(values);
		}
		
		public override void LoadLocalizableValues()
		{
			base.LoadLocalizableValues();
			Image.LoadLocalizableValues();
		}

		public virtual void SetCaptionColor(string color)
		{
			const string format = "{0}.setCaptionColor('{1}');";
			// For ClientID "menu1" and color "#FF0000", the queued script is
			// "menu1.setCaptionColor('#FF0000');".
			AddScript(format, ClientID, color);
		}

		public void SetImage(ControlImage controlImage)
		{
			// Produces the same call as the Image property's ClientScriptFormat, with the image
			// serialized as it is in imageConfig.
			this.ScriptManager.AddScript(
				string.Format(
					"{0}.setImage({1});",
					this.ClientID,
					Json.Serialize(controlImage, new ControlImageJsonConverter())));
		}
	}
}
