namespace Norlelia.Core.Entities
{
	using System;

	#region Class: EntityQueryUtilities

	/// <summary>
	/// Type checks of the LINQ entity query.
	/// </summary>
	internal static class EntityQueryUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Whether the type is an entity class.
		/// </summary>
		public static bool IsEntityType(Type type) {
			return typeof(Entity).IsAssignableFrom(type);
		}

		/// <summary>
		/// Whether a value of the type is passed to the query as a parameter.
		/// </summary>
		public static bool IsPrimitiveType(Type type) {
			Type valueType = Nullable.GetUnderlyingType(type) ?? type;
			return valueType.IsPrimitive || valueType.IsEnum || valueType == typeof(string) ||
				valueType == typeof(decimal) || valueType == typeof(DateTime) || valueType == typeof(Guid) ||
				valueType == typeof(TimeSpan);
		}

		/// <summary>
		/// Whether the column is read when the query selects a whole entity.
		/// </summary>
		public static bool CanUseColumnForQuery(EntitySchemaColumn column) {
			return !column.IsVirtual && column.DataValueType != null && !column.DataValueType.IsBinary;
		}

		#endregion

	}

	#endregion

}
