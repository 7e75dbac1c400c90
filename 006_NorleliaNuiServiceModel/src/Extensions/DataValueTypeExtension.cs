/*
 * Maps platform data value type names onto the service's DataValueType enum at two levels of
 * detail. The extended mapping keeps each text and float size, while GetDataValueType folds
 * related types together and rejects more names. ToDataValueType goes the other way by enum name
 * through the user connection's DataValueTypeManager. In both mappings an unknown name throws
 * UnsupportedTypeException. Mapping "Float2" to the coarse Float and back yields the platform
 * "Float" type, so size detail is lost on that route.
 */
namespace Norlelia.Nui.ServiceModel.Extensions
{
	using Norlelia.Core;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Common;
	using DataValueType = Norlelia.Nui.ServiceModel.DataContract.DataValueType;

	public static class DataValueTypeExtension
	{
		/// <summary>
		/// One case per platform type name, so "MediumText" gives MediumText here but Text in
		/// GetDataValueType.
		/// </summary>
		private static DataValueType InternalGetExtendedDataValueType(string name) {
			switch(name) {
				case "ShortText":
					return DataValueType.ShortText;

				case "MediumText":
					return DataValueType.MediumText;

				case "LongText":
					return DataValueType.LongText;

				case "MaxSizeText":
					return DataValueType.MaxSizeText;

				case "Text":
					return DataValueType.Text;

				case "SecureText":
					return DataValueType.SecureText;

				case "HashText":
					return DataValueType.HashText;

				case "ValueList":
					return DataValueType.ValueList;

				// DBObjectName has no enum member of its own and is reported as Integer, as it is
				// in the coarse mapping.
				case "DBObjectName":
				case "Integer":
					return DataValueType.Integer;

				case "Float":
					return DataValueType.Float;

				case "Float1":
					return DataValueType.Float1;

				case "Float2":
					return DataValueType.Float2;

				case "Float3":
					return DataValueType.Float3;

				case "Float4":
					return DataValueType.Float4;

				case "Float8":
					return DataValueType.Float8;

				case "Money":
					return DataValueType.Money;

				case "DateTime":
					return DataValueType.DateTime;

				case "Date":
					return DataValueType.Date;

				case "Time":
					return DataValueType.Time;

				case "Boolean":
					return DataValueType.Boolean;

				case "Image":
					return DataValueType.Image;

				// Two platform names share Blob, so ToDataValueType cannot recover "File" and
				// always returns the Binary type.
				case "File":
				case "Binary":
					return DataValueType.Blob;

				case "Color":
					return DataValueType.Color;

				case "Guid":
					return DataValueType.Guid;

				case "Lookup":
					return DataValueType.Lookup;

				case "ImageLookup":
					return DataValueType.ImageLookup;

				case "LocalizableParameterValuesListDataValueType":
					return DataValueType.LocalizableParameterValuesListDataValueType;

				case "LocalizableStringDataValueType":
					return DataValueType.LocalizableStringDataValueType;

				case "MetaDataTextDataValueType":
					return DataValueType.MetaDataTextDataValueType;

				case "Object":
					return DataValueType.Object;

				case "ObjectList":
					return DataValueType.ObjectList;

				case "CompositeObjectList":
					return DataValueType.CompositeObjectList;

				case "EntityDataValueType":
					return DataValueType.EntityDataValueType;

				case "EntityCollectionDataValueType":
					return DataValueType.EntityCollectionDataValueType;

				case "EntityColumnMappingCollectionDataValueType":
					return DataValueType.EntityColumnMappingCollectionDataValueType;
			}
			throw new UnsupportedTypeException(name);
		}

		/// <summary>
		/// Extended counterpart of ToEnum. It is used for Core types whose detail must survive,
		/// such as the exact text length class.
		/// </summary>
		internal static DataValueType ToExtendedEnum(this Core.DataValueType source) {
			return InternalGetExtendedDataValueType(source.Name);
		}

		internal static DataValueType GetExtendedDataValueType(string name) {
			return InternalGetExtendedDataValueType(name);
		}

		/// <summary>
		/// Uses the coarse mapping, so for example a Core LocalizableStringDataValueType throws
		/// rather than mapping.
		/// </summary>
		public static DataValueType ToEnum(this Core.DataValueType source) {
			return GetDataValueType(source.Name);
		}

		// An extension method: services call it on the type name.
		/// <summary>
		/// Coarse mapping: e.g. "MediumText" gives Text and "Float2" gives Float. Text, entity and
		/// object types missing here throw UnsupportedTypeException.
		/// </summary>
		public static DataValueType GetDataValueType(this string name) {
			switch(name) {
				case "ShortText":
				case "MediumText":
				case "LongText":
				case "MaxSizeText":
				case "Text":
				case "SecureText":
				case "HashText":
					return DataValueType.Text;

				// ValueList folds into Integer here, although the extended mapping keeps it as
				// ValueList.
				case "ValueList":
				case "DBObjectName":
				case "Integer":
					return DataValueType.Integer;

				case "Float":
				case "Float1":
				case "Float2":
				case "Float3":
				case "Float4":
				case "Float8":
					return DataValueType.Float;

				case "Money":
					return DataValueType.Money;

				case "DateTime":
					return DataValueType.DateTime;

				case "Date":
					return DataValueType.Date;

				case "Time":
					return DataValueType.Time;

				case "Boolean":
					return DataValueType.Boolean;

				case "Image":
					return DataValueType.Image;

				case "File":
				case "Binary":
					return DataValueType.Blob;

				case "Color":
					return DataValueType.Color;

				case "Guid":
					return DataValueType.Guid;

				case "Lookup":
					return DataValueType.Lookup;

				case "ImageLookup":
					return DataValueType.ImageLookup;

				case "LocalizableParameterValuesListDataValueType":
					return DataValueType.LocalizableParameterValuesListDataValueType;

				case "ObjectList":
					return DataValueType.ObjectList;

				case "CompositeObjectList":
					return DataValueType.CompositeObjectList;
			}
			throw new UnsupportedTypeException(name);
		}

		/// <summary>
		/// Relies on enum member names matching platform type names. For example, Text resolves the
		/// "Text" instance.
		/// </summary>
		public static Norlelia.Core.DataValueType ToDataValueType(this DataValueType source, UserConnection userConnection) {
			var dataValueTypeName = source.ToString();
			// The enum member is named Blob, but the platform name mapped to it above is "Binary".
			if (dataValueTypeName == "Blob") {
				dataValueTypeName = "Binary";
			}
			return userConnection.DataValueTypeManager.GetInstanceByName(dataValueTypeName);
		}
	}
}
