/*
 * Creates generic query objects, enumerables and entities when the element type is known only at
 * runtime. It closes the open generic type with MakeGenericType and calls the constructor whose
 * parameters match the passed arguments through Activator. If no constructor fits those arguments,
 * Activator throws.
 */
namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections;
	using System.Linq;
	using System.Linq.Expressions;
	using Norlelia.Core.DB;

	public static class GenericFactory
	{
		public static IQueryable CreateEntityQuery(UserConnection userConnection, Type rootSchemaType) {
			return (IQueryable)Activator.CreateInstance(typeof(EntityQuery<>).MakeGenericType(rootSchemaType),
				userConnection);
		}

		/// <summary>
		/// Wraps an existing provider and expression, so the new query continues an expression tree
		/// rather than starting from the root.
		/// </summary>
		public static IQueryable CreateEntityQuery(UserConnection userConnection, Type rootSchemaType,
				IQueryProvider provider, Expression expression) {
			return (IQueryable)Activator.CreateInstance(typeof(EntityQuery<>).MakeGenericType(rootSchemaType),
				userConnection, provider, expression);
		}

		public static IEnumerable CreateEntityEnumerable(Type rootSchemaType, EntityCollection entities,
				Delegate projector) {
			return (IEnumerable)Activator.CreateInstance(typeof(EntityEnumerable<>).MakeGenericType(rootSchemaType),
					entities, projector);
		}

		/// <summary>
		/// entityType must have a constructor taking a UserConnection. Default column values are
		/// applied right after construction, so the caller receives an initialised entity.
		/// </summary>
		public static Entity CreateEntity(UserConnection userConnection, Type entityType) {
			var entity = (Entity)Activator.CreateInstance(entityType, userConnection);
			entity.SetDefColumnValues();
			return entity;
		}
	}
}
