namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.ComponentModel;
	using System.Web.UI;
	using Norlelia.Core.Entities;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: TreeGrid

	/// <summary>
	/// A grid (or tree) that shows the rows of a data source of the page. When the data source
	/// loads rows, the grid sends the client the configs of the rows (icons, drag and drop tags,
	/// expanding) that <see cref="GetRowConfigHandler"/> gives.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.TreeGrid")]
	public class TreeGrid : TreeGridPanelBase
	{
		#region Delegate: OnGetRowConfig

		/// <summary>
		/// Returns the config of a row of the data source.
		/// </summary>
		public delegate DataSourceRowConfig OnGetRowConfig(Entity row);

		#endregion

		#region Fields: Private

		private DataSource _dataSource;
		private bool _isDataSourceInitialized;

		#endregion

		#region Constructors: Public

		public TreeGrid() {
		}

		#endregion

		#region Constructors: Protected

		protected TreeGrid(TreeGrid source) : base(source) {
			DataSourceId = source.DataSourceId;
			IsMultilineMode = source.IsMultilineMode;
			ImageList = source.ImageList;
			GetRowConfigHandler = source.GetRowConfigHandler;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the ID of the data source of the page whose rows the grid shows.
		/// </summary>
		[IDReferenceProperty(typeof(DataSource))]
		[DefaultValue("")]
		public virtual string DataSourceId {
			get {
				return (string)ViewState["DataSourceId"] ?? string.Empty;
			}
			set {
				ViewState["DataSourceId"] = value;
				_isDataSourceInitialized = false;
			}
		}

		/// <summary>
		/// Gets the data source named by <see cref="DataSourceId"/>; null when the page has none.
		/// </summary>
		[Browsable(false)]
		public DataSource DataSource {
			get {
				if (!_isDataSourceInitialized) {
					_dataSource = ControlUtilities.FindControl<DataSource>(this, DataSourceId, true);
					_isDataSourceInitialized = true;
				}
				return _dataSource;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the cells show their text on several lines.
		/// </summary>
		[DefaultValue(false)]
		public virtual bool IsMultilineMode {
			get {
				object value = ViewState["IsMultilineMode"];
				return value != null && (bool)value;
			}
			set {
				ViewState["IsMultilineMode"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the image list the row icons are taken from.
		/// </summary>
		[DefaultValue("")]
		public virtual string ImageList {
			get {
				return (string)ViewState["ImageList"] ?? string.Empty;
			}
			set {
				ViewState["ImageList"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the function that gives the config of a row; rows get no config without it.
		/// </summary>
		[Browsable(false)]
		public virtual OnGetRowConfig GetRowConfigHandler { get; set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Handles the loading of the rows of the data source: sends the client the configs of the
		/// loaded rows (nothing when there are none or no <see cref="GetRowConfigHandler"/>).
		/// </summary>
		public void DataLoaded(object sender, DataSourceEventArgs e) {
			var dataSource = (DataSource)sender;
			if (GetRowConfigHandler == null) {
				return;
			}
			var configs = new DataSourceRowConfigCollection();
			foreach (Entity row in dataSource.Rows) {
				DataSourceRowConfig config = GetRowConfigHandler(row);
				if (config != null) {
					configs.Add(config);
				}
			}
			if (configs.Count > 0) {
				AddScript("{0}.addConfigs({1});", ClientID, configs.ToJson());
			}
		}

		/// <summary>
		/// Makes the client grid recompute its scroll bars (after its rows or size changed).
		/// </summary>
		public void UpdateScroll() {
			AddScript("{0}.updateScroll();", ClientID);
		}

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("dataSource", new ToClientIdJsonConverter(), DataSourceId, string.Empty, ConfigOwner);
			writer.WriteValue("isMultilineMode", IsMultilineMode, false);
			writer.WriteValue("imageList", ImageList, string.Empty);
		}

		public override object Clone() {
			return new TreeGrid(this);
		}

		#endregion
	}

	#endregion
}
