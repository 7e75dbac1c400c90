namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference
{
	using System;
	using System.CodeDom.Compiler;
	using System.Data.Services.Client;

	/// <summary>
	/// The rest of the data service context: its constructor, the type name mapping between the
	/// service's entity namespace and this one, and the collections' fields.
	/// </summary>
	public partial class ReportConnection
	{
		#region Constants: Private

		/// <summary>
		/// Namespace of the entity types on the service side.
		/// </summary>
		private const string ServiceNamespace = "Norlelia.Configuration";

		#endregion

		#region Constructors: Public

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public ReportConnection(Uri serviceRoot)
			: base(serviceRoot) {
			ResolveName = ResolveNameFromType;
			ResolveType = ResolveTypeFromName;
		}

		#endregion

		#region Properties: Public

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<VwSysSchemaInWorkspace> VwSysSchemaInWorkspaceCollection {
			get {
				if (_VwSysSchemaInWorkspaceCollection == null) {
					_VwSysSchemaInWorkspaceCollection = base.CreateQuery<VwSysSchemaInWorkspace>("VwSysSchemaInWorkspaceCollection");
				}
				return _VwSysSchemaInWorkspaceCollection;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Maps a service type name such as "Norlelia.Configuration.SysModuleReport" to the local type.
		/// </summary>
		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		protected Type ResolveTypeFromName(string typeName) {
			if (typeName.StartsWith(ServiceNamespace + ".", StringComparison.Ordinal)) {
				return GetType().Assembly.GetType(
					GetType().Namespace + typeName.Substring(ServiceNamespace.Length), false);
			}
			return null;
		}

		/// <summary>
		/// Maps a local entity type to its service type name.
		/// </summary>
		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		protected string ResolveNameFromType(Type clientType) {
			if (clientType.Namespace == GetType().Namespace) {
				return ServiceNamespace + "." + clientType.Name;
			}
			return null;
		}

		#endregion

		#region Fields: Private

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysAggregationType> _SysAggregationTypeCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysChartSeriesKind> _SysChartSeriesKindCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysDashboard> _SysDashboardCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysDateTimeFormat> _SysDateTimeFormatCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysDetail> _SysDetailCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysEditPage> _SysEditPageCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysEntityChangeType> _SysEntityChangeTypeCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysEntityCommonPrcEl> _SysEntityCommonPrcElCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysEntityPrcStartEvent> _SysEntityPrcStartEventCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysEntitySchemaColRightLevel> _SysEntitySchemaColRightLevelCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysEntitySchemaOperationRight> _SysEntitySchemaOperationRightCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysEntitySchemaParentAsscType> _SysEntitySchemaParentAsscTypeCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysEntitySchemaRecOprRightLvl> _SysEntitySchemaRecOprRightLvlCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysEntitySchemaRecRightSource> _SysEntitySchemaRecRightSourceCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysEntitySchemaReference> _SysEntitySchemaReferenceCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysExtServiceOperationRight> _SysExtServiceOperationRightCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysFuncRoleInOrgRole> _SysFuncRoleInOrgRoleCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysGridPage> _SysGridPageCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysGridPageView> _SysGridPageViewCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysLastUserPassword> _SysLastUserPasswordCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysLic> _SysLicCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysLicPackage> _SysLicPackageCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysLicUser> _SysLicUserCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysLookup> _SysLookupCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysLookupColumn> _SysLookupColumnCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysLookupSearchColumn> _SysLookupSearchColumnCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleAction> _SysModuleActionCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleActionLcz> _SysModuleActionLczCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleActionType> _SysModuleActionTypeCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleAnalyticsReport> _SysModuleAnalyticsReportCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleAnalyticsReportLcz> _SysModuleAnalyticsReportLczCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleDetail> _SysModuleDetailCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleDetailLcz> _SysModuleDetailLczCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleDetailParentAssc> _SysModuleDetailParentAsscCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleEditDetail> _SysModuleEditDetailCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleEditDetailLcz> _SysModuleEditDetailLczCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleEditDetailParentAssc> _SysModuleEditDetailParentAsscCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleEditLcz> _SysModuleEditLczCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleEntityInPortal> _SysModuleEntityInPortalCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleFolder> _SysModuleFolderCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleFolderLcz> _SysModuleFolderLczCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleGrid> _SysModuleGridCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleGridEditPage> _SysModuleGridEditPageCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleGridView> _SysModuleGridViewCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleGridViewLcz> _SysModuleGridViewLczCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleInSysModuleFolder> _SysModuleInSysModuleFolderCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleInWorkplace> _SysModuleInWorkplaceCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleLcz> _SysModuleLczCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModulePrimaryGrid> _SysModulePrimaryGridCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModulePrimaryGridLcz> _SysModulePrimaryGridLczCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleReport> _SysModuleReportCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleReportInPackage> _SysModuleReportInPackageCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleReportLcz> _SysModuleReportLczCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleReportPackage> _SysModuleReportPackageCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleReportTable> _SysModuleReportTableCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysModuleReportType> _SysModuleReportTypeCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysMsgLib> _SysMsgLibCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysMsgUserSettings> _SysMsgUserSettingsCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysMsgUserState> _SysMsgUserStateCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysMsgUserStateInLib> _SysMsgUserStateInLibCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysMsgUserStateReason> _SysMsgUserStateReasonCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysOrderDirection> _SysOrderDirectionCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysParentAssociationType> _SysParentAssociationTypeCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysPortal> _SysPortalCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<SysStoringObjectState> _SysStoringObjectStateCollection;

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		private DataServiceQuery<VwSysSchemaInWorkspace> _VwSysSchemaInWorkspaceCollection;

		#endregion
	}
}
