namespace Norlelia.Common
{
	using System;

	#region Class: NotNullAttribute

	/// <summary>
	/// Marks a value (parameter, return value, member) that is never null. A code annotation only: it changes no behaviour.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property
		| AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.ReturnValue)]
	public sealed class NotNullAttribute : Attribute
	{
	}

	#endregion

}
