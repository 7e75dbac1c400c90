namespace Norlelia.Core.AssemblyDirectives
{
	using System;

	#region Class: PrimitiveAttribute

	/// <summary>
	/// Marks a type whose values the designers treat as one value rather than as an object with properties.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
	public class PrimitiveAttribute : Attribute
	{
	}

	#endregion
}
