/*
 * Synchronises a schema's localizable string collection with a name-to-culture-values dictionary.
 * It removes local strings missing from the input, updates changed ones, and adds new ones.
 */
namespace Norlelia.Nui.ServiceModel.Extensions
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;


	public static class CoreSchemaLocalizableStringCollection
	{
		public static void LoadFromDictionary(this SchemaLocalizableStringCollection source,
				System.Collections.Generic.Dictionary<string, Dictionary<string, string>> dictionary) {

			// Enumerates a clone so that RemoveByUId can change the source without disturbing the
			// loop. Inherited strings are kept even when absent from the input.
			var silentRemoveParam = source.Clone() as SchemaLocalizableStringCollection;
			foreach (var item in silentRemoveParam) {
				if (!dictionary.ContainsKey(item.Name) && !item.IsInherited) {
					source.RemoveByUId(item.UId);
				}
			}

			var schemaUId = source.ParentMetaSchema.UId;
			foreach (var localizableString in dictionary) {

				// A null culture map becomes an empty LocalizableString, not a skipped entry.
				var dictionaryValue = localizableString.Value ?? new Dictionary<string, string>();
				var name = localizableString.Key;
				var value = dictionaryValue.ToLocalizableString();

				var schemaLocalizableString = source.FindByName(name);

				// Only a changed value is written. It is then stamped with the owning schema's UId
				// as ModifiedInSchemaUId; newly added strings get no such stamp.
				if (schemaLocalizableString != null) {
					if (schemaLocalizableString.Value != value) {
						schemaLocalizableString.Value = value;
						schemaLocalizableString.ModifiedInSchemaUId = schemaUId;
					}
				} else {
					var uid = Guid.NewGuid();
					source.Add(new SchemaLocalizableString {
						Id = Guid.NewGuid(),
						UId = uid,
						RealUId = uid,
						Name = name,
						Value = value
					});
				}
			}
		}
	}
}
