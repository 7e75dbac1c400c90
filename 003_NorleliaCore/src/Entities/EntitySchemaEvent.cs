/*
 * Stores one settable boolean flag for a schema event, exposed as IsProcessEventHandler.
 */
namespace Norlelia.Core.Entities
{
	public class EntitySchemaEvent
	{
		private bool _isProcessEventHandler;

		public bool IsProcessEventHandler {
			get {
				return _isProcessEventHandler;
			}
			set {
				_isProcessEventHandler = value;
			}
		}

		public EntitySchemaEvent()
		{
		}
	}
}
