/*
 * Wraps the base ajax event's server-side handling with internal before and after hooks. Handlers
 * added through BeforeEvent and AfterEvent are stored in the inherited Events list under two
 * static keys. OnEvent calls the before handlers, then the base event, then the after handlers,
 * passing each Owner and the same argument.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System.Runtime.CompilerServices;

	/// <summary>
	/// A connection point for a particular server-side event to broadcast to the client.
	/// </summary>
	public class ComponentAjaxEventEx : ComponentAjaxEvent
	{
		#region Constructors: Public

		/// <summary>
		/// Create new instance.
		/// </summary>
		public ComponentAjaxEventEx(ComponentAjaxEvents parentAjaxEvents)
			: base(parentAjaxEvents) {
		}

		#endregion

		#region Fields: Private

		/// <summary>
		/// These objects serve only as lookup keys, matched by reference, so the two events never
		/// collide in the shared Events list.
		/// </summary>
		private static readonly object _beforeEventHandler = new object();
		private static readonly object _afterEventHandler = new object();

		#endregion

		#region Events

		internal event AjaxEventHandler BeforeEvent {
			// Synchronized locks the instance while handlers are added or removed.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				Events.AddHandler(_beforeEventHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				Events.RemoveHandler(_beforeEventHandler, value);
			}
		}

		internal event AjaxEventHandler AfterEvent {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				Events.AddHandler(_afterEventHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				Events.RemoveHandler(_afterEventHandler, value);
			}
		}

		#endregion

		#region Methods: Internal, Overrides

		/// <summary>
		/// Execute this ajax event.
		/// </summary>
		/// <param name="e">Event argument.</param>
		internal override void OnEvent(AjaxEventArgs e) {
			// The lookup yields null when nothing is registered, hence the check.
			AjaxEventHandler handler = (AjaxEventHandler) Events[_beforeEventHandler];
			if (handler != null) {
				handler(Owner, e);
			}
			
			// The base runs between the hooks, so after-handlers see any changes it made to e.
			base.OnEvent(e);
			
			handler = (AjaxEventHandler) Events[_afterEventHandler];
			if (handler != null) {
				handler(Owner, e);
			}
		}

		#endregion
	}
}
