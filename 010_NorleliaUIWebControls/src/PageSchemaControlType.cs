/*
 * Describes one configured page-schema control type, built from its assembly-qualified TypeName.
 * Most members resolve and cache their values on first read. One chain runs from TypeName to
 * WebControlType, then to a created Instance, then to the Designer found through the instance's
 * PageDesignerAttribute, and finally to DesignType. IsVisible, IsContainer and CaptionDependences
 * are derived from that chain. Descriptor and CompleteDescriptor call the owning manager's
 * DesignModeTypeResolver with two private callbacks: one expands LocalizableString properties per
 * culture, the other turns Color defaults into integers.
 */
namespace Norlelia.UI.WebControls {
	#region Using Directives

	using System;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.Reflection;
	using System.ComponentModel;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Common;
	using Norlelia.UI.WebControls.Controls;

	#endregion

	/// <summary>
	/// Created only with its owning manager, which supplies the resolver used by both descriptors
	/// and is handed on to the designer.
	/// </summary>
	public class PageSchemaControlType : MetaItem, IManagerItem<IPageSchemaControlInstance> {

		private bool _isDesignTypeInitialized;
		private Type _designType;
		/// <summary>
		/// Uses the designer's ControlDesignType when it has one and falls back to WebControlType.
		/// Reading it therefore creates an Instance and a Designer.
		/// </summary>
		protected Type DesignType {
			get {
				if (_isDesignTypeInitialized) {
					return _designType;
				}
				_designType = (Designer.ControlDesignType != null) ? Designer.ControlDesignType : WebControlType;
				_isDesignTypeInitialized = true;
				return _designType;
			}
		}
		private bool _isCompleteDescriptorInitialized;
		private DesignModeClassDescriptor _completeDescriptor;
		/// <summary>
		/// Makes the same resolver call as Descriptor but asks for AccessToPropertiesAllResources
		/// instead of AccessToPropertiesUser, so the two are cached separately.
		/// </summary>
		internal DesignModeClassDescriptor CompleteDescriptor {
			get {
				if (_isCompleteDescriptorInitialized) {
					return _completeDescriptor;
				}
				_completeDescriptor = PageSchemaControlTypeManager.DesignModeTypeResolver.ResolveClass(Type.GetType(TypeName),
					DesignModeItemKind.Type, DesignModeUsageType.AccessToPropertiesAllResources, OnGetPropertyChildrenDescriptors,
					OnGetExtendedDefValue);
				_isCompleteDescriptorInitialized = true;
				return _completeDescriptor;
			}
		}
		private LocalizableString _caption;
		public LocalizableString Caption {
			get {
				return _caption;
			}
			set {
				// Passes both the stored caption and the new one to LocalizableString.Merge
				// instead of assigning the new value outright.
				_caption = LocalizableString.Merge(_caption, value);
			}
		}
		private DesignModeUsageType _usageType = DesignModeUsageType.AccessToPropertiesOneResource;
		public DesignModeUsageType UsageType {
			get {
				return (_usageType);
			}
			set {
				_usageType = value;
			}
		}
		public string GeneratorTypeName {
			get;
			set;
		}
		private Type _generatorType;
		public Type GeneratorType {
			get {
				// Resolved once from GeneratorTypeName; after that, changing the name does not
				// change the cached type.
				return _generatorType ?? (_generatorType = Type.GetType(GeneratorTypeName));
			}
		}
		private PageSchemaControlGenerator _pageSchemaControlGenerator;
		public PageSchemaControlGenerator PageSchemaControlGenerator {
			get {
				// Every read creates a new generator, and the field keeps only the most recent
				// one. The result is null when GeneratorType does not derive from
				// PageSchemaControlGenerator.
				_pageSchemaControlGenerator = Activator.CreateInstance(GeneratorType) as PageSchemaControlGenerator;
				return _pageSchemaControlGenerator;
			}
		}

		#region IManagerItem Members

		public virtual IManager Manager {
			get {
				return _pageSchemaControlTypeManager;
			}
		}
		public IManagerItem ManagerItem {
			get;
			set;
		}

		#endregion

		public string TypeName { get; set; }

		private Type _webControlType;
		public Type WebControlType {
			get {
				return _webControlType ?? (_webControlType = Type.GetType(TypeName));
			}
		}

		public string ShortTypeName {
			get {
				// Keeps the text before the first comma. For example, "Ns.Button, Ns.Controls"
				// gives "Ns.Button".
				return TypeName.Substring(0, TypeName.IndexOf(","));
			}
		}

		private PageSchemaControlTypeManager _pageSchemaControlTypeManager;
		public PageSchemaControlTypeManager PageSchemaControlTypeManager {
			get {
				return _pageSchemaControlTypeManager;
			}
		}

		public PageSchemaControlType(PageSchemaControlTypeManager pageSchemaControlTypeManager) {
			_pageSchemaControlTypeManager = pageSchemaControlTypeManager;
		}

		/// <summary>
		/// Returns a shallow copy of this control type (same manager, type names and caches).
		/// </summary>
		public override object Clone() {
			return MemberwiseClone();
		}

		#region IManagerItem<IPageSchemaControlInstance> Members

		private IPageSchemaControlInstance _instance;

		/// <summary>
		/// The explicit interface accessors read and write the same _instance field but never
		/// create one. An assigned object that is not an IPageSchemaControlInstance is stored as
		/// null.
		/// </summary>
		object IManagerItem.Instance {
			get {
				return _instance;
			}
			set {
				_instance = value as IPageSchemaControlInstance;
			}
		}
		/// <summary>
		/// Creates the web control on first read and reuses it after that. SafeInstance shares the
		/// field, so whichever of the two is read first creates the object both return.
		/// </summary>
		public IPageSchemaControlInstance Instance {
			get {
				return _instance ?? (_instance = Activator.CreateInstance(WebControlType) as IPageSchemaControlInstance);
			}
			set {
				_instance = value;
			}
		}

		object IManagerItem.SafeInstance {
			get {
				return _instance;
			}
			set {
				_instance = value as IPageSchemaControlInstance;
			}
		}
		public IPageSchemaControlInstance SafeInstance {
			get {
				return _instance ?? (_instance = Activator.CreateInstance(WebControlType) as IPageSchemaControlInstance);
			}
			set {
				_instance = value;
			}
		}

		private bool _isIsVisibleInitialized;
		private bool _isVisible;
		/// <summary>
		/// Asks the created Instance once and caches its answer. The manager relies on this flag to
		/// split items into visible and non-visible lists.
		/// </summary>
		public bool IsVisible {
			get {
				if (_isIsVisibleInitialized) {
					return _isVisible;
				}
				_isVisible = Instance.IsVisibleControl;
				_isIsVisibleInitialized = true;
				return _isVisible;
			}
		}
		private bool _isIsContainerInitialized;
		private bool _isContainer;
		public bool IsContainer {
			get {
				if (_isIsContainerInitialized) {
					return _isContainer;
				}
				// Tested against DesignType, so the designer's design type decides this flag when
				// the designer supplies one.
				_isContainer = typeof(IContainerControl).IsAssignableFrom(DesignType);
				_isIsContainerInitialized = true;
				return _isContainer;
			}
		}

		private bool _isIsWebControlInitialized;
		private bool _isWebControl;
		public bool IsWebControl {
			get {
				if (_isIsWebControlInitialized) {
					return _isWebControl;
				}
				// Resolves the type again instead of using WebControlType. An unresolvable name
				// gives null, and IsAssignableFrom(null) returns false.
				Type type = Type.GetType(TypeName);
				_isWebControl = typeof(WebControl).IsAssignableFrom(type);
				_isIsWebControlInitialized = true;
				return _isWebControl;
			}
		}

		private bool _isInstanceOfInitialized;
		private string _instanceOf;
		public string InstanceOf {
			get {
				if (_isInstanceOfInitialized) {
					return _instanceOf;
				}
				Type type = Type.GetType(TypeName);
				// Reads the class name from the InstanceOfAttributeBase on the control type and
				// caches it.
				var attr = Attribute.GetCustomAttribute(type, typeof(InstanceOfAttributeBase)) as InstanceOfAttributeBase;
				_instanceOf = attr.ClassName;
				_isInstanceOfInitialized = true;
				return _instanceOf;
			}
		}

		#endregion
		#region IManagerItem Members

		Guid IManagerItem.RealUId {
			get {
				return RealUId;
			}
			set {
				RealUId = value;
			}
		}

		#endregion

		private bool _isDescriptorInitialized;
		private DesignModeClassDescriptor _descriptor;
		public DesignModeClassDescriptor Descriptor {
			get {
				if (_isDescriptorInitialized) {
					return _descriptor;
				}
				_descriptor = PageSchemaControlTypeManager.DesignModeTypeResolver.ResolveClass(Type.GetType(TypeName),
					DesignModeItemKind.Type, DesignModeUsageType.AccessToPropertiesUser, OnGetPropertyChildrenDescriptors,
					OnGetExtendedDefValue);
				_isDescriptorInitialized = true;
				return _descriptor;
			}
		}

		/// <summary>
		/// For a LocalizableString property, adds one string child per culture in
		/// GeneralResourceStorage.Cultures. Each child is named after the culture, bound to the
		/// Value property, defaults to an empty string, and copies the parent's ViewName and
		/// IsReadOnly. It returns false for every other type.
		/// </summary>
		private bool OnGetPropertyChildrenDescriptors(Type extendedPropertyType, DesignModePropertyDescriptor descriptor) {
			if (extendedPropertyType == typeof(LocalizableString)) {
				foreach (var culture in GeneralResourceStorage.Cultures) {
					DesignModePropertyDescriptorCollection properties = descriptor.Properties;
					var sp = new DesignModePropertyDescriptor(extendedPropertyType.GetProperty("Value"), descriptor);
					sp.Name = culture.Name;
					sp.PropertyType = PropertyType.String;
					sp.ViewName = descriptor.ViewName;
					sp.DefValue = string.Empty;
					sp.IsReadOnly = descriptor.IsReadOnly;
					properties.Add(sp);
				}
				return true;
			}
			return false;
		}

		private bool OnGetExtendedDefValue(Type extendedPropertyType, ref object value) {
			if (extendedPropertyType == typeof(Color)) {
				// Replaces a Color default with its ARGB integer. For example, opaque red becomes
				// -65536 (0xFFFF0000).
				var color = (Color)value;
				value = color.ToArgb();
				return true;
			}
			return false;
		}

		private bool _isDesignerInitialized;
		private PageSchemaControlDesigner _designer;
		public PageSchemaControlDesigner Designer {
			get {
				if (_isDesignerInitialized) {
					return _designer;
				}
				// The designer type comes from the PageDesignerAttribute on the actual instance
				// type. The new designer is given this type's manager.
				PageDesignerAttribute pageDesignerAttribute = Attribute.GetCustomAttribute(Instance.GetType(), typeof(PageDesignerAttribute)) as PageDesignerAttribute;
				_isDesignerInitialized = true;
				_designer = Activator.CreateInstance(pageDesignerAttribute.DesignerType) as PageSchemaControlDesigner;
				_designer.PageSchemaControlTypeManager = PageSchemaControlTypeManager;
				return _designer;
			}
		}

		private bool _isCaptionDependencesInitialized;
		private Collection<string> _captionDependences;
		public Collection<string> CaptionDependences {
			get {
				if (_isCaptionDependencesInitialized) {
					return _captionDependences;
				}
				// Cached on first read, so the returned collection is the one the instance held at
				// that moment.
				_captionDependences = Instance.CaptionDependences;
				_isCaptionDependencesInitialized = true;
				return _captionDependences;
			}
		}
	}
}
