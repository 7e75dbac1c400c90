/*
 * Supplies the Nui tests' shared fixtures. Database helpers create and delete packages and schema
 * rows. A setter installs HttpContext.Current with a real in-process session, for code that reads
 * the session itself. A set of HttpContextBase fakes serves handlers that take a context directly.
 * TestHttpContext owns one TestRequest, one TestResponse and one TestSession. Tests fill the
 * request's headers and query through it and read back the written text and status. Every helper
 * works on the same system user connection from TestApp.
 */
namespace Norlelia.Tests.Nui
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.IO;
	using System.Text;
	using System.Web;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Process;

	/// <summary>
	/// The Nui tests' helpers over the tests' start (<see cref="TestApp"/>, the program's own): the HTTP context a handler
	/// sees, with the system user connection the start creates in the session.
	/// </summary>
	internal static class NuiApp
	{
		/// <summary>
		/// Every helper and every test service subclass reads this one property, so all of them
		/// work on the same connection.
		/// </summary>
		public static UserConnection UserConnection => TestApp.UserConnection;

		/// <summary>
		/// Saves a new user task schema in a new package of the workspace, as the designer does.
		/// </summary>
		public static ProcessUserTaskSchema SaveUserTaskSchema(string name) {
			ProcessUserTaskSchemaManager manager = UserConnection.ProcessUserTaskSchemaManager;
			// The package goes into the current workspace. Its name, the schema name plus
			// "Package", is what RemoveUserTaskSchema later deletes it by.
			Guid packageUId = Guid.NewGuid();
			new Insert(UserConnection).Into("SysPackage").Set("Id", Column.Parameter(Guid.NewGuid()))
				.Set("UId", Column.Parameter(packageUId)).Set("Name", Column.Parameter(name + "Package"))
				.Set("SysWorkspaceId", Column.Parameter(UserConnection.AppConnection.WorkspaceId))
				.Execute();
			var schema = new ProcessUserTaskSchema(manager) { UId = Guid.NewGuid(), Id = Guid.NewGuid(), Name = name };
			var item = (ISchemaManagerItem<ProcessUserTaskSchema>)manager.CreateSchema(name, null, UserConnection,
				schema.UId, false);
			item.Instance = schema;
			schema.ManagerItem = item;
			item.PackageUId = packageUId;
			// A failed save throws instead of returning, so a caller never gets back a schema that
			// was not stored.
			if (!manager.SaveSchema(item, UserConnection, false, false)) {
				throw new InvalidOperationException("User task schema " + name + " is not saved");
			}
			// The manager's items are cleared after the save, as the tests do after their own
			// saves.
			manager.ClearItems(null, EventArgs.Empty);
			return schema;
		}

		/// <summary>
		/// Inserts a SysPackage row in the current workspace with a new Id and UId and returns the
		/// UId, which RemoveSchema later deletes it by.
		/// </summary>
		public static Guid CreatePackage(string name) {
			Guid packageUId = Guid.NewGuid();
			new Insert(UserConnection).Into("SysPackage").Set("Id", Column.Parameter(Guid.NewGuid()))
				.Set("UId", Column.Parameter(packageUId)).Set("Name", Column.Parameter(name))
				.Set("SysWorkspaceId", Column.Parameter(UserConnection.AppConnection.WorkspaceId)).Execute();
			return packageUId;
		}

		/// <summary>
		/// Deletes the schema row and then the package; neither delete checks that a row existed.
		/// </summary>
		public static void RemoveSchema(Guid schemaUId, Guid packageUId) {
			new Delete(UserConnection).From("SysSchema").Where("UId").IsEqual(Column.Parameter(schemaUId)).Execute();
			new Delete(UserConnection).From("SysPackage").Where("UId").IsEqual(Column.Parameter(packageUId)).Execute();
		}

		public static void RemoveUserTaskSchema(ProcessUserTaskSchema schema) {
			new Delete(UserConnection).From("SysSchema").Where("UId").IsEqual(Column.Parameter(schema.UId)).Execute();
			// The package is found by name, because SaveUserTaskSchema does not return its UId.
			new Delete(UserConnection).From("SysPackage").Where("Name").IsEqual(Column.Parameter(schema.Name + "Package"))
				.Execute();
			UserConnection.ProcessUserTaskSchemaManager.ClearItems(null, EventArgs.Empty);
		}

		/// <summary>
		/// Makes the current request one whose session holds the system user connection, as a logged-in request's
		/// session holds the user's (for the classes that read HttpContext.Current.Session themselves).
		/// </summary>
		public static void SetCurrentRequest() {
			// A bare request on a local URL, with an in-memory writer behind the response.
			var context = new HttpContext(new HttpRequest(string.Empty, "http://127.0.0.1:8080/", string.Empty),
				new HttpResponse(new StringWriter()));
			// An in-process session with a new id, a timeout of 20, marked as new and not
			// read-only.
			var session = new System.Web.SessionState.HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
				new System.Web.SessionState.SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
				HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false);
			// The session is attached to the context before the user connection is stored in it.
			System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(context, session);
			context.Session["UserConnection"] = UserConnection;
			HttpContext.Current = context;
		}

		/// <summary>
		/// With withUser false, the session has no UserConnection entry, as the refused-request
		/// test needs.
		/// </summary>
		public static TestHttpContext CreateContext(string url, byte[] body, bool withUser = true) {
			return new TestHttpContext(new Uri("http://127.0.0.1:8080" + url), body,
				withUser ? UserConnection : null);
		}
	}

	internal class TestHttpContext : HttpContextBase
	{
		private readonly TestRequest _request;
		private readonly TestResponse _response = new TestResponse();
		private readonly TestSession _session = new TestSession();

		public TestHttpContext(Uri url, byte[] body, UserConnection userConnection) {
			_request = new TestRequest(url, body);
			// When the connection is null, the key is never added, and TestSession then reads it
			// as null.
			if (userConnection != null) {
				_session["UserConnection"] = userConnection;
			}
		}

		public override HttpRequestBase Request => _request;
		public override HttpResponseBase Response => _response;
		public override HttpSessionStateBase Session => _session;
		public NameValueCollection RequestHeaders => _request.Headers;
		public NameValueCollection RequestQuery => _request.QueryString;
		public string ResponseText => _response.Text.ToString();
		public int ResponseStatus => _response.StatusCode;
	}

	internal class TestRequest : HttpRequestBase
	{
		private readonly Uri _url;
		private readonly Stream _body;
		private readonly NameValueCollection _headers = new NameValueCollection();
		private readonly NameValueCollection _query = new NameValueCollection();
		private readonly NameValueCollection _form = new NameValueCollection();

		public TestRequest(Uri url, byte[] body) {
			_url = url;
			// A null body becomes an empty stream, so a handler can always read InputStream.
			_body = new MemoryStream(body ?? new byte[0]);
		}

		public override Uri Url => _url;
		public override string Path => _url.AbsolutePath;
		/// <summary>
		/// Every fake request reports POST, whatever its path.
		/// </summary>
		public override string HttpMethod => "POST";
		public override Stream InputStream => _body;
		public override NameValueCollection Headers => _headers;
		public override NameValueCollection QueryString => _query;
		public override NameValueCollection Form => _form;
	}

	internal class TestResponse : HttpResponseBase
	{
		/// <summary>
		/// The status stays 200 unless the handler sets another.
		/// </summary>
		private int _statusCode = 200;
		public StringBuilder Text { get; } = new StringBuilder();
		public override string ContentType { get; set; }
		public override int StatusCode { get => _statusCode; set => _statusCode = value; }
		public override HttpCachePolicyBase Cache { get; } = new TestCachePolicy();
		/// <summary>
		/// Writes accumulate in Text, which ResponseText exposes. End does nothing, so the handler
		/// keeps running after calling it.
		/// </summary>
		public override void Write(string s) => Text.Append(s);
		public override void End() {
		}
	}

	internal class TestCachePolicy : HttpCachePolicyBase
	{
		/// <summary>
		/// Both cache settings are accepted and ignored.
		/// </summary>
		public override void SetNoServerCaching() {
		}

		public override void SetMaxAge(TimeSpan delta) {
		}
	}

	internal class TestSession : HttpSessionStateBase
	{
		private readonly Dictionary<string, object> _items = new Dictionary<string, object>();

		public override object this[string name] {
			// A missing key reads as null instead of throwing.
			get => _items.TryGetValue(name, out object value) ? value : null;
			set => _items[name] = value;
		}
	}
}
