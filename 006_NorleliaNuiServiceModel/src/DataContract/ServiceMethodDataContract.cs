/*
 * Converts service metadata (ServiceMethod, its request and response, their parameters and
 * parameter values) to and from DataContract classes with camel-case JSON names, using implicit
 * operators in both directions. Converting a method converts its Request and Response through
 * their own operators, and those convert each parameter, its default value and, recursively, its
 * nested item properties. Parameter lists become ObjectCollection dictionaries keyed by each
 * parameter's UId string, and they turn back into lists built from the dictionary values. Captions
 * pass through the ToDictionary and ToLocalizableString extensions, and a null caption stays null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Norlelia.Common;
using Norlelia.Nui.ServiceModel.Extensions;
using Norlelia.Services.Metadata;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	[DataContract]
	public class ServiceMethodDataContract
	{
		[DataMember(Name= "uId")]
		public System.Guid UId { get; set; }

		[DataMember(Name= "name")]
		public string Name { get; set; }

		/// <summary>
		/// Timeout travels under the JSON name requestTimeout.
		/// </summary>
		[DataMember(Name= "requestTimeout")]
		public int Timeout { get; set; }

		[DataMember(Name= "request")]
		public ServiceMethodRequestDataContract Request { get; set; }

		[DataMember(Name= "response")]
		public ServiceMethodResponseDataContract Response { get; set; }

		[DataMember(Name= "caption")]
		public Dictionary<string, string> Caption { get; set; }

		[DataMember(Name = "useAuthInfo")]
		public bool UseAuthInfo { get; set; }

		[DataMember(Name = "soapAction")]
		public string SoapAction { get; set; }

		/// <summary>
		/// Request and Response are converted by the operators below. In this direction those
		/// operators read Parameters without a null check, so the method, its Request and its
		/// Response must all be non-null.
		/// </summary>
		public static implicit operator ServiceMethodDataContract(ServiceMethod method) =>
			new ServiceMethodDataContract {
				UId = method.UId,
				Name = method.Name,
				Timeout = method.Timeout,
				Request = method.Request,
				Response = method.Response,
				Caption = method.Caption?.ToDictionary(),
				UseAuthInfo = method.UseAuthInfo,
				SoapAction = method.SoapAction
			};

		/// <summary>
		/// In this direction the request and response operators turn null into null, but method
		/// itself must be non-null.
		/// </summary>
		public static implicit operator ServiceMethod(ServiceMethodDataContract method) =>
			new ServiceMethod {
				UId = method.UId,
				Name = method.Name,
				Timeout = method.Timeout,
				Request = method.Request,
				Response = method.Response,
				Caption = method.Caption?.ToLocalizableString(),
				UseAuthInfo = method.UseAuthInfo,
				SoapAction = method.SoapAction
			};
	}

	[DataContract]
	public class ServiceMethodRequestDataContract
	{
		[DataMember(Name = "uri")]
		public string Uri { get; set; }

		[DataMember(Name = "contentType")]
		public ServiceContentType ContentType { get; set; }

		/// <summary>
		/// Serialized as httpMethodType; maps to MethodType on ServiceMethodRequest.
		/// </summary>
		[DataMember(Name = "httpMethodType")]
		public HttpMethodType HttpMethodType { get; set; }

		[DataMember(Name = "parameters")]
		public ObjectCollection<ParameterDataContract> Parameters { get; set; }

		/// <summary>
		/// Each parameter is keyed by its UId's ToString text, and ToDictionary throws
		/// ArgumentException if two parameters share a UId. Example: parameters with UIds A and B
		/// give Items with the two keys A and B.
		/// </summary>
		public static implicit operator ServiceMethodRequestDataContract(ServiceMethodRequest request) =>
			new ServiceMethodRequestDataContract {
				ContentType = request.ContentType,
				HttpMethodType = request.MethodType,
				Uri = request.Uri,
				Parameters = new ObjectCollection<ParameterDataContract> {
					Items = request.Parameters.ToDictionary(k => k.UId.ToString(), v => (ParameterDataContract)v)
				}
			};

		public static implicit operator ServiceMethodRequest(ServiceMethodRequestDataContract request) {
			// A null contract gives null, so a ServiceMethod built from a contract with no request
			// gets a null Request.
			if (request == null) {
				return null;
			}
			var serviceMethodRequest = new ServiceMethodRequest {
				ContentType = request.ContentType,
				MethodType = request.HttpMethodType,
				Uri = request.Uri
			};
			// If Parameters or Items is missing, nothing is added. Otherwise the dictionary values
			// are converted and appended, and the UId keys are dropped.
			if (request.Parameters?.Items != null) {
				serviceMethodRequest.Parameters.AddRange(request.Parameters.Items.Values.Select(v => (ServiceParameter)v));
			}
			return serviceMethodRequest;
		}
	}

	[DataContract]
	public class ServiceMethodResponseDataContract
	{
		[DataMember(Name= "contentType")]
		public ServiceContentType ContentType { get; set; }

		[DataMember(Name= "parameters")]
		public ObjectCollection<ParameterDataContract> Parameters { get; set; }

		public static implicit operator ServiceMethodResponseDataContract(ServiceMethodResponse response) =>
			new ServiceMethodResponseDataContract {
				ContentType = response.ContentType,
				Parameters = new ObjectCollection<ParameterDataContract> {
					Items = response.Parameters.ToDictionary(k => k.UId.ToString(), v => (ParameterDataContract)v)
				}
			};

		public static implicit operator ServiceMethodResponse(ServiceMethodResponseDataContract response) {
			if (response == null) {
				return null;
			}
			// The response builds its own collection and assigns it, so Parameters is set, and
			// simply empty, even when the contract has none.
			var responseParameters = new ServiceParameterCollection();
			if (response.Parameters?.Items != null) {
				responseParameters.AddRange(response.Parameters.Items.Values.Select(v => (ServiceParameter)v));
			}
			return new ServiceMethodResponse {
				Parameters = responseParameters,
				ContentType = response.ContentType
			};
		}
	}

	[DataContract]
	public class ParameterDataContract
	{
		[DataMember(Name="uId")]
		public System.Guid UId { get; set; }

		[DataMember(Name="type")]
		public ServiceParameterType Type { get; set; }

		[DataMember(Name="name")]
		public string Name { get; set; }

		[DataMember(Name="path")]
		public string Path { get; set; }

		/// <summary>
		/// Serialized as defValue; maps to ServiceParameter.DefValue.
		/// </summary>
		[DataMember(Name="defValue")]
		public ParameterValueDataContract DefaultValue { get; set; }

		[DataMember(Name="dataValueTypeName")]
		public string DataValueTypeName { get; set; }

		[DataMember(Name="isArray")]
		public bool IsArray { get; set; }

		[DataMember(Name="sequenceElementName")]
		public string SequenceElementName { get; set; }

		[DataMember(Name="isRequired")]
		public bool IsRequired { get; set; }

		/// <summary>
		/// Nested parameters, keyed by UId string as in the request and response collections.
		/// </summary>
		[DataMember(Name="itemProperties")]
		public ObjectCollection<ParameterDataContract> ItemProperties { get; set; }

		[DataMember(Name="caption")]
		public Dictionary<string, string> Caption { get; set; }

		/// <summary>
		/// Converts each ItemProperties entry through this same operator, so nested parameter trees
		/// of any depth are converted. ItemProperties must be non-null; even a leaf parameter gets
		/// an ObjectCollection with empty Items. A null DefValue becomes a null DefaultValue.
		/// </summary>
		public static implicit operator ParameterDataContract(ServiceParameter parameter) => 
			new ParameterDataContract {
				Name = parameter.Name,
				DataValueTypeName = parameter.DataValueTypeName,
				UId = parameter.UId,
				Type = parameter.Type,
				DefaultValue = (ParameterValueDataContract)parameter.DefValue,
				IsArray = parameter.IsArray,
				SequenceElementName = parameter.SequenceElementName,
				IsRequired = parameter.IsRequired,
				ItemProperties = new ObjectCollection<ParameterDataContract> {
					Items = parameter.ItemProperties.ToDictionary(k => k.UId.ToString(), v => (ParameterDataContract)v)
				},
				Path = parameter.Path,
				Caption = parameter.Caption?.ToDictionary()
			};

		public static implicit operator ServiceParameter(ParameterDataContract parameter) {
			if (parameter == null) {
				return null;
			}
			var serviceParameter = new ServiceParameter {
				Name = parameter.Name,
				DataValueTypeName = parameter.DataValueTypeName,
				UId = parameter.UId,
				Type = parameter.Type,
				DefValue = (ServiceParameterValue)parameter.DefaultValue,
				IsArray = parameter.IsArray,
				SequenceElementName = parameter.SequenceElementName,
				IsRequired = parameter.IsRequired,
				Path = parameter.Path,
				Caption = parameter.Caption?.ToLocalizableString()
			};
			// Nested item properties are converted recursively and appended; a null ItemProperties
			// or Items adds nothing.
			if (parameter.ItemProperties?.Items != null) {
				serviceParameter.ItemProperties.AddRange(parameter.ItemProperties.Items.Values.Select(v => (ServiceParameter)v));
			}
			return serviceParameter;
		}
	}

	[DataContract]
	public class ParameterValueDataContract
	{
		[DataMember(Name= "value")]
		public string Value { get; set; }

		[DataMember(Name= "source")]
		public ServiceParameterValueSource Source { get; set; }

		/// <summary>
		/// Null maps to null in both directions, so a parameter with no default value round-trips
		/// as null.
		/// </summary>
		public static implicit operator ParameterValueDataContract(ServiceParameterValue value) =>
			value == null ? null : new ParameterValueDataContract {
				Source = value.Source,
				Value = value.Value
			};

		public static implicit operator ServiceParameterValue(ParameterValueDataContract value) {
			if (value == null) {
				return null;
			}
			return new ServiceParameterValue {
				Source = value.Source,
				Value = value.Value
			};
		}
	}
}
