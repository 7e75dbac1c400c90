namespace Norlelia.Core.Licensing
{

	/// <summary>
	/// How a user came to hold a license.
	/// </summary>
	public enum SysLicSource
	{
		/// <summary>
		/// Assigned to the user directly.
		/// </summary>
		Manual,

		/// <summary>
		/// Held through one of the user's roles.
		/// </summary>
		Role
	}
}
