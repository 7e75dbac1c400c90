namespace Norlelia.Core
{
	#region UsingDirectives

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Reflection;
	using Norlelia.Common;

	#endregion

	#region Class: BasePropertyResolver<TProperty>

	/// <summary>
	/// Property resolver base class.
	/// </summary>
	/// <typeparam name="TProperty">Available extra properties elements type.</typeparam>
	public abstract class BasePropertyResolver<TProperty> where TProperty : ExtraProperty
	{
		#region Methods: Protected

		/// <summary>
		/// Receive reflection properties view of the type for analysis.
		/// </summary>
		/// <param name="key">Type data.</param>
		/// <param name="propertyInfos">Reflection properties view of the type.</param>
		/// <returns></returns>
		protected abstract bool TryGetPropertyInfosFromStorage(Type key, out PropertyInfo[] propertyInfos);

		/// <summary>
		/// Save reflection properties view of the type analysis.
		/// </summary>
		/// <param name="key">Type data.</param>
		/// <param name="propertyInfos">Reflection properties view of the type.</param>
		protected abstract void SetPropertyInfosToStorage(Type key, PropertyInfo[] propertyInfos);

		/// <summary>
		/// Create additional item search after logic analysis.
		/// </summary>
		/// <param name="name">Property name.</param>
		/// <param name="propertyType">Property type.</param>
		/// <returns>Item additional allowe properties.</returns>
		protected abstract TProperty CreateProperty(string name, Type propertyType);

		/// <summary>
		///  Check if it is possible to create properties in collection of additional properties by property meta attribute.
		/// </summary>
		/// <param name="propertyAttribute">Metadata attributes object property</param>
		/// <returns></returns>
		protected abstract bool CheckPropertyAttribute(MetaTypePropertyAttribute propertyAttribute);

		#endregion

		#region Methods: Private

		/// <summary>
		/// Only properties that carry MetaTypePropertyAttribute and are accepted by the subclass
		/// rule are kept; the result keeps reflection order.
		/// </summary>
		private PropertyInfo[] FilterProperties(IEnumerable<PropertyInfo> propertyInfos) {
			return propertyInfos.Where(propertyInfo => {
				var metaTypePropertyAttribute = Attribute.GetCustomAttribute(
					propertyInfo, typeof(MetaTypePropertyAttribute)) as MetaTypePropertyAttribute;
				return metaTypePropertyAttribute != null && CheckPropertyAttribute(metaTypePropertyAttribute);
			}).ToArray();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Analyze and define additional properties for the specified type.
		/// </summary>
		/// <param name="sourceType">Type data for analysis.</param>
		/// <param name="extraProperties">Collection of allowed additional properties.</param>
		public void ResolveProperties(Type sourceType, Collection<TProperty> extraProperties) {
			ValidateUtilities.CheckArgumentNull(sourceType, "sourceType");
			ValidateUtilities.CheckArgumentNull(extraProperties, "extraProperties");
			PropertyInfo[] propertyInfos;
			// The storage caches the filtered list per type; on a miss the type is reflected once
			// and the result is cached.
			if (!TryGetPropertyInfosFromStorage(sourceType, out propertyInfos)) {
				// GetProperties returns only public properties, so non-public ones can never
				// become extra properties.
				propertyInfos = sourceType.GetProperties();
				var propertyInfosFiltered = FilterProperties(propertyInfos);
				extraProperties.AddRange(propertyInfosFiltered.Select(
					propertyInfo => CreateProperty(propertyInfo.Name, propertyInfo.PropertyType)));
				// An empty result is stored as null, so a cached type with no matching properties
				// still counts as a hit and adds nothing.
				SetPropertyInfosToStorage(sourceType, propertyInfosFiltered.Length > 0 ? propertyInfosFiltered : null);
			}
			else if (propertyInfos != null) {
				// On a cache hit, new property objects are still created on each call, so each
				// collection gets its own instances.
				extraProperties.AddRange(propertyInfos.Select(
					propertyInfo => CreateProperty(propertyInfo.Name, propertyInfo.PropertyType)));
			}
		}

		#endregion
	}

	#endregion
}
