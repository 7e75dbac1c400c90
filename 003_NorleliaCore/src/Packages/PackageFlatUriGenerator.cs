/*
 * Builds the repository addresses of a package by appending escaped path segments to the
 * repository address: the package root, its BranchesName folder, and one version inside that
 * folder.
 */
namespace Norlelia.Core.Packages
{
	using System;

	#region Class: PackageFlatUriGenerator

	/// <summary>
	/// Repository addresses of packages kept side by side: &lt;repository&gt;/&lt;package&gt;/branches/&lt;version&gt;.
	/// </summary>
	internal class PackageFlatUriGenerator : BasePackageUriGenerator
	{

		#region Methods: Private

		private static Uri Append(Uri uri, params string[] segments) {
			string result = uri.ToString().TrimEnd('/');
			foreach (string segment in segments) {
				result += "/" + Uri.EscapeDataString(segment.Trim('/'));
			}
			return new Uri(result);
		}

		#endregion

		#region Methods: Public

		public override Uri GetPackageUri(Uri repositoryUri, string packageName, string version) {
			return Append(repositoryUri, packageName, BranchesName, version);
		}

		public override Uri GetPackageRootUri(Uri repositoryUri, string packageName) {
			return Append(repositoryUri, packageName);
		}

		public override Uri GetPackageBranchesUri(Uri repositoryUri, string packageName) {
			return Append(repositoryUri, packageName, BranchesName);
		}

		#endregion

	}

	#endregion
}
