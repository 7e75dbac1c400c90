namespace Norlelia.Reports
{
	using DevExpress.XtraReports.UI;

	/// <summary>
	/// Temporary report shown in place of a report that has no content.
	/// </summary>
	public class DefReport : Report
	{
		/// <summary>
		/// Name of the report's only control, which holds the message.
		/// </summary>
		public const string MessageControlName = "NoContentLabel";

		/// <summary>
		/// Initializes a new instance of the <see cref="DefReport"/> class.
		/// </summary>
		public DefReport()
		{
			Name = "DefReport";
			Caption = string.Empty;
			Controls.Add(new XRControl {
				Name = MessageControlName,
				Text = "The selected report has no content."
			});
		}
	}
}
