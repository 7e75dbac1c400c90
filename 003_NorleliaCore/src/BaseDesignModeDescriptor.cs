namespace Norlelia.Core
{
	using Norlelia.Common;

	#region Class: BaseDesignModeDescriptor

	/// <summary>
	/// Base descriptor of a designer element (class, group, property, event).
	/// </summary>
	public abstract class BaseDesignModeDescriptor
	{

		#region Constructors: Protected

		protected BaseDesignModeDescriptor() {
			UsageType = DesignModeUsageType.General;
		}

		protected BaseDesignModeDescriptor(BaseDesignModeDescriptor source) {
			Name = source.Name;
			Position = source.Position;
			UsageType = source.UsageType;
			ResourceManagerName = source.ResourceManagerName;
			CaptionResourceItem = source.CaptionResourceItem;
			_caption = source._caption == null ? null : new LocalizableString(source._caption);
			_description = source._description == null ? null : new LocalizableString(source._description);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name of the element.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Position of the element among its siblings.
		/// </summary>
		public int Position { get; set; }

		/// <summary>
		/// Where the element is shown.
		/// </summary>
		public DesignModeUsageType UsageType { get; set; }

		/// <summary>
		/// Name of the resource manager that holds the element's captions.
		/// </summary>
		public string ResourceManagerName { get; set; }

		/// <summary>
		/// Resource item name of the caption.
		/// </summary>
		public string CaptionResourceItem { get; set; }

		private LocalizableString _caption;
		/// <summary>
		/// Caption of the element.
		/// </summary>
		public LocalizableString Caption {
			get {
				if (_caption == null) {
					_caption = CreateLocalizableString(CaptionResourceItem);
				}
				return _caption;
			}
			set {
				_caption = value;
			}
		}

		private LocalizableString _description;
		/// <summary>
		/// Description of the element.
		/// </summary>
		public LocalizableString Description {
			get {
				if (_description == null) {
					string itemName = CaptionResourceItem;
					if (!string.IsNullOrEmpty(itemName) && itemName.EndsWith(".Caption")) {
						itemName = itemName.Substring(0, itemName.Length - ".Caption".Length) + ".Description";
					} else {
						itemName = null;
					}
					_description = CreateLocalizableString(itemName);
				}
				return _description;
			}
			set {
				_description = value;
			}
		}

		#endregion

		#region Methods: Private

		private LocalizableString CreateLocalizableString(string resourceItemName) {
			if (string.IsNullOrEmpty(ResourceManagerName) || string.IsNullOrEmpty(resourceItemName)) {
				return new LocalizableString();
			}
			return new LocalizableString(ResourceManagerName, resourceItemName);
		}

		#endregion

		#region Methods: Public

		public override string ToString() {
			return Name;
		}

		#endregion

	}

	#endregion

}
