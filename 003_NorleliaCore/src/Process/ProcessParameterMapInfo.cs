namespace Norlelia.Core.Process
{
	#region Using

	using System;

	#endregion

	#region Class: ProcessParameterMapInfo

	/// <summary>
	/// Reference to a process parameter taken from a macro: the element that holds the parameter
	/// (empty for a parameter of the process itself) and the parameter.
	/// </summary>
	public class ProcessParameterMapInfo
	{

		#region Constructors: Public

		public ProcessParameterMapInfo(string parameterUId) : this(string.Empty, parameterUId) { }

		public ProcessParameterMapInfo(string schemaElementUId, string parameterUId) {
			SchemaElementUId = string.IsNullOrEmpty(schemaElementUId) ? Guid.Empty : new Guid(schemaElementUId);
			ParameterUId = string.IsNullOrEmpty(parameterUId) ? Guid.Empty : new Guid(parameterUId);
		}

		public ProcessParameterMapInfo(Guid schemaElementUId, Guid parameterUId) {
			SchemaElementUId = schemaElementUId;
			ParameterUId = parameterUId;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Identifier of the element that holds the parameter, or empty.
		/// </summary>
		public Guid SchemaElementUId { get; private set; }

		/// <summary>
		/// Identifier of the parameter.
		/// </summary>
		public Guid ParameterUId { get; private set; }

		/// <summary>
		/// Meta path of the entity column read through the parameter, or empty.
		/// </summary>
		public string SubParameterMetaPath { get; set; }

		/// <summary>
		/// The macro text the reference was taken from.
		/// </summary>
		public string ParameterMacros { get; set; }

		/// <summary>
		/// Path of the parameter in the parameter store.
		/// </summary>
		public string MapPath {
			get {
				return SchemaElementUId == Guid.Empty
					? FlowSchemaGeneratorUtilities.GetProcessParameterPath(ParameterUId)
					: FlowSchemaGeneratorUtilities.GetProcessParameterPath(ParameterUId, SchemaElementUId);
			}
		}

		#endregion

	}

	#endregion

}
