namespace Norlelia.Core.Applications.Abstractions.Sellezon
{
	#region Interface: IAppCreator

	/// <summary>
	/// Creates a new application.
	/// </summary>
	public interface IAppCreator
	{
		/// <summary>
		/// Creates the application that <paramref name="appInfo"/> describes.
		/// </summary>
		AppSellezonResult Create(INewAppInfo appInfo);
	}

	#endregion
}
