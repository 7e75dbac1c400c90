// Stand-in for ServiceStack v3 (assembly ServiceStack): the HTTP handler that routes a request DTO to its service.
// The last segment of the request path names the request DTO (for example ".../DataService/json/reply/SelectQuery");
// the JSON body is read into that DTO with ServiceStack.Text, the service method that takes the DTO is called, and
// its result is written back as JSON.
namespace ServiceStack.ServiceHost
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using System.Web;
	using System.Web.SessionState;
	using ServiceStack.ServiceInterface;
	using ServiceStack.ServiceInterface.ServiceModel;
	using ServiceStack.Text;

	/// <summary>
	/// Routes a request DTO to the method of the service that takes it.
	/// </summary>
	public class ServiceStackHttpHandler : IHttpHandler, IRequiresSessionState
	{
		#region Class: ServiceOperation

		/// <summary>
		/// The methods of one service that take one request DTO, by HTTP verb ("ANY" for Any).
		/// </summary>
		public sealed class ServiceOperation
		{
			internal ServiceOperation(Type requestType, Type serviceType) {
				RequestType = requestType;
				ServiceType = serviceType;
			}

			public Type RequestType { get; }

			public Type ServiceType { get; }

			internal Dictionary<string, MethodInfo> Methods { get; } =
				new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

			/// <summary>
			/// The method for <paramref name="httpMethod"/>, else the Any method, else null.
			/// </summary>
			public MethodInfo GetMethod(string httpMethod) {
				if (httpMethod != null && Methods.TryGetValue(httpMethod, out MethodInfo method)) {
					return method;
				}
				return Methods.TryGetValue("ANY", out method) ? method : null;
			}
		}

		#endregion

		private static readonly string[] _verbs = { "Any", "Get", "Post", "Put", "Delete" };
		private static readonly object _lock = new object();
		private static Dictionary<string, ServiceOperation> _operations;

		public bool IsReusable => true;

		private static IEnumerable<Type> GetLoadableTypes(Assembly assembly) {
			try {
				return assembly.GetTypes();
			} catch (ReflectionTypeLoadException e) {
				return e.Types.Where(type => type != null);
			}
		}

		private static void AddServices(Dictionary<string, ServiceOperation> operations, Assembly assembly) {
			IEnumerable<Type> serviceTypes = GetLoadableTypes(assembly)
				.Where(type => type.IsClass && !type.IsAbstract && typeof(Service).IsAssignableFrom(type));
			foreach (Type serviceType in serviceTypes) {
				foreach (MethodInfo method in serviceType.GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
					ParameterInfo[] parameters = method.GetParameters();
					string verb = _verbs.FirstOrDefault(v => string.Equals(v, method.Name, StringComparison.OrdinalIgnoreCase));
					if (verb == null || parameters.Length != 1 || method.ContainsGenericParameters) {
						continue;
					}
					Type requestType = parameters[0].ParameterType;
					foreach (string key in new[] { requestType.Name, requestType.FullName }) {
						if (!operations.TryGetValue(key, out ServiceOperation operation)) {
							operation = new ServiceOperation(requestType, serviceType);
							operations[key] = operation;
						}
						if (operation.ServiceType == serviceType && operation.RequestType == requestType) {
							operation.Methods[verb == "Any" ? "ANY" : verb] = method;
						}
					}
				}
			}
		}

		private static Dictionary<string, ServiceOperation> Operations {
			get {
				lock (_lock) {
					if (_operations == null) {
						var operations = new Dictionary<string, ServiceOperation>(StringComparer.OrdinalIgnoreCase);
						foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)) {
							AddServices(operations, assembly);
						}
						_operations = operations;
					}
					return _operations;
				}
			}
		}

		/// <summary>
		/// Registers the services of <paramref name="assemblies"/> (the services of the loaded assemblies are found
		/// on first use anyway).
		/// </summary>
		public static void Register(params Assembly[] assemblies) {
			Dictionary<string, ServiceOperation> operations = Operations;
			lock (_lock) {
				foreach (Assembly assembly in assemblies) {
					AddServices(operations, assembly);
				}
			}
		}

		/// <summary>
		/// The operation whose request DTO is named <paramref name="requestName"/>, or null.
		/// </summary>
		public static ServiceOperation FindOperation(string requestName) {
			if (string.IsNullOrEmpty(requestName)) {
				return null;
			}
			return Operations.TryGetValue(requestName, out ServiceOperation operation) ? operation : null;
		}

		/// <summary>
		/// Reads <paramref name="requestJson"/> into the request DTO of <paramref name="operation"/>, calls the
		/// service method for <paramref name="httpMethod"/> and returns its result.
		/// </summary>
		public static object Execute(ServiceOperation operation, string httpMethod, string requestJson,
				IRequestContext requestContext) {
			MethodInfo method = operation.GetMethod(httpMethod);
			if (method == null) {
				throw new HttpException(405, $"{operation.ServiceType.Name} does not accept {httpMethod} {operation.RequestType.Name}");
			}
			object request = string.IsNullOrWhiteSpace(requestJson)
				? Activator.CreateInstance(operation.RequestType)
				: JsonSerializer.DeserializeFromString(requestJson, operation.RequestType);
			var service = (Service)Activator.CreateInstance(operation.ServiceType);
			service.RequestContext = requestContext;
			try {
				return method.Invoke(service, new[] { request });
			} catch (TargetInvocationException e) when (e.InnerException != null) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		public void ProcessRequest(HttpContext context) {
			ProcessRequest(new HttpContextWrapper(context));
		}

		public void ProcessRequest(HttpContextBase context) {
			HttpRequestBase request = context.Request;
			HttpResponseBase response = context.Response;
			string requestName = request.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
			ServiceOperation operation = FindOperation(requestName);
			if (operation == null) {
				response.StatusCode = 404;
				response.Write($"No service accepts {requestName}");
				return;
			}
			string requestJson;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) {
				requestJson = reader.ReadToEnd();
			}
			object result;
			try {
				result = Execute(operation, request.HttpMethod, requestJson, new HttpRequestContext(request));
			} catch (Exception e) {
				response.StatusCode = e is HttpException httpException ? httpException.GetHttpCode() : 500;
				response.ContentType = "application/json";
				response.Write(JsonSerializer.SerializeToString(new Dictionary<string, ResponseStatus> {
					["responseStatus"] = new ResponseStatus {
						ErrorCode = e.GetType().Name,
						Message = e.Message
					}
				}));
				return;
			}
			if (result == null) {
				return;
			}
			if (result is byte[] bytes) {
				response.ContentType = "application/octet-stream";
				response.BinaryWrite(bytes);
				return;
			}
			response.ContentType = "application/json";
			response.Write(JsonSerializer.SerializeToString(result, result.GetType()));
		}
	}
}
