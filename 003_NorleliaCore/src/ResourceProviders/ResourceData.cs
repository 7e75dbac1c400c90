/*
 * Carries one resource row from ReadResources to the caller's delegate.
 */
namespace Norlelia.Core.ResourceProviders
{
    #region Imports

    using System;
    using Norlelia.Common;

    #endregion

    class ResourceData
	{
		/// <summary>
		/// Assigning null stores an empty string, so once the value is set the getter does not
		/// return null.
		/// </summary>
		private string _value;
		public string Value {
			get { return _value; }
			set { _value = value ?? string.Empty; }
		}
		public LocalizableResourceType ResourceType { get; set; }
		/// <summary>
		/// Assigning null stores an empty array, so rows without image data still expose an array.
		/// </summary>
		private byte[] _imageData;
		public byte[] ImageData {
			get { return _imageData; }
			set { _imageData = value ?? new byte[0]; }
		}
		public string PackageName { get; set; }
		public Guid PackageId { get; set; }
		public string SchemaName { get; set; }
		public Guid SchemaId { get; set; }
		public Guid SchemaUId { get; set; }
		public string ResourceName { get; set; }
		public Guid CultureId { get; set; }
		public DateTime ModifiedOn { get; set; }
	}
}
