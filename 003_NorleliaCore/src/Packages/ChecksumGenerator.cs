/*
 * Resets the Checksum column of the given SysSchema rows to an empty string with a single UPDATE,
 * filtered by an Id IN list and run through the injected query executor.
 */
namespace Norlelia.Core.Packages {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	internal class ChecksumGenerator : IChecksumGenerator {
		#region Fields: Private

		private readonly IQueryExecutor _queryExecutor;

		#endregion

		#region Constructors: Public

		public ChecksumGenerator(IQueryExecutor queryExecutor) {
			ValidateUtilities.CheckDependencyNull(queryExecutor, nameof(queryExecutor));
			_queryExecutor = queryExecutor;
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc cref="IChecksumGenerator.ClearChecksums(IEnumerable{Guid})" />
		public void ClearChecksums(IEnumerable<Guid> ids) {
			// Null or empty input returns without running a query, so no UPDATE with an empty IN
			// list is built.
			if (ids.IsNullOrEmpty()) {
				return;
			}
			IEnumerable<QueryColumnExpression> queryColumns = ids
				.Select(id => Column.Parameter(id));
			var update = (Update)new Update("SysSchema")
				.Set("Checksum", Column.Parameter(string.Empty))
				.Where("Id").In(queryColumns);
			update.InitializeParameters();
			_queryExecutor.Execute(update);
		}

		#endregion
	}
}
