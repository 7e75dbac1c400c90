namespace Norlelia.Common
{
	using System;
	using System.Text;

	#region Class: JsonDataDifferenceItem

	/// <summary>
	/// One difference of JSON metadata: an operation, the path of the property (segments joined by
	/// ".", an array item as "[uid]") and the value as JSON text. Its text form is
	/// "Operation Path Value", e.g. <c>Change Schema.Caption "Title"</c>.
	/// </summary>
	public class JsonDataDifferenceItem
	{

		#region Constants: Private

		private const char Separator = ' ';

		#endregion

		#region Constructors: Public

		public JsonDataDifferenceItem(JsonDataDifferenceOperation operation, string path, string value) {
			Operation = operation;
			Path = path;
			Value = value;
		}

		/// <summary>
		/// Reads the text form; text that is not in that form leaves <see cref="Path"/> null.
		/// </summary>
		public JsonDataDifferenceItem(string text) {
			if (string.IsNullOrEmpty(text)) {
				return;
			}
			string[] parts = text.Trim().Split(new[] { Separator }, 3);
			if (parts.Length < 2
					|| !Enum.TryParse(parts[0], false, out JsonDataDifferenceOperation operation)
					|| !Enum.IsDefined(typeof(JsonDataDifferenceOperation), operation)) {
				return;
			}
			Operation = operation;
			Path = parts[1];
			Value = parts.Length > 2 ? parts[2] : string.Empty;
		}

		#endregion

		#region Properties: Public

		public JsonDataDifferenceOperation Operation { get; private set; }

		public string Path { get; private set; }

		public string Value { get; private set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Appends the text form to <paramref name="sb"/>.
		/// </summary>
		public void Write(StringBuilder sb) {
			sb.Append(Operation).Append(Separator).Append(Path).Append(Separator).Append(Value);
		}

		public override string ToString() {
			var sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		#endregion

	}

	#endregion

}
