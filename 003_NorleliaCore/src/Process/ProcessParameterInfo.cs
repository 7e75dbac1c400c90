namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;

	#endregion

	#region Class: ProcessParameterInfo

	/// <summary>
	/// Run-time description of a process parameter in the flow engine: where its value comes from
	/// (a constant, a mapping to another parameter, a script) and the value itself.
	/// </summary>
	[Serializable]
	public class ProcessParameterInfo
	{

		#region Properties: Public

		/// <summary>
		/// Parameter name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Kind of the value source.
		/// </summary>
		public ProcessSchemaParameterValueSource Source { get; set; }

		/// <summary>
		/// Value: a constant, the path of the mapped parameter, or the script text.
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// Source kind as set in the schema.
		/// </summary>
		public ProcessSchemaParameterValueSource InitialSource { get; set; }

		/// <summary>
		/// Value as set in the schema.
		/// </summary>
		public string InitialValue { get; set; }

		/// <summary>
		/// Identifier of the data value type of the parameter.
		/// </summary>
		public Guid DataValueTypeUId { get; set; }

		/// <summary>
		/// Whether the value must be read from the parameter store rather than worked out.
		/// </summary>
		public bool MustReadFromParameterStore { get; set; }

		/// <summary>
		/// Paths of the parameters a script value reads, with the macros that name them.
		/// </summary>
		public Dictionary<string, string> ProcessParameterInfoPathes { get; set; }

		/// <summary>
		/// Meta paths of the entity columns read through the parameter, by column value name.
		/// </summary>
		public Dictionary<string, string> SubParameterMetaPathSet { get; set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns a copy whose dictionaries are copies as well.
		/// </summary>
		public ProcessParameterInfo Clone() {
			var clone = (ProcessParameterInfo)MemberwiseClone();
			if (ProcessParameterInfoPathes != null) {
				clone.ProcessParameterInfoPathes = new Dictionary<string, string>(ProcessParameterInfoPathes);
			}
			if (SubParameterMetaPathSet != null) {
				clone.SubParameterMetaPathSet = new Dictionary<string, string>(SubParameterMetaPathSet);
			}
			return clone;
		}

		#endregion

	}

	#endregion

}
