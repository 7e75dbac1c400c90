namespace Norlelia.Tests.WebResources
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Web;
	using System.Xml.Linq;
	using Norlelia.UI.WebControls.ResourceHandlers;
	using Xunit;

	/// <summary>
	/// The handler factory that WebApp/Web.config maps to norlelia.axd, created from that mapping as the host
	/// creates it, asked for handlers of requests built in-process.
	/// </summary>
	public class ResourceHandlerFactoryTests
	{
		private static IHttpHandlerFactory CreateMappedFactory([CallerFilePath] string sourcePath = null) {
			string webConfig = Path.Combine(Path.GetDirectoryName(sourcePath), "..", "..", "..", "WebApp", "Web.config");
			string typeName = XDocument.Load(webConfig).Descendants("add")
				.Single(add => (string)add.Attribute("path") == "norlelia.axd").Attribute("type").Value;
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
			Assert.Same(userLevel, GetHandler(factory, "s=DB"));
			Assert.Same(userLevel, GetHandler(factory, "s=shm&sm=PageSchemaManager&sn=Page1&r=Image1"));
			IHttpHandler appLevel = GetHandler(factory, "s=nui-core&r=all.js");
			Assert.IsType<AppLevelResourceHandler>(appLevel);
			Assert.Same(appLevel, GetHandler(factory, string.Empty));
			Assert.Same(appLevel, GetHandler(factory, "s=dbx&sm="));
		}
	}
}
