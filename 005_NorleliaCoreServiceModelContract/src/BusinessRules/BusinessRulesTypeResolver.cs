/*
 * Converts business rule trigger types, expression types and context state types between string
 * and enum forms. Strings become enums through Enum.Parse, which matches member names
 * case-sensitively and also accepts numeric strings, so "99" parses even without a member of that
 * value. Enums become strings through explicit switches. Trigger and expression conversions throw
 * on bad input, while context state conversion falls back to a default.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.BusinessRules.Models;
	using BusinessRuleTriggerType = Norlelia.Core.BusinessRules.Models.BusinessRuleTriggerType;
	using BusinessRuleExpressionType = Norlelia.Core.BusinessRules.Models.BusinessRuleExpressionType;

	internal static class BusinessRulesTypeResolver
	{

		/// <summary>
		/// Any parse failure, such as a null, empty or unknown name, is rethrown as a plain
		/// Exception carrying errorMessage, or the original message when none is given; the inner
		/// exception is not attached.
		/// </summary>
		private static T ParseEnum<T>(string value, string errorMessage = null) {
			try {
				return (T)Enum.Parse(typeof(T), value);
			}
			catch (Exception e) {
				throw new Exception(errorMessage ?? e.Message);
			}
		}

		/// <summary>
		/// Overload picked when the second argument is a T rather than a string; it swallows every
		/// parse failure and returns defaultValue instead.
		/// </summary>
		private static T ParseEnum<T>(string value, T defaultValue) {
			try {
				return (T)Enum.Parse(typeof(T), value);
			}
			catch {
				return defaultValue;
			}
		}

		/// <summary>
		/// An unknown or missing trigger type throws, with a message naming the value.
		/// </summary>
		public static BusinessRuleTriggerType MapTriggerTypeToEnum(string type) {
			return ParseEnum<BusinessRuleTriggerType>(type, $"Execute action type {type} not found");
		}

		/// <summary>
		/// Two members map to names prefixed with Change, unlike their enum names; any member not
		/// listed here throws.
		/// </summary>
		public static string MapTriggerTypeToString(BusinessRuleTriggerType type) {
			switch (type) {
				case BusinessRuleTriggerType.AttributeValue:
					return "ChangeAttributeValue";
				case BusinessRuleTriggerType.AttributeProperty:
					return "ChangeAttributeProperty";
				case BusinessRuleTriggerType.DataLoaded:
					return "DataLoaded";
				case BusinessRuleTriggerType.ContextReady:
					return "ContextReady";
				default:
					throw new Exception($"Execute action type {type} not found");
			}
		}

		/// <summary>
		/// An unknown or missing expression type throws, with a message naming the value.
		/// </summary>
		public static BusinessRuleExpressionType MapExpressionTypeToEnum(string type) {
			return ParseEnum<BusinessRuleExpressionType>(type, $"Expression type {type} not found");
		}

		/// <summary>
		/// Each of the five listed members maps to its own member name; any other value throws.
		/// </summary>
		public static string MapExpressionTypeToString(BusinessRuleExpressionType type) {
			switch (type) {
				case BusinessRuleExpressionType.Const:
					return "Const";
				case BusinessRuleExpressionType.AttributeProperty:
					return "AttributeProperty";
				case BusinessRuleExpressionType.AttributeValue:
					return "AttributeValue";
				case BusinessRuleExpressionType.SysSetting:
					return "SysSetting";
				case BusinessRuleExpressionType.SysValue:
					return "SysValue";
				default:
					throw new Exception($"Expression type {type} not found");
			}
		}

		/// <summary>
		/// Never throws on bad input: for example null, empty or "Foo" all yield Read.
		/// </summary>
		public static BusinessRuleContextStateType MapContextStateTypeToEnum(string value) {
			return ParseEnum(value, BusinessRuleContextStateType.Read);
		}
	}
}
