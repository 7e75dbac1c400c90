namespace Norlelia.Tests.Nui
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Xml.Linq;
	using Norlelia.Common;
	using Norlelia.Core.Entities;
	using Norlelia.Nui.ServiceModel.DataContract;
	using ServiceStack.ServiceHost;
	using Xunit;
	using DataValueType = Norlelia.Nui.ServiceModel.DataContract.DataValueType;
	using FilterType = Norlelia.Nui.ServiceModel.DataContract.FilterType;

	/// <summary>
	/// The services' path that WebApp/Web.config maps to the ServiceStack handler, in-process behind the login (the
	/// system user connection in the session).
	/// </summary>
	public class ServiceRouteTests
	{
		private static string GetConfigPath([CallerFilePath] string sourcePath = null) {
			return Path.Combine(Path.GetDirectoryName(sourcePath), "..", "..", "..", "WebApp", "Web.config");
		}

		[Fact]
		public void SelectQueryPostedToTheMappedPathReturnsTheRowsOfItsFilter() {
			// ServiceStack.Text reads the configuration when it first starts; outside a web host, Mono's System.Web
			// gives it that only while no request is current.
			System.Web.HttpContext.Current = null;
			ServiceStack.Text.JsonSerializer.SerializeToString(1);
			string mappedPath = XDocument.Load(GetConfigPath()).Descendants("httpHandlers").Elements("add")
				.Single(handler => Type.GetType((string)handler.Attribute("type")) == typeof(ServiceStackHttpHandler))
				.Attribute("path").Value;
			DataServiceTests.WithContacts(tag => {
				SelectQuery query = DataServiceTests.CreateNameQuery("Contact", new Filter {
					FilterType = FilterType.CompareFilter,
					ComparisonType = FilterComparisonType.Equal,
					LeftExpression = DataServiceTests.SchemaColumn("Name"),
					RightExpression = new BaseExpression {
						ExpressionType = EntitySchemaQueryExpressionType.Parameter,
						Parameter = new Parameter { DataValueType = DataValueType.Text, Value = tag + "B" }
					}
				});
				TestHttpContext context = NuiApp.CreateContext("/" + mappedPath.Replace("*", "SelectQuery"),
					Encoding.UTF8.GetBytes(ServiceStack.Text.JsonSerializer.SerializeToString(query)));

				new ServiceStackHttpHandler().ProcessRequest(context);

				Assert.Equal(200, context.ResponseStatus);
				Assert.Contains("\"Name\":\"" + tag + "B\"", context.ResponseText);
				Assert.DoesNotContain(tag + "A", context.ResponseText);
			});
		}
	}
}
