namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using Norlelia.Common;

	#region Class: EntityCollection

	/// <summary>
	/// Entities of one schema, e.g. the rows an <see cref="EntitySchemaQuery"/> returns.
	/// </summary>
	[Serializable]
	public class EntityCollection : Collection<Entity>
	{

		#region Fields: Private

		[NonSerialized]
		private readonly UserConnection _userConnection;

		#endregion

		#region Constructors: Public

		public EntityCollection(UserConnection userConnection, EntitySchema schema) {
			_userConnection = userConnection;
			Schema = schema;
		}

		/// <summary>
		/// Creates a collection of the schema with the given name, found in the schema manager with
		/// the given name.
		/// </summary>
		public EntityCollection(UserConnection userConnection, string schemaName, string entitySchemaManagerName)
			: this(userConnection, ((EntitySchemaManager)userConnection.GetSchemaManager(entitySchemaManagerName))
				.GetInstanceByName(schemaName)) {
		}

		public EntityCollection(UserConnection userConnection, string schemaName)
			: this(userConnection, userConnection.EntitySchemaManager.GetInstanceByName(schemaName)) {
		}

		#endregion

		#region Properties: Public

		public EntitySchema Schema { get; }

		public UserConnection UserConnection {
			get {
				return _userConnection;
			}
		}

		#endregion

		#region Methods: Public

		public void AddRange(IEnumerable<Entity> entities) {
			foreach (Entity entity in entities) {
				Add(entity);
			}
		}

		/// <summary>
		/// Adds an entity of the schema for each row of the reader.
		/// </summary>
		public void Load(IDataReader dataReader) {
			while (dataReader.Read()) {
				Entity entity = Schema.CreateEntity(UserConnection);
				entity.Load(dataReader);
				Add(entity);
			}
		}

		/// <summary>
		/// Replaces the entities with all rows of the schema's table.
		/// </summary>
		public void Load(bool useDisplayValues) {
			var esq = new EntitySchemaQuery(Schema) {
				IgnoreDisplayValues = !useDisplayValues
			};
			esq.AddAllSchemaColumns();
			Clear();
			AddRange(esq.GetEntityCollection(UserConnection));
		}

		/// <summary>
		/// Returns the entity with the given primary column value, or null.
		/// </summary>
		public Entity Find(Guid primaryColumnValue) {
			foreach (Entity entity in this) {
				if (entity.PrimaryColumnValue == primaryColumnValue) {
					return entity;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first entity whose column value has the given value, or null.
		/// </summary>
		public Entity Find(string columnValueName, object value) {
			foreach (Entity entity in this) {
				if (Equals(entity.GetColumnValue(columnValueName), value)) {
					return entity;
				}
			}
			return null;
		}

		/// <summary>
		/// Writes each entity as an object named as the schema, with the values of its columns.
		/// </summary>
		public void WriteData(DataWriter writer) {
			foreach (Entity entity in this) {
				writer.WriteStartObject(Schema.Name);
				foreach (EntityColumnValue columnValue in entity.ColumnValues) {
					if (columnValue.IsLoaded && columnValue.Value != null) {
						writer.WriteValue(columnValue.Name, Convert.ToString(columnValue.Value,
							System.Globalization.CultureInfo.InvariantCulture), null);
					}
				}
				writer.WriteFinishObject();
			}
		}

		#endregion

	}

	#endregion

}
