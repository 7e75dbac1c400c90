/*
 * Describes a timer-driven start event in a process schema, holding a cron expression, a misfire
 * instruction, an expression type and optional start and end date-times. WriteMetaData stores each
 * setting under a short key, and ApplyMetaDataValue's switch maps the same keys back, so the two
 * sides must agree on those constants. Date-times are kept as strings: on read, a default
 * date-time becomes an empty string and any other is stored as JSON date text without quotes. The
 * GetStartDateTime and GetEndDateTime properties parse those strings back, giving the default
 * date-time when a string is empty. Clone copies through the copy constructor.
 */
using System;
using Newtonsoft.Json;
using Norlelia.Common;
using Norlelia.Common.Json;

namespace Norlelia.Core.Process
{

	#region Class: ProcessSchemaStartTimerEvent

	[MetaTypeAttribute("{C735ED92-E545-4699-B3C6-F8F57DD8C529}")]
	[DesignModeClass(DefNamePrefix = "StartTimerEvent", DefCaptionPrefix = "")]
	[DesignModeProperty(Name = "CronExpression", UsageType = DesignModeUsageType.None,
		MetaPropertyName = CronExpressionPropertyName)]
	[DesignModeProperty(Name = "MisfireInstruction", UsageType = DesignModeUsageType.None,
		MetaPropertyName = MisfireInstructionPropertyName)]
	[DesignModeProperty(Name = "ExpressionType", UsageType = DesignModeUsageType.None,
		MetaPropertyName = ExpressionTypePropertyName)]
	[DesignModeProperty(Name = "StartDateTime", UsageType = DesignModeUsageType.None,
		MetaPropertyName = StartDateTimeName)]
	[DesignModeProperty(Name = "EndDateTime", UsageType = DesignModeUsageType.None,
		MetaPropertyName = EndDateTimeName)]
	public class ProcessSchemaStartTimerEvent : ProcessSchemaStartEvent
	{

		#region Constants: Private

		/// <summary>
		/// Keys shared by WriteMetaData and ApplyMetaDataValue; renaming one means values written
		/// under the old key are no longer read back into the property.
		/// </summary>
		private const string CronExpressionPropertyName = "PS1";
		private const string MisfireInstructionPropertyName = "PS2";
		private const string ExpressionTypePropertyName = "PS3";
		private const string StartDateTimeName = "PS4";
		private const string EndDateTimeName = "PS5";

		#endregion

		#region Constructors: Public

		public ProcessSchemaStartTimerEvent() {
			Initialize();
		}

		/// <summary>
		/// Initialize runs after the base copy so the element name ends up as this timer's own,
		/// then the five timer settings are copied across.
		/// </summary>
		public ProcessSchemaStartTimerEvent(ProcessSchemaStartTimerEvent source)
			: base(source) {
			Initialize();
			CronExpression = source.CronExpression;
			MisfireInstruction = source.MisfireInstruction;
			ExpressionType = source.ExpressionType;
			StartDateTime = source.StartDateTime;
			EndDateTime = source.EndDateTime;
		}

		public ProcessSchemaStartTimerEvent(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		/// <summary>
		/// Initialize runs last here, but it only sets the element name, so its position relative
		/// to the assignments does not change the result.
		/// </summary>
		public ProcessSchemaStartTimerEvent(ProcessSchema processSchema, bool isInterrupting, string cronExpression,
			TimerMisfireInstructionType misfireInstruction, StartTimerEventExpresionType expressionType, string startDateTime,
			string endDateTime)
			: base(processSchema) {
			IsInterrupting = isInterrupting;
			CronExpression = cronExpression;
			MisfireInstruction = misfireInstruction;
			ExpressionType = expressionType;
			StartDateTime = startDateTime;
			EndDateTime = endDateTime;
			Initialize();
		}

		#endregion

		#region Properties: Public

		[MetaTypeProperty("{7088E524-D880-4801-BA8D-39D09032CD31}")]
		public string CronExpression {
			get;
			set;
		}

		[MetaTypeProperty("{9039098D-65FB-45B3-AA10-6A68F80FEC08}")]
		public TimerMisfireInstructionType MisfireInstruction {
			get;
			set;
		}

		[MetaTypeProperty("{1A677315-4897-469E-A414-B62700D2067A}")]
		public StartTimerEventExpresionType ExpressionType {
			get;
			set;
		}

		[MetaTypeProperty("{DB3B684A-025A-4FF8-AF9E-68148D086BCC}")]
		public string StartDateTime {
			get;
			set;
		}

		[MetaTypeProperty("{0DE499F8-83CE-4ED3-B344-18C41C920891}")]
		public string EndDateTime {
			get;
			set;
		}

		/// <summary>
		/// Goes through Parse, so a null or empty StartDateTime yields default(DateTime) rather
		/// than an exception.
		/// </summary>
		public DateTime GetStartDateTime {
			get {
				return Parse(StartDateTime);
			}
		}

		public DateTime GetEndDateTime {
			get {
				return Parse(EndDateTime);
			}
		}

		#endregion

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "STE";
		}

		/// <summary>
		/// Inverse of Parse: JsonConvert writes the date as a quoted ISO 8601 string, and the
		/// quotes are trimmed off; default(DateTime) maps to an empty string so an unset date stays
		/// empty.
		/// </summary>
		private string GetStringValue(DateTime dateTime) {
			if (dateTime == default(DateTime)) {
				return string.Empty;
			}
			return JsonConvert.ToString(dateTime).Trim('"');
		}

		private DateTime Parse(string value) {
			if (value.IsNullOrEmpty()) {
				return default(DateTime);
			}
			// Re-wraps the text in quotes so it forms a JSON string literal that deserializes back
			// into a DateTime, undoing the trim in GetStringValue.
			return Json.Deserialize<DateTime>(string.Format("\"{0}\"", value));
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// The base class reads its own keys first, and keys not listed here pass through the
		/// switch untouched. Enums arrive as ints narrowed to byte, matching the byte casts in
		/// WriteMetaData.
		/// </summary>
		protected override void ApplyMetaDataValue(Norlelia.Common.DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case CronExpressionPropertyName:
					CronExpression = reader.GetStringValue();
					break;
				case MisfireInstructionPropertyName:
					MisfireInstruction = (TimerMisfireInstructionType)(byte)reader.GetIntValue();
					break;
				case ExpressionTypePropertyName:
					ExpressionType = (StartTimerEventExpresionType)(byte)reader.GetIntValue();
					break;
				case StartDateTimeName:
					var startDateTime = reader.GetDateTimeValue();
					StartDateTime = GetStringValue(startDateTime);
					break;
				case EndDateTimeName:
					var endDateTime = reader.GetDateTimeValue();
					EndDateTime = GetStringValue(endDateTime);
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(Norlelia.Common.DataWriter writer) {
			const int enumValueSecoundsType = 6;
			const int enumValueBeforeEvent = 0;
			base.WriteMetaData(writer);
			writer.WriteValue(CronExpressionPropertyName, CronExpression, string.Empty);
			// Both enums are written as byte, so only underlying values from 0 to 255 survive the
			// round trip through ApplyMetaDataValue's byte cast.
			writer.WriteValue(MisfireInstructionPropertyName, (byte)MisfireInstruction, enumValueBeforeEvent);
			writer.WriteValue(ExpressionTypePropertyName, (byte)ExpressionType, enumValueSecoundsType);
			// Dates are written as their stored strings, while ApplyMetaDataValue reads them back
			// through GetDateTimeValue and turns them into strings again via GetStringValue.
			writer.WriteValue(StartDateTimeName, StartDateTime, string.Empty);
			writer.WriteValue(EndDateTimeName, EndDateTime, string.Empty);
		}

		/// <summary>
		/// Delegates to the copy constructor, so the new instance gets the base state and all five
		/// timer settings.
		/// </summary>
		public override object Clone() {
			return new ProcessSchemaStartTimerEvent(this);
		}

		#endregion

	}

	#endregion

}
