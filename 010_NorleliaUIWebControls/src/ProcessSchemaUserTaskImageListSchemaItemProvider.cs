/*
 * Design-mode values provider for picking an image-list item for a process flow element. Each
 * method calls InitializeValuesManager before it uses ImageListSchemaManager. It then looks up the
 * image list schema whose name is the element's ImageList value. SerializeValue maps the design
 * value to the matching item's UId, and uses the UId string as display text. DeserializeValue
 * checks the design string against the same list and returns the UId string. A missing value, list
 * or item gives null with empty display text, or an empty string when deserializing.
 */
using System;
using System.Collections.Generic;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.Process;

namespace Norlelia.UI.WebControls
{

	public class ProcessSchemaUserTaskImageListSchemaItemProvider : ImageListSchemaItemProvider
	{

		public override void SerializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				object designValue, out object value, out string displayValue) {
			InitializeValuesManager(userConnection);
			var serializedValue = designValue.ToString();
			// An empty design value returns before the flow element is read.
			if (string.IsNullOrEmpty(serializedValue)) {
				value = null;
				displayValue = string.Empty;
				return;
			}
			// Here the as-cast result is used without a null check, so sourceObject must be a
			// ProcessSchemaFlowElement.
			var flowElementSchema = sourceObject as ProcessSchemaFlowElement;
			var imageListUId = flowElementSchema.ImageList;
			var imageListSchema = string.IsNullOrEmpty(imageListUId)
					? null
					: (ImageListSchema)ImageListSchemaManager.FindInstanceByName(imageListUId.ToString());
			if (imageListSchema == null) {
				value = null;
				displayValue = string.Empty;
				return;
			}
			// serializedValue must parse as a GUID, since new Guid throws on any other text.
			var imageListSchemaItem = imageListSchema.Items.FindByUId(new Guid(serializedValue));
			if (imageListSchemaItem == null) {
				value = null;
				displayValue = string.Empty;
				return;
			}
			// The value is the item's Guid, and the display text is that Guid's default string
			// form.
			value = imageListSchemaItem.UId;
			displayValue = imageListSchemaItem.UId.ToString();
		}

		public override object DeserializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				string designValue) {
			InitializeValuesManager(userConnection);
			var flowElementSchema = sourceObject as ProcessSchemaFlowElement;
			var imageListUId = flowElementSchema.ImageList;
			var imageListSchema = string.IsNullOrEmpty(imageListUId)
					? null
					: (ImageListSchema)ImageListSchemaManager.FindInstanceByName(imageListUId);
			if (imageListSchema != null) {
				// An unknown item UId gives an empty value.
				var imageListSchemaItem = imageListSchema.Items.FindByUId(new Guid(designValue));
				if (imageListSchemaItem != null) {
					return imageListSchemaItem.UId.ToString();
				}
			}
			return string.Empty;
		}

		public override Dictionary<string, string> GetFilters(UserConnection userConnection, object sourceObject,
				string propertyName, Type valueType, string value) {
			InitializeValuesManager(userConnection);
			// The image list is taken from the edited flow element; without one the filter sends Guid.Empty.
			var flowElementSchema = sourceObject as ProcessSchemaFlowElement;
			var imageListUId = flowElementSchema != null ? flowElementSchema.ImageList : null;
			var imageListSchema = string.IsNullOrEmpty(imageListUId)
					? null
					: (ImageListSchema)ImageListSchemaManager.FindInstanceByName(imageListUId);
			var filters = new Dictionary<string, string>();
			filters.Add("SchemaId", imageListSchema != null ? imageListSchema.UId.ToString() : Guid.Empty.ToString());
			return filters;
		}

	}

}
