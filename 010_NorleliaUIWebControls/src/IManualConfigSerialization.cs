namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using Norlelia.UI.WebControls.Utilities.Json;

	#endregion

	#region Interface: IManualConfigSerialization

	/// <summary>
	/// An object that writes its own client configuration.
	/// </summary>
	public interface IManualConfigSerialization
	{
		/// <summary>
		/// Writes the client configuration of the object.
		/// </summary>
		/// <param name="writer">Writer of the client configuration.</param>
		/// <param name="owner">The object whose configuration holds this one; null for a top object.</param>
		void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null);
	}

	#endregion
}
