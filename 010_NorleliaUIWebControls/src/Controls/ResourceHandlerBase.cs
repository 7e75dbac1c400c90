/*
 * Serves web resources over HTTP. The query string picks a fetcher, and the fetched bytes are
 * given a MIME type, gzipped when allowed, cached in the ASP.NET cache and written with long-lived
 * public caching headers. ProcessRequest and BeginProcessRequest both reject a request that has no
 * query parameters, then go through CreateResourceByQueryParams to SendResource. The async path
 * first resolves a culture and sets it, together with HttpContext.Current, on the worker thread.
 * SendResource checks the cache, then takes a lock object obtained for the resource identity from
 * a shared static dictionary and checks the cache again inside it. Derived handlers supply
 * UserConnection.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Web;
	using System.Web.Caching;
	using System.Web.Security;
	using Common;
	using Core;
    using Norlelia.Common;
    using Norlelia.UI.WebControls.Utilities;
	using CompressionUtilities = Norlelia.UI.WebControls.Utilities.CompressionUtilities;

	#endregion

	#region Class: ResourceHandlerBase
	[System.Runtime.InteropServices.ComVisible(false)]
	public abstract class ResourceHandlerBase
	{
		/// <summary>
		/// Separates "not loaded yet" from "loaded as null", so a missing not-found image is looked
		/// up once rather than on every request.
		/// </summary>
		private static bool _isImageNotFoundBytesInitialized = false;
		private static byte[] _imageNotFoundBytes;
		/// <summary>
		/// Shared by all handler instances and requests; SendResource passes it with a resource
		/// identity to ConcurrentResourcesLocker to get that resource's lock object.
		/// </summary>
		private static readonly Dictionary<string, object> _resourceLocks = new Dictionary<string, object>();
		#region Properties: Public

		/// <summary>
		/// Used to build fetchers. The async path reads it on a worker thread after setting
		/// HttpContext.Current, and also on the request thread to get the user culture when there
		/// is neither a session nor a forms cookie.
		/// </summary>
		public abstract UserConnection UserConnection { get; }
		#endregion

		#region Properties: Private

		/// <summary>
		/// Fallback PNG bytes that SetResourceType sends when a fetcher returns no content; loaded
		/// once from the general resource storage, or left null if that object is not an image.
		/// </summary>
		private static byte[] ImageNotFoundBytes {
			get {
				if (_isImageNotFoundBytesInitialized) {
					return _imageNotFoundBytes;
				}

				System.Drawing.Image imageObject = GeneralResourceStorage.GetObject("Norlelia.UI.WebControls", "imagenotfound-ico.png")
					as System.Drawing.Image;
				_imageNotFoundBytes = imageObject != null
					? GraphicUtilities.ToByteArray(imageObject)
					: null;
				_isImageNotFoundBytesInitialized = true;
				return _imageNotFoundBytes;
			}
		}

		/// <summary>
		/// Leading-byte signatures that GetExtension checks in list order, where the first one
		/// matching the start of the content gives the extension label; a new list is built on each
		/// read.
		/// </summary>
		private static List<KeyValuePair<string, byte[]>> ExtensionBytesList {
			get {
				return new List<KeyValuePair<string, byte[]>> {
					new KeyValuePair<string, byte[]>("mp3", new byte[] { 0xFF, 0xFB }),
					new KeyValuePair<string, byte[]>("wav", new byte[] { 0x52, 0x49, 0x46, 0x46 }),
					new KeyValuePair<string, byte[]>("ogg", new byte[] { 0x4F, 0x67, 0x67, 0x53 })
				};
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Always true, so ASP.NET may reuse one handler instance for several requests; this base
		/// class keeps its shared state in static fields, not per-request instance fields.
		/// </summary>
		public bool IsReusable {
			get {
				return true;
			}
		}
		#endregion

		#region Methods: Private

		private static CacheItem GetCachedItem(HttpContext context, string cachedResourceName) {
			return (context.Cache[cachedResourceName] as CacheItem);
		}

		/// <summary>
		/// Sliding expiration of 30 days with no absolute expiration: an entry stays until 30 days
		/// pass without a read, unless the cache evicts it earlier.
		/// </summary>
		private static void SetCachedItem(HttpContext context, string cachedResourceName, CacheItem item) {
			context.Cache.Insert(cachedResourceName, item, null, Cache.NoAbsoluteExpiration,
				TimeSpan.FromDays(30));
		}

		/// <summary>
		/// Returns true only when the response has already been written from the cache, in which
		/// case the caller must stop.
		/// </summary>
		private static bool TrySendResourceFromCache(HttpContext context, string cachedResourceName) {
			CacheItem cachedItem = GetCachedItem(context, cachedResourceName);
			if (cachedItem != null) {
				WriteToResponse(context, cachedItem);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Browsers and proxies may keep the response for a year, and Vary on Accept-Encoding keeps
		/// gzip and plain copies apart. The Content-Encoding header is decided from the current
		/// request, so it matches the cached bytes only because GetCachedResourceName puts the same
		/// gzip decision into the key.
		/// </summary>
		private static void WriteToResponse(HttpContext context, CacheItem cacheItem) {
			HttpResponse response = context.Response;
			response.Cache.VaryByHeaders["Accept-Encoding"] = true;
			response.Cache.SetLastModified(DateTime.UtcNow.AddYears(-1).ToUniversalTime());
			response.Cache.SetExpires(DateTime.UtcNow.AddYears(1));
			response.Cache.SetCacheability(HttpCacheability.Public);
			response.Cache.SetValidUntilExpires(true);
            if (UseGZip(context)) {
				response.AppendHeader("Content-Encoding", "gzip");
			}
			response.ContentType = cacheItem.ResponseType;
			response.BinaryWrite(cacheItem.ResponseContent);
            
		}

		/// <summary>
		/// Called only when the fetcher gave no type. The order is: fixed script sources get
		/// text/javascript, then the extension of r, then empty content is replaced by the
		/// not-found PNG, then a byte signature, and last the image format read from the bytes. For
		/// example, r=app.css gives text/css, while r=logo has no dot and falls through to content
		/// sniffing.
		/// </summary>
		private static void SetResourceType(HttpContext context, CacheItem item) {
			string querySource = GetQuerySource(context);
			if (querySource == "csl" || querySource == "nui-entityschema"
				|| querySource == "nui-descriptors" || querySource == "nui-profile"
				|| querySource == "nui-resources") {
                item.ResponseType = "text/javascript";
				return;
			}

			bool resourceHasExtension = false;
			string resourceExtension = string.Empty;
			string resourceName = context.Request.QueryString["r"];
			if (!string.IsNullOrEmpty(resourceName)) {
				// The extension is used only if the name contains a dot, which the next line
				// records.
				resourceExtension = StringUtilities.RightOfRightmostOf(resourceName, '.').ToLower();
				resourceHasExtension = resourceName.Contains(".");
			}

			if (resourceHasExtension) {
				string resourceMimeType = GetMimeType(resourceExtension);
				if (!string.IsNullOrEmpty(resourceMimeType)) {
					item.ResponseType = resourceMimeType;
					return;
				}
			}

            // Empty content becomes the not-found image so the client gets a placeholder; if that
            // image could not be loaded the content stays null and the next block is skipped.
            if ((item.ResponseContent == null) || (item.ResponseContent.Length == 0)) {
				item.ResponseType = "image/png";
				item.ResponseContent = ImageNotFoundBytes;
			}

            if ((item.ResponseContent != null) && (item.ResponseContent.Length > 0)) {
				// Signatures cover mp3, wav and ogg; anything else, including the not-found PNG,
				// gets an empty type here and is then read as an image to learn its format.
				var tempFileExtension = GetExtension(item.ResponseContent);
				string resourceMimeType = GetMimeType(tempFileExtension);
				if (!string.IsNullOrEmpty(resourceMimeType)) {
					item.ResponseType = resourceMimeType;
				} else {
					var imageFileExtension = NorleliaImage.FromStream(new MemoryStream(item.ResponseContent)).GetImageFileExtension();
					item.ResponseType = GetMimeType(imageFileExtension);
				}
			}

		}

		/// <summary>
		/// Lower-cases the extension and maps it to a MIME type; an unknown or empty extension
		/// gives an empty string, which callers treat as "not decided".
		/// </summary>
		private static string GetMimeType(string resourceExtention) {
			switch (resourceExtention.ToLower()) {
				case "js":
					return "text/javascript";
				case "css":
					return "text/css";
				case "less":
					return "text/x-less";
				case "eot":
					return "application/vnd.ms-fontobject";
				case "ttf":
					return "application/x-font-ttf";
				case "svg":
					return "image/svg+xml";
				case "woff":
					return "application/font-woff";
				case "png":
					return "image/png";
				case "otf":
					return "font/opentype";
				case "ogg":
					return "audio/ogg";
				case "mp3":
					return "audio/mpeg";
				case "wav":
					return "audio/vnd.wave";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Returns an empty string when no signature matches; Take stops at the end of the content,
		/// so content shorter than a signature simply fails to match.
		/// </summary>
		private static string GetExtension(byte[] binaryFile) {
			string result = string.Empty;
			foreach (var extensionPair in ExtensionBytesList) {
				if (binaryFile.Take(extensionPair.Value.Length).SequenceEqual(extensionPair.Value)) {
					return extensionPair.Key;
				}
			}

			return result;
		}

		/// <summary>
		/// Gzip is used only when the client accepts it and the global GZip setting is on.
		/// </summary>
		private static bool UseGZip(HttpContext context) {
            return CompressionUtilities.IsGZipSupported(context) && GlobalConfig.Settings.GZip;
		}

		/// <summary>
		/// Key is an optional "gzip" prefix, then the resource identity, the t parameter and the
		/// current culture name. For example, identity core-resource:a.js with t=5, culture en-US
		/// and gzip gives gzipcore-resource:a.js5en-US, so compressed and localized copies never
		/// share an entry.
		/// </summary>
		private static string GetCachedResourceName(HttpContext context, string resourceUniqueIdentity) {
			return (UseGZip(context) ? "gzip" : string.Empty)
				+ resourceUniqueIdentity + context.Request.QueryString["t"] + GeneralResourceStorage.CurrentCulture.Name;
		}

		/// <summary>
		/// Reads sc and id from the query string; a missing or malformed GUID becomes Guid.Empty
		/// instead of throwing.
		/// </summary>
		private static EntityResource EntityResourceFetcher(HttpContext context, UserConnection userConnection,
			string resourceSchemaName) {
			string schemaUidValue = context.Request.QueryString["sc"];
			string idValue = context.Request.QueryString["id"];
			Guid schemaUId = !StringUtilities.IsValidGuid(schemaUidValue)
				? Guid.Empty
				: new Guid(schemaUidValue);
			Guid id = !StringUtilities.IsValidGuid(idValue)
				? Guid.Empty
				: new Guid(idValue);
			var entityResource = new EntityResource(userConnection, resourceSchemaName, schemaUId, id);
			return entityResource;
		}

		/// <summary>
		/// Chooses the fetcher by the lower-cased s parameter, which is res when absent; r, rm and
		/// sn supply the resource, manager and schema names for the chosen fetcher. Any unlisted
		/// source falls to the entity resource path.
		/// </summary>
		private static BaseResourceFetcher CreateResourceByQueryParams(HttpContext context, UserConnection userConnection) {
			string querySource = GetQuerySource(context);
			string resourceName = context.Request.QueryString["r"];
			string managerName = context.Request.QueryString["rm"];
			string schemaName = context.Request.QueryString["sn"];
			switch (querySource) {
				case "nui-conf":
					return new Norlelia.UI.WebControls.ResourceHandlers.WorkspaceSchemaResource(userConnection.Workspace, resourceName);
				case "nui-entityschema":
					return new Norlelia.UI.WebControls.ResourceHandlers.EntitySchemaResource(userConnection, resourceName);
				case "nui-core":
					return new Norlelia.UI.WebControls.ResourceHandlers.CoreResource(userConnection.Workspace.AppConnection, resourceName);
				case "nui-resources":
					return new Norlelia.UI.WebControls.ResourceHandlers.CoreResourceStringList(
						resourceName, System.Globalization.CultureInfo.CurrentCulture);
				case "nui-descriptors":
					return new Norlelia.UI.WebControls.ResourceHandlers.CombineResource(userConnection, resourceName);
				case "nui-profile":
					return new Norlelia.UI.WebControls.ResourceHandlers.UserProfileResourceHandler(userConnection, resourceName);
				case "nui-binary-syssetting":
					return new Norlelia.UI.WebControls.ResourceHandlers.SysSettingBinaryResource(userConnection, resourceName);
				case "res":
					return new GeneralResource(managerName, resourceName);
				case "csl":
					return new ClientStringListResource(managerName, System.Globalization.CultureInfo.CurrentCulture);
				case "scs":
					return new Norlelia.UI.WebControls.ResourceHandlers.ClientUnitSchemaResourceHandlerByResourceName(userConnection.Workspace,
						schemaName, resourceName);
				case "puts":
					return new Norlelia.UI.WebControls.ResourceHandlers.ProcessUserTaskSchemaResourceHandlerByResourceName(userConnection.Workspace, schemaName, resourceName);
				// Tried in order: a design-time fetcher when sm is set, then schema UId with
				// resource UId, schema UId with resource name, schema name with resource name, and
				// manager name with resource name. Here r is also parsed as a resource UId. If
				// none applies, the switch breaks and the method returns null.
				case "shm":
					string sm = context.Request.QueryString["sm"];
					string sid = context.Request.QueryString["sid"];
					Guid schemaUId = !Norlelia.Common.StringUtilities.IsValidGuid(sid)
						? Guid.Empty
						: new Guid(sid);
					Guid resourceUId = !Norlelia.Common.StringUtilities.IsValidGuid(resourceName)
						? Guid.Empty
						: new Guid(resourceName);
					if (!string.IsNullOrEmpty(sm)) {
						return new Norlelia.UI.WebControls.ResourceHandlers.DesignTimeSchemaResource(userConnection, sm, schemaName,
							schemaUId, resourceName, resourceUId);
					}
					if (!GuidUtilities.IsEmpty(schemaUId) && !GuidUtilities.IsEmpty(resourceUId)) {
						return new Norlelia.UI.WebControls.ResourceHandlers.SchemaResourceBySchemaUIdWithResourceUId(
							userConnection.Workspace, schemaUId, resourceUId);
					}
					if (!GuidUtilities.IsEmpty(schemaUId) && !string.IsNullOrEmpty(resourceName)) {
						return new Norlelia.UI.WebControls.ResourceHandlers.SchemaResourceBySchemaUIdWithResourceName(
							userConnection.Workspace, schemaUId, resourceName);
					}
					if (!string.IsNullOrEmpty(schemaName) && !string.IsNullOrEmpty(resourceName)) {
						return new Norlelia.UI.WebControls.ResourceHandlers.SchemaResourceBySchemaNameWithResourceName(
							userConnection.Workspace, schemaName, resourceName);
					}
					if (!string.IsNullOrEmpty(managerName) && !string.IsNullOrEmpty(resourceName)) {
						return new Norlelia.UI.WebControls.ResourceHandlers.SchemaResourceByManagerNameWithResourceName(
							userConnection.Workspace, managerName, resourceName);
					}
					break;
				// Without scn, the default entity fetcher is used; with it, the schema name, the
				// storage column name and the id GUID (empty if invalid) go to another
				// EntityResource constructor.
				case "db":
					string storageColumnName = context.Request.QueryString["scn"];
					if (string.IsNullOrEmpty(storageColumnName)) {
						return EntityResourceFetcher(context, userConnection, schemaName);
					}
					string entityIdValue = context.Request.QueryString["id"];
					Guid resourceId = !Norlelia.Common.StringUtilities.IsValidGuid(entityIdValue)
						? Guid.Empty
						: new Guid(entityIdValue);
					return new Norlelia.Core.EntityResource(userConnection, schemaName,
						storageColumnName, resourceId);
				default:
					return EntityResourceFetcher(context, userConnection, schemaName);
			}
			return null;
		}

		private static string GetQuerySource(HttpContext context) {
			// An absent s defaults to res, and lower-casing makes source names case-insensitive in
			// both switch statements.
			return (context.Request.QueryString["s"] ?? "res").ToLower();
		}

		/// <summary>
		/// Double-checked cache. The first look takes no lock. The second look, inside the
		/// per-resource lock, lets a request that waited on another's fetch reuse the cached
		/// result. Typing happens before gzip because SetResourceType sniffs the raw bytes. The
		/// response is written outside the lock.
		/// </summary>
		private static void SendResource(HttpContext context, BaseResourceFetcher resource) {
			string resourceUniqueIdentity = resource.GetResourceUniqueIdentity();
			string cachedResourceName = GetCachedResourceName(context, resourceUniqueIdentity);
			if (TrySendResourceFromCache(context, cachedResourceName)) {
				return;
			}
			object resourceLock = ConcurrentResourcesLocker.GetLockForResource(_resourceLocks, resourceUniqueIdentity);
			var item = new CacheItem();
			lock (resourceLock) {
				if (TrySendResourceFromCache(context, cachedResourceName)) {
					return;
				}
				item.ResponseContent = resource.Fetch();
				item.ResponseType = resource.ResourceType;
				if (StringUtilities.IsNullOrEmpty(item.ResponseType)) {
					SetResourceType(context, item);
				}
				// Null content becomes an empty array, so the steps below and the cached item
				// always hold an array.
				if (item.ResponseContent == null) {
					item.ResponseContent = new byte[0];
				}
				if (UseGZip(context)) {
					item.ResponseContent = CompressionUtilities.GZip(item.ResponseContent);
				}
				// Non-cacheable fetchers still run under the lock and are still written, but every
				// request fetches them again.
				if (resource.IsCacheable) {
                    SetCachedItem(context, cachedResourceName, item);
				}
			}
			WriteToResponse(context, item);
		}

		/// <summary>
		/// Only a request with no query parameters at all is rejected; any single parameter, even
		/// an unknown one, passes.
		/// </summary>
		private static bool IsRequestValid(HttpContext context)
		{
			if (context.Request.QueryString.Count == 0)
			{
				return false;
			}
			return true;
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Synchronous path with no culture lookup: the fetcher and the cache key use whatever
		/// GeneralResourceStorage.CurrentCulture already holds.
		/// </summary>
		public void ProcessRequest(HttpContext context) {
			if (!IsRequestValid(context))
			{
				context.Response.StatusCode = 400;
				context.Response.Flush();
				return;
			}
			BaseResourceFetcher resource = CreateResourceByQueryParams(context, UserConnection);
			SendResource(context, resource);
		}

		/// <summary>
		/// An invalid request completes synchronously: a finished task goes to the callback and is
		/// returned, so the host can still call EndProcessRequest.
		/// </summary>
		public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, Object extraData) {
            if (!IsRequestValid(context))
			{
				HttpResponse response;
				response = context.Response;
				response.StatusCode = 400;
				response.Write("400 Bad Request");
				response.Flush();
				var completedSource = new TaskCompletionSource<bool>(extraData);
				completedSource.SetResult(true);
                cb(completedSource.Task);
				return completedSource.Task;
			}
            // Culture precedence starts with the session: when one exists, only its
            // UserConnection's user culture is consulted. Without a session, the forms cookie's
            // user culture is used unless it is invariant. With neither, the browser languages are
            // weighed against the handler user's culture. A step that finds nothing keeps the
            // default culture.
            var culture = GeneralResourceStorage.DefCulture;
            var cookie = context.Request.Cookies[FormsAuthentication.FormsCookieName];
            if (context.Session != null) {
                var userConnection = context.Session["UserConnection"] as UserConnection;
                if (userConnection != null) {
                    culture = userConnection.CurrentUser.Culture;
                }
            } else if (cookie != null) {
                FormsAuthenticationTicket cookieValue = FormsAuthentication.Decrypt(cookie.Value);
                if (cookieValue != null)
                {
                    AuthData authData = AuthData.FromString(cookieValue.UserData);
                    if ((authData != null) && !object.Equals(authData.UserCulture, System.Globalization.CultureInfo.InvariantCulture))
                    {
                        culture = authData.UserCulture;
                    }
                }
            } else {
                var currentUserCulture = UserConnection.CurrentUser.Culture;
                var contextUserCulture = CultureUtilities.GetPriorityContextCulture(context.Request.UserLanguages, currentUserCulture);
                if (contextUserCulture != null) {
                    culture = contextUserCulture;
                }
            }
			// The task carries extraData as its AsyncState: the host finds the handler there to call EndProcessRequest.
			return Task.Factory.StartNew(state => {
				// The worker thread has no request context or culture of its own; both must be set
				// before CreateResourceByQueryParams, because UserConnection and
				// GetCachedResourceName read them.
				HttpContext.Current = context;
			    GeneralResourceStorage.CurrentCulture = culture;
				BaseResourceFetcher resource = CreateResourceByQueryParams(context, UserConnection);
				SendResource(context, resource);
			}, extraData).ContinueWith((task) => {
				// The culture is set again on the continuation's thread before the callback runs.
				GeneralResourceStorage.CurrentCulture = culture;
				cb(task);
			});
		}

		/// <summary>
		/// Rethrows a faulted task's error: the single inner exception directly, so its original
		/// type is kept, or the whole AggregateException when there are several. A result that is
		/// not a Task is ignored, and the task is disposed only when it has not faulted.
		/// </summary>
		public void EndProcessRequest(IAsyncResult result)
		{
			Task task = result as Task;
			if (task == null)
			{
				return;
			}
			if (task.Status == TaskStatus.Faulted)
			{
				if (task.Exception.InnerExceptions.Count > 1)
				{
					throw task.Exception;
				}
				else
				{
					throw task.Exception.InnerException;
				}
			}
			task.Dispose();
		}
		#endregion
	}
	#endregion

}
