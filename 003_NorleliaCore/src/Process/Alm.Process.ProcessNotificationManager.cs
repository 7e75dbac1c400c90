namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: ProcessNotificationManager

	/// <summary>
	/// Manages the process notifications.
	/// </summary>
	internal class ProcessNotificationManager : IProcessNotificationManager
	{
		#region Constants: Private

		/// <summary>
		/// Notification schema name.
		/// </summary>
		private const string SchemaName = "SysProcessElementToDo";

		#endregion

		#region Fields: Private

		/// <summary>
		/// The current user connection.
		/// </summary>
		private readonly UserConnection _userConnection;

		/// <summary>
		/// Entity factory method.
		/// </summary>
		private readonly Func<IEntity> _entityFactory;

		/// <summary>
		/// Notification entity schema.
		/// </summary>
		private EntitySchema _entitySchema;

		#endregion

		#region Constructors: Internal
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessNotificationManager"/> class.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <param name="entityFactory">Entity factory method.</param>
		internal ProcessNotificationManager(UserConnection userConnection, Func<IEntity> entityFactory) : this(userConnection) {
			// Replaces the default factory set by the chained constructor, so entities come from
			// the given method.
			_entityFactory = entityFactory;
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ProcessNotificationManager"/> class.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		public ProcessNotificationManager(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			_userConnection = userConnection;
			// By default entities are built from the notification schema with rights checks turned
			// off.
			_entityFactory = CreateEntity;
		}

		#endregion

		#region Properties: Private

		/// <summary>
		/// Gets the notification entity schema.
		/// </summary>
		/// <value>Notification entity schema.</value>
		private EntitySchema EntitySchema {
			get {
				if (_entitySchema == null) {
					EntitySchemaManager schemaManager = _userConnection.EntitySchemaManager;
					// The schema is looked up once by name and reused for the lifetime of this
					// manager.
					_entitySchema = schemaManager.GetInstanceByName(SchemaName);
				}
				return _entitySchema;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Initializes the specified entity properties.
		/// </summary>
		/// <param name="entity">The specified entity.</param>
		private static void InitializeEntityProperties(Entity entity) {
			// Both flags are cleared so that notification records are saved and read without
			// access-rights checks.
			entity.UseAdminRights = false;
			entity.UseDefRights = false;
		}

		/// <summary>
		/// Creates new entity instance.
		/// </summary>
		/// <returns>Entity instance.</returns>
		private Entity CreateEntity() {
			Entity entity = EntitySchema.CreateEntity(_userConnection);
			InitializeEntityProperties(entity);
			return entity;
		}

		private void FillColumnValues(IEntity entity, ProcessElementNotification notification) {
			EntitySchemaColumnCollection columns = EntitySchema.Columns;
			foreach (var pair in notification) {
				// Each notification key must be a column name of the schema; the value is stored
				// under that column's value name.
				EntitySchemaColumn column = columns.GetByName(pair.Key);
				entity.SetColumnValue(column.ColumnValueName, pair.Value);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates a new notification item.
		/// </summary>
		/// <exception cref="System.ArgumentException">The Id column value is empty.</exception>
		/// <exception cref="System.ArgumentNullException">The specified notification object is null.</exception>
		/// <param name="notification">New notification details.</param>
		public void Create(ProcessElementNotification notification) {
			ValidateUtilities.CheckArgumentNull(notification, "notification");
			ValidateUtilities.CheckArgumentEmpty(notification.Id, "notification.Id");
			IEntity entity = _entityFactory();
			FillColumnValues(entity, notification);
			// Records are always created new; an existing record with the same Id is not looked up
			// first.
			entity.Save(true, true);
		}

		/// <summary>
		/// Updates a notification item and returns <c>false</c> if such an item does not exist.
		/// </summary>
		/// <exception cref="System.ArgumentException">The Id column value is empty.</exception>
		/// <exception cref="System.ArgumentNullException">The specified notification object is null.</exception>
		/// <param name="notification">New notification details.</param>
		/// <returns>Returns <c>true</c> if such an item exists.</returns>
		public bool Update(ProcessElementNotification notification) {
			ValidateUtilities.CheckArgumentNull(notification, "notification");
			ValidateUtilities.CheckArgumentEmpty(notification.Id, "notification.Id");
			IEntity entity = _entityFactory();
			// Returns false without saving when no record with that Id exists, so Update never
			// creates one.
			if (!entity.FetchFromDB(notification.Id, false)) {
				return false;
			}
			FillColumnValues(entity, notification);
			return entity.Save(true, true);
		}

		/// <summary>
		/// Deletes an existing notification item and returns <c>false</c> if such an item does not exist.
		/// </summary>
		/// <param name="entityId">Identifier of the deleted item</param>
		/// <returns>Returns <c>true</c> if such an item exists.</returns>
		public bool Delete(Guid entityId) {
			IEntity entity = _entityFactory();
			// The primary key is set before fetching so that the entity is bound to this Id.
			entity.SetColumnValue(EntitySchema.PrimaryColumn.Name, entityId);
			// Delete runs only when the fetch finds the record; an Id that is not there yields
			// false.
			return entity.FetchFromDB(entityId, false) && entity.Delete(entityId);

		}
		#endregion
	}

	#endregion

}
