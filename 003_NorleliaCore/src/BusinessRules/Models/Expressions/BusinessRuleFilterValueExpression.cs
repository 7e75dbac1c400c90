namespace Norlelia.Core.BusinessRules.Models.Expressions
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Filter of a lookup: the column path compared and the value it must equal.
	/// </summary>
	[DataContract]
	public class BusinessRuleFilterValueExpression
	{

		#region Properties: Public

		[DataMember(Name = "columnPath")]
		public string ColumnPath { get; set; }

		[DataMember(Name = "value")]
		public object Value { get; set; }

		#endregion

	}
}
