/*
 * Maps a package UId within a workspace to its Id.
 */
using System;
using Norlelia.Common;
using Norlelia.Core.Factories;
using Norlelia.Core.Store;
namespace Norlelia.Core.Packages
{
	internal interface IPackageIdentifierMapper
	{
		Guid GetIdByUId(Guid uid, Guid workspaceId);
	}
}
