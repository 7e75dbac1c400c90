using System;
using System.Collections.ObjectModel;
using Norlelia.Common;

namespace Norlelia.Core.DB
{
	#region Class: JoinCollection

	/// <summary>
	/// Collection of <see cref="Join"/> entities.
	/// </summary>
	public class JoinCollection : Collection<Join>, ICloneable
	{

		#region Constructors: Public

		public JoinCollection() {}

		public JoinCollection(JoinCollection source) {
			// Each join is copied; the copies have no parent query, as explained in the Join copy
			// constructor.
			foreach (var join in source) {
				Add(new Join(join));
			}
		}

		#endregion

		#region Methods: Public

		public object Clone() {
			return new JoinCollection(this);
		}

		/// <summary>
		/// Find <see cref="Join"/> by alias.
		/// </summary>
		/// <param name="alias">Alias of <see cref="Join"/>.</param>
		/// <returns>Finded <see cref="Join"/> or <c>null</c> if <see cref="Join"/> not founded.</returns>
		public Join FindByAlias(string alias) {
			// Returns the first match by case-sensitive ordinal comparison, so "A" and "a" are
			// different aliases. Joins without a source expression are skipped.
			foreach (var join in this) {
				var sourceExpr = join.SourceExpression;
				if (sourceExpr != null && String.Compare(sourceExpr.Alias, alias, System.StringComparison.Ordinal) == 0) {
					return join;
				}
			}
			return null;
		}

		/// <summary>
		/// Get <see cref="Join"/> by alias.
		/// </summary>
		/// <param name="alias">Alias of <see cref="Join"/>.</param>
		/// <returns>Finded <see cref="Join"/> or <c>null</c> if <see cref="Join"/> not founded.</returns>
		/// <exception cref="ArgumentNullOrEmptyException">throws if <paramref name="alias"/> is empty.</exception>
		/// <exception cref="ItemNotFoundException">Throws if <see cref="Join"/> not found.</exception>
		public Join GetByAlias(string alias) {
			// Unlike FindByAlias, an empty alias fails fast here, and a missing join throws
			// instead of returning null.
			if (String.IsNullOrEmpty(alias)) {
				throw new ArgumentNullOrEmptyException("alias");
			}
			foreach (var join in this) {
				var sourceExpr = join.SourceExpression;
				if (sourceExpr != null && String.Compare(sourceExpr.Alias, alias, System.StringComparison.Ordinal) == 0) {
					return join;
				}
			}
			throw new ItemNotFoundException(new LocalizableString("Norlelia.Core", "JoinCollection.Exception.JoinByAliasNotFound"), alias);
		}

		/// <summary>
		/// Get <see cref="Join"/> existing.
		/// </summary>
		/// <param name="alias">Alias of <see cref="Join"/>.</param>
		/// <returns>True if <see cref="Join"/> exists.</returns>
		public bool Exists(string alias) {
			// Uses the same ordinal, first-match rule as FindByAlias, so Exists is true exactly
			// when FindByAlias returns non-null.
			foreach (var join in this) {
				var sourceExpr = join.SourceExpression;
				if (sourceExpr != null && String.Compare(sourceExpr.Alias, alias, System.StringComparison.Ordinal) == 0) {
					return true;
				}
			}
			return false;
		}

		#endregion

	}

	#endregion

}
