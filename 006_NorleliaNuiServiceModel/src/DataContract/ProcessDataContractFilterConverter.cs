/*
 * Turns serialized filter JSON into EntitySchemaQuery filter items and rewrites serialized filters
 * with values taken from a process. Each public conversion first checks for the
 * final-activity-status marker prefix, which short-circuits to a Status.Finish equals true filter.
 * Otherwise, data-contract filters are deserialized by the shared ProcessFilterFactory and, in the
 * process overload, have their parameter values resolved against the owning process. The resulting
 * filters are then built into an ESQ filter item with the converter's user connection.
 * GetActivityFinalStatusFilter produces the marker that the conversions later recognise, so the
 * two sides must agree on that prefix.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Norlelia.Common;
    using Norlelia.Core;
    using Norlelia.Core.DB;
    using Norlelia.Core.DcmProcess;
    using Norlelia.Core.Entities;
    using Norlelia.Core.Process;
    using Norlelia.Nui.ServiceModel.Extensions;

    public class ProcessDataContractFilterConverter : IInternalDataContractFilterConverter, IProcessDataContractFilterConverter
    {
        #region Fields: Private

        private readonly UserConnection _userConnection;
        /// <summary>
        /// One factory, created in the constructor, serves deserialization, parameter
        /// initialization and column UId collection for every call.
        /// </summary>
        private readonly ProcessFilterFactory _filterFactory;

        #endregion

        #region Constructors: Public

        public ProcessDataContractFilterConverter(UserConnection userConnection)
        {
            _userConnection = userConnection;
            _filterFactory = new ProcessFilterFactory();
        }

        #endregion

        #region Properties: Public

        /// <summary>
        /// Key in a wrapper JSON object whose string value holds the nested serialized filters;
        /// ConvertToProcessDataContractFilters replaces that entry.
        /// </summary>
        public static string DataSourceFiltersPropertyName => "dataSourceFilters";

        #endregion

        #region Methods: Private

        private IEntitySchemaQueryFilterItem BuildEsqFilter(EntitySchemaQuery esq, Filters filters)
        {
            // When the global feature is on, the query's own UseAdminRights flag is passed to the
            // filter builder; otherwise the overload without it is used.
            if (GlobalAppSettings.FeatureUseParentQueryAdminRightsInSubQuery) {
                return filters.BuildEsqFilter(esq, _userConnection, esq.UseAdminRights);
            }
            return filters.BuildEsqFilter(esq, _userConnection);
        }

        private IEntitySchemaQueryFilterItem ConvertDataContractFilterToEntitySchemaQueryFilterItem(
			EntitySchemaQuery esq, string dataSourceFilters)
		{
			Filters filters = ConvertFilters(dataSourceFilters);
			return BuildEsqFilter(esq, filters);
		}

		private IEntitySchemaQueryFilterItem ConvertProcessDataContractFilterToEntitySchemaQueryFilterItem(
				EntitySchemaQuery esq, Process processActivityOwner, string dataSourceFilters)
		{
			Filters filters = ConvertFilters(dataSourceFilters);
			InitializeFilters(filters, processActivityOwner);
			return BuildEsqFilter(esq, filters);
		}

		private IEntitySchemaQueryFilterItem ConvertDataSourceFilterToEntitySchemaQueryFilterItem(EntitySchemaQuery esq,
			string dataSourceFilters)
		{
			return null;
		}

		private bool TryCreateFinalActivityStatusFilter(EntitySchemaQuery esq, string serializedFilters,
				out IEntitySchemaQueryFilterItem filterItem)
		{
			filterItem = null;
			// Only a prefix match counts; the public callers have already rejected null or empty
			// input, so StartsWith never receives null.
			if (!serializedFilters.StartsWith(ProcessConvertorUtilities.FinalActivityStatusFilterMarker)) {
				return false;
			}
			// Builds a filter on the Finish column of the Status lookup, compared for equality
			// with true.
			filterItem = esq.CreateFilterWithParameters(FilterComparisonType.Equal, "Status.Finish", true);
			return true;
		}

		/// <summary>
		/// Accepts either a wrapper object with a dataSourceFilters entry or bare Filters JSON;
		/// ProcessFilterFactory.Deserialize chooses between them.
		/// </summary>
		protected Filters ConvertFilters(string dataSourceFilters)
		{
			return _filterFactory.Deserialize(dataSourceFilters);
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Resolves parameter placeholders inside filters in place, using values read from
		/// processActivityOwner.
		/// </summary>
		protected void InitializeFilters(Filters filters, Process processActivityOwner)
		{
			_filterFactory.InitializeFilters(filters, processActivityOwner);
		}

		#endregion

		#region Methods: Public

		public bool GetIsDataContractFilter(string dataSourceFilters)
		{
			return ProcessConvertorUtilities.GetIsDataContractFilter(dataSourceFilters);
		}

		/// <summary>
		/// Order matters: the marker test runs before the data-contract test, so marker text is
		/// never parsed as JSON.
		/// </summary>
		public IEntitySchemaQueryFilterItem ConvertToEntitySchemaQueryFilterItem(EntitySchemaQuery esq,
			string serializedFilters)
		{
			ValidateUtilities.CheckArgumentNull(esq, nameof(esq));
			ValidateUtilities.CheckArgumentNullOrEmpty(serializedFilters, nameof(serializedFilters));
			IEntitySchemaQueryFilterItem filterItem;
			if (TryCreateFinalActivityStatusFilter(esq, serializedFilters, out filterItem)) {
				return filterItem;
			}
			if (GetIsDataContractFilter(serializedFilters)) {
				return ConvertDataContractFilterToEntitySchemaQueryFilterItem(esq, serializedFilters);
            }
            return ConvertDataSourceFilterToEntitySchemaQueryFilterItem(esq, serializedFilters);
		}

		/// <summary>
		/// Same flow as the overload above, but parameters are resolved against the process before
		/// building.
		/// </summary>
		public IEntitySchemaQueryFilterItem ConvertToEntitySchemaQueryFilterItem(EntitySchemaQuery esq,
			Process processActivityOwner, string serializedFilters)
		{
			ValidateUtilities.CheckArgumentNull(esq, nameof(esq));
			ValidateUtilities.CheckArgumentNull(processActivityOwner, nameof(processActivityOwner));
			ValidateUtilities.CheckArgumentNullOrEmpty(serializedFilters, nameof(serializedFilters));
			IEntitySchemaQueryFilterItem filterItem;
			if (TryCreateFinalActivityStatusFilter(esq, serializedFilters, out filterItem)) {
				return filterItem;
			}
			if (GetIsDataContractFilter(serializedFilters)) {
				return ConvertProcessDataContractFilterToEntitySchemaQueryFilterItem(esq, processActivityOwner,
					serializedFilters);
			}
			// Unlike the overload without a process, non-data-contract input returns null here
			// directly.
			return null;
		}

		/// <summary>
		/// The input must be a JSON object whose values are all strings. Its filters are
		/// deserialized, resolved against the process, reserialized and stored back under
		/// dataSourceFilters. For example, {"a":"x","dataSourceFilters":"{...}"} comes back with
		/// "a" unchanged and the inner string replaced.
		/// </summary>
		public string ConvertToProcessDataContractFilters(Process processActivityOwner, string dataSourceFilters)
		{
			ValidateUtilities.CheckArgumentNull(processActivityOwner, nameof(processActivityOwner));
			ValidateUtilities.CheckArgumentNullOrEmpty(dataSourceFilters, nameof(dataSourceFilters));
			var descrializedObject = JsonConvert.DeserializeObject<Dictionary<string, string>>(dataSourceFilters);
			var filters = ConvertFilters(dataSourceFilters);
			InitializeFilters(filters, processActivityOwner);
			descrializedObject[DataSourceFiltersPropertyName] = JsonConvert.SerializeObject(filters);
			return JsonConvert.SerializeObject(descrializedObject);
		}

		/// <summary>
		/// Ignores both arguments and returns the marker, which
		/// ConvertToEntitySchemaQueryFilterItem later turns into the Status.Finish filter.
		/// </summary>
		public string GetActivityFinalStatusFilter(Guid resultColumnUId, Entity activity)
		{
			return ProcessConvertorUtilities.FinalActivityStatusFilterMarker;
		}

		#endregion

		/// <summary>
		/// Collects the UIds of every filter whose left side is a schema column, walking nested
		/// Items; a null deserialization result gives an empty list.
		/// </summary>
		IList<Guid> IInternalDataContractFilterConverter.GetColumnsUIds(string serializedFilters)
		{
			var columnUIds = new List<Guid>();
			var filters = ConvertFilters(serializedFilters);
			if (filters != null) {
				_filterFactory.FillColumnUIds(columnUIds, filters.Items);
			}
			return columnUIds;
		}
	}
}
