/*
 * Exception whose message is a localized "process schema not published" text, formatted with the
 * given process caption.
 */
namespace Norlelia.Core {
	using System;
	using Common;

	[Serializable]
	public class ProcessSchemaIsNotPublishedException : InvalidOperationException {

		public ProcessSchemaIsNotPublishedException(string processSchemaCaption) : base(
			string.Format(new LocalizableString("Norlelia.Core",
			"ProcessEngine.Exception.ProcessSchemaNotPublished.ProcessName"), processSchemaCaption)) {
		}

	}
}
