namespace Norlelia.Core.ConfigurationBuild
{
	#region Interface: IAppConfigurationBuilder

	/// <summary>
	/// Regenerates the static content of the configuration.
	/// </summary>
	public interface IAppConfigurationBuilder
	{
		/// <summary>
		/// Regenerates the content of the changed schemas.
		/// </summary>
		void BuildChanged();

		/// <summary>
		/// Regenerates the content of all schemas.
		/// </summary>
		void BuildAll();
	}

	#endregion
}
