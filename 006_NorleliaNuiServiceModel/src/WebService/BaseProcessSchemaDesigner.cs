/*
 * Saves a process schema sent from the designer and reports how it validated. Save finds the
 * existing manager item by UId, or creates one, and loads the contract metadata into its instance
 * with ApplyChanges. ValidateSchema then checks the instance and fills the response, and
 * RestoreLazyPropertyValues runs before the instance is stored through the process schema manager.
 * A failed store is logged, and a newly created item is removed from the manager. The error is
 * then rethrown, wrapped. The static helpers copy one lazily loaded parameter value from an
 * existing schema into the design schema.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Packages;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.DataContract;

	/// <summary>
	/// Provides methods for design the schema of the base process.
	/// </summary>
	/// <typeparam name="TSchema">Type of schema.</typeparam>
	public abstract partial class BaseProcessSchemaDesigner<TSchema>
		: BaseSchemaDesigner<ContractBaseProcessSchema<TSchema>>
		where TSchema : BaseProcessSchema, ISchemaManagerSchema<TSchema>
	{

		/// <summary>
		/// Shared static logger; HandleSavingError writes save failures to it.
		/// </summary>
		private static readonly global::Common.Logging.ILog _log = global::Common.Logging.LogManager.GetLogger("Norlelia");

		/// <summary>
		/// When true, ApplyChanges keeps the package UId read from the metadata and ignores the
		/// contract's PackageUId; the default comes from global settings.
		/// </summary>
		internal bool ReadPackageUIdFromMetaData { get; set; } = GlobalAppSettings.ReadPackageUIdFromMetadata;

		#region Constructor: Public

		public BaseProcessSchemaDesigner(UserConnection userConnection) : base(userConnection) {
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// The lazyProperty text holds two GUIDs separated by a dot: the element UId first and the
		/// parameter UId second. The parameter's SourceValue is copied from the existing schema
		/// into the design schema. Nothing changes when there is no existing schema or it lacks
		/// that parameter.
		/// </summary>
		private static void RestoreLazyPropertyValue(BaseProcessSchema existingSchema, BaseProcessSchema designSchema, string lazyProperty) {
			if (existingSchema == null) {
				return;
			}
			string[] parameterUIdAndElemntUId = lazyProperty.Split('.');
			Guid elementUId = Guid.Parse(parameterUIdAndElemntUId[0]);
			Guid parameterUId = Guid.Parse(parameterUIdAndElemntUId[1]);
			ProcessSchemaParameter existingElementParameter = GetSchemaParameter(existingSchema, elementUId, parameterUId);
			if (existingElementParameter == null) {
				return;
			}
			ProcessSchemaParameter designElementParameter = GetSchemaParameter(designSchema, elementUId, parameterUId);
			designElementParameter.SourceValue = existingElementParameter.SourceValue;
		}
		/// <summary>
		/// Returns null when no element has this UId or the element has no parameters, because the
		/// "as" cast yields null.
		/// </summary>
		private static ProcessSchemaParameter GetSchemaParameter(BaseProcessSchema instance, Guid elementUId, Guid parameterUId) {
			var instanceElement = instance.BaseElements.FindByUId(elementUId) as IParametrizedProcessSchemaElement;
			if (instanceElement == null) {
				return null;
			}
			return instanceElement.Parameters.GetByUId(parameterUId);
		}

		/// <summary>
		/// Names are compared ignoring case, and an item with the same UId is skipped so a schema
		/// never conflicts with itself. For example, saving "MyProcess" throws if another UId is
		/// already named "myprocess".
		/// </summary>
		private void CheckUniqueSchemaNameInManager(TSchema schema) {
			string name = schema.Name;
			Guid uid = schema.UId;
			foreach (ISchemaManagerItem<TSchema> item in SchemaManager.GetItems()) {
				if (string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase) && item.UId != uid) {
					throw new ItemAlreadyExistException(new LocalizableString(
						"Norlelia.Nui.ServiceModel", "LocalizedStrings.ProcessAlreadyExist"), schema.Name);
				}
			}
		}
		/// <summary>
		/// Throws when the workspace reports this name already taken in the schema's package by a
		/// schema with a different UId.
		/// </summary>
		private void CheckUniqueSchemaNameInPackage(TSchema schema) {
			string name = schema.Name;
			Guid uid = schema.UId;
			Guid packageUId = schema.PackageUId;
			if (WorkspaceUtilities.SchemaNameExistsInPackageByUId(UserConnection, uid, name, packageUId)) {
				throw new ItemAlreadyExistException(new LocalizableString("Norlelia.Nui.ServiceModel", "LocalizedStrings.SchemaWithThisNameAlreadyExistsInThisPackage"), schema.Name);
			}
		}
		/// <summary>
		/// Always ends by throwing. A new item that the manager still holds is removed first, so a
		/// failed first save leaves no entry behind. The thrown exception's message joins the
		/// localized text with the original message, and the original becomes its inner exception.
		/// </summary>
		private void HandleSavingError(ISchemaManagerItem managerItem, bool isNew, Exception savingError) {
			string itemName = managerItem == null ? string.Empty : managerItem.Name;
			_log.Error($@"Error occurred when saving process ""{itemName}"":", savingError);
			if (isNew && (managerItem != null) && (SchemaManager.FindItemByUId(managerItem.UId) != null)) {
				SchemaManager.RemoveItemByUId(managerItem.UId, UserConnection);
			}
			throw new InvalidObjectStateException(new LocalizableString("Norlelia.Nui.ServiceModel",
				"LocalizedStrings.SchemaSavingError") + savingError.Message, savingError);
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Looks the item up by UId only, unlike the base lookup, which tries the name first.
		/// </summary>
		protected override ISchemaManagerItem FindExistingSchemaManagerItem(ContractBaseProcessSchema<TSchema> schema) {
			return SchemaManager.FindItemByUId(schema.UId) as ISchemaManagerItem;
		}

		/// <summary>
		/// An empty contract name is replaced with a unique name generated from the manager's item
		/// name. The parent is looked up by the contract's ParentSchemaUId.
		/// </summary>
		protected override ISchemaManagerItem CreateManagerItem(ContractBaseProcessSchema<TSchema> schema) {
			string name = StringUtilities.IsNullOrEmpty(schema.Name)
				? SchemaManager.GenerateItemUniqueName(SchemaManager.ItemName)
				: schema.Name;
			Guid parentUId = GetParentUId(schema);
			var parent = (ISchemaManagerItem)SchemaManager.FindItemByUId(parentUId);
			return SchemaManager.CreateSchema(name, parent, UserConnection, schema.UId, false);
		}

		protected override Guid GetParentUId(ContractBaseProcessSchema<TSchema> schema) {
			return schema.ParentSchemaUId;
		}

		/// <summary>
		/// Returns an empty list, so the base ValidateSchema(T) does nothing here. Checks run in
		/// ValidateSchema(item, response) instead.
		/// </summary>
		protected override List<SchemaValidationAction> GetValidationActions() {
			return new List<SchemaValidationAction>();
		}

		/// <summary>
		/// Overrides without calling the base. Name, caption and the other fields come from the
		/// serialized MetaData rather than from the contract's own properties.
		/// </summary>
		protected override void ApplyChanges(ContractBaseProcessSchema<TSchema> schema, ISchemaManagerItem managerItem) {
			TSchema instance = ((ISchemaManagerItem<TSchema>)managerItem).Instance;
			instance.Id = managerItem.Id;
			DesignModeClassResolver designModeClassResolver =
				UserConnection.AppConnection.DesignModeClassResolver;
			using (var dataReader = new ProcessSchemaDesignDataReader(schema.MetaData, designModeClassResolver)) {
				dataReader.Read();
				instance.ReadMetaData(dataReader);
			}
			// Only an empty CreatedInVersion gets the running assembly version, so the value
			// recorded at creation is kept on later saves.
			if (string.IsNullOrEmpty(instance.CreatedInVersion)) {
				instance.CreatedInVersion = AssemblyUtilities.GetExecutingAssemblyVersion().ToString();
			}
			// The manager item takes the name read from the metadata, which may differ from the
			// contract's Name.
			managerItem.Name = instance.Name;
			
			if(!ReadPackageUIdFromMetaData) {
				instance.PackageUId = schema.PackageUId;
			}
			// The package is set before SetDefPackageUId, so the default package is used only when
			// neither the metadata nor the contract supplied one.
			managerItem.PackageUId = instance.PackageUId;
			instance.SchemaManagerItem = managerItem;
			SetDefPackageUId(managerItem);
			instance.InitializeLocalizableValues();

			ApplyResources(schema, instance);
		}

		/// <summary>
		/// The item already registered under this UId is captured before saving. If the manager
		/// reports the save as new while such an item existed, that item receives the design item's
		/// contents. Localizable values are released only after a save that did not throw.
		/// </summary>
		protected override void SaveSchema(ContractBaseProcessSchema<TSchema> schema, ISchemaManagerItem designItem) {
			var manager = (BaseProcessSchemaManager<TSchema>)SchemaManager;
			var designSchemaManagerItem = (ISchemaManagerItem<TSchema>)designItem;
			ISchemaManagerItem<TSchema> existingSchemaManagerItem = manager.FindItemByUId(schema.UId);
			bool isNew = manager.SaveSchema(designSchemaManagerItem, UserConnection, true, true);
			if (isNew && (existingSchemaManagerItem != null)) {
				existingSchemaManagerItem.Assign(designSchemaManagerItem);
			}
			ReleaseLocalizableValues(designSchemaManagerItem);
		}
		protected void ReleaseLocalizableValues(ISchemaManagerItem<TSchema> schemaManagerItem) {
			ProcessSchemaDesignerUtilities.ReleaseLocalizableValues(UserConnection.AppConnection, schemaManagerItem.Instance);
		}

		protected void ApplyCultureValues(Dictionary<string, string> cultureValues, LocalizableString property) {
			ProcessSchemaDesignerUtilities.ApplyCultureValues(cultureValues, property);
		}

		/// <summary>
		/// An empty name passes this check; any other name must be valid or InvalidNameException is
		/// thrown.
		/// </summary>
		protected void CheckIsValidSchemaName(string name) {
			if (!StringUtilities.IsValidNameOrEmpty(name)) {
				throw new InvalidNameException(string.Format(new LocalizableString("Norlelia.Nui.ServiceModel",
					"LocalizedStrings.ProcessCodeIsNotValidException"), name));
			}
		}

		// Задает пакет по умолчанию, если из контракта не пришел пакет для сохраняемого процесса.
		protected virtual void SetDefPackageUId(ISchemaManagerItem managerItem) {
			var schemaInstance = (Schema)managerItem.Instance;
			// When the instance has no package, the custom package UId from the workspace is
			// written to both the manager item and the instance.
			if (GuidUtilities.IsEmpty(schemaInstance.PackageUId)) {
				Guid defPackageUId = WorkspaceUtilities.ForceGetCustomPackageUId(UserConnection);
				managerItem.PackageUId = defPackageUId;
				schemaInstance.PackageUId = defPackageUId;
			}
		}

		/// <summary>
		/// The name and uniqueness checks throw, but a failing process validation does not: it only
		/// sets HasErrors, the messages and IsValid. Save therefore goes on to store schemas that
		/// have errors. ValidatorInfo holds the error messages when invalid and the validator info
		/// otherwise.
		/// </summary>
		protected virtual void ValidateSchema(ISchemaManagerItem item, BaseProcessSchemaResponse response) {
			TSchema schemaItem = ((ISchemaManagerItem<TSchema>)item).Instance;
			CheckIsValidSchemaName(schemaItem.Name);
			CheckUniqueSchemaNameInManager(schemaItem);
			CheckUniqueSchemaNameInPackage(schemaItem);
			var processValidationResult = ((BaseProcessSchemaManager<TSchema>)schemaItem.SchemaManager).GetProcessValidationResult(schemaItem, UserConnection);
			bool isInValid = processValidationResult.HasErrors;
			response.ValidatorMessage = processValidationResult.Message;
			response.ValidatorInfo = isInValid
				? processValidationResult.ErrorMessages
				: processValidationResult.ValidatorInfo;
			response.IsInterpretable = processValidationResult.IsInterpretable;
			response.HasErrors = isInValid;
			schemaItem.IsInterpretable = processValidationResult.IsInterpretable;
			// Validity follows the result of this check.
			schemaItem.IsValid = !isInValid;
		}

		/// <summary>
		/// Resources are routed by UId: the schema's own UId resolves to the schema, and any other
		/// UId resolves to the matching element in BaseElements.
		/// </summary>
		protected void ApplyResources(ContractBaseProcessSchema<TSchema> contractSchema, TSchema schema) {
			ProcessSchemaDesignerUtilities.ApplyResources(UserConnection.AppConnection.DesignModeClassResolver, contractSchema.Resources,
				itemUId => itemUId.Equals(schema.UId) ? schema : schema.BaseElements.FindByUId(itemUId));
		}
		#endregion
		/// <summary>
		/// The formula parameter is first actualized to get the parameter path and a possibly
		/// updated result type. That type's ValueType is then used to validate the formula, and
		/// IsValid is the negation of HasErrors.
		/// </summary>
		internal ProcessFormulaValidationInfo ValidateSchemaFormulaValue(IBaseValidateProcessFormula validationConfig, BaseProcessSchema schema) {
			string formulaValue = validationConfig.FormulaValue;
			ActualizeFormulaResultInfo actualizeFormulaResult =
				Norlelia.Core.Process.FlowSchemaGeneratorUtilities.ActualizeFormulaParameter(
					schema,
					formulaValue,
					validationConfig.ResultDataValueTypeUId,
					validationConfig.ParameterName,
					validationConfig.ElementName);
			string parameterPath = actualizeFormulaResult.ParameterPath;
			Guid updatedResultDataValueTypeUId = actualizeFormulaResult.UpdatedResultDataValueTypeUId;
			var dataValueType = UserConnection.DataValueTypeManager.GetInstanceByUId(updatedResultDataValueTypeUId);
			IProcessValidationResult processValidationResult =
				ParameterValuesValidationRule.ValidateFormulaValue(
					UserConnection,
					schema,
					validationConfig.FormulaValue,
					parameterPath,
					dataValueType.ValueType);
			return new ProcessFormulaValidationInfo {
				IsValid = !processValidationResult.HasErrors,
				ErrorMessage = processValidationResult.Message
			};
		}

		#region Methods: Public

		/// <summary>
		/// Saves the process schema and fills the validation response.
		/// </summary>
		/// <param name="schema">The contract schema.</param>
		/// <param name="response">The response to fill.</param>
		public void Save(ContractBaseProcessSchema<TSchema> schema, BaseProcessSchemaResponse response) {
			ValidateUtilities.CheckArgumentNull(schema, "schema");
			ValidateUtilities.CheckArgumentNull(response, "response");
			// isNew tells HandleSavingError whether a failed save must remove the item created
			// here.
			bool isNew = false;
			ISchemaManagerItem managerItem = FindExistingSchemaManagerItem(schema);
			if (managerItem == null) {
				isNew = true;
				managerItem = CreateManagerItem(schema);
				// Reports the name actually used, which may have been generated for an empty
				// contract name.
				response.SchemaName = managerItem.Name;
			} else {
				managerItem = GetExistingManagerItem(schema, managerItem);
			}
			// ApplyChanges must come before ValidateSchema, because validation reads the name and
			// elements that ApplyChanges loads from the metadata.
			ApplyChanges(schema, managerItem);
			ValidateSchema(managerItem, response);
			RestoreLazyPropertyValues(schema, managerItem);
			// Only the storing step is wrapped. Exceptions from earlier steps propagate unchanged,
			// without logging or removal.
			try {
				SaveSchema(schema, managerItem);
			} catch (Exception savingError) {
				HandleSavingError(managerItem, isNew, savingError);
			}
		}

		#endregion
	}
}
