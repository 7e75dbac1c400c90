#region Import

using System.ComponentModel;
using Norlelia.Common;
using Norlelia.Common.Json;

#endregion

namespace Norlelia.UI.WebControls.Controls {
	#region Class: ListItem

	/// <summary>
	/// Defines an item in an ASP.NET list control.
	/// </summary>
	public class ListItem : StateManagedItem {
		#region Fields: Private

		/// <summary>
		/// Only the WebControl constructor sets this; items built any other way never emit client
		/// scripts.
		/// </summary>
		private readonly WebControl _parent;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ListItem"/> class. 
		/// </summary>
		public ListItem() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ListItem"/> class. 
		/// </summary>
		public ListItem(string text, string value) {
			// The order matters: the Text setter copies the text into Value only when Value is
			// still empty. So ("A", "") gives Value "A", while ("A", "1") keeps "1".
			Value = value;
			Text = text;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ListItem"/> class. 
		/// </summary>
		public ListItem(WebControl parent) {
			_parent = parent;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the text of the list item.
		/// </summary>
		/// <value>String value.</value>
		[DefaultValue(""), NotifyParentProperty(true)]
		public string Text {
			get {
				return (string)ViewState["Text"] ?? string.Empty;
			}
			set {
				// Read before overwriting, so the check below can tell whether Value still
				// mirrored the old text. Setting Text to "A" and then "B" moves Value from "A" to
				// "B", but after Value = "x" it stays "x".
				string oldValue = Text;
				ViewState["Text"] = value;
				// Обновляем значение, если оно не инициализировано, а также
				// при value, когда text == value и text был изменен.
				if (string.IsNullOrEmpty(Value) || oldValue == Value) {
					Value = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the value of a list item in the ListItemCollection collection.
		/// </summary>
		/// <value>String value.</value>
		[DefaultValue(""), NotifyParentProperty(true)]
		public string Value {
			get {
				return (string) ViewState["Value"] ?? string.Empty;
			}
			set {
				ViewState["Value"] = value;
				// Each assignment also queues a client setValue script when the item has a
				// monitoring parent.
				SetValue(value);
			}
		}

		#endregion

		#region Methods: Internal

		internal void SetValue(string value) {
			// The value is JSON-serialized into the script, so quotes in it reach the client
			// inside a string literal.
			if (_parent != null && _parent.AllowCallbackScriptMonitoring) {
				_parent.AddScript("{0}.setValue({1});", _parent.ClientID, Json.Serialize(value));
			}
		}

		#endregion
	}

	#endregion

	#region Class: ListItemCollection

	/// <summary>
	/// Represents a collection of ListItem objects
	/// for list controls that map to HTML select, ListItem, checkbox, or radio button objects. 
	/// </summary>
	public class ListItemCollection : StateManagedCollection<ListItem> {
		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ListItemCollection"/> class. 
		/// </summary>
		public ListItemCollection() {
		}

		#endregion
	}

	#endregion
}
