namespace Norlelia.Common
{
	using System.IO;
	using System.Resources;

	#region Class: ResourceBuilder

	/// <summary>
	/// Writes the resources of a <see cref="ResourcePackage"/> as binary resources, which a
	/// <see cref="ResourceSet"/> reads back.
	/// </summary>
	public class ResourceBuilder
	{

		#region Methods: Private

		private static void AddItem(ResourceWriter writer, ResourceItem item) {
			if (item.ImageValue != null) {
				writer.AddResource(item.ActualName, item.ImageValue.ToByteArray());
			} else if (item.FileValue != null) {
				writer.AddResource(item.ActualName, item.FileValue);
			} else {
				writer.AddResource(item.ActualName, item.StringValue);
			}
		}

		private static void AddGroup(ResourceWriter writer, ResourceGroup group) {
			foreach (ResourceItem item in group.Items) {
				AddItem(writer, item);
			}
			foreach (ResourceGroup childGroup in group.Groups) {
				AddGroup(writer, childGroup);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Writes every resource of <paramref name="resourcePackage"/> to <paramref name="stream"/> under
		/// its full name (group names and item name joined by "."): images and files as bytes, the others
		/// as strings. The stream stays open.
		/// </summary>
		public void BuildResources(ResourcePackage resourcePackage, Stream stream) {
			ValidateUtilities.CheckArgumentNull(resourcePackage, nameof(resourcePackage));
			ValidateUtilities.CheckArgumentNull(stream, nameof(stream));
			// The writer is not disposed: disposing it would close the caller's stream.
			var writer = new ResourceWriter(stream);
			AddGroup(writer, resourcePackage.RootGroup);
			writer.Generate();
		}

		#endregion

	}

	#endregion

}
