namespace Norlelia.Core.Packages.DependencyActualizer
{
	using System;
	using Norlelia.Common;

	#region Class: SchemaPackageElementDependency

	/// <summary>
	/// A schema that a design item needs.
	/// </summary>
	public class SchemaPackageElementDependency : IPackageElementDependency
	{
		#region Constructors: Public

		public SchemaPackageElementDependency(UserConnection userConnection) {
			UserConnection = ValidateUtilities.EnsureDependencyNotNull(userConnection, nameof(userConnection));
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// User connection the dependency is resolved with.
		/// </summary>
		public UserConnection UserConnection { get; }

		/// <summary>
		/// Unique id of the needed schema.
		/// </summary>
		public Guid SchemaUId { get; set; }

		#endregion
	}

	#endregion
}
