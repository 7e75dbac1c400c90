/*
 * Builds business rule Context objects from a request's context DTOs. Each DTO becomes a Context,
 * EntityContext or ModelContext depending on its scope type and model type, and gets its
 * attributes and triggers converted. The contexts are then linked to their children by matching
 * ParentScopeId to ScopeId. Linking runs only after every context has been created, so a child
 * listed before its parent is still found.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules.Request
{
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.BusinessRules.Models;
	using Norlelia.Core.BusinessRules.Models.Contexts;

	public static class BusinessRulesRequestUtilities
	{

		#region Methods: Private

		/// <summary>
		/// Any scope type other than Model gets a plain Context; within Model scopes, only the page
		/// parameters data source model type yields a ModelContext, and every other model type an
		/// EntityContext.
		/// </summary>
		private static Context CreateEmptyContext(ContextDto contextDto, UserConnection userConnection) {
			if (contextDto.ScopeType != "Model") {
				return new Context(userConnection);
			}
			if (contextDto.ModelType == Norlelia.Core.BusinessRules.ModelType.PageParametersDataSource) {
				return new ModelContext(userConnection);
			}
			return new EntityContext(userConnection);
		}

		/// <summary>
		/// Each context scans the whole list and appends every context whose ParentScopeId equals
		/// its ScopeId. For example, A with ScopeId "1" and B with ParentScopeId "1" give
		/// A.ReferenceContexts = [B]. String equality also matches null to null, so a context with
		/// a null ScopeId collects every context whose ParentScopeId is null.
		/// </summary>
		private static void FillReferenceContexts(List<Context> contexts) {
			foreach (Context context in contexts) {
				IEnumerable<Context> childContexts = contexts.Where(c => c.ParentScopeId == context.ScopeId);
				context.ReferenceContexts.AddRange(childContexts);
			}
		}

		/// <summary>
		/// A non-empty DisplayValue marks a lookup value and yields ContextLookupAttributeValue
		/// with the display text; otherwise a plain ContextAttributeValue is built.
		/// </summary>
		private static ContextAttributeValue CreateContextAttributeValue(ContextAttributeDto attributeDto) {
			if (string.IsNullOrEmpty(attributeDto.DisplayValue)) {
				return new ContextAttributeValue {
					Value = attributeDto.Value,
					DataValueTypeName = attributeDto.DataValueTypeName,
					HasValue = attributeDto.HasValue
				};
			}
			return new ContextLookupAttributeValue {
				Value = attributeDto.Value,
				DisplayValue = attributeDto.DisplayValue,
				DataValueTypeName = attributeDto.DataValueTypeName,
				HasValue = attributeDto.HasValue
			};
		}
		
		/// <summary>
		/// A null or empty list gives an empty map. Attributes without a name are dropped, and
		/// duplicate names make ToDictionary throw ArgumentException.
		/// </summary>
		private static Dictionary<string, ContextAttributeValue> GetContextAttributes(
			List<ContextAttributeDto> attributesDto) {
			if (attributesDto.IsNullOrEmpty()) {
				return new Dictionary<string, ContextAttributeValue>();
			}
			return attributesDto
				.Where(a => !string.IsNullOrEmpty(a.AttributeName))
				.ToDictionary(attributeDto => attributeDto.AttributeName, 
					CreateContextAttributeValue);
		}

		/// <summary>
		/// A null or empty list gives an empty list; an unknown trigger type throws and aborts the
		/// whole conversion.
		/// </summary>
		private static List<Trigger> GetContextTriggers(List<TriggerDto> triggersDto) {
			if (triggersDto.IsNullOrEmpty()) {
				return new List<Trigger>();
			}
			return triggersDto.Select(trigger => new Trigger {
				Name = trigger.Name,
				Type = BusinessRulesTypeResolver.MapTriggerTypeToEnum(trigger.Type)
			}).ToList();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Extension method on the request; source.Contexts must not be null, because Select throws
		/// on a null source.
		/// </summary>
		public static List<Context> GetBusinessRulesContexts(this BusinessRulesRequestDto source, UserConnection userConnection) {
			List<Context> contexts = source.Contexts.Select(contextDto => {
				var context = CreateEmptyContext(contextDto, userConnection);
				context.ScopeName = contextDto.ScopeName;
				context.ScopeType = contextDto.ScopeType;
				context.ModelType = contextDto.ModelType;
				context.ScopeId = contextDto.ScopeId;
				// A missing or unrecognized state becomes Read instead of failing.
				context.ScopeState = BusinessRulesTypeResolver.MapContextStateTypeToEnum(contextDto.ScopeState);
				context.ParentScopeId = contextDto.ParentScopeId;
				// Starts empty so that FillReferenceContexts can append child contexts.
				context.ReferenceContexts = new List<Context>();
				context.Attributes = GetContextAttributes(contextDto.Attributes);
				context.Triggers = GetContextTriggers(contextDto.Triggers);
				return context; }).ToList();
			
			// Runs after ToList, so every context exists before the parent links are resolved.
			FillReferenceContexts(contexts);

			return contexts;
		}

		#endregion
	}
}
