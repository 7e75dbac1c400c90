/*
 * Filter that compares one named column with a string value. Both constructors set Kind to
 * ColumnValue, so a receiver can tell this subtype from the other filter kinds.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	[Serializable]
	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public class EntityColumnValueFilter : EntityFilter
	{
		#region Constructors: Public

		public EntityColumnValueFilter()
		{
			Kind = FilterKind.ColumnValue;
		}

		public EntityColumnValueFilter(FilterCondition comparisonType, string columnName, string value)
		{
			Kind = FilterKind.ColumnValue;
			ComparisonType = comparisonType;
			ColumnName = columnName;
			Value = value;
		}
		#endregion

		#region Properties: Public

		[DataMember]
		public string ColumnName { get; set; }

		[DataMember]
		public string Value { get; set; }

		[DataMember]
		public FilterCondition ComparisonType { get; set; }
		#endregion

		#region Methods: Public

		/// <summary>
		/// For ColumnName Name and Value abc this gives Name, then the ComparisonType enum name,
		/// then 'abc'.
		/// </summary>
		public override string ToString() {
			return string.Format("{0} {1} '{2}'", ColumnName, ComparisonType, Value);
		}
		#endregion
	}
}
