namespace Norlelia.UI.WebControls.ResourceHandlers
{
	/// <summary>
	/// Represents user personal settings profile.
	/// </summary>
	public class UserProfile
	{

		/// <summary>
		/// Key of user personal settings profile.
		/// </summary>
		public string Key { get; set; }

		/// <summary>
		/// Data of user personal settings profile.
		/// </summary>
		public string Data { get; set; }

		/// <summary>
		/// Determines type of user personal settings profile.
		/// </summary>
		public bool IsDef { get; set; }
	}
}
