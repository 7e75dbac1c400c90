/*
 * Design-mode values provider for choosing a parent process schema. Candidates come from the
 * DataService method GetProcessSchemaParentSchemaProviderValues, filtered by the UId of the
 * process schema being edited. A chosen ProcessSchema is stored as its UId and shown by its Name.
 * DeserializeValue turns the stored UId back into a schema through the user connection's
 * ProcessSchemaManager.
 */
using System;
using System.Collections.Generic;
using Norlelia.Core;
using Norlelia.Core.Process;

namespace Norlelia.UI.WebControls
{

	public class ProcessSchemaParentSchemaProvider : WebServiceDesignModeValuesProvider
	{

		#region Properties: Public

		public override string DataService {
			get {
				return "Services/DataService";
			}
		}

		public override string DataGetMethod {
			get {
				return "GetProcessSchemaParentSchemaProviderValues";
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// A non-null sourceObject must be a ProcessSchema, or the cast throws; derived providers
		/// can override where the schema comes from.
		/// </summary>
		protected virtual ProcessSchema GetProcessSchema(object sourceObject) {
			if (sourceObject != null) {
				return (ProcessSchema)sourceObject;
			}
			return null;
		}

		#endregion

		#region Methods: Public

		public override void SerializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				object designValue, out object value, out string displayValue) {
			// designValue must be a ProcessSchema; its UId is the value and its Name is the
			// display text.
			var processSchema = (ProcessSchema)designValue;
			value = processSchema.UId;
			displayValue = processSchema.Name;
		}

		public override object DeserializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				string designValue) {
			// The design value is the parent schema UId that SerializeValue gives.
			var processSchema = userConnection.ProcessSchemaManager.GetInstanceByUId(new Guid(designValue));
			return processSchema;
		}
		public override Dictionary<string, string> GetFilters(UserConnection userConnection, object sourceObject, string propertyName,
				Type valueType, string value) {
			var processSchema = GetProcessSchema(sourceObject);
			var filters = new Dictionary<string, string>();
			// With no source schema, SchemaId holds the Guid.Empty string instead of being left
			// out.
			filters.Add("SchemaId", processSchema != null ? processSchema.UId.ToString() : Guid.Empty.ToString());
			return filters;
		}

		#endregion

	}

}
