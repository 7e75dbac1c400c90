/*
 * Sets up the ImageLookup value type on top of the lookup type: the constructor gives it a fixed
 * UId, the name ImageLookup and a resource caption, and the client sees it as
 * Norlelia.DataValueType.IMAGELOOKUP.
 */
namespace Norlelia.Core
{
	using System;

	#region Class: ImageLookupDataValueType

	/// <summary>
	/// Reference to an image record, kept as the image identifier.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class ImageLookupDataValueType : LookupDataValueType
	{
		#region Fields: Private

		/// <summary>
		/// Static and read-only, so every ImageLookup instance carries the same UId.
		/// </summary>
		private static readonly Guid _imageLookupDataValueTypeUId = new Guid("{9A1C6E2B-52D4-4B0F-8E3A-6C1F7D2B4E90}");

		#endregion

		#region Constructors: Public

		public ImageLookupDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = _imageLookupDataValueTypeUId;
			Name = "ImageLookup";
			Caption.SetResourceInfo("Norlelia.Core", "ImageLookupDataValueType.Caption", true);
		}

		#endregion

		#region Properties: Public

		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.IMAGELOOKUP";
			}
		}

		#endregion
	}

	#endregion
}
