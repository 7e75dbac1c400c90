namespace Norlelia.Core.Packages.DependencyActualizer
{
	using System.Collections.Generic;
	using Norlelia.Common;

	#region Class: EntityColumnsPackageElementDependency

	/// <summary>
	/// Columns of an entity schema that a design item needs.
	/// </summary>
	public class EntityColumnsPackageElementDependency : IPackageElementDependency
	{
		#region Constructors: Public

		public EntityColumnsPackageElementDependency(UserConnection userConnection) {
			UserConnection = ValidateUtilities.EnsureDependencyNotNull(userConnection, nameof(userConnection));
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// User connection the dependency is resolved with.
		/// </summary>
		public UserConnection UserConnection { get; }

		/// <summary>
		/// Name of the entity schema.
		/// </summary>
		public string EntitySchemaName { get; set; }

		/// <summary>
		/// Paths of the needed columns.
		/// </summary>
		public ICollection<string> ColumnPaths { get; set; }

		#endregion
	}

	#endregion
}
