namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Core;

	/// <summary>
	/// Represents <see cref="ProcessParameterInfo"/> values composer
	/// for some processes.
	/// </summary>
	public interface IProcessParameterInfoComposer
	{
		/// <summary>
		/// Gets composed parameter info values for setting.
		/// </summary>
		/// <param name="processUId">Process identifier.</param>
		/// <param name="parameterMappings">Process element <see cref="ProcessParameterInfo"/> values collection.</param>
		Dictionary<string, ProcessParameterInfo> GetComposedParameterMappings(Guid processUId,
			Dictionary<string, ProcessParameterInfo> parameterMappings);
	}
}
