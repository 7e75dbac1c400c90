/*
 * Rewrites a serialized data source filter string for a process element. It deserializes the
 * filters into a DataSourceFilterCollection and serializes them back, both passes using one
 * ProcessDataSourceFiltersJsonConverter bound to the user connection, the entity schema and the
 * process element. The UserConnection given to the constructor supplies the schema manager and is
 * passed on to that converter.
 */
namespace Norlelia.UI.WebControls.Utilities
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Norlelia.Common;
    using Norlelia.Common.Json;
    using Norlelia.Core;
    using Norlelia.Core.Entities;
    using Norlelia.Core.Process;
    using Norlelia.UI.WebControls.Controls;
    using Norlelia.UI.WebControls.Utilities.Json.Converters;

    #region Class: ProcessDataSourceFiltersConverter

    public class ProcessDataSourceFiltersConverter : IProcessDataSourceFiltersConverter
    {
        #region Constructors: Public

        public ProcessDataSourceFiltersConverter(UserConnection userConnection)
        {
            _userConnection = userConnection;
        }

        #endregion

        #region Fields: Private

        private readonly UserConnection _userConnection;

        #endregion

        #region Methods: Public

        public string ConvertToProcessDataSourceFilters(
            ProcessActivity processElement, Guid entitySchemaUId, string dataSourceFilters)
        {
            // Null or empty input returns an empty string before any schema lookup or converter is
            // made.
            if (StringUtilities.IsNullOrEmpty(dataSourceFilters)) {
                return string.Empty;
            }
            EntitySchema entitySchema = _userConnection.EntitySchemaManager.GetInstanceByUId(entitySchemaUId);
            // The same converter instance is used for reading and for writing, so both passes
            // share its schema and process element.
            var pdsc = new ProcessDataSourceFiltersJsonConverter(_userConnection, entitySchema, processElement) {
                PreventRegisteringClientScript = true
            };
            List<JsonConverter> converters = new List<JsonConverter>() {
                pdsc
            };
            var items = (DataSourceFilterCollection)
                Norlelia.Common.Json.Json.Deserialize(dataSourceFilters, typeof(DataSourceFilterCollection), converters);
            // The returned text is pdsc's serialization of the collection just read, not the input
            // string.
            var result = Norlelia.Common.Json.Json.Serialize(items, pdsc);
            return result;
        }

        #endregion

    }

    #endregion

}
