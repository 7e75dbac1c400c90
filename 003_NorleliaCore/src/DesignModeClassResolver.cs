/*
 * Builds a DesignModeClassDescriptor for a type by walking its class chain from the topmost base
 * below object down to the type itself, reading the design mode class, group, property, event,
 * event argument and property change handler attributes declared at each level. A group, property,
 * event or handler declared again lower in the chain under the same name replaces the earlier one,
 * and a redeclared property or event can carry over its base's caption resources. After the walk,
 * properties are bound to the type's reflected members, filtered by usage type and ordered by
 * position, then copied into the descriptor with events, groups and handlers. Values provider
 * types are found by name and cached in a static thread-safe map shared by every resolver.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using Norlelia.Core.Configuration;

	#region Class: DesignModeClassResolver

	/// <summary>
	/// Builds the designer descriptor of a class from its design mode attributes and those of its base classes.
	/// </summary>
	public class DesignModeClassResolver
	{

		#region Fields: Private

		/// <summary>
		/// Keyed by the declaring type's full name, "|" and the provider name, so one short name
		/// can resolve differently per declaring type. A failed lookup caches null as well, so the
		/// assembly scan runs once per key.
		/// </summary>
		private static readonly ConcurrentDictionary<string, Type> _valuesProviderTypes =
			new ConcurrentDictionary<string, Type>();

		/// <summary>
		/// Null when the resolver is built with the parameterless constructor.
		/// </summary>
		private readonly AppConnection _appConnection;

		#endregion

		#region Constructors: Public

		public DesignModeClassResolver() {
		}

		public DesignModeClassResolver(AppConnection appConnection) {
			_appConnection = appConnection;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Application connection the resolver was created for (may be null).
		/// </summary>
		public AppConnection AppConnection {
			get {
				return _appConnection;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Usage types are flags; an item matches when the two values share at least one bit, e.g.
		/// 0b0011 matches a request of 0b0010 but not 0b0100. A zero on either side never matches.
		/// </summary>
		private static bool IsUsageMatch(DesignModeUsageType itemUsageType, DesignModeUsageType usageType) {
			return (itemUsageType & usageType) != 0;
		}

		/// <summary>
		/// Inserting at 0 turns the BaseType walk into a base-first list: for C : B : A it gives
		/// [A, B, C], so C's attributes are applied last and win. An interface has no BaseType, so
		/// its list holds just itself.
		/// </summary>
		private static List<Type> GetHierarchy(Type type) {
			var hierarchy = new List<Type>();
			for (Type current = type; current != null && current != typeof(object); current = current.BaseType) {
				hierarchy.Insert(0, current);
			}
			return hierarchy;
		}

		/// <summary>
		/// Passing false reads only what this exact type declares; the hierarchy walk visits each
		/// level itself, so base attributes are not applied twice.
		/// </summary>
		private static T[] GetAttributes<T>(Type type) where T : Attribute {
			return type.GetCustomAttributes(typeof(T), false).Cast<T>().ToArray();
		}

		/// <summary>
		/// DeclaredOnly plus a manual walk finds private properties of base classes, which
		/// GetProperties does not return for base types. Indexers are skipped, and the most derived
		/// match wins, so a hiding property takes precedence.
		/// </summary>
		private static PropertyInfo FindProperty(Type type, string name) {
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance |
				BindingFlags.DeclaredOnly;
			for (Type current = type; current != null; current = current.BaseType) {
				PropertyInfo[] properties = current.GetProperties(flags);
				PropertyInfo property = properties.FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
				if (property != null) {
					return property;
				}
			}
			return null;
		}

		/// <summary>
		/// Tries the name as given, then prefixed with the namespace; any load error yields null so
		/// the caller moves to the next source.
		/// </summary>
		private static Type FindTypeInAssembly(Assembly assembly, string typeName, string namespaceName) {
			try {
				return assembly.GetType(typeName, false) ??
					(string.IsNullOrEmpty(namespaceName) ? null : assembly.GetType(namespaceName + "." + typeName, false));
			} catch (Exception) {
				return null;
			}
		}

		/// <summary>
		/// Search order: Type.GetType, the declaring type's assembly and namespace, this library's
		/// assembly under Norlelia.Core, then every non-dynamic loaded assembly by simple name,
		/// taking the first WebServiceDesignModeValuesProvider subtype found.
		/// </summary>
		private static Type FindValuesProviderType(string typeName, Type declaringType) {
			Type type = Type.GetType(typeName, false);
			if (type != null) {
				return type;
			}
			type = FindTypeInAssembly(declaringType.Assembly, typeName, declaringType.Namespace) ??
				FindTypeInAssembly(typeof(DesignModeClassResolver).Assembly, typeName, "Norlelia.Core");
			if (type != null) {
				return type;
			}
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				if (assembly.IsDynamic) {
					continue;
				}
				Type[] types;
				try {
					types = assembly.GetTypes();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types.Where(t => t != null).ToArray();
				} catch (Exception) {
					continue;
				}
				type = types.FirstOrDefault(t => t.Name == typeName &&
					typeof(WebServiceDesignModeValuesProvider).IsAssignableFrom(t));
				if (type != null) {
					return type;
				}
			}
			return null;
		}

		/// <summary>
		/// A level whose class attribute has no ResourceManager, or that has no class attribute at
		/// all, keeps the name inherited from the nearest base.
		/// </summary>
		private static string GetResourceManagerName(DesignModeClassAttribute classAttribute,
				string inheritedResourceManagerName) {
			return classAttribute != null && !string.IsNullOrEmpty(classAttribute.ResourceManager)
				? classAttribute.ResourceManager
				: inheritedResourceManagerName;
		}

		/// <summary>
		/// Replacing in place keeps the base item's slot, so a redeclared item sorts where the base
		/// declared it when positions tie.
		/// </summary>
		private static void ReplaceOrAdd<T>(List<T> items, T item, Func<T, bool> isSame) {
			int index = items.FindIndex(i => isSame(i));
			if (index < 0) {
				items.Add(item);
			} else {
				items[index] = item;
			}
		}

		/// <summary>
		/// When an item redeclares a base item and neither overrides resources nor names its own
		/// caption item, the base's manager and caption item are copied. Otherwise empty fields are
		/// filled from the level's manager name and as &lt;declaring type&gt;.&lt;item&gt;.Caption,
		/// e.g. Button.Text.Caption.
		/// </summary>
		private static void ApplyResources(BaseDesignModeItemDescriptor descriptor, BaseDesignModeItemDescriptor previous,
				Type declaringType, string resourceManagerName) {
			bool keepPrevious = previous != null && !descriptor.OverrideResources &&
				string.IsNullOrEmpty(descriptor.CaptionResourceItem);
			if (keepPrevious) {
				descriptor.ResourceManagerName = previous.ResourceManagerName;
				descriptor.CaptionResourceItem = previous.CaptionResourceItem;
				return;
			}
			if (string.IsNullOrEmpty(descriptor.ResourceManagerName)) {
				descriptor.ResourceManagerName = resourceManagerName;
			}
			if (string.IsNullOrEmpty(descriptor.CaptionResourceItem)) {
				descriptor.CaptionResourceItem = declaringType.Name + "." + descriptor.Name + ".Caption";
			}
		}

		/// <summary>
		/// An empty name, an unresolved type or a type outside WebServiceDesignModeValuesProvider
		/// gives null. Each call creates a fresh instance, so descriptors never share a provider.
		/// </summary>
		private WebServiceDesignModeValuesProvider CreateValuesProvider(string typeName, Type declaringType) {
			if (string.IsNullOrEmpty(typeName)) {
				return null;
			}
			Type providerType = _valuesProviderTypes.GetOrAdd(declaringType.FullName + "|" + typeName,
				key => FindValuesProviderType(typeName, declaringType));
			if (providerType == null || !typeof(WebServiceDesignModeValuesProvider).IsAssignableFrom(providerType)) {
				return null;
			}
			return (WebServiceDesignModeValuesProvider)Activator.CreateInstance(providerType);
		}

		/// <summary>
		/// Binds the descriptor to the reflected member, then settles its default value and lets
		/// the caller add child descriptors; both later steps need ExtendedPropertyType and are
		/// skipped without it.
		/// </summary>
		private void FillProperty(DesignModePropertyDescriptor descriptor, Type type,
				OnGetPropertyChildrenDescriptors onGetPropertyChildrenDescriptors,
				OnGetExtendedDefValue onGetExtendedDefValue) {
			PropertyInfo propertyInfo = FindProperty(type, descriptor.Name);
			if (propertyInfo != null) {
				// Read before SetPropertyInfo so a read-only flag from the attribute is combined
				// with the missing-setter check rather than replaced.
				bool isReadOnly = descriptor.IsReadOnly;
				descriptor.SetPropertyInfo(propertyInfo);
				descriptor.IsReadOnly = isReadOnly || !propertyInfo.CanWrite;
			}
			if (descriptor.ExtendedPropertyType == null) {
				return;
			}
			// The callback works on a local copy; the descriptor takes the new value only when it
			// returns true, and only an existing default is offered.
			if (onGetExtendedDefValue != null && descriptor.DefValue != null) {
				object defValue = descriptor.DefValue;
				if (onGetExtendedDefValue(descriptor.ExtendedPropertyType, ref defValue)) {
					descriptor.DefValue = defValue;
				}
			}
			// A value that the attribute gives no default for defaults to that of its type.
			if (descriptor.DefValue == null && descriptor.ExtendedPropertyType.IsValueType) {
				descriptor.DefValue = Activator.CreateInstance(descriptor.ExtendedPropertyType);
			}
			if (onGetPropertyChildrenDescriptors != null) {
				onGetPropertyChildrenDescriptors(descriptor.ExtendedPropertyType, descriptor);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Resolves the descriptor of the class with all its items.
		/// </summary>
		public DesignModeClassDescriptor ResolveClass(Type type) {
			return ResolveClass(type, null, DesignModeItemKind.All, DesignModeUsageType.All, null, null);
		}

		/// <summary>
		/// Resolves the descriptor of the class with the items of the given kinds and usage types.
		/// </summary>
		public DesignModeClassDescriptor ResolveClass(Type type, DesignModeItemKind itemKind,
				DesignModeUsageType usageType) {
			return ResolveClass(type, null, itemKind, usageType, null, null);
		}

		/// <summary>
		/// Resolves the descriptor of the class with the items of the given kinds and usage types.
		/// </summary>
		public DesignModeClassDescriptor ResolveClass(Type type, DesignModeItemKind itemKind,
				DesignModeUsageType usageType, OnGetPropertyChildrenDescriptors onGetPropertyChildrenDescriptors,
				OnGetExtendedDefValue onGetExtendedDefValue) {
			return ResolveClass(type, null, itemKind, usageType, onGetPropertyChildrenDescriptors,
				onGetExtendedDefValue);
		}

		/// <summary>
		/// Resolves the descriptor of a class of the workspace with the items of the given kinds and usage types.
		/// </summary>
		public DesignModeClassDescriptor ResolveClass(Type type, SysWorkspace workspace, DesignModeItemKind itemKind,
				DesignModeUsageType usageType) {
			return ResolveClass(type, workspace, itemKind, usageType, null, null);
		}

		/// <summary>
		/// Resolves the descriptor of a class of the workspace with the items of the given kinds and usage types.
		/// Properties whose usage type has no flag in common with <paramref name="usageType"/> are left out.
		/// </summary>
		/// <param name="type">Described class.</param>
		/// <param name="workspace">Workspace the class belongs to.</param>
		/// <param name="itemKind">Kinds of items to describe.</param>
		/// <param name="usageType">Usage types of items to describe.</param>
		/// <param name="onGetPropertyChildrenDescriptors">Adds the child properties of a property.</param>
		/// <param name="onGetExtendedDefValue">Converts the default value of a property.</param>
		public virtual DesignModeClassDescriptor ResolveClass(Type type, SysWorkspace workspace,
				DesignModeItemKind itemKind, DesignModeUsageType usageType,
				OnGetPropertyChildrenDescriptors onGetPropertyChildrenDescriptors,
				OnGetExtendedDefValue onGetExtendedDefValue) {
			// Every overload ends here, so a null type always throws.
			if (type == null) {
				throw new ArgumentNullException("type");
			}
			var classDescriptor = new DesignModeClassDescriptor(type);
			var properties = new List<DesignModePropertyDescriptor>();
			var events = new List<DesignModeEventDescriptor>();
			var groups = new List<DesignModeGroupDescriptor>();
			var handlers = new List<DesignModePropertyChangeHandlerDescriptor>();
			string resourceManagerName = null;
			bool hasClassAttribute = false;
			foreach (Type current in GetHierarchy(type)) {
				DesignModeClassAttribute classAttribute = GetAttributes<DesignModeClassAttribute>(current).FirstOrDefault();
				// Computed before the attribute check so this level's groups, properties and
				// events use the inherited manager even without a class attribute.
				resourceManagerName = GetResourceManagerName(classAttribute, resourceManagerName);
				if (classAttribute != null) {
					hasClassAttribute = true;
					// UsageType and OverrideResources are overwritten by every level with a class
					// attribute, while prefixes and default names change only when the attribute
					// sets them, so a derived class keeps its base's prefix unless it gives one.
					classDescriptor.UsageType = classAttribute.UsageType;
					classDescriptor.OverrideResources = classAttribute.OverrideResources;
					if (classAttribute.DefNamePrefix != null) {
						classDescriptor.DefNamePrefix = classAttribute.DefNamePrefix;
					}
					if (classAttribute.DefCaptionPrefix != null) {
						classDescriptor.DefCaptionPrefix = classAttribute.DefCaptionPrefix;
					}
					if (classAttribute.DefProperty != null) {
						classDescriptor.DefProperty = classAttribute.DefProperty;
					}
					if (classAttribute.DefEvent != null) {
						classDescriptor.DefEvent = classAttribute.DefEvent;
					}
					classDescriptor.ResourceManagerName = resourceManagerName;
					// Tracks the most derived class that carries a class attribute.
					classDescriptor.CaptionResourceItem = current.Name + ".Caption";
				}
				foreach (DesignModeGroupAttribute attribute in GetAttributes<DesignModeGroupAttribute>(current)) {
					var group = new DesignModeGroupDescriptor {
						Name = attribute.Name,
						Position = attribute.Position,
						UsageType = attribute.UsageType,
						ResourceManagerName = attribute.ResourceManager ?? resourceManagerName,
						CaptionResourceItem = attribute.CaptionResourceItem ??
							current.Name + ".Groups." + attribute.Name + ".Caption"
					};
					// A same-named group from a lower level replaces the base group wholesale; the
					// default caption item is <level>.Groups.<name>.Caption.
					ReplaceOrAdd(groups, group, g => g.Name == group.Name);
				}
				foreach (DesignModePropertyAttribute attribute in GetAttributes<DesignModePropertyAttribute>(current)) {
					var property = new DesignModePropertyDescriptor();
					property.Apply(attribute);
					// Looked up before the replacement so ApplyResources can still see the base
					// declaration.
					DesignModePropertyDescriptor previous = properties.FirstOrDefault(p => p.Name == property.Name);
					ApplyResources(property, previous, current, resourceManagerName);
					property.ValuesProvider = CreateValuesProvider(attribute.ValuesProvider, current);
					ReplaceOrAdd(properties, property, p => p.Name == property.Name);
				}
				foreach (DesignModeEventAttribute attribute in GetAttributes<DesignModeEventAttribute>(current)) {
					var eventDescriptor = new DesignModeEventDescriptor();
					eventDescriptor.Apply(attribute);
					DesignModeEventDescriptor previous = events.FirstOrDefault(e => e.Name == eventDescriptor.Name);
					ApplyResources(eventDescriptor, previous, current, resourceManagerName);
					ReplaceOrAdd(events, eventDescriptor, e => e.Name == eventDescriptor.Name);
				}
				DesignModeEventArgumentAttribute[] argumentAttributes =
					GetAttributes<DesignModeEventArgumentAttribute>(current);
				// Each argument attribute is added to every event collected so far, base events
				// included; an event that already has an argument of that name keeps the one it
				// has.
				foreach (DesignModeEventArgumentAttribute attribute in argumentAttributes) {
					foreach (DesignModeEventDescriptor eventDescriptor in events) {
						if (eventDescriptor.Arguments.FindByName(attribute.Name) != null) {
							continue;
						}
						var argument = new DesignModeEventArgumentDescriptor { Event = eventDescriptor };
						argument.Apply(attribute);
						ApplyResources(argument, null, current, resourceManagerName);
						eventDescriptor.Arguments.Add(argument);
					}
				}
				foreach (DesignModePropertyChangeHandlerAttribute attribute in
						GetAttributes<DesignModePropertyChangeHandlerAttribute>(current)) {
					var handler = new DesignModePropertyChangeHandlerDescriptor(attribute);
					ReplaceOrAdd(handlers, handler, h => h.Name == handler.Name);
				}
			}
			// With no class attribute anywhere, the caption item comes from the resolved type
			// itself.
			if (!hasClassAttribute) {
				classDescriptor.ResourceManagerName = resourceManagerName;
				classDescriptor.CaptionResourceItem = type.Name + ".Caption";
			}
			// An item kind of 0 means everything; the Class kind asks for both properties and
			// events.
			bool withProperties = (itemKind & (DesignModeItemKind.Property | DesignModeItemKind.Class)) != 0 ||
				itemKind == 0;
			bool withEvents = (itemKind & (DesignModeItemKind.Event | DesignModeItemKind.Class)) != 0 ||
				itemKind == 0;
			if (withProperties) {
				// OrderBy is stable, so equal positions keep declaration order with replacements
				// in their base slots.
				foreach (DesignModePropertyDescriptor property in properties.OrderBy(p => p.Position)) {
					if (!IsUsageMatch(property.UsageType, usageType)) {
						continue;
					}
					FillProperty(property, type, onGetPropertyChildrenDescriptors, onGetExtendedDefValue);
					// An item naming no member of the class has no value to show or write.
					if (property.PropertyInfo == null) {
						continue;
					}
					// A property whose class declares design mode events (a control's AjaxEvents) is no value of its
					// own: its events are the events of the class.
					if (property.ExtendedPropertyType != null && GetHierarchy(property.ExtendedPropertyType)
							.Any(t => GetAttributes<DesignModeEventAttribute>(t).Length > 0)) {
						// The merged events join the list before the event pass, so they are
						// filtered by usage and ordered with the class's own events, and dropped
						// if events were not requested.
						foreach (DesignModeEventDescriptor eventDescriptor in ResolveClass(property.ExtendedPropertyType,
								workspace, DesignModeItemKind.Event, usageType, null, null).Events) {
							ReplaceOrAdd(events, eventDescriptor, e => e.Name == eventDescriptor.Name);
						}
						continue;
					}
					classDescriptor.Properties.Add(property);
					if (property.InnerProperty) {
						Type innerType = DesignModeClassDescriptor.GetItemType(property.ExtendedPropertyType);
						if (innerType != null) {
							// Resolved lazily with the same kinds, usage and callbacks, so
							// building this descriptor never recurses into the inner class, even
							// when it refers back to this type.
							property.ClassDescriptorFactory = () => ResolveClass(innerType, workspace, itemKind, usageType,
								onGetPropertyChildrenDescriptors, onGetExtendedDefValue);
						}
						// Inner properties stay in Properties too; one whose item type cannot be
						// determined is listed without a factory.
						classDescriptor.InnerProperties.Add(property);
					}
				}
			}
			if (withEvents) {
				foreach (DesignModeEventDescriptor eventDescriptor in events.OrderBy(e => e.Position)) {
					if (IsUsageMatch(eventDescriptor.UsageType, usageType)) {
						classDescriptor.Events.Add(eventDescriptor);
					}
				}
			}
			// Groups are not filtered by usage type; handlers keep declaration order and are not
			// sorted.
			foreach (DesignModeGroupDescriptor group in groups.OrderBy(g => g.Position)) {
				classDescriptor.Groups.Add(group);
			}
			foreach (DesignModePropertyChangeHandlerDescriptor handler in handlers) {
				classDescriptor.PropertyChangeHandlers.Add(handler);
			}
			return classDescriptor;
		}

		#endregion

	}

	#endregion

}
