namespace Norlelia.Core
{

	#region Class: DesignModeGroupDescriptor

	/// <summary>
	/// Descriptor of a group of designer items.
	/// </summary>
	public class DesignModeGroupDescriptor : BaseDesignModeDescriptor
	{

		#region Constructors: Public

		public DesignModeGroupDescriptor() {
		}

		public DesignModeGroupDescriptor(DesignModeGroupDescriptor source) : base(source) {
		}

		#endregion

	}

	#endregion

}
