namespace Norlelia.Common
{
	using System;
	using System.Collections.Generic;

	#region Class: AdaptiveStringBuilder

	/// <summary>
	/// Builds a string of any length from parts; the parts are joined once, when the string is asked for.
	/// </summary>
	public class AdaptiveStringBuilder : IDisposable
	{

		#region Fields: Private

		private List<string> _parts = new List<string>();

		#endregion

		#region Constructors: Public

		public AdaptiveStringBuilder() : this(string.Empty) {
		}

		/// <summary>
		/// Initializes a new instance named <paramref name="name"/> (the name says what is built).
		/// </summary>
		public AdaptiveStringBuilder(string name) {
			Name = name;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name of what is built.
		/// </summary>
		public string Name { get; private set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Appends <paramref name="values"/> in order; null values are left out.
		/// </summary>
		public AdaptiveStringBuilder Append(params string[] values) {
			foreach (string value in values) {
				if (!string.IsNullOrEmpty(value)) {
					_parts.Add(value);
				}
			}
			return this;
		}

		/// <summary>
		/// Puts <paramref name="value"/> before the text built so far.
		/// </summary>
		public AdaptiveStringBuilder InsertAtBegin(string value) {
			if (!string.IsNullOrEmpty(value)) {
				_parts.Insert(0, value);
			}
			return this;
		}

		public override string ToString() {
			return string.Concat(_parts);
		}

		public void Dispose() {
			_parts = new List<string>();
		}

		#endregion

	}

	#endregion

}
