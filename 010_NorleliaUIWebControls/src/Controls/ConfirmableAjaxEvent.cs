namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using System.ComponentModel;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;

	/// <summary>
	/// A connection point for a script send.
	/// </summary>
	[DesignModeEventArgument(Name = "ConfirmationMessage", DefValue = "", 
		MetaPropertyName = "CR3")]
	[DesignModeEventArgument(Name = "ConfirmationTitle", DefValue = "", 
		MetaPropertyName = "CR2")]
	[DesignModeEventArgument(Name = "IsConfirmationEnabled", DefValue = false, 
		MetaPropertyName = "CR1")]
	public class ConfirmableAjaxEvent : ComponentAjaxEvent
	{
		#region Constructors
		/// <summary>
		/// Create new instance.
		/// </summary>
		public ConfirmableAjaxEvent(ComponentAjaxEvents parentAjaxEvents)
			: base(parentAjaxEvents)
		{
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="source">Copy source.</param>
		public ConfirmableAjaxEvent(ConfirmableAjaxEvent source)
			: base(source)
		{
			// Only values that differ from this instance's defaults are copied, so settings the
			// source never changed are not written into the copy's ViewState.
			if (source.IsConfirmationEnabled != this._defaultIsConfirmationEnabled) {
				IsConfirmationEnabled = source.IsConfirmationEnabled;
			}
			if (source.ConfirmationTitle != this._defaultConfirmationTitle) {
				ConfirmationTitle = source.ConfirmationTitle;
			}
			if (source.ConfirmationMessage != this._defaultConfirmationMessage) {
				ConfirmationMessage = source.ConfirmationMessage;
			}
		}
		#endregion

		#region Constants
		/// <summary>
		/// Metadata path for <see cref="IsConfirmationEnabled"/> value.
		/// </summary>
		private const string IsConfirmationEnabledPropertyName = "CR1";
		/// <summary>
		/// Metadata path for <see cref="ConfirmationTitle"/> value.
		/// </summary>
		private const string ConfirmationTitlePropertyName = "CR2";
		/// <summary>
		/// Metadata path for <see cref="ConfirmationMessage"/> value.
		/// </summary>
		private const string ConfirmationMessagePropertyName = "CR3";
		#endregion
		#region Fields: Protected
		/// <summary>
		/// Default value for the <see cref="IsConfirmationEnabled"/> property.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultIsConfirmationEnabled = false;
		/// <summary>
		/// Default value for the <see cref="ConfirmationTitle"/> property.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected LocalizableString _defaultConfirmationTitle = (LocalizableString) string.Empty;
		/// <summary>
		/// Default value for the <see cref="ConfirmationMessage"/> property.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected LocalizableString _defaultConfirmationMessage = (LocalizableString) string.Empty;
		#endregion

		#region Properties: Public
		/// <summary>
		/// Indicates whether a user confirmation(e.g. "Are you sure?") is required before script sending
		/// (if <see langword="true"/>) or not.
		/// </summary>
		[DefaultValue(false)]
		public bool IsConfirmationEnabled {
			// Stored in a plain field, not in ViewState like the title and message.
			get; set;
		}
		/// <summary>
		/// Title of the confirmation dialog, lacking any additional formatting.
		/// Becomes the embedded pre-line HTML before being shown to the user.
		/// </summary>
		/// <seealso cref="IsConfirmationEnabled"/>
		[DefaultValue("")]
		public virtual LocalizableString ConfirmationTitle {
			get {
				// The cast of a missing ViewState entry yields null, so an unset title falls back
				// to the default.
				return (LocalizableString) this.ViewState["ConfirmationTitle"] ?? this._defaultConfirmationTitle;
			}
			set {
				// A new LocalizableString is built from the value, so ViewState holds its own
				// instance rather than the caller's object.
				ViewState["ConfirmationTitle"] = new LocalizableString(value);
			}
		}
		/// <summary>
		/// Body of the confirmation dialog, lacking any additional formatting.
		/// Becomes the embedded pre-line HTML before being shown to the user.
		/// </summary>
		/// <seealso cref="IsConfirmationEnabled"/>
		[DefaultValue("")]
		public virtual LocalizableString ConfirmationMessage {
			get {
				return (LocalizableString) this.ViewState["ConfirmationMessage"] ?? this._defaultConfirmationMessage;
			}
			set {
				// Same rule as the title: the stored instance is separate from the argument.
				ViewState["ConfirmationMessage"] = new LocalizableString(value);
			}
		}
		#endregion

		#region Methods: Protected
		/// <summary>
		/// The base reads its own metadata names first; names not matched here fall to the default
		/// branch and are ignored.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case IsConfirmationEnabledPropertyName:
					this.IsConfirmationEnabled = reader.GetBoolValue();
					break;
				case ConfirmationTitlePropertyName:
					this.ConfirmationTitle = (LocalizableString) reader.GetStringValue();
					break;
				case ConfirmationMessagePropertyName:
					this.ConfirmationMessage = (LocalizableString) reader.GetStringValue();
					break;
				default:
					break;
			}
		}
		#endregion

		#region Methods: Public

		/// <inheritdoc cref="Component.WriteInitialConfig" />
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			// The client keys are camel-case names, distinct from the short metadata keys written
			// by WriteMetaData.
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("isConfirmationEnabled", IsConfirmationEnabled,
				_defaultIsConfirmationEnabled);
			writer.WriteValue("confirmationTitle", ConfirmationTitle,
				_defaultConfirmationTitle);
			writer.WriteValue("confirmationMessage", ConfirmationMessage,
				_defaultConfirmationMessage);
		}

		/// <inheritdoc cref="Component.Clone" />
		public override object Clone() {
			// The copy constructor carries over only the confirmation values that differ from the
			// defaults.
			return new ConfirmableAjaxEvent(this);
		}

		/// <summary>
		/// The keys CR1 to CR3 must match the names read in ApplyMetaDataValue and the
		/// MetaPropertyName values in the class attributes. Otherwise saved confirmation settings
		/// are not read back.
		/// </summary>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(IsConfirmationEnabledPropertyName, IsConfirmationEnabled, this._defaultIsConfirmationEnabled);
			writer.WriteValue(ConfirmationTitlePropertyName, ConfirmationTitle, this._defaultConfirmationTitle);
			writer.WriteValue(ConfirmationMessagePropertyName, ConfirmationMessage, this._defaultConfirmationMessage);
		}

		#endregion
	}
}
