/*
 * Round-trips values through the JSON support of Norlelia.Common. A CompositeObject holding a
 * string, Guid, double, bool, TimeSpan and a nested CompositeObject must come back with each
 * value's type intact. A value written with its type name is read back only when that type is an
 * enum. A value type the format cannot hold is refused when it is added, not later when it is
 * serialized.
 */
namespace Norlelia.Tests.Common
{
	using System;
	using Norlelia.Common;
	using Xunit;

	public class JsonDataTests
	{
		[Fact]
		public void CompositeObjectRoundTrip() {
			var id = Guid.NewGuid();
			var inner = new CompositeObject { ["Count"] = 3 };
			var source = new CompositeObject {
				["Name"] = "Account",
				["Id"] = id,
				["Amount"] = 12.5d,
				["Active"] = true,
				["Timeout"] = TimeSpan.FromSeconds(90),
				["Inner"] = inner
			};

			string json = BaseSerializableObjectUtilities.SerializeToJson(source);
			// DeserializeFromJson returns object, so the cast succeeds only if the top-level
			// CompositeObject type is restored.
			var result = (CompositeObject)BaseSerializableObjectUtilities.DeserializeFromJson(json);

			Assert.Equal("Account", result["Name"]);
			Assert.Equal(id, result["Id"]);
			Assert.Equal(12.5d, result["Amount"]);
			Assert.Equal(true, result["Active"]);
			Assert.Equal(TimeSpan.FromSeconds(90), result["Timeout"]);
			// The typed TryGetValue must give back the nested count as an int; a boxed value of
			// another numeric type would not satisfy it.
			Assert.True(((CompositeObject)result["Inner"]).TryGetValue("Count", out int count));
			Assert.Equal(3, count);
		}

		[Fact]
		public void TypedObjectValueReadsEnumsOnly() {
			var output = new System.IO.StringWriter();
			// AutoStartObject lets the writer open the enclosing object by itself, and disposing
			// the writer completes the JSON before the output is read.
			using (var writer = new JsonDataWriter(new JsonDataWriterSettings { AutoStartObject = true }, output)) {
				writer.WriteSerializableObjectValue("Day", DayOfWeek.Friday, null);
			}
			var reader = new JsonDataReader(new System.IO.StringReader(output.ToString()));
			reader.Read();
			Assert.Equal(DayOfWeek.Friday, reader.GetSerializableObjectValue());

			// A hand-written value whose type name is a non-enum class must throw
			// UnsupportedTypeException instead of creating that type.
			reader = new JsonDataReader(new System.IO.StringReader(
				"{\"Text\":{\"TypeFullName\":\"System.Text.StringBuilder\",\"Value\":\"{}\"}}"));
			reader.Read();
			Assert.Throws<UnsupportedTypeException>(() => reader.GetSerializableObjectValue());
		}

		[Fact]
		public void UnsupportedValueTypeIsRejected() {
			var source = new CompositeObject();
			// Add itself throws for a Uri value, before any JSON is written.
			Assert.Throws<UnsupportedTypeException>(() => source.Add("Uri", new Uri("http://localhost/")));
		}
	}
}
