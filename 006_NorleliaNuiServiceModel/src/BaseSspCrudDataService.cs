namespace Norlelia.Nui.ServiceModel
{
	using System.Threading.Tasks;
	using Norlelia.Core;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.Extensions;
	using Norlelia.Web.FileSecurity;

	#region Class: BaseSspCrudDataService

	/// <summary>
	/// ISP widget data service base.
	/// </summary>
	public class BaseSspCrudDataService : BaseCrudDataService
	{
		#region Constructors: Internal

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseSspCrudDataService"/> class.
		/// </summary>
		/// <param name="userConnection">Current user connection.</param>
		/// <param name="fileSecurityValidator">File security validator.</param>
		internal BaseSspCrudDataService(UserConnection userConnection,
			IFileSecurityValidator fileSecurityValidator) : base(userConnection, fileSecurityValidator) {
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseSspCrudDataService"/> class.
		/// </summary>
		/// <param name="userConnection">Current user connection.</param>
		public BaseSspCrudDataService(UserConnection userConnection)
			: this(userConnection, CoreApiContainer.Resolve<IFileSecurityValidator>()) {
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Execute queries.
		/// </summary>
		/// <param name="query">Query.</param>
		/// <returns>Response.</returns>
		protected internal override SelectQueryResponse InternalPost(SelectQuery query) {
			// Runs the selection through the SSP query executor with this service's user
			// connection instead of the base execution. Every other create, read, update and
			// delete path stays inherited unchanged.
			return QueryExtension.ExecuteSspSelectQuery(query, UserConnection);
		}

		/// <summary>
		/// Execute queries.
		/// </summary>
		/// <param name="query">Query.</param>
		/// <returns>Response.</returns>
		protected internal override async Task<SelectQueryResponse> InternalPostAsync(SelectQuery query) {
			// Asynchronous counterpart of InternalPost. Both overrides must call matching SSP
			// query executors, or blocking and asynchronous requests would select records under
			// different rules.
			return await QueryExtension.ExecuteSspSelectQueryAsync(query, UserConnection);
		}
		#endregion
	}


	#endregion

}
