namespace Norlelia.Core.ServiceModelContract;

using System.Runtime.Serialization;

/// <summary>
/// Represents the response of the StartTextCodeAuthFlow method.
/// </summary>
[DataContract]
public class StartTextCodeAuthFlowResponse
{
	/// <summary>
	/// Gets or sets a value indicating whether the method returns success.
	/// </summary>
	[DataMember(Name = "success")]
	public bool Success {
		get; set;
	}

	/// <summary>
	/// Gets or sets the message that is returned as the result of the method.
	/// </summary>
	[DataMember(Name = "message")]
	public string Message {
		get; set;
	}

	/// <summary>
	/// Gets or sets the event code that is returned as the result of the method.
	/// </summary>
	[DataMember(Name = "eventCode", EmitDefaultValue = false)]
	public string EventCode {
		get; set;
	}
}
