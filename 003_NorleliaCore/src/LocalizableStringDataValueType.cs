/*
 * Declares the data value type for localizable strings. The constructor sets its identifier, name,
 * caption resource and LocalizableString as the type of its values. Unlike the parameter values
 * list type, it reports itself as localizable text, and it is edited with the same text editor.
 */
namespace Norlelia.Core
{
	using Norlelia.Common;

	#region Class: LocalizableStringDataValueType

	/// <summary>
	/// Text with a value for each culture, kept as a localizable string.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class LocalizableStringDataValueType : DataValueType
	{
		#region Constructors: Public

		public LocalizableStringDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = LocalizableStringDataValueTypeUId;
			Name = "LocalizableString";
			Caption.SetResourceInfo("Norlelia.Core", "LocalizableStringDataValueType.Caption", true);
			ValueType = typeof(LocalizableString);
		}

		#endregion

		#region Properties: Public

		public override bool IsLocalizableText {
			get {
				return true;
			}
		}

		#endregion

		#region Methods: Protected

		protected override DataValueTypeEditor CreateDataValueTypeEditor() {
			return new DataValueTypeEditor("TextEdit", "textedit");
		}

		#endregion
	}

	#endregion
}
