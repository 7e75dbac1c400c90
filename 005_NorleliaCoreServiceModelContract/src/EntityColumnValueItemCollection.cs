/*
 * Serializable list of column values that adds lookup by column name.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.Diagnostics;
	using System.Runtime.Serialization;

	[DebuggerDisplay("Count={Count}")]
	[CollectionDataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public class EntityColumnValueItemCollection : System.Collections.Generic.List<EntityColumnValueItem>
	{
		#region Methods: Public

		/// <summary>
		/// Linear search that returns the first item whose Name equals name, compared ordinally and
		/// case-sensitively. A null or empty name, or no match, returns null. An item with a null
		/// Name never matches.
		/// </summary>
		public EntityColumnValueItem FindByName(string name) {
			if (string.IsNullOrEmpty(name)) {
				return null;
			}
			int count = Count;
			for (int i = 0; i < count; i++) {
				if (name.Equals(this[i].Name)) {
					return this[i];
				}
			}
			return null;
		}
		#endregion
	}
}
