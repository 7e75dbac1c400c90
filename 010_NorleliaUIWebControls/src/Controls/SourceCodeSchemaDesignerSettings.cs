namespace Norlelia.UI.WebControls.Controls
{
	/// <summary>
	/// Defines SourceCodeSchema custom events args.
	/// </summary>
	public class SourceCodeSchemaItemEventArgs : BaseSchemaItemEventArgs
	{

	}

	/// <summary>
	/// Defines SourceCodeSchema settings.
	/// </summary>
	public class SourceCodeSchemaDesignerSettings : BaseSchemaDesignerSettings<Core.SourceCodeSchema>
	{
		/// <summary>
		/// Creates new instance of SourceCodeSchemaDesignerSettings.
		/// </summary>
		public SourceCodeSchemaDesignerSettings() : base(new System.Guid("{817D0DDE-8F1A-4085-BCC6-4D47D64CD810}"))
		{
		}
	}
}
