namespace Norlelia.UI.WebControls
{
	#region Enum: ParameterMode

	/// <summary>
	/// How the value of a client parameter is written into the script.
	/// </summary>
	public enum ParameterMode
	{
		Value,
		Raw
	}

	#endregion
}
