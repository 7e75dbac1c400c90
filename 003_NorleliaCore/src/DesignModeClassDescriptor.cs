namespace Norlelia.Core
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;

	#region Class: DesignModeClassDescriptor

	/// <summary>
	/// Describes how a class, its properties, events and groups are shown in the designer.
	/// </summary>
	public class DesignModeClassDescriptor : BaseDesignModeDescriptor
	{

		#region Constructors: Public

		public DesignModeClassDescriptor(Type classType) {
			ClassType = classType;
			Name = classType == null ? null : classType.Name;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Described class.
		/// </summary>
		public Type ClassType { get; private set; }

		/// <summary>
		/// Prefix of the names generated for new items of the class.
		/// </summary>
		public string DefNamePrefix { get; set; }

		/// <summary>
		/// Prefix of the captions generated for new items of the class.
		/// </summary>
		public string DefCaptionPrefix { get; set; }

		/// <summary>
		/// Name of the default property.
		/// </summary>
		public string DefProperty { get; set; }

		/// <summary>
		/// Name of the default event.
		/// </summary>
		public string DefEvent { get; set; }

		/// <summary>
		/// Whether the class resources override those of the base class.
		/// </summary>
		public bool OverrideResources { get; set; }

		private DesignModePropertyDescriptorCollection _properties;
		/// <summary>
		/// Properties of the class.
		/// </summary>
		public DesignModePropertyDescriptorCollection Properties {
			get {
				return _properties ?? (_properties = new DesignModePropertyDescriptorCollection());
			}
		}

		private DesignModePropertyDescriptorCollection _innerProperties;
		/// <summary>
		/// Properties of the class that hold inner objects.
		/// </summary>
		public DesignModePropertyDescriptorCollection InnerProperties {
			get {
				return _innerProperties ?? (_innerProperties = new DesignModePropertyDescriptorCollection());
			}
		}

		private DesignModeEventDescriptorCollection _events;
		/// <summary>
		/// Events of the class.
		/// </summary>
		public DesignModeEventDescriptorCollection Events {
			get {
				return _events ?? (_events = new DesignModeEventDescriptorCollection());
			}
		}

		private DesignModeGroupDescriptorCollection _groups;
		/// <summary>
		/// Groups of the class items.
		/// </summary>
		public DesignModeGroupDescriptorCollection Groups {
			get {
				return _groups ?? (_groups = new DesignModeGroupDescriptorCollection());
			}
		}

		private DesignModePropertyChangeHandlerDescriptorCollection _propertyChangeHandlers;
		/// <summary>
		/// Actions performed when properties change.
		/// </summary>
		public DesignModePropertyChangeHandlerDescriptorCollection PropertyChangeHandlers {
			get {
				return _propertyChangeHandlers ??
					(_propertyChangeHandlers = new DesignModePropertyChangeHandlerDescriptorCollection());
			}
		}

		#endregion

		#region Methods: Private

		internal static Type GetItemType(Type type) {
			if (type == null || type == typeof(string)) {
				return null;
			}
			if (type.IsArray) {
				return type.GetElementType();
			}
			if (typeof(IEnumerable).IsAssignableFrom(type)) {
				for (Type current = type; current != null; current = current.BaseType) {
					if (current.IsGenericType && current.GetGenericArguments().Length == 1) {
						return current.GetGenericArguments()[0];
					}
				}
				foreach (Type interfaceType in type.GetInterfaces()) {
					if (interfaceType.IsGenericType &&
							interfaceType.GetGenericTypeDefinition() == typeof(IEnumerable<>)) {
						return interfaceType.GetGenericArguments()[0];
					}
				}
				return null;
			}
			return type;
		}

		private void AddToMap(Dictionary<string, DesignModePropertyMapItem> map, string metaName, string name,
				string inheritanceHierarchy) {
			if (string.IsNullOrEmpty(metaName) || map.ContainsKey(metaName)) {
				return;
			}
			map.Add(metaName, new DesignModePropertyMapItem {
				Name = name,
				MetaName = metaName,
				InheritanceHierarchy = inheritanceHierarchy
			});
		}

		private void GetMetaPropertyNameMap(DesignModeClassResolver resolver,
				Dictionary<string, DesignModePropertyMapItem> map, string inheritanceHierarchy, ICollection<Type> passed) {
			if (ClassType == null || passed.Contains(ClassType)) {
				return;
			}
			passed.Add(ClassType);
			string hierarchy = string.IsNullOrEmpty(inheritanceHierarchy) ? ClassType.Name
				: inheritanceHierarchy + "." + ClassType.Name;
			MethodInfo typeMapMethod = ClassType.GetMethod("GetMetaPropertyNameMap",
				BindingFlags.Public | BindingFlags.Static, null,
				new[] { typeof(Dictionary<string, DesignModePropertyMapItem>), typeof(string) }, null);
			if (typeMapMethod != null) {
				var typeMap = new Dictionary<string, DesignModePropertyMapItem>();
				typeMapMethod.Invoke(null, new object[] { typeMap, hierarchy });
				foreach (DesignModePropertyMapItem item in typeMap.Values) {
					AddToMap(map, item.MetaName, item.Name, item.InheritanceHierarchy);
				}
			}
			foreach (DesignModePropertyDescriptor property in Properties) {
				AddToMap(map, property.MetaPropertyName, property.Name, hierarchy);
			}
			foreach (DesignModeEventDescriptor eventDescriptor in Events) {
				AddToMap(map, eventDescriptor.MetaPropertyName, eventDescriptor.Name, hierarchy);
			}
			foreach (DesignModePropertyDescriptor property in Properties) {
				Type itemType = GetItemType(property.ExtendedPropertyType);
				if (itemType == null || itemType.IsPrimitive || itemType.IsEnum || itemType == typeof(Guid) ||
						itemType == typeof(object)) {
					continue;
				}
				if (!property.InnerProperty && !typeof(IEnumerable).IsAssignableFrom(property.ExtendedPropertyType)) {
					continue;
				}
				DesignModeClassDescriptor itemDescriptor = resolver.ResolveClass(itemType, DesignModeItemKind.All,
					DesignModeUsageType.All);
				itemDescriptor.GetMetaPropertyNameMap(resolver, map, hierarchy, passed);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Fills the map of meta property names to readable names for the class and the classes of its inner
		/// properties. A meta name already in the map is kept.
		/// </summary>
		public void GetMetaPropertyNameMap(DesignModeClassResolver resolver,
				Dictionary<string, DesignModePropertyMapItem> map) {
			GetMetaPropertyNameMap(resolver, map, null, new List<Type>());
		}

		#endregion

	}

	#endregion

}
