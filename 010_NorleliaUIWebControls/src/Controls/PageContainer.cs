/*
 * A layout control that hosts a page schema chosen by a GUID kept in view state, and fills itself
 * with that schema's controls during OnInit. The view mode and design flag decide where the schema
 * comes from: metadata, a design-session copy, or a compiled user control whose child controls are
 * moved into this container. A root container also raises Init on its page instance and on nested
 * containers, then publishes their unique IDs to the page. On unload, the page instance's process
 * writes its properties data. The GUID is saved to metadata and read back under a short property
 * key.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using Newtonsoft.Json.Linq;
	using System;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Process;
	using Norlelia.UI.WebControls.Utilities;
	using Page = Norlelia.UI.WebControls.Page;

	[DesignModeProperty(Name = "FitHeightByContent", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "Margins", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "AutoScroll", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "Caption", UsageType = DesignModeUsageType.Basic,
		ForeignPackageEditMode = ForeignPackageEditMode.SelfSchema)]
	[DesignModeProperty(Name = "Direction", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "Edges", UsageType = DesignModeUsageType.Advanced, Group = "Appearance")]
	[DesignModeProperty(Name = "HasSplitter", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "HasHeader", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "MaxCaptionWidth", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "Collapsed", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "IsCollapsible", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "SplitterSize", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "DisplayStyle", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "CaptionColor", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "CaptionPosition", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "Padding", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "HorizontalAlign", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "DefaultMargins", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "VerticalAlign", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "Image", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "StartNewAlignGroup", UsageType = DesignModeUsageType.DesignerInternal)]
	[DesignModeClass(DefProperty = "Name", UsageType = DesignModeUsageType.Advanced, DefCaptionPrefix = "")]
	[PageDesigner(typeof(PageSchemaBlankControlDesigner))]
	[DesignModeProperty(Name = "PageSchemaUId", UsageType = DesignModeUsageType.Advanced, Group = "Data",
		MetaPropertyName = "AV1", ValuesProvider = "PageSchemaManagerExceptedUIdValuesProvider")]
	public class PageContainer : ControlLayout, INamingContainer {

		#region Constants

		// Shared key for WriteMetaData, ApplyMetaDataValue and the AV1 design attribute; values
		// saved under a different name would no longer match the case in ApplyMetaDataValue.
		private const string PageSchemaUIdPropertyName = "AV1";

		#endregion

		#region Fields

		// Cache for the PageSchemaManager property, filled on first access.
		private PageSchemaManager _pageSchemaManager;

		#endregion

		#region Constructors

		public PageContainer() {}

		/// <summary>
		/// Копирующий конструктор контейнера страницы.
		/// </summary>
		/// <param name="source">Исходный контейнер страницы.</param>
		public PageContainer(PageContainer source) : base(source) {
			// Only the schema UId is copied here; PageSchema, PageInstance and IsRoot start unset
			// on the copy.
			PageSchemaUId = source.PageSchemaUId;
		}

		#endregion

		#region Properties

		public override string HelpContextId {
			get {
				// Falls back from the view state value to the schema's help id, then to
				// _defaultHelpContextId only when still null, so an empty string from the schema
				// is returned as is.
				string helpContextId = (string)ViewState["HelpContextId"];
				if (string.IsNullOrEmpty(helpContextId) && PageSchema != null) {
					helpContextId = PageSchema.HelpContextId;
				}
				return helpContextId ?? _defaultHelpContextId;
			}
		}

		public bool IsPageLoadCompleted {
			get {
				object isLoad = ViewState["IsPageLoadCompleted"];
				// An unset entry reads as false.
				return isLoad != null && (bool)isLoad;
			}
			set { ViewState["IsPageLoadCompleted"] = value; }
		}

		public bool IsRoot { get; set; }

		public Guid PageSchemaUId {
			get {
				object uid = ViewState["PageSchemaUId"];
				// An unset entry reads as Guid.Empty, which LoadUserControl treats as no schema to
				// load.
				return uid != null ? (Guid)uid : Guid.Empty;
			}
			set { ViewState["PageSchemaUId"] = value; }
		}

		public PageSchemaManager PageSchemaManager {
			get {
				// If the lookup is not a PageSchemaManager, the cast gives null and the lookup is
				// repeated on the next access.
				return _pageSchemaManager ?? (_pageSchemaManager = UserConnection.GetSchemaManager("PageSchemaManager")
							as PageSchemaManager);
			}
		}

		public PageSchema PageSchema { get; set; }

		public PageSchemaUserControl PageInstance { get; set; }

		#endregion

		#region Methods

		private void AddPageSchemaControls() {
			// Index 0 is read on every pass, so the loop ends only if each Add takes the control
			// out of PageSchema.Controls.
			while (PageSchema.Controls.Count > 0) {
				var control = PageSchema.Controls[0];
				var component = control as Component;
				if (component != null) {
					Items.Add(component);
				} else {
					Controls.Add(control);
				}
				// In design mode, every moved control is tagged with a designMode config item.
				if (IsDesignMode) {
					((Observable)(object)control).CustomConfig.Add(new ConfigItem("designMode", "true"));
				}
			}
		}

		private void OnUnload(object sender, EventArgs e) {
			if (PageInstance != null) {
				PageInstance.Process.WritePropertiesData();
			}
			Unload -= OnUnload;
		}

		private void LoadFromMetaData() {
			// The metadata instance is cloned, so changes made through this container do not reach
			// the manager's copy; any designed copy of the same schema is then removed from
			// session data.
			PageSchema = (PageSchema)PageSchemaManager.GetItemFromMetaData(PageSchemaUId, UserConnection).Instance.Clone();
			PageSchemaManager.RemoveDesignedItemFromSessionData(UserConnection, PageSchemaUId);
			AddPageSchemaControls();
		}

		private void LoadFromDesignItem() {
			// Preview uses the designed copy from the session when one exists and otherwise falls
			// back to metadata.
			PageSchema pageSchema = PageSchemaManager.FindDesignInstance(UserConnection, PageSchemaUId);
			if(pageSchema == null) {
				this.LoadFromMetaData();
				return;
			}
			PageSchema = (PageSchema)pageSchema.Clone();
			AddPageSchemaControls();
		}

		private void LoadFromAssembly() {
			// Compiled loading is only for runtime; designer controls load from metadata instead.
			if (IsDesignMode) {
				throw new InvalidOperationException("Метод LoadFromAssembly() не должен использоваться в дизайнере!");
			}
			PageSchema = PageSchemaManager.GetInstanceByUId(PageSchemaUId);
			var page = Page as Page;
			if (IsRoot) {
				page.UseProfile = PageSchema.UseProfile;
			}
			// A user control is created only to get its type, which the page then loads.
			var type = PageSchema.CreateUserControl().GetType();
			var control = page.LoadControl(type, null);
			if (control == null) {
				return;
			}
			// PageContainer is linked and Initialize runs before the children are moved;
			// InitializeEvents runs after they are in place.
			var pageInstance = control as PageSchemaUserControl;
			PageInstance = pageInstance;
			pageInstance.PageContainer = this;
			pageInstance.Initialize();
			while (control.Controls.Count > 0) {
				var controlInstance = control.Controls[0];
				var component = controlInstance as Component;
				if (component != null) {
					Items.Add(component);
				} else {
					Controls.Add(controlInstance);
				}
			}
			pageInstance.InitializeEvents();
			// The root raises Init on its own instance first, then depth-first on nested
			// containers; the root's ID goes last, e.g. nested A holding B gives [A, B, root].
			if (IsRoot) {
				PageInstance.ThrowEvent("Init");
				var arr = new JArray();
				ThrowInitToContainers(arr);
				arr.Add(new JValue(UniqueID));
				page.CustomData["pageContainers"] = Json.Serialize(arr);
			}
		}

		private void LoadUserControl() {
			// With no schema, nothing loads and the root-only page settings below are skipped.
			if (PageSchemaUId.Equals(Guid.Empty)) {
				return;
			}
			// At runtime, a control in design mode still loads from metadata; Design uses metadata
			// and Preview uses the session design item.
			switch ((Page as Page).ViewMode) {
				case PageViewMode.Runtime:
					if (IsDesignMode) {
						LoadFromMetaData();
					} else {
						LoadFromAssembly();
					}
					break;
				case PageViewMode.Design:
					LoadFromMetaData();
					break;
				case PageViewMode.Preview:
					LoadFromDesignItem();
					break;
			}
			// Only a root container on a full, non-AJAX request sets the page validation panel,
			// becomes the viewport and supplies a missing title.
			if (!Ext.IsAjaxRequest && IsRoot) {
				if (!string.IsNullOrEmpty(PageSchema.ValidationMessagePanel)) {
					(Page as Page).ValidationMessagePanel = PageSchema.ValidationMessagePanel;
				}
				IsViewPort = true;
				if (string.Equals(Page.Title, string.Empty)) {
					Page.Title = PageSchema.Caption;
				}
			}
		}

		// Collects the nearest PageContainer on each branch without descending into it; deeper
		// containers are reached through the recursion in ThrowInitToContainers.
		private static IEnumerable<PageContainer> FindPageContainers(System.Web.UI.ControlCollection controls) {
			var list = new List<PageContainer>(8);
			foreach (System.Web.UI.Control control in controls) {
				var pageControl = control as PageContainer;
				if (pageControl != null) {
					list.Add(pageControl);
				} else {
					if (control.HasControls()) {
						list.AddRange(FindPageContainers(control.Controls));
					}
				}
			}
			return list;
		}

		private void ThrowInitToContainers(JArray arrayList) {
			foreach (PageContainer container in FindPageContainers(Controls)) {
				// A container with no schema is skipped together with any containers nested inside
				// it.
				if (container.PageSchemaUId.IsEmpty()) {
					continue;
				}
				arrayList.Add(new JValue(container.UniqueID));
				container.PageInstance.ThrowEvent("Init");
				container.ThrowInitToContainers(arrayList);
			}
		}

		#endregion

		#region Methods: Protected

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			// The schema's controls join the tree during Init; the unload handler removes itself
			// after it runs.
			LoadUserControl();
			Unload += OnUnload;
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// Profile data is read on load only for AJAX-created containers on pages that use
			// profiles.
			if ((Page as Page).UseProfile && CreatedByAjax) {
				ReadProfileData();
			}
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case PageSchemaUIdPropertyName:
					PageSchemaUId = reader.GetGuidValue();
					break;
			}
		}

		/// <summary>
		/// Метод записывает конфигурацию, необходимую для первоначальной инициализации на клиенте.
		/// </summary>
		/// <param name="writer">Объект, отвечающий за сериализацию конфигурации в JSON формат.</param>
		public override void WriteInitialConfig(Utilities.Json.ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			// Adds nothing to the base configuration.
			base.WriteInitialConfig(writer, owner);
		}

		/// <summary>
		/// Возвращает копию PageContainer.
		/// </summary>
		/// <returns>Копия текущего PageContainer.</returns>
		public override object Clone() {
			return new PageContainer(this);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Guid.Empty is passed as the default value argument.
			writer.WriteValue(PageSchemaUIdPropertyName, PageSchemaUId, Guid.Empty);
		}

		#endregion
	}
}
