namespace Norlelia.Tools.MSWordReportDesigner.Authorization
{
	using System.Windows.Forms;
	using Norlelia.Core.ServiceModelClient;
	using Norlelia.Tools.MSWordReportDesigner.Common;
	using Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference;

	/// <summary>
	/// Connection of the add-in to the application server, as the forms use it.
	/// </summary>
	public interface IServiceModelConnection : IClientConnection
	{
		/// <summary>
		/// Settings of the signed-in user.
		/// </summary>
		UserSettings User { get; }

		/// <summary>
		/// Signs in to the server's workspace; failures are shown to the user and give false.
		/// </summary>
		bool Login(string userName, string userPassword, Server server, string solutionName);

		/// <summary>
		/// The data service context of the signed-in workspace.
		/// </summary>
		ReportConnection GetReportConnection(string login, string password);

		/// <summary>
		/// Shows the login form until it ends with OK or Cancel.
		/// </summary>
		DialogResult ShowLoginForm();
	}
}
