/*
 * Defines user-scoped extra properties, their collection and a resolver that discovers them by
 * reflection. The resolver accepts only properties whose attribute sets IsUserProperty, and caches
 * reflected PropertyInfo arrays per type.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Concurrent;
	using System.Reflection;

	#region Class: UserProperty

	public class UserProperty : ExtraProperty
	{
		#region Constructors: Public

		public UserProperty(string name, Type type) : base(name, type) {
		}
		#endregion
	}

	#endregion

	#region Class: UserPropertyCollection

	public class UserPropertyCollection : BaseExtraPropertyCollection<UserProperty>
	{
	}

	#endregion

	#region Class: UserPropertyResolver

	public class UserPropertyResolver : BasePropertyResolver<UserProperty>
	{
		#region Fields: Private

		/// <summary>
		/// Static, so the cache is shared by every resolver instance and thread for the life of the
		/// process.
		/// </summary>
		private static readonly ConcurrentDictionary<Type, PropertyInfo[]> _propertyInfos =
			new ConcurrentDictionary<Type, PropertyInfo[]>();

		#endregion

		#region Methods: Protected

		protected override bool TryGetPropertyInfosFromStorage(Type key, out PropertyInfo[] propertyInfos) {
			return _propertyInfos.TryGetValue(key, out propertyInfos);
		}

		protected override void SetPropertyInfosToStorage(Type key, PropertyInfo[] propertyInfos) {
			// The indexer overwrites, so concurrent stores for the same type keep whichever array
			// is written last.
			_propertyInfos[key] = propertyInfos;
		}

		protected override UserProperty CreateProperty(string name, Type propertyType) {
			return new UserProperty(name, propertyType);
		}

		protected override bool CheckPropertyAttribute(MetaTypePropertyAttribute propertyAttribute) {
			return propertyAttribute.IsUserProperty;
		}
		#endregion
	}

	#endregion
}
