namespace Norlelia.Common
{
	using System;
	using System.Text;
	using Newtonsoft.Json.Linq;

	#region Class: JsonDataDifferencePackage

	/// <summary>
	/// The differences of JSON metadata, one item a line in their text form.
	/// </summary>
	public class JsonDataDifferencePackage
	{

		#region Constants: Private

		private const string UIdPropertyName = "UId";

		#endregion

		#region Constructors: Public

		public JsonDataDifferencePackage() {
		}

		/// <summary>
		/// Reads the differences from their text form.
		/// </summary>
		public JsonDataDifferencePackage(string dataDifference) {
			Differences.Read(dataDifference);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The differences.
		/// </summary>
		public JsonDataDifferenceItemCollection Differences { get; } = new JsonDataDifferenceItemCollection();

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the item of <paramref name="array"/> whose "UId" property equals <paramref name="uid"/>
		/// (case ignored); null when there is none.
		/// </summary>
		public static JObject FindMetaValueByUid(JArray array, string uid) {
			if (array == null || uid == null) {
				return null;
			}
			string trimmedUid = uid.Trim().Trim('"');
			foreach (JToken item in array) {
				JObject jObject = item as JObject;
				JProperty property = Json.Json.FindPropertyByName(jObject, UIdPropertyName);
				if (property != null && string.Equals(property.Value.ToString(), trimmedUid, StringComparison.OrdinalIgnoreCase)) {
					return jObject;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns true when there is a difference with the path <paramref name="path"/>.
		/// </summary>
		public bool HasDifferenceItem(string path) {
			foreach (JsonDataDifferenceItem item in Differences) {
				if (string.Equals(item.Path, path, StringComparison.Ordinal)) {
					return true;
				}
			}
			return false;
		}

		public override string ToString() {
			var sb = new StringBuilder();
			Differences.Write(sb);
			return sb.ToString();
		}

		#endregion

	}

	#endregion

}
