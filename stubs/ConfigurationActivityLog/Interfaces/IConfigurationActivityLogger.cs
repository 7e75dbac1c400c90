// Stand-in for the vendor's configuration activity log library (assembly ConfigurationActivityLog): the writer of
// configuration activity log records.
namespace Sellezo.ConfigurationActivityLog.Abstractions.Interfaces
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Core;
	using Sellezo.ConfigurationActivityLog.Abstractions.Models;

	/// <summary>
	/// Writes configuration activity log records.
	/// </summary>
	public interface IConfigurationActivityLogger
	{
		/// <summary>
		/// Whether the activity log is kept at all.
		/// </summary>
		bool IsFeatureEnabled { get; }

		void Log(UserConnection userConnection, ConfigurationActivityLogModel model);

		void UpdateExistingLogRecord(UserConnection userConnection, Guid recordId, Dictionary<string, object> values);
	}
}
