namespace Norlelia.Core.Entities {
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using System.Security.Permissions;
	using Norlelia.Common;

	/// <summary>
	/// Defines a dictionary with objects in which keys equals entity schema columns of
	/// lookup types names (<see cref="EntitySchemaColumn"/>).
	/// </summary>
	[Serializable]
	public class LookupColumnEntityDictionary : Dictionary<String, Entity>
	{
		private UserConnection _userConnection;

		/// <summary>
		/// Initializes a new instance of the <see cref="LookupColumnEntityDictionary"/> class using serialization
		/// data.
		/// </summary>
		protected LookupColumnEntityDictionary(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			if (info == null) {
				throw new ArgumentNullException("info");
			}
			// Restores the schema written under the same key by GetObjectData; the user connection
			// is not serialized and stays null after deserialization.
			EntitySchema = (EntitySchema) info.GetValue("EntitySchema", typeof (EntitySchema));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LookupColumnEntityDictionary"/> class using specified user connection
		/// and schema of entity.
		/// </summary>
		/// <param name="userConnection">Instance of user connection that would be used for initialization
		/// of dictionary <see cref="Entity"/> objects on demand.</param>
		/// <param name="entitySchema">Schema of entity.</param>
		public LookupColumnEntityDictionary(UserConnection userConnection, EntitySchema entitySchema)
		{
			_userConnection = userConnection;
			EntitySchema = entitySchema;
		}

		/// <summary>
		/// Gets or sets associated schema of entity.
		/// </summary>
		public EntitySchema EntitySchema { get; set; }

		/// <summary>
		/// Implements the using of <see cref="SerializationInfo"/> in binary serialization and deserialization.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			if (info == null) {
				throw new ArgumentNullException("info");
			}
			// The base call writes the stored entries first, and the schema is added next to them
			// under the key the deserializing constructor reads.
			base.GetObjectData(info, context);
			info.AddValue("EntitySchema", EntitySchema);
		}

		/// <summary>
		/// Returns <see cref="Entity"/> object by specified schema's column name. If <see cref="Entity"/> object is not exist,
		/// then will be created with <see cref="EntitySchema"/>.
		/// </summary>
		/// <param name="columnName">Name of the schema column. The schema column must be of lookup type.</param>
		/// <exception cref="ItemNotFoundException">This exception is thrown when column of columnName
		/// is not exist in <see cref="EntitySchema"/>.</exception>
		/// <exception cref="InvalidTypeCastException">This exception is thrown when the column
		/// is not of lookup type.</exception>
		/// <returns>The <see cref="Entity"/> associated with the schema of the entity parent of the specified <see cref="EntitySchema"/>
		/// by column name.</returns>
		public Entity GetEntity(string columnName) {
			// Keys are compared ordinally, so a column name that differs only in case is not found
			// here and falls through to the schema lookup.
			foreach (KeyValuePair<string, Entity> keyValuePair in this) {
				if (string.CompareOrdinal(keyValuePair.Key, columnName) == 0) {
					return keyValuePair.Value;
				}
			}
			EntitySchemaColumn column = null;
			// The first column whose name matches ordinally is used.
			foreach (EntitySchemaColumn schemaColumn in EntitySchema.Columns) {
				if (string.CompareOrdinal(schemaColumn.Name, columnName) == 0) {
					column = schemaColumn;
					break;
				}
			}
			if (column == null) {
				throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
					"LookupColumnEntityDictionary.Exception.ColumnByNameNotFound"), columnName);
			}
			if (!column.IsLookupType) {
				throw new InvalidTypeCastException(new LocalizableString("Norlelia.Core",
					"Common.Exception.ColumnMustHaveLookupType"));
			}
			// The new entity comes from the lookup column's reference schema and is created
			// through the stored user connection.
			var result = column.ReferenceSchema.CreateEntity(_userConnection);
			// The created entity is cached under the requested name, so later calls with the same
			// name return this same instance.
			Add(columnName, result);
			return result;
		}

		/// <summary>
		/// Returns <see cref="Entity"/> object by specified schema's unique identifier.
		/// </summary>
		/// <param name="schemaUId">Unique identifier of the schema.</param>
		/// <exception cref="ItemNotFoundException">This exception is thrown when no <see cref="Entity"/> object
		/// is stored for the schema unique identifier.</exception>
		/// <returns>The <see cref="Entity"/> stored for the schema unique identifier.</returns>
		public Entity GetEntity(Guid schemaUId)
		{
			// Keys here are the Guid's default string form, so an entry only matches if it was
			// added with a key in that same form.
			string uIdString = schemaUId.ToString();
			foreach (KeyValuePair<string, Entity> keyValuePair in this)
			{
				if (string.CompareOrdinal(keyValuePair.Key, uIdString) == 0)
				{
					return keyValuePair.Value;
				}
			}
			// The schema is looked up only so its caption can go into the exception; this overload
			// never adds an entry.
			var schema = _userConnection.EntitySchemaManager.GetInstanceByUId(schemaUId);
			throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
				"LookupColumnEntityDictionary.Exception.SchemaByUIdNotFoundInLookupColumns"), schemaUId.ToString(),
				schema.Caption);
		}
	}
}
