 namespace Norlelia.UI.WebControls.Controls {
	using Norlelia.Common;

	/// <summary>
	/// A connection point for a script send.
	/// </summary>
	public class PageComponentAjaxEvent : ComponentAjaxEvent
	{
		#region Constructors

		/// <summary>
		/// Create new instance.
		/// </summary>
		public PageComponentAjaxEvent(ComponentAjaxEvents parentAjaxEvents)
			: base(parentAjaxEvents) {
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="source">Copy source.</param>
		public PageComponentAjaxEvent(PageComponentAjaxEvent source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected
		/// <summary>
		/// Adds no metadata of its own. It forwards to the base so the shared event settings are
		/// still read.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
		}
		#endregion

		#region Methods: Public
		/// <inheritdoc />
		public override object Clone() {
			// Returns this type so clones keep the page-specific class, not the base event type.
			return new PageComponentAjaxEvent(this);
		}

		/// <inheritdoc />
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
		}

		#endregion
	}
}
