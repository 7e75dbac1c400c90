/*
 * Report payload carried as a JSON stream. FromStream reads the whole stream content and
 * deserializes it. ToStream serializes this instance to UTF-8 bytes in a new MemoryStream.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using Norlelia.Common.Json;
	using Norlelia.Common;

	public class ReportMessage
	{
		#region Properties

		public string Body { get; set; }

		public Dictionary<string, string> LocalizableValues { get; set; }

		public Guid PackageUId { get; set; }
		#endregion

		#region Methods: Public

		public static ReportMessage FromStream(Stream stream) {
			string value = StreamUtilities.GetStreamContent(stream);
			return Json.Deserialize<ReportMessage>(value);
		}

		/// <summary>
		/// The returned stream starts at position zero, and the caller owns it and disposes it.
		/// </summary>
		public MemoryStream ToStream() {
			return new MemoryStream(Encoding.UTF8.GetBytes(Json.Serialize(this)));
		}
		#endregion
	}
}
