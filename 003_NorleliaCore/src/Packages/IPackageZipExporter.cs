/*
 * Exports packages to a directory path; the caller's filter predicate decides, by returning true
 * or false, which system packages are exported.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core.Configuration;
using Norlelia.Core.Metadata;
using Norlelia.Core.Store;
using File = System.IO.File;
using System.Security.AccessControl;
using Norlelia.Core.OperationLog;
using Norlelia.Core.Factories;
namespace Norlelia.Core.Packages
{
	internal interface IPackageZipExporter
	{
		void Export(string directoryPath, Func<ISystemPackage, bool> packageFilter);
	}
}
