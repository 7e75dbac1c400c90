namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Runtime.Serialization;
	using Norlelia.Core;

	/// <summary>
	/// Schema manager item contract.
	/// </summary>
	[DataContract]
	public class SchemaManagerItem
	{

		#region Constructors: Public

		/// <summary>
		/// Needed for deserialization. Guids stay empty, strings null and ExtendParent false.
		/// </summary>
		public SchemaManagerItem() { }

		/// <summary>
		/// UId is taken from the item's RealUId, while Id is copied from Id. Keep this mapping,
		/// since the two are separate wire fields.
		/// </summary>
		public SchemaManagerItem(ISchemaManagerItem item) {
			Id = item.Id;
			UId = item.RealUId;
			ParentUId = item.ParentUId;
			Name = item.Name;
			Caption = item.Caption;
			PackageUId = item.PackageUId;
			ExtendParent = item.ExtendParent;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets schema identifier.
		/// </summary>
		[DataMember(Name = "id")]
		public Guid Id { get; set; }

		/// <summary>
		/// Gets or sets schema name.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets schema caption.
		/// </summary>
		[DataMember(Name = "caption")]
		public string Caption { get; set; }

		/// <summary>
		/// Gets or sets schema unique identifier.
		/// </summary>
		[DataMember(Name = "uId")]
		public Guid UId { get; set; }

		/// <summary>
		/// Gets or sets schema package unique identifier.
		/// </summary>
		[DataMember(Name = "packageUId")]
		public Guid PackageUId { get; set; }

		/// <summary>
		/// Gets or sets parent schema unique identifier.
		/// </summary>
		[DataMember(Name = "parentUId")]
		public Guid ParentUId { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether schema extends its parent.
		/// </summary>
		[DataMember(Name = "extendParent")]
		public bool ExtendParent { get; set; }

		#endregion

	}

}
