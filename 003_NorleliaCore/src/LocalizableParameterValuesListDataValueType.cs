/*
 * Declares the data value type for lists of parameter values with localizable captions. The
 * constructor sets its identifier, name, caption resource and the .NET type that holds its values,
 * and the editor override gives it the same text editor as the localizable string type.
 */
namespace Norlelia.Core
{
	using Norlelia.Core.Process;

	#region Class: LocalizableParameterValuesListDataValueType

	/// <summary>
	/// List of parameter values with localizable captions.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class LocalizableParameterValuesListDataValueType : DataValueType
	{
		#region Constructors: Public

		public LocalizableParameterValuesListDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = LocalizableParameterValuesListDataValueTypeUId;
			Name = "LocalizableParameterValuesList";
			Caption.SetResourceInfo("Norlelia.Core", "LocalizableParameterValuesListDataValueType.Caption", true);
			// Values of this type are held as LocalizableParameterValuesList objects.
			ValueType = typeof(LocalizableParameterValuesList);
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
