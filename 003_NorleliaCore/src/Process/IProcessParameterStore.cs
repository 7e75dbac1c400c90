/*
 * Stores process parameter metadata and values, keyed first by process UId and then by a string
 * parameter path. Parameter info can be saved one path at a time or as a dictionary, and looked up
 * through Find and Get pairs. Values are set through typed overloads and read back either typed,
 * through TryGetParameterValue, or untyped as object. Info and values each have their own removal
 * call per process.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	public interface IProcessParameterStore
	{
		HashSet<string> GetParameterInfoPathes(Guid processUId);

		ProcessParameterInfo FindParameterInfo(Guid processUId, string parameterPath);

		ProcessParameterInfo GetParameterInfo(Guid processUId, string parameterPath);

		/// <summary>
		/// Takes a dictionary keyed by parameter path; it is the bulk form of SaveParameterInfo.
		/// </summary>
		void SaveParametersInfo(Guid processUId, IDictionary<string, ProcessParameterInfo> pathParametersInfo);

		void SaveParameterInfo(Guid processUId, string parameterPath, ProcessParameterInfo parameterInfo);

		void RemoveParametersInfo(Guid processUId);

		Dictionary<string, ProcessParameterInfo> GetParametersMapInfo(Guid processUId);

		HashSet<string> GetProcessParameterPathes(Guid processUId);

		/// <summary>
		/// There is one overload for each of nine types: string, Guid, int, decimal, double, Enum,
		/// DateTime, bool and LocalizableString. TryGetParameterValue mirrors the same nine types.
		/// </summary>
		void SetParameterValue(Guid processUId, string parameterPath, string value);

		void SetParameterValue(Guid processUId, string parameterPath, Guid value);

		void SetParameterValue(Guid processUId, string parameterPath, int value);

		void SetParameterValue(Guid processUId, string parameterPath, decimal value);

		void SetParameterValue(Guid processUId, string parameterPath, double value);

		void SetParameterValue(Guid processUId, string parameterPath, Enum value);

		void SetParameterValue(Guid processUId, string parameterPath, DateTime value);

		void SetParameterValue(Guid processUId, string parameterPath, bool value);

		void SetParameterValue(Guid processUId, string parameterPath, LocalizableString value);

		/// <summary>
		/// Returns the value through the out parameter, with the bool alongside it for the caller
		/// to check.
		/// </summary>
		bool TryGetParameterValue(Guid processUId, string parameterPath, out string value);

		bool TryGetParameterValue(Guid processUId, string parameterPath, out Guid value);

		bool TryGetParameterValue(Guid processUId, string parameterPath, out int value);

		bool TryGetParameterValue(Guid processUId, string parameterPath, out decimal value);
		bool TryGetParameterValue(Guid processUId, string parameterPath, out double value);

		bool TryGetParameterValue(Guid processUId, string parameterPath, out Enum value);

		bool TryGetParameterValue(Guid processUId, string parameterPath, out DateTime value);

		bool TryGetParameterValue(Guid processUId, string parameterPath, out bool value);

		bool TryGetParameterValue(Guid processUId, string parameterPath, out LocalizableString value);

		void RemoveParameterValues(Guid processUId);

		/// <summary>
		/// Untyped counterparts of the typed reads; Find and Get give two forms of the same path
		/// lookup.
		/// </summary>
		object FindParameterValue(Guid processUId, string parameterPath);

		object GetParameterValue(Guid processUId, string parameterPath);

		bool ContainsParameterPath(Guid processUId, string parameterPath);
	}
}
