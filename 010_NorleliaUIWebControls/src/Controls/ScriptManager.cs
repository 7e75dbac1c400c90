namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Configuration;
	using System.Text;
	using System.Web;
	using System.Web.UI;

	#endregion

	#region Class: ScriptManager

	/// <summary>
	/// The page's script manager control. It sits on the page under the ID "ScriptManager",
	/// collects the scripts, script includes and style blocks the controls register during a
	/// request and writes them into the page, or into the response of an AJAX request.
	/// </summary>
	public class ScriptManager : Control
	{
		#region Constants: Public

		/// <summary>
		/// Name of the application setting that holds the URL of the client core resources.
		/// </summary>
		public const string ClientCoreUrlSettingName = "ClientCoreUrl";

		/// <summary>
		/// ID the script manager has on the page.
		/// </summary>
		public const string DefaultId = "ScriptManager";

		#endregion

		#region Constants: Private

		private const string AjaxSuccessItemKey = "Norlelia.ScriptManager.AjaxSuccess";
		private const string AjaxErrorMessageItemKey = "Norlelia.ScriptManager.AjaxErrorMessage";
		private const string ExtraParametersResponseItemKey = "Norlelia.ScriptManager.ExtraParametersResponse";
		private const string ResourceHandlerUrl = "./norlelia.axd?s=res&";

		#endregion

		#region Fields: Private

		private static readonly Dictionary<string, object> _noContextItems = new Dictionary<string, object>();
		private readonly List<string> _scripts = new List<string>();
		private readonly List<string> _beforeClientInitScripts = new List<string>();
		private readonly List<string> _beforeClientInitByAjaxScripts = new List<string>();
		private readonly List<string> _scriptIncludes = new List<string>();
		private readonly Dictionary<string, string> _styleBlocks = new Dictionary<string, string>();
		private readonly Dictionary<string, string> _scriptBlocks = new Dictionary<string, string>();

		#endregion

		#region Constructors: Public

		public ScriptManager() {
			ID = DefaultId;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets a value indicating whether the current AJAX request succeeded.
		/// </summary>
		public static bool AjaxSuccess {
			get {
				object value = GetRequestItem(AjaxSuccessItemKey);
				return value == null || (bool)value;
			}
			set {
				SetRequestItem(AjaxSuccessItemKey, value);
			}
		}

		/// <summary>
		/// Gets or sets the error message of the current AJAX request.
		/// </summary>
		public static string AjaxErrorMessage {
			get {
				return (string)GetRequestItem(AjaxErrorMessageItemKey) ?? string.Empty;
			}
			set {
				SetRequestItem(AjaxErrorMessageItemKey, value);
			}
		}

		/// <summary>
		/// Gets the parameters sent back to the client with the response of the current AJAX request.
		/// </summary>
		public static ParameterCollection ExtraParametersResponse {
			get {
				var parameters = (ParameterCollection)GetRequestItem(ExtraParametersResponseItemKey);
				if (parameters == null) {
					parameters = new ParameterCollection();
					SetRequestItem(ExtraParametersResponseItemKey, parameters);
				}
				return parameters;
			}
		}

		/// <summary>
		/// Gets the URLs of the script includes registered for the current request, in order.
		/// </summary>
		public IList<string> ScriptIncludes {
			get {
				return _scriptIncludes.AsReadOnly();
			}
		}

		#endregion

		#region Methods: Private

		private static object GetRequestItem(string key) {
			HttpContext context = HttpContext.Current;
			if (context != null) {
				return context.Items[key];
			}
			lock (_noContextItems) {
				object value;
				return _noContextItems.TryGetValue(key, out value) ? value : null;
			}
		}

		private static void SetRequestItem(string key, object value) {
			HttpContext context = HttpContext.Current;
			if (context != null) {
				context.Items[key] = value;
				return;
			}
			lock (_noContextItems) {
				_noContextItems[key] = value;
			}
		}

		private static void AppendScripts(StringBuilder sb, IEnumerable<string> scripts) {
			foreach (string script in scripts) {
				sb.Append(script);
				if (!script.TrimEnd().EndsWith(";", StringComparison.Ordinal)) {
					sb.Append(';');
				}
				sb.AppendLine();
			}
		}

		#endregion

		#region Methods: Protected

		protected override void Render(HtmlTextWriter writer) {
			foreach (string css in _styleBlocks.Values) {
				writer.WriteLine("<style type=\"text/css\">" + css + "</style>");
			}
			foreach (string url in _scriptIncludes) {
				writer.WriteLine("<script type=\"text/javascript\" src=\"" +
					HttpUtility.HtmlAttributeEncode(url) + "\"></script>");
			}
			string script = GetScript();
			if (script.Length > 0) {
				writer.WriteLine("<script type=\"text/javascript\">");
				writer.Write(script);
				writer.WriteLine("</script>");
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the script manager of the page; null when the page has none.
		/// </summary>
		/// <param name="page">Page.</param>
		public static ScriptManager GetCurrent(System.Web.UI.Page page) {
			if (page == null) {
				return null;
			}
			return page.FindControl(DefaultId) as ScriptManager;
		}

		/// <summary>
		/// Returns the URL of the client core resources from the application settings;
		/// an empty string when it is not set.
		/// </summary>
		public static string GetClientCoreUrl() {
			return ConfigurationManager.AppSettings[ClientCoreUrlSettingName] ?? string.Empty;
		}

		/// <summary>
		/// Adds a script run on the client after the controls are created.
		/// </summary>
		/// <param name="script">Script.</param>
		public void AddScript(string script) {
			if (!string.IsNullOrEmpty(script)) {
				_scripts.Add(script);
			}
		}

		/// <summary>
		/// Adds a script built from a format string, run on the client after the controls are created.
		/// </summary>
		/// <param name="format">Format string of the script.</param>
		/// <param name="args">Format arguments.</param>
		public void AddScript(string format, params object[] args) {
			AddScript(args == null || args.Length == 0 ? format : string.Format(format, args));
		}

		/// <summary>
		/// Adds a script run on the client before the controls are created.
		/// </summary>
		/// <param name="script">Script.</param>
		public void RegisterBeforeClientInitScript(string script) {
			if (!string.IsNullOrEmpty(script)) {
				_beforeClientInitScripts.Add(script);
			}
		}

		/// <summary>
		/// Adds a script that an AJAX response runs before the scripts added by <see cref="AddScript(string)"/>.
		/// </summary>
		/// <param name="script">Script.</param>
		public void RegisterBeforeClientInitByAjaxScript(string script) {
			if (!string.IsNullOrEmpty(script)) {
				_beforeClientInitByAjaxScripts.Add(script);
			}
		}

		/// <summary>
		/// Registers a script block under a key; a second block with the same key replaces the first.
		/// </summary>
		/// <param name="key">Key of the block.</param>
		/// <param name="script">Script.</param>
		public void RegisterClientScriptBlock(string key, string script) {
			_scriptBlocks[key] = script;
		}

		/// <summary>
		/// Registers a style block under a key; a second block with the same key replaces the first.
		/// </summary>
		/// <param name="key">Key of the block.</param>
		/// <param name="css">Style sheet text.</param>
		public void RegisterClientStyleBlock(string key, string css) {
			_styleBlocks[key] = css;
		}

		/// <summary>
		/// Registers a script that the resource handler serves; each script is included once.
		/// </summary>
		/// <param name="type">Type of the control that needs the script.</param>
		/// <param name="resourceQuery">Query of the resource handler, such as "rm=Assembly&amp;r=name.js".</param>
		public void RegisterClientScriptIncludeInternal(Type type, string resourceQuery) {
			RegisterClientScriptIncludeInternal(resourceQuery);
		}

		/// <summary>
		/// Registers a script that the resource handler serves under a key (a page's code-behind names its includes
		/// so); each script is included once.
		/// </summary>
		/// <param name="key">Key of the include.</param>
		/// <param name="resourceQuery">Query of the resource handler.</param>
		public void RegisterClientScriptIncludeInternal(string key, string resourceQuery) {
			RegisterClientScriptIncludeInternal(resourceQuery);
		}

		/// <summary>
		/// Registers a script that the resource handler serves; each script is included once.
		/// </summary>
		/// <param name="resourceQuery">Query of the resource handler, such as "rm=Assembly&amp;r=name.js".</param>
		public void RegisterClientScriptIncludeInternal(string resourceQuery) {
			string url = ResourceHandlerUrl + resourceQuery;
			if (!_scriptIncludes.Contains(url)) {
				_scriptIncludes.Add(url);
			}
		}

		/// <summary>
		/// Returns the collected scripts in the order the client runs them: script blocks,
		/// scripts before the controls are created, then the other scripts.
		/// </summary>
		public string GetScript() {
			var sb = new StringBuilder();
			AppendScripts(sb, _scriptBlocks.Values);
			AppendScripts(sb, _beforeClientInitScripts);
			AppendScripts(sb, _beforeClientInitByAjaxScripts);
			AppendScripts(sb, _scripts);
			return sb.ToString();
		}

		#endregion
	}

	#endregion
}
