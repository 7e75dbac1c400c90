/*
 * Reports service health by pinging the database and checking the workspace configuration assembly
 * under a system user connection. GetHealthStatus runs each enabled check, storing its result in a
 * HealthCheckResponse. A skipped check leaves its field null. IsSuccess then treats only an
 * explicit false as failure. The checks to run come from
 * GlobalAppSettings.IncludedHealthCheckOptions, filtered in the setter.
 */
namespace Norlelia.Nui.ServiceModel.ServiceBase
{
	using System.Collections.Generic;
	using System.Linq;
	using DataContract;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	class HealthCheckService : IHealthCheckService
	{
		private static readonly string _healthCheckDbOptionName = "PingDb";
		private static readonly string _healthCheckConfigurationAssemblyOptionName =
			"PingConfigurationAssembly";

		private HashSet<string> _includedHealthCheckOptions;

		internal HealthCheckService(SystemUserConnection systemUserConnection) {
			ValidateUtilities.CheckDependencyNull(systemUserConnection, nameof(systemUserConnection));
			SystemUserConnection = systemUserConnection;
			IncludedHealthCheckOptions = GlobalAppSettings.IncludedHealthCheckOptions;
		}

		private SystemUserConnection SystemUserConnection {
			get;
		}

		private HashSet<string> IncludedHealthCheckOptions {
			get => _includedHealthCheckOptions;
			// Keeps only the known option names, compared case-insensitively. A setting of just
			// "pingdb" enables only the database check. A list holding only unknown names ends up
			// empty, which enables every check.
			set {
				var correctValues = new List<string>() {
					_healthCheckDbOptionName,
					_healthCheckConfigurationAssemblyOptionName
				};
				_includedHealthCheckOptions = new HashSet<string>(value.Where(x => correctValues.Any(c => c.EqualsIgnoreCase(x))));
			}
		}

		/// <summary>
		/// An empty set means no restriction, so every check is enabled.
		/// </summary>
		private bool IsEnabledHealthCheckOption(string optionKey) =>
			IncludedHealthCheckOptions.Count <= 0
				|| IncludedHealthCheckOptions.Any(x => x.EqualsIgnoreCase(optionKey));

		private void CheckDb(HealthCheckResponse status) {
			if (!IsEnabledHealthCheckOption(_healthCheckDbOptionName)) {
				return;
			}
			// An exception from the ping is recorded as a failed ping, not propagated.
			try {
				status.IsDbPingSuccessfull = PingDb();
			}
			catch {
				status.IsDbPingSuccessfull = false;
			}
		}

		private void CheckConfigurationAssembly(HealthCheckResponse status) {
			if (!IsEnabledHealthCheckOption(_healthCheckConfigurationAssemblyOptionName)) {
				return;
			}
			try {
				status.IsConfigurationAssemblyPingSuccessfull = PingWorkspaceAssembly();
			}
			catch {
				status.IsConfigurationAssemblyPingSuccessfull = false;
			}
		}

		/// <summary>
		/// Virtual so that both pings can be overridden, for example to replace real resources.
		/// </summary>
		internal virtual bool PingDb() => DBExecutor.PingDB(SystemUserConnection);

		/// <summary>
		/// Passes only if the workspace assembly exists and the workspace's Name column has been
		/// loaded.
		/// </summary>
		internal virtual bool PingWorkspaceAssembly() {
			return SystemUserConnection.AppConnection.Workspace.WorkspaceAssembly != null
				&& SystemUserConnection.AppConnection.Workspace.IsColumnValueLoaded("Name");
		}

		public HealthCheckResponse GetHealthStatus() {
			var status = new HealthCheckResponse();
			CheckDb(status);
			CheckConfigurationAssembly(status);
			return status;
		}

		/// <summary>
		/// A null result means the check was skipped and does not fail the status; only a false
		/// value does.
		/// </summary>
		public bool IsSuccess(HealthCheckResponse status) {
			if (status.IsDbPingSuccessfull.HasValue && !status.IsDbPingSuccessfull.Value) {
				return false;
			}
			return !status.IsConfigurationAssemblyPingSuccessfull.HasValue
				 || status.IsConfigurationAssemblyPingSuccessfull.Value;
		}
	}
}
