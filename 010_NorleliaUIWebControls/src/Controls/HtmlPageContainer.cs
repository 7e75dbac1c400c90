/*
 * Defines a layout control that hosts an external page by URL with configurable edges, plus a
 * diagram subclass that changes only its client type names. Edges and SourceUrl are kept in view
 * state and fall back to empty-string defaults, while AjaxEvents is created on first access and
 * bound to this control as its owner. ApplyMetaDataValue reads back the same three keys that
 * WriteMetaData writes, so the two methods must stay in step. Cloning goes through the copy
 * constructor.
 */
namespace Norlelia.UI.WebControls.Controls {
	#region Using Directives

	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;

	#endregion

	#region Class: HtmlPageContainer

	/// <summary>
	/// Элемент управления - контейнер страницы сторонней библиотеки. Позволяет динамически подключать скрипты сторонних библиотек для взаимной интеграции. 
	/// </summary>
	[DesignModeProperty(Name = "Edges", Position = 4, UsageType = DesignModeUsageType.Server, 
	ClientScriptFormat = "{0}.setEdges({1});", Group = "Appearance", FormatType = DesignModePropertyScriptFormatType.ExtJson, Editor = "xtype=frameedit")]
	[PageDesigner(typeof(PageSchemaBlankControlDesigner))]
	[InstanceOf(ClassName = "Norlelia.HtmlPageContainer")]
	[DesignModeClass(DefProperty = "Name", UsageType = DesignModeUsageType.ClientLoad)]
	[DesignModeProperty(Name = "Caption", Group = "Appearance", Position = 2, UsageType = DesignModeUsageType.ServerAndClient, ForeignPackageEditMode = ForeignPackageEditMode.All)]
	[DesignModeProperty(Name = "Height", Position = 3, UsageType = DesignModeUsageType.Server, Group = "Layout", DefValue = "50")]
	[DesignModeProperty(Name = "Width", Position = 2, UsageType = DesignModeUsageType.Server, Group = "Layout", DefValue = "400")]
	[DesignModeProperty(Name = "Margins", UsageType = DesignModeUsageType.ServerAndClient)]
	[DesignModeProperty(Name = "Hidden", Position = 5, UsageType = DesignModeUsageType.ClientLoad)]
	[DesignModeProperty(Name = "SourceUrl", Group = "Data", UsageType = DesignModeUsageType.Server, 
	ClientScriptFormat = "{0}.setSource({1});", FormatType = DesignModePropertyScriptFormatType.ExtJson)]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.ServerAndClient, MetaPropertyName = AjaxEventsPropertyName)]
	public class HtmlPageContainer : LayoutControl {
		#region Constants:

		/// <summary>
		/// Metadata keys shared by WriteMetaData and ApplyMetaDataValue; changing one breaks
		/// reading of previously saved metadata.
		/// </summary>
		private const string AjaxEventsPropertyName = "GM1";
		private const string EdgesPropertyName = "GM2";
		private const string SourceUrlPropertyName = "GM3";

		#endregion

		#region Fields: Private

		private HtmlPageContainerAjaxEvents _ajaxEvents;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultEdges = String.Empty;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultSourceUrl = String.Empty;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Width 400 and height 50 match the DefValue entries in the Width and Height design-mode
		/// attributes.
		/// </summary>
		public HtmlPageContainer() {
			_defaultWidth = new Unit(400);
			_defaultHeight = new Unit(50);
		}

		public HtmlPageContainer(HtmlPageContainer source) : base(source) {
			_defaultWidth = new Unit(400);
			_defaultHeight = new Unit(50);
			// Only values that differ from the empty default are copied, which leaves this copy's
			// view state without entries for unset properties.
			if (source.Edges != _defaultEdges) {
				Edges = source.Edges;
			}
			if (source.SourceUrl != _defaultSourceUrl) {
				SourceUrl = source.SourceUrl;
			}
			// The events object is deep-copied through its copy constructor, so the clone does not
			// share it with the source; the private setter then rebinds it to this control.
			if (source._ajaxEvents != null) {
				AjaxEvents = new HtmlPageContainerAjaxEvents(source._ajaxEvents);
			}
		}

		#endregion

		#region Properties: Public

		public override string XTypeName {
			get {
				return "htmlpagecontainer";
			}
		}

		public string Edges {
			get {
				// A null view-state entry means the value was never set, so the empty default is
				// returned.
				return (string)ViewState["Edges"] ?? _defaultEdges;
			}
			set {
				ViewState["Edges"] = value;
			}
		}

		[AjaxEventUpdate(GenerateMode = AutoGeneratingScript.WithSet)]
		[DefaultValue("")]
		public string SourceUrl {
			get {
				object objvalue = ViewState["SourceUrl"];
				if (objvalue != null) {
					return (string)objvalue;
				}
				return _defaultSourceUrl;
			}
			set {
				ViewState["SourceUrl"] = value;
			}
		}

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public HtmlPageContainerAjaxEvents AjaxEvents {
			get {
				// Lazy creation means this getter never returns null. If view-state tracking has
				// already started, the new object starts tracking too, so later changes to it are
				// saved.
				if (_ajaxEvents == null) {
					_ajaxEvents = new HtmlPageContainerAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			private set {
				_ajaxEvents = value;
				// The copied events object still points at its source control, so ParentControl
				// and the owners are reset to this control.
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class handles its own keys first; unknown names fall through the switch
			// untouched.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case EdgesPropertyName:
					Edges = reader.GetStringValue();
					break;
				case SourceUrlPropertyName:
					SourceUrl = reader.GetStringValue();
					break;
				case AjaxEventsPropertyName:
					// The events are stored as a nested object, so the reader steps into it before
					// AjaxEvents reads its contents and steps back out afterwards.
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("edges", Edges, _defaultEdges);
			writer.WriteValue("sourceUrl", SourceUrl, _defaultSourceUrl);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(EdgesPropertyName, Edges, _defaultEdges);
			writer.WriteValue(SourceUrlPropertyName, SourceUrl, _defaultSourceUrl);
			// Reading AjaxEvents here goes through the lazy getter, which creates the object if
			// needed, so this branch is taken every time and the nested object is written.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		public override object Clone() {
			return new HtmlPageContainer(this);
		}

		#endregion
	}

	#endregion

	#region Class: DiagramContainer

	/// <summary>
	/// Inherits all behavior and the 400 by 50 default size; only the client class name and
	/// XTypeName differ.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.DiagramContainer")]
	public class DiagramContainer : HtmlPageContainer {
		#region Constructors: Public

		public DiagramContainer() {}

		#endregion

		#region Properties: Public

		public override string XTypeName {
			get {
				return "diagramcontainer";
			}
		}

		#endregion
	}
	#endregion
}
