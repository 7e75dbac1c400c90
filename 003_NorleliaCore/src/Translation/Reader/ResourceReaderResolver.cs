/*
 * Acts as a single reader over several readers. Each call asks the factory for its readers and
 * passes the same date bound and callback to each one in turn, so items from all readers arrive
 * through one callback in the factory's order.
 */
using Norlelia.Common;
using System;
using System.Collections.Generic;

namespace Norlelia.Core.Translation.Reader {

	#region Class: ResourceReaderResolver
	internal class ResourceReaderResolver : IResourceReader {

		#region Fields: Private

		private readonly IResourceReadersFactory _readersFactory;

		#endregion

		#region Constructors: Public

		public ResourceReaderResolver(IResourceReadersFactory readersFactory) {
			ValidateUtilities.CheckArgumentNull(readersFactory, "readersFactory");
			_readersFactory = readersFactory;
		}

		#endregion

		#region Methods: Public

		public void ReadLocalizableValues(DateTime dateFrom, Action<ILocalizableItem> readMethod) {
			IEnumerable<IResourceReader> resourceProviders = _readersFactory.GetResourceReaders();
			foreach (var resourceProvider in resourceProviders) {
				resourceProvider.ReadLocalizableValues(dateFrom, readMethod);
			}
		}

		#endregion

	}
	#endregion

}
