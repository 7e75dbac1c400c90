namespace Norlelia.Core.ContentGeneration
{
	#region Interface: IConfigurationRuntimeDirectoryProvider

	/// <summary>
	/// Gives the folder that the configuration's run-time content is generated into.
	/// </summary>
	public interface IConfigurationRuntimeDirectoryProvider
	{
		/// <summary>
		/// Full path of the configuration's run-time folder.
		/// </summary>
		string GetConfigurationRuntimeDirectory();
	}

	#endregion
}
