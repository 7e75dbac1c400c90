/*
 * Supplies the base property resolver's hooks for extra properties. It selects properties whose
 * MetaTypePropertyAttribute has IsExtraProperty set, and turns each into an ExtraProperty with
 * that property's name and type. Reflected PropertyInfo arrays are cached per type in one static
 * dictionary shared by all instances.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Concurrent;
	using System.Reflection;

	#region Class: ExtraPropertyResolver

	/// <summary>
	/// Finds the schema properties marked as extra properties (<see cref="MetaTypePropertyAttribute.IsExtraProperty"/>).
	/// </summary>
	public class ExtraPropertyResolver : BasePropertyResolver<ExtraProperty>
	{
		#region Fields: Private

		private static readonly ConcurrentDictionary<Type, PropertyInfo[]> _propertyInfos =
			new ConcurrentDictionary<Type, PropertyInfo[]>();

		#endregion

		#region Methods: Protected

		protected override bool TryGetPropertyInfosFromStorage(Type key, out PropertyInfo[] propertyInfos) {
			return _propertyInfos.TryGetValue(key, out propertyInfos);
		}

		protected override void SetPropertyInfosToStorage(Type key, PropertyInfo[] propertyInfos) {
			// The indexer overwrites any existing entry, so two threads storing the same type both
			// succeed and the last write wins.
			_propertyInfos[key] = propertyInfos;
		}

		protected override ExtraProperty CreateProperty(string name, Type propertyType) {
			return new ExtraProperty(name, propertyType);
		}

		protected override bool CheckPropertyAttribute(MetaTypePropertyAttribute propertyAttribute) {
			return propertyAttribute.IsExtraProperty;
		}

		#endregion
	}

	#endregion
}
