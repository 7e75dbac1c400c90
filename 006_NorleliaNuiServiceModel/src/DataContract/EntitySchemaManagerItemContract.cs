/*
 * Defines the entity schema manager item, which adds a virtual flag read from the item's extra
 * properties, and an empty request contract.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;
	using Norlelia.Core.Entities;
	using Norlelia.Core;

	/// <summary>
	/// Entity schema manager item contract.
	/// </summary>
	[DataContract]
	public class EntitySchemaManagerItemContract : SchemaManagerItem
	{
		public EntitySchemaManagerItemContract() { }

		/// <summary>
		/// The base constructor copies the identifiers, name, caption, package and extend flag.
		/// </summary>
		public EntitySchemaManagerItemContract(ISchemaManagerItem<Norlelia.Core.Entities.EntitySchema> item) : base(item) {
			// Looked up under the name "IsVirtual", with false passed alongside that name.
			IsVirtual = item.ExtraProperties.FindValueByName("IsVirtual", false);
		}

		[DataMember(Name = "isVirtual")]
		public bool IsVirtual { get; set; }
	}

	/// <summary>
	/// <see cref="EntitySchemaManagerRequest"/> contract.
	/// </summary>
	[DataContract]
	[SspServiceAccess("EntitySchemaManagerRequest")]
	public class EntitySchemaManagerRequest {
		#region Constructors: Public

		/// <summary>
		/// The request carries no members; the SspServiceAccess attribute is its only addition.
		/// </summary>
		public EntitySchemaManagerRequest() { }

		#endregion
	}
}
