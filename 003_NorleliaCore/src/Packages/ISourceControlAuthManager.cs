/*
 * Manages source-control repositories and their credentials. It exposes the auth descriptors,
 * URIs, repository descriptors, whether authentication is used, and the auth path. It maps between
 * URIs, auth data and repository ids, and updates a repository's login and password. It also
 * saves, deletes and finds repositories, and tells whether a repository is in use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core.Factories;
using File = System.IO.File;
using Norlelia.Core.Packages;
namespace Norlelia.Core.Packages
{
	internal interface ISourceControlAuthManager
	{
		IEnumerable<SourceControlAuthDescriptor> SourceControlAuthDescriptors { get; }
		IEnumerable<Uri> Uris { get; }
		IEnumerable<SourceControlDescriptor> SourceControlDescriptors { get; }
		bool UseSourceControlAuthentication { get; }
		string SourceControlAuthPath { get; }
		SourceControlAuthDescriptor GetAuthDataByUri(Uri sourceUri);
		Guid GetIdByUri(Uri sourceUri);
		Uri GetUriById(Guid descriptorId, string packageName = null);
		void UpdateAuthData(Guid repositoryId, string login, string password);
		Guid SaveRepository(SourceControlDescriptor sourceControlDescriptor);
		void DeleteRepository(Guid repositoryId);
		bool GetIsRepositoryInUse(Guid repositoryId);
		SourceControlDescriptor FindSourceControlDescriptor(Guid repositoryId);
	}
}
