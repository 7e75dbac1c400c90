namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	#region Class: ArrayJsonConverter

	/// <summary>
	/// Base of the converters that write a collection as a JSON array and read it back.
	/// </summary>
	public abstract class ArrayJsonConverter : NorleliaJsonConverter
	{
	}

	#endregion
}
