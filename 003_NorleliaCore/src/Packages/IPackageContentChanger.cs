/*
 * Marks a package as changed by its id, or marks a package's resource checksum as changed for a
 * schema and a culture.
 */
using System;
using Norlelia.Common;
using Norlelia.Core.Factories;
namespace Norlelia.Core.Packages
{
	internal interface IPackageContentChanger
	{
		void SetPackageIsChangedById(Guid packageId);
		void SetPackageResourceChecksumChanged(Guid packageId, Guid schemaId, Guid cultureId);
	}
}
