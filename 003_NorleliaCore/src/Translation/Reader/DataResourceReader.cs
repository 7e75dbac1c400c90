/*
 * Reads the localized column values of entity records and reports each value as a localizable
 * item. For every localizable entity schema, it builds one UNION ALL query that combines
 * default-culture values from the schema's own table with per-culture values from its localization
 * table. It runs that query through the query executor and turns every non-null localizable column
 * of every row into an item whose key comes from the key resolver.
 */
using System.Data;
using System.Linq;
using Norlelia.Common;
using System;
using System.Collections.Generic;
using Norlelia.Core.DB;
using Norlelia.Core.Entities;

namespace Norlelia.Core.Translation.Reader {

	#region Class: DataResourceReader
	internal class DataResourceReader : IResourceReader {
		
		#region Fields: Private

		private readonly UserConnection _userConnection;
		private readonly IQueryExecutor _queryExecutor;
		private readonly IKeyResolver _keyResolver;

		#endregion

		#region Constructors: Public

		public DataResourceReader(UserConnection userConnection, IQueryExecutor queryExecutor,
				IKeyResolver keyResolver) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNull(queryExecutor, "queryExecutor");
			ValidateUtilities.CheckArgumentNull(keyResolver, "keyResolver");
			_userConnection = userConnection;
			_queryExecutor = queryExecutor;
			_keyResolver = keyResolver;
		}

		#endregion

		#region Constants: Private

		private const string ModifiedOnColumnName = "ModifiedOn";
		private const string SysCultureColumnName = "SysCultureId";
		private const string RecordColumnName = "RecordId";

		#endregion

		#region Methods: Private

		/// <summary>
		/// Both halves of the union add the same localizable columns in the same order, which keeps
		/// their column lists aligned for UNION ALL.
		/// </summary>
		private static void AddLocalizationColumns(Select select,
				IEnumerable<EntitySchemaColumn> columns) {
			var locColumns = GetLocalizationColumns(columns);
			locColumns.ForEach(localizableColumn => {
				select.Column(localizableColumn.Name);
			});
		}

		private static IEnumerable<EntitySchemaColumn> GetLocalizationColumns(
				IEnumerable<EntitySchemaColumn> columns) {
			return columns.Where(entitySchemaColumn => entitySchemaColumn.IsLocalizable);
		}

		/// <summary>
		/// DateTime.MinValue means no lower bound; any later date limits rows to those modified on
		/// or after it.
		/// </summary>
		private static void AddSelectFilters(Select select, DateTime dateFrom) {
			if (dateFrom > DateTime.MinValue) {
				select.Where(ModifiedOnColumnName).IsGreaterOrEqual(Column.Parameter(dateFrom));
			}
		}

		/// <summary>
		/// The two selects must yield matching columns: ModifiedOn, a culture id, the record id
		/// under the primary column name, and then the localizable columns. The main table has no
		/// culture column, so the constant default culture id is selected as SysCultureId. The
		/// localization table's RecordId is aliased to the primary column name, so ReadResources
		/// reads both halves with the same names.
		/// </summary>
		private Select CreateSelect(EntitySchema entitySchema, DateTime dateFrom) {
			var primaryColumnName = entitySchema.GetDBPrimaryColumnName();
			var defaultCultureSelect = new Select(_userConnection)
					.Column(ModifiedOnColumnName)
					.Column(Column.Const(GeneralResourceStorage.DefCultureId)).As(SysCultureColumnName)
					.Column(primaryColumnName)
				.From(entitySchema.Name);
			AddLocalizationColumns(defaultCultureSelect, entitySchema.Columns);
			AddSelectFilters(defaultCultureSelect, dateFrom);
			var localizedSelect = new Select(_userConnection)
					.Column(ModifiedOnColumnName)
					.Column(SysCultureColumnName)
					.Column(RecordColumnName).As(primaryColumnName)
				.From(entitySchema.LocalizationSchemaName);
			AddLocalizationColumns(localizedSelect, entitySchema.Columns);
			AddSelectFilters(localizedSelect, dateFrom);
			return (Select)defaultCultureSelect.UnionAll(localizedSelect);
		}

		/// <summary>
		/// Lazily yields only the schemas whose instance is present and localizable and that are
		/// neither virtual nor database views.
		/// </summary>
		private IEnumerable<EntitySchema> GetLocalizableEntitySchemas() {
			foreach (var entitySchemaContainer in _userConnection.EntitySchemaManager.GetItems()) {
				var entitySchema = entitySchemaContainer.SafeInstance;
				var schemaNotValid = entitySchema == null
					|| !entitySchema.IsLocalizable
					|| entitySchema.IsVirtual
					|| entitySchema.IsDBView;
				if (schemaNotValid) {
					continue;
				} else {
					yield return entitySchema;
				}
			}
		}

		/// <summary>
		/// Emits one item per non-null localizable column per row. A row with three localizable
		/// columns, two of them non-null, produces two items.
		/// </summary>
		private void ReadResources(IDataReader dataReader, EntitySchema entitySchema,
				Action<ILocalizableItem> resourceDataAction) {
			var primaryColumnName = entitySchema.GetDBPrimaryColumnName();
			while (dataReader.Read()) {
				var recordId = dataReader.GetColumnValue<Guid>(primaryColumnName);
				var cultureId = dataReader.GetColumnValue<Guid>(SysCultureColumnName);
				var modifiedOn = dataReader.GetColumnValue<DateTime>(ModifiedOnColumnName);
				var locColumns = GetLocalizationColumns(entitySchema.Columns);
				foreach (var locCol in locColumns) {
					var value = dataReader.GetColumnValue<string>(locCol.Name);
					if (value == null) {
						continue;
					}
					var resourceKey = _keyResolver.CreateDataResourceKey(entitySchema.Name,
							locCol.Name, recordId);
					var localizableItem = new LocalizableItem(resourceKey, value, cultureId,
							modifiedOn, false);
					resourceDataAction(localizableItem);
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Issues one query per localizable schema and passes each item to readMethod as rows are
		/// read, without collecting the items first.
		/// </summary>
		public void ReadLocalizableValues(DateTime dateFrom, Action<ILocalizableItem> readMethod) {
			ValidateUtilities.CheckArgumentNull(readMethod, "readMethod");
			var entitySchemas = GetLocalizableEntitySchemas();
			foreach (var entitySchema in entitySchemas) {
				var select = CreateSelect(entitySchema, dateFrom);
				_queryExecutor.ExecuteReader(select, reader => {
					ReadResources(reader, entitySchema, readMethod);
				});
			}
		}

		#endregion

	}
	#endregion

}
