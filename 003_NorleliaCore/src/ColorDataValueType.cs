/*
 * Defines the color data value type. It is a short-text type with its own fixed UId, the name
 * "Color" and a localized caption, and it reports a client type name of its own.
 */
namespace Norlelia.Core
{
	using System;

	#region Class: ColorDataValueType

	/// <summary>
	/// Color values, kept as text.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class ColorDataValueType : ShortTextDataValueType
	{
		#region Fields: Private

		private static readonly Guid _colorDataValueTypeUId = new Guid("{4E8B2D71-0C3A-4F56-9B1E-2A7D5C8F3B14}");

		#endregion

		#region Constructors: Public

		public ColorDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = _colorDataValueTypeUId;
			Name = "Color";
			Caption.SetResourceInfo("Norlelia.Core", "ColorDataValueType.Caption", true);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The values are stored as short text like the base type, but this override gives the
		/// client a separate type name, so the client can tell colors from other short text.
		/// </summary>
		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.COLOR";
			}
		}

		#endregion
	}

	#endregion
}
