namespace Norlelia.Core.BusinessRules.Models.Contexts
{

	/// <summary>
	/// Value of a lookup attribute, with its display text.
	/// </summary>
	public class ContextLookupAttributeValue : ContextAttributeValue
	{

		#region Properties: Public

		public string DisplayValue { get; set; }

		#endregion

	}
}
