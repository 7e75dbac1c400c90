namespace Norlelia.Core.Entities
{
	using System;

	#region Class: SystemEntity

	/// <summary>
	/// Entity of a core schema: its schema is served by the system entity schema manager.
	/// </summary>
	[Serializable]
	public class SystemEntity : Entity
	{

		#region Constructors: Public

		public SystemEntity(UserConnection userConnection) : base(userConnection) {
		}

		public SystemEntity(SystemEntity source) : base(source) {
		}

		#endregion

		#region Properties: Protected

		protected override EntitySchemaManager EntitySchemaManager {
			get {
				return UserConnection.SystemEntitySchemaManager;
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SystemEntity(this);
		}

		#endregion

	}

	#endregion

}
