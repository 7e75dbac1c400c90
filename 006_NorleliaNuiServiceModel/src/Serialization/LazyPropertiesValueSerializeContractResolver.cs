/*
 * A camel-casing JSON contract resolver that leaves display values out of the output.
 */
namespace Norlelia.Nui.ServiceModel.Serialization
{
	using System.Linq;
	using Newtonsoft.Json.Serialization;
	using Newtonsoft.Json;

	public class LazyPropertiesValueSerializeContractResolver : CamelCasePropertyNamesContractResolver
	{

		/// <summary>
		/// Listed in camel case because the names are compared with the resolver's output, not with
		/// the C# property names.
		/// </summary>
		private readonly string[] _nonSerializableProperties = new [] {
			"displayValue",
			"localizableDisplayValue"
		};
		protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization) {
			var memberProperty = base.CreateProperty(member, memberSerialization);
			// A DisplayValue property becomes "displayValue" in the base call, matches here, and
			// is never written. Deserialisation is not affected.
			if (_nonSerializableProperties.Contains(memberProperty.PropertyName)) {
				memberProperty.ShouldSerialize = instance => {
					return false;
				};
			}
			return memberProperty;
		}
	}
}
