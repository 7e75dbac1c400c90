/*
 * Builds process schemas for the designer service from contract data, using the connection's
 * process schema manager. ApplyChanges adds changed-method markers on top of the base changes.
 * ValidateFormulaValue creates or copies a manager item, applies the contract to it and validates
 * a formula against the resulting schema.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using Norlelia.Core;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.DataContract;

	#region Class: ProcessSchemaDesigner

	public class ProcessSchemaDesigner: BaseProcessSchemaDesigner<ProcessSchema>
	{
	#region Constructors: Public

		public ProcessSchemaDesigner(UserConnection userConnection)
			: base(userConnection) { }

	#endregion

	#region Properties: Protected

		protected override ISchemaManager SchemaManager {
			get { return UserConnection.ProcessSchemaManager; }
		}

	#endregion

	#region Methods: Private

		/// <summary>
		/// Adds changed methods from <paramref name="contractSchema"/> to schema <paramref name="managerItem"/>.
		/// </summary>
		protected override void ApplyChanges(ContractBaseProcessSchema<ProcessSchema> contractSchema,
				ISchemaManagerItem managerItem) {
			base.ApplyChanges(contractSchema, managerItem);
			// The contract must be a ContractProcessSchema and the item a generic process schema
			// item, otherwise these casts throw InvalidCastException.
			ProcessSchema schema = ((ISchemaManagerItem<ProcessSchema>)managerItem).Instance;
			var changedItems = ((ContractProcessSchema)contractSchema).ChangedItems;
			// When ChangedItems is null, the schema's existing ChangedMethods are left as they
			// are; otherwise they are replaced as a whole.
			if (changedItems != null) {
				var changedMethods = new System.Collections.Generic.Dictionary<System.Guid, ChangedSchemaMethod>();
				foreach (var key in changedItems.Keys) {
					var value = changedItems[key];
					var action = value["action"];
					var localizableCaption = value["caption"];
					// Only the exact, case-sensitive action "add" marks a method as added; any
					// other action value gives false.
					var added = (action == "add");
					var changedSchemaMethod = new ChangedSchemaMethod(localizableCaption, added);
					changedMethods.Add(key, changedSchemaMethod);
				}
				schema.ChangedMethods = changedMethods;
			}
		}

		protected override ISchemaManagerItem GetExistingManagerItem(ContractBaseProcessSchema<ProcessSchema> schema, ISchemaManagerItem existingManagerItem) {
			// Works on a shallow clone whose descriptor and instance are swapped for new empty
			// ones, so applying changes fills a fresh ProcessSchema rather than the existing
			// item's instance.
			ISchemaManagerItem<ProcessSchema> existingItem = (ISchemaManagerItem<ProcessSchema>)((ISchemaManagerItem<ProcessSchema>)existingManagerItem).CloneShallow();
			existingItem.Descriptor = new SchemaManagerItemDescriptor();
			existingItem.Instance = new ProcessSchema(SchemaManager);
			return existingItem;
		}
	#endregion

	#region Methods: Public

		/// <summary>
		/// Validates formula for changed value. Applies changes to the schema in memory and
		/// validates the formula against the changed schema.
		/// </summary>
		/// <param name="validationConfig">Contains the schema and the changes to apply before validation</param>
		/// <returns>Validation results</returns>
		public ProcessFormulaValidationInfo ValidateFormulaValue(ValidateProcessFormula validationConfig) {
			ISchemaManagerItem existingManagerItem = FindExistingSchemaManagerItem(validationConfig);
			// A schema the manager does not know gets a newly created item, and a known one gets
			// the detached copy from GetExistingManagerItem.
			ISchemaManagerItem item = existingManagerItem == null ? CreateManagerItem(validationConfig) : GetExistingManagerItem(validationConfig, existingManagerItem);
			ApplyChanges(validationConfig, item);
			BaseProcessSchema schema = (BaseProcessSchema)item.Instance;
			return ValidateSchemaFormulaValue(validationConfig, schema);
		}

	#endregion

	}

	#endregion
}
