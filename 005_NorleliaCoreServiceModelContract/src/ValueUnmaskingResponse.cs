namespace Norlelia.Core.ServiceModelContract
{

	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Represents unmasking value response data contract.
	/// </summary>
	[DataContract]
	public class ValueUnmaskingResponse : BaseResponse
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ValueUnmaskingResponse"/> class.
		/// </summary>
		public ValueUnmaskingResponse()
		{
		}

		/// <summary>
		/// Initializes a successful response with the unmasked value.
		/// </summary>
		/// <param name="unmaskedValue">Unmasked value.</param>
		public ValueUnmaskingResponse(string unmaskedValue)
		{
			// Success is set here explicitly; the parameterless constructor leaves it at whatever
			// BaseResponse defaults to.
			Success = true;
			UnmaskedValue = unmaskedValue;
		}

		/// <summary>
		/// Initializes a failed response with the error message of the exception.
		/// </summary>
		/// <param name="ex">Exception that occurred.</param>
		public ValueUnmaskingResponse(Exception ex)
		{
			Success = false;
			// Only the exception message is passed on; the stack trace and the exception type stay
			// on the server.
			ErrorInfo = new ErrorInfo { Message = ex.Message };
		}

		/// <summary>
		/// Gets or sets the unmasked value.
		/// </summary>
		[DataMember(Name = "unmaskedValue")]
		public string UnmaskedValue { get; set; }
	}
}
