namespace Norlelia.Core
{

	#region Class: DesignModePropertyChangeHandlerDescriptor

	/// <summary>
	/// Descriptor of an action the designer performs when a property changes.
	/// </summary>
	public class DesignModePropertyChangeHandlerDescriptor : BaseDesignModeDescriptor
	{

		#region Constructors: Public

		public DesignModePropertyChangeHandlerDescriptor() {
			TwoDirectional = true;
		}

		public DesignModePropertyChangeHandlerDescriptor(DesignModePropertyChangeHandlerAttribute attribute) {
			Name = attribute.Name;
			Property = attribute.Property;
			Values = attribute.Values;
			Action = attribute.Action;
			ActionValue = attribute.ActionValue;
			DependedProperties = attribute.DependedProperties;
			TwoDirectional = attribute.TwoDirectional;
			ListFilter = attribute.ListFilter;
		}

		public DesignModePropertyChangeHandlerDescriptor(DesignModePropertyChangeHandlerDescriptor source)
				: base(source) {
			Property = source.Property;
			Values = source.Values;
			Action = source.Action;
			ActionValue = source.ActionValue;
			DependedProperties = source.DependedProperties;
			TwoDirectional = source.TwoDirectional;
			ListFilter = source.ListFilter;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name of the property whose change starts the action.
		/// </summary>
		public string Property { get; set; }

		/// <summary>
		/// Values, separated by semicolons, at which the action runs.
		/// </summary>
		public string Values { get; set; }

		/// <summary>
		/// The action.
		/// </summary>
		public DesignModePropertyChangeHandlerAction Action { get; set; }

		/// <summary>
		/// Value of the action.
		/// </summary>
		public object ActionValue { get; set; }

		/// <summary>
		/// Names of the properties the action applies to.
		/// </summary>
		public string DependedProperties { get; set; }

		/// <summary>
		/// Whether the handler works in both directions.
		/// </summary>
		public bool TwoDirectional { get; set; }

		/// <summary>
		/// Filter of the list item requested by the action.
		/// </summary>
		public string ListFilter { get; set; }

		#endregion

	}

	#endregion

}
