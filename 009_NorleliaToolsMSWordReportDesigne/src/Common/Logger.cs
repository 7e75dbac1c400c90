using System.Security;
using System.Security.Principal;
using System.Diagnostics;

namespace Norlelia.Tools.MSWordReportDesigner.Common
{
	public class Logger {

		private string _logSource = "MS Word Report Designer";
		private string _logName = "Application";

		internal Logger() {
		}

		public void Log(EventLogEntryType level, string message, string description = "") {
			// Creating an event source needs administrative rights, so the first log call under an
			// ordinary user may be unable to write and is skipped.
			try {
				if (!EventLog.SourceExists(_logSource)) {
					EventLog.CreateEventSource(_logSource, _logName);
				}
			} catch (SecurityException) {
				return;
			}

			if (!string.IsNullOrEmpty(description)) {
				// A non-empty description is appended after a blank line; empty or null leaves the
				// message unchanged.
				message = string.Format("{0}\n\nDescription: {1}", message, description);
			}
			new EventLog {
				Source = _logSource
			}.WriteEntry(message, level);
		}

		public void ErrorLog(string message, string description = "") {
			this.Log(EventLogEntryType.Error, message, description);
		}

		public void WarningLog(string message, string description = "") {
			this.Log(EventLogEntryType.Warning, message, description);
		}

		public void InformationLog(string message, string description = "") {
			this.Log(EventLogEntryType.Information, message, description);
		}
	}
}
