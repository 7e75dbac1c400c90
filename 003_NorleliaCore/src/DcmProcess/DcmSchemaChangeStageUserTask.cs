/*
 * Describes a change-stage user task with a fixed target stage. It stores StageColumnUId and
 * NextStageId as metadata under their own names and reads them back. CreateProcessElement copies
 * both values into a new runtime DcmChangeStageUserTask, which compares the record's current stage
 * with NextStageId. Based on that comparison, and on any uncompleted required elements, it decides
 * whether to move the record.
 */
namespace Norlelia.Core.DcmProcess
{
	using System;
	using Common;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Process;

	#region Class: DcmSchemaChangeStageUserTask

	[DesignModeProperty(Name = StageColumnUIdPropertyName)]
	[DesignModeProperty(Name = NextStageIdPropertyName)]
	public sealed class DcmSchemaChangeStageUserTask : DcmSchemaBaseChangeStageUserTask
	{
		
		#region Constants : Private

		private const string StageColumnUIdPropertyName = "StageColumnUId";
		private const string NextStageIdPropertyName = "NextStageId";
		
		#endregion
		
		#region Properties: Public

		public Guid NextStageId {
			get;
			set;
		}

		#endregion

		#region Methods: Protected

		/// <include file='schema.xml' path='//Class/Method[@name="ApplyMetaDataValue"]/node()'/>
		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base call runs first, and the switch ignores keys other than the two stage
			// properties.
			base.ApplyMetaDataValue(reader);
			string innerName = reader.CurrentName;
			switch (innerName) {
				case StageColumnUIdPropertyName:
					StageColumnUId = reader.GetGuidValue();
					break;
				case NextStageIdPropertyName:
					NextStageId = reader.GetGuidValue();
					break;
			}
		}

		#endregion
		
		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Both keys match the cases in ApplyMetaDataValue, so the written values load back
			// into the same properties.
			writer.WriteValue(StageColumnUIdPropertyName, StageColumnUId, Guid.Empty);
			writer.WriteValue(NextStageIdPropertyName, NextStageId, Guid.Empty);
		}

		/// <summary>
		/// Creates an element of the process.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <returns>An element of the process.</returns>
		public DcmChangeStageUserTask CreateProcessElement(UserConnection userConnection) {
			// Each call returns a new instance with a fresh UId, while SchemaElementUId links it
			// back to this schema element.
			return new DcmChangeStageUserTask(userConnection) {
				UId = Guid.NewGuid(),
				SchemaElementUId = UId,
				EntitySchemaUId = EntitySchemaUId,
				StageColumnUId = StageColumnUId,
				NextStageId = NextStageId,
				Name = Name
			};
		}

		#endregion
		
	}

	#endregion
	
}
