/*
 * Maps an entity schema column default definition to its DTO, picking the shape of the DTO by the
 * source kind.
 */
namespace Norlelia.Core.ServiceModelContract.Designers.Extensions
{
	using System;
	using Norlelia.Core.Entities;
	using Norlelia.Core.ServiceModelContract.Designers;
	
	public static class EntitySchemaColumnDefExtensions
	{
		public static EntitySchemaColumnDefValueDto ToDto(this EntitySchemaColumnDef source, DataValueType dataValueType)
		{
			// Sequence sources return early with the literal value "Sequence" plus the prefix and
			// character count; Value and ValueSource are not sent.
			if (source.Source == EntitySchemaColumnDefSource.Sequence) {
				return new EntitySchemaColumnDefValueDto {
					ValueSourceType = EntitySchemaColumnDefSource.Sequence,
					Value = "Sequence",
					SequencePrefix = source.SequencePrefix,
					SequenceNumberOfChars = source.SequenceNumberOfChars
				};
			}

			var isSourceEmpty = ((source.Source == EntitySchemaColumnDefSource.None) ? true : false);
			// A source of None sends a null value and an empty ValueSource string.
			var dtoValue = (isSourceEmpty) ? null : source.Value;

			// Only a Default source on a date-time column whose value is a DateTime is changed:
			// its kind is set to Unspecified, then it is replaced by the result of
			// DateTimeDataValueType.Serialize with the UTC zone.
			if (source.Source == EntitySchemaColumnDefSource.Default && dataValueType is DateTimeDataValueType
				&& dtoValue != null && dtoValue is DateTime) {
				var value = (DateTime)dtoValue;
				value = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
				dtoValue = DateTimeDataValueType.Serialize(value, TimeZoneInfo.Utc);
			}

			return new EntitySchemaColumnDefValueDto {
				Value = dtoValue,
				ValueSourceType = source.Source,
				ValueSource = isSourceEmpty
					? string.Empty
					: source.ValueSource.ToString()
			};
		}
	}
}
