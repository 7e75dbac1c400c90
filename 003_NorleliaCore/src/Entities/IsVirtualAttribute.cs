namespace Norlelia.Core.Entities
{
	using System;

	#region Class: IsVirtualAttribute

	/// <summary>
	/// Marks an entity schema class that has no table of its own.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class IsVirtualAttribute : Attribute
	{
	}

	#endregion

}
