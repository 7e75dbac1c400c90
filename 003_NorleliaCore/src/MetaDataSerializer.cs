namespace Norlelia.Core
{

	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.IO;
	using Norlelia.Common;

	#endregion

	/// <summary>
	/// Экземпляры класса предназначены для сериализации и десериализации метаданных. 
	/// </summary>
	public abstract class MetaDataSerializer : IMetaDataSerializer, IDisposable
	{
		
		#region Fields: Private

		private readonly UserConnection _userConnection;
		private readonly DataWriterSettings _settings;

		#endregion

		#region Constructors: Protected

		protected MetaDataSerializer(UserConnection userConnection, DataWriterSettings settings) {
			_userConnection = userConnection;
			_settings = settings;
		}

		#endregion

		#region Properties: Protected

		protected UserConnection UserConnection {
			get {
				return _userConnection;
			}
		}

		protected DataWriterSettings Settings {
			get {
				return _settings;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Runs as an iterator, so getReader is not called until enumeration starts, and the reader
		/// is disposed only when enumeration finishes or the enumerator is disposed. Items come out
		/// one by one as the stream is read.
		/// </summary>
		private IEnumerable<ISchemaManagerItem> Deserialize(Func<DataReader> getReader) {
			using (DataReader reader = getReader()) {
				string result = reader.Read();
				// When the root name is not "MetaData" a null element is yielded, so callers must
				// allow for null items.
				if (!"MetaData".Equals(result, StringComparison.Ordinal)) {
					yield return null;
				}
				result = reader.ReadInto();
				while (!string.IsNullOrEmpty(result)) {
					if (string.Equals(reader.CurrentName, "Schema")) {
						result = reader.ReadInto();
						while (!string.IsNullOrEmpty(result)) {
							if (string.Equals(reader.CurrentName, "ManagerName")) {
								string managerName = reader.GetStringValue();
								// The manager named in the stream creates an empty schema, and
								// ReadMetaData then fills it. Name and UId are copied back
								// afterwards because the schema is created with an empty name.
								ISchemaManagerItem item =
									UserConnection.GetSchemaManager(managerName)
										.CreateSchema(string.Empty, null, UserConnection, true);
								var schema = (MetaSchema)item.Instance;
								// Moves past the ManagerName value so that ReadMetaData starts at
								// the schema content.
								reader.Read();
								schema.ReadMetaData(reader);
								item.Name = schema.Name;
								item.UId = schema.UId;
								yield return item;
							} else {
								result = reader.Read();
							}
						}
						// Leaves the current Schema object, then reads on to the next sibling.
						reader.ReadOut();
						result = reader.Read();
					} else {
						result = reader.Read();
					}
				}
			}
		}

		/// <summary>
		/// Writes one "MetaData" root with one "Schema" object per item. An empty list gives a root
		/// with no children. The list is enumerated once, while the writer is open.
		/// </summary>
		private void Serialize(IEnumerable<MetaSchema> schemaList, Func<DataWriter> getWriter) {
			using (DataWriter writer = getWriter()) {
				writer.WriteStartObject("MetaData");
				foreach (MetaSchema metaDataItem in schemaList) {
					writer.WriteStartObject("Schema");
					// ManagerName must come before the schema content, because Deserialize needs
					// it to pick the manager before it can read the rest.
					writer.WriteValue("ManagerName", metaDataItem.Manager.Name, string.Empty);
					metaDataItem.WriteMetaData(writer);
					writer.WriteFinishObject();
				}
				writer.WriteFinishObject();
			}
		}

		#endregion

		#region Methods: Protected
		
		protected abstract DataWriter GetDataWriter(TextWriter textWriter);

		protected abstract DataWriter GetDataWriter(Stream stream);

		protected abstract DataReader GetDataReader(TextReader textReader);

		protected abstract DataReader GetDataReader(Stream stream);

		/// <summary>
		/// Empty hook for derived serializers that own resources.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Сериализует одну схему в поток <see cref="T:System.IO.TextWriter"/>.
		/// </summary>
		/// <exception cref="System.Exception">В случае ошибки сериализации.</exception>
		/// <param name="schema">Сериализуемая схема.</param>
		/// <param name="textWriter">Поток для записи.</param>
		public void Serialize(MetaSchema schema, TextWriter textWriter) {
			Serialize(new[] { schema }, textWriter);
		}

		/// <summary>
		/// Сериализует одну схему в поток <see cref="T:System.IO.Stream"/>.
		/// </summary>
		/// <exception cref="System.Exception">В случае ошибки сериализации.</exception>
		/// <param name="schema">Сериализуемая схема.</param>
		/// <param name="stream">Поток для записи.</param>
		public void Serialize(MetaSchema schema, Stream stream) {
			Serialize(new[] { schema }, stream);
		}

		/// <summary>
		/// Сериализует список схем в поток <see cref="T:System.IO.TextWriter"/>.
		/// </summary>
		/// <exception cref="System.Exception">В случае ошибки сериализации.</exception>
		/// <param name="schemaList">Список сериализуемых схем.</param>
		/// <param name="textWriter">Поток для записи.</param>
		public void Serialize(IEnumerable<MetaSchema> schemaList, TextWriter textWriter) {
			Serialize(schemaList, () => GetDataWriter(textWriter));
		}

		/// <summary>
		/// Сериализует список схем в поток <see cref="T:System.IO.Stream"/>.
		/// </summary>
		/// <exception cref="System.Exception">В случае ошибки сериализации.</exception>
		/// <param name="schemaList">Список сериализуемых схем.</param>
		/// <param name="stream">Поток для записи.</param>
		public void Serialize(IEnumerable<MetaSchema> schemaList, Stream stream) {
			Serialize(schemaList, () => GetDataWriter(stream));
		}

		/// <summary>
		/// Десериализует элемент с данными из потока <see cref="T:System.IO.TextReader"/>.
		/// </summary>
		/// <exception cref="System.Exception">В случае ошибки десериализации.</exception>
		/// <param name="input">Поток для чтения.</param>
		/// <returns>Десериализованный элемент.</returns>
		public IEnumerable<ISchemaManagerItem> Deserialize(TextReader input) {
			// The result is lazy, so input must stay open and readable until the sequence has been
			// enumerated.
			return Deserialize(() => GetDataReader(input));
		}

		/// <summary>
		/// Десериализует элемент с данными из потока <see cref="T:System.IO.Stream"/>.
		/// </summary>
		/// <exception cref="System.Exception">В случае ошибки десериализации.</exception>
		/// <param name="input">Поток для чтения.</param>
		/// <returns>Десериализованный элемент.</returns>
		public IEnumerable<ISchemaManagerItem> Deserialize(Stream input) {
			// The result is lazy, so the stream must not be closed or moved before the sequence is
			// enumerated.
			return Deserialize(() => GetDataReader(input));
		}

		/// <see cref="IDisposable.Dispose"/>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

	}

}
