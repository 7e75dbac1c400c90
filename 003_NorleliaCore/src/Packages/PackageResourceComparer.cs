/*
 * Diffs two collections of localizable resource values by matching their Key. Items whose key
 * exists on only one side count as new (source side) or deleted (target side). Items whose key
 * exists on both sides count as changed when their content differs. The source item's resource
 * type decides how content is compared: plain values with ==, and binary data by comparing MD5
 * hashes of both streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Norlelia.Common;
using Norlelia.Common.IO;
using Norlelia.Core.Configuration;

namespace Norlelia.Core.Packages
{
	internal class PackageResourceComparer : IPackageResourceComparer
	{
		#region Properties: Private

		private IHashProvider _hashProvider;

		/// <summary>
		/// Created on first access and then reused for every later stream comparison.
		/// </summary>
		private IHashProvider HashProvider {
			get {
				return _hashProvider ?? (_hashProvider = new HashProvider(IOFactory.Instance.GetDirectoryWrapper()));
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Reads both streams in full and compares the resulting hash strings ignoring case, so two
		/// streams holding equal bytes always match.
		/// </summary>
		private bool CompareStreamsByHash(Stream source, Stream target) {
			string sourceHash = HashProvider.GetMD5HashByByteArray(source.ReadAllBytes());
			string targetHash = HashProvider.GetMD5HashByByteArray(target.ReadAllBytes());
			return StringUtilities.EqualsIgnoreCase(sourceHash, targetHash);
		}

		/// <summary>
		/// Two missing streams count as equal and a single missing stream as different, so hashing
		/// runs only when both streams exist.
		/// </summary>
		private bool CompareStreams(Stream source, Stream target) {
			if (source == null && target == null) {
				return true;
			}
			if (source == null || target == null) {
				return false;
			}
			return CompareStreamsByHash(source, target);
		}

		private bool AreResourceItemsEqual(SysLocalizableValue sourceValue, SysLocalizableValue targetValue) {
			// The type is taken from the source value only, and any type other than these four
			// throws.
			switch (sourceValue.ResourceType) {
				case LocalizableResourceType.Value:
					return sourceValue.Value == targetValue.Value;
				case LocalizableResourceType.Image:
				case LocalizableResourceType.App:
				case LocalizableResourceType.SvgImage:
					return CompareStreams(sourceValue.ImageData, targetValue.ImageData);
				default:
					throw new NotSupportedException();
			}
		}

		#endregion

		#region Methods: Public

		public IEnumerable<SysLocalizableValue> GetNew(IEnumerable<SysLocalizableValue> source,
				IEnumerable<SysLocalizableValue> target) {
			ValidateUtilities.CheckArgumentNull(source, "source");
			ValidateUtilities.CheckArgumentNull(target, "target");
			// The null checks run when this method is called, but the filtering is deferred until
			// the result is enumerated, and it scans the whole target for every source item.
			// Example: source keys A, B and target keys B, C yield A here and C from GetDeleted.
			return source.Where(sourceValue => target.All(targetValue => targetValue.Key != sourceValue.Key));
		}

		public IEnumerable<SysLocalizableValue> GetChanged(IEnumerable<SysLocalizableValue> source,
				IEnumerable<SysLocalizableValue> target) {
			ValidateUtilities.CheckArgumentNull(source, "source");
			ValidateUtilities.CheckArgumentNull(target, "target");
			// If the target holds several items with the same key, the source item is still
			// yielded only once, as soon as any one of them differs.
			return source.Where(sourceValue => target.Any(targetValue => targetValue.Key == sourceValue.Key &&
				!AreResourceItemsEqual(sourceValue, targetValue)));
		}

		public IEnumerable<SysLocalizableValue> GetDeleted(IEnumerable<SysLocalizableValue> source, 
				IEnumerable<SysLocalizableValue> target) {
			ValidateUtilities.CheckArgumentNull(source, "source");
			ValidateUtilities.CheckArgumentNull(target, "target");
			return target.Where(targetValue => source.All(sourceValue => sourceValue.Key != targetValue.Key));
		}

		#endregion
	}
}
