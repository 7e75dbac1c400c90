namespace Norlelia.Core
{
	using System;
	using System.Reflection;

	#region Class: DesignModePropertyDescriptor

	/// <summary>
	/// Descriptor of a property that a class shows in the designer.
	/// </summary>
	public class DesignModePropertyDescriptor : BaseDesignModePropertyDescriptor
	{

		#region Constructors: Public

		public DesignModePropertyDescriptor() {
			AllowEmpty = true;
		}

		public DesignModePropertyDescriptor(PropertyInfo propertyInfo) : base(propertyInfo) {
			AllowEmpty = true;
			Path = Name;
		}

		public DesignModePropertyDescriptor(PropertyInfo propertyInfo, DesignModePropertyDescriptor parent)
				: base(propertyInfo) {
			AllowEmpty = true;
			Parent = parent;
			if (parent != null) {
				ResourceManagerName = parent.ResourceManagerName;
				UsageType = parent.UsageType;
				Group = parent.Group;
			}
			Path = parent == null || string.IsNullOrEmpty(parent.Path) ? Name : parent.Path + "." + Name;
		}

		public DesignModePropertyDescriptor(DesignModePropertyDescriptor source) : base(source) {
			FormatType = source.FormatType;
			ClientScriptFormat = source.ClientScriptFormat;
			Editor = source.Editor;
			ForeignPackageEditMode = source.ForeignPackageEditMode;
			AllowEditInherited = source.AllowEditInherited;
			InnerProperty = source.InnerProperty;
			AlwaysVisibleInnerProperty = source.AlwaysVisibleInnerProperty;
			AllowEmpty = source.AllowEmpty;
			MixedCollectionItemTypesProvider = source.MixedCollectionItemTypesProvider;
			Path = source.Path;
			Parent = source.Parent;
			_classDescriptor = source._classDescriptor;
			ClassDescriptorFactory = source.ClassDescriptorFactory;
			foreach (DesignModePropertyDescriptor child in source.Properties) {
				Properties.Add(new DesignModePropertyDescriptor(child));
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// How the value is written to the client script.
		/// </summary>
		public DesignModePropertyScriptFormatType FormatType { get; set; }

		/// <summary>
		/// Format of the client script that sets the value.
		/// </summary>
		public string ClientScriptFormat { get; set; }

		/// <summary>
		/// Editor settings.
		/// </summary>
		public string Editor { get; set; }

		/// <summary>
		/// How the property can be edited in a schema of a foreign package.
		/// </summary>
		public ForeignPackageEditMode ForeignPackageEditMode { get; set; }

		/// <summary>
		/// Whether an inherited value can be edited.
		/// </summary>
		public bool AllowEditInherited { get; set; }

		/// <summary>
		/// Whether the property holds an inner object shown as a child.
		/// </summary>
		public bool InnerProperty { get; set; }

		/// <summary>
		/// Whether the inner property is shown even when it is empty.
		/// </summary>
		public bool AlwaysVisibleInnerProperty { get; set; }

		/// <summary>
		/// Whether an empty value is allowed.
		/// </summary>
		public bool AllowEmpty { get; set; }

		/// <summary>
		/// Type that provides the item types of a mixed collection.
		/// </summary>
		public Type MixedCollectionItemTypesProvider { get; set; }

		/// <summary>
		/// Dotted path of the property from the class it belongs to.
		/// </summary>
		public string Path { get; set; }

		/// <summary>
		/// Parent property of a child property.
		/// </summary>
		public DesignModePropertyDescriptor Parent { get; set; }

		private DesignModeClassDescriptor _classDescriptor;
		/// <summary>
		/// Descriptor of the class of the inner object the property holds (of its items, for a collection); null
		/// for a property that holds no inner object.
		/// </summary>
		public DesignModeClassDescriptor ClassDescriptor {
			get {
				if (_classDescriptor == null && ClassDescriptorFactory != null) {
					_classDescriptor = ClassDescriptorFactory();
				}
				return _classDescriptor;
			}
			set {
				_classDescriptor = value;
			}
		}

		/// <summary>
		/// Resolves <see cref="ClassDescriptor"/> on first use, so that classes which hold themselves resolve.
		/// </summary>
		internal Func<DesignModeClassDescriptor> ClassDescriptorFactory { get; set; }

		private DesignModePropertyDescriptorCollection _properties;
		/// <summary>
		/// Child properties.
		/// </summary>
		public DesignModePropertyDescriptorCollection Properties {
			get {
				return _properties ?? (_properties = new DesignModePropertyDescriptorCollection());
			}
		}

		#endregion

		#region Methods: Internal

		internal void Apply(DesignModePropertyAttribute attribute) {
			base.Apply(attribute);
			FormatType = attribute.FormatType;
			ClientScriptFormat = attribute.ClientScriptFormat;
			Editor = attribute.Editor;
			ForeignPackageEditMode = attribute.ForeignPackageEditMode;
			AllowEditInherited = attribute.AllowEditInherited;
			InnerProperty = attribute.InnerProperty;
			AlwaysVisibleInnerProperty = attribute.AlwaysVisibleInnerProperty;
			AllowEmpty = attribute.AllowEmpty;
			MixedCollectionItemTypesProvider = attribute.MixedCollectionItemTypesProvider;
			Path = Name;
		}

		#endregion

	}

	#endregion

}
