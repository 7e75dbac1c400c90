/*
 * Contracts for a schema data item: the entity schema it is tied to, its install type, the columns
 * it covers and the record identifiers bound to it. Each column has both an Id and a UId, key and
 * force-update flags, a caption and a data value type identifier.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using Norlelia.Common;

	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Представляет колонку данных схемы.
	/// </summary>
	[DataContract]
	public class SchemaDataColumnDto {

		#region Properties: Public

		/// <summary>
		/// Идентификатор колонки.
		/// </summary>
		[DataMember(Name = "id")]
		public Guid Id {get; set;}
		[DataMember(Name = "uId")]
		public Guid UId {get; set;}
		[DataMember(Name = "isForceUpdate")]
		public bool IsForceUpdate {get; set;}
		[DataMember(Name = "isKey")]
		public bool IsKey {get; set;}
		[DataMember(Name = "name")]
		public string Name {get; set;}
		[DataMember(Name = "caption")]
		public string Caption {get; set;}
		[DataMember(Name = "dataValueTypeUId")]
		public Guid DataValueTypeUId {get; set;}

		#endregion
	}

	[DataContract]
	public class SchemaDataDto: BaseDesignItemDto
	{

		#region Properties: Public 

		[DataMember(Name = "entitySchemaUId")]
		public Guid EntitySchemaUId {get; set;}
		[DataMember(Name = "entitySchemaName")]
		public string EntitySchemaName {get; set;}
		[DataMember(Name = "installType")]
		public SysPackageSchemaDataInstallType InstallType {get; set;}
		/// <summary>
		/// Columns and BoundRecordIds are arrays, not lists, so adding an entry means building a
		/// new array.
		/// </summary>
		[DataMember(Name = "columns")]
		public SchemaDataColumnDto[] Columns {get; set;}
		[DataMember(Name = "boundRecordIds")]
		public Guid[] BoundRecordIds {get; set;}

		#endregion
	}
}
