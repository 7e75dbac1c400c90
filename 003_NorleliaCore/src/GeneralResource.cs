/*
 * Serves a named entry from the general resource storage as bytes through the base class helper. A
 * null or empty resource name returns null without a lookup. The cache identity joins the manager
 * name and the resource name.
 */
namespace Norlelia.Core
{
	using Norlelia.Common;


	///<summary>
	/// Контроллер для работы с запросами к общему хранилищу ресурсов
	///</summary>
	public class GeneralResource: BaseResourceFetcher
	{
		#region Fields: Private

		private readonly string _resourceManagerName;

		private readonly string _resourceName;
		#endregion

		#region Constructors: Public

		public GeneralResource(string resourceManagerName, string resourceName) {
			_resourceName = resourceName;
			_resourceManagerName = resourceManagerName;
		}
		#endregion

		#region Methods: Public

		public override byte[] Fetch() {
			if (!string.IsNullOrEmpty(_resourceName)) {
				return GetResourceFromGeneralResources(_resourceManagerName, _resourceName);
			}
			return null;
		}

		public override string GetResourceUniqueIdentity() {
			return _resourceManagerName + _resourceName;
		}

		#endregion

	}
}
