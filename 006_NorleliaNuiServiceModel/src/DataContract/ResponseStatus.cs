/*
 * Defines the error status returned with responses: a code, a message, a stack trace, field-level
 * errors and metadata.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Newtonsoft.Json;

	[DataContract]
	public class ResponseError
	{
		/// <summary>
		/// Every ResponseError member has EmitDefaultValue false, so null members are left out of
		/// the output. Order fixes the member sequence from 1 to 4.
		/// </summary>
		[DataMember(IsRequired = false, EmitDefaultValue = false, Order = 1)]
		public string ErrorCode { get; set; }
		
		[DataMember(IsRequired = false, EmitDefaultValue = false, Order = 2)]
		public string FieldName { get; set; }
		
		[DataMember(IsRequired = false, EmitDefaultValue = false, Order = 3)]
		public string Message { get; set; }
		
		[DataMember(IsRequired = false, EmitDefaultValue = false, Order = 4)]
		public Dictionary<string, string> Meta { get; set; }
	}
	
	/// <summary>
	/// Each member carries both a DataMember order and an explicit JsonProperty name, so data
	/// contract and Json.NET serialization keep the same layout.
	/// </summary>
	[DataContract]
	public class ResponseStatus
	{
		
		[DataMember(Order = 1)]
		[JsonProperty(PropertyName = "ErrorCode")]
		public string ErrorCode { get; set; }
		
		[DataMember(Order = 2)]
		[JsonProperty(PropertyName = "Message")]
		public string Message { get; set; }
		
		[DataMember(Order = 3)]
		[JsonProperty(PropertyName = "StackTrace")]
		public string StackTrace { get; set; }
		
		[DataMember(Order = 4)]
		[JsonProperty(PropertyName = "Errors")]
		public List<ResponseError> Errors { get; set; }
		
		[DataMember(Order = 5)]
		[JsonProperty(PropertyName = "Meta")]
		public Dictionary<string, string> Meta { get; set; }

		public ResponseStatus() {}

		public ResponseStatus(string errorCode) {
			ErrorCode = errorCode;
		}

		/// <summary>
		/// Chains to the single-argument constructor, so ErrorCode is set before Message.
		/// </summary>
		public ResponseStatus(string errorCode, string message) : this(errorCode) {
			Message = message;
		}
	}

}
