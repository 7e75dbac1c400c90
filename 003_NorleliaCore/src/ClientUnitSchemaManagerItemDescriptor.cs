/*
 * Adds client-unit metadata to a schema manager item descriptor: body hash, schema type, CSS flag,
 * localizable strings hash, and collections of messages and dependencies. ReadMetaData and
 * WriteMetaData handle these values after the base descriptor's own metadata. Reading loops over
 * named properties until the reader reports no current name. Writing passes each scalar with a
 * default value and writes a collection only when it holds items.
 */
namespace Norlelia.Core
{
	using Norlelia.Common;

	public class ClientUnitSchemaManagerItemDescriptor : SchemaManagerItemDescriptor
	{

		#region Constants: Private
		
		private const string BodyHashPropertyName = "BodyHash";

		private const string SchemaTypePropertyName = "SchemaType";

		private const string HasCssPropertyName = "HasCss";

		private const string MessagesPropertyName = "Messages";

		private const string DependenciesPropertyName = "Dependencies";
		
		private const string LocalizableStringsHashPropertyName = "LocalizableStringsHash";

		#endregion

		#region Fields: Private

		private ClientUnitSchemaMessageCollection _messages;

		private ClientUnitSchemaDependencyCollection _dependencies;

		#endregion

		#region Properties: Public

		public string BodyHash {
			get;
			internal set;
		}

		public ClientUnitSchemaType SchemaType {
			get;
			internal set;
		}

		public bool HasCss {
			get;
			internal set;
		}

		/// <summary>
		/// The getter creates an empty collection on first use, so ReadMetaData and callers can
		/// call Add without a null check. If the internal setter assigns null, the next get
		/// replaces it with a new empty collection.
		/// </summary>
		public ClientUnitSchemaMessageCollection Messages {
			get {
				return _messages ?? (_messages = new ClientUnitSchemaMessageCollection());
			}
			internal set {
				_messages = value;
			}
		}

		public ClientUnitSchemaDependencyCollection Dependencies {
			get {
				return (_dependencies ?? (_dependencies = new ClientUnitSchemaDependencyCollection()));
			}
			internal set {
				_dependencies = value;
			}
		}
		
		public string LocalizableStringsHash {
			get;
			internal set;
		}

		#endregion

		#region Methods: Public

		public override void ReadMetaData(DataReader reader) {
			base.ReadMetaData(reader);
			// This first Read moves past the base metadata to this class's first property. Each
			// loop pass ends with another Read, and a null or empty CurrentName ends the loop.
			// Names not matched by the switch are skipped by that closing Read.
			reader.Read();
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				switch (reader.CurrentName) {
					case BodyHashPropertyName:
						BodyHash = reader.GetStringValue();
						break;
					case SchemaTypePropertyName:
						SchemaType = reader.GetEnumValue<ClientUnitSchemaType>();
						break;
					case HasCssPropertyName:
						HasCss = reader.GetBoolValue();
						break;
					case MessagesPropertyName:
						// ReadInto enters the collection. Each item is entered with ReadInto and
						// left with ReadOut before it is added, and the last ReadOut leaves the
						// collection. This nesting mirrors the
						// WriteStartCollection/WriteStartObject pairs written by WriteMetaData.
						reader.ReadInto();
						while (reader.ReadNextCollectionItem()) {
							reader.ReadInto();
							var message = new ClientUnitSchemaMessage();
							message.ReadMetaData(reader);
							reader.ReadOut();
							Messages.Add(message);
						}
						reader.ReadOut();
						break;
					case DependenciesPropertyName:
						reader.ReadInto();
						while (reader.ReadNextCollectionItem()) {
							reader.ReadInto();
							var dependency = new ClientUnitSchemaDependency();
							dependency.ReadMetaData(reader);
							reader.ReadOut();
							Dependencies.Add(dependency);
						}
						reader.ReadOut();
						break;
					case LocalizableStringsHashPropertyName:
						LocalizableStringsHash = reader.GetStringValue();
						break;
				}
				reader.Read();
			}
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(BodyHashPropertyName, BodyHash, string.Empty);
			writer.WriteValue(SchemaTypePropertyName, SchemaType, ClientUnitSchemaType.None);
			writer.WriteValue(HasCssPropertyName, HasCss, false);
			// An empty collection is not written at all, so on reading, the lazy getter simply
			// yields an empty collection for it.
			if (Messages.IsNotEmpty()) {
				writer.WriteStartCollection(MessagesPropertyName);
				foreach (ClientUnitSchemaMessage message in Messages) {
					writer.WriteStartObject();
					message.WriteMetaData(writer);
					writer.WriteFinishObject();
				}
				writer.WriteFinishCollection();
			}
			if (Dependencies.IsNotEmpty()) {
				writer.WriteStartCollection(DependenciesPropertyName);
				foreach (ClientUnitSchemaDependency dependency in Dependencies) {
					writer.WriteStartObject();
					dependency.WriteMetaData(writer);
					writer.WriteFinishObject();
				}
				writer.WriteFinishCollection();
			}
			writer.WriteValue(LocalizableStringsHashPropertyName, LocalizableStringsHash, string.Empty);
		}

		#endregion

	}
}
