namespace Norlelia.Common
{
	#region Enum: MessageType

	/// <summary>
	/// Kind of a message shown to the user or written to the log.
	/// </summary>
	public enum MessageType
	{
		Debug,
		Information,
		Warning,
		Error,
		Info = Information
	}

	#endregion
}
