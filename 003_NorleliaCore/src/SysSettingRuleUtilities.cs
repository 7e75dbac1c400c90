namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using Norlelia.Common;

	#region Class: SysSettingRuleUtilities

	/// <summary>
	/// Applies the <see cref="SysSettingRule"/> rules to system setting values.
	/// </summary>
	public static class SysSettingRuleUtilities
	{
		#region Fields: Private

		private static readonly Dictionary<string, SysSettingRuleType> _ruleTypes =
			new Dictionary<string, SysSettingRuleType> {
				{ "Integer", SysSettingRuleType.Int },
				{ "Text", SysSettingRuleType.String },
				{ "ShortText", SysSettingRuleType.String },
				{ "MediumText", SysSettingRuleType.String },
				{ "LongText", SysSettingRuleType.String },
				{ "MaxSizeText", SysSettingRuleType.String },
				{ "Boolean", SysSettingRuleType.Bool },
				{ "Lookup", SysSettingRuleType.Lookup }
			};

		#endregion

		#region Methods: Private

		private static object ParseRuleValue(SysSettingRule rule) {
			switch (rule.ValueType) {
				case SysSettingRuleType.Int:
					return int.Parse(rule.Value, CultureInfo.InvariantCulture);
				case SysSettingRuleType.Bool:
					return bool.Parse(rule.Value);
				case SysSettingRuleType.Lookup:
					return new Guid(rule.Value);
				default:
					return rule.Value;
			}
		}

		private static bool GetIsValid(SysSettingRule rule, object value) {
			object ruleValue = ParseRuleValue(rule);
			if (rule.Operation == SysSettingRuleOperation.Const) {
				return Equals(ruleValue, value);
			}
			if (rule.ValueType != SysSettingRuleType.Int || !(value is int)) {
				return true;
			}
			int intValue = (int)value;
			int bound = (int)ruleValue;
			return rule.Operation == SysSettingRuleOperation.Min ? intValue >= bound : intValue <= bound;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns whether settings of the data value type can have rules.
		/// </summary>
		public static bool CheckIfTypeIsContainsInSysSettingRuleTypes(string valueTypeName) {
			return !string.IsNullOrEmpty(valueTypeName) && _ruleTypes.ContainsKey(valueTypeName);
		}

		/// <summary>
		/// Returns the value brought within the rules: a Const rule gives its own value, a Min or Max rule
		/// raises or lowers an integer value to its bound.
		/// </summary>
		public static object GetValidSettingValue(IEnumerable<SysSettingRule> rules, string code, object value) {
			foreach (SysSettingRule rule in rules) {
				if (GetIsValid(rule, value)) {
					continue;
				}
				value = ParseRuleValue(rule);
			}
			return value;
		}

		/// <summary>
		/// Checks the new value of a setting against the rule.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">The value breaks the rule.</exception>
		public static void CheckSysSettingRules(SysSettingRule rule, object value) {
			ValidateUtilities.CheckArgumentNull(rule, "rule");
			object typedValue = value;
			if (value is string && rule.ValueType != SysSettingRuleType.String) {
				typedValue = ParseRuleValue(new SysSettingRule(rule.Key, (string)value, rule.ValueType, rule.Operation));
			} else if (value is long && rule.ValueType == SysSettingRuleType.Int) {
				typedValue = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}
			if (!GetIsValid(rule, typedValue)) {
				throw new ArgumentOutOfRangeException(rule.Key, value, string.Format(new LocalizableString(
					"Norlelia.Core", "SysSettingRuleUtilities.Exception.ValueBreaksRule"), rule.Key, rule.Operation,
					rule.Value));
			}
		}

		#endregion
	}

	#endregion
}
