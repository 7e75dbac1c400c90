/*
 * ASP.NET user control that shows a page schema and passes page lifecycle events to an attached
 * Process. Connections and managers are read lazily from Session and Application state and then
 * kept in fields. Initialize calls the overridable SetSchemaName and then moves the children of a
 * clone of the schema's top-level control into this control. InitializeEvents wires up the
 * handlers, and ThrowEvent turns signals into process events that return the process Result.
 * GetParameterValue reads values from the query string or from session storage keyed by a
 * temporary context UId.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.Process;
using Norlelia.Core.Store;

namespace Norlelia.UI.WebControls
{

	public class PageSchemaUserControl : UserControl
	{
		#region Fields: Private

		private UserConnection _userConnection;
		private AppConnection _appConnection;
		private ManagerProvider _managerProvider;
		private SchemaManagerProvider _schemaManagerProvider;
		private PageSchemaManager _pageSchemaManager;
		private string _schemaName;
		private bool _isSchemaInitialized;
		private PageSchema _schema;
		#endregion

		#region Properties: Public

		public PageControl PageContainer { get; set; }

		public Process Process { get; set; }

		public UserConnection UserConnection {
			get {
				return _userConnection ?? (_userConnection = Session["UserConnection"] as UserConnection);
			}
		}

		public AppConnection AppConnection {
			get {
				return _appConnection ?? (_appConnection = Application["AppConnection"] as AppConnection);
			}
		}

		public ManagerProvider ManagerProvider {
			get {
				return _managerProvider ?? (_managerProvider = (ManagerProvider)Application["AppManagerProvider"]);
			}
		}

		public SchemaManagerProvider SchemaManagerProvider {
			get {
				return _schemaManagerProvider ?? (_schemaManagerProvider = UserConnection.Workspace.SchemaManagerProvider);
			}
		}

		public PageSchemaManager PageSchemaManager {
			get {
				return _pageSchemaManager 
						?? (_pageSchemaManager = (PageSchemaManager)SchemaManagerProvider.GetManager("PageSchemaManager"));
			}
		}

		public string SchemaName {
			get {
				return _schemaName;
			}
			set {
				_schemaName = value;
				_isSchemaInitialized = false;
			}
		}

		/// <summary>
		/// The lookup runs once per SchemaName, and a miss is remembered as well; setting
		/// SchemaName clears _isSchemaInitialized, so the next read looks up the new name.
		/// </summary>
		public virtual PageSchema Schema {
			get {
				if (_isSchemaInitialized) {
					return _schema;
				}
				_schema = string.IsNullOrEmpty(SchemaName) ? null : PageSchemaManager.FindInstanceByName(SchemaName);
				_isSchemaInitialized = true;
				return _schema;
			}
		}

		public System.Web.UI.Page AspPage {
			get {
				return Page;
			}
		}

		public System.Collections.ObjectModel.Collection<string> TempUserContext {
			get {
				return ((Norlelia.UI.WebControls.Page)AspPage).TempUserContext;
			}
		}
		#endregion

		#region Methods: Protected

		protected virtual void AfterSchemaInitialized() {
		}

		protected virtual void InitializePageSchemaControls() {
			SetSchemaName();
			if (Schema == null || Schema.Controls == null) {
				return;
			}
			// A fresh GUID suffix gives each instance its own ID even when one schema is placed
			// several times on a page.
			ID = Schema.Name + Guid.NewGuid().ToString();
			var topLevelControl = (PageControl) Schema.TopLevelControl.Clone();
			if (topLevelControl.Controls != null) {
				// The loop always takes Controls[0], so it ends only because adding a child to
				// this control removes it from the clone's collection.
				while (topLevelControl.Controls.Count > 0) {
					Controls.Add(topLevelControl.Controls[0]);
				}
			}
		}

		protected virtual void InitializeEmbeddedProcess() {
		}

		protected virtual void SubscribeOnControlEvents() {
			PageContainer.Load += PageLoad;
			AspPage.LoadComplete += PageLoadComplete;
			AspPage.Unload += AspPageUnload;
		}

		protected virtual void UnsubscribeOnControlEvents() {
			PageContainer.Load -= PageLoad;
			AspPage.LoadComplete -= PageLoadComplete;
		}

		protected void PageLoad(object sender, EventArgs e) {
			ThrowEvent("PageLoad");
		}

		protected virtual void PageLoadComplete(object sender, EventArgs e) {
		}

		/// <summary>
		/// Order matters: the signal is raised first, then the process property data is removed,
		/// and a false result throws before the temporary session entries are cleared.
		/// </summary>
		protected virtual void PageUnload(object sender, EventArgs e) {
			ThrowEvent("PageUnload");
			if (!UserConnection.ProcessEngine.RemoveProcessPropertiesData(Process.InstanceUId)) {
				throw new ItemNotFoundException(
						new LocalizableString("Norlelia.Core", "MetaItemCollection.Exception.ItemNotFoundBy.UId"),
						Process.InstanceUId);
			}
			RemoveTempUserContext();
		}

		/// <summary>
		/// Raises AspPageUnload to the process and then detaches the Load and LoadComplete
		/// handlers.
		/// </summary>
		protected virtual void AspPageUnload(object sender, EventArgs e) {
			ThrowEvent("AspPageUnload");
			UnsubscribeOnControlEvents();
		}

		/// <summary>
		/// Stores the arguments as a list in session data under a new GUID and returns that GUID as
		/// the key.
		/// </summary>
		protected string CopyParameters(params object[] parameters) {
			var tempUserContextUId = Guid.NewGuid().ToString();
			UserConnection.SessionData[tempUserContextUId] = new List<object>(parameters);
			return tempUserContextUId;
		}
		#endregion

		#region Methods: Public

		public virtual void SetSchemaName() {
		}

		public virtual void Initialize() {
			InitializePageSchemaControls();
		}

		public virtual void InitializeEvents() {
			SubscribeOnControlEvents();
		}

		/// <summary>
		/// With no Process attached nothing is raised and null is returned; otherwise the message
		/// is raised in a new executing context.
		/// </summary>
		public object ThrowEvent(string message) {
			if (Process != null) {
				var context = new ProcessExecutingContext(UserConnection) {Process = Process};
				Process.ThrowEvent(context, message);
				return Process.Result;
			}
			return null;
		}

		/// <summary>
		/// parameters must contain signalName, which names the signal; the whole dictionary goes
		/// along as ThrowEventArgs.
		/// </summary>
		public object ThrowEvent(object sender, Dictionary<string, object> parameters) {
			if (Process != null) {
				var context = new ProcessExecutingContext(UserConnection) {
					Process = Process,
					ThrowEventArgs = parameters
				};
				Process.ThrowEvent(context, parameters["signalName"].ToString());
				return Process.Result;
			}
			return null;
		}

		/// <summary>
		/// AspPage must be a Norlelia.UI.WebControls.Page, because TempUserContext is read through
		/// that cast.
		/// </summary>
		public virtual void RemoveTempUserContext() {
			foreach (var tempUserContextUId in TempUserContext) {
				UserConnection.SessionData.Remove(tempUserContextUId);
			}
		}

		/// <summary>
		/// Lookup order: the query-string value of name, then the dictionary under the
		/// tempUserContextUId query value in SessionData, then the one in SessionCache, which is
		/// tried only when SessionData has none. Example: with SessionData[K] = {"a": 1} and
		/// ?tempUserContextUId=K, "a" gives 1 and "b" gives null.
		/// </summary>
		public object GetParameterValue(string name) {
			object value = Request.QueryString[name];
			if (value != null) {
				return value;
			}

			var uId = Request.QueryString["tempUserContextUId"];
			if (string.IsNullOrEmpty(uId)) {
				return null;
			}

			Dictionary<string, object> parameters;
			parameters = UserConnection.SessionData.GetValue<Dictionary<string, object>>(uId);
			if (parameters != null) {
				parameters.TryGetValue(name, out value);
			} else {
				parameters = UserConnection.SessionCache.GetValue<Dictionary<string, object>>(uId);
				if (parameters != null) {
					parameters.TryGetValue(name, out value);
				}
			}

			return value;
		}
		#endregion
	}

}
