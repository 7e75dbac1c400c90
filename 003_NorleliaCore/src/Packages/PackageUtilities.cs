/*
 * Extension helpers for packages and package storages: a line-based text format for writing and
 * reading package headers, parsing of "Name (version)" identifiers, bulk state assignment over a
 * storage's packages, and clearing of lock and user-modified flags on packages and their contents.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Text.RegularExpressions;
	using System.Linq;
	using System.IO;
	using System.Collections.Generic;
	using Norlelia.Common;

	public static class PackageUtilities
	{


		/// <summary>
		/// Each setter is called only when its flag is true, leaving already-clear flags untouched.
		/// </summary>
		private static void SetDescriptorNotModifiedAndUnlocked(this Descriptor source) {
			if (source.IsModifiedByUser) {
				source.IsModifiedByUser = false;
			}
			if (source.IsLocked) {
				source.IsLocked = false;
			}
		}

		private static void SetDescriptorsNotModifiedAndUnlocked(this IEnumerable<Descriptor> source) {
			foreach (Descriptor item in source) {
				item.SetDescriptorNotModifiedAndUnlocked();
			}
		}

		[Obsolete("7.10.0 | Method is not in use and will be removed in upcoming builds")]
		public static void Save(this Package source, TextWriter writer) {
			// Writes one "Key: value" line per field, using the same keys ReadPackage looks up.
			writer.WriteLine("Package: " + source.Name);
			writer.WriteLine("Version: " + source.Version);
			writer.WriteLine("PackageVersion: " + source.PackageVersion);
			writer.WriteLine("Description: " + source.Description);
			writer.WriteLine("Maintainer: " + source.Maintainer);
			if (!string.IsNullOrWhiteSpace(source.Annotation)) {
				// Each annotation line is trimmed and written with one leading space.
				foreach (var line in source.Annotation.Split(new[] { Environment.NewLine }, StringSplitOptions.None)) {
					writer.WriteLine(" " + line.Trim());
				}
			}
			if (source.DependsOn != null && source.DependsOn.Any()) {
				writer.WriteLine("Depends: " + source.DependsOn.GetVersionNames());
			}
			if (source.Essential) {
				writer.WriteLine("Essential: yes");
			}
		}

		[Obsolete("7.10.0 | Method is not in use and will be removed in upcoming builds")]
		public static Package ReadPackage(this TextReader source) {
			var values = new Dictionary<string, string>();
			for (string line = source.ReadLine(); line != null; line = source.ReadLine()) {
				// Only lines with exactly one colon are kept, so a value containing a colon drops
				// the line; a repeated key makes Dictionary.Add throw.
				var parts = line.Split(new[] { ':' });
				if (parts.Length == 2) {
					values.Add(parts[0].Trim(), parts[1].Trim());
				}
			}
			// Package, Version, Maintainer and Description are required; a missing key throws from
			// the dictionary indexer.
			var package = new Package(values["Package"], new Version(values["Version"]), values["Maintainer"]) {
				Description = values["Description"]
			};
			string depends;
			if (values.TryGetValue("Depends", out depends)) {
				foreach (Package depended in depends.Split(new[] { ',' }).Select(PackageUtilities.BuildFromId)) {
					package.AddDependency(depended);
				}
			}
			string provides;
			if (values.TryGetValue("Provides", out provides)) {
				foreach (Package provided in provides.Split(new[] { ',' }).Select(PackageUtilities.BuildFromId)) {
					package.Provides.Add(provided);
				}
			}
			return package;
		}

		[Obsolete("7.10.0 | Method is not in use and will be removed in upcoming builds")]
		public static string GetVersionNames(this IEnumerable<Package> source) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			return string.Join(", ", source.Select(package => package.GetVersionName()));
		}

		[Obsolete("7.10.0 | Method is not in use and will be removed in upcoming builds")]
		public static Package BuildFromId(string id) {
			if (string.IsNullOrWhiteSpace(id)) {
				throw new ArgumentException("id");
			}
			// The name is the first run of word characters; the optional parenthesised group needs
			// four dot-separated parts, the last two possibly empty. The match is not anchored, so
			// leading spaces are skipped.
			var pattern =		 @"(?<Package>\w+)\s*(?<Version>\(\d+\.\d+\.\d*\.\d*\)){0,1}";
			Match match = Regex.Match(id, pattern);
			if (!match.Success) {
				throw new InvalidDataException();
			}
			var packageName = match.Groups["Package"].Value;
			var version = match.Groups["Version"].Value;
			return new Package(packageName, string.IsNullOrWhiteSpace(version) ? Package.EmptyVersion :
				new Version(version.Trim('(', ')')));
		}

		public static void SetPackagesStateByInstallType(this PackageStorage source, PackageStorageObjectState state,
				SysPackageInstallType installType) {
			if (source == null) {
				throw new ArgumentNullOrEmptyException("source");
			}
			foreach (Package package in source.Packages) {
				// Only packages of the given install type change state; the others keep theirs.
				if (package.InstallType == installType) {
					package.State = state;
				}
			}
		}

		public static void SetPackageStateByCondition(this PackageStorage source, PackageStorageObjectState state,
				Func<Package, bool> getIsPackageCondition) {
			if (source == null) {
				throw new ArgumentNullOrEmptyException("source");
			}
			foreach (Package item in source.Packages) {
				if (getIsPackageCondition(item)) {
					item.State = state;
				}
			}
		}

		public static void SetPackagesNotModifiedAndUnlocked(this PackageStorage source) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			foreach (Package packageItem in source.Packages) {
				packageItem.SetDescriptorNotModifiedAndUnlocked();
				// Clears the flags on the package and on every schema, data item, SQL script and
				// reference assembly it holds.
				packageItem.Schemas.SetDescriptorsNotModifiedAndUnlocked();
				packageItem.PackageData.SetDescriptorsNotModifiedAndUnlocked();
				packageItem.SqlScripts.SetDescriptorsNotModifiedAndUnlocked();
				packageItem.ReferenceAssemblies.SetDescriptorsNotModifiedAndUnlocked();
			}
		}
	}
}
