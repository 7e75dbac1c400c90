/*
 * Stores and loads combined client schema bodies, one row per schema and culture in
 * SysClientUnitSchemaSource. Both save methods take culture-to-body pairs from ClientUnitUtilities
 * and pass each pair to SaveCombinedSchema. That method updates the matching row or creates one,
 * and stores the body with its MD5 hash. GetCombinedSchemas reads back the rows whose schema
 * belongs to a package of the current workspace, with UId, hash, body and culture name.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Collections.ObjectModel;
	using System.Data;
	using Norlelia.Core.DB;
	using Norlelia.Common;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Process.Configuration;
    
	internal class CombinedSourceSchemaDBProvider : ICombinedSourceSchemaProvider
	{
		#region Methods: Private

		private void SaveCombinedSchema(UserConnection userConnection, Guid schemaId, string combinedSchemaBody,
			Guid cultureId) {
			var entity = new SysClientUnitSchemaSource(userConnection);
			var conditions = new Dictionary<string, object> {
				{ "SysSchema", schemaId },
				{ "SysCulture", cultureId }
			};
			// The row is looked up by schema and culture. Only a new row gets default column
			// values and the schema id; culture, body and hash are set in both cases.
			if (!entity.FetchFromDB(conditions, true)) {
				entity.SetDefColumnValues();
				entity.SetColumnValue("SysSchemaId", schemaId);
			}
			entity.SetColumnValue("SysCultureId", cultureId);
			entity.SetStreamValue("BodyRaw", combinedSchemaBody.ToStream());
			// The hash is computed from the same string that is stored as the body, so it changes
			// whenever the stored body changes.
			entity.SetColumnValue("Hash", combinedSchemaBody.GetMD5HashFromString());
			entity.Save(false, true);
		}
		#endregion

		#region Methods: Public

		public void SaveCombinedSchemaDescriptors(UserConnection userConnection, Guid schemaId) {
			// Each pair's key is the culture id and its value is the combined body for that
			// culture.
			KeyValuePair<Guid, string>[] combinedSchemasArray =
				ClientUnitUtilities.CombineSchemaDescriptors(userConnection).ToArray();
			foreach (var item in combinedSchemasArray) {
				string combinedDescriptorBody = item.Value;
				Guid cultureId = item.Key;
				SaveCombinedSchema(userConnection, schemaId, combinedDescriptorBody, cultureId);
			}
		}

		public void SaveCombinedSchemaSource(UserConnection userConnection, ClientUnitSchema schema) {
			KeyValuePair<Guid, string>[] combinedSchemasArray =
				ClientUnitUtilities.CombineSchemaSources(userConnection, schema).ToArray();
			foreach (var item in combinedSchemasArray) {
				string combinedSchemaBody = item.Value;
				Guid cultureId = item.Key;
				SaveCombinedSchema(userConnection, schema.Id, combinedSchemaBody, cultureId);
			}
		}

		public Collection<CombinedSourceSchemaDataItem> GetCombinedSchemas(UserConnection userConnection) {
			var result = new Collection<CombinedSourceSchemaDataItem>();
			QueryColumnExpression workspaceIdParameter = Column.Parameter(userConnection.Workspace.Id);
			// The joins run from source to schema to package so that the filter can be applied to
			// SysPackage.SysWorkspaceId. The culture join supplies the name under the alias
			// CultureName, which the reader below uses. The inner joins drop any row whose schema,
			// culture or package row is absent.
			var select = (Select)new Select(userConnection).
				Column("SysSchema", "UId").
				Column("SysClientUnitSchemaSource", "Hash").
				Column("SysClientUnitSchemaSource", "BodyRaw").
				Column("SysCulture", "Name").As("CultureName").
				From("SysClientUnitSchemaSource").
				InnerJoin("SysSchema").On("SysSchema", "Id").IsEqual("SysClientUnitSchemaSource", "SysSchemaId").
				InnerJoin("SysCulture").On("SysCulture", "Id")
				.IsEqual("SysClientUnitSchemaSource", "SysCultureId")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
				.Where("SysPackage", "SysWorkspaceId").IsEqual(workspaceIdParameter);
			HintsHelper.SpecifyNoLockHints(select, true);
			select.ExecuteReader(dataReader => {
				var dataItem = new CombinedSourceSchemaDataItem {
					SchemaUId = dataReader.GetColumnValue<Guid>("UId"),
					Hash = dataReader.GetColumnValue<string>("Hash"),
					BodyRaw = dataReader.GetStreamValue("BodyRaw").GetContent(),
					CultureName = dataReader.GetColumnValue<string>("CultureName")
				};
				result.Add(dataItem);
			});
			return result;
		}
		#endregion
	}
}
