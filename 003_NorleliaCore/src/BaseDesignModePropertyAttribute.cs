namespace Norlelia.Core
{

	#region Class: BaseDesignModePropertyAttribute

	/// <summary>
	/// Base attribute of a value item (property or event argument) that a class shows in the designer.
	/// </summary>
	public abstract class BaseDesignModePropertyAttribute : DesignModeItemAttribute
	{

		#region Constructors: Protected

		protected BaseDesignModePropertyAttribute() {
		}

		protected BaseDesignModePropertyAttribute(string name) : base(name) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Default value of the item.
		/// </summary>
		public object DefValue { get; set; }

		/// <summary>
		/// Name of the provider of the item's available values.
		/// </summary>
		public string ValuesProvider { get; set; }

		/// <summary>
		/// Whether a value is required.
		/// </summary>
		public bool IsRequired { get; set; }

		/// <summary>
		/// Whether the value is read only.
		/// </summary>
		public bool IsReadOnly { get; set; }

		#endregion

	}

	#endregion

}
