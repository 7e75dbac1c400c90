namespace Norlelia.Common
{
	using System;

	#region Class: ItemCanBeNullAttribute

	/// <summary>
	/// Marks a collection, task or lazy value whose items may be null. A code annotation only: it changes no behaviour.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property
		| AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.ReturnValue)]
	public sealed class ItemCanBeNullAttribute : Attribute
	{
	}

	#endregion

}
