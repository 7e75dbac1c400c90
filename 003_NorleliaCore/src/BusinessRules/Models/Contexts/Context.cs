/*
 * Carries one scope for business rules: the user connection fixed at construction, the scope's
 * identity, model type and state, its attributes keyed by string, the triggers that fired, and
 * nested scopes.
 */
namespace Norlelia.Core.BusinessRules.Models.Contexts
{
	using System.Collections.Generic;

	/// <summary>
	/// Scope in which business rules run: its identity, state, attributes, triggers and the scopes below it.
	/// </summary>
	public class Context
	{

		#region Constructors: Public

		public Context(UserConnection userConnection) {
			UserConnection = userConnection;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Set only by the constructor, which does not check for null.
		/// </summary>
		public UserConnection UserConnection { get; }

		public string ScopeName { get; set; }

		public string ScopeType { get; set; }

		public string ModelType { get; set; }

		public string ScopeId { get; set; }

		public BusinessRuleContextStateType ScopeState { get; set; }

		public string ParentScopeId { get; set; }

		public List<Context> ReferenceContexts { get; set; } = new List<Context>();

		/// <summary>
		/// The collections start empty, but their public setters can still replace them, even with
		/// null.
		/// </summary>
		public Dictionary<string, ContextAttributeValue> Attributes { get; set; } =
			new Dictionary<string, ContextAttributeValue>();

		public List<Trigger> Triggers { get; set; } = new List<Trigger>();

		#endregion

	}
}
