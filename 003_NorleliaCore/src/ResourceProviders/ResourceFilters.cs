/*
 * Optional conditions that AddSelectFilters turns into AND clauses. Empty builds a new instance on
 * each access, so changing one result does not affect another.
 */
namespace Norlelia.Core.ResourceProviders
{
    #region Imports

    using System;
    using System.Collections.Generic;
    using Norlelia.Common;

    #endregion

    class ResourceFilters
	{

		public static ResourceFilters Empty {
			get { return new ResourceFilters(); }
		}

		public string SchemaName { get; set; }
		public string ResourceName { get; set; }
		public DateTime ModifiedFrom { get; set; }
		public LocalizableResourceType? ResourceType { get; set; }
		public IEnumerable<Guid> SchemaIds { get; set; }
	}
}
