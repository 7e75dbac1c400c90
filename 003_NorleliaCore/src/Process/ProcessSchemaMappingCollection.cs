namespace Norlelia.Core.Process
{
	#region Using

	using System;

	#endregion

	#region Class: ProcessSchemaMappingCollection

	/// <summary>
	/// Mappings of a process schema.
	/// </summary>
	public class ProcessSchemaMappingCollection : BaseProcessSchemaFactoryMetaItemCollection<ProcessSchemaMapping>
	{

		#region Constructors: Public

		public ProcessSchemaMappingCollection() { }

		public ProcessSchemaMappingCollection(ProcessSchemaMappingCollection source) {
			foreach (ProcessSchemaMapping mapping in source) {
				Add(new ProcessSchemaMapping(mapping));
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Finds the mapping of the parameter with the given identifier.
		/// </summary>
		public ProcessSchemaMapping FindByTargetUId(Guid targetUId) {
			foreach (ProcessSchemaMapping mapping in this) {
				if (mapping.TargetUId == targetUId) {
					return mapping;
				}
			}
			return null;
		}

		#endregion

	}

	#endregion

}
