namespace Norlelia.WebApp
{
	using System;
	using System.Configuration;
	using System.Web;
	using System.Web.Configuration;
	using Norlelia.Core;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Process;
	using Norlelia.Core.ServiceModelContract;
	using Norlelia.Nui.ServiceModel.DataContract;

	#region Class: Global

	/// <summary>
	/// The program's start: creates the application connection from the "norlelia" section group of Web.config and
	/// keeps it in Application["AppConnection"], where the services and handlers read it.
	/// </summary>
	public class Global : HttpApplication
	{

		#region Fields: Private

		private static bool _isDependenciesInitialized;

		#endregion

		#region Methods: Protected

		protected void Application_Start(object sender, EventArgs e) {
			Configuration configuration = WebConfigurationManager.OpenWebConfiguration("~");
			var sectionGroup = (AppConfigurationSectionGroup)configuration.GetSectionGroup("norlelia");
			sectionGroup.RootConfiguration = configuration;
			Application["AppConnection"] = Start(sectionGroup);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates the application connection from the section group (its RootConfiguration set), reads its workspace,
		/// binds the program's dependencies and starts the process services (their user connection: the session's, else
		/// the system one). The bindings are made once a process: a later start (the tests make
		/// one on purpose) keeps those of the first, and so do the process services.
		/// </summary>
		public static AppConnection Start(AppConfigurationSectionGroup sectionGroup) {
			var appConnection = new AppConnection();
			appConnection.Initialize(sectionGroup);
			appConnection.InitializeWorkspace(ConfigurationManager.AppSettings["DefaultWorkspaceName"] ?? "Default",
				() => {
					if (!_isDependenciesInitialized) {
						InitializeDependencies(appConnection);
						_isDependenciesInitialized = true;
					}
				});
			ProcessServiceProvider.GetInstance().StartServices(userInfo => GetUserConnection(appConnection));
			return appConnection;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// The user connection of the current session, the system one outside a session.
		/// </summary>
		private static UserConnection GetUserConnection(AppConnection appConnection) {
			return HttpContext.Current?.Session?["UserConnection"] as UserConnection ??
				appConnection.SystemUserConnection;
		}

		/// <summary>
		/// Binds what Core's module and the services resolve from the container: the application connection, its
		/// system user connection, the user connection of the current session (the system one outside a session),
		/// Core's module, the contract's entity serializer, the services' process condition converter and Core's script
		/// session (the formulas and conditions of processes).
		/// </summary>
		private static void InitializeDependencies(AppConnection appConnection) {
			CoreApiContainer.Bind<AppConnection>().ToConstant(appConnection);
			CoreApiContainer.Bind<IAppInfo>().ToConstant(appConnection);
			CoreApiContainer.Bind<SystemUserConnection>().ToMethod(
				context => (SystemUserConnection)appConnection.SystemUserConnection);
			CoreApiContainer.Bind<UserConnection>().ToMethod(context => GetUserConnection(appConnection));
			CoreApiContainer.Bind<IEntitySerializer>().To<EntitySerializer>();
			ClassFactory.ReBind<IProcessDataContractFilterConverter, ProcessDataContractFilterConverter>();
			ClassFactory.ReBind<IScriptSession, ScriptSession>();
			CoreApiContainer.Load(new CoreModule());
		}

		#endregion

	}

	#endregion

}
