/*
 * Filter on the primary column against one or more string values. Every constructor sets Kind to
 * PrimaryColumn.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	[Serializable]
	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public class EntityPrimaryColumnFilter : EntityFilter
	{
		#region Constructors: Public

		public EntityPrimaryColumnFilter()
		{
			Kind = FilterKind.PrimaryColumn;
		}

		/// <summary>
		/// Wraps the single value in a one-element array. A null value gives an array holding null,
		/// not a null Values.
		/// </summary>
		public EntityPrimaryColumnFilter(FilterCondition comparisonType, string values)
		{
			Kind = FilterKind.PrimaryColumn;
			ComparisonType = comparisonType;
			Values = new string[] {values};
		}

		public EntityPrimaryColumnFilter(FilterCondition comparisonType, string[] values)
		{
			Kind = FilterKind.PrimaryColumn;
			ComparisonType = comparisonType;
			Values = values;
		}
		#endregion

		#region Properties: Public

		[DataMember]
		public string[] Values { get; set; }

		[DataMember]
		public FilterCondition ComparisonType { get; set; }
		#endregion

		#region Methods: Public

		/// <summary>
		/// Each value is appended in quotes and followed by OR. When Values is null only the PK
		/// prefix with the comparison name is returned.
		/// </summary>
		public override string ToString() {
			string result = string.Format("PK {0} (", ComparisonType);
			if (Values != null) {
				foreach (string s in Values) {
					result += " '" + s + "' OR";
				}
			}
			return result;
		}
		#endregion
	}
}
