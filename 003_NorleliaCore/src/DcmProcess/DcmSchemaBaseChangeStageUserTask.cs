/*
 * Serves as the schema-level base for user tasks that move a record to a different DCM stage. It
 * keeps the id of the stage column. Its parameter collection is built lazily and always includes a
 * Guid parameter named RecordId with a fixed UId.
 */
namespace Norlelia.Core.DcmProcess
{
	using System;
	using Common;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Process;

	#region Class: DcmSchemaBaseChangeStageUserTask

	/// <include file='schema.xml' path='//Class/Summary/node()'/>
	public class DcmSchemaBaseChangeStageUserTask : ProcessSchemaUserTask
	{
		#region Constants: Private

		/// <summary>
		/// RecordId parameter UId.
		/// </summary>
		private static readonly Guid RecordIdParameterUId = new Guid("{6B1B4B49-1C52-4D89-9E1E-3D7B661AD9E0}");

		#endregion

		#region Properties: Public

		private ProcessSchemaParameterCollection _parameters;

		/// <summary>
		/// Schema parameters.
		/// </summary>
		public override ProcessSchemaParameterCollection Parameters {
			get {
				// The field is assigned before AddRecordIdParameter runs, and that method reads
				// Parameters again. It therefore gets the new collection instead of entering this
				// branch a second time.
				if (_parameters == null) {
					_parameters = new ProcessSchemaParameterCollection {
						ParentMetaSchema = BaseProcessSchema
					};
					AddRecordIdParameter();
				}
				return _parameters;
			}
		}

		/// <summary>
		/// Global identifier of the status setting column.
		/// </summary>
		public Guid StageColumnUId {
			get;
			set;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Adds the parameter RecordId.
		/// </summary>
		private void AddRecordIdParameter() {
			// The fixed UId gives the RecordId parameter the same id in every instance, and this
			// element's UId is recorded as both its container and its creating schema.
			Parameters.Add(new ProcessSchemaParameter() {
					UId = RecordIdParameterUId,
					DataValueTypeUId = DataValueType.GuidDataValueTypeUId,
					Name = "RecordId",
					ContainerUId = UId,
					CreatedInSchemaUId = UId,
					DataValueTypeManager = BaseProcessSchema.DataValueTypeManager
				});
		}

		#endregion

	}

	#endregion
}
