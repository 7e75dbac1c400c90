/*
 * Builds a package holding a string item and a byte-array item into a stream and reads it back
 * with the standard ResourceSet. ResourceSet returns null for a name that is not in the set.
 */
namespace Norlelia.Tests.Common
{
	using System.IO;
	using System.Resources;
	using Norlelia.Common;
	using Xunit;

	public class ResourceBuilderTests
	{
		[Fact]
		public void BuiltResourcesAreReadByResourceSet() {
			var package = new ResourcePackage("en-US");
			package.RootGroup.Items.Add(new ResourceItem { Name = "Caption", StringValue = "Accounts",
				ParentGroup = package.RootGroup });
			package.RootGroup.Items.Add(new ResourceItem { Name = "Data", FileValue = new byte[] { 1, 2 },
				ParentGroup = package.RootGroup });
			using (var stream = new MemoryStream()) {
				new ResourceBuilder().BuildResources(package, stream);
				// The stream is rewound after writing so ResourceSet reads the resources from
				// their start.
				stream.Position = 0;
				var resourceSet = new ResourceSet(stream);
				Assert.Equal("Accounts", resourceSet.GetString("Caption"));
				Assert.Equal(new byte[] { 1, 2 }, (byte[])resourceSet.GetObject("Data"));
				Assert.Null(resourceSet.GetString("Missing"));
			}
		}
	}
}
