namespace Norlelia.Core.Translation
{
	/// <summary>
	/// Outcome of an action on a resource: success, or failure with a message.
	/// </summary>
	public interface IActionResult
	{
		bool IsSuccess { get; }
		string Message { get; }
	}
}
