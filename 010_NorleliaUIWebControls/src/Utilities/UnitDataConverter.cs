namespace Norlelia.UI.WebControls.Utilities
{
	#region Using Directives

	using System.Globalization;
	using System.Web.UI.WebControls;
	using Norlelia.Common;

	#endregion

	#region Class: UnitDataConverter

	/// <summary>
	/// Reads and writes a size of a page element (<see cref="Unit"/>) in the metadata as its text
	/// ("120px", "50%"); an empty size is the default and is not written.
	/// </summary>
	public class UnitDataConverter : DataConverter
	{
		#region Methods: Public

		public override object ReadValue(DataReader reader) {
			string value = reader.GetStringValue();
			return string.IsNullOrEmpty(value) ? Unit.Empty : Unit.Parse(value, CultureInfo.InvariantCulture);
		}

		public override void WriteValue(DataWriter writer, string name, object value) {
			var unit = (Unit)value;
			writer.WriteValue(name, unit.IsEmpty ? string.Empty : unit.ToString(CultureInfo.InvariantCulture),
				string.Empty);
		}

		#endregion
	}

	#endregion
}
