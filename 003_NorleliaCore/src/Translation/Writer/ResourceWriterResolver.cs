/*
 * Routes each write by its key to the writer of its resource kind and remembers every writer it
 * used, so that one Actualize call reaches each of them once.
 */
using Norlelia.Common;
using System;
using System.Collections.Generic;

namespace Norlelia.Core.Translation.Writer {

	#region Class: ResourceWriterResolver
	/// <summary>
	/// Hands each write to the writer of the resource kind its key names, and actualizes the writers used.
	/// </summary>
	internal class ResourceWriterResolver : IResourceWriter {

		#region Fields: Private

		private readonly IResourceWritersFactory _writersFactory;
		private readonly IResourceKindResolver _resourceKindResolver;
		/// <summary>
		/// Holds each writer once. Because ResourceWritersFactory returns one cached writer per
		/// kind, this list never holds more than one writer per kind.
		/// </summary>
		private readonly List<IResourceWriter> _usedWriters = new List<IResourceWriter>();

		#endregion

		#region Constructors: Public

		public ResourceWriterResolver(IResourceWritersFactory writersFactory,
				IResourceKindResolver resourceKindResolver) {
			ValidateUtilities.CheckArgumentNull(writersFactory, "writersFactory");
			ValidateUtilities.CheckArgumentNull(resourceKindResolver, "resourceKindResolver");
			_writersFactory = writersFactory;
			_resourceKindResolver = resourceKindResolver;
		}

		#endregion

		#region Methods: Public

		public IActionResult WriteLocalizableValue(string key, string value, Guid cultureId) {
			ValidateUtilities.CheckArgumentNullOrEmpty(key, "key");
			ValidateUtilities.CheckArgumentNull(value, "value");
			ValidateUtilities.CheckArgumentEmpty(cultureId, "cultureId");
			ResourceKind resourceKind = _resourceKindResolver.GetResourceKind(key);
			IResourceWriter writer = _writersFactory.GetResourceWriter(resourceKind);
			// The writer is recorded before the write, so it is actualized even when the write
			// returns a failure.
			if (!_usedWriters.Contains(writer)) {
				_usedWriters.Add(writer);
			}
			return writer.WriteLocalizableValue(key, value, cultureId);
		}

		/// <summary>
		/// Actualizes every writer that was written to since the last call.
		/// </summary>
		public void Actualize() {
			foreach (IResourceWriter writer in _usedWriters) {
				writer.Actualize();
			}
			// Cleared only after every writer has finished; a writer that throws leaves the list
			// intact for the next call.
			_usedWriters.Clear();
		}

		#endregion

	}
	#endregion

}
