namespace Norlelia.Core.BusinessRules.Models.Contexts
{

	/// <summary>
	/// Model scope whose data source is not an entity (page parameters).
	/// </summary>
	public class ModelContext : Context
	{

		#region Constructors: Public

		public ModelContext(UserConnection userConnection) : base(userConnection) {
		}

		#endregion

	}
}
