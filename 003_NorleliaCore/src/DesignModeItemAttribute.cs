namespace Norlelia.Core
{
	using System;

	#region Class: DesignModeItemAttribute

	/// <summary>
	/// Base attribute of an item (property or event) that a class shows in the designer.
	/// </summary>
	public abstract class DesignModeItemAttribute : Attribute
	{

		#region Constructors: Protected

		protected DesignModeItemAttribute() {
			UsageType = DesignModeUsageType.General;
		}

		protected DesignModeItemAttribute(string name) : this() {
			Name = name;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name of the class member the item describes.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Short name of the item in the serialized metadata.
		/// </summary>
		public string MetaPropertyName { get; set; }

		/// <summary>
		/// Name of the designer group the item belongs to.
		/// </summary>
		public string Group { get; set; }

		/// <summary>
		/// Position of the item in its group.
		/// </summary>
		public int Position { get; set; }

		/// <summary>
		/// Where the item is shown.
		/// </summary>
		public DesignModeUsageType UsageType { get; set; }

		/// <summary>
		/// Name of the resource manager that holds the item's captions.
		/// </summary>
		public string ResourceManager { get; set; }

		/// <summary>
		/// Resource item name of the caption, when it differs from the default one.
		/// </summary>
		public string CaptionResourceItem { get; set; }

		/// <summary>
		/// Whether the item's resources override those of the base class.
		/// </summary>
		public bool OverrideResources { get; set; }

		#endregion

	}

	#endregion

}
