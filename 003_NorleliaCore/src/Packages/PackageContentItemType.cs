/*
 * Two-value enum that tells assembly content items from source content items.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Reflection;

	#region Enum: PackageContentItemType

	internal enum PackageContentItemType
	{
		Assembly,
		Source
	}

	#endregion
}
