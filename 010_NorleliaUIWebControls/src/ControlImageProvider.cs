/*
 * Converts ControlImage values to and from JSON text for design-time property editing.
 * ControlImageJsonConverter writes a ControlImage as one JSON object that holds "source" plus only
 * the fields that carry a value. ControlImageProvider.SerializeValue runs that converter into a
 * string with unquoted property names, and DeserializeValue reads the same keys back into a new
 * ControlImage. GetFilters stores, in ExtraParameters, a map from source-specific field keys to
 * the data service methods that supply their choices. A value round-trips only while the key names
 * written here match the ones read back.
 */
namespace Norlelia.UI.WebControls
{
	#region Import

	using System;
	using System.Collections.Generic;
	using System.Drawing.Design;
	using System.IO;
	using System.Reflection;
	using System.Web.UI;
	using System.Web.UI.Design;
	using System.Xml.Serialization;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Norlelia.Core;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using System.Globalization;

	#endregion

	#region Class: ControlImageJsonConverter

	public class ControlImageJsonConverter : NorleliaJsonConverter
	{
		#region Methods: Private

		/// <summary>
		/// Writes nothing when the source is not a ControlImage or the writer is null, so a caller
		/// gets an empty string rather than an error.
		/// </summary>
		private static void WriteControlImage(JsonWriter writer, object source) {
			if ((source == null) || !(source is ControlImage)) {
				return;
			}
			if (writer == null) {
				return;
			}
			ControlImage imageSource = (ControlImage) source;
			writer.WriteStartObject();
			writer.WritePropertyName("source");
			// The enum is written by name, for example "ImageList", because DeserializeValue turns
			// it back with Enum.Parse; renaming an enum member breaks stored values.
			writer.WriteRawValue(Norlelia.Common.Json.Json.Serialize(imageSource.Source.ToString()));
			string imageHash = imageSource.ImageHash;
			// An empty hash is left out, so the reader keeps its default.
			if (!imageHash.Equals(string.Empty)) {
				writer.WritePropertyName("imageHash");
				writer.WriteRawValue(Norlelia.Common.Json.Json.Serialize(imageHash));
			}
			Guid entityPrimaryColumnValue = imageSource.EntityPrimaryColumnValue;
			if (!entityPrimaryColumnValue.Equals(Guid.Empty)) {
				writer.WritePropertyName("entityPrimaryColumnValue");
				writer.WriteRawValue(Norlelia.Common.Json.Json.Serialize(imageSource.EntityPrimaryColumnValue.ToString()));
			}
			Guid entitySchemaColumnUId = imageSource.EntitySchemaColumnUId;
			if (!entitySchemaColumnUId.Equals(Guid.Empty)) {
				writer.WritePropertyName("entitySchemaColumnUId");
				writer.WriteRawValue(Norlelia.Common.Json.Json.Serialize(imageSource.EntitySchemaColumnUId.ToString()));
			}
			// Written only for the EntityColumn source. It is written even when false, since a
			// bool has no empty value to skip.
			if (imageSource.Source == ControlImageSource.EntityColumn) {
				writer.WritePropertyName("usePrimaryImageColumn");
				writer.WriteRawValue(Norlelia.Common.Json.Json.Serialize(imageSource.UsePrimaryImageColumn));
			}
			// Empty strings are left out, like the Guid fields below; DeserializeValue leaves any
			// missing key at the ControlImage default.
			if (imageSource.ResourceName != string.Empty) {
				writer.WritePropertyName("resourceName");
				writer.WriteRawValue(Norlelia.Common.Json.Json.Serialize(imageSource.ResourceName));
			}
			// Guid.Empty is treated as "not set" and omitted.
			if (GuidUtilities.IsNotEmpty(imageSource.CurSchemaUId)) {
				writer.WritePropertyName("curSchemaUId");
				writer.WriteRawValue(Norlelia.Common.Json.Json.Serialize(imageSource.CurSchemaUId.ToString()));
			}
			if (GuidUtilities.IsNotEmpty(imageSource.SchemaUId)) {
				writer.WritePropertyName("schemaUId");
				writer.WriteRawValue(Norlelia.Common.Json.Json.Serialize(imageSource.SchemaUId.ToString()));
			}
			if (GuidUtilities.IsNotEmpty(imageSource.ItemUId)) {
				writer.WritePropertyName("itemUId");
				writer.WriteRawValue(Norlelia.Common.Json.Json.Serialize(
					GuidUtilities.IsEmpty(imageSource.ItemUId) ? string.Empty : imageSource.ItemUId.ToString()));
			}
			if (GuidUtilities.IsNotEmpty(imageSource.ImageListUId)) {
				writer.WritePropertyName("imageListUId");
				writer.WriteRawValue(Norlelia.Common.Json.Json.Serialize(
					GuidUtilities.IsEmpty(imageSource.ImageListUId) ? string.Empty : imageSource.ImageListUId.ToString()));
			}
			if (GuidUtilities.IsNotEmpty(imageSource.ImageUId)) {
				writer.WritePropertyName("imageUId");
				writer.WriteRawValue(Norlelia.Common.Json.Json.Serialize(
					GuidUtilities.IsEmpty(imageSource.ImageUId) ? string.Empty : imageSource.ImageUId.ToString()));
			}
			if (imageSource.Url != string.Empty) {
				writer.WritePropertyName("url");
				writer.WriteRawValue(Norlelia.Common.Json.Json.Serialize(imageSource.Url));
			}
			if (imageSource.ResourceManagerName != string.Empty) {
				writer.WritePropertyName("resourceManagerName");
				writer.WriteRawValue(Norlelia.Common.Json.Json.Serialize(imageSource.ResourceManagerName));
			}
			if (imageSource.ResourceItemName != string.Empty) {
				writer.WritePropertyName("resourceItemName");
				writer.WriteRawValue(Norlelia.Common.Json.Json.Serialize(imageSource.ResourceItemName));
			}
			writer.WriteEndObject();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// The serializer argument is ignored, which is why SerializeValue can pass null.
		/// </summary>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			WriteControlImage(writer, value);
		}

		/// <summary>
		/// Accepts ControlImage and any type derived from it.
		/// </summary>
		public override bool CanConvert(Type objectType) {
			return typeof(ControlImage).IsAssignableFrom(objectType);
		}

		#endregion
	}

	#endregion

	#region Class: ControlImageProvider

	/// <summary>
	/// Supplies the data service path and method names used to edit a ControlImage property. The
	/// method-name properties are virtual so a subclass can point GetFilters at other service
	/// methods.
	/// </summary>
	public class ControlImageProvider: WebServiceDesignModeValuesProvider
	{
		#region Overrided Properties implements IValuesProvider

		public override string DataService {
			get {
				return @"Services/DataService";
			}
		}

		public override string DataGetMethod {
			get {
				return "GetControlImageProperty";
			}
		}

		#endregion

		#region Properties: Public

		public virtual string GetImageListSchemaMethod {
			get {
				return "GetImageListSchema";
			}
		}

		public virtual string GetImageListSchemaItemMethod {
			get {
				return "GetImageListSchemaItem";
			}
		}

		public virtual string GetImageListMethod {
			get {
				return "GetImageList";
			}
		}

		public virtual string GetImageListItemMethod {
			get {
				return "GetImageListItem";
			}
		}

		public virtual string GetResourceManegerNameMathod {
			get {
				return "GetResourceManegerName";
			}
		}

		public virtual string GetResourceItemNameMethod {
			get {
				return "GetResourceItemName";
			}
		}

		#endregion

		#region Overrided Methods

		/// <summary>
		/// A null design value yields a null value; displayValue is empty on both paths.
		/// </summary>
		public override void SerializeValue(UserConnection userConnection, object sourceObject, Type valueType, object designValue,
			out object value, out string displayValue) {
			if (designValue == null) {
				value = null;
				displayValue = string.Empty;
				return;
			}
			StringWriter stringWriter = new StringWriter(CultureInfo.InvariantCulture);
			JsonTextWriter jsonWriter = new JsonTextWriter(stringWriter);
			// With unquoted names the output looks like {source:"Url",url:"..."}, so whatever
			// parses it later must accept unquoted property names.
			jsonWriter.QuoteName = false;
			var converter = new ControlImageJsonConverter();
			converter.WriteJson(jsonWriter, designValue, null);
			value = stringWriter.GetStringBuilder().ToString();
			displayValue = string.Empty;
		}

		public override object DeserializeValue(UserConnection userConnection, object sourceObject,
			Type valueType, string designValue) {
			var result = new ControlImage();
			// The text must be a JSON object that contains "source"; every other key is optional.
			JObject newValue = (JObject)Json.Deserialize(designValue);
			string newPropValue = ((JValue)newValue["source"]).Value.ToString();
			// Enum.Parse is case-sensitive, so "source" must hold an exact member name as written
			// by the converter. An unknown name throws.
			result.Source = (ControlImageSource)Enum.Parse(typeof(ControlImageSource), newPropValue);
			// Each Guid key is applied only when present and non-empty; a malformed Guid string
			// makes the Guid constructor throw.
			if (newValue["entityPrimaryColumnValue"] != null) {
				newPropValue = ((JValue) newValue["entityPrimaryColumnValue"]).Value.ToString();
				if (!string.IsNullOrEmpty(newPropValue)) {
					result.EntityPrimaryColumnValue = new Guid(newPropValue);
				}
			}
			if (newValue["entitySchemaColumnUId"] != null) {
				newPropValue = ((JValue)newValue["entitySchemaColumnUId"]).Value.ToString();
				if (!string.IsNullOrEmpty(newPropValue)) {
					result.EntitySchemaColumnUId = new Guid(newPropValue);
				}
			}
			// A JSON true becomes the string "True", which bool.Parse accepts.
			if (newValue["usePrimaryImageColumn"] != null) {
				newPropValue = ((JValue) newValue["usePrimaryImageColumn"]).Value.ToString();
				if (!string.IsNullOrEmpty(newPropValue)) {
					result.UsePrimaryImageColumn = bool.Parse(newPropValue);
				}
			}
			if (newValue["imageListUId"] != null) {
				newPropValue = ((JValue) newValue["imageListUId"]).Value.ToString();
				if (!string.IsNullOrEmpty(newPropValue)) {
					result.ImageListUId = new Guid(newPropValue);
				}
			}
			if (newValue["imageUId"] != null) {
				newPropValue = ((JValue) newValue["imageUId"]).Value.ToString();
				if (!string.IsNullOrEmpty(newPropValue)) {
					result.ImageUId = new Guid(newPropValue);
				}
			}
			if (newValue["itemUId"] != null) {
				newPropValue = ((JValue) newValue["itemUId"]).Value.ToString();
				if (!string.IsNullOrEmpty(newPropValue)) {
					result.ItemUId = new Guid(newPropValue);
				}
			}
			if (newValue["resourceItemName"] != null) {
				// String keys are copied as-is, with no empty check, so an empty string overwrites
				// the default.
				result.ResourceItemName= ((JValue) newValue["resourceItemName"]).Value.ToString();
			}
			if (newValue["resourceManagerName"] != null) {
				result.ResourceManagerName = ((JValue) newValue["resourceManagerName"]).Value.ToString();
			}
			if (newValue["schemaUId"] != null) {
				newPropValue = ((JValue) newValue["schemaUId"]).Value.ToString();
				if (!string.IsNullOrEmpty(newPropValue)) {
					result.SchemaUId = new Guid(newPropValue);
				}
			}
			if (newValue["url"] != null) {
				result.Url = ((JValue) newValue["url"]).Value.ToString();
			}
			if (newValue["curSchemaUId"] != null) {
				newPropValue = ((JValue) newValue["curSchemaUId"]).Value.ToString();
				if (!string.IsNullOrEmpty(newPropValue)) {
					result.CurSchemaUId = new Guid(newPropValue);
				}
			}
			// Read last, because the setters above clear the hash.
			if (newValue["imageHash"] != null) {
				result.ImageHash = ((JValue) newValue["imageHash"]).Value.ToString();
			}
			return result;
		}

		public override Dictionary<string, string> GetFilters(UserConnection userConnection, object sourceObject, string propertyName,
			Type valueType, string value) {
			// Builds semicolon-separated key=method pairs, where each key is a source name plus a
			// field suffix, for example "ImageList_ImageUId=GetImageListItem". The arguments are
			// not used. The entry is written into the shared ExtraParameters dictionary and
			// overwrites any earlier value on each call.
			ExtraParameters["getDataMethods"] = ControlImageSource.ImageListSchema.ToString() + "_SchemaUId" + "=" + GetImageListSchemaMethod + ";" +
				ControlImageSource.ImageListSchema.ToString() + "_ItemUId" + "=" + GetImageListSchemaItemMethod + ";" +
				ControlImageSource.ImageList.ToString() + "_ImageListUId" + "=" + GetImageListMethod + ";" +
				ControlImageSource.ImageList.ToString() + "_ImageUId" + "=" + GetImageListItemMethod + ";" +
				ControlImageSource.ResourceManager.ToString() + "_ResMngr" + "=" + GetResourceManegerNameMathod + ";" + 
				ControlImageSource.ResourceManager.ToString() + "_ResItem" + "=" + GetResourceItemNameMethod;
			// Returns the same dictionary instance, not a copy, so a caller that changes it
			// changes ExtraParameters.
			return ExtraParameters;
		}

		#endregion
	}
	#endregion
}
