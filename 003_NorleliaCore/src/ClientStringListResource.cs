/*
 * Serves a client-side localized string list as bytes. Fetch asks the ClientStringListManager
 * singleton for the list with the given name in the given culture and encodes the result as UTF-8.
 * The cache identity joins the resource name with the culture name.
 */
namespace Norlelia.Core
{
	using System.Globalization;
	using System.Text;
	
	///<summary>
	/// Контроллер для работы с запросами к клиентским локализациям
	///</summary>
	public class ClientStringListResource: BaseResourceFetcher
	{
		#region Fields: Private

		private readonly string _resourceName;

		private readonly CultureInfo _cultureInfo;
		#endregion

		#region Constructors: Public

		public ClientStringListResource(string resourceName, CultureInfo cultureInfo) {
			_resourceName = resourceName;
			_cultureInfo = cultureInfo;
		}
		#endregion

		#region Methods: Public

		public override byte[] Fetch() {
			var result = ClientStringListManager.Instance.GetStringList(_resourceName, _cultureInfo);
			return Encoding.UTF8.GetBytes(result);
		}

		public override string GetResourceUniqueIdentity() {
			// Throws NullReferenceException if the culture passed to the constructor was null.
			return _resourceName + _cultureInfo.Name;
		}

		#endregion
	}
}
