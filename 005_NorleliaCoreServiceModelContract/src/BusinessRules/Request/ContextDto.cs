/*
 * Client description of one business rules scope with its attributes and triggers, linked into a
 * tree through scopeId and parentScopeId.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules.Request
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class ContextDto
	{

		[DataMember(Name = "scopeName")]
		public string ScopeName { get; set; }

		/// <summary>
		/// Only the exact value Model leads to an entity or model context during conversion.
		/// </summary>
		[DataMember(Name = "scopeType")]
		public string ScopeType { get; set; }

		[DataMember(Name = "scopeId")]
		public string ScopeId { get; set; }

		/// <summary>
		/// Parsed into a context state enum, where unrecognized text becomes Read.
		/// </summary>
		[DataMember(Name = "scopeState")]
		public string ScopeState { get; set; }

		[DataMember(Name = "parentScopeId")]
		public string ParentScopeId { get; set; }

		[DataMember(Name = "attributes")]
		public List<ContextAttributeDto> Attributes { get; set; }

		[DataMember(Name = "triggers")]
		public List<TriggerDto> Triggers { get; set; }

		/// <summary>
		/// Checked against the page parameters data source model type only when scopeType is Model.
		/// </summary>
		[DataMember(Name = "modelType")]
		public string ModelType { get; set; }
    }
}
