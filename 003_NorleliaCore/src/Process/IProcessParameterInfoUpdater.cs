namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Common;

	/// <summary>
	/// Represents process element <see cref="ProcessParameterInfo"/> values updater.
	/// </summary>
	interface IProcessParameterInfoUpdater
	{
		/// <summary>
		/// Updates <see cref="PropertyMapInfo{T}.Value"/> in <see cref="PropertyMapInfo{T}"/> proccess element.
		/// </summary>
		/// <typeparam name="T">Specified <see cref="PropertyMapInfo{T}"/> type.</typeparam>
		/// <param name="processUId">Process identifier.</param>
		/// <param name="parameterInfo">Process element <see cref="ProcessParameterInfo"/>.</param>
		/// <param name="parameterPath">Process element parameter path.</param>
		/// <param name="value">Process element <see cref="PropertyMapInfo{T}"/> value.</param>
		void UpdateParameterInfoValue<T>(Guid processUId, ProcessParameterInfo parameterInfo, string parameterPath,
			T value);
	}
}
