namespace Norlelia.Core.Applications.Abstractions
{
	#region Interface: IFeature

	/// <summary>
	/// Reads the state of a feature by its code.
	/// </summary>
	public interface IFeature
	{
		/// <summary>
		/// Returns whether the feature <paramref name="code"/> is enabled.
		/// </summary>
		bool GetValue(string code);
	}

	#endregion
}
