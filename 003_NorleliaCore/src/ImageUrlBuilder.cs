namespace Norlelia.Core
{
	using System;
	using System.Web;

	#region Class: ImageUrlBuilder

	/// <summary>
	/// Builds the addresses under which the resource handler (norlelia.axd) serves images.
	/// </summary>
	public static class ImageUrlBuilder
	{

		#region Constants: Private

		private const string ResourceHandlerUrl = "./norlelia.axd";

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the address of an image that a schema keeps as its resource.
		/// </summary>
		/// <param name="schemaManagerName">Name of the schema manager.</param>
		/// <param name="schemaUId">Unique identifier of the schema.</param>
		/// <param name="resourceName">Name of the image resource of the schema.</param>
		public static string GetImageUrl(string schemaManagerName, Guid schemaUId, string resourceName) {
			return string.Format("{0}?s=shm&rm={1}&sid={2}&r={3}", ResourceHandlerUrl,
				HttpUtility.UrlEncode(schemaManagerName), schemaUId, HttpUtility.UrlEncode(resourceName));
		}

		/// <summary>
		/// Returns the address of an image of a resource manager.
		/// </summary>
		/// <param name="resourceManagerName">Name of the resource manager (image list).</param>
		/// <param name="resourceItemName">Name of the image.</param>
		/// <param name="source">Source the handler reads the image from ("res" for resource managers).</param>
		public static string GetImageUrl(string resourceManagerName, string resourceItemName, string source) {
			return string.Format("{0}?s={1}&rm={2}&r={3}", ResourceHandlerUrl, source,
				HttpUtility.UrlEncode(resourceManagerName), HttpUtility.UrlEncode(resourceItemName));
		}

		#endregion

	}

	#endregion
}
