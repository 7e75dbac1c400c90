namespace Norlelia.Core.Metadata
{
	using System;
	using Norlelia.Core.DesignMode;

	/// <summary>
	/// A content item (source code, script, style) of a schema, stored apart from its metadata.
	/// </summary>
	internal class SchemaContentConfig
	{
		#region Properties: Public

		public Guid SchemaId { get; set; }

		public string Content { get; set; }

		public SchemaContentType ContentType { get; set; }

		#endregion
	}
}
