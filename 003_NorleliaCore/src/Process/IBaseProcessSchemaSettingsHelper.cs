/*
 * Reads whether one process is enabled and lists disabled processes as a Guid-to-Guid map; only
 * enabling and disabling also take a user connection.
 */
namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Core;
	using System.Collections.Generic;

	interface IBaseProcessSchemaSettingsHelper
	{
		bool GetIsProcessEnabled(Guid sysSchemaId);

		Dictionary<Guid, Guid> GetDisabledProcesses();

		void EnableProcess(UserConnection userConnection, Guid sysSchemaId);

		void DisableProcess(UserConnection userConnection, Guid sysSchemaId);
	}
}
