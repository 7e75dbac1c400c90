namespace Norlelia.Core.ExpressionEngine
{
	using System.Runtime.Serialization;

	#region Class: ExpressionValidationError

	/// <summary>
	/// An error found in an expression's metadata.
	/// </summary>
	[DataContract]
	public class ExpressionValidationError
	{
	}

	#endregion
}
