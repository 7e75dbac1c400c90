namespace Norlelia.Core.BusinessRules.Models.Contexts
{

	/// <summary>
	/// Model scope backed by an entity.
	/// </summary>
	public class EntityContext : Context
	{

		#region Constructors: Public

		public EntityContext(UserConnection userConnection) : base(userConnection) {
		}

		#endregion

	}
}
