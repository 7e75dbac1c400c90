namespace Norlelia.Core
{

	#region Class: DataValueTypeManagerItem

	/// <summary>
	/// Entry of the <see cref="DataValueTypeManager"/>: holds one data value type.
	/// </summary>
	public class DataValueTypeManagerItem : ManagerItem<DataValueType>
	{

		#region Operators: Public

		/// <summary>
		/// The data value type that the entry holds.
		/// </summary>
		public static explicit operator DataValueType(DataValueTypeManagerItem item) {
			return item?.Instance;
		}

		#endregion

	}

	#endregion

}
