/*
 * Makes a SOAP 1.1 call described by a WSDL that is downloaded on first use and kept for the
 * object's lifetime. InvokeMethod takes the namespace from the WSDL root, the argument names from
 * the schema element named after the method, and the endpoint from the service's soap:address. It
 * then posts an envelope and reads the result from the response body.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Text;
	using System.Xml.Linq;

	#endregion

	#region Class: SoapInvoker

	/// <summary>
	/// Calls a method of a SOAP web service described by its WSDL (document/literal): the address,
	/// the namespace and the names of the method arguments are read from the WSDL.
	/// </summary>
	public class SoapInvoker
	{

		#region Fields: Private

		private static readonly XNamespace _wsdlNamespace = "http://schemas.xmlsoap.org/wsdl/";
		private static readonly XNamespace _soapNamespace = "http://schemas.xmlsoap.org/wsdl/soap/";
		private static readonly XNamespace _schemaNamespace = "http://www.w3.org/2001/XMLSchema";
		private static readonly XNamespace _envelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
		private readonly Uri _wsdlUri;
		private readonly ICredentials _credentials;
		private XDocument _wsdl;

		#endregion

		#region Constructors: Public

		public SoapInvoker(Uri wsdlUri, ICredentials credentials) {
			_wsdlUri = wsdlUri;
			_credentials = credentials;
		}

		#endregion

		#region Methods: Private

		private XDocument Wsdl {
			get {
				if (_wsdl == null) {
					// The constructor's credentials serve both for this download and for the call
					// itself.
					using (var client = new WebClient { Credentials = _credentials }) {
						_wsdl = XDocument.Parse(client.DownloadString(_wsdlUri));
					}
				}
				return _wsdl;
			}
		}

		private string GetServiceAddress(string serviceName) {
			// Falls back to the first service when none has the given name.
			XElement service = Wsdl.Root.Elements(_wsdlNamespace + "service")
				.FirstOrDefault(item => (string)item.Attribute("name") == serviceName)
				?? Wsdl.Root.Elements(_wsdlNamespace + "service").First();
			XElement address = service.Descendants(_soapNamespace + "address").First();
			return (string)address.Attribute("location");
		}

		private string[] GetArgumentNames(string methodName) {
			// The first schema element named after the method is taken as the request wrapper, and
			// its nested named elements, in document order, as argument names. With no match, no
			// arguments are sent.
			XElement methodElement = Wsdl.Descendants(_schemaNamespace + "element")
				.FirstOrDefault(item => (string)item.Attribute("name") == methodName);
			if (methodElement == null) {
				return new string[0];
			}
			return methodElement.Descendants(_schemaNamespace + "element")
				.Select(item => (string)item.Attribute("name"))
				.Where(name => !string.IsNullOrEmpty(name))
				.ToArray();
		}

		private static string ToXmlValue(object value) {
			if (value == null) {
				return string.Empty;
			}
			// Numbers and dates use the invariant culture, so 1.5 is sent as "1.5" whatever the
			// current culture is.
			if (value is IFormattable formattable) {
				return formattable.ToString(null, CultureInfo.InvariantCulture);
			}
			return value.ToString();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Calls the method and returns the text of its result converted to <typeparamref name="T"/>.
		/// </summary>
		public T InvokeMethod<T>(string serviceName, string methodName, params object[] arguments) {
			string targetNamespace = (string)Wsdl.Root.Attribute("targetNamespace") ?? string.Empty;
			XNamespace methodNamespace = targetNamespace;
			string[] argumentNames = GetArgumentNames(methodName);
			var method = new XElement(methodNamespace + methodName);
			arguments = arguments ?? new object[0];
			// Arguments are paired with names by position, and any surplus on either side is
			// dropped. For names a, b and arguments 1, 2, 3, the body holds a=1 and b=2.
			for (int i = 0; i < arguments.Length && i < argumentNames.Length; i++) {
				method.Add(new XElement(methodNamespace + argumentNames[i], ToXmlValue(arguments[i])));
			}
			var envelope = new XDocument(new XElement(_envelopeNamespace + "Envelope",
				new XElement(_envelopeNamespace + "Body", method)));
			var request = (HttpWebRequest)WebRequest.Create(GetServiceAddress(serviceName));
			request.Method = "POST";
			request.ContentType = "text/xml; charset=utf-8";
			request.Credentials = _credentials;
			// A trailing slash is trimmed from the namespace before the method name is added, so
			// namespace urn:calc/ and method Add give "urn:calc/Add".
			request.Headers.Add("SOAPAction", "\"" + targetNamespace.TrimEnd('/') + "/" + methodName + "\"");
			byte[] body = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
			using (Stream stream = request.GetRequestStream()) {
				stream.Write(body, 0, body.Length);
			}
			string responseText;
			using (var response = (HttpWebResponse)request.GetResponse())
			using (var reader = new StreamReader(response.GetResponseStream())) {
				responseText = reader.ReadToEnd();
			}
			XElement responseBody = XDocument.Parse(responseText).Root.Element(_envelopeNamespace + "Body");
			// The body's first element is taken as the response wrapper and its first child as the
			// result; a missing one gives default(T).
			XElement result = responseBody?.Elements().FirstOrDefault()?.Elements().FirstOrDefault();
			if (result == null) {
				return default(T);
			}
			if (typeof(T) == typeof(object) || typeof(T) == typeof(string)) {
				return (T)(object)result.Value;
			}
			return (T)Convert.ChangeType(result.Value, typeof(T), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Calls a method without arguments.
		/// </summary>
		public T InvokeMethod<T>(string serviceName, string methodName) {
			return InvokeMethod<T>(serviceName, methodName, new object[0]);
		}

		#endregion

	}

	#endregion

}
