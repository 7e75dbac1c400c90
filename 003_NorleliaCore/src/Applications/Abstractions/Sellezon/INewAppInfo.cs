namespace Norlelia.Core.Applications.Abstractions.Sellezon
{
	#region Interface: INewAppInfo

	/// <summary>
	/// Information about an application to create.
	/// </summary>
	public interface INewAppInfo
	{
		/// <summary>
		/// Application name.
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Application code.
		/// </summary>
		string Code { get; set; }
	}

	#endregion
}
