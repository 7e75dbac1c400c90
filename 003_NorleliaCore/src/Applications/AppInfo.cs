namespace Norlelia.Core.Applications
{
	#region Class: AppInfo

	/// <summary>
	/// Descriptor of an application that a package carries.
	/// </summary>
	public class AppInfo
	{
		/// <summary>
		/// Application code.
		/// </summary>
		public string Code { get; set; }
	}

	#endregion
}
