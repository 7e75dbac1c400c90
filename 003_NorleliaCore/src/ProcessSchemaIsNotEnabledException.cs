/*
 * Exception whose message is a localized "process schema disabled" text, formatted with the given
 * process caption.
 */
namespace Norlelia.Core {
	using System;
	using Common;

	[Serializable]
	public class ProcessSchemaIsNotEnabledException : InvalidOperationException
	{
		public ProcessSchemaIsNotEnabledException(string processSchemaCaption) : base(
			string.Format(new LocalizableString("Norlelia.Core",
			"ProcessEngine.Exception.ProcessSchemaDisabled.ProcessName"), processSchemaCaption)) {
		}
	}
}
