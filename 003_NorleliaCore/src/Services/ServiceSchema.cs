/*
 * Holds a web service schema and converts it to metadata and back. WriteMetaData writes the
 * settings, the sign-in object, the namespaces and the methods. The reader hands
 * ApplyMetaDataValue one property name at a time, and it fills the matching member. Nested objects
 * go through ReadObject and ReadCollection, which pass each property name to a callback that
 * switches on it, so each reader mirrors its writer key for key. The parent is kept as a UId plus
 * an instance the manager looks up lazily, and setting either one keeps the two in step.
 */
namespace Norlelia.Services
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Services.Metadata;

	#region Class: ServiceSchema

	/// <summary>
	/// Schema of a web service: its base address, kind, sign-in settings, namespaces and methods.
	/// </summary>
	public class ServiceSchema : Schema, ISchemaManagerSchema<ServiceSchema>
	{

		#region Constants: Private

		/// <summary>
		/// Top-level metadata keys shared by WriteMetaData and the ApplyMetaDataValue switch;
		/// renaming one changes the stored format on both sides, and metadata written under the old
		/// name would no longer be read.
		/// </summary>
		private const string ParentSchemaUIdPropertyName = "ParentSchemaUId";
		private const string BaseUriPropertyName = "BaseUri";
		private const string TypePropertyName = "Type";
		private const string RetryCountPropertyName = "RetryCount";
		private const string AuthInfoPropertyName = "AuthInfo";
		private const string NamespacesPropertyName = "Namespaces";
		private const string MethodsPropertyName = "Methods";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Manager given at construction; Manager returns it, and ParentSchema resolves parent UIds
		/// through it.
		/// </summary>
		private readonly ServiceSchemaManager _serviceSchemaManager;
		/// <summary>
		/// The UId is the stored link and _parentSchema the cached instance;
		/// _isParentSchemaInitialized tells whether that cache is current, so a null parent is
		/// cached just like a found one.
		/// </summary>
		private Guid _parentSchemaUId;
		private ServiceSchema _parentSchema;
		private bool _isParentSchemaInitialized;
		/// <summary>
		/// Both lists are created on first access through their properties; WriteMetaData reads the
		/// fields directly, so a schema whose lists were never touched writes no collection for
		/// them.
		/// </summary>
		private List<ServiceNamespace> _serviceNamespaces;
		private List<ServiceMethod> _serviceMethods;

		#endregion

		#region Constructors: Public

		public ServiceSchema(ServiceSchemaManager serviceSchemaManager) : base(serviceSchemaManager) {
			_serviceSchemaManager = serviceSchemaManager;
		}

		/// <summary>
		/// Copies the settings of the source; namespaces and methods are new lists holding the same items.
		/// </summary>
		public ServiceSchema(ServiceSchema source) : base(source) {
			// ParentSchemaUId is assigned through its setter, which leaves the parent cache
			// unresolved, so the copy looks up its parent again on first use instead of taking the
			// source's cached instance.
			_serviceSchemaManager = source._serviceSchemaManager;
			ParentSchemaUId = source.ParentSchemaUId;
			BaseUri = source.BaseUri;
			Type = source.Type;
			RetryCount = source.RetryCount;
			AuthInfo = source.AuthInfo;
			// Adding or removing items in the clone leaves the source's lists alone, but changing
			// a namespace or method object shows in both schemas. Reading the source's properties
			// here also creates its lists if they were still null.
			_serviceNamespaces = new List<ServiceNamespace>(source.ServiceNamespaces);
			_serviceMethods = new List<ServiceMethod>(source.ServiceMethods);
		}

		#endregion

		#region Properties: Public

		public override IManager Manager {
			get {
				return _serviceSchemaManager;
			}
		}

		public Guid ParentSchemaUId {
			get {
				return _parentSchemaUId;
			}
			set {
				// Changing the UId drops the cached parent and marks it unresolved, so the next
				// ParentSchema read looks up the new UId.
				_parentSchemaUId = value;
				_parentSchema = null;
				_isParentSchemaInitialized = false;
			}
		}

		/// <summary>
		/// The parent schema. Resolved once and cached until the parent is set again.
		/// </summary>
		public ServiceSchema ParentSchema {
			get {
				// Guid.Empty means no parent and gives null without asking the manager; otherwise
				// whatever FindInstanceByUId returns, null included, stays cached until
				// ParentSchemaUId or ParentSchema is set again.
				if (!_isParentSchemaInitialized) {
					_parentSchema = _parentSchemaUId == Guid.Empty ? null
						: _serviceSchemaManager.FindInstanceByUId(_parentSchemaUId);
					_isParentSchemaInitialized = true;
				}
				return _parentSchema;
			}
			set {
				// Setting an instance marks the cache resolved, so no lookup follows; assigning
				// null stores Guid.Empty.
				_parentSchemaUId = value == null ? Guid.Empty : value.UId;
				_parentSchema = value;
				_isParentSchemaInitialized = true;
			}
		}

		/// <summary>
		/// Base address of the service; method addresses are relative to it.
		/// </summary>
		public string BaseUri { get; set; }

		public ServiceType Type { get; set; }

		/// <summary>
		/// Number of retries of a method call that fails with a web exception.
		/// </summary>
		public int RetryCount { get; set; }

		/// <summary>
		/// Sign-in settings of the service; null when the service needs none.
		/// </summary>
		public ServiceAuthInfo AuthInfo { get; set; }

		public List<ServiceNamespace> ServiceNamespaces {
			get {
				return _serviceNamespaces ?? (_serviceNamespaces = new List<ServiceNamespace>());
			}
		}

		public List<ServiceMethod> ServiceMethods {
			get {
				return _serviceMethods ?? (_serviceMethods = new List<ServiceMethod>());
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Reads the properties of the object the reader stands on, handing each name to <paramref name="apply"/>.
		/// </summary>
		private static void ReadObject(DataReader reader, Action<string> apply) {
			// ReadInto steps inside the object and ReadOut steps back out; the loop ends once the
			// reader reports no current name. Every name goes to the callback, and each switch
			// here ignores the names it doesn't know.
			reader.ReadInto();
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				apply(reader.CurrentName);
				reader.Read();
			}
			reader.ReadOut();
		}

		/// <summary>
		/// Reads the objects of the collection the reader stands on.
		/// </summary>
		private static List<T> ReadCollection<T>(DataReader reader, Func<T> create, Action<T, string> apply) {
			var items = new List<T>();
			reader.ReadInto();
			// Each item is created fresh and then filled by ReadObject, so the apply callback gets
			// the item being built along with each property name.
			while (reader.ReadNextCollectionItem()) {
				T item = create();
				ReadObject(reader, name => apply(item, name));
				items.Add(item);
			}
			reader.ReadOut();
			return items;
		}

		private static void WriteCollection<T>(DataWriter writer, string name, ICollection<T> items,
				Action<DataWriter, T> write) {
			// A null or empty collection writes nothing, not even its name; reading back then
			// never reaches the Clear in ApplyMetaDataValue, so the matching list keeps whatever
			// it held.
			if (items == null || items.Count == 0) {
				return;
			}
			writer.WriteStartCollection(name);
			foreach (T item in items) {
				writer.WriteStartObject();
				write(writer, item);
				writer.WriteFinishObject();
			}
			writer.WriteFinishCollection();
		}

		private static void WriteValue(DataWriter writer, string name, ServiceParameterValue value) {
			if (value == null) {
				return;
			}
			writer.WriteStartObject(name);
			// The enum goes out as its int, and ReadParameterValue casts it back to
			// ServiceParameterValueSource.
			writer.WriteValue("Source", (int)value.Source, 0);
			writer.WriteValue("Value", value.Value, null);
			writer.WriteFinishObject();
		}

		private static ServiceParameterValue ReadParameterValue(DataReader reader) {
			// A value object is returned even when the stored object has neither key, so once
			// DefValue, Username or Password is present its read value is never null.
			var value = new ServiceParameterValue();
			ReadObject(reader, name => {
				switch (name) {
					case "Source":
						value.Source = (ServiceParameterValueSource)reader.GetIntValue();
						break;
					case "Value":
						value.Value = reader.GetStringValue();
						break;
				}
			});
			return value;
		}

		/// <summary>
		/// The keys here must match the cases in ApplyParameterValue, since the reader dispatches
		/// on them by name.
		/// </summary>
		private static void WriteParameter(DataWriter writer, ServiceParameter parameter) {
			writer.WriteValue("UId", parameter.UId, Guid.Empty);
			writer.WriteValue("Name", parameter.Name, null);
			writer.WriteValue("Caption", parameter.Caption, null);
			writer.WriteValue("Type", (int)parameter.Type, 0);
			writer.WriteValue("DataValueTypeName", parameter.DataValueTypeName, null);
			WriteValue(writer, "DefValue", parameter.DefValue);
			writer.WriteValue("IsArray", parameter.IsArray, false);
			writer.WriteValue("SequenceElementName", parameter.SequenceElementName, null);
			writer.WriteValue("IsRequired", parameter.IsRequired, false);
			writer.WriteValue("Path", parameter.Path, null);
			// The ItemProperties getter creates an empty list, which WriteCollection then skips,
			// so a parameter without item properties writes no key. The recursion through
			// WriteParameter writes nested properties to any depth.
			WriteCollection(writer, "ItemProperties", parameter.ItemProperties, WriteParameter);
		}

		private static void ApplyParameterValue(DataReader reader, ServiceParameter parameter, string name) {
			switch (name) {
				case "UId":
					parameter.UId = reader.GetGuidValue();
					break;
				case "Name":
					parameter.Name = reader.GetStringValue();
					break;
				case "Caption":
					parameter.Caption = reader.GetLocalizableStringValue();
					break;
				case "Type":
					parameter.Type = (ServiceParameterType)reader.GetIntValue();
					break;
				case "DataValueTypeName":
					parameter.DataValueTypeName = reader.GetStringValue();
					break;
				case "DefValue":
					parameter.DefValue = ReadParameterValue(reader);
					break;
				case "IsArray":
					parameter.IsArray = reader.GetBoolValue();
					break;
				case "SequenceElementName":
					parameter.SequenceElementName = reader.GetStringValue();
					break;
				case "IsRequired":
					parameter.IsRequired = reader.GetBoolValue();
					break;
				case "Path":
					parameter.Path = reader.GetStringValue();
					break;
				case "ItemProperties":
					// Reading recurses through ReadParameters just as writing recurses through
					// WriteParameter, so nested item properties come back at the same depth;
					// AddRange appends to the lazily created list.
					parameter.ItemProperties.AddRange(ReadParameters(reader));
					break;
			}
		}

		private static List<ServiceParameter> ReadParameters(DataReader reader) {
			return ReadCollection(reader, () => new ServiceParameter(),
				(parameter, name) => ApplyParameterValue(reader, parameter, name));
		}

		private static void WriteMethod(DataWriter writer, ServiceMethod method) {
			writer.WriteValue("UId", method.UId, Guid.Empty);
			writer.WriteValue("Name", method.Name, null);
			writer.WriteValue("Caption", method.Caption, null);
			writer.WriteValue("Timeout", method.Timeout, 0);
			writer.WriteValue("UseAuthInfo", method.UseAuthInfo, false);
			writer.WriteValue("SoapAction", method.SoapAction, null);
			// Request and Response are written only when set, and ApplyMethodValue creates them
			// only when their key is read, so a null stays null through a round trip.
			if (method.Request != null) {
				writer.WriteStartObject("Request");
				writer.WriteValue("Uri", method.Request.Uri, null);
				writer.WriteValue("MethodType", (int)method.Request.MethodType, 0);
				writer.WriteValue("ContentType", (int)method.Request.ContentType, 0);
				WriteCollection(writer, "Parameters", method.Request.Parameters, WriteParameter);
				writer.WriteFinishObject();
			}
			if (method.Response != null) {
				writer.WriteStartObject("Response");
				writer.WriteValue("ContentType", (int)method.Response.ContentType, 0);
				WriteCollection(writer, "Parameters", method.Response.Parameters, WriteParameter);
				writer.WriteFinishObject();
			}
		}

		private static void ApplyMethodValue(DataReader reader, ServiceMethod method, string name) {
			switch (name) {
				case "UId":
					method.UId = reader.GetGuidValue();
					break;
				case "Name":
					method.Name = reader.GetStringValue();
					break;
				case "Caption":
					method.Caption = reader.GetLocalizableStringValue();
					break;
				case "Timeout":
					method.Timeout = reader.GetIntValue();
					break;
				case "UseAuthInfo":
					method.UseAuthInfo = reader.GetBoolValue();
					break;
				case "SoapAction":
					method.SoapAction = reader.GetStringValue();
					break;
				case "Request":
					var request = new ServiceMethodRequest();
					ReadObject(reader, requestName => {
						switch (requestName) {
							case "Uri":
								request.Uri = reader.GetStringValue();
								break;
							case "MethodType":
								request.MethodType = (HttpMethodType)reader.GetIntValue();
								break;
							case "ContentType":
								request.ContentType = (ServiceContentType)reader.GetIntValue();
								break;
							case "Parameters":
								request.Parameters.AddRange(ReadParameters(reader));
								break;
						}
					});
					method.Request = request;
					break;
				case "Response":
					// ServiceMethodResponse starts with no Parameters collection, so one is set
					// here before AddRange below uses it.
					var response = new ServiceMethodResponse { Parameters = new ServiceParameterCollection() };
					ReadObject(reader, responseName => {
						switch (responseName) {
							case "ContentType":
								response.ContentType = (ServiceContentType)reader.GetIntValue();
								break;
							case "Parameters":
								response.Parameters.AddRange(ReadParameters(reader));
								break;
						}
					});
					method.Response = response;
					break;
			}
		}

		private static void WriteAuthInfo(DataWriter writer, ServiceAuthInfo authInfo) {
			if (authInfo == null) {
				return;
			}
			writer.WriteStartObject(AuthInfoPropertyName);
			writer.WriteValue("AuthType", (int)authInfo.AuthType, 0);
			// Only the credentials of the matching auth class are written; ReadAuthInfo decides
			// the class from AuthType alone.
			if (authInfo is BasicAuthInfo basicAuthInfo) {
				WriteValue(writer, "Username", basicAuthInfo.Username);
				WriteValue(writer, "Password", basicAuthInfo.Password);
			}
			if (authInfo is OAuth20AuthInfo oauth20AuthInfo) {
				writer.WriteValue("ApplicationId", oauth20AuthInfo.ApplicationId, Guid.Empty);
			}
			writer.WriteFinishObject();
		}

		/// <summary>
		/// Reads the sign-in settings; an auth type other than Basic, Digest and OAuth 2.0 gives null.
		/// </summary>
		private static ServiceAuthInfo ReadAuthInfo(DataReader reader) {
			// Values are gathered first because the concrete class is known only after AuthType is
			// read, whatever the key order. When the AuthType key is missing, authType stays None,
			// so the result is null and AuthInfo is cleared.
			var authType = AuthType.None;
			ServiceParameterValue username = null, password = null;
			Guid applicationId = Guid.Empty;
			ReadObject(reader, name => {
				switch (name) {
					case "AuthType":
						authType = (AuthType)reader.GetIntValue();
						break;
					case "Username":
						username = ReadParameterValue(reader);
						break;
					case "Password":
						password = ReadParameterValue(reader);
						break;
					case "ApplicationId":
						applicationId = reader.GetGuidValue();
						break;
				}
			});
			switch (authType) {
				case AuthType.Basic:
					return new BasicAuthInfo { Username = username, Password = password };
				case AuthType.Digest:
					return new DigestAuthInfo { Username = username, Password = password };
				case AuthType.OAuth20:
					return new OAuth20AuthInfo { ApplicationId = applicationId };
				default:
					return null;
			}
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class handles its own keys first; every name still reaches this switch, and
			// names that match no case are ignored.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case ParentSchemaUIdPropertyName:
					ParentSchemaUId = reader.GetGuidValue();
					break;
				case BaseUriPropertyName:
					BaseUri = reader.GetStringValue();
					break;
				case TypePropertyName:
					Type = (ServiceType)reader.GetIntValue();
					break;
				case RetryCountPropertyName:
					RetryCount = reader.GetIntValue();
					break;
				case AuthInfoPropertyName:
					AuthInfo = ReadAuthInfo(reader);
					break;
				case NamespacesPropertyName:
					// Clearing first makes a read replace the earlier namespaces instead of
					// appending to them; the same holds for methods below.
					ServiceNamespaces.Clear();
					ServiceNamespaces.AddRange(ReadCollection(reader, () => new ServiceNamespace(),
						(serviceNamespace, name) => {
							switch (name) {
								case "UId":
									serviceNamespace.UId = reader.GetGuidValue();
									break;
								case "Name":
									serviceNamespace.Name = reader.GetStringValue();
									break;
								case "Prefix":
									serviceNamespace.Prefix = reader.GetStringValue();
									break;
								case "IsDefault":
									serviceNamespace.IsDefault = reader.GetBoolValue();
									break;
							}
						}));
					break;
				case MethodsPropertyName:
					ServiceMethods.Clear();
					ServiceMethods.AddRange(ReadCollection(reader, () => new ServiceMethod(),
						(method, name) => ApplyMethodValue(reader, method, name)));
					break;
			}
		}

		#endregion

		#region Methods: Public

		public bool AssignParentSchema(ServiceSchema parentSchema) {
			// Returns false and changes nothing when the given schema's UId equals the stored
			// parent UId; otherwise it sets the parent and returns true. Example: with stored UId
			// A, passing a schema with UId A gives false, while passing null gives true and stores
			// Guid.Empty even when no parent was set.
			if (parentSchema != null && parentSchema.UId == ParentSchemaUId) {
				return false;
			}
			ParentSchema = parentSchema;
			return true;
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Each default passed here (Guid.Empty, null, 0, false) is the value a fresh schema
			// holds for that member.
			writer.WriteValue(ParentSchemaUIdPropertyName, ParentSchemaUId, Guid.Empty);
			writer.WriteValue(BaseUriPropertyName, BaseUri, null);
			writer.WriteValue(TypePropertyName, (int)Type, 0);
			writer.WriteValue(RetryCountPropertyName, RetryCount, 0);
			WriteAuthInfo(writer, AuthInfo);
			// Namespace keys written here must match the cases in the namespace lambda of
			// ApplyMetaDataValue.
			WriteCollection(writer, NamespacesPropertyName, _serviceNamespaces, (namespaceWriter, serviceNamespace) => {
				namespaceWriter.WriteValue("UId", serviceNamespace.UId, Guid.Empty);
				namespaceWriter.WriteValue("Name", serviceNamespace.Name, null);
				namespaceWriter.WriteValue("Prefix", serviceNamespace.Prefix, null);
				namespaceWriter.WriteValue("IsDefault", serviceNamespace.IsDefault, false);
			});
			WriteCollection(writer, MethodsPropertyName, _serviceMethods, WriteMethod);
		}

		public override object Clone() {
			// Built by the copy constructor, so the clone shares its namespace and method objects
			// with this schema.
			return new ServiceSchema(this);
		}

		#endregion

	}

	#endregion
}
