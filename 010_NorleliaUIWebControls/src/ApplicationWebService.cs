/*
 * Lazily resolves the application-wide manager provider from Application state and, through it,
 * the data value type manager, caching both per service instance so later reads skip the lookups.
 */
namespace Norlelia.UI.WebControls
{
	using Norlelia.Core;

	/// <summary>
	/// Базовый класс для сервисов приложений.
	/// </summary>
	public abstract class ApplicationWebService : BaseWebService
	{

		#region Properties: Public

		/// <summary>
		/// Провайдер менеджеров приложения.
		/// </summary>
		public ManagerProvider AppManagerProvider {
			get {
				// The cast yields null if the entry is missing or of another type, and a null
				// result is not cached, so Application state is read again on the next access.
				if (_appManagerProvider == null) {
					_appManagerProvider = Application["AppManagerProvider"] as ManagerProvider;
				}
				return _appManagerProvider;
			}
		}
		private ManagerProvider _appManagerProvider;

		/// <summary>
		/// Менеджер типов данных.
		/// </summary>
		public DataValueTypeManager DataValueTypeManager {
			get {
				// A flag is used instead of a null check, so even a null result from GetManager is
				// cached and the lookup runs only once; the internal setter also sets the flag so
				// an injected manager is never replaced by a lookup.
				if (_isDataValueTypeManagerActualized) {
					return _dataValueTypeManager;
				}
				_dataValueTypeManager = AppManagerProvider.GetManager("DataValueTypeManager") as DataValueTypeManager;
				_isDataValueTypeManagerActualized = true;
				return _dataValueTypeManager;
			}
			internal set {
				_dataValueTypeManager = value;
				_isDataValueTypeManagerActualized = true;
			}
		}
		private bool _isDataValueTypeManagerActualized = false;
		private DataValueTypeManager _dataValueTypeManager;

		#endregion

	}

}
