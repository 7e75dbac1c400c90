namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.Text;

	#endregion

	#region Class: ColumnNameExtensions

	/// <summary>
	/// Column names of data source structures made from schema column paths.
	/// </summary>
	public static class ColumnNameExtensions
	{
		#region Methods: Public

		/// <summary>
		/// Returns the column path as a column name: only its letters, digits and underscores
		/// ("Account.Owner.Name" gives "AccountOwnerName"); null stays null.
		/// </summary>
		public static string CleanUpColumnName(this string columnPath) {
			if (columnPath == null) {
				return null;
			}
			var result = new StringBuilder(columnPath.Length);
			foreach (char c in columnPath) {
				if (char.IsLetterOrDigit(c) || c == '_') {
					result.Append(c);
				}
			}
			return result.ToString();
		}

		#endregion
	}

	#endregion
}
