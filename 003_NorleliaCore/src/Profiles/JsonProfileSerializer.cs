namespace Norlelia.Core.Profiles
{
	using System.IO;
	using Norlelia.Common;

	/// <summary>
	/// Представляет сериализатор профиля.
	/// </summary>
	public class JsonProfileSerializer
	{
		/// <summary>
		/// Хранилище настроек профиля.
		/// </summary>
		private readonly JsonDataWriterSettings _settings;

		/// <summary>
		/// Создает экземпляр класса <see cref="JsonProfileSerializer"/>.
		/// </summary>
		/// <param name="settings">Настройки.</param>
		public JsonProfileSerializer(JsonDataWriterSettings settings) {
			_settings = settings;
		}

		/// <summary>
		/// Сериализовать профиль.
		/// </summary>
		/// <param name="profileObject">Профиль.</param>
		/// <returns>Сериализованный профиль в потоке.</returns>
		public virtual Stream Serialize(IProfileSerializable profileObject) {
			// The stream is not disposed here; the caller owns it and must dispose it.
			MemoryStream memoryStream = new MemoryStream();
			using (JsonDataWriter writer = new JsonDataWriter(_settings, memoryStream)) {
				// Everything is wrapped in a root object named ProfileData; Deserialize checks
				// this name before reading.
				writer.WriteStartObject("ProfileData");
				profileObject.WriteProfileData(writer);
				writer.WriteFinishObject();
			}
			// The stream is rewound so a consumer can read it from the start without seeking.
			memoryStream.Seek(0, SeekOrigin.Begin);
			return memoryStream;
		}

		/// <summary>
		/// Десериализовать профиль.
		/// </summary>
		/// <param name="profileObject">Профиль.</param>
		/// <param name="jsonStream">Сериализованный профиль в потоке.</param>
		public virtual void Deserialize(IProfileSerializable profileObject, Stream jsonStream) {
			// Rewinding makes it safe to pass a stream whose position is already at its end.
			jsonStream.Seek(0, SeekOrigin.Begin);
			using (JsonDataReader reader = new JsonDataReader(jsonStream)) {
				string currentName = reader.Read();
				// Data without the ProfileData root is ignored silently, so the target profile
				// keeps its current state.
				if (string.CompareOrdinal("ProfileData", currentName) != 0) {
					return;
				}
				reader.ReadInto();
				profileObject.ReadProfileData(reader);
				reader.ReadOut();
			}
		}
	}
}
