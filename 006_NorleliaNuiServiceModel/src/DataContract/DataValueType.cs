/*
 * Kinds of data value, each with an explicit number, so reordering members never changes a value;
 * an unset field defaults to Guid, which is 0.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	public enum DataValueType
	{
		Guid = 0,
		Text = 1,
		/// <summary>
		/// Numbers 2 and 3 are not assigned, so Integer starts at 4.
		/// </summary>
		Integer = 4,
		Float = 5,
		Money = 6,
		DateTime = 7,
		Date = 8,
		Time = 9,
		Lookup = 10,
		Enum = 11,
		Boolean = 12,
		Blob = 13,
		Image = 14,
		Object = 15,
		ImageLookup = 16,
		ValueList = 17,
		Color = 18,
		LocalizableStringDataValueType = 19,
		EntityDataValueType = 20,
		EntityCollectionDataValueType = 21,
		EntityColumnMappingCollectionDataValueType = 22,
		HashText = 23,
		SecureText = 24,
		File = 25,
		Mapping = 26,
		ShortText = 27,
		MediumText = 28,
		MaxSizeText = 29,
		LongText = 30,
		Float1 = 31,
		Float2 = 32,
		Float3 = 33,
		Float4 = 34,
		LocalizableParameterValuesListDataValueType = 35,
		MetaDataTextDataValueType = 36,
		/// <summary>
		/// Number 37 is not assigned; ObjectList takes 38.
		/// </summary>
		ObjectList = 38,
		CompositeObjectList = 39,
		Float8 = 40
	}
}
