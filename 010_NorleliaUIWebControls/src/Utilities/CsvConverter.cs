/*
 * Turns an entity query result into CSV text, one string per line without line endings. The header
 * holds the captions of the visible query columns, and each later line holds one entity's display
 * values for the same columns in the same order, joined by the delimiter given to the constructor.
 */
namespace Norlelia.UI.WebControls.Utilities
{
	using System.Collections.Generic;
	using System.Text;
	using Norlelia.Core.Entities;

	public class CsvConverter
	{
		#region Fields : Private

		private readonly char _csvDelimiter;

		#endregion

		#region Constructors : Public

		public CsvConverter(char csvDelimiter) {
			_csvDelimiter = csvDelimiter;
		}

		#endregion

		#region Methods : Private

		private void HeaderForCsv(StringBuilder sb, EntitySchemaQuery entitySchemaQuery) {
			var isFirstColumn = true;
			foreach (EntitySchemaQueryColumn column in entitySchemaQuery.Columns) {
				if (column.IsVisible) {
					if (!isFirstColumn) {
						sb.Append(_csvDelimiter);
					}
					sb.Append(column.Caption);
					isFirstColumn = false;
				}
			}
		}

		private void EntityToCsv(StringBuilder sb, EntitySchemaQuery entitySchemaQuery, Entity entity) {
			var isFirstColumn = true;
			foreach (EntitySchemaQueryColumn column in entitySchemaQuery.Columns) {
				if (column.IsVisible) {
					if (!isFirstColumn) {
						sb.Append(_csvDelimiter);
					}
					// Each visible query column is looked up in the entity schema by its name, and
					// a null display value becomes an empty field.
					EntitySchemaColumn schemaColumn = entity.Schema.Columns.GetByName(column.Name);
					string currentColumnValue = entity.GetColumnDisplayValue(schemaColumn) ?? string.Empty;
					sb.Append(FixValueForCsvFormat(currentColumnValue, schemaColumn));
					isFirstColumn = false;
				}
			}
		}

		private string FixValueForCsvFormat(string source, EntitySchemaColumn schemaColumn) {
			string fixedValue = source;
			// Quotes are doubled first and the value is then wrapped, so a"b becomes "a""b";
			// string-typed values are wrapped even with nothing to escape.
			fixedValue = fixedValue.Replace("\"", "\"\"");
			if (fixedValue.IndexOf(_csvDelimiter) != -1
				|| fixedValue.IndexOf("\"") != -1
				|| fixedValue.IndexOf("\r\n") != -1
				|| (schemaColumn.ValueType == typeof(string))) {
				fixedValue = "\"" + fixedValue + "\"";
			}
			if (schemaColumn.DataValueType.IsNumeric) {
				// Non-breaking spaces, such as digit group separators in a numeric display value,
				// are removed.
				fixedValue = fixedValue.Replace("\u00A0", string.Empty);
			}
			return fixedValue;
		}

		#endregion

		#region Methods : Public

		public IEnumerable<string> GetCsvContent(EntitySchemaQuery entitySchemaQuery, EntityCollection entityCollection) {
			var headerSb = new StringBuilder(1000);
			HeaderForCsv(headerSb, entitySchemaQuery);
			yield return headerSb.ToString();
			foreach (var entity in entityCollection) {
				// One builder serves every line: it is cleared before each entity, and nothing
				// runs until the caller starts enumerating.
				headerSb.Clear();
				EntityToCsv(headerSb, entitySchemaQuery, entity);
				yield return headerSb.ToString();
			}
		}

		#endregion
	}
}
