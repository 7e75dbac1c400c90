namespace Norlelia.Core.BusinessRules.Models
{

	/// <summary>
	/// Trigger that fired in a scope: its type and the name of what fired it.
	/// </summary>
	public class Trigger
	{

		#region Properties: Public

		public string Name { get; set; }

		public BusinessRuleTriggerType Type { get; set; }

		#endregion

	}
}
