namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference
{
	using System.CodeDom.Compiler;
	using System.Data.Services.Client;

	public partial class ReportConnection : DataServiceContext
	{
		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysAggregationType> SysAggregationTypeCollection {
			get {
				if (_SysAggregationTypeCollection == null) {
					_SysAggregationTypeCollection = base.CreateQuery<SysAggregationType>("SysAggregationTypeCollection");
				}
				return _SysAggregationTypeCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysChartSeriesKind> SysChartSeriesKindCollection {
			get {
				if (_SysChartSeriesKindCollection == null) {
					_SysChartSeriesKindCollection = base.CreateQuery<SysChartSeriesKind>("SysChartSeriesKindCollection");
				}
				return _SysChartSeriesKindCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysDashboard> SysDashboardCollection {
			get {
				if (_SysDashboardCollection == null) {
					_SysDashboardCollection = base.CreateQuery<SysDashboard>("SysDashboardCollection");
				}
				return _SysDashboardCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysDateTimeFormat> SysDateTimeFormatCollection {
			get {
				if (_SysDateTimeFormatCollection == null) {
					_SysDateTimeFormatCollection = base.CreateQuery<SysDateTimeFormat>("SysDateTimeFormatCollection");
				}
				return _SysDateTimeFormatCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysDetail> SysDetailCollection {
			get {
				if (_SysDetailCollection == null) {
					_SysDetailCollection = base.CreateQuery<SysDetail>("SysDetailCollection");
				}
				return _SysDetailCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysEditPage> SysEditPageCollection {
			get {
				if (_SysEditPageCollection == null) {
					_SysEditPageCollection = base.CreateQuery<SysEditPage>("SysEditPageCollection");
				}
				return _SysEditPageCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysGridPage> SysGridPageCollection {
			get {
				if (_SysGridPageCollection == null) {
					_SysGridPageCollection = base.CreateQuery<SysGridPage>("SysGridPageCollection");
				}
				return _SysGridPageCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysEntityChangeType> SysEntityChangeTypeCollection {
			get {
				if (_SysEntityChangeTypeCollection == null) {
					_SysEntityChangeTypeCollection = base.CreateQuery<SysEntityChangeType>("SysEntityChangeTypeCollection");
				}
				return _SysEntityChangeTypeCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysEntityCommonPrcEl> SysEntityCommonPrcElCollection {
			get {
				if (_SysEntityCommonPrcElCollection == null) {
					_SysEntityCommonPrcElCollection = base.CreateQuery<SysEntityCommonPrcEl>("SysEntityCommonPrcElCollection");
				}
				return _SysEntityCommonPrcElCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysEntityPrcStartEvent> SysEntityPrcStartEventCollection {
			get {
				if (_SysEntityPrcStartEventCollection == null) {
					_SysEntityPrcStartEventCollection = base.CreateQuery<SysEntityPrcStartEvent>("SysEntityPrcStartEventCollection");
				}
				return _SysEntityPrcStartEventCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysEntitySchemaColRightLevel> SysEntitySchemaColRightLevelCollection {
			get {
				if (_SysEntitySchemaColRightLevelCollection == null) {
					_SysEntitySchemaColRightLevelCollection = base.CreateQuery<SysEntitySchemaColRightLevel>("SysEntitySchemaColRightLevelCollection");
				}
				return _SysEntitySchemaColRightLevelCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysEntitySchemaOperationRight> SysEntitySchemaOperationRightCollection {
			get {
				if (_SysEntitySchemaOperationRightCollection == null) {
					_SysEntitySchemaOperationRightCollection = base.CreateQuery<SysEntitySchemaOperationRight>("SysEntitySchemaOperationRightCollection");
				}
				return _SysEntitySchemaOperationRightCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysEntitySchemaParentAsscType> SysEntitySchemaParentAsscTypeCollection {
			get {
				if (_SysEntitySchemaParentAsscTypeCollection == null) {
					_SysEntitySchemaParentAsscTypeCollection = base.CreateQuery<SysEntitySchemaParentAsscType>("SysEntitySchemaParentAsscTypeCollection");
				}
				return _SysEntitySchemaParentAsscTypeCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysEntitySchemaRecOprRightLvl> SysEntitySchemaRecOprRightLvlCollection {
			get {
				if (_SysEntitySchemaRecOprRightLvlCollection == null) {
					_SysEntitySchemaRecOprRightLvlCollection = base.CreateQuery<SysEntitySchemaRecOprRightLvl>("SysEntitySchemaRecOprRightLvlCollection");
				}
				return _SysEntitySchemaRecOprRightLvlCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysEntitySchemaRecRightSource> SysEntitySchemaRecRightSourceCollection {
			get {
				if (_SysEntitySchemaRecRightSourceCollection == null) {
					_SysEntitySchemaRecRightSourceCollection = base.CreateQuery<SysEntitySchemaRecRightSource>("SysEntitySchemaRecRightSourceCollection");
				}
				return _SysEntitySchemaRecRightSourceCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysEntitySchemaReference> SysEntitySchemaReferenceCollection {
			get {
				if (_SysEntitySchemaReferenceCollection == null) {
					_SysEntitySchemaReferenceCollection = base.CreateQuery<SysEntitySchemaReference>("SysEntitySchemaReferenceCollection");
				}
				return _SysEntitySchemaReferenceCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysExtServiceOperationRight> SysExtServiceOperationRightCollection {
			get {
				if (_SysExtServiceOperationRightCollection == null) {
					_SysExtServiceOperationRightCollection = base.CreateQuery<SysExtServiceOperationRight>("SysExtServiceOperationRightCollection");
				}
				return _SysExtServiceOperationRightCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysFuncRoleInOrgRole> SysFuncRoleInOrgRoleCollection {
			get {
				if (_SysFuncRoleInOrgRoleCollection == null) {
					_SysFuncRoleInOrgRoleCollection = base.CreateQuery<SysFuncRoleInOrgRole>("SysFuncRoleInOrgRoleCollection");
				}
				return _SysFuncRoleInOrgRoleCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysGridPageView> SysGridPageViewCollection {
			get {
				if (_SysGridPageViewCollection == null) {
					_SysGridPageViewCollection = base.CreateQuery<SysGridPageView>("SysGridPageViewCollection");
				}
				return _SysGridPageViewCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysStoringObjectState> SysStoringObjectStateCollection {
			get {
				if (_SysStoringObjectStateCollection == null) {
					_SysStoringObjectStateCollection = base.CreateQuery<SysStoringObjectState>("SysStoringObjectStateCollection");
				}
				return _SysStoringObjectStateCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysLastUserPassword> SysLastUserPasswordCollection {
			get {
				if (_SysLastUserPasswordCollection == null) {
					_SysLastUserPasswordCollection = base.CreateQuery<SysLastUserPassword>("SysLastUserPasswordCollection");
				}
				return _SysLastUserPasswordCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysLic> SysLicCollection {
			get {
				if (_SysLicCollection == null) {
					_SysLicCollection = base.CreateQuery<SysLic>("SysLicCollection");
				}
				return _SysLicCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysLicPackage> SysLicPackageCollection {
			get {
				if (_SysLicPackageCollection == null) {
					_SysLicPackageCollection = base.CreateQuery<SysLicPackage>("SysLicPackageCollection");
				}
				return _SysLicPackageCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysLicUser> SysLicUserCollection {
			get {
				if (_SysLicUserCollection == null) {
					_SysLicUserCollection = base.CreateQuery<SysLicUser>("SysLicUserCollection");
				}
				return _SysLicUserCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysLookup> SysLookupCollection {
			get {
				if (_SysLookupCollection == null) {
					_SysLookupCollection = base.CreateQuery<SysLookup>("SysLookupCollection");
				}
				return _SysLookupCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysLookupColumn> SysLookupColumnCollection {
			get {
				if (_SysLookupColumnCollection == null) {
					_SysLookupColumnCollection = base.CreateQuery<SysLookupColumn>("SysLookupColumnCollection");
				}
				return _SysLookupColumnCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysOrderDirection> SysOrderDirectionCollection {
			get {
				if (_SysOrderDirectionCollection == null) {
					_SysOrderDirectionCollection = base.CreateQuery<SysOrderDirection>("SysOrderDirectionCollection");
				}
				return _SysOrderDirectionCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysLookupSearchColumn> SysLookupSearchColumnCollection {
			get {
				if (_SysLookupSearchColumnCollection == null) {
					_SysLookupSearchColumnCollection = base.CreateQuery<SysLookupSearchColumn>("SysLookupSearchColumnCollection");
				}
				return _SysLookupSearchColumnCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleAction> SysModuleActionCollection {
			get {
				if (_SysModuleActionCollection == null) {
					_SysModuleActionCollection = base.CreateQuery<SysModuleAction>("SysModuleActionCollection");
				}
				return _SysModuleActionCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleActionType> SysModuleActionTypeCollection {
			get {
				if (_SysModuleActionTypeCollection == null) {
					_SysModuleActionTypeCollection = base.CreateQuery<SysModuleActionType>("SysModuleActionTypeCollection");
				}
				return _SysModuleActionTypeCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleActionLcz> SysModuleActionLczCollection {
			get {
				if (_SysModuleActionLczCollection == null) {
					_SysModuleActionLczCollection = base.CreateQuery<SysModuleActionLcz>("SysModuleActionLczCollection");
				}
				return _SysModuleActionLczCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleAnalyticsReport> SysModuleAnalyticsReportCollection {
			get {
				if (_SysModuleAnalyticsReportCollection == null) {
					_SysModuleAnalyticsReportCollection = base.CreateQuery<SysModuleAnalyticsReport>("SysModuleAnalyticsReportCollection");
				}
				return _SysModuleAnalyticsReportCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleAnalyticsReportLcz> SysModuleAnalyticsReportLczCollection {
			get {
				if (_SysModuleAnalyticsReportLczCollection == null) {
					_SysModuleAnalyticsReportLczCollection = base.CreateQuery<SysModuleAnalyticsReportLcz>("SysModuleAnalyticsReportLczCollection");
				}
				return _SysModuleAnalyticsReportLczCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleDetail> SysModuleDetailCollection {
			get {
				if (_SysModuleDetailCollection == null) {
					_SysModuleDetailCollection = base.CreateQuery<SysModuleDetail>("SysModuleDetailCollection");
				}
				return _SysModuleDetailCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleGrid> SysModuleGridCollection {
			get {
				if (_SysModuleGridCollection == null) {
					_SysModuleGridCollection = base.CreateQuery<SysModuleGrid>("SysModuleGridCollection");
				}
				return _SysModuleGridCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleDetailLcz> SysModuleDetailLczCollection {
			get {
				if (_SysModuleDetailLczCollection == null) {
					_SysModuleDetailLczCollection = base.CreateQuery<SysModuleDetailLcz>("SysModuleDetailLczCollection");
				}
				return _SysModuleDetailLczCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleDetailParentAssc> SysModuleDetailParentAsscCollection {
			get {
				if (_SysModuleDetailParentAsscCollection == null) {
					_SysModuleDetailParentAsscCollection = base.CreateQuery<SysModuleDetailParentAssc>("SysModuleDetailParentAsscCollection");
				}
				return _SysModuleDetailParentAsscCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysParentAssociationType> SysParentAssociationTypeCollection {
			get {
				if (_SysParentAssociationTypeCollection == null) {
					_SysParentAssociationTypeCollection = base.CreateQuery<SysParentAssociationType>("SysParentAssociationTypeCollection");
				}
				return _SysParentAssociationTypeCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleEditDetail> SysModuleEditDetailCollection {
			get {
				if (_SysModuleEditDetailCollection == null) {
					_SysModuleEditDetailCollection = base.CreateQuery<SysModuleEditDetail>("SysModuleEditDetailCollection");
				}
				return _SysModuleEditDetailCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleEditDetailLcz> SysModuleEditDetailLczCollection {
			get {
				if (_SysModuleEditDetailLczCollection == null) {
					_SysModuleEditDetailLczCollection = base.CreateQuery<SysModuleEditDetailLcz>("SysModuleEditDetailLczCollection");
				}
				return _SysModuleEditDetailLczCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleEditDetailParentAssc> SysModuleEditDetailParentAsscCollection {
			get {
				if (_SysModuleEditDetailParentAsscCollection == null) {
					_SysModuleEditDetailParentAsscCollection = base.CreateQuery<SysModuleEditDetailParentAssc>("SysModuleEditDetailParentAsscCollection");
				}
				return _SysModuleEditDetailParentAsscCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleEditLcz> SysModuleEditLczCollection {
			get {
				if (_SysModuleEditLczCollection == null) {
					_SysModuleEditLczCollection = base.CreateQuery<SysModuleEditLcz>("SysModuleEditLczCollection");
				}
				return _SysModuleEditLczCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleEntityInPortal> SysModuleEntityInPortalCollection {
			get {
				if (_SysModuleEntityInPortalCollection == null) {
					_SysModuleEntityInPortalCollection = base.CreateQuery<SysModuleEntityInPortal>("SysModuleEntityInPortalCollection");
				}
				return _SysModuleEntityInPortalCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysPortal> SysPortalCollection {
			get {
				if (_SysPortalCollection == null) {
					_SysPortalCollection = base.CreateQuery<SysPortal>("SysPortalCollection");
				}
				return _SysPortalCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleFolder> SysModuleFolderCollection {
			get {
				if (_SysModuleFolderCollection == null) {
					_SysModuleFolderCollection = base.CreateQuery<SysModuleFolder>("SysModuleFolderCollection");
				}
				return _SysModuleFolderCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleFolderLcz> SysModuleFolderLczCollection {
			get {
				if (_SysModuleFolderLczCollection == null) {
					_SysModuleFolderLczCollection = base.CreateQuery<SysModuleFolderLcz>("SysModuleFolderLczCollection");
				}
				return _SysModuleFolderLczCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleGridEditPage> SysModuleGridEditPageCollection {
			get {
				if (_SysModuleGridEditPageCollection == null) {
					_SysModuleGridEditPageCollection = base.CreateQuery<SysModuleGridEditPage>("SysModuleGridEditPageCollection");
				}
				return _SysModuleGridEditPageCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleGridView> SysModuleGridViewCollection {
			get {
				if (_SysModuleGridViewCollection == null) {
					_SysModuleGridViewCollection = base.CreateQuery<SysModuleGridView>("SysModuleGridViewCollection");
				}
				return _SysModuleGridViewCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleGridViewLcz> SysModuleGridViewLczCollection {
			get {
				if (_SysModuleGridViewLczCollection == null) {
					_SysModuleGridViewLczCollection = base.CreateQuery<SysModuleGridViewLcz>("SysModuleGridViewLczCollection");
				}
				return _SysModuleGridViewLczCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleInSysModuleFolder> SysModuleInSysModuleFolderCollection {
			get {
				if (_SysModuleInSysModuleFolderCollection == null) {
					_SysModuleInSysModuleFolderCollection = base.CreateQuery<SysModuleInSysModuleFolder>("SysModuleInSysModuleFolderCollection");
				}
				return _SysModuleInSysModuleFolderCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleInWorkplace> SysModuleInWorkplaceCollection {
			get {
				if (_SysModuleInWorkplaceCollection == null) {
					_SysModuleInWorkplaceCollection = base.CreateQuery<SysModuleInWorkplace>("SysModuleInWorkplaceCollection");
				}
				return _SysModuleInWorkplaceCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleLcz> SysModuleLczCollection {
			get {
				if (_SysModuleLczCollection == null) {
					_SysModuleLczCollection = base.CreateQuery<SysModuleLcz>("SysModuleLczCollection");
				}
				return _SysModuleLczCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModulePrimaryGrid> SysModulePrimaryGridCollection {
			get {
				if (_SysModulePrimaryGridCollection == null) {
					_SysModulePrimaryGridCollection = base.CreateQuery<SysModulePrimaryGrid>("SysModulePrimaryGridCollection");
				}
				return _SysModulePrimaryGridCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModulePrimaryGridLcz> SysModulePrimaryGridLczCollection {
			get {
				if (_SysModulePrimaryGridLczCollection == null) {
					_SysModulePrimaryGridLczCollection = base.CreateQuery<SysModulePrimaryGridLcz>("SysModulePrimaryGridLczCollection");
				}
				return _SysModulePrimaryGridLczCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleReport> SysModuleReportCollection {
			get {
				if (_SysModuleReportCollection == null) {
					_SysModuleReportCollection = base.CreateQuery<SysModuleReport>("SysModuleReportCollection");
				}
				return _SysModuleReportCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleReportType> SysModuleReportTypeCollection {
			get {
				if (_SysModuleReportTypeCollection == null) {
					_SysModuleReportTypeCollection = base.CreateQuery<SysModuleReportType>("SysModuleReportTypeCollection");
				}
				return _SysModuleReportTypeCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleReportInPackage> SysModuleReportInPackageCollection {
			get {
				if (_SysModuleReportInPackageCollection == null) {
					_SysModuleReportInPackageCollection = base.CreateQuery<SysModuleReportInPackage>("SysModuleReportInPackageCollection");
				}
				return _SysModuleReportInPackageCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleReportPackage> SysModuleReportPackageCollection {
			get {
				if (_SysModuleReportPackageCollection == null) {
					_SysModuleReportPackageCollection = base.CreateQuery<SysModuleReportPackage>("SysModuleReportPackageCollection");
				}
				return _SysModuleReportPackageCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleReportLcz> SysModuleReportLczCollection {
			get {
				if (_SysModuleReportLczCollection == null) {
					_SysModuleReportLczCollection = base.CreateQuery<SysModuleReportLcz>("SysModuleReportLczCollection");
				}
				return _SysModuleReportLczCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysModuleReportTable> SysModuleReportTableCollection {
			get {
				if (_SysModuleReportTableCollection == null) {
					_SysModuleReportTableCollection = base.CreateQuery<SysModuleReportTable>("SysModuleReportTableCollection");
				}
				return _SysModuleReportTableCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysMsgLib> SysMsgLibCollection {
			get {
				if (_SysMsgLibCollection == null) {
					_SysMsgLibCollection = base.CreateQuery<SysMsgLib>("SysMsgLibCollection");
				}
				return _SysMsgLibCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysMsgUserSettings> SysMsgUserSettingsCollection {
			get {
				if (_SysMsgUserSettingsCollection == null) {
					_SysMsgUserSettingsCollection = base.CreateQuery<SysMsgUserSettings>("SysMsgUserSettingsCollection");
				}
				return _SysMsgUserSettingsCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysMsgUserState> SysMsgUserStateCollection {
			get {
				if (_SysMsgUserStateCollection == null) {
					_SysMsgUserStateCollection = base.CreateQuery<SysMsgUserState>("SysMsgUserStateCollection");
				}
				return _SysMsgUserStateCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysMsgUserStateInLib> SysMsgUserStateInLibCollection {
			get {
				if (_SysMsgUserStateInLibCollection == null) {
					_SysMsgUserStateInLibCollection = base.CreateQuery<SysMsgUserStateInLib>("SysMsgUserStateInLibCollection");
				}
				return _SysMsgUserStateInLibCollection;
			}
		}

		[GeneratedCode("System.Data.Services.Design", "1.0.0")]
		public DataServiceQuery<SysMsgUserStateReason> SysMsgUserStateReasonCollection {
			get {
				if (_SysMsgUserStateReasonCollection == null) {
					_SysMsgUserStateReasonCollection = base.CreateQuery<SysMsgUserStateReason>("SysMsgUserStateReasonCollection");
				}
				return _SysMsgUserStateReasonCollection;
			}
		}
	}
}
