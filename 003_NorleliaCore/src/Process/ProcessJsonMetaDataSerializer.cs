namespace Norlelia.Core.Process
{
	#region Using Directives

	using System.IO;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessJsonMetaDataSerializer

	/// <summary>
	/// Serializes and deserializes schema metadata as JSON through the process data writer and
	/// reader, so drawing values (colors, points, sizes) of process based schemas round-trip.
	/// </summary>
	public class ProcessJsonMetaDataSerializer : MetaDataSerializer
	{

		#region Constructors: Public

		public ProcessJsonMetaDataSerializer(UserConnection userConnection, JsonDataWriterSettings settings)
			: base(userConnection, settings) {
		}

		#endregion

		#region Properties: Private

		private JsonDataWriterSettings JsonSettings {
			get {
				return (JsonDataWriterSettings)Settings;
			}
		}

		#endregion

		#region Methods: Protected

		protected override DataWriter GetDataWriter(TextWriter textWriter) {
			return new ProcessJsonDataWriter(JsonSettings, textWriter);
		}

		protected override DataWriter GetDataWriter(Stream stream) {
			return new ProcessJsonDataWriter(JsonSettings, new StreamWriter(stream, JsonSettings.Encoding));
		}

		protected override DataReader GetDataReader(TextReader textReader) {
			return new ProcessJsonDataReader(textReader.ReadToEnd());
		}

		protected override DataReader GetDataReader(Stream stream) {
			return GetDataReader(new StreamReader(stream));
		}

		#endregion

	}

	#endregion

}
