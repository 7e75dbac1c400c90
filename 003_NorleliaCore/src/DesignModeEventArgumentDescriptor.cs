namespace Norlelia.Core
{

	#region Class: DesignModeEventArgumentDescriptor

	/// <summary>
	/// Descriptor of an argument of a designer event.
	/// </summary>
	public class DesignModeEventArgumentDescriptor : BaseDesignModePropertyDescriptor
	{

		#region Constructors: Public

		public DesignModeEventArgumentDescriptor() {
		}

		public DesignModeEventArgumentDescriptor(DesignModeEventArgumentDescriptor source) : base(source) {
			Event = source.Event;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The event the argument belongs to.
		/// </summary>
		public DesignModeEventDescriptor Event { get; set; }

		#endregion

	}

	#endregion

}
