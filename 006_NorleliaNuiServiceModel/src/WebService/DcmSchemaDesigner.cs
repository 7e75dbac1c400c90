/*
 * Designer for DCM schemas, taken from UserConnection.DcmSchemaManager. It reuses an existing item
 * through a shallow clone with a fresh descriptor and instance, and it reinitializes system
 * elements every time contract changes are applied. It also switches schemas on or off by UId and
 * validates a formula against a schema built from the request data.
 */
using System;
using Norlelia.Core;
using Norlelia.Core.DcmProcess;
using Norlelia.Core.Process;
using Norlelia.Nui.ServiceModel.DataContract;

namespace Norlelia.Nui.ServiceModel.WebService
{
	#region Class: DcmSchemaDesigner

	public class DcmSchemaDesigner : BaseProcessSchemaDesigner<DcmSchema>
	{

		#region Constructors: Public

		public DcmSchemaDesigner(UserConnection userConnection) : base(userConnection) {
		}

		#endregion

		#region Properties: Protected

		protected override ISchemaManager SchemaManager {
			get {
				return UserConnection.DcmSchemaManager;
			}
		}

		#endregion

		#region Methods: Protected

		protected override ISchemaManagerItem GetExistingManagerItem(ContractBaseProcessSchema<DcmSchema> schema,
				ISchemaManagerItem existingManagerItem) {
			var result = (ISchemaManagerItem<DcmSchema>)
				((ISchemaManagerItem<DcmSchema>)existingManagerItem).CloneShallow();
			result.Descriptor = new SchemaManagerItemDescriptor();
			result.Instance = new DcmSchema(SchemaManager);
			return result;
		}

		protected override void ApplyChanges(ContractBaseProcessSchema<DcmSchema> schema, ISchemaManagerItem managerItem) {
			base.ApplyChanges(schema, managerItem);
			var dcmSchema = managerItem.Instance as DcmSchema;
			// Runs after the base has applied the contract, so it acts on the updated schema.
			dcmSchema.ReinitializeSystemElements();
		}

		#endregion

		#region Methods: Public

		public void SetEnabled(SetEnabledDcmSchemaRequest request) {
			foreach (var itemUid in request.Items) {
				// An item that is not a valid Guid string throws FormatException, after earlier
				// items have already been passed to SetEnabled.
				System.Guid realUid = new System.Guid(itemUid);
				var dmcSchemaManager = SchemaManager as DcmSchemaManager;
				dmcSchemaManager.SetEnabled(realUid, request.Enabled);
			}
		}

		public ProcessFormulaValidationInfo ValidateFormulaValue(ValidateDcmFormula validationConfig) {
			var managerItem = FindExistingSchemaManagerItem(validationConfig);
			// With no stored item, a new one is created; otherwise the clone from
			// GetExistingManagerItem is used, so the stored instance is not changed by applying
			// the request.
			managerItem = managerItem == null ? CreateManagerItem(validationConfig) :
				GetExistingManagerItem(validationConfig, managerItem);
			ApplyChanges(validationConfig, managerItem);
			BaseProcessSchema _schema = managerItem.Instance as BaseProcessSchema;
			return ValidateSchemaFormulaValue(validationConfig, _schema);
		}

		#endregion

	}

	#endregion
}
