/*
 * Subclasses Filter to add the name of the root schema.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Xml.Serialization;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Store;

	/// <summary>
	/// Provides methods for filter condition add.
	/// </summary>
	public class Filters : Filter {
		/// <summary>
		/// Plain property with no data member attribute.
		/// </summary>
		public string RootSchemaName { get; set; }
	}
}
