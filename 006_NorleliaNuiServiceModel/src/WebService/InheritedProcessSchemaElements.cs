/*
 * Temporarily detaches schema items that were not both created and modified in the schema itself,
 * then puts them back. GetInheritedElements removes such items from each collection of an embedded
 * process schema and keeps clones of them in the returned instance. Restore, called later on that
 * same instance, reinserts the clones at the head of each collection in their saved order.
 * Parameters are handled differently: saved parameters are not reinserted, but only hand their
 * source value back to a same-UId parameter whose source value compares equal.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.DataContract;

	internal class InheritedProcessSchemaElements
		{
			private IList<ProcessSchemaMapping> Mappings { get; set; }

			private IList<SchemaUsing> Usings { get; set; }

			private IList<ProcessSchemaLaneSet> LaneSets { get; set; }

			private IList<ProcessSchemaFlowElement> FlowElements { get; set; }

			private IList<SchemaMethod> Methods { get; set; }

			private IList<ProcessSchemaAssociation> Associations { get; set; }

			private IList<ProcessSchemaArtifact> Artifacts { get; set; }

			private IList<ProcessSchemaParameter> Parameters { get; set; }

			private IList<ProcessSchemaLabel> Labels { get; set; }

			private static IList<T> GetInheritedItems<T>(MetaItemCollection<T> source)
					where T : MetaItem {
				if (source == null) {
					return new System.Collections.Generic.List<T>();
				}
				Guid? currentSchemaUId = source?.ParentMetaSchema.UId;
				// An item counts as inherited when its creating schema or its last modifying
				// schema differs from the collection's parent schema, so only items both created
				// and modified here stay in source.
				var overrideItems = source.Where(
						i => i.CreatedInSchemaUId != currentSchemaUId || i.ModifiedInSchemaUId != currentSchemaUId)
					.ToList();
				// The caller gets clones rather than the removed instances, and source ends up
				// holding only the items that belong to its own schema.
				IList<T> clonesOverriddenItems = overrideItems.Select(i => (T)i.Clone()).ToList();
				source.RemoveRange(overrideItems);
				return clonesOverriddenItems;
			}

			private static void PrependInheritedItems<T>(MetaItemCollection<T> source, IList<T> items) 
					where T : MetaItem {
				if (items == null || source == null) {
					return;
				}
				// Inserting each item at its own index keeps the saved order ahead of the existing
				// items, for example saved [A, B] into [X] gives [A, B, X].
				for (int i = 0; i < items.Count; i++) {
					T item = items[i];
					source.Insert(i, item);
				}
			}

			private static string GetSourceMetadataValue(ProcessSchemaParameter parameter) {
				ProcessSchemaParameterValue sourceValue = parameter.SourceValue;
				// Boolean values are normalized, so "True" and "true" compare equal, and any
				// boolean text other than true (ignoring case) becomes "false".
				if (parameter.DataValueTypeUId != DataValueType.BooleanDataValueTypeUId) {
					return sourceValue.Value;
				}
				return (string.Equals(sourceValue.Value, bool.TrueString, StringComparison.OrdinalIgnoreCase) ? "true" : "false");
			}

			private static void RestoreParameterSourceValues(ProcessSchemaParameterCollection targetParameters, IList<ProcessSchemaParameter> sourceParameters) {
				foreach (ProcessSchemaParameter sourceParameter in sourceParameters) {
					ProcessSchemaParameter targetParameter = targetParameters.FindByUId(sourceParameter.UId);
					// A saved value replaces the target's value only when the source kind, the
					// meta path (ignoring case) and the normalized value all match; parameters
					// that are absent or differ keep their current value.
					if ((targetParameter != null) && GetIsParameterSourceValueEquals(sourceParameter, targetParameter)) {
						targetParameter.SourceValue = sourceParameter.SourceValue;
					}
				}
			}

			private static bool GetIsParameterSourceValueEquals(ProcessSchemaParameter parameter1,
					ProcessSchemaParameter parameter2) {
				ProcessSchemaParameterValue sourceValue1 = parameter1.SourceValue;
				ProcessSchemaParameterValue sourceValue2 = parameter2.SourceValue;
				if ((sourceValue1.Source != sourceValue2.Source)
						|| !string.Equals(sourceValue1.MetaPath, sourceValue2.MetaPath, StringComparison.OrdinalIgnoreCase)) {
					return false;
				}
				string metadataValue1 = GetSourceMetadataValue(parameter1);
				string metadataValue2 = GetSourceMetadataValue(parameter2);
				return (metadataValue1 == metadataValue2);
			}

			/// <summary>
			/// Mutates source: the inherited items are removed from all nine collections,
			/// Parameters included, before the clones are stored.
			/// </summary>
			public static InheritedProcessSchemaElements GetInheritedElements(EmbeddedProcessSchema source) {
				return new InheritedProcessSchemaElements {
					Mappings = GetInheritedItems(source.Mappings),
					Usings = GetInheritedItems(source.Usings),
					LaneSets = GetInheritedItems(source.LaneSets),
					FlowElements = GetInheritedItems(source.FlowElements),
					Methods = GetInheritedItems(source.Methods),
					Associations = GetInheritedItems(source.Associations),
					Artifacts = GetInheritedItems(source.Artifacts),
					Parameters = GetInheritedItems(source.Parameters),
					Labels = GetInheritedItems(source.Labels)
				};
			}

			/// <summary>
			/// Expects the instance built by GetInheritedElements for this schema. Eight
			/// collections get their items back, while the saved Parameters are only used to
			/// restore source values.
			/// </summary>
			public void Restore(EmbeddedProcessSchema source) {
				PrependInheritedItems(source.Mappings, Mappings);
				PrependInheritedItems(source.Usings, Usings);
				PrependInheritedItems(source.LaneSets, LaneSets);
				PrependInheritedItems(source.FlowElements, FlowElements);
				PrependInheritedItems(source.Methods, Methods);
				PrependInheritedItems(source.Associations, Associations);
				PrependInheritedItems(source.Artifacts, Artifacts);
				PrependInheritedItems(source.Labels, Labels);
				RestoreParameterSourceValues(source.Parameters, Parameters);
			}
		}
}
