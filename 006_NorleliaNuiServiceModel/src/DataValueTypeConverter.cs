/*
 * Converts a raw value into the runtime form for a named data value type. The public method
 * resolves the name to a DataValueType through an extension method, and the private switch then
 * picks the conversion. Dates and blobs are read from strings, booleans also accept "0" and "1",
 * integers go through Convert, and other types are returned unchanged.
 */
using System;
using System.IO;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core;
using Norlelia.Nui.ServiceModel.DataContract;
using Norlelia.Nui.ServiceModel.Extensions;
using DataValueType = Norlelia.Nui.ServiceModel.DataContract.DataValueType;

namespace Norlelia.Nui.ServiceModel
{
    #region Class: DataValueTypeConverter

    /// <summary>
    /// Type conversion for a value.
    /// </summary>
    internal class DataValueTypeConverter : IDataValueTypeConverter
    {

        #region Methods: Private

        private object ConvertToTypedValue(object value, DataValueType dataValueType) {
            switch (dataValueType) {
            case DataValueType.DateTime:
            case DataValueType.Date:
            case DataValueType.Time:
                // A value that is already a DateTime is kept; otherwise it is read as a JSON
                // string, deserialized, then turned into a DateTime.
                return (value != null)
                    ? (value as DateTime?) ?? DataTypeUtilities.ValueAsType<DateTime>(Json.Deserialize(value as string))
                    : null;
            case DataValueType.Blob:
                // The base64 string is decoded into a new MemoryStream for the caller.
                return value != null ? new MemoryStream(Convert.FromBase64String(value as string)) : null;
            case DataValueType.Boolean:
                // Only "0" and "1" map here; a numeric string such as "2" falls through to
                // Convert.ToBoolean.
                if (value is string stringValue &&
                    int.TryParse(value.ToString(), out int integerValue)) {
                    switch (integerValue) {
                        case 0:
                        return false;
                        case 1:
                        return true;
                    }
                }
                // Convert.ToBoolean turns null into false.
                return Convert.ToBoolean(value);
            case DataValueType.Integer:
                // Convert.ToInt32 turns null into 0.
                return Convert.ToInt32(value);
            default:
                return value;
            }
        }

        #endregion

        #region Methods: Public

        public object ConvertToDataValueType(object value, string dataValueTypeName) {
            DataValueType dataValueType = dataValueTypeName.GetDataValueType();
            return ConvertToTypedValue(value, dataValueType);
        }

        #endregion

    }

    #endregion

}
