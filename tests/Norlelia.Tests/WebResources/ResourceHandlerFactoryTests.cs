/*
 * Checks, in-process and without a running server, how the norlelia.axd handler factory picks
 * handlers and what the resource-string script contains. The factory is built from the type that
 * WebApp/Web.config maps to norlelia.axd, so a change to that mapping is tested too. The
 * string-list test points the shared resource storage at a temporary directory and must restore it
 * afterwards.
 */
namespace Norlelia.Tests.WebResources
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Resources;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Web;
	using System.Xml.Linq;
	using Norlelia.Common;
	using Norlelia.UI.WebControls.ResourceHandlers;
	using Xunit;

	/// <summary>
	/// The handler factory that WebApp/Web.config maps to norlelia.axd, created from that mapping as the host
	/// creates it, asked for handlers of requests built in-process; and the script that s=nui-resources serves.
	/// </summary>
	public class ResourceHandlerFactoryTests
	{
		/// <summary>
		/// CallerFilePath fills in this source file's compile-time path, and three levels up from
		/// its folder is the folder that holds WebApp.
		/// </summary>
		private static IHttpHandlerFactory CreateMappedFactory([CallerFilePath] string sourcePath = null) {
			string webConfig = Path.Combine(Path.GetDirectoryName(sourcePath), "..", "..", "..", "WebApp", "Web.config");
			string typeName = XDocument.Load(webConfig).Descendants("add")
				.Single(add => (string)add.Attribute("path") == "norlelia.axd").Attribute("type").Value;
			// Passing true also allows a non-public parameterless constructor; GetType with true
			// throws if the mapped type cannot be loaded.
			return (IHttpHandlerFactory)Activator.CreateInstance(Type.GetType(typeName, true), true);
		}

		private static IHttpHandler GetHandler(IHttpHandlerFactory factory, string query) {
			var context = new HttpContext(new HttpRequest("norlelia.axd", "http://127.0.0.1/norlelia.axd", query),
				new HttpResponse(TextWriter.Null));
			return factory.GetHandler(context, "GET", "/norlelia.axd", null);
		}

		[Fact]
		public void UserLevelOnlyForSourceModelOrDbSource() {
			IHttpHandlerFactory factory = CreateMappedFactory();
			IHttpHandler userLevel = GetHandler(factory, "s=db&sn=SysImage");
			Assert.IsType<UserLevelResourceHandler>(userLevel);
			// The same instance comes back for "DB" as for "db", so the source match ignores case
			// and the factory reuses one handler per level.
			Assert.Same(userLevel, GetHandler(factory, "s=DB"));
			Assert.Same(userLevel, GetHandler(factory, "s=shm&sm=PageSchemaManager&sn=Page1&r=Image1"));
			IHttpHandler appLevel = GetHandler(factory, "s=nui-core&r=all.js");
			Assert.IsType<AppLevelResourceHandler>(appLevel);
			// An empty query and an unrecognised source such as dbx both fall back to the
			// application-level handler.
			Assert.Same(appLevel, GetHandler(factory, string.Empty));
			Assert.Same(appLevel, GetHandler(factory, "s=dbx&sm="));
		}

		[Fact]
		public void ResourceStringListDefinesEachParentOfADeepGroup() {
			string directory = Path.Combine(Path.GetTempPath(), "norlelia-res-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(directory);
			using (var writer = new ResourceWriter(Path.Combine(directory, "TestStrings.en-US.resources"))) {
				writer.AddResource("A.B.C.Title", "Deep");
			}
			string previousDirectory = GeneralResourceStorage.ResourceDirectory;
			try {
				GeneralResourceStorage.ResourceDirectory = directory;
				byte[] script = new CoreResourceStringList("TestStrings", GeneralResourceStorage.DefCulture).Fetch();
				// For the key A.B.C.Title, the parent A.B must be defined before A.B.C can be
				// assigned.
				Assert.Contains("Norlelia.Resources.A.B = Norlelia.Resources.A.B|| {};", Encoding.UTF8.GetString(script));
			} finally {
				// Undoes the test's changes to the shared storage so later tests see the previous
				// directory.
				GeneralResourceStorage.RemoveManager("TestStrings");
				GeneralResourceStorage.ResourceDirectory = previousDirectory;
			}
		}
	}
}
