namespace Norlelia.Core.Packages {
	using System;

	/// <summary>
	/// Presents class for descriptor .NET assembly.
	/// </summary>
	/// <remarks>
	/// Assembly file and preferred package objects for this class must be stored as an assembly archive file.
	/// Actual for version 7.5.0 and earlier.
	/// </remarks>
	/// <seealso cref="Norlelia.Core.Packages.Descriptor"/>
	[Serializable]
	public class AssemblyDescriptor : Descriptor
	{

		#region Constructors: Public

		/// <summary>
		/// Parameterless constructor, apparently kept for serialization; Name stays null until it
		/// is set.
		/// </summary>
		public AssemblyDescriptor()
		{ }

		public AssemblyDescriptor(Guid uid, string name) : base(uid, name)
		{ }

		#endregion

		#region Properties: Public

		/// <inheritdoc />
		public override PackageStorageObjectType Type {
			// Fixed type, so every instance reports itself as an assembly storage object.
			get {
				return PackageStorageObjectType.Assembly;
			}
		}

		/// <summary>
		/// Gets or sets the full name of the assembly.
		/// </summary>
		public string FullName {
			// Full assembly name, stored alongside the descriptor's short Name.
			get;
			set;
		}

		#endregion

	}
}
