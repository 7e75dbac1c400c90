namespace Norlelia.UI.WebControls
{
	#region Enum: PageSchemaGenerationMode

	/// <summary>
	/// Which code the page schema generator produces.
	/// </summary>
	public enum PageSchemaGenerationMode
	{
		PageSchemaClass,
		PageSchemaClassStub,
		Both
	}

	#endregion
}
