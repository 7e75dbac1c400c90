/*
 * Base ASP.NET Web Forms page that carries per-page state between browser and server, loads user
 * profile data and splits serialized view state across several hidden fields. CustomData is read
 * lazily from the customDataField value, gets an instance id in OnPreInit and OnInit, and is
 * written back in OnPreRender, either as the field value on a first request or, on a postback, as
 * a client script added only when the JSON changed. Scripts reach the client by reflection on a
 * control with ID ScriptManager, whose methods are looked up by name. Schema managers, connections
 * and the page schema are fetched lazily from Application and Session state and cached for the
 * life of the page object. Redirect sets a terminating flag that later suppresses postback event
 * handling and rendering.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core;
using Norlelia.Core.Configuration;
using Norlelia.Core.Entities;
using Norlelia.Core.Process;
using Norlelia.Core.Profiles;
using Norlelia.Reports;

namespace Norlelia.UI.WebControls
{
	#region Class: Page
	/// <summary>
	/// Специализированный класс страницы Norlelia.WebApp.
	/// </summary>
	public class Page: System.Web.UI.Page, IProfileSerializable
	{
		#region Constants: Private

		/// <summary>
		/// Максимальная длина строки ViewState по умолчанию.
		/// </summary>
		private const int DefMaxViewStateFieldLength = 4096;

		/// <summary>
		/// Максимальная длина строки ViewState.
		/// </summary>
		private static int _maxViewStateFieldLength = -1;

		/// <summary>
		/// Reads the MaxViewStateFieldLength app setting once and caches it in a static field
		/// shared by all pages, with -1 meaning not yet read. A missing or empty setting gives
		/// 4096, and a non-numeric value makes Convert.ToInt32 throw. The value is the chunk size
		/// used by SavePageStateToPersistenceMedium.
		/// </summary>
		private static int MaxViewStateFieldLength {
			get {
				if (_maxViewStateFieldLength == -1) {
					string s = ConfigurationManager.AppSettings["MaxViewStateFieldLength"];
					_maxViewStateFieldLength = String.IsNullOrEmpty(s) ? DefMaxViewStateFieldLength
						: Convert.ToInt32(s);
				}
				return _maxViewStateFieldLength;
			}
		}

		#endregion

		#region Fields: Private

		/// <summary>
		/// Признак завершения запроса к странице.
		/// </summary>
		private bool _isTerminating;

		/// <summary>
		/// Исходное значение объекта, сериализованного в JSON с кастомными данными страницы.
		/// </summary>
		private string _initialCustomData;

		/// <summary>
		/// Cached result of the lookup for the control with ID ScriptManager; while no such control
		/// is found it stays null, so the search repeats on each access.
		/// </summary>
		private Control _scriptManager;

		/// <summary>
		/// Менеджер скриптов.
		/// </summary>
		private Control ScriptManager => _scriptManager ?? (_scriptManager = Page.FindControl("ScriptManager"));

		#endregion

		public Page() {
		}

		#region Properties: Private

		/// <summary>
		/// Reads the SpellChecker entry from the appSettings section of the configuration held by
		/// the application-level AppConnection. When the entry is absent it returns the literal
		/// four-character text "null", not a null reference.
		/// </summary>
		protected string SpellChecker {
			get {
				var appConnection = (AppConnection)Application["AppConnection"];
				var appSettingsSection = ((AppSettingsSection)appConnection.AppSettings.RootConfiguration.GetSection("appSettings"));
				KeyValueConfigurationElement spellCheckerSetting = appSettingsSection.Settings["SpellChecker"];
				if (spellCheckerSetting == null) {
					return "null";
				}
				return spellCheckerSetting.Value;
			}
		}

		#region Field: CustomData

		private Dictionary<string, object> _customData;

		/// <summary>
		/// Получить произвольные, связанные со страницей данные.
		/// </summary>
		public Dictionary<string, object> CustomData {
			// Parsed once and cached. On a first request the text comes from the customDataField
			// control if the form holds one; on a postback it is read from the posted form and
			// HTML-decoded. Because OnPreInit reads this before OnInit adds that control, a first
			// request normally starts with an empty dictionary. The raw string is kept in
			// _initialCustomData so OnPreRender can tell whether anything changed.
			get {
				if (_customData != null) {
					return _customData;
				}
				string serializedCustomData = string.Empty;
				if (!IsPostBack && Form != null) {
					var customDataHidden = Form.FindControl("customDataField") as System.Web.UI.WebControls.HiddenField;
					if (customDataHidden != null) {
						serializedCustomData = customDataHidden.Value;
					}
				} else {
					serializedCustomData = Server.HtmlDecode(Request.Form["customDataField"]);
				}
				_initialCustomData = serializedCustomData;
				_customData = !String.IsNullOrEmpty(serializedCustomData) ? Json.Deserialize<Dictionary<string, object>>(serializedCustomData)
					: new Dictionary<string, object>();
				// tempData travels as a nested JSON string inside the outer JSON; here it becomes
				// a JObject for callers, and OnPreRender serializes it back to a string before the
				// dictionary is written out.
				if (_customData.ContainsKey("tempData")) {
					_customData["tempData"] = Json.Deserialize(_customData["tempData"].ToString()) as JObject;
				}
				return _customData;
			}
		}

		#endregion

		#region Field: UId

		private Guid _uid;

		/// <summary>
		/// Falls back to the page schema's UId and caches it. Guid.Empty counts as not cached, so
		/// an empty schema UId is looked up again on each call.
		/// </summary>
		public virtual Guid UId {
			get {
				if (!GuidUtilities.IsEmpty(_uid)) {
					return _uid;
				}
				return _uid = Schema.UId;
			}
		}

		#endregion

		#region Field: Caption

		private LocalizableString _caption;

		/// <summary>
		/// The setter merges the new value into the existing LocalizableString instead of replacing
		/// it, then copies the merged text to the page Title.
		/// </summary>
		public virtual LocalizableString Caption {
			get {
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				_caption = LocalizableString.Merge(_caption, value);
				Title = _caption.Value;
			}
		}

		#endregion

		#region Field: InstanceId

		/// <summary>
		/// Set in OnPreInit: a fresh Guid on a first request, otherwise the instanceId that came
		/// back from the client inside CustomData.
		/// </summary>
		public Guid InstanceId {
			get;
			private set;
		}

		#endregion

		#region Field: ProfileData

		private ProfileData _profileData;

		/// <summary>
		/// Loads the profile through InitializeProfile with a default key on first read when
		/// profiles are enabled; stays null when UseProfile is false and nothing was assigned.
		/// </summary>
		public ProfileData ProfileData {
			get {
				if (UseProfile && _profileData == null) {
					InitializeProfile(new ProfileKeyEventArgs());
				}
				return _profileData;
			}
			set {
				_profileData = value;
			}
		}

		#endregion

		#region Field: ProfileKey

		public string ProfileKey {
			get;
			set;
		}

		#endregion

		#region Field: UseProfile

		private bool _useProfile = true;

		public virtual bool UseProfile {
			get {
				return _useProfile;
			}
			set {
				_useProfile = value;
			}
		}

		#endregion

		#region Field: ViewMode

		private bool _isViewModeInitialized;

		private PageViewMode _viewMode;

		/// <summary>
		/// Режим отрисовки для страницы
		/// </summary>
		public PageViewMode ViewMode {
			// Parsed once from the viewMode request parameter as JSON; a missing parameter means
			// Runtime. A separate flag marks it as loaded because PageViewMode is a value type
			// with no null state.
			get {
				if (_isViewModeInitialized) {
					return _viewMode;
				}
				_viewMode = Request.Params["viewMode"] == null ? PageViewMode.Runtime
					: Json.Deserialize<PageViewMode>(Request.Params["viewMode"]);
				_isViewModeInitialized = true;
				return _viewMode;
			}
		}

		#endregion

		#region Field: ManagerProvider

		/// <summary>
		/// Cached from the AppManagerProvider application-state entry on first use; the direct cast
		/// throws if that entry holds another type.
		/// </summary>
		private ManagerProvider _managerProvider;

		/// <summary>
		/// Провайдер менеджеров.
		/// </summary>
		public ManagerProvider ManagerProvider
			=> _managerProvider ?? (_managerProvider = (ManagerProvider)Application["AppManagerProvider"]);

		#endregion

		#region Field: SchemaManagerProvider

		/// <summary>
		/// Taken from the current user's workspace, so it needs a UserConnection in session state.
		/// </summary>
		private SchemaManagerProvider _schemaManagerProvider;

		/// <summary>
		/// Провайдер менеджеров схем.
		/// </summary>
		public SchemaManagerProvider SchemaManagerProvider => _schemaManagerProvider
																?? (_schemaManagerProvider = UserConnection.Workspace.SchemaManagerProvider);

		#endregion

		#region Field: PageSchemaManager

		private PageSchemaManager _pageSchemaManager;

		/// <summary>
		/// Менеджер схем страниц.
		/// </summary>
		public PageSchemaManager PageSchemaManager => _pageSchemaManager
														?? (_pageSchemaManager
															= (PageSchemaManager)SchemaManagerProvider.GetManager("PageSchemaManager"));

		#endregion

		#region Field: EntitySchemaManager

		/// <summary>
		/// The flag caches even a null result, so GetManager is called at most once per page
		/// object; the system entity and process manager properties below follow the same pattern.
		/// </summary>
		private bool _isEntitySchemaManagerActualized;

		private EntitySchemaManager _entitySchemaManager;

		/// <summary>
		/// Менеджер схем таблиц.
		/// </summary>
		public EntitySchemaManager EntitySchemaManager {
			get {
				if (_isEntitySchemaManagerActualized) {
					return _entitySchemaManager;
				}
				_entitySchemaManager = (EntitySchemaManager)SchemaManagerProvider.GetManager("EntitySchemaManager");
				_isEntitySchemaManagerActualized = true;
				return _entitySchemaManager;
			}
		}
		#endregion

		#region Field: SystemEntitySchemaManager

		private bool _isSystemEntitySchemaManagerActualized;

		private SystemEntitySchemaManager _systemEntitySchemaManager;

		/// <summary>
		/// Менеджер схем системных таблиц.
		/// </summary>
		public SystemEntitySchemaManager SystemEntitySchemaManager {
			get {
				if (_isSystemEntitySchemaManagerActualized) {
					return _systemEntitySchemaManager;
				}
				_systemEntitySchemaManager
					= (SystemEntitySchemaManager)SchemaManagerProvider.GetManager("SystemEntitySchemaManager");
				_isSystemEntitySchemaManagerActualized = true;
				return _systemEntitySchemaManager;
			}
		}

		#endregion

		#region Field: ProcessSchemaManager

		private bool _isProcessSchemaManagerActualized;

		private ProcessSchemaManager _processSchemaManager;

		/// <summary>
		/// Менеджер схем бизнес-процессов.
		/// </summary>
		public ProcessSchemaManager ProcessSchemaManager {
			get {
				if (_isProcessSchemaManagerActualized) {
					return _processSchemaManager;
				}
				_processSchemaManager = (ProcessSchemaManager)SchemaManagerProvider.GetManager("ProcessSchemaManager");
				_isProcessSchemaManagerActualized = true;
				return _processSchemaManager;
			}
		}
		#endregion

		#region Field: UserConnection

		/// <summary>
		/// Read from session state with an as-cast, so it is null when the session holds no
		/// UserConnection; a null result is not cached, so session state is read again on the next
		/// access.
		/// </summary>
		private UserConnection _userConnection;

		public UserConnection UserConnection => _userConnection ?? (_userConnection = Session["UserConnection"] as UserConnection);

		#endregion

		#region Field: AppConnection

		private AppConnection _appConnection;

		/// <summary>
		/// Same lazy pattern as UserConnection, but read from application state.
		/// </summary>
		public AppConnection AppConnection => _appConnection ?? (_appConnection = Application["AppConnection"] as AppConnection);

		#endregion

		#region Field: SchemaName

		/// <summary>
		/// Название схемы страницы. Имя изменяется динамически при выборе объекта работы со страницей.
		/// </summary>
		public string SchemaName {
			get;
			set;
		}

		#endregion

		#region Filed: UserIsAuthenticated

		/// <summary>
		/// False both for anonymous requests and when no user principal is set.
		/// </summary>
		public bool UserIsAuthenticated => User != null && User.Identity.IsAuthenticated;

		#endregion

		#region Filed: IsUnload

		/// <summary>
		/// True on a postback whose posted event argument text contains WindowUnload.
		/// </summary>
		public bool IsUnload => IsPostBack && Request.Form[postEventArgumentID].Contains("WindowUnload");

		#endregion

		#region Filed: AjaxViewStateMode

		private string _ajaxViewStateMode;

		/// <summary>
		/// Reads the submitAjaxEventConfig form field, HTML-decodes it, converts the JSON to XML
		/// with Json.NET and takes the text of config/viewStateMode. For example,
		/// {"config":{"viewStateMode":"notload"}} yields "notload". An empty string, not null, is
		/// cached when any step finds nothing, so the parse runs once per page object.
		/// </summary>
		public string AjaxViewStateMode {
			get {
				if (_ajaxViewStateMode == null) {
					_ajaxViewStateMode = string.Empty;
					string serializedConfig = Page.Request.Form["submitAjaxEventConfig"];
					if (!string.IsNullOrEmpty(serializedConfig)) {
						serializedConfig = HttpUtility.HtmlDecode(serializedConfig);
						XmlNode ajaxDataConfig = JsonConvert.DeserializeXmlNode(serializedConfig);
						if (ajaxDataConfig != null) {
							XmlNode viewStateConfig = ajaxDataConfig.SelectSingleNode("config/viewStateMode");
							if (viewStateConfig != null) {
								_ajaxViewStateMode = viewStateConfig.InnerText;
							}
						}
					}
				}
				return _ajaxViewStateMode;
			}
		}

		#endregion

		#region Field: Schema

		private bool _isSchemaInitialized;

		private PageSchema _schema;

		/// <summary>
		/// Схема страницы.
		/// </summary>
		public virtual PageSchema Schema {
			// Looked up by SchemaName on first access and cached even when null, so changing
			// SchemaName afterwards does not change what is returned.
			get {
			    if (_isSchemaInitialized) {
			        return _schema;
			    }
				_schema = string.IsNullOrEmpty(SchemaName) ? null : PageSchemaManager.GetInstanceByName(SchemaName);
				_isSchemaInitialized = true;
				return _schema;
			}
		}

		#endregion

		#region Filed: ValidationMessagePanel

		/// <summary>
		/// Наименование панели сообщений об ошибках валидации.
		/// </summary>
		public virtual string ValidationMessagePanel {
			get;
			set;
		}

		#endregion

		#region Filed: TempUserContext

		private Collection<string> _tempUserContext;

		/// <summary>
		/// Коллекция имен сущностей, для которых требуется установить контекст выполнения.
		/// </summary>
		public Collection<string> TempUserContext {
			// Kept in ViewState so names added on one request survive postbacks; a new collection
			// is stored in ViewState at once so later additions are saved with it. OnPreRender
			// copies it into CustomData as a JSON array.
			get {
				_tempUserContext = _tempUserContext ?? (Collection<string>)ViewState["TempUserContext"];
				if (_tempUserContext == null) {
					_tempUserContext = new Collection<string>();
					ViewState["TempUserContext"] = _tempUserContext;
				}
				return _tempUserContext;
			}
		}

		#endregion

		#endregion

		#region Methods: Private

		/// <summary>
		/// Searches from the seed's naming container: the container itself, then each child by
		/// server ID or ClientID, descending through FindChildControlByClientId. With
		/// isTraverseSearch it climbs to the next naming container, passing the current one as
		/// branch so that subtree is not searched twice. The climb ends when a container has no
		/// NamingContainer, which the null guard turns into a null result.
		/// </summary>
		private static Control FindControlByClientId(Control seedControl, string clientId, bool isTraverseSearch, Control branch) {
			if (seedControl == null || string.IsNullOrEmpty(clientId)) {
				return null;
			}
			// A seed that is not a naming container is replaced by its own NamingContainer, which
			// may itself be the match.
			Control container = seedControl is INamingContainer ? seedControl : seedControl.NamingContainer;
			if (clientId.Equals(container.ClientID)) {
				return container;
			}
			Control targetControl = null;
			string branchId = branch != null ? branch.ClientID : string.Empty;
			foreach (Control childControl in container.Controls) {
				string id = childControl.ID ?? string.Empty;
				string childClientId = childControl.ClientID;
				if (clientId.Equals(id) || clientId.Equals(childClientId)) {
					targetControl = childControl;
				} else if (childControl.HasControls() && !branchId.Equals(childClientId)) {
					targetControl = FindChildControlByClientId(childControl, clientId);
				}
				if (targetControl != null) {
					break;
				}
			}
			if (isTraverseSearch && targetControl == null) {
				targetControl = FindControlByClientId(container.NamingContainer, clientId, true, container);
			}
			return targetControl;
		}

		/// <summary>
		/// Метод выполнения скрипта после AJAX запроса.
		/// </summary>
		/// <remarks>
		///	!!! Используется в отчетах.!!!
		///	Вызыватель умеет добавлять скрипты к странице, индуцированные вызовом AJAX.
		///	пример:
		/// page.AddScript("alert('ты попал в страницу')")
		/// </remarks>
		/// <param name="script"></param>
		private void AddScript(string methodName, string script) {
			// Finds a public method with a single string parameter by name on the ScriptManager
			// control via reflection, so any control type exposing that method can take the
			// script.
			MethodInfo method = ScriptManager.GetType().GetMethod(methodName, new Type[] { typeof(string) });
			method.Invoke(ScriptManager, new string[] { script });
		}

		#region Internal handlers

		/// <summary>
		/// Settles view state use and the instance id before controls are built. View state is
		/// switched off when the AJAX config asks for notload. On a first request a new Guid
		/// replaces any incoming id and CorePage is flagged; on a postback the id must come back in
		/// CustomData or an exception is thrown, and a malformed id makes new Guid throw.
		/// InitializePageSchemaControls then runs with InstanceId already set.
		/// </summary>
		protected override void OnPreInit(EventArgs e) {
			base.OnPreInit(e);
			EnableViewState = AjaxViewStateMode != "notload";
			string instanceIdString = CustomData.ContainsKey("instanceId") ? CustomData["instanceId"].ToString() : null;
			if (!IsPostBack) {
				CustomData.Add("CorePage", true);
				instanceIdString = Guid.NewGuid().ToString();
			}
			if (string.IsNullOrEmpty(instanceIdString)) {
				throw new InvalidObjectStateException(
					new LocalizableString("Norlelia.UI.WebControls", "Page.Exception.InstanceIdIsNullOrEmptyException"));
			}
			InstanceId = new Guid(instanceIdString);
			InitializePageSchemaControls();
		}

		/// <summary>
		/// Adds the customDataField hidden field on every request so OnPreRender can find it by ID.
		/// First requests also get a favicon link and the instanceId entry in CustomData. The two
		/// meta tags are inserted at header positions 0 and 1 so they come before anything else in
		/// the head, and first renders block form submission with an onsubmit handler returning
		/// false.
		/// </summary>
		protected override void OnInit(EventArgs e) {
			var customDataHidden = new System.Web.UI.WebControls.HiddenField() {
				ID = "customDataField"
			};
			Form.Controls.Add(customDataHidden);
			if (!IsPostBack) {
				var link = new HtmlLink();
				// At the site root ApplicationPath is "/", so it is dropped to avoid a double
				// slash: "/app" gives "/app/favicon.ico" and the root gives "/favicon.ico".
				string applicationPath = Request.ApplicationPath == "/" ? string.Empty : Request.ApplicationPath;
				link.Href = applicationPath + "/favicon.ico";
				// Browsers reported as IE get rel "shortcut icon", all others get "icon".
				string browserRel = Request.Browser.Browser == "IE" ? "shortcut icon" : "icon";
				link.Attributes["rel"] = browserRel;
				link.Attributes["type"] = "image/vnd.microsoft.icon";
				Page.Header.Controls.Add(link);
				CustomData.Add("instanceId", InstanceId.ToString());
			}
			var httpEquiv = new System.Web.UI.HtmlControls.HtmlMeta() {
				HttpEquiv = "X-UA-Compatible",
				Content = "IE=Edge"
			};
			Page.Header.Controls.AddAt(0, httpEquiv);
			var contentType = new System.Web.UI.HtmlControls.HtmlMeta() {
				HttpEquiv = "Content-Type",
				Content = "text/html; charset=utf-8"
			};
			Page.Header.Controls.AddAt(1, contentType);
			if (!IsPostBack) {
				Form.Attributes.Add("onsubmit", "return false");
			}
			base.OnInit(e);
		}

		/// <summary>
		/// Serializes CustomData back for the client after all handlers have run. TempUserContext
		/// is stored as a JSON string and tempData is turned back into a string, the reverse of
		/// what the CustomData getter does.
		/// </summary>
		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			var tempUserContextArray = new JArray();
			foreach (var tempUserContextValue in TempUserContext) {
				tempUserContextArray.Add(new JValue(tempUserContextValue));
			}
			CustomData["tempUserContext"] = Json.Serialize(tempUserContextArray);
			if (CustomData.ContainsKey("tempData")) {
				CustomData["tempData"] = Json.Serialize(CustomData["tempData"]);
			}
			string customData = Json.Serialize(CustomData, new DictionaryJsonConverter());
			var customDataHidden = (System.Web.UI.WebControls.HiddenField)Form.FindControl("customDataField");
			// On a first request the JSON simply becomes the hidden field's value; on a postback
			// the field is updated by a client script instead, and only when the JSON differs from
			// the text read at the start, so unchanged data adds no script.
			if (!IsPostBack) {
				customDataHidden.Value = customData;
				return;
			}
			if (!_initialCustomData.Equals(customData)) {
				// The ClientID and the data are both JSON-encoded so they appear as valid string
				// literals in the script.
				string serializedClientId = Json.Serialize(customDataHidden.ClientID);
				string serializedCustomData = Json.Serialize(customData);
				AddScript(string.Format("Ext.get({0}).dom.value = {1}", serializedClientId, serializedCustomData));
			}
		}

		/// <summary>
		/// On first requests the profile is loaded here, after controls are initialized; postbacks
		/// load it lazily through ProfileData.
		/// </summary>
		protected override void OnInitComplete(EventArgs e) {
			base.OnInitComplete(e);
			if (!IsPostBack) {
				InitializeProfile(new ProfileKeyEventArgs());
			}
		}

		protected override void RaisePostBackEvent(IPostBackEventHandler sourceControl, string eventArgument) {
			// _isTerminating is set by Redirect; after that, postback handlers are skipped.
			if (!_isTerminating) {
				base.RaisePostBackEvent(sourceControl, eventArgument);
			}
		}

		protected override void Render(HtmlTextWriter writer) {
			// Output is suppressed once Redirect has set _isTerminating.
			if (!_isTerminating) {
				base.Render(writer);
			}
		}

		/// <summary>
		/// Reverses SavePageStateToPersistenceMedium: when __VIEWSTATEFIELDCOUNT is posted, the
		/// chunks __VIEWSTATE0 through __VIEWSTATE(n-1) are joined in order and deserialized with
		/// the same LosFormatter settings (MAC enabled, ViewStateUserKey). Without the count field
		/// the standard single-field loading is used.
		/// </summary>
		protected override object LoadPageStateFromPersistenceMedium() {
			string viewStateFieldCountId = Request.Form["__VIEWSTATEFIELDCOUNT"];
			if (viewStateFieldCountId == null) {
				return base.LoadPageStateFromPersistenceMedium();
			}
			var formatter = new LosFormatter(true, ViewStateUserKey);
			int viewStateFieldCount = Convert.ToInt32(viewStateFieldCountId);
			var pageStateBuilder = new StringBuilder();
			for (var i = 0; i < viewStateFieldCount; i++) {
				string pageStateFieldValue = Request.Form["__VIEWSTATE" + i];
				// A missing chunk after the first throws; a missing first chunk just appends
				// nothing.
				if (pageStateFieldValue == null && i > 0) {
					throw new InvalidObjectStateException(
						new LocalizableString("Norlelia.UI.WebControls", "Page.Exception.InvalidViewSateLoadException"));
				}
				pageStateBuilder.Append(pageStateFieldValue);
			}
			object toReturn = formatter.Deserialize(pageStateBuilder.ToString());
			Type toReturnType = toReturn.GetType();
			if (toReturnType == typeof(Triplet)) {
				return toReturn;
			}
			// An empty-string state is returned as null; a Triplet or any other object is returned
			// unchanged.
			if (toReturnType == typeof(String) && ((String)toReturn).Length == 0) {
				return null;
			}
			return toReturn;
		}

		/// <summary>
		/// Serializes the state with LosFormatter and splits the text into chunks of
		/// MaxViewStateFieldLength characters, each in its own hidden field, plus one field holding
		/// the chunk count. For example, 10000 characters with the default 4096 gives 10000 / 4096
		/// = 2 with remainder 1808, so 3 fields of 4096, 4096 and 1808 characters.
		/// </summary>
		protected override void SavePageStateToPersistenceMedium(object viewState) {
			var formatter = new LosFormatter(true, ViewStateUserKey);
			var writer = new StringWriter();
			formatter.Serialize(writer, viewState);
			var builder = new StringBuilder(writer.ToString());
			int totalLength = builder.Length;
			int lengthMod = totalLength % MaxViewStateFieldLength;
			int numberOfStateFields = (totalLength / MaxViewStateFieldLength) + (lengthMod > 0 ? 1 : 0);
			RegisterHiddenField("__VIEWSTATEFIELDCOUNT", numberOfStateFields.ToString(CultureInfo.InvariantCulture));
			int counter = 0;
			// Each pass copies the first length characters and removes them from the builder, so
			// __VIEWSTATE0 holds the start of the text. An empty serialized state registers a
			// count of 0 and no chunk fields.
			while (totalLength > 0) {
				int length = totalLength > MaxViewStateFieldLength ? MaxViewStateFieldLength : totalLength;
				string tempViewStatefieldValue = builder.ToString().Substring(0, length);
				RegisterHiddenField("__VIEWSTATE" + counter, tempViewStatefieldValue);
				builder = builder.Remove(0, length);
				totalLength -= length;
				counter++;
			}
		}
		#endregion
		#endregion

		#region Methods: Protected

		#region Event type

		protected virtual void InitializeEmbeddedProcess() {
		}

		#endregion

		#region Event type: initialize, events subscribers

		/// <summary>
		/// Called at the end of OnPreInit, after InstanceId is set; empty here so that derived
		/// pages can override it.
		/// </summary>
		protected virtual void InitializePageSchemaControls() {
		}

		#endregion

		#endregion

		#region Method: Public

		#region Method: FindControlByClientId

		/// <summary>
		/// Starts with no branch, so the first naming container is searched in full.
		/// </summary>
		public static Control FindControlByClientId(Control control, string clientId, bool isTraverseSearch) {
			return FindControlByClientId(control, clientId, isTraverseSearch, null);
		}

		#endregion

		#region Method: FindChildControlByClientId

		/// <summary>
		/// Depth-first search matching either the server ID or the ClientID; returns the first
		/// match in child order, or null for a null control or an empty id.
		/// </summary>
		public static Control FindChildControlByClientId(Control control, string clientId) {
			if (control == null || string.IsNullOrEmpty(clientId)) {
				return null;
			}
			Control targetControl = null;
			foreach (Control childControl in control.Controls) {
				string id = childControl.ID ?? string.Empty;
				string childClientId = childControl.ClientID;
				if (clientId.Equals(id) || clientId.Equals(childClientId)) {
					targetControl = childControl;
				} else if (childControl.HasControls()) {
					targetControl = FindChildControlByClientId(childControl, clientId);
				}
				if (targetControl != null) {
					return targetControl;
				}
			}
			return null;
		}

		#endregion

		#region Obsolete

		/// <summary>
		/// Marked obsolete as an error, so any compiled call to it fails to build.
		/// </summary>
		[Obsolete("Метод больше не нужен и будет удален", true)]
		public virtual object GetSettingsValue(string code, Guid adminUnitId) {
			return SysSettings.GetValue(UserConnection, adminUnitId, code);
		}

		[Obsolete("Метод больше не нужен и будет удален", true)]
		public virtual object GetCurrentUserSettingsValue(string code) {
			return GetSettingsValue(code, UserConnection.CurrentUser.Id);
		}

		#endregion

		#region Implementation profile methods

		public virtual void WriteProfileData(DataWriter writer) {
		}

		/// <summary>
		/// Walks the reader's item names starting from the current one, resolving each as a client
		/// id with a traversing search from the page. Matching IProfileSerializable controls read
		/// their own nested section between ReadInto and ReadOut; other names are passed over by
		/// Read. The loop stops when Read returns a null or empty name.
		/// </summary>
		public virtual void ReadProfileData(DataReader reader) {
			string itemId = reader.CurrentName;
			while (!string.IsNullOrEmpty(itemId)) {
				Control control = FindControlByClientId(this, itemId, true, null);
				var profileSerializable = control as IProfileSerializable;
				if (profileSerializable != null) {
					reader.ReadInto();
					profileSerializable.ReadProfileData(reader);
					reader.ReadOut();
				}
				itemId = reader.Read();
			}
		}

		/// <summary>
		/// Does nothing when data is already loaded, unless forceInit is set. The profile UId is
		/// the page UId or, when that is empty, the id query parameter parsed as a Guid. The
		/// profile manager fills the data for the given key, and with forceInit a client script
		/// creates window.profileData with the same UId and key.
		/// </summary>
		public virtual void InitializeProfile(ProfileKeyEventArgs e, bool forceInit = false) {
			if (_profileData != null && !forceInit) {
				return;
			}
			if (UseProfile) {
				Guid uid = UId;
				var profileData = new ProfileData() {
					UId = uid.Equals(Guid.Empty) ? new Guid(Request.QueryString["id"]) : uid
				};
				ProfileKey = e.Key;
				ProfileManager profileManager = UserConnection.ProfileManager;
				profileManager.ApplyProfile(UserConnection, profileData, ProfileKey);
				ProfileData = profileData;
				if (forceInit) {//загружаем из базы данные профайла и отдаем клиенту для установки значений.
					AddScript(string.Format("window.profileData=new Norlelia.ProfileData('{0}','{1}')",
						ProfileData.UId, ProfileKey));
				}
			}
		}

		#endregion

		#region Method: ThrowEvent

		/// <summary>
		/// Finds the process instance by UId, delivers the message and parameters through a new
		/// executing context, processes the queued work and then writes the process properties,
		/// returning the process result. Returns null when no process is found.
		/// </summary>
		public object ThrowEvent(string processInstanceUId, string message, object parameters) {
			Process process = UserConnection.ProcessEngine.FindProcessByUId(processInstanceUId, true);
			if (process != null) {
				var processExecutingContext =
					new ProcessExecutingContext(UserConnection) {
						Process = process,
						ThrowEventArgs = parameters
					};
				process.ThrowEvent(processExecutingContext, message);
				process.ProcessQueue(processExecutingContext);
				process.WritePropertiesData();
				return processExecutingContext.Process.Result;
			}
			return null;
		}
		#endregion

		#region Method: ThrowProcessActivityDoneEvent

		/// <summary>
		/// Same as ThrowEvent; the instance id is passed through unchanged.
		/// </summary>
		public object ThrowProcessActivityDoneEvent(string processInstanceId, string message, object parameters) {
			return ThrowEvent(processInstanceId, message, parameters);
		}

		#endregion

		#region Method: Redirect

		/// <summary>
		/// Response.Redirect with endResponse false does not abort the thread; CompleteRequest
		/// skips the remaining pipeline stages, and _isTerminating stops this page's own postback
		/// handling and rendering. An empty or null url does nothing.
		/// </summary>
		public void Redirect(string url) {
			if (string.IsNullOrEmpty(url)) {
				return;
			}
			Page.Response.Redirect(url, false);
			Context.ApplicationInstance.CompleteRequest();
			_isTerminating = true;
		}

		#endregion

		#region Method: ApplyProfileDataValue

		/// <summary>
		/// Добавляет скрипт вызова метода сохранения данных в объекте данных профиля на стороне JS.
		/// </summary>
		/// <param name="itemId">Идентификатор элемента страницы.</param>
		/// <param name="key">Ключ данных.</param>
		/// <param name="data">Данные.</param>
		public void ApplyProfileDataValue(string itemId, string key, string data) {
			// itemId, key and data are inserted into the call text as given, with no quoting or
			// escaping, so each must already be a valid script expression, for example a quoted
			// string.
			if (!UseProfile) {
				// Если страница не использует профиль то ничего не делаем.
				return;
			}
			// Sеачм ScriptManager без указания явного типа.
			object controlObj = Page.FindControl("ScriptManager");
			// Получаем тип.
			Type controlType = controlObj.GetType();
			// Создаем массим параметров.
			object[] parameters = { string.Format("window.profileData.setData({0}, {1}, {2});", itemId, key, data) };
			// Ищем метод AddScript.
			MethodInfo addScriptMethod = controlType.GetMethod("AddScript", new [] { typeof(string) });
			// Вызываем метод AddScript у объекта ScriptManager с заранее подготовленными параметрами.
			addScriptMethod.Invoke(controlObj, parameters);
		}

		#endregion

		#region Method: GetProfileDataValue

		/// <summary>
		/// Метод получает значение данных профиля для указанного идентикатора элемента и ключа данных.
		/// </summary>
		/// <param name="itemId">Идентификатор элемента страницы.</param>
		/// <param name="key">Ключ данных.</param>
		/// <returns>Данные профиля для указанного идентикатора элемента.
		/// Если данных нет, метод возвращает null.</returns>
		public object GetProfileDataValue(string itemId, string key) {
			// Reading ProfileData may itself load the profile on first use. A missing item, a
			// missing key and a stored null value all return null.
			if (!UseProfile || ProfileData == null) {
				// Если страница не использует профиль или объекта данных нет, то ничего не делаем.
				return null;
			}
			ProfileDataItem dataItem = ProfileData[itemId];
			if (dataItem == null) {
				return null;
			}
			object value;
			if (!dataItem.Values.TryGetValue(key, out value)) {
				return null;
			}
			return value;
		}

		#endregion

		#region Method: AddScript

		/// <summary>
		/// Sends the script to the ScriptManager control's AddScript method via reflection.
		/// </summary>
		public void AddScript(string script) {
			AddScript(methodName: "AddScript", script: script);
		}

		#endregion

		#region Method: RegisterClientSpecialInitScript

		/// <summary>
		/// Routes the script to the ScriptManager's RegisterBeforeClientInitByAjaxScript method
		/// instead of AddScript.
		/// </summary>
		public void RegisterClientSpecialInitScript(string script) {
			AddScript(methodName: "RegisterBeforeClientInitByAjaxScript", script: script);
		}

		#endregion

		#region Method: Close

		/// <summary>
		/// Queues window.close() through AddScript, so the window closes only when the client runs
		/// the added scripts.
		/// </summary>
		public void Close() {
			AddScript("window.close();");
		}

		#endregion

		#endregion
	}
	#endregion
}
