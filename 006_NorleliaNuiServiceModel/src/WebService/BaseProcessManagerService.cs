/*
 * Supplies designer services with a user connection cached from the ASP.NET session, error
 * reporting that both fills a response and writes a formatted log entry, and two helpers that
 * flatten schema data for the client. GetSchemaResources turns a schema's localizable strings into
 * a map from resource item name to its values. GetUserTaskLazyPropertiesValues serializes the lazy
 * parameters of one element of a process schema to JSON. Both helpers read UserConnection, so they
 * need a live request session or a connection set by a derived class.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using ServiceStack.ServiceHost;
	using ServiceStack.ServiceInterface;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Web;
	using System.Web.UI;
	using global::Common.Logging;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Newtonsoft.Json.Serialization;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Process;
	using Norlelia.Core.Store;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.Extensions;
	using Norlelia.Nui.ServiceModel.Serialization;

	/// <summary>
	/// Represents base service for designer operations.
	/// </summary>
	public abstract class BaseProcessManagerService : Service
	{
		/// <summary>
		/// One logger is shared by every instance and derived service.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("Norlelia");

		/// <summary>
		/// Cached per service instance; once set, later reads skip the session lookup.
		/// </summary>
		private UserConnection _userConnection;

		/// <summary>
		/// Returns current session user connection.
		/// </summary>
		public virtual UserConnection UserConnection {
			get {
				if (_userConnection != null) {
					return _userConnection;
				}
				// The assignment both caches and returns the session value; a null value is not
				// treated as cached, so the next read tries the session again.
				return _userConnection = (UserConnection)HttpContext.Current.Session["UserConnection"];
			}
			// Lets a derived class supply the connection, so the session is not read at all.
			protected set {
				_userConnection = value;
			}
		}

		/// <summary>
		/// Writes error to error log.
		/// </summary>
		protected void WriteErrorLog(Exception exception)
		{
			// The inner exception is formatted through its ToString, so its own message and stack
			// appear too; a missing inner exception gives empty text.
			var stringToLog = string.Format("ManagerServiceLog - ErrorCode = {0}; " +
				"Message = {1}; InnerException: {2}; StackTrace = {3}",
				exception.ToErrorCode(), exception.Message, exception.InnerException, exception.StackTrace);
			_logger.Error(stringToLog);
		}

		/// <summary>
		/// Writes error to response parameters and logs.
		/// </summary>
		protected void WriteErrorResponse(System.Exception exception, 
			SchemaDesignerResponse response) {
			// Callers create responses with Success = true, so this flip is what marks the
			// failure.
			response.Success = false;
			response.ErrorInfo =  new ErrorInfo {
				ErrorCode = exception.ToErrorCode(),
				Message = exception.Message,
				StackTrace = exception.StackTrace
			};
			WriteErrorLog(exception);
		}

		/// <summary>
		/// Gets schema resources.
		/// </summary>
		/// <param name="schema">Designed item.</param>
		protected virtual Dictionary<string, Dictionary<string, string>> GetSchemaResources(Schema schema,
				bool useCurrentCultureResourcesOnly = false) 
		{
			var localizableValues = new LocalizableValueCollection();
			// The schema's values are initialized with its resource manager name before they are
			// collected into the collection.
			schema.InitializeLocalizableValues(schema.GetResourceManagerName());
			schema.GetLocalizableValues(localizableValues, true);
			var resources = new Dictionary<string, Dictionary<string, string>>();
			// Read once before the loop, and used only when current-culture output is requested.
			CultureInfo currentUserCulture = UserConnection.CurrentUser.Culture;
			foreach (LocalizableValue localizableValue in localizableValues) {
				var coreLocalizableString = localizableValue as LocalizableString;
				if (coreLocalizableString == null) {
					continue;
				}
				string resourceItemName = coreLocalizableString.ResourceItemName;
				// Strings without an item name are dropped, and the first string for a given name
				// wins; for example, a second "Caption" string is skipped rather than making Add
				// throw.
				if (resourceItemName == null || resources.ContainsKey(resourceItemName)) {
					continue;
				}
				Dictionary<string, string> resourceValues;
				// With true, the user's culture is passed to ToDictionary; otherwise the overload
				// without a culture is used.
				if (useCurrentCultureResourcesOnly) {
					resourceValues = coreLocalizableString.ToDictionary(currentUserCulture);
				} else {
					resourceValues = coreLocalizableString.ToDictionary();
				}
				resources.Add(resourceItemName, resourceValues);
			}
			return resources;
		}

		protected Dictionary<Guid, string> GetUserTaskLazyPropertiesValues(Guid userTaskUId, Guid schemaUId)
		{
			var lazyPropertiesSerializedValue = new Dictionary<Guid, string>();
			// A schema that is not a BaseProcessSchema gives null here, and the null-conditional
			// below then yields an empty result.
			var processSchema = UserConnection.ProcessSchemaManager.DesignItem(UserConnection, schemaUId).SafeInstance as BaseProcessSchema;
			// If no element has this UId, or it has no parameters, the method returns an empty
			// dictionary.
			var userTask = processSchema?.BaseElements.FirstOrDefault(e => e.UId == userTaskUId) as IParametrizedProcessSchemaElement;
			if (userTask != null) {
				// Only lazy parameters are included, keyed by parameter UId; a repeated UId would
				// make Add throw.
				foreach (ProcessSchemaParameter parameter in userTask.Parameters.Where(p => p.IsLazy)) {
					var serializeSettings = new JsonSerializerSettings {
						ContractResolver = new LazyPropertiesValueSerializeContractResolver()
					};
					// Serialized indented through the custom contract resolver, which decides
					// which members of the source value are written.
					var vs = JsonConvert.SerializeObject(parameter.SourceValue, Formatting.Indented, serializeSettings);
					lazyPropertiesSerializedValue.Add(parameter.UId, vs);
				}
			}
			return lazyPropertiesSerializedValue;
		}
	}
}
