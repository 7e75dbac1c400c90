/*
 * Declares the WCF contract UserService and the data-contract enums shared with its clients. Its
 * operations issue tokens, read entity schemas, open and save report schemas, fetch packages, and
 * run batch add, update and delete on entities returning OperationResult lists. Other operations
 * read and write stream columns, compile the current solution and track mail items. The enums
 * marked DataContract travel by member name, so only their EnumMember members are exchanged.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.Serialization;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using System.ServiceModel.Dispatcher;
	using System.Web;
	using System.ServiceModel.Web;
	using System.ComponentModel.Design;
	using System.Collections.ObjectModel;
	using m = Norlelia.Core.ServiceModelContract;
	using System.Collections;




	/// <summary>
	/// SessionMode.NotAllowed rejects session-requiring binding setups, so no operation may rely on
	/// state left by an earlier call on the same channel.
	/// </summary>
	[ServiceContract(Name = "UserService", Namespace = "http://Norlelia.WebApp.ServiceModel", SessionMode = SessionMode.NotAllowed)]
	public interface IUserService
	{
		/// <summary>
		/// FaultContract lets the service throw FaultException&lt;LicFault&gt;, which clients catch
		/// as a typed fault; other exceptions arrive as generic faults.
		/// </summary>
		[OperationContract(Name = "GetSignedToken")]
		[FaultContract(typeof(LicFault))]
		string GetSignedToken(string userName, string productName, string operationName, string cookies);
		
		[OperationContract(Name = "Ping")]
		bool Ping();

		[OperationContract(Name = "GetSchemas")]
		Collection<DataItem> GetSchemas(string schemaManagerName, Guid packageUId);

		[OperationContract(Name="GetEntitySchema")]
		EntitySchemaItem GetEntitySchema(Guid schemaUId);
		
		[OperationContract(Name="GetEntitySchemaByName")]
		EntitySchemaItem GetEntitySchemaByName(string schemaName);
		
		[OperationContract(Name="CreateReportSchema")]
		DataItem CreateReportSchema();
		
		/// <summary>
		/// The out parameter is carried in the reply message, so this void operation is still
		/// request-reply, not one-way.
		/// </summary>
		[OperationContract(Name="OpenReportSchema")]
		void OpenReportSchema(Guid reportSchemaUId, out string reportBody);
		
		[OperationContract(Name = "OpenReportSchemaStream")]
		ReportFileUpload OpenReportSchemaStream(ReportFileUpload reportUId);
		
		[OperationContract(Name="SaveReportSchema")]
		ReportFileUpload SaveReportSchema(ReportFileUpload report);
		
		[OperationContract(Name="GetPackageInfo")]
		m.PackageInfo GetPackageInfo();
		
		[OperationContract(Name="GetPackage")]
		FileUpload GetPackage();
		
		[OperationContract(Name="GetMetaTypes")]
		MetaDescriptorTypes GetMetaTypes();
			
		[OperationContract(Name="GetAuthorizedUserContactId")]
		Guid GetAuthorizedUserContactId();

		[OperationContract(Name="GetSysModuleUri")]
		string GetSysModuleUri(string sysModuleName);

		[OperationContract(Name="GetRecordUri")]
		string GetRecordUri(Guid id, string sysModuleName);

		/// <summary>
		/// Without a Name, the method name becomes the operation name on the wire, so renaming this
		/// method changes the contract.
		/// </summary>
		[OperationContract]
		List<OperationResult> AddEntities(IEnumerable<EntityItem> rows);

		[OperationContract]
		Int32 GetEntitiesCount(EntitySchemaItem dataItem);

		[OperationContract]
		List<EntityItem> GetEntities(EntitySchemaItem dataItem);

		[OperationContract]
		List<OperationResult> UpdateEntities(IEnumerable<EntityItem> rows);

		[OperationContract]
		List<OperationResult> DeleteEntities(IEnumerable<EntityItem> rows);
		[OperationContract]
		System.IO.Stream GetEntityStreamValue(string entitySchemaName, Guid entityId, string columnName);
		[OperationContract]
		EntityStreamMessageResult SetEntityStreamValue(EntityStreamMessage entityValue);

		[OperationContract]
		IDictionary<Guid, string> GetWorkspacePackages();
		
		/// <summary>
		/// The bool result and the out error collection come back together in one reply.
		/// </summary>
		[OperationContract(Name="CompileCurrentSolution")]
		bool CompileCurrentSolution(out CompilerErrorCollectionProxy compilerErrors);

		[OperationContract(Name = "TrackMailItem")]
		Guid TrackMailItem(MailItemDataContract mailItem);

		[OperationContract(Name = "TrackMailAttach")]
		void TrackMailAttach(FileUpload file);
	}

	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public enum OperationResultCode
	{
		[EnumMember]
		Successfull = 0,

		// The name that UserServiceClient uses; not a member of the contract, so values still travel as Successfull.
		Success = Successfull,

		/// <summary>
		/// Numbering continues from Success, which equals 0, so NoRightsForOperations is 1 and
		/// SchemaNotFound is 7.
		/// </summary>
		[EnumMember]
		NoRightsForOperations,

		[EnumMember]
		RequiredColumnsAreEmpty,

		[EnumMember]
		EntityAlreadyDeleted,

		[EnumMember]
		UpdatedPrematurely,

		[EnumMember]
		DbOperationError,

		[EnumMember]
		ColumnsMismatch,

		[EnumMember]
		SchemaNotFound
	}

	/// <summary>
	/// With no DataContract attribute, this enum is not part of the service's data contracts; its
	/// members are numbered 0, 1 and 2.
	/// </summary>
	public enum LoginResponseCode
	{
		Success = 0,
		Error,
		ChangePasswordInfo
	}

	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public enum PageableDirection
	{
		[EnumMember]
		First = 0,
		[EnumMember]
		Next = 1
	}
	/// <summary>
	/// With Flags, Package and Element combine to 3, and the data-contract serializer writes such a
	/// combination as the space-separated member names.
	/// </summary>
	[Flags]
	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public enum ModificationForbidLevel
	{
		[EnumMember]
		None = 0,
		[EnumMember]
		Package = 1,
		[EnumMember]
		Element = 2
	}
	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public enum LogicalOperation
	{
		[EnumMember]
		And = 0,
		[EnumMember]
		Or = 1
	}
}
