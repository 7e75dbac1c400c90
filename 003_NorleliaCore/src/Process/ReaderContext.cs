/*
 * Holds the state for reading one JSON container: the container, its token enumerator, whether the
 * type name has been read, and the class descriptor.
 */
namespace Norlelia.Core.Process
{
	using Newtonsoft.Json.Linq;
	using System.Collections.Generic;

	internal struct ReaderContext
	{
		public JContainer Container;
		public IEnumerator<JToken> Enumerator;
		public bool IsTypeNameRead;
		public DesignModeClassDescriptor Descriptor;
	}
}
