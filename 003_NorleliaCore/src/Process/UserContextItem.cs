/*
 * Serializable record of one context element row, as built by
 * ProcessSchemaUserContext.ForceGetUserContextItems and held in the application cache.
 */
namespace Norlelia.Core.Process
{
	using System;

	#region Class: UserContextItem

	[Serializable]
	public class UserContextItem
	{

		#region Properties: Public

		public Guid Id {
			get;
			set;
		}

		public string Name {
			get;
			set;
		}

		public Guid ClientUnitSchemaUId {
			get;
			set;
		}

		public bool IsDefault {
			get;
			set;
		}

		#endregion

	}
	#endregion

}
