namespace Norlelia.UI.WebControls
{
	#region Using
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Web;
	using System.Web.UI;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.Common;
	using System.Collections.ObjectModel;
	using Norlelia.Core;

	#endregion

	#region Class: StateManagedItem

	/// <summary>
	/// Represents methods and properties used to manage state across multiple Web requests for
	/// control's items that are contained within a control, but are not classes of the System.Web.UI.Control class.
	/// </summary>
	[DesignModeGroup(Name = "General")]
	public abstract class StateManagedItem: IStateManagedItem, IStateManager, IPageSchemaControlInstance, IMetaDataSerializable
	{
		#region Fields: Private

		private StateBag _viewstate;
		private static readonly object _eventDataBinding = new object();
		private EventHandlerList _events;
		private AppConnection _appConnection;
		private Control _owner;
		private bool _isTrackingViewState;
		/// <summary>
		/// This list is static and shared. Changing it affects every instance that does not
		/// override CaptionDependences.
		/// </summary>
		private static readonly System.Collections.ObjectModel.Collection<string> _captionDependences =
			new System.Collections.ObjectModel.Collection<string> {
			"Name"
		};

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Gets a dictionary of state information that allows you to save and restore the view state of a server control,
		/// one of its control items, or a structure that contains System.Web.UI.Control objects and their associated
		/// method parameter values across multiple requests for the same page.
		/// </summary>
		protected StateBag ViewState
		{
			get
			{
				// The bag is created on first access with tracking already on, so values set
				// afterwards are marked dirty and saved.
				if (_viewstate == null)
				{
					_viewstate = new StateBag();
					TrackViewState();
				}
				return _viewstate;
			}
			set
			{
				_viewstate = value;
			}
		}

		/// <summary>
		/// Gets a list of event handler delegates for the control. This property is read-only.
		/// </summary>
		protected EventHandlerList Events
		{
			get
			{
				return _events ?? (_events = new EventHandlerList());
			}
		}

		/// <summary>
		/// Returns or sets indicating whether the view state is being loaded in the process of loading controls.
		/// </summary>
		protected bool IsLoadingViewState
		{
			get; set;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the application connection object for the current application.
		/// </summary>
		public virtual AppConnection AppConnection
		{
			get
			{
				if (_appConnection == null)
				{
					// This needs an Owner with a Page. A found connection is kept, while a null
					// result is looked up again on the next access.
					_appConnection = Owner.Page.Application["AppConnection"] as AppConnection;
				}
				return _appConnection;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the item has a visual representation.
		/// </summary>
		public virtual bool IsVisibleControl {
			get {
				return false;
			}
		}

		Control IStateManagedItem.Owner {
			get {
				return Owner;
			}
			set {
				Owner = value;
			}
		}

		#endregion


		#region Properties: Public

		/// <summary>
		/// Returns the page object for the owner item, which serves as a unique identifier for a page object.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Web.UI.Control Owner
		{
			get
			{
				// When no owner was assigned, the current page handler is used. Outside a page
				// request the owner stays null.
				if ((_owner == null) && (HttpContext.Current != null) && (HttpContext.Current.CurrentHandler is Page))
				{
					_owner = (Page)HttpContext.Current.CurrentHandler;
				}
				return _owner;
			}

			internal set
			{
				_owner = value;
			}
		}

		/// <summary>
		/// Gets the default state.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Does this object currently represent it's default state.")]
		public virtual bool IsDefault
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the state of the item is being tracked.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsTrackingViewState {
			get {
				return _isTrackingViewState;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the state of the item is being tracked.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		bool IStateManager.IsTrackingViewState {
			get {
				return IsTrackingViewState;
			}
		}

		/// <summary>
		/// Gets the control that is responsible for data binding and that
		/// the item belongs to.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Control BindingContainer {
			get {
				// Owner must be set. The result is the binding container of the owner's naming
				// container, or null when the owner has none.
				Control bindingContainer = Owner.NamingContainer;
				if (bindingContainer != null) {
					bindingContainer = bindingContainer.BindingContainer;
				}
				return bindingContainer;
			}
		}

		public virtual System.Collections.ObjectModel.Collection<string> CaptionDependences
		{
			get
			{
				return _captionDependences;
			}
		}

		#endregion

		#region Events: Public

		/// <summary>
		/// Occurs to connect data for an item to its data source.
		/// </summary>
		public event EventHandler DataBinding {
			add {
				Events.AddHandler(_eventDataBinding, value);
			}
			remove {
				Events.RemoveHandler(_eventDataBinding, value);
			}
		}

		/// <summary>
		/// Raises the <see cref="DataBinding"/> event that connects data for an item to its data source.
		/// </summary>
		/// <param name="e"><see cref="EventArgs"/> object with data.</param>
		protected virtual void OnDataBinding(EventArgs e) {
			EventHandler dataBindingHandler = Events[_eventDataBinding] as EventHandler;
			if (dataBindingHandler != null) {
				dataBindingHandler(this, e);
			}
		}

		#endregion
		
		#region Methods: Protected

		/// <summary>
		/// Reads next metadata using the specified reader.
		/// </summary>
		/// <param name="reader">Data reader.</param>
		protected virtual void ApplyMetaDataValue(DataReader reader) {
		}

		/// <summary>
		/// Completes applying the metadata after reading of data has completed.
		/// </summary>
		protected virtual void CompleteApplyingMetaDataValues() {
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Writes information about the current view state items in the resulting XML code.
		/// </summary>
		/// <param name="writer">XML code output stream.</param>
		public virtual void WriteMetaData(DataWriter writer) {
		}

		/// <summary>
		/// Reads the metadata and applies its values to the object.
		/// </summary>
		/// <param name="reader">Stream for reading data from a view state stream or an XML document.</param>
		public virtual void ReadMetaData(DataReader reader) {
			// Reading stops when the reader reports an empty current name. The loop advances the
			// reader after each applied value.
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				ApplyMetaDataValue(reader);
				reader.Read();
			}
			CompleteApplyingMetaDataValues();
		}

		public virtual IPageSchemaControlInstance AddChildControl(PageControl control, Page page) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Restores view state (which was previously saved with the SaveViewState() method)
		/// to the item members.
		/// </summary>
		/// <param name="state">The System.Object that contains the view state information to restore.</param>
		public virtual void LoadViewState(object state) {
			IsLoadingViewState = true;
			object[] itemState = state as object[];
			// An object[] is the pair array written by SaveViewState. Any other value is passed to
			// the bag as plain base state.
			if (itemState != null) {
				foreach (Pair pair in itemState) {
					switch ((string)pair.First) {
						// Pairs with any other key are ignored.
						case "base": {
								((IStateManager)ViewState).LoadViewState(pair.Second);
								break;
							}
						case "vsMembers": {
								ViewStateProcessor.LoadViewState(this, pair.Second);
								break;
							}
					}
				}
			}
			else {
				((IStateManager)ViewState).LoadViewState(state);
			}
			IsLoadingViewState = false;
		}

		/// <summary>
		/// Saves changes to the item view state.
		/// </summary>
		/// <returns>Changed view state item.</returns>
		public virtual object SaveViewState() {
			// Only non-null parts are stored, tagged "base" and "vsMembers", and LoadViewState
			// matches these exact strings. When neither part has data, null is returned, so
			// nothing is persisted.
			List<Pair> pairList = new List<Pair>();
			object baseState = ((IStateManager)ViewState).SaveViewState();
			if (baseState != null) {
				pairList.Add(new Pair("base", baseState));
			}
			object propertiesState = ViewStateProcessor.SaveViewState(this);
			if (propertiesState != null) {
				pairList.Add(new Pair("vsMembers", propertiesState));
			}
			if (pairList.Count != 0) {
				return pairList.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Enables change tracking for the view state of the item.
		/// </summary>
		public virtual void TrackViewState() {
			// The flag is set before ViewState is touched. On first access the getter calls back
			// into this method, finds the bag already assigned, and the recursion stops after one
			// level.
			_isTrackingViewState = true;
			((IStateManager)ViewState).TrackViewState();
		}

		void IStateManager.LoadViewState(object state) {
			LoadViewState(state);
		}

		object IStateManager.SaveViewState() {
			return SaveViewState();
		}

		void IStateManager.TrackViewState() {
			TrackViewState();
		}


		public void SetDirty() {
			// Every entry in the bag is marked dirty, so the whole state is saved, not only values
			// changed since tracking began.
			ViewState.SetDirty(true);
		}

		/// <summary>
		/// Causes the item to bind to its data source.
		/// </summary>
		public virtual void DataBind() {
			OnDataBinding(EventArgs.Empty);
		}
		#endregion
	}
	#endregion
}
