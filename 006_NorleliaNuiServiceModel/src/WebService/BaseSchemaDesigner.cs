namespace Norlelia.Nui.ServiceModel.WebService
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Factories;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.Extensions;

	/// <summary>
	/// Represents class that provides methods for design the schema.
	/// </summary>
	/// <typeparam name="T">Represents schema model.</typeparam>
	public abstract class BaseSchemaDesigner<T> where T : BaseSchema
	{

		#region Constructors: Protected

		protected BaseSchemaDesigner() {
		}

		#endregion

		#region Constructors: Public

		public BaseSchemaDesigner(UserConnection userConnection) {
			_userConnection = userConnection;
		}

		#endregion

		#region Properties: Protected

		protected abstract ISchemaManager SchemaManager { get; }

		private readonly UserConnection _userConnection;

		protected UserConnection UserConnection {
			get {
				return _userConnection;
			}
		}
		
		private SchemaDesignerUtilities _schemaDesignerUtilities;

		protected SchemaDesignerUtilities SchemaDesignerUtilities => _schemaDesignerUtilities ?? (_schemaDesignerUtilities = new SchemaDesignerUtilities());

		protected UserConnection SystemUserConnection => UserConnection.AppConnection.SystemUserConnection;

		#endregion

		#region Methods: Static

		private static LocalizableString MergeWithFillingEmptyCultureValues(LocalizableString source,
			LocalizableString target) {
			// The target is copied first so the instance's current caption is not changed in
			// place.
			var result = new LocalizableString(target);
			result = LocalizableString.Merge(result, source);
			CopyDifferentCultureValues(source, result);
			return result;
		}
		private static void CopyDifferentCultureValues(LocalizableString source, LocalizableString target) {
			// A source with no culture values leaves the merged result as it is.
			string cultureValueToSet = GetValueFromDefaultOrCurrentCulture(source);
			if (cultureValueToSet == null) {
				return;
			}
			// Every culture the source leaves empty is filled with one source value, so no culture
			// ends up with a blank caption after the merge.
			target.CultureValues.Keys
				.Where(culture => source.GetCultureValue(culture, false).IsNullOrEmpty())
				.ForEach(culture => {
					target.SetCultureValue(culture, cultureValueToSet);
				});
		}
		private static string GetValueFromDefaultOrCurrentCulture(LocalizableString localizableString) {
			IDictionary<CultureInfo, string> cultureValues = localizableString.CultureValues;
			string firstCultureValue = cultureValues.Any() ? cultureValues.First().Value : null;
			// With a single culture that value is used straight away; more cultures prefer the
			// default culture, then the current one, then the first entry.
			if ((firstCultureValue == null) || cultureValues.Count == 1) {
				return firstCultureValue;
			}
			IEnumerable<string> result = new List<CultureInfo> {
				GeneralResourceStorage.DefCulture,
				GeneralResourceStorage.CurrentCulture
			}.Select(cultureInfo => localizableString.GetCultureValue(cultureInfo, false));
			return result.FirstOrDefault(value => value != null) ?? firstCultureValue;
		}

		#endregion

		#region Methods: Protected
		/// <summary>
		/// Creates manager item.
		/// </summary>
		/// <param name="schema">The instance of data contract schema.</param>
		/// <returns>The schema manager item.</returns>
		protected virtual ISchemaManagerItem CreateManagerItem(T schema) {
			string name = schema.Name;
			Guid parentUId = GetParentUId(schema);
			var parent = SchemaManager.FindItemByUId(parentUId) as ISchemaManagerItem;
			return SchemaManager.CreateSchema(name, parent, UserConnection, schema.UId, true);
		}

		/// <summary>
		/// Gets parent schema UId.
		/// </summary>
		/// <param name="schema">The instance of data contract schema.</param>
		/// <returns>The parent schema UID.</returns>
		protected abstract Guid GetParentUId(T schema);

		/// <summary>
		/// Creates new extended schema.
		/// </summary>
		/// <param name="schema">The instance of data contract schema.</param>
		/// <returns>The extended schema manager item.</returns>
		protected virtual ISchemaManagerItem CreateExtendedSchema(T schema) {
			string name = schema.Name;
			// The extended schema gets a fresh UId and takes the same-named schema as its parent.
			ISchemaManagerItem parent = SchemaManager.FindItemByName(name) as ISchemaManagerItem;
			return SchemaManager.CreateSchema(name, parent, UserConnection, Guid.NewGuid(), false);
		}

		/// <summary>
		/// Gets existing manager item or defines it's package info.
		/// </summary>
		/// <param name="schema">The instance of data contract schema.</param>
		/// <param name="existingManagerItem">An existing manager item.</param>
		/// <returns>The existing schema manager item.</returns>
		protected virtual ISchemaManagerItem GetExistingManagerItem(T schema, ISchemaManagerItem existingManagerItem) {
			ISchemaManagerItem designItem;
			string name = existingManagerItem.Name;
			// A null result means the schema has no design copy in the package, so a new extension
			// of it is created instead of editing the original.
			Tuple<Guid, Guid> packageInfo = SchemaDesignerUtilities.GetSchemaPackageInfo(name, schema.PackageUId);
			if (packageInfo != null) {
				Guid schemaId = packageInfo.Item1;
				Guid packageUId = packageInfo.Item2;
				designItem = SchemaManager.DesignItem(SystemUserConnection, packageUId);
				// The id is set on both the item and its instance so that the saved session data
				// and the schema agree.
				designItem.Id = schemaId;
				((Schema)designItem.Instance).Id = schemaId;
			} else {
				designItem = CreateExtendedSchema(schema);
			}
			return designItem;
		}

		protected virtual void ValidateSchema(T schema) {
			foreach(SchemaValidationAction validationAction in GetValidationActions()) {
				validationAction(schema);
			}
		}

		protected abstract List<SchemaValidationAction> GetValidationActions();

		protected virtual void SaveSchema(T schema, ISchemaManagerItem designItem) {
			Guid designItemId = designItem.Id;
			Guid designItemUId = designItem.UId;
			// Only stores the design in session data under the item UId; this base save does not
			// write the schema anywhere else.
			SchemaManager.SaveDesignedItemIdInSessionData(SystemUserConnection, designItemUId, designItemId);
			SchemaManager.SaveDesignedItemPackageUIdInSessionData(SystemUserConnection, designItemUId, schema.PackageUId);
			SchemaManager.SaveDesignedItemInSessionData(SystemUserConnection, designItem.Instance as MetaSchema, designItem.UId);
		}
		
		/// <summary>
		/// Applies changes to the instance of schema manager item.
		/// </summary>
		/// <param name="schema">The contract schema.</param>
		/// <param name="managerItem">The instance of schema manager item.</param>
		protected virtual void ApplyChanges(T schema, ISchemaManagerItem managerItem) {
			var instance = (Schema)managerItem.Instance;
			instance.Name = schema.Name;
			instance.UId = schema.UId;
			LocalizableString caption = schema.Caption.ToLocalizableString();
			instance.Caption = MergeWithFillingEmptyCultureValues(caption, instance.Caption);
			instance.Description = schema.Description.ToLocalizableString();
			instance.ExtendParent = schema.ExtendParent;
		}

		/// <summary>
		/// Finds existing schema manager item.
		/// </summary>
		/// <param name="schema">The instance of data contract schema.</param>
		/// <returns>The existing schema manager item.</returns>
		protected virtual ISchemaManagerItem FindExistingSchemaManagerItem(T schema) {
			// Lookup by name comes first; RealUId is tried only when no schema has that name.
			ISchemaManagerItem existingManagerItem = SchemaManager.FindItemByName(schema.Name) as ISchemaManagerItem;
			if (existingManagerItem == null) {
				existingManagerItem = SchemaManager.FindItemByUId(schema.RealUId) as ISchemaManagerItem;
			}
			return existingManagerItem;
		}

		/// <summary>
		/// Gets design schema manager item.
		/// </summary>
		/// <param name="schema">The contract schema.</param>
		/// <returns>The instance of design schema manager item.</returns>
		protected virtual ISchemaManagerItem CreateDesignItem(T schema) {
			ISchemaManagerItem existingManagerItem = FindExistingSchemaManagerItem(schema);
			ISchemaManagerItem designItem = existingManagerItem == null
				? CreateManagerItem(schema)
				: GetExistingManagerItem(schema, existingManagerItem);
			return designItem;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Save schema with new changes.
		/// </summary>
		/// <param name="schema">The data contract schema.</param>
		public void Save(T schema) {
			// Contract validation runs before any manager item is created, so a failed action
			// leaves the manager unchanged.
			ValidateSchema(schema);
			ISchemaManagerItem designItem = CreateDesignItem(schema);
			ApplyChanges(schema, designItem);
			SaveSchema(schema, designItem);
		}

		#endregion
		public class SchemaValidationException : Exception
		{
			public SchemaValidationException() {
			}

			public SchemaValidationException(string message) : base(message) {
			}

			public SchemaValidationException(string message, Exception innerException) : base(message, innerException) {
			}
		}

		public delegate void SchemaValidationAction(BaseSchema schema);
	}
}
