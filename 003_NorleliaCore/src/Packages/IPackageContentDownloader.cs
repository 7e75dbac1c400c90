/*
 * Downloads package content to a path: either all assemblies or all sources, each returned as a
 * sequence of strings, or one named source written from given content. It exposes
 * BeforeItemDownload and ItemDownloaded events.
 */
using Norlelia.Common;
using System.Collections.Generic;
using Norlelia.Core.Metadata;
using System;
namespace Norlelia.Core.Packages
{
	internal interface IPackageContentDownloader
	{
		event EventHandler<ItemDownloadedEventArgs> ItemDownloaded;
		event EventHandler<BeforeItemDownloadEventArgs> BeforeItemDownload;
		IEnumerable<string> DownloadAssemblies(Package package, string downloadPath);
		IEnumerable<string> DownloadSources(Package package, string downloadPath);
		string DownloadSource(Package package, string downloadPath, string sourceName, string sourceContent);
	}
}
