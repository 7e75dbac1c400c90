using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Norlelia.Core.Entities;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Norlelia.Core.ServiceModelContract;

	/// <summary>
	/// Kept so existing references to the old name still compile; it adds nothing to the base error
	/// info.
	/// </summary>
	[DataContract]
	[Obsolete("7.12.3 | Use Norlelia.Core.ServiceModelContract.ErrorInfo instead")]
	public class ErrorInfo : Core.ServiceModelContract.ErrorInfo
	{
	}

	/// <summary>
	/// Schema designer response. Contains schema designer info.
	/// </summary>
	[DataContract]
	public class SchemaDesignerResponse
	{
		/// <summary>
		/// Create new instance of the schema designer response.
		/// </summary>
		public SchemaDesignerResponse()
		{
			// A response reports failure until the handler sets Success explicitly.
			Success = false;
		}

		#region Properties: Public

		/// <summary>
		/// Request execution result <b>(0 - false/not executed, 1 - true/executed)</b>.
		/// </summary>
		[DataMember(Name = "success")]
		public bool Success { get; set; }

		/// <summary>
		/// Info of the request execution process, <b>NULL - no error info</b>.
		/// </summary>
		[DataMember(Name = "errorInfo")]
		public Core.ServiceModelContract.ErrorInfo ErrorInfo { get; set; }

		/// <summary>
		/// Various messages about the execution process.
		/// </summary>
		[DataMember(Name = "messages")]
		public List<string> Messages { get; set; }

		/// <summary>
		/// Hierarchy of packagees on design time.
		/// [package UId] => [parent package UId]
		/// </summary>
		[DataMember(Name = "packageHierarchy")]
		public Dictionary<Guid, List<Guid>> PackageHierarchy { get; set; }

		/// <summary>
		/// Packages list ordered by hierarchy.
		/// </summary>
		[DataMember(Name = "packageTopologicalOrder")]
		public List<Guid> PackageTopologicalOrder { get; set; }

		/// <summary>
		/// DataValueType information on design time.
		/// </summary>
		[DataMember(Name = "dataValueTypeInfo")]
		public List<DataValueTypeInfo> DataValueTypeInfo { get; set; }

		/// <summary>
		/// Hierarchy of schemas on design time.
		/// [schema UId] => [parent schema UId]
		/// </summary>
		[DataMember(Name = "schemaHierarchy")]
		public List<KeyValuePair<Guid, Guid>> SchemaHierarchy { get; set; }

		/// <summary>
		/// Max EntitySchema name lenght on design time.
		/// </summary>
		[DataMember(Name = "maxEntitySchemaNameLength")]
		public int MaxEntitySchemaNameLength { get; set; }

		/// <summary>
		/// Available packages.
		/// </summary>
		[DataMember(Name = "availablePackages")]
		public Dictionary<Guid, string> AvailablePackages { get; set; }

		/// <summary>
		/// Current package UId
		/// </summary>
		[DataMember(Name = "currentPackageUId")]
		public Guid CurrentPackageUId { get; set; }

		/// <summary>
		/// Entity schema column caption path
		/// </summary>
		[DataMember(Name = "columnCaptionPath")]
		public string ColumnCaptionPath { get; set; }

		/// <summary>
		/// Entity schema column meta path.
		/// </summary>
		[DataMember(Name = "columnMetaPath")]
		public string ColumnMetaPath { get; set; }

		/// <summary>
		/// The information received as a result of the column information request.
		/// </summary>
		[DataMember(Name = "getSchemaColumnInformationResponse")]
		public GetSchemaColumnInformationResponse GetSchemaColumnInformationResponse { get; set; }

		/// <summary>
		/// The information received as a result of the column information request.
		/// </summary>
		[DataMember(Name = "getSchemaColumnsInformationResponse")]
		public GetSchemaColumnInformationResponse[] GetSchemaColumnsInformationResponse { get; set; }
		#endregion Properties
	}

	/// <summary>
	/// Column details resolved from a column path, including its data value type, reference schema
	/// and usage type.
	/// </summary>
	[DataContract]
	public class GetSchemaColumnInformationResponse
	{
		/// <summary>
		/// Entity schema column meta path.
		/// </summary>
		[DataMember(Name = "columnMetaPath")]
		public string ColumnMetaPath { get; set; }

		/// <summary>
		/// Entity schema column path
		/// </summary>
		[DataMember(Name = "columnPath")]
		public string ColumnPath { get; set; }

		/// <summary>
		/// Entity schema column caption path
		/// </summary>
		[DataMember(Name = "columnCaptionPath")]
		public string ColumnCaptionPath { get; set; }

		/// <summary>
		/// Column's UUId
		/// </summary>
		[DataMember(Name = "columnUId")]
		public Guid ColumnUId { get; set; }

		/// <summary>
		/// Column's Name
		/// </summary>
		[DataMember(Name = "columnName")]
		public string ColumnName { get; set; }

		/// <summary>
		/// Column's Caption
		/// </summary>
		[DataMember(Name = "columnCaption")]
		public string ColumnCaption { get; set; }

		/// <summary>
		/// Column's value data type UId
		/// </summary>
		[DataMember(Name = "columnDataValueTypeUId")]
		public Guid ColumnDataValueTypeUId { get; set; }

		/// <summary>
		/// Column's value data type.
		/// </summary>
		[DataMember(Name = "columnDataValueType")]
		public DataValueType ColumnDataVlueType { get; set; }

		/// <summary>
		/// Entity schema UId of the foreign key column
		/// </summary>
		[DataMember(Name = "referenceSchemaUId")]
		public Guid ReferenceSchemaUId { get; set; }

		/// <summary>
		/// Entity schema Name of the foreign key column
		/// </summary>
		[DataMember(Name = "referenceSchemaName")]
		public string ReferenceSchemaName { get; set; }

		/// <summary>
		/// Column's usage type
		/// </summary>
		[DataMember(Name = "columnUsageType")]
		public EntitySchemaColumnUsageType ColumnUsageType { get; set; }
	}

	/// <summary>
	/// DataMember has no Name here, so these members serialize under their property names in
	/// PascalCase, unlike the camelCase names elsewhere.
	/// </summary>
	[DataContract]
	public class DataValueTypeInfo
	{

		[DataMember]
		public DataValueType DataValueType { get; set; }

		[DataMember]
		public string Caption { get; set; }

		[DataMember]
		public List<DataValueSubTypeInfo> DataValueSubTypeInfo { get; set; }
	}

	/// <summary>
	/// Describes one size and precision variant of a data value type, for example a text type of a
	/// given length.
	/// </summary>
	[DataContract]
	public class DataValueSubTypeInfo
	{
		[DataMember]
		public string Caption { get; set; }

		[DataMember]
		public int Size { get; set; }

		[DataMember]
		public int Precision { get; set; }
	}

	/// <summary>
	/// Each flag or value asks for one action or one piece of designer info; a false flag or null
	/// value leaves that action out.
	/// </summary>
	[DataContract]
	public class SchemaDesignerRequest
	{
		//Запросы на сохранение разара.

		[DataMember(Name = "lockPackageElements")]
		public List<Guid> LockPackageElements { get; set; }
		/// <summary>
		/// The member name is kept as spelled because clients send this exact key.
		/// </summary>
		[DataMember(Name = "updateClienUnitSchemasFileContent")]
		public List<Guid> UpdateClienUnitSchemasFileContent { get; set; }
		[DataMember(Name = "saveSchemaDBStructure")]
		public List<Guid> SaveSchemaDBStructure { get; set; }

		//Запросы на сборку конфигурации

		[DataMember(Name = "buildWorkspace")]
		public bool BuildWorkspace { get; set; }

		/// <summary>
		/// Sent alongside BuildWorkspace, which it qualifies.
		/// </summary>
		[DataMember(Name = "forceBuildWorkspace")]
		public bool ForceBuildWorkspace { get; set; }

		[DataMember(Name = "buildOData")]
		public bool BuildOData { get; set; }

		[DataMember(Name = "refreshClientUnitSchemaItems")]
		public bool RefreshClientUnitSchemaItems { get; set; }

		[DataMember(Name = "regenerateIncludeDependencySources")]
		public bool RegenerateIncludeDependencySources { get; set; }

		//Запросы на получение информации для дизайнера

		[DataMember(Name = "buildPackageHierarchy")]
		public bool BuildPackageHierarchy { get; set; }

		[DataMember(Name = "getDataValueTypeInfo")]
		public bool GetDataValueTypeInfo { get; set; }

		[DataMember(Name = "getMaxEntitySchemaNameLength")]
		public bool GetMaxEntitySchemaNameLength { get; set; }

		[DataMember(Name = "getAvailablePackages")]
		public bool GetAvailablePackages { get; set; }

		/// <summary>
		/// Unlike the boolean flags, this carries a string value that the request supplies rather
		/// than a switch.
		/// </summary>
		[DataMember(Name = "getSchemaHierarchy")]
		public string GetSchemaHierarchy { get; set; }

		[DataMember(Name = "getCurrentPackageUId")]
		public bool GetCurrentPackageUId { get; set; }

		[DataMember(Name = "buildChangedConfiguration")]
		public bool BuildChangedConfiguration { get; set; }

		[DataMember(Name = "buildAllConfiguration")]
		public bool BuildAllConfiguration { get; set; }

		/// <summary>
		/// The caption path is resolved from the given meta path and returned in ColumnCaptionPath.
		/// </summary>
		[DataMember(Name = "getColumnCaptionPathByMetaPath")]
		public string GetColumnCaptionPathByMetaPath { get; set; }

		/// <summary>
		/// The meta path is resolved from the given caption path and returned in ColumnMetaPath.
		/// </summary>
		[DataMember(Name = "getColumnMetaPathByCaptionPath")]
		public string GetColumnMetaPathByCaptionPath { get; set; }

		[DataMember(Name = "getSchemaColumnInformation")]
		public GetSchemaColumnInformationRequest GetSchemaColumnInformation { get; set; }

		[DataMember(Name = "getSchemaColumnsInformation")]
		public GetSchemaColumnsInformationRequest GetSchemaColumnsInformation { get; set; }
	}

	/// <summary>
	/// Identifies a column of the entity schema by its path, by its meta path, or by both.
	/// </summary>
	[DataContract]
	public class GetSchemaColumnInformationRequest
	{
		[DataMember(Name = "entitySchemaUId")]
		public Guid EntitySchemaUId { get; set; }

		[DataMember(Name = "schemaColumnPath")]
		public string SchemaColumnPath { get; set; }

		[DataMember(Name = "schemaColumnMetaPath")]
		public string SchemaColumnMetaPath { get; set; }
	}
}
