namespace Norlelia.Core.Packages
{
	using System;

	#region Enum: PackageInstallOperationType

	/// <summary>
	/// Operation types of package installer.
	/// </summary>
	public enum PackageInstallOperationType
	{
		/// <summary>
		/// The set of operations a package installer can perform.
		/// </summary>
		SchemaData,

		LookupSchemaData,

		SchemaDBStructure,

		SchemaAssociatedData,

		SqlScript
	}

	#endregion
}
