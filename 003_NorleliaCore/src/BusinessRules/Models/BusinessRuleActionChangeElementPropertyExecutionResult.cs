namespace Norlelia.Core.BusinessRules.Models
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Result of an action that changes a property (visible, enabled, required ...) of a page element.
	/// </summary>
	[DataContract]
	public class BusinessRuleActionChangeElementPropertyExecutionResult : BaseBusinessRuleActionExecutionResult
	{

		#region Properties: Public

		[DataMember(Name = "elementName")]
		public string ElementName { get; set; }

		[DataMember(Name = "propertyName")]
		public string PropertyName { get; set; }

		[DataMember(Name = "enabled")]
		public bool Enabled { get; set; }

		#endregion

	}
}
