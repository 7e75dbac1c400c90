namespace Norlelia.Core
{

	#region Class: DesignModeEventDescriptor

	/// <summary>
	/// Descriptor of an event that a class shows in the designer.
	/// </summary>
	public class DesignModeEventDescriptor : BaseDesignModeItemDescriptor
	{

		#region Constructors: Public

		public DesignModeEventDescriptor() {
		}

		public DesignModeEventDescriptor(DesignModeEventDescriptor source) : base(source) {
			foreach (DesignModeEventArgumentDescriptor argument in source.Arguments) {
				Arguments.Add(new DesignModeEventArgumentDescriptor(argument) { Event = this });
			}
		}

		#endregion

		#region Properties: Public

		private DesignModeEventArgumentDescriptorCollection _arguments;
		/// <summary>
		/// Arguments of the event.
		/// </summary>
		public DesignModeEventArgumentDescriptorCollection Arguments {
			get {
				return _arguments ?? (_arguments = new DesignModeEventArgumentDescriptorCollection());
			}
		}

		#endregion

	}

	#endregion

}
