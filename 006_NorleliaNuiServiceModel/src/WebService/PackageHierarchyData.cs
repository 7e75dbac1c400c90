/*
 * Holds package identifiers mapped to lists of identifiers, plus a separate ordered list of
 * identifiers.
 */
using System;
using System.Collections.Generic;

namespace Norlelia.Nui.ServiceModel.WebService
{
	using Norlelia.Core;

	public class PackageHierarchyData
	{
		#region Properties: Public

		public Dictionary<Guid, List<Guid>> PackageHierarchy {get;set;}

		public List<Guid> PackageTopologicalOrder {get;set;}

		#endregion
	}

}
