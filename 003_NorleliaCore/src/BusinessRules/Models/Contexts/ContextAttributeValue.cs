namespace Norlelia.Core.BusinessRules.Models.Contexts
{

	/// <summary>
	/// Value of one scope attribute sent by the client.
	/// </summary>
	public class ContextAttributeValue
	{

		#region Properties: Public

		public object Value { get; set; }

		public string DataValueTypeName { get; set; }

		public bool HasValue { get; set; }

		#endregion

	}
}
