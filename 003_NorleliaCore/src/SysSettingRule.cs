namespace Norlelia.Core
{
	#region Class: SysSettingRule

	/// <summary>
	/// Rule from the sysSettings configuration section that bounds the value of a system setting.
	/// </summary>
	public class SysSettingRule
	{
		#region Constructors: Public

		public SysSettingRule(string key, string value, SysSettingRuleType valueType, SysSettingRuleOperation operation) {
			Key = key;
			Value = value;
			ValueType = valueType;
			Operation = operation;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Code of the system setting.
		/// </summary>
		public string Key { get; }

		/// <summary>
		/// Bound of the rule, as written in the configuration.
		/// </summary>
		public string Value { get; }

		public SysSettingRuleType ValueType { get; }

		public SysSettingRuleOperation Operation { get; }

		#endregion
	}

	#endregion
}
