/*
 * Read-only options a query carries to say whether process execution data is wanted, whether
 * background mode is forced, and which execution options apply.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;
	using Norlelia.Core.ServiceModelContract;

	#region Interface: IQueryProcessExecutionData

	public interface IQueryProcessExecutionData
	{
		#region Properties: Public

		bool IncludeProcessExecutionData { get; }

		bool ForceBackgroundMode { get; }

		ProcessExecutionOptions ProcessExecutionOptions { get; }

		#endregion
	}

	#endregion
}
