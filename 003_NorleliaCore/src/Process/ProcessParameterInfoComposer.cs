/*
 * Merges a process's stored parameter mapping definitions with the per-instance mapping state kept
 * in an injected parameter store. GetComposedParameterMappings builds a new dictionary from
 * Clone() of each given item, then overlays source, value and the store-read flag from the store's
 * entries for that process. UpdateParameterInfoValue goes the other way: it marks a mapping as
 * read-from-store, saves it and writes the new value to the same store, so a later compose for
 * that process picks up the flag.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Process.Configuration;

	internal class ProcessParameterInfoComposer : IProcessParameterInfoComposer, IProcessParameterInfoUpdater
	{

		#region Fields: Private

		private readonly IProcessParameterStore _processParameterStore;

		#endregion

		#region Constructors: Public

		public ProcessParameterInfoComposer(IProcessParameterStore processParameterStore) {
			_processParameterStore = processParameterStore;
		}

		#endregion

		#region Methods: Private
	
		/// <summary>
		/// Only paths present in both dictionaries change; store entries with no match in the
		/// result are ignored. Value is copied only when Source differs, while
		/// MustReadFromParameterStore is copied every time. Example: result has Source A and value
		/// 5, store has Source B and value 7, so the result becomes B and 7; with equal sources the
		/// result keeps 5.
		/// </summary>
		private void ApplyRuntimeSourceValues(Dictionary<string, ProcessParameterInfo> currentParameters,
			Dictionary<string, ProcessParameterInfo> resultParameters) {
			currentParameters.ForEach(parameterKeyValue => {
				string parameterPath = parameterKeyValue.Key;
				ProcessParameterInfo resultParameterInfo;
				if (resultParameters.TryGetValue(parameterPath, out resultParameterInfo)) {
					var currentParameterInfo = parameterKeyValue.Value;
					if (resultParameterInfo.Source != currentParameterInfo.Source) {
						resultParameterInfo.Source = currentParameterInfo.Source;
						resultParameterInfo.Value = currentParameterInfo.Value;
					}
					resultParameterInfo.MustReadFromParameterStore = currentParameterInfo.MustReadFromParameterStore;
				}
			});
		}

		#endregion

		#region Methods: Private

		private Dictionary<string, ProcessParameterInfo> CloneParametersMapInfo(
			Dictionary<string, ProcessParameterInfo> parameterMappings) {
			var resultParameterMappings = new Dictionary<string, ProcessParameterInfo>();
			parameterMappings.ForEach(element => {
				var parameterInfo = element.Value.Clone();
				resultParameterMappings.Add(element.Key, parameterInfo);
			});
			return resultParameterMappings;
		}

		#endregion

		#region Methods: Public

		public Dictionary<string, ProcessParameterInfo> GetComposedParameterMappings(Guid processUId,
			Dictionary<string, ProcessParameterInfo> parameterMappings) {
			// Overrides are written onto the clones, so the items in the caller's dictionary are
			// not the objects modified.
			var resultParameterMappings = CloneParametersMapInfo(parameterMappings);
			Dictionary<string, ProcessParameterInfo> currentParameterMappings =
				_processParameterStore.GetParametersMapInfo(processUId);
			// An empty store result means no runtime overrides, and the clones are returned
			// unchanged.
			if (currentParameterMappings.Count > 0) {
				ApplyRuntimeSourceValues(currentParameterMappings, resultParameterMappings);
			}
			return resultParameterMappings;
		}

		public void UpdateParameterInfoValue<T>(Guid processUId, ProcessParameterInfo parameterInfo,
			string parameterPath, T value) {
			IProcessParameterStore processParameterStore = _processParameterStore;
			// With a null parameterInfo only the value is stored and the saved mapping info is
			// left as it was.
			if (parameterInfo != null) {
				// Clearing value and source makes readers of this mapping take the value from the
				// store instead.
				parameterInfo.Value = null;
				parameterInfo.Source = ProcessSchemaParameterValueSource.None;
				parameterInfo.MustReadFromParameterStore = true; 
				processParameterStore.SaveParameterInfo(processUId, parameterPath, parameterInfo);
			} 
			// The dynamic cast binds the call at run time to the SetParameterValue overload
			// matching the value's actual type rather than T.
			processParameterStore.SetParameterValue(processUId, parameterPath, (dynamic)value);
		}

		#endregion

	}
}
