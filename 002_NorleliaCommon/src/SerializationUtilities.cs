namespace Norlelia.Common
{
	using System.Runtime.Serialization;

	#region Class: SerializationUtilities

	/// <summary>
	/// Methods that help custom serialization keep a contract version.
	/// </summary>
	public static class SerializationUtilities
	{

		#region Constants: Private

		private const string VersionName = "ContractVersion";

		#endregion

		#region Methods: Public

		/// <summary>
		/// Writes the contract <paramref name="version"/> into <paramref name="info"/>.
		/// </summary>
		public static void AddVersion(SerializationInfo info, uint version) {
			ValidateUtilities.CheckArgumentNull(info, nameof(info));
			info.AddValue(VersionName, version);
		}

		/// <summary>
		/// Reads the contract version from <paramref name="info"/>; 0 when none was written.
		/// </summary>
		public static uint GetVersion(SerializationInfo info) {
			ValidateUtilities.CheckArgumentNull(info, nameof(info));
			foreach (SerializationEntry entry in info) {
				if (entry.Name == VersionName) {
					return (uint)entry.Value;
				}
			}
			return 0;
		}

		#endregion

	}

	#endregion

}
