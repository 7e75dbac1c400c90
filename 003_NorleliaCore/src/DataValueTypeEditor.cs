namespace Norlelia.Core
{
	using System.Collections.Generic;

	#region Class: DataValueTypeEditor

	/// <summary>
	/// Client control that edits the values of a data value type.
	/// </summary>
	public class DataValueTypeEditor
	{
		#region Constructors: Public

		public DataValueTypeEditor(string controlTypeName, string controlXType) {
			ControlTypeName = controlTypeName;
			ControlXType = controlXType;
		}

		public DataValueTypeEditor(string controlTypeName, string controlXType,
				Dictionary<string, object> defConfiguration)
			: this(controlTypeName, controlXType) {
			DefConfiguration = defConfiguration;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name of the control type.
		/// </summary>
		public string ControlTypeName { get; }

		/// <summary>
		/// Client xtype of the control.
		/// </summary>
		public string ControlXType { get; }

		/// <summary>
		/// Default configuration of the control, or null.
		/// </summary>
		public Dictionary<string, object> DefConfiguration { get; set; }

		/// <summary>
		/// Gets a value indicating whether the editor names no client control.
		/// </summary>
		public bool IsEmpty => string.IsNullOrEmpty(ControlXType);

		#endregion
	}

	#endregion
}
