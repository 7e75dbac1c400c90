/*
 * A text edit whose value is a LocalizableString rather than a plain string. The value lives in
 * view state and goes to the client as JSON under "value" in the initial config. It comes back
 * from the posted field named after the client ID with a "_Value" suffix. During an Ajax update it
 * is pushed to the client through SetLocalizableText, which emits a setValue script. All three
 * directions use LocalizableStringJsonConverter, so the JSON shape stays the same both ways.
 */
namespace Norlelia.UI.WebControls.Controls {
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;

	/// <summary>
	/// Локализуемый текст
	/// </summary>
	[ValidationProperty("Text")]
	[DefaultEvent("TextChanged")]
	[DefaultProperty("Text")]
	[DesignModeProperty(Name = "DataSource", UsageType = DesignModeUsageType.DesignTime)]
	[DesignModeProperty(Name = "ColumnUId", UsageType = DesignModeUsageType.DesignTime)]
	[DesignModeProperty(Name = "IsSecureValue", UsageType = DesignModeUsageType.DesignTime)]
	[DesignModeClass(UsageType = DesignModeUsageType.Client)]
	[ParseChildren(true)]
	[PersistChildren(false)]
	[ControlValueProperty("Text")]
	[SupportsEventValidation]
	[InstanceOf(ClassName = "Norlelia.LocalizableTextEdit")]
	public class LocalizableTextEdit : TextEdit {

		#region Constructors 
		protected LocalizableTextEdit(LocalizableTextEdit source)
			: base(source){
		}

		public LocalizableTextEdit() : base() {
			// Only the parameterless constructor adds this string list name; the copy constructor
			// does not add it.
			StringLists.Add("Norlelia.UI.WebControls.Common");
		}
		#endregion

		#region Fields: Protected

		[CLSCompliant(false), SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected LocalizableString _defaultLocalizableText = LocalizableString.Empty;

		#endregion

		#region Properties: Public
		/// <summary>
		/// Тип контрола
		/// </summary>
		public override string XTypeName {
			get {
				return "localizabletextedit";
			}
		}

		/// <summary>
		/// Создает клон контрола
		/// </summary>
		/// <returns>Клон контрола</returns>
		public override object Clone() {
			return new LocalizableTextEdit(this);
		}

		[AjaxEventUpdate(MethodName = "SetLocalizableText")]
		public LocalizableString LocalizableText {
			get {
				// When view state holds nothing, each read returns a new empty LocalizableString
				// that is not stored, so edits to that instance are lost unless it is assigned
				// back.
				return (LocalizableString)(ViewState["LocalizableText"] ?? new LocalizableString());
			}
			set {
				ViewState["LocalizableText"] = value;
			}
		}

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer,owner);
			// _defaultLocalizableText is passed as the default that the "value" entry is written
			// against.
			writer.WriteValue("value", new LocalizableStringJsonConverter(), LocalizableText, _defaultLocalizableText);
		}

		#endregion

		#region Methods: Protected
		protected override bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection) {
			string value = postCollection[ClientID + "_Value"];
			if (!string.IsNullOrEmpty(value)) {
				try {
					// Decoding and assignment run between Suspend and Resume; the finally block
					// makes sure Resume runs even if HTML decoding or JSON deserialization throws.
					ViewState.Suspend();
					value = ControlUtilities.HtmlDecode(value);
					LocalizableText = (LocalizableString)Json.Deserialize(value, typeof (LocalizableString),
						new LocalizableStringJsonConverter());
				} finally {
					ViewState.Resume();
				}
				// Returns true only when a non-empty value was posted; a missing or empty field
				// leaves LocalizableText as it was and returns false.
				return true;
			}
			return false;
		}

		/// <summary>
		/// Named by the AjaxEventUpdate attribute on LocalizableText; it serializes the new value
		/// with the same converter used for the initial config.
		/// </summary>
		protected void SetLocalizableText(LocalizableString value) {
			AddScript("{0}.setValue({1});", ClientID, Json.Serialize(value, new LocalizableStringJsonConverter()));
		}
        #endregion
    }
}
