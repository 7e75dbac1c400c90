namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using System.Web.UI;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: TabPanel

	/// <summary>
	/// A panel that shows its tabs one at a time.
	/// </summary>
	[InstanceOf(ClassName = "Ext.TabPanel")]
	public class TabPanel : Panel
	{
		#region Fields: Private

		private TabCollection _tabs;

		#endregion

		#region Constructors: Public

		public TabPanel() {
		}

		#endregion

		#region Constructors: Protected

		protected TabPanel(TabPanel source) : base(source) {
			ActiveTabIndex = source.ActiveTabIndex;
			AutoPostBack = source.AutoPostBack;
			DeferredRender = source.DeferredRender;
			foreach (Tab tab in source.Tabs) {
				Tabs.Add((Tab)tab.Clone());
			}
		}

		#endregion

		#region Properties: Public

		public override string XTypeName {
			get {
				return "tabpanel";
			}
		}

		/// <summary>
		/// Gets the tabs of the panel; each tab is a child control of the panel.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public TabCollection Tabs {
			get {
				if (_tabs == null) {
					_tabs = new TabCollection();
					_tabs.AfterItemAdd += tab => AfterItemAdd(tab);
					_tabs.AfterItemInsert += (index, tab) => AfterItemInsert(index, tab);
					_tabs.AfterItemRemove += tab => AfterItemRemove(tab);
				}
				return _tabs;
			}
		}

		/// <summary>
		/// Gets or sets the index of the tab shown.
		/// </summary>
		[DefaultValue(0)]
		public int ActiveTabIndex {
			get {
				object value = ViewState["ActiveTabIndex"];
				return value == null ? 0 : (int)value;
			}
			set {
				ViewState["ActiveTabIndex"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether changing the tab posts the page back.
		/// </summary>
		[DefaultValue(false)]
		public bool AutoPostBack {
			get {
				object value = ViewState["AutoPostBack"];
				return value != null && (bool)value;
			}
			set {
				ViewState["AutoPostBack"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the content of a tab is rendered only when the
		/// tab is shown.
		/// </summary>
		[DefaultValue(true)]
		public bool DeferredRender {
			get {
				object value = ViewState["DeferredRender"];
				return value == null || (bool)value;
			}
			set {
				ViewState["DeferredRender"] = value;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("activeTab", ActiveTabIndex, 0);
			writer.WriteValue("deferredRender", DeferredRender, true);
		}

		public override object Clone() {
			return new TabPanel(this);
		}

		#endregion
	}

	#endregion
}
