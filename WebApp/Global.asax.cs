namespace Norlelia.WebApp
{
	using System;
	using System.Configuration;
	using System.Web;
	using System.Web.Configuration;
	using Norlelia.Core;

	#region Class: Global

	/// <summary>
	/// The program's start: creates the application connection from the "norlelia" section group of Web.config and
	/// keeps it in Application["AppConnection"], where the services and handlers read it.
	/// </summary>
	public class Global : HttpApplication
	{

		#region Methods: Protected

		protected void Application_Start(object sender, EventArgs e) {
			Configuration configuration = WebConfigurationManager.OpenWebConfiguration("~");
			var sectionGroup = (AppConfigurationSectionGroup)configuration.GetSectionGroup("norlelia");
			sectionGroup.RootConfiguration = configuration;
			var appConnection = new AppConnection();
			appConnection.Initialize(sectionGroup);
			appConnection.InitializeWorkspace(ConfigurationManager.AppSettings["DefaultWorkspaceName"] ?? "Default");
			Application["AppConnection"] = appConnection;
		}

		#endregion

	}

	#endregion

}
