namespace Norlelia.Core
{

	#region Class: DesignModePropertyMapItem

	/// <summary>
	/// Maps a meta property name of the serialized metadata to the readable property name.
	/// </summary>
	public class DesignModePropertyMapItem
	{

		#region Properties: Public

		/// <summary>
		/// Readable property name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Meta property name.
		/// </summary>
		public string MetaName { get; set; }

		/// <summary>
		/// Names of the classes, from the described one down, the property was found through.
		/// </summary>
		public string InheritanceHierarchy { get; set; }

		#endregion

	}

	#endregion

}
