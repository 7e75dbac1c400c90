namespace Norlelia.UI.WebControls.Controls
{
	using Norlelia.Common;

	/// <summary>
	/// Описание события страницы, задаваемого через дизайнер, вызываемого поставщиком.
	/// </summary>
	public class PageComponentConfirmableAjaxEvent : ConfirmableAjaxEvent
	{
		#region Constructors
		/// <summary>
		/// Создает экземпляр.
		/// </summary>
		public PageComponentConfirmableAjaxEvent(ComponentAjaxEvents parentAjaxEvents)
			: base(parentAjaxEvents) {
		}

		/// <summary>
		/// Создает копию экземпляра.
		/// </summary>
		/// <param name="source">Источник, для копирования.</param>
		public PageComponentConfirmableAjaxEvent(PageComponentConfirmableAjaxEvent source)
			: base(source) {
		}
		#endregion

		#region Methods: Protected
		/// <summary>
		/// No metadata of its own. The confirmation settings are read by ConfirmableAjaxEvent.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
		}
		#endregion

		#region Methods: Public
		/// <inheritdoc />
		public override object Clone() {
			// Goes through the copy constructor so the clone keeps this type and the base copies
			// the non-default confirmation settings.
			return new PageComponentConfirmableAjaxEvent(this);
		}

		/// <inheritdoc />
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
		}

		#endregion
	}
}
