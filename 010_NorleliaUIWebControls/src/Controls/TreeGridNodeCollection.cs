namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.Collections.ObjectModel;
	using Newtonsoft.Json.Linq;

	#endregion

	#region Class: TreeGridNodeCollection

	/// <summary>
	/// The ids of the nodes (rows) selected in a tree grid, as the client posts them: a JSON array of
	/// ids or of node objects with an "id".
	/// </summary>
	public class TreeGridNodeCollection : Collection<string>
	{
		#region Fields: Private

		private readonly bool _allowDuplicates;

		#endregion

		#region Constructors: Public

		/// <param name="allowDuplicates">Whether an id posted twice is kept twice.</param>
		public TreeGridNodeCollection(bool allowDuplicates) {
			_allowDuplicates = allowDuplicates;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Replaces the nodes with those of the posted JSON; null or empty text leaves no nodes.
		/// </summary>
		public void Load(string json) {
			Clear();
			if (string.IsNullOrEmpty(json)) {
				return;
			}
			foreach (JToken node in JArray.Parse(json)) {
				string id = node.Type == JTokenType.Object ? (string)node["id"] : (string)node;
				if (string.IsNullOrEmpty(id) || (!_allowDuplicates && Contains(id))) {
					continue;
				}
				Add(id);
			}
		}

		#endregion
	}

	#endregion
}
