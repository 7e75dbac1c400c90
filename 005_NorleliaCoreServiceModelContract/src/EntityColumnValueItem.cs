namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Runtime.Serialization;

	/// <summary>
	/// Name/value pair for one entity column, with an optional reference schema for lookups and an
	/// optional stream. IsStreamValue and StreamValue are not data members, so they are not carried
	/// by data contract serialization.
	/// </summary>
	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	[DebuggerDisplay("Name={Name};Value={Value}")]
	public class EntityColumnValueItem
	{
		#region Properties

		private bool _isStreamValue;

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string Value { get; set; }

		[DataMember]
		public Guid ReferenceSchemaUId { get; set; }

		[DataMember]
		public string ReferenceSchemaName { get; set; }

		public bool IsStreamValue {
			get {
				return _isStreamValue;
			}
			set {
				_isStreamValue = value;
			}
		}
		public Stream StreamValue { get; set; }
		#endregion
	}
}
