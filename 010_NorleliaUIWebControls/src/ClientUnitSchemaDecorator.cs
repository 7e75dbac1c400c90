namespace Norlelia.UI.WebControls
{
	using System;
	using System.Threading;
	using Norlelia.Core;

	/// <summary>
	/// Реализация декоратора для серверной схемы клиентского модуля.
	/// </summary>
	public class ClientUnitSchemaDecorator : CoreClientUnitSchemaDecorator
	{

		/// <summary>
		/// Шаблон функции, возвращающей различия схемы.
		/// </summary>
		public const string SchemaDifferencesTemplate = "schemaDifferences:function(){{\n{1}\n}}";

		/// <summary>
		/// Стандартные модули.
		/// </summary>
		internal static readonly string[] StandardModules = { "'ext-base'", "'norlelia'", "'sandbox'"};

		/// <summary>
		/// Стандартные глобальные объекты.
		/// </summary>
		internal static readonly string[] StandardObjects = { "Ext", "Norlelia", "sandbox"};

		#region Constructors: Public

		/// <param name="appConnection">Объект соединения с приложением.</param>
		public ClientUnitSchemaDecorator(AppConnection appConnection) : base(appConnection) {
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Инициализирует объект текущей сессии.
		/// </summary>
		protected override void InitializeCurrentPrincipal() {
			// Builds a principal with the current identity, no roles and a session name that is
			// unique on every call ("SystemSession" plus a new GUID), so no two decorator sessions
			// share a name.
			Thread.CurrentPrincipal = new NorleliaPrincipal(Thread.CurrentPrincipal.Identity, new string[0],
				"SystemSession" + Guid.NewGuid());
		}

		#endregion

	}
}
