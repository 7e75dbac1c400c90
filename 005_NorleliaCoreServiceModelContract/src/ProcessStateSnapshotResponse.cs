/*
 * Turns a ProcessStateSnapshot into a response whose process-level and per-element parameter
 * values serialize as nested JSON objects. Create is the only entry point: it returns null for a
 * null snapshot. Otherwise the private constructor copies both maps into read-only collections and
 * marks the response as successful. Per-element maps are converted entry by entry through
 * ProcessParameterValuesCollection.Create, and both collection types carry
 * DictionaryAsObjectConverter for Json.NET output.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;
	using Newtonsoft.Json;
	using Norlelia.Core.Process;

	[Serializable]
	[DataContract]
	public class ProcessStateSnapshotResponse : BaseResponse
	{
		#region Constructors: Private

		/// <summary>
		/// A null map leaves the matching property null, and Success is set to true whatever the
		/// maps contain.
		/// </summary>
		private ProcessStateSnapshotResponse(IReadOnlyDictionary<string, object> parameterValues, IReadOnlyDictionary<Guid, IReadOnlyDictionary<string, object>> elementParameterValues) {
			ElementParameters = ProcessElementParameterValuesCollection.Create(elementParameterValues);
			Parameters = ProcessParameterValuesCollection.Create(parameterValues);
			Success = true;
		}

		#endregion 

		#region Properties: Public

		/// <summary>
		/// Stores list of parameters by element UId. Aggregated view of ProcessElementParameterValues
		/// </summary>
		[DataMember]
		public IReadOnlyDictionary<Guid, ProcessParameterValuesCollection> ElementParameters { get; set;}
		/// <summary>
		/// Stores parameters in format of "Parameter name" = Value
		/// </summary>
		[DataMember]
		public ProcessParameterValuesCollection Parameters { get; set;}

		#endregion
		#region Methods: Public

		public static ProcessStateSnapshotResponse Create(ProcessStateSnapshot snapshot) {
			if (snapshot != null) {
				return new ProcessStateSnapshotResponse(snapshot.Parameters, snapshot.ElementParameters);
			} else {
				return null;
			}
		}

		#endregion

		#region Nested: ProcessElementParameterValuesCollection

		/// <summary>
		/// Guid-keyed map of per-element parameter collections. For example, an element with
		/// parameter x = 5 is written as { "&lt;element guid&gt;": { "x": 5 } }, because each inner
		/// collection goes through its own converter.
		/// </summary>
		[JsonConverter(typeof(DictionaryAsObjectConverter<Guid, ProcessParameterValuesCollection>))]
		internal class ProcessElementParameterValuesCollection : ReadOnlyObjectDictionary<Guid, ProcessParameterValuesCollection>
		{
			#region Constructors: Private
			private ProcessElementParameterValuesCollection(IDictionary<Guid, ProcessParameterValuesCollection> dictionary) : base(dictionary) {}
			#endregion

			public static ProcessElementParameterValuesCollection Create(IReadOnlyDictionary<Guid, IReadOnlyDictionary<string, object>> values)
			{
				if (values != null) {
					// A null inner map becomes a null entry instead of being dropped, because
					// ProcessParameterValuesCollection.Create returns null for it.
					return new ProcessElementParameterValuesCollection(
						values.ToDictionary(k => k.Key, v => ProcessParameterValuesCollection.Create(v.Value))
					);
				} 
				return null;
			}
		}

		#endregion
	}
}
