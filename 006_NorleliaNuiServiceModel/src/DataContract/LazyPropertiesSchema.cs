/*
 * Base schema contract with two lists of property names, one of lazy properties and one of those
 * already loaded.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Norlelia.Core;

	[DataContract]
	public class LazyPropertiesSchema : BaseSchema
	{

		#region Constructors: Protected

		/// <summary>
		/// Leaves both lists null.
		/// </summary>
		protected LazyPropertiesSchema() {
		}

		public LazyPropertiesSchema(Schema schema) : base(schema) {
			// Both lists start empty for this constructor.
			LazyProperties = new List<string>();
			LoadedLazyProperties = new List<string>();
		}

		#endregion

		#region Properties: Public

		[DataMember(Name = "lazyProperties")]
		public IList<string> LazyProperties { get; set; }

		[DataMember(Name = "loadedLazyProperties")]
		public IList<string> LoadedLazyProperties { get; set; }

		#endregion

	}
}
