/*
 * Exercises culture fallback of LocalizableString over resource files written to a new temporary
 * directory, and the answer for an unknown manager. GeneralResourceStorage is static, shared
 * state, so the test saves its directory and default culture and restores them in finally. The
 * manager is removed before use, so it is rebuilt from the new directory, and removed again
 * afterwards.
 */
namespace Norlelia.Tests.Common
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Resources;
	using Norlelia.Common;
	using Xunit;

	public class LocalizableStringTests
	{
		/// <summary>
		/// Writes one named string into a binary .resources file; disposing the writer generates
		/// and closes the file.
		/// </summary>
		private static void WriteResources(string path, string name, string value) {
			using (var writer = new ResourceWriter(path)) {
				writer.AddResource(name, value);
			}
		}

		[Fact]
		public void StringFallsBackToDefaultCulture() {
			string directory = Path.Combine(Path.GetTempPath(), "norlelia-res-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(directory);
			WriteResources(Path.Combine(directory, "TestRes.en-US.resources"), "Greeting", "Hello");
			WriteResources(Path.Combine(directory, "TestRes.ru-RU.resources"), "Other", "Прочее");
			var english = new CultureInfo("en-US");
			var russian = new CultureInfo("ru-RU");
			string previousDirectory = GeneralResourceStorage.ResourceDirectory;
			CultureInfo previousDefCulture = GeneralResourceStorage.DefCulture;
			Guid previousDefCultureId = GeneralResourceStorage.DefCultureId;
			try {
				GeneralResourceStorage.ResourceDirectory = directory;
				GeneralResourceStorage.SetDefCulture(Guid.NewGuid(), english);
				GeneralResourceStorage.AddCultureInfo(new[] { english, russian });
				GeneralResourceStorage.RemoveManager("TestRes");

				var greeting = new LocalizableString("TestRes", "Greeting");
				var other = new LocalizableString("TestRes", "Other");

				// "Greeting" exists only in the en-US file, so the Russian lookup falls back to
				// the default culture set above.
				Assert.Equal("Hello", greeting.GetCultureValueWithFallback(russian, true));
				Assert.Equal("Прочее", other.GetCultureValueWithFallback(russian, true));
				Assert.Equal("Прочее", GeneralResourceStorage.GetManager("TestRes").GetString("Other", russian));
			} finally {
				GeneralResourceStorage.RemoveManager("TestRes");
				GeneralResourceStorage.ResourceDirectory = previousDirectory;
				GeneralResourceStorage.SetDefCulture(previousDefCultureId, previousDefCulture);
			}
		}

		[Fact]
		public void UnknownManagerAnswersWithTheItemName() {
			var value = new LocalizableString("NoSuchManager", "Some.Item");
			// With no such manager, the value is the item name itself and not null.
			Assert.Equal("Some.Item", value.GetCultureValueWithFallback(CultureInfo.InvariantCulture, true));
		}
	}
}
