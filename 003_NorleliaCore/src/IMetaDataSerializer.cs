/*
 * Disposable serializer contract. It writes one schema or a sequence of schemas to a text writer
 * or a stream, and reads schema manager items back from a text reader or a stream.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using Norlelia.Common;

	#region Interface: IMetaDataSerializer

	public interface IMetaDataSerializer : IDisposable {

		#region Methods: Public

		void Serialize(MetaSchema schema, TextWriter textWriter);

		void Serialize(MetaSchema schema, Stream stream);

		void Serialize(IEnumerable<MetaSchema> schemaList, TextWriter textWriter);

		void Serialize(IEnumerable<MetaSchema> schemaList, Stream stream);

		IEnumerable<ISchemaManagerItem> Deserialize(TextReader input);

		IEnumerable<ISchemaManagerItem> Deserialize(Stream input);

		#endregion
	}

	#endregion
}
