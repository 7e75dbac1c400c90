namespace Norlelia.Core
{
	using System;

	#region Class: DesignModePropertyAttribute

	/// <summary>
	/// Describes a property that a class shows in the designer.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface,
		AllowMultiple = true, Inherited = false)]
	public sealed class DesignModePropertyAttribute : BaseDesignModePropertyAttribute
	{

		#region Constructors: Public

		public DesignModePropertyAttribute() {
			FormatType = DesignModePropertyScriptFormatType.DefType;
			AllowEmpty = true;
		}

		public DesignModePropertyAttribute(string name) : this() {
			Name = name;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// How the value is written to the client script.
		/// </summary>
		public DesignModePropertyScriptFormatType FormatType { get; set; }

		/// <summary>
		/// Format of the client script that sets the value ({0} - object, {1} - value).
		/// </summary>
		public string ClientScriptFormat { get; set; }

		/// <summary>
		/// Editor settings of the property.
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
		/// Whether the property holds an inner object (or collection) shown as a child.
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

		#endregion

	}

	#endregion

}
