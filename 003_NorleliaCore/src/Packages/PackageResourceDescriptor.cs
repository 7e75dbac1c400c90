/*
 * Abstract base for package resource descriptors that adds a culture name and a local-change flag
 * to Descriptor.
 */
using System;
using Norlelia.Common;

namespace Norlelia.Core.Packages
{
	/// <summary>
	/// Resource descriptor
	/// </summary>
	[Serializable]
	public abstract class PackageResourceDescriptor : Descriptor
	{
		#region Properties: Public

		public string CultureName { get; set; }

		public bool IsLocalChanged { get; set; }

		#endregion
	}
}
