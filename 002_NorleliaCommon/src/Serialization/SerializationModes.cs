namespace Norlelia.Common.Serialization
{
	/// <summary>
	/// Serialization mode.
	/// </summary>
	internal enum SerializationModes
	{
		/// <summary>
		/// Without options.
		/// </summary>
		None = 0,

		/// <summary>
		/// With contract-less, allow private fields and compression.
		/// </summary>
		ContractlessAllowPrivateWithCompression = 1
	}
}
