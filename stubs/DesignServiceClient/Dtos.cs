// Stand-in for the data objects of the maker's Word reporting design-service client
// (Norlelia.Reporting.Word.DesignServiceClient): the members the Word add-in reads.
namespace Norlelia.Reporting.Word.DesignServiceClient
{
	using System;

	/// <summary>
	/// Outcome of a service call.
	/// </summary>
	public class BaseResponse
	{
		public bool Success { get; set; }

		public string ErrorMessage { get; set; }
	}

	/// <summary>
	/// A Word report as the report list shows it.
	/// </summary>
	public class WordReportMainInfoDto
	{
		public Guid ReportId { get; set; }

		public string Caption { get; set; }
	}

	/// <summary>
	/// The object a report is built on.
	/// </summary>
	public class WordReportMainDataObjectSettingsDto
	{
		public string Caption { get; set; }
	}

	/// <summary>
	/// A Word report's settings.
	/// </summary>
	public class WordReportSettingsDto
	{
		public Guid ReportId { get; set; }

		public WordReportMainDataObjectSettingsDto MainDataObjectSettings { get; set; }
	}

	/// <summary>
	/// The add-in's log, as the client writes to it.
	/// </summary>
	public interface ILogger
	{
		void ErrorLog(string message, string description = "");

		void WarningLog(string message, string description = "");

		void InformationLog(string message, string description = "");
	}

	/// <summary>
	/// A request the server refused or could not answer.
	/// </summary>
	public class SellezoRequestException : Exception
	{
		public SellezoRequestException(string message, Exception innerException = null)
			: base(message, innerException) {
		}
	}
}
