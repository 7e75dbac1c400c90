namespace Norlelia.Common
{
	using System;

	#region Class: CanBeNullAttribute

	/// <summary>
	/// Marks a value (parameter, return value, member) that may be null, so callers check it. A code annotation only: it changes no behaviour.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property
		| AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.ReturnValue)]
	public sealed class CanBeNullAttribute : Attribute
	{
	}

	#endregion

}
