/*
 * Writes a schema's default-culture value through the configuration resource writer, then a German
 * value through a writer built from ResourceWritersFactory and ResourceWriterResolver.
 * SchemaResourceManager reads both back. Keys have the form kind:schema:resource name. An unknown
 * resource fails with a message, and an unknown kind throws while the key is parsed.
 */
namespace Norlelia.Tests.CoreSchemas
{
	using System.Globalization;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Translation;
	using Norlelia.Core.Translation.Exception;
	using Norlelia.Core.Translation.Writer;
	using Xunit;

	/// <summary>
	/// Translation: a schema's localizable value is written for a second culture through the program's resource
	/// writer and read back; a culture without a value falls back to the default culture.
	/// </summary>
	[Collection(CoreSchemasApp.DatabaseCollection)]
	public class SchemaTranslationTests
	{
		private const string ResourceName = "LocalizableStrings.Greeting.Value";

		private static IResourceWriter CreateResourceWriter() {
			UserConnection userConnection = CoreSchemasApp.UserConnection;
			var factory = new ResourceWritersFactory(userConnection, new QueryExecutor(userConnection), new KeyResolver(),
				new KeyResolver());
			return new ResourceWriterResolver(factory, new KeyResolver());
		}

		[Fact]
		public void ValueIsWrittenAndReadForSecondCultureAndMissingCultureFallsBack() {
			using (var data = new CoreSchemasApp("UsrCoreSchemasTranslation")) {
				var caption = new LocalizableString();
				caption.SetResourceInfo(data.SchemaName, ResourceName);
				// The default-culture value is written first so the German value has a row to
				// attach to and the fallback has something to find.
				caption.SetCultureValue(GeneralResourceStorage.DefCulture, "Hello");
				CoreSchemasApp.CreateResourceDBWriter().WriteResources(new LocalizableValueCollection { caption },
					GeneralResourceStorage.DefCulture, data.SchemaId, data.PackageId);
				IResourceWriter writer = CreateResourceWriter();

				// The key joins the kind, the schema name and the resource name with colons.
				IActionResult result = writer.WriteLocalizableValue("Configuration:" + data.SchemaName + ":" + ResourceName,
					"Hallo", CoreSchemasApp.GermanCultureId);
				writer.Actualize();

				// The message is passed along so a failed write shows its reason.
				Assert.True(result.IsSuccess, result.Message);
				var resourceManager = new SchemaResourceManager(CoreSchemasApp.UserConnection, data.SchemaName);
				Assert.Equal("Hallo", resourceManager.GetString(ResourceName, CoreSchemasApp.German));
				// fr-FR has no value of its own, so the lookup falls back to the default-culture
				// "Hello".
				Assert.Equal("Hello", resourceManager.GetStringWithCultureFallback(ResourceName,
					CultureInfo.GetCultureInfo("fr-FR")));
			}
		}

		[Fact]
		public void WritingUnknownResourceFailsWithMessage() {
			using (var data = new CoreSchemasApp("UsrCoreSchemasUnknown")) {
				IActionResult result = CreateResourceWriter().WriteLocalizableValue(
					"Configuration:" + data.SchemaName + ":LocalizableStrings.Missing.Value", "Hallo",
					CoreSchemasApp.GermanCultureId);

				Assert.False(result.IsSuccess);
				Assert.False(string.IsNullOrEmpty(result.Message));
			}
		}

		[Fact]
		public void KeyOfUnknownKindIsRejected() {
			// The first part of the key, "Other", names no known kind, so the key is rejected.
			Assert.Throws<InvalidResourceKeyFormatException>(() => new KeyResolver().GetResourceKind("Other:Schema:Item"));
		}
	}
}
