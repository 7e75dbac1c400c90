/*
 * Describes one parameter of a parametrized query: its name, value, declared type, direction and
 * owning query. Assigning a name through Name marks the parameter as not auto-named. Equality
 * compares names only, ignoring case. Cloning copies a stream value into a new memory stream, so
 * source and clone don't share the stream.
 */
namespace Norlelia.Core.DB
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using Common;

	[DebuggerDisplay("Name={Name};ValueType={ValueType};Value={Value}")]
	public class QueryParameter : ICloneable
	{

		#region Fields: Private

		private string _name;
		/// <summary>
		/// Starts true, and stays true until Name is assigned or the flag is set directly.
		/// </summary>
		private bool _isAutoName = true;

		#endregion

		#region Constructors: Public

		public QueryParameter() { }

		public QueryParameter(object value) {
			Value = value;
		}

		/// <summary>
		/// The value is set first through the chained constructor, then Name, which clears
		/// IsAutoName.
		/// </summary>
		public QueryParameter(string name, object value) : this(value) {
			Name = name;
		}

		public QueryParameter(string name, object value, DataValueType valueType) : this(value) {
			Name = name;
			ValueType = valueType;
		}

		public QueryParameter(string name, object value, string valueTypeName) : this(value) {
			Name = name;
			ValueTypeName = valueTypeName;
		}

		public QueryParameter(string name, Stream streamValue) : this((object)streamValue) {
			Name = name;
		}

		public QueryParameter(QueryParameter source) {
			Name = source.Name;
			// Must follow the Name assignment, because the Name setter has just forced the flag to
			// false and this restores the source's value.
			IsAutoName = source.IsAutoName;
			IsAutoAdded = source.IsAutoAdded;
			// A stream value is copied into a new MemoryStream. Any other value is assigned as it
			// is.
			Stream streamValue = source.Value as Stream;
			if (streamValue == null) {
				Value = source.Value;
			} else {
				Value = new MemoryStream();
				StreamUtilities.Write(streamValue, Value as Stream);
			}
			Direction = source.Direction;
			ParentParametrizedQuery = source.ParentParametrizedQuery;
			ValueType = source.ValueType;
			ValueTypeName = source.ValueTypeName;
		}
		#endregion

		#region Properties: Public

		public string Name {
			get { return _name; }
			set {
				IsAutoName = false;
				_name = value;
			}
		}

		public bool IsAutoName {
			get { return _isAutoName; }
			set { _isAutoName = value; }
		}

		public bool IsAutoAdded {
			get; set;
		}

		public object Value {
			get; set;
		}

		public DataValueType ValueType {
			get; set;
		}

		public string ValueTypeName {
			get; set;
		}

		public ParameterDirection Direction {
			get; set;
		}

		public IParametrizedQuery ParentParametrizedQuery {
			get; set;
		}

		#endregion

		#region Methods: Public

		public override bool Equals(object obj) {
			var other = obj as QueryParameter;
			if (other == null) {
				return false;
			}
			// Example: parameters named "Id" and "ID" are equal, but two parameters with null or
			// empty names never are, not even one instance compared with itself.
			return !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(other.Name) &&
				string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase) == 0;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public object Clone() {
			return new QueryParameter(this);
		}

		#endregion

	}

}
