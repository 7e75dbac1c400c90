namespace Norlelia.Core.Process
{
	/// <summary>
	/// Represents process element marker interface.
	/// </summary>
	public interface IProcessParametersMetaInfo
	{
		/// <summary>
		/// Gets process element parameters.
		/// </summary>
		ProcessSchemaParameterCollection Parameters { get; }

		/// <summary>
		/// Returns the parameter collection for the element.
		/// </summary>
		ProcessSchemaParameterCollection ForceGetParameters();
	}
}
