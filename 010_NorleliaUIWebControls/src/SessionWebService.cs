/*
 * Gives the session's user connection and the schema managers reached through it, each resolved
 * once and then cached per service instance. The first access to EntitySchemaManager or
 * SchemaManagerProvider reads the connection from the session, so that session entry must hold a
 * connection object.
 */
namespace Norlelia.UI.WebControls {
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Entities;

	/// <summary> Web-сервис доступа к пользовательской сессии </summary>
	public class SessionWebService : ApplicationWebService {
		/// <summary>
		/// Each flag is kept apart from its value so that a null result is cached too and the
		/// source is not read again.
		/// </summary>
		private bool _isUserConnectionActualized;
		private UserConnection _userConnection;
		private bool _isSchemaManagerProviderActualized;
		private SchemaManagerProvider _schemaManagerProvider;
		private bool _isEntitySchemaManagerActualized;
		private EntitySchemaManager _entitySchemaManager;
		/// <summary> Подключение к базе данных </summary>
		public UserConnection UserConnection {
			get {
				if (_isUserConnectionActualized) {
					return _userConnection;
				}
				_userConnection = (UserConnection)Session["UserConnection"];
				_isUserConnectionActualized = true;
				return _userConnection;
			}
			// Replaces the session value from then on; null is rejected.
			internal set {					
				ValidateUtilities.CheckArgumentNull(value, "UserConnection");
				_userConnection = value;
				_isUserConnectionActualized = true;
			}
		}

		/// <summary> Поставщик менеджеров у схем </summary>
		public SchemaManagerProvider SchemaManagerProvider {
			get {
				if (_isSchemaManagerProviderActualized) {
					return _schemaManagerProvider;
				}
				_schemaManagerProvider = UserConnection.Workspace.SchemaManagerProvider;
				_isSchemaManagerProviderActualized = true;
				return _schemaManagerProvider;
			}
		}

		/// <summary> Менеджер схем сущностей </summary>
		public EntitySchemaManager EntitySchemaManager {
			get {
				if (_isEntitySchemaManagerActualized) {
					return _entitySchemaManager;
				}
				_entitySchemaManager = (SchemaManagerProvider.GetManager("EntitySchemaManager") as EntitySchemaManager);
				_isEntitySchemaManagerActualized = true;
				return _entitySchemaManager;
			}
		}

		protected object GetSettingsValue(string code, Guid adminUnitId) {
			object value;
			SysSettings.TryGetValue(UserConnection, code, out value);
			return value;
		}
	}
}
