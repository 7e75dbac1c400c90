namespace Norlelia.Core
{

	#region Class: BaseDesignModeItemDescriptor

	/// <summary>
	/// Base descriptor of a designer item of a class (property or event).
	/// </summary>
	public abstract class BaseDesignModeItemDescriptor : BaseDesignModeDescriptor
	{

		#region Constructors: Protected

		protected BaseDesignModeItemDescriptor() {
		}

		protected BaseDesignModeItemDescriptor(BaseDesignModeItemDescriptor source) : base(source) {
			MetaPropertyName = source.MetaPropertyName;
			Group = source.Group;
			OverrideResources = source.OverrideResources;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Short name of the item in the serialized metadata.
		/// </summary>
		public string MetaPropertyName { get; set; }

		/// <summary>
		/// Name of the group the item belongs to.
		/// </summary>
		public string Group { get; set; }

		/// <summary>
		/// Whether the item's resources override those of the base class.
		/// </summary>
		public bool OverrideResources { get; set; }

		#endregion

		#region Methods: Internal

		internal virtual void Apply(DesignModeItemAttribute attribute) {
			Name = attribute.Name;
			MetaPropertyName = attribute.MetaPropertyName;
			Group = attribute.Group;
			Position = attribute.Position;
			UsageType = attribute.UsageType;
			OverrideResources = attribute.OverrideResources;
			if (!string.IsNullOrEmpty(attribute.ResourceManager)) {
				ResourceManagerName = attribute.ResourceManager;
			}
			if (!string.IsNullOrEmpty(attribute.CaptionResourceItem)) {
				CaptionResourceItem = attribute.CaptionResourceItem;
			}
		}

		#endregion

	}

	#endregion

}
