/*
 * Writes column values sent by a service client into an entity. The values arrive as a
 * ColumnValues map of column name to parameter expression. Both methods first reset the entity to
 * its default column values, then overwrite the named columns. They differ in value handling and
 * in how an empty primary key is treated.
 */
namespace Norlelia.Nui.ServiceModel.Extensions
{
	using System.IO;
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Nui.ServiceModel.DataContract;
	using DataValueType = Norlelia.Nui.ServiceModel.DataContract.DataValueType;

	public static class CoreEntityExtension
	{
		/// <summary>
		/// Accepts only parameter expressions aimed at localizable columns; anything else throws
		/// NotSupportedException. The caller must supply the primary key among the items, because
		/// an empty key afterwards throws instead of being generated.
		/// </summary>
		internal static void FillLocalizableColumnValues(this Entity source, UserConnection userConnection, ColumnValues columns) {
			ValidateUtilities.CheckArgumentNull(source, "source");
			ValidateUtilities.CheckArgumentNull(columns, "columns");
			ValidateUtilities.CheckArgumentNull(columns.Items, "columns.Items");
			// Defaults are applied before the loop, so columns absent from the map keep their
			// defaults and listed ones override them.
			source.SetDefColumnValues();
			foreach (var item in columns.Items) {
				var column = source.Schema.Columns.GetByName(item.Key);
				if (item.Value.ExpressionType != EntitySchemaQueryExpressionType.Parameter) {
					throw new NotSupportedException(item.Value.ExpressionType.ToString());
				}
				if (!column.IsLocalizable) {
					throw new NotSupportedException(column.DataValueType.Name);
				}
				var value = item.Value.Parameter.GetLocalizableValue();
				source.SetColumnValue(column, value);
			}
			if (GuidUtilities.IsEmpty(source.PrimaryColumnValue)) {
				throw new ArgumentNullException("PrimaryColumnValue");
			}
		}


		/// <summary>
		/// Resolves each parameter's value through the user connection. Binary types get special
		/// handling, and other types are type-checked. An empty primary key is filled with a new
		/// Guid at the end.
		/// </summary>
		public static void FillColumnValues(this Entity source, UserConnection userConnection, ColumnValues columns) {
			ValidateUtilities.CheckArgumentNull(source, "source");
			ValidateUtilities.CheckArgumentNull(columns, "columns");
			ValidateUtilities.CheckArgumentNull(columns.Items, "columns.Items");
			source.SetDefColumnValues();
			foreach (var item in columns.Items) {
				var column = source.Schema.Columns.GetByName(item.Key);
				if (item.Value.ExpressionType != EntitySchemaQueryExpressionType.Parameter) {
					throw new NotSupportedException(item.Value.ExpressionType.ToString());
				}

				var value = item.Value.Parameter.GetValue(userConnection);
				var dataValueType = item.Value.Parameter.DataValueType;
				switch (dataValueType) {
					// A binary value may arrive either as a byte array or as a Stream. Anything
					// that is not a byte array is passed on as a Stream cast, which gives null for
					// other types.
					case DataValueType.Image:
					case DataValueType.Blob:
						var includedBlob = value as byte[];
						if (includedBlob != null) {
							source.SetBytesValue(column.Name, (byte[])value);
						} else {
							source.SetStreamValue(column.Name, value as Stream);
						}
						break;
					default:
						// The runtime type must equal the column's value type exactly, so a boxed
						// int sent to a column whose ValueType is decimal throws
						// DataTypeMismatchException. Null values and Color parameters skip the
						// check.
						if (value != null && dataValueType != DataValueType.Color && value.GetType() != column.DataValueType.ValueType) {
							throw new DataTypeMismatchException(column.Name, column.DataValueType.ValueType, value.GetType());
						}
						source.SetColumnValue(column, value);
						break;
				}
			}
			if (GuidUtilities.IsEmpty(source.PrimaryColumnValue)) {
				source.PrimaryColumnValue = Guid.NewGuid();
			}
		}
	}
}
