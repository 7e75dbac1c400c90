/*
 * Builds the designer's JSON for a web service schema, deserializes it into ServiceDataContract
 * and saves it with ServiceSchemaDesigner. The schema is then read back through the manager after
 * a cache clear, and its URI, retry count, sign-in settings, namespace, method and parameter are
 * checked. The other two tests only convert between contracts and schema objects, without the
 * database.
 */
namespace Norlelia.Tests.Nui
{
	using System;
	using System.Linq;
	using Norlelia.Core;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.WebService;
	using Norlelia.Services;
	using Norlelia.Services.Metadata;
	using Xunit;

	/// <summary>
	/// ServiceSchemaDesigner saves a web service schema that the designer sends (its JSON read into
	/// ServiceDataContract); the schema read back from the database keeps its settings.
	/// </summary>
	public class ServiceSchemaDesignerTests
	{
		/// <summary>
		/// Concatenates the designer JSON. The authInfo fragment goes between retryCount and
		/// namespaces, so it must end with a comma, and an empty string leaves the sign-in settings
		/// out. Collections sit under "Items": methods and parameters are keyed by their own UIds,
		/// and there is one namespace, one method and one parameter with a default value whose
		/// source is 1.
		/// </summary>
		private static string GetRequestJson(Guid schemaUId, string name, Guid packageUId, Guid methodUId,
				Guid parameterUId, string authInfo) {
			return "{\"uId\":\"" + schemaUId + "\",\"name\":\"" + name + "\",\"packageUId\":\"" + packageUId + "\"," +
				"\"caption\":{\"en-US\":\"Weather\"},\"description\":{},\"baseUri\":\"http://localhost/weather\"," +
				"\"retryCount\":3," + authInfo +
				"\"namespaces\":{\"Items\":{\"n1\":{\"uId\":\"" + Guid.NewGuid() + "\",\"name\":\"urn:w\",\"prefix\":\"w\"," +
				"\"isDefault\":true}}}," +
				"\"methods\":{\"Items\":{\"" + methodUId + "\":{\"uId\":\"" + methodUId + "\",\"name\":\"Forecast\"," +
				"\"requestTimeout\":5000,\"useAuthInfo\":true,\"caption\":{\"en-US\":\"Forecast\"}," +
				"\"request\":{\"uri\":\"forecast\",\"parameters\":{\"Items\":{\"" + parameterUId + "\":{\"uId\":\"" +
				parameterUId + "\",\"name\":\"city\",\"dataValueTypeName\":\"Text\",\"isRequired\":true," +
				"\"defValue\":{\"value\":\"Paris\",\"source\":1}}}}}," +
				"\"response\":{\"parameters\":{\"Items\":{}}}}}}}";
		}

		[Fact]
		public void SavedServiceSchemaKeepsItsMethodsAndSignInSettings() {
			NuiApp.SetCurrentRequest();
			UserConnection userConnection = NuiApp.UserConnection;
			string name = "UsrNuiService" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Guid packageUId = NuiApp.CreatePackage(name + "Package");
			Guid schemaUId = Guid.NewGuid(), methodUId = Guid.NewGuid(), parameterUId = Guid.NewGuid();
			// authType 1 with username and password values; the save below must turn this into
			// BasicAuthInfo.
			string json = GetRequestJson(schemaUId, name, packageUId, methodUId, parameterUId,
				"\"authInfo\":{\"authType\":1,\"values\":{\"Items\":{\"username\":{\"value\":\"svc\",\"source\":1}," +
				"\"password\":{\"value\":\"secret\",\"source\":1}}}},");
			var contract = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceDataContract>(json);
			try {
				new ServiceSchemaDesigner(userConnection).Save(contract);

				ServiceSchemaManager manager = userConnection.GetServiceSchemaManager();
				// Clears the cache so that GetInstanceByUId reads the schema that was saved to the
				// database.
				manager.ClearItems(null, EventArgs.Empty);
				ServiceSchema saved = manager.GetInstanceByUId(schemaUId);
				Assert.Equal("http://localhost/weather", saved.BaseUri);
				Assert.Equal(3, saved.RetryCount);
				var authInfo = Assert.IsType<BasicAuthInfo>(saved.AuthInfo);
				Assert.Equal("svc", authInfo.Username.Value);
				Assert.Equal("w", Assert.Single(saved.ServiceNamespaces).Prefix);
				ServiceMethod method = Assert.Single(saved.ServiceMethods);
				Assert.Equal(5000, method.Timeout);
				ServiceParameter parameter = Assert.Single(method.Request.Parameters);
				Assert.Equal("Paris", parameter.DefValue.Value);
				// The source value 1 in the JSON comes back as Constant.
				Assert.Equal(ServiceParameterValueSource.Constant, parameter.DefValue.Source);
				// Converting the stored schema back to the client contract must keep the password
				// value.
				var backToClient = new ServiceDataContract(saved);
				Assert.Equal("secret", backToClient.AuthInfo.Values.Items["password"].Value);
			} finally {
				NuiApp.RemoveSchema(schemaUId, packageUId);
			}
		}

		[Fact]
		public void ParameterWithoutDefaultValueIsSentWithoutOne() {
			// A ServiceParameter assigned to the contract type; with no default value set,
			// DefaultValue must be null.
			ParameterDataContract parameter = new ServiceParameter {
				UId = Guid.NewGuid(), Name = "city", DataValueTypeName = "Text"
			};

			Assert.Equal("city", parameter.Name);
			Assert.Null(parameter.DefaultValue);
		}

		[Fact]
		public void OAuthSettingsWithApplicationIdThatIsNoGuidKeepAnEmptyId() {
			var contract = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceDataContract>(
				GetRequestJson(Guid.NewGuid(), "UsrNuiOAuth", Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(),
					"\"authInfo\":{\"authType\":3,\"values\":{\"Items\":{\"applicationId\":{\"value\":\"x\",\"source\":1}}}},"));

			// authType 3 reads as OAuth20AuthInfo. The applicationId "x" is no GUID, so the id
			// stays Guid.Empty instead of failing the conversion.
			var authInfo = Assert.IsType<OAuth20AuthInfo>((ServiceAuthInfo)contract.AuthInfo);
			Assert.Equal(Guid.Empty, authInfo.ApplicationId);
			// Converting a contract with AuthType.None gives null rather than an auth object.
			Assert.Null((ServiceAuthInfo)new AuthInfoDataContract { AuthType = AuthType.None });
		}
	}
}
