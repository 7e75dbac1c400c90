namespace Norlelia.Core.Applications.Abstractions.Installation
{
	using System;

	#region Interface: IInstallationLogProvider

	/// <summary>
	/// Keeps installation logs as files of the configuration.
	/// </summary>
	public interface IInstallationLogProvider
	{
		/// <summary>
		/// Saves the current installation log as a file bound to the record <paramref name="recordId"/>.
		/// </summary>
		void SaveLogToSysFile(UserConnection userConnection, Guid recordId, string entitySchemaName, string logFilePath);
	}

	#endregion
}
