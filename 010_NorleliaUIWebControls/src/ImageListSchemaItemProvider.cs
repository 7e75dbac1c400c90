/*
 * Lets a page control's property pick one item from the image list schema named by that control's
 * ImageList property. Every public method first caches the ImageListSchemaManager taken from the
 * user connection. SerializeValue resolves the design value to an item UId, and GetFilters
 * produces a SchemaId entry identifying the selected image list.
 */
namespace Norlelia.UI.WebControls
{
	using System;
	using System.Collections.Generic;
	using System.Drawing.Design;
	using Norlelia.Common;
	using Norlelia.Core;

	public class ImageListSchemaItemProvider : WebServiceDesignModeValuesProvider
	{
		#region Fields: Private

		/// <summary>
		/// Stays null until one of the public methods has run, and the ImageListSchemaManager
		/// property reads it without initializing it.
		/// </summary>
		private ImageListSchemaManager _imageListSchemaManager;

		#endregion

		#region Properties: Public

		public override string DataService {
			get {
				return "Services/ImageListSchemaManagerService";
			}
		}

		public override string DataGetMethod {
			get {
				return "GetImageListSchemaItems";
			}
		}

		public ImageListSchemaManager ImageListSchemaManager {
			get {
				return _imageListSchemaManager;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Always fetches the manager again and overwrites the cached field;
		/// InitializeValuesManager calls it only while the field is null.
		/// </summary>
		protected ImageListSchemaManager GetValuesManager(UserConnection userConnection) {
			_imageListSchemaManager = (ImageListSchemaManager)userConnection.GetSchemaManager("ImageListSchemaManager");
			return _imageListSchemaManager;
		}

		protected void InitializeValuesManager(UserConnection userConnection) {
			if (_imageListSchemaManager == null) {
				_imageListSchemaManager = GetValuesManager(userConnection);
			}
		}

		#endregion

		#region Methods: Public

		public override void SerializeValue(UserConnection userConnection, object sourceObject, Type valueType, object designValue, out object value,
				out string displayValue) {
			InitializeValuesManager(userConnection);
			string id = designValue.ToString();
			// An empty id clears the value instead of failing on Guid parsing.
			if (string.IsNullOrEmpty(id)) {
				value = null;
				displayValue = string.Empty;
				return;
			}
			PageControl pageControl = sourceObject as PageControl;
			object imageListNameValue = pageControl.GetPropertyValue("ImageList");
			// The control may have no ImageList value, or its name may match no schema; either
			// case clears the value.
			ImageListSchema currentImageListSchema = (imageListNameValue == null) ? null :
				ImageListSchemaManager.FindInstanceByName(imageListNameValue.ToString());
			if (currentImageListSchema == null) {
				value = null;
				displayValue = string.Empty;
				return;
			}
			// The design value is parsed as a Guid. The stored value is the item's Guid, and its
			// display text is the Guid's string form.
			ImageListSchemaItem item = currentImageListSchema.Items.FindByUId(new Guid(designValue.ToString()));
			if (item == null) {
				value = null;
				displayValue = string.Empty;
				return;
			}
			value = item.UId;
			displayValue = item.UId.ToString();
		}

		public override object DeserializeValue(UserConnection userConnection, object sourceObject, Type valueType, string designValue) {
			InitializeValuesManager(userConnection);
			// Returns the text unchanged; the call above only makes sure the manager is cached.
			return designValue;
		}

		public override Dictionary<string, string> GetFilters(UserConnection userConnection, object sourceObject, string propertyName, Type valueType,
				string value) {
			InitializeValuesManager(userConnection);
			PageControl pageControl = sourceObject as PageControl;
			object imageListValue = (pageControl == null) ? null : pageControl.GetPropertyValue("ImageList");
			ImageListSchema imageListSchema = (imageListValue == null) ? null : ImageListSchemaManager.FindInstanceByName(imageListValue.ToString());
			// Guid.Empty stands in when no schema is resolved, so the SchemaId key is always
			// present.
			return new Dictionary<string, string> {{"SchemaId", (imageListSchema != null) ? imageListSchema.UId.ToString() : Guid.Empty.ToString()}};
		}

		#endregion
	}
}
