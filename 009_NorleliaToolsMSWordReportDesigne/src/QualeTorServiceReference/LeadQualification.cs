namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference {
    [System.Data.Services.Common.EntitySetAttribute("LeadQualificationCollection")]
    [System.Data.Services.Common.DataServiceKeyAttribute("Id")]
    public partial class LeadQualification : System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Create a new LeadQualification object.
        /// </summary>
        /// <param name="iD">Initial value of the Id property.</param>
        public static LeadQualification CreateLeadQualification(System.Guid ID) {
            LeadQualification leadQualification = new LeadQualification();
            leadQualification.Id = ID;
            return leadQualification;
        }
        /// <summary>
        /// There are no comments for Property Id in the schema.
        /// </summary>
        public System.Guid Id {
            get {
                return this._Id;
            }
            set {
                this.OnIdChanging(value);
                this._Id = value;
                this.OnIdChanged();
                this.OnPropertyChanged("Id");
            }
        }
        private System.Guid _Id;
        partial void OnIdChanging(System.Guid value);
        partial void OnIdChanged();
        /// <summary>
        /// There are no comments for Property Name in the schema.
        /// </summary>
        public string Name {
            get {
                return this._Name;
            }
            set {
                this.OnNameChanging(value);
                this._Name = value;
                this.OnNameChanged();
                this.OnPropertyChanged("Name");
            }
        }
        private string _Name;
        partial void OnNameChanging(string value);
        partial void OnNameChanged();
        /// <summary>
        /// There are no comments for Property CreatedOn in the schema.
        /// </summary>
        public System.Nullable<System.DateTime> CreatedOn {
            get {
                return this._CreatedOn;
            }
            set {
                this.OnCreatedOnChanging(value);
                this._CreatedOn = value;
                this.OnCreatedOnChanged();
                this.OnPropertyChanged("CreatedOn");
            }
        }
        private System.Nullable<System.DateTime> _CreatedOn;
        partial void OnCreatedOnChanging(System.Nullable<System.DateTime> value);
        partial void OnCreatedOnChanged();
        /// <summary>
        /// There are no comments for Property CreatedById in the schema.
        /// </summary>
        public System.Nullable<System.Guid> CreatedById {
            get {
                return this._CreatedById;
            }
            set {
                this.OnCreatedByIdChanging(value);
                this._CreatedById = value;
                this.OnCreatedByIdChanged();
                this.OnPropertyChanged("CreatedById");
            }
        }
        private System.Nullable<System.Guid> _CreatedById;
        partial void OnCreatedByIdChanging(System.Nullable<System.Guid> value);
        partial void OnCreatedByIdChanged();
        /// <summary>
        /// There are no comments for Property ModifiedOn in the schema.
        /// </summary>
        public System.Nullable<System.DateTime> ModifiedOn {
            get {
                return this._ModifiedOn;
            }
            set {
                this.OnModifiedOnChanging(value);
                this._ModifiedOn = value;
                this.OnModifiedOnChanged();
                this.OnPropertyChanged("ModifiedOn");
            }
        }
        private System.Nullable<System.DateTime> _ModifiedOn;
        partial void OnModifiedOnChanging(System.Nullable<System.DateTime> value);
        partial void OnModifiedOnChanged();
        /// <summary>
        /// There are no comments for Property ModifiedById in the schema.
        /// </summary>
        public System.Nullable<System.Guid> ModifiedById {
            get {
                return this._ModifiedById;
            }
            set {
                this.OnModifiedByIdChanging(value);
                this._ModifiedById = value;
                this.OnModifiedByIdChanged();
                this.OnPropertyChanged("ModifiedById");
            }
        }
        private System.Nullable<System.Guid> _ModifiedById;
        partial void OnModifiedByIdChanging(System.Nullable<System.Guid> value);
        partial void OnModifiedByIdChanged();
        /// <summary>
        /// There are no comments for Property ProcessListeners in the schema.
        /// </summary>
        public System.Nullable<int> ProcessListeners {
            get {
                return this._ProcessListeners;
            }
            set {
                this.OnProcessListenersChanging(value);
                this._ProcessListeners = value;
                this.OnProcessListenersChanged();
                this.OnPropertyChanged("ProcessListeners");
            }
        }
        private System.Nullable<int> _ProcessListeners;
        partial void OnProcessListenersChanging(System.Nullable<int> value);
        partial void OnProcessListenersChanged();
        /// <summary>
        /// There are no comments for Property ContactBusinessPhone in the schema.
        /// </summary>
        public string ContactBusinessPhone {
            get {
                return this._ContactBusinessPhone;
            }
            set {
                this.OnContactBusinessPhoneChanging(value);
                this._ContactBusinessPhone = value;
                this.OnContactBusinessPhoneChanged();
                this.OnPropertyChanged("ContactBusinessPhone");
            }
        }
        private string _ContactBusinessPhone;
        partial void OnContactBusinessPhoneChanging(string value);
        partial void OnContactBusinessPhoneChanged();
        /// <summary>
        /// There are no comments for Property ContactMobilePhone in the schema.
        /// </summary>
        public string ContactMobilePhone {
            get {
                return this._ContactMobilePhone;
            }
            set {
                this.OnContactMobilePhoneChanging(value);
                this._ContactMobilePhone = value;
                this.OnContactMobilePhoneChanged();
                this.OnPropertyChanged("ContactMobilePhone");
            }
        }
        private string _ContactMobilePhone;
        partial void OnContactMobilePhoneChanging(string value);
        partial void OnContactMobilePhoneChanged();
        /// <summary>
        /// There are no comments for Property ContactEmail in the schema.
        /// </summary>
        public string ContactEmail {
            get {
                return this._ContactEmail;
            }
            set {
                this.OnContactEmailChanging(value);
                this._ContactEmail = value;
                this.OnContactEmailChanged();
                this.OnPropertyChanged("ContactEmail");
            }
        }
        private string _ContactEmail;
        partial void OnContactEmailChanging(string value);
        partial void OnContactEmailChanged();
        /// <summary>
        /// There are no comments for Property AccountBusinessPhone in the schema.
        /// </summary>
        public string AccountBusinessPhone {
            get {
                return this._AccountBusinessPhone;
            }
            set {
                this.OnAccountBusinessPhoneChanging(value);
                this._AccountBusinessPhone = value;
                this.OnAccountBusinessPhoneChanged();
                this.OnPropertyChanged("AccountBusinessPhone");
            }
        }
        private string _AccountBusinessPhone;
        partial void OnAccountBusinessPhoneChanging(string value);
        partial void OnAccountBusinessPhoneChanged();
        /// <summary>
        /// There are no comments for Property AccountFax in the schema.
        /// </summary>
        public string AccountFax {
            get {
                return this._AccountFax;
            }
            set {
                this.OnAccountFaxChanging(value);
                this._AccountFax = value;
                this.OnAccountFaxChanged();
                this.OnPropertyChanged("AccountFax");
            }
        }
        private string _AccountFax;
        partial void OnAccountFaxChanging(string value);
        partial void OnAccountFaxChanged();
        /// <summary>
        /// There are no comments for Property AccountWebsite in the schema.
        /// </summary>
        public string AccountWebsite {
            get {
                return this._AccountWebsite;
            }
            set {
                this.OnAccountWebsiteChanging(value);
                this._AccountWebsite = value;
                this.OnAccountWebsiteChanged();
                this.OnPropertyChanged("AccountWebsite");
            }
        }
        private string _AccountWebsite;
        partial void OnAccountWebsiteChanging(string value);
        partial void OnAccountWebsiteChanged();
        /// <summary>
        /// There are no comments for Property ContactId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> ContactId {
            get {
                return this._ContactId;
            }
            set {
                this.OnContactIdChanging(value);
                this._ContactId = value;
                this.OnContactIdChanged();
                this.OnPropertyChanged("ContactId");
            }
        }
        private System.Nullable<System.Guid> _ContactId;
        partial void OnContactIdChanging(System.Nullable<System.Guid> value);
        partial void OnContactIdChanged();
        /// <summary>
        /// There are no comments for Property AccountId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> AccountId {
            get {
                return this._AccountId;
            }
            set {
                this.OnAccountIdChanging(value);
                this._AccountId = value;
                this.OnAccountIdChanged();
                this.OnPropertyChanged("AccountId");
            }
        }
        private System.Nullable<System.Guid> _AccountId;
        partial void OnAccountIdChanging(System.Nullable<System.Guid> value);
        partial void OnAccountIdChanged();
        /// <summary>
        /// There are no comments for Property GenderId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> GenderId {
            get {
                return this._GenderId;
            }
            set {
                this.OnGenderIdChanging(value);
                this._GenderId = value;
                this.OnGenderIdChanged();
                this.OnPropertyChanged("GenderId");
            }
        }
        private System.Nullable<System.Guid> _GenderId;
        partial void OnGenderIdChanging(System.Nullable<System.Guid> value);
        partial void OnGenderIdChanged();
        /// <summary>
        /// There are no comments for Property FullJobTitle in the schema.
        /// </summary>
        public string FullJobTitle {
            get {
                return this._FullJobTitle;
            }
            set {
                this.OnFullJobTitleChanging(value);
                this._FullJobTitle = value;
                this.OnFullJobTitleChanged();
                this.OnPropertyChanged("FullJobTitle");
            }
        }
        private string _FullJobTitle;
        partial void OnFullJobTitleChanging(string value);
        partial void OnFullJobTitleChanged();
        /// <summary>
        /// There are no comments for Property LeadContactName in the schema.
        /// </summary>
        public string LeadContactName {
            get {
                return this._LeadContactName;
            }
            set {
                this.OnLeadContactNameChanging(value);
                this._LeadContactName = value;
                this.OnLeadContactNameChanged();
                this.OnPropertyChanged("LeadContactName");
            }
        }
        private string _LeadContactName;
        partial void OnLeadContactNameChanging(string value);
        partial void OnLeadContactNameChanged();
        /// <summary>
        /// There are no comments for Property JobId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> JobId {
            get {
                return this._JobId;
            }
            set {
                this.OnJobIdChanging(value);
                this._JobId = value;
                this.OnJobIdChanged();
                this.OnPropertyChanged("JobId");
            }
        }
        private System.Nullable<System.Guid> _JobId;
        partial void OnJobIdChanging(System.Nullable<System.Guid> value);
        partial void OnJobIdChanged();
        /// <summary>
        /// There are no comments for Property DepartmentId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> DepartmentId {
            get {
                return this._DepartmentId;
            }
            set {
                this.OnDepartmentIdChanging(value);
                this._DepartmentId = value;
                this.OnDepartmentIdChanged();
                this.OnPropertyChanged("DepartmentId");
            }
        }
        private System.Nullable<System.Guid> _DepartmentId;
        partial void OnDepartmentIdChanging(System.Nullable<System.Guid> value);
        partial void OnDepartmentIdChanged();
        /// <summary>
        /// There are no comments for Property SalutationId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> SalutationId {
            get {
                return this._SalutationId;
            }
            set {
                this.OnSalutationIdChanging(value);
                this._SalutationId = value;
                this.OnSalutationIdChanged();
                this.OnPropertyChanged("SalutationId");
            }
        }
        private System.Nullable<System.Guid> _SalutationId;
        partial void OnSalutationIdChanging(System.Nullable<System.Guid> value);
        partial void OnSalutationIdChanged();
        /// <summary>
        /// There are no comments for Property Dear in the schema.
        /// </summary>
        public string Dear {
            get {
                return this._Dear;
            }
            set {
                this.OnDearChanging(value);
                this._Dear = value;
                this.OnDearChanged();
                this.OnPropertyChanged("Dear");
            }
        }
        private string _Dear;
        partial void OnDearChanging(string value);
        partial void OnDearChanged();
        /// <summary>
        /// There are no comments for Property AnnualRevenueId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> AnnualRevenueId {
            get {
                return this._AnnualRevenueId;
            }
            set {
                this.OnAnnualRevenueIdChanging(value);
                this._AnnualRevenueId = value;
                this.OnAnnualRevenueIdChanged();
                this.OnPropertyChanged("AnnualRevenueId");
            }
        }
        private System.Nullable<System.Guid> _AnnualRevenueId;
        partial void OnAnnualRevenueIdChanging(System.Nullable<System.Guid> value);
        partial void OnAnnualRevenueIdChanged();
        /// <summary>
        /// There are no comments for Property EmployeesNumberId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> EmployeesNumberId {
            get {
                return this._EmployeesNumberId;
            }
            set {
                this.OnEmployeesNumberIdChanging(value);
                this._EmployeesNumberId = value;
                this.OnEmployeesNumberIdChanged();
                this.OnPropertyChanged("EmployeesNumberId");
            }
        }
        private System.Nullable<System.Guid> _EmployeesNumberId;
        partial void OnEmployeesNumberIdChanging(System.Nullable<System.Guid> value);
        partial void OnEmployeesNumberIdChanged();
        /// <summary>
        /// There are no comments for Property AccountCategoryId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> AccountCategoryId {
            get {
                return this._AccountCategoryId;
            }
            set {
                this.OnAccountCategoryIdChanging(value);
                this._AccountCategoryId = value;
                this.OnAccountCategoryIdChanged();
                this.OnPropertyChanged("AccountCategoryId");
            }
        }
        private System.Nullable<System.Guid> _AccountCategoryId;
        partial void OnAccountCategoryIdChanging(System.Nullable<System.Guid> value);
        partial void OnAccountCategoryIdChanged();
        /// <summary>
        /// There are no comments for Property IndustryId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> IndustryId {
            get {
                return this._IndustryId;
            }
            set {
                this.OnIndustryIdChanging(value);
                this._IndustryId = value;
                this.OnIndustryIdChanged();
                this.OnPropertyChanged("IndustryId");
            }
        }
        private System.Nullable<System.Guid> _IndustryId;
        partial void OnIndustryIdChanging(System.Nullable<System.Guid> value);
        partial void OnIndustryIdChanged();
        /// <summary>
        /// There are no comments for Property OwnershipId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> OwnershipId {
            get {
                return this._OwnershipId;
            }
            set {
                this.OnOwnershipIdChanging(value);
                this._OwnershipId = value;
                this.OnOwnershipIdChanged();
                this.OnPropertyChanged("OwnershipId");
            }
        }
        private System.Nullable<System.Guid> _OwnershipId;
        partial void OnOwnershipIdChanging(System.Nullable<System.Guid> value);
        partial void OnOwnershipIdChanged();
        /// <summary>
        /// There are no comments for Property LeadAccountName in the schema.
        /// </summary>
        public string LeadAccountName {
            get {
                return this._LeadAccountName;
            }
            set {
                this.OnLeadAccountNameChanging(value);
                this._LeadAccountName = value;
                this.OnLeadAccountNameChanged();
                this.OnPropertyChanged("LeadAccountName");
            }
        }
        private string _LeadAccountName;
        partial void OnLeadAccountNameChanging(string value);
        partial void OnLeadAccountNameChanged();
        /// <summary>
        /// There are no comments for Property DecisionRoleId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> DecisionRoleId {
            get {
                return this._DecisionRoleId;
            }
            set {
                this.OnDecisionRoleIdChanging(value);
                this._DecisionRoleId = value;
                this.OnDecisionRoleIdChanged();
                this.OnPropertyChanged("DecisionRoleId");
            }
        }
        private System.Nullable<System.Guid> _DecisionRoleId;
        partial void OnDecisionRoleIdChanging(System.Nullable<System.Guid> value);
        partial void OnDecisionRoleIdChanged();
        /// <summary>
        /// There are no comments for Property LeadTypeId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> LeadTypeId {
            get {
                return this._LeadTypeId;
            }
            set {
                this.OnLeadTypeIdChanging(value);
                this._LeadTypeId = value;
                this.OnLeadTypeIdChanged();
                this.OnPropertyChanged("LeadTypeId");
            }
        }
        private System.Nullable<System.Guid> _LeadTypeId;
        partial void OnLeadTypeIdChanging(System.Nullable<System.Guid> value);
        partial void OnLeadTypeIdChanged();
        /// <summary>
        /// There are no comments for Property LeadTypeRipenessId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> LeadTypeRipenessId {
            get {
                return this._LeadTypeRipenessId;
            }
            set {
                this.OnLeadTypeRipenessIdChanging(value);
                this._LeadTypeRipenessId = value;
                this.OnLeadTypeRipenessIdChanged();
                this.OnPropertyChanged("LeadTypeRipenessId");
            }
        }
        private System.Nullable<System.Guid> _LeadTypeRipenessId;
        partial void OnLeadTypeRipenessIdChanging(System.Nullable<System.Guid> value);
        partial void OnLeadTypeRipenessIdChanged();
        /// <summary>
        /// There are no comments for Property LeadContactAddressTypeId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> LeadContactAddressTypeId {
            get {
                return this._LeadContactAddressTypeId;
            }
            set {
                this.OnLeadContactAddressTypeIdChanging(value);
                this._LeadContactAddressTypeId = value;
                this.OnLeadContactAddressTypeIdChanged();
                this.OnPropertyChanged("LeadContactAddressTypeId");
            }
        }
        private System.Nullable<System.Guid> _LeadContactAddressTypeId;
        partial void OnLeadContactAddressTypeIdChanging(System.Nullable<System.Guid> value);
        partial void OnLeadContactAddressTypeIdChanged();
        /// <summary>
        /// There are no comments for Property LeadContactCountryId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> LeadContactCountryId {
            get {
                return this._LeadContactCountryId;
            }
            set {
                this.OnLeadContactCountryIdChanging(value);
                this._LeadContactCountryId = value;
                this.OnLeadContactCountryIdChanged();
                this.OnPropertyChanged("LeadContactCountryId");
            }
        }
        private System.Nullable<System.Guid> _LeadContactCountryId;
        partial void OnLeadContactCountryIdChanging(System.Nullable<System.Guid> value);
        partial void OnLeadContactCountryIdChanged();
        /// <summary>
        /// There are no comments for Property LeadContactRegionId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> LeadContactRegionId {
            get {
                return this._LeadContactRegionId;
            }
            set {
                this.OnLeadContactRegionIdChanging(value);
                this._LeadContactRegionId = value;
                this.OnLeadContactRegionIdChanged();
                this.OnPropertyChanged("LeadContactRegionId");
            }
        }
        private System.Nullable<System.Guid> _LeadContactRegionId;
        partial void OnLeadContactRegionIdChanging(System.Nullable<System.Guid> value);
        partial void OnLeadContactRegionIdChanged();
        /// <summary>
        /// There are no comments for Property LeadContactCityId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> LeadContactCityId {
            get {
                return this._LeadContactCityId;
            }
            set {
                this.OnLeadContactCityIdChanging(value);
                this._LeadContactCityId = value;
                this.OnLeadContactCityIdChanged();
                this.OnPropertyChanged("LeadContactCityId");
            }
        }
        private System.Nullable<System.Guid> _LeadContactCityId;
        partial void OnLeadContactCityIdChanging(System.Nullable<System.Guid> value);
        partial void OnLeadContactCityIdChanged();
        /// <summary>
        /// There are no comments for Property LeadContactZip in the schema.
        /// </summary>
        public string LeadContactZip {
            get {
                return this._LeadContactZip;
            }
            set {
                this.OnLeadContactZipChanging(value);
                this._LeadContactZip = value;
                this.OnLeadContactZipChanged();
                this.OnPropertyChanged("LeadContactZip");
            }
        }
        private string _LeadContactZip;
        partial void OnLeadContactZipChanging(string value);
        partial void OnLeadContactZipChanged();
        /// <summary>
        /// There are no comments for Property LeadContactAddress in the schema.
        /// </summary>
        public string LeadContactAddress {
            get {
                return this._LeadContactAddress;
            }
            set {
                this.OnLeadContactAddressChanging(value);
                this._LeadContactAddress = value;
                this.OnLeadContactAddressChanged();
                this.OnPropertyChanged("LeadContactAddress");
            }
        }
        private string _LeadContactAddress;
        partial void OnLeadContactAddressChanging(string value);
        partial void OnLeadContactAddressChanged();
        /// <summary>
        /// There are no comments for Property LeadSourceId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> LeadSourceId {
            get {
                return this._LeadSourceId;
            }
            set {
                this.OnLeadSourceIdChanging(value);
                this._LeadSourceId = value;
                this.OnLeadSourceIdChanged();
                this.OnPropertyChanged("LeadSourceId");
            }
        }
        private System.Nullable<System.Guid> _LeadSourceId;
        partial void OnLeadSourceIdChanging(System.Nullable<System.Guid> value);
        partial void OnLeadSourceIdChanged();
        /// <summary>
        /// There are no comments for Property LeadAccountAddressTypeId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> LeadAccountAddressTypeId {
            get {
                return this._LeadAccountAddressTypeId;
            }
            set {
                this.OnLeadAccountAddressTypeIdChanging(value);
                this._LeadAccountAddressTypeId = value;
                this.OnLeadAccountAddressTypeIdChanged();
                this.OnPropertyChanged("LeadAccountAddressTypeId");
            }
        }
        private System.Nullable<System.Guid> _LeadAccountAddressTypeId;
        partial void OnLeadAccountAddressTypeIdChanging(System.Nullable<System.Guid> value);
        partial void OnLeadAccountAddressTypeIdChanged();
        /// <summary>
        /// There are no comments for Property LeadAccountCountryId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> LeadAccountCountryId {
            get {
                return this._LeadAccountCountryId;
            }
            set {
                this.OnLeadAccountCountryIdChanging(value);
                this._LeadAccountCountryId = value;
                this.OnLeadAccountCountryIdChanged();
                this.OnPropertyChanged("LeadAccountCountryId");
            }
        }
        private System.Nullable<System.Guid> _LeadAccountCountryId;
        partial void OnLeadAccountCountryIdChanging(System.Nullable<System.Guid> value);
        partial void OnLeadAccountCountryIdChanged();
        /// <summary>
        /// There are no comments for Property LeadAccountRegionId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> LeadAccountRegionId {
            get {
                return this._LeadAccountRegionId;
            }
            set {
                this.OnLeadAccountRegionIdChanging(value);
                this._LeadAccountRegionId = value;
                this.OnLeadAccountRegionIdChanged();
                this.OnPropertyChanged("LeadAccountRegionId");
            }
        }
        private System.Nullable<System.Guid> _LeadAccountRegionId;
        partial void OnLeadAccountRegionIdChanging(System.Nullable<System.Guid> value);
        partial void OnLeadAccountRegionIdChanged();
        /// <summary>
        /// There are no comments for Property LeadAccountCityId in the schema.
        /// </summary>
        public System.Nullable<System.Guid> LeadAccountCityId {
            get {
                return this._LeadAccountCityId;
            }
            set {
                this.OnLeadAccountCityIdChanging(value);
                this._LeadAccountCityId = value;
                this.OnLeadAccountCityIdChanged();
                this.OnPropertyChanged("LeadAccountCityId");
            }
        }
        private System.Nullable<System.Guid> _LeadAccountCityId;
        partial void OnLeadAccountCityIdChanging(System.Nullable<System.Guid> value);
        partial void OnLeadAccountCityIdChanged();
        /// <summary>
        /// There are no comments for Property LeadAccountZip in the schema.
        /// </summary>
        public string LeadAccountZip {
            get {
                return this._LeadAccountZip;
            }
            set {
                this.OnLeadAccountZipChanging(value);
                this._LeadAccountZip = value;
                this.OnLeadAccountZipChanged();
                this.OnPropertyChanged("LeadAccountZip");
            }
        }
        private string _LeadAccountZip;
        partial void OnLeadAccountZipChanging(string value);
        partial void OnLeadAccountZipChanged();
        /// <summary>
        /// There are no comments for Property LeadAccountAddress in the schema.
        /// </summary>
        public string LeadAccountAddress {
            get {
                return this._LeadAccountAddress;
            }
            set {
                this.OnLeadAccountAddressChanging(value);
                this._LeadAccountAddress = value;
                this.OnLeadAccountAddressChanged();
                this.OnPropertyChanged("LeadAccountAddress");
            }
        }
        private string _LeadAccountAddress;
        partial void OnLeadAccountAddressChanging(string value);
        partial void OnLeadAccountAddressChanged();
        /// <summary>
        /// There are no comments for Property CreatedBy in the schema.
        /// </summary>
        public Contact CreatedBy {
            get {
                return this._CreatedBy;
            }
            set {
                this.OnCreatedByChanging(value);
                this._CreatedBy = value;
                this.OnCreatedByChanged();
                this.OnPropertyChanged("CreatedBy");
            }
        }
        private Contact _CreatedBy;
        partial void OnCreatedByChanging(Contact value);
        partial void OnCreatedByChanged();
        /// <summary>
        /// There are no comments for Property ModifiedBy in the schema.
        /// </summary>
        public Contact ModifiedBy {
            get {
                return this._ModifiedBy;
            }
            set {
                this.OnModifiedByChanging(value);
                this._ModifiedBy = value;
                this.OnModifiedByChanged();
                this.OnPropertyChanged("ModifiedBy");
            }
        }
        private Contact _ModifiedBy;
        partial void OnModifiedByChanging(Contact value);
        partial void OnModifiedByChanged();
        /// <summary>
        /// There are no comments for Property Contact in the schema.
        /// </summary>
        public Contact Contact {
            get {
                return this._Contact;
            }
            set {
                this.OnContactChanging(value);
                this._Contact = value;
                this.OnContactChanged();
                this.OnPropertyChanged("Contact");
            }
        }
        private Contact _Contact;
        partial void OnContactChanging(Contact value);
        partial void OnContactChanged();
        /// <summary>
        /// There are no comments for Property Account in the schema.
        /// </summary>
        public Account Account {
            get {
                return this._Account;
            }
            set {
                this.OnAccountChanging(value);
                this._Account = value;
                this.OnAccountChanged();
                this.OnPropertyChanged("Account");
            }
        }
        private Account _Account;
        partial void OnAccountChanging(Account value);
        partial void OnAccountChanged();
        /// <summary>
        /// There are no comments for Property Gender in the schema.
        /// </summary>
        public Gender Gender {
            get {
                return this._Gender;
            }
            set {
                this.OnGenderChanging(value);
                this._Gender = value;
                this.OnGenderChanged();
                this.OnPropertyChanged("Gender");
            }
        }
        private Gender _Gender;
        partial void OnGenderChanging(Gender value);
        partial void OnGenderChanged();
        /// <summary>
        /// There are no comments for Property Job in the schema.
        /// </summary>
        public Job Job {
            get {
                return this._Job;
            }
            set {
                this.OnJobChanging(value);
                this._Job = value;
                this.OnJobChanged();
                this.OnPropertyChanged("Job");
            }
        }
        private Job _Job;
        partial void OnJobChanging(Job value);
        partial void OnJobChanged();
        /// <summary>
        /// There are no comments for Property Department in the schema.
        /// </summary>
        public Department Department {
            get {
                return this._Department;
            }
            set {
                this.OnDepartmentChanging(value);
                this._Department = value;
                this.OnDepartmentChanged();
                this.OnPropertyChanged("Department");
            }
        }
        private Department _Department;
        partial void OnDepartmentChanging(Department value);
        partial void OnDepartmentChanged();
        /// <summary>
        /// There are no comments for Property Salutation in the schema.
        /// </summary>
        public ContactSalutationType Salutation {
            get {
                return this._Salutation;
            }
            set {
                this.OnSalutationChanging(value);
                this._Salutation = value;
                this.OnSalutationChanged();
                this.OnPropertyChanged("Salutation");
            }
        }
        private ContactSalutationType _Salutation;
        partial void OnSalutationChanging(ContactSalutationType value);
        partial void OnSalutationChanged();
        /// <summary>
        /// There are no comments for Property AnnualRevenue in the schema.
        /// </summary>
        public AccountAnnualRevenue AnnualRevenue {
            get {
                return this._AnnualRevenue;
            }
            set {
                this.OnAnnualRevenueChanging(value);
                this._AnnualRevenue = value;
                this.OnAnnualRevenueChanged();
                this.OnPropertyChanged("AnnualRevenue");
            }
        }
        private AccountAnnualRevenue _AnnualRevenue;
        partial void OnAnnualRevenueChanging(AccountAnnualRevenue value);
        partial void OnAnnualRevenueChanged();
        /// <summary>
        /// There are no comments for Property EmployeesNumber in the schema.
        /// </summary>
        public AccountEmployeesNumber EmployeesNumber {
            get {
                return this._EmployeesNumber;
            }
            set {
                this.OnEmployeesNumberChanging(value);
                this._EmployeesNumber = value;
                this.OnEmployeesNumberChanged();
                this.OnPropertyChanged("EmployeesNumber");
            }
        }
        private AccountEmployeesNumber _EmployeesNumber;
        partial void OnEmployeesNumberChanging(AccountEmployeesNumber value);
        partial void OnEmployeesNumberChanged();
        /// <summary>
        /// There are no comments for Property AccountCategory in the schema.
        /// </summary>
        public AccountCategory AccountCategory {
            get {
                return this._AccountCategory;
            }
            set {
                this.OnAccountCategoryChanging(value);
                this._AccountCategory = value;
                this.OnAccountCategoryChanged();
                this.OnPropertyChanged("AccountCategory");
            }
        }
        private AccountCategory _AccountCategory;
        partial void OnAccountCategoryChanging(AccountCategory value);
        partial void OnAccountCategoryChanged();
        /// <summary>
        /// There are no comments for Property Industry in the schema.
        /// </summary>
        public AccountIndustry Industry {
            get {
                return this._Industry;
            }
            set {
                this.OnIndustryChanging(value);
                this._Industry = value;
                this.OnIndustryChanged();
                this.OnPropertyChanged("Industry");
            }
        }
        private AccountIndustry _Industry;
        partial void OnIndustryChanging(AccountIndustry value);
        partial void OnIndustryChanged();
        /// <summary>
        /// There are no comments for Property Ownership in the schema.
        /// </summary>
        public AccountOwnership Ownership {
            get {
                return this._Ownership;
            }
            set {
                this.OnOwnershipChanging(value);
                this._Ownership = value;
                this.OnOwnershipChanged();
                this.OnPropertyChanged("Ownership");
            }
        }
        private AccountOwnership _Ownership;
        partial void OnOwnershipChanging(AccountOwnership value);
        partial void OnOwnershipChanged();
        /// <summary>
        /// There are no comments for Property DecisionRole in the schema.
        /// </summary>
        public ContactDecisionRole DecisionRole {
            get {
                return this._DecisionRole;
            }
            set {
                this.OnDecisionRoleChanging(value);
                this._DecisionRole = value;
                this.OnDecisionRoleChanged();
                this.OnPropertyChanged("DecisionRole");
            }
        }
        private ContactDecisionRole _DecisionRole;
        partial void OnDecisionRoleChanging(ContactDecisionRole value);
        partial void OnDecisionRoleChanged();
        /// <summary>
        /// There are no comments for Property LeadType in the schema.
        /// </summary>
        public LeadType LeadType {
            get {
                return this._LeadType;
            }
            set {
                this.OnLeadTypeChanging(value);
                this._LeadType = value;
                this.OnLeadTypeChanged();
                this.OnPropertyChanged("LeadType");
            }
        }
        private LeadType _LeadType;
        partial void OnLeadTypeChanging(LeadType value);
        partial void OnLeadTypeChanged();
        /// <summary>
        /// There are no comments for Property LeadTypeRipeness in the schema.
        /// </summary>
        public LeadTypeStatus LeadTypeRipeness {
            get {
                return this._LeadTypeRipeness;
            }
            set {
                this.OnLeadTypeRipenessChanging(value);
                this._LeadTypeRipeness = value;
                this.OnLeadTypeRipenessChanged();
                this.OnPropertyChanged("LeadTypeRipeness");
            }
        }
        private LeadTypeStatus _LeadTypeRipeness;
        partial void OnLeadTypeRipenessChanging(LeadTypeStatus value);
        partial void OnLeadTypeRipenessChanged();
        /// <summary>
        /// There are no comments for Property LeadContactAddressType in the schema.
        /// </summary>
        public AddressType LeadContactAddressType {
            get {
                return this._LeadContactAddressType;
            }
            set {
                this.OnLeadContactAddressTypeChanging(value);
                this._LeadContactAddressType = value;
                this.OnLeadContactAddressTypeChanged();
                this.OnPropertyChanged("LeadContactAddressType");
            }
        }
        private AddressType _LeadContactAddressType;
        partial void OnLeadContactAddressTypeChanging(AddressType value);
        partial void OnLeadContactAddressTypeChanged();
        /// <summary>
        /// There are no comments for Property LeadContactCountry in the schema.
        /// </summary>
        public Country LeadContactCountry {
            get {
                return this._LeadContactCountry;
            }
            set {
                this.OnLeadContactCountryChanging(value);
                this._LeadContactCountry = value;
                this.OnLeadContactCountryChanged();
                this.OnPropertyChanged("LeadContactCountry");
            }
        }
        private Country _LeadContactCountry;
        partial void OnLeadContactCountryChanging(Country value);
        partial void OnLeadContactCountryChanged();
        /// <summary>
        /// There are no comments for Property LeadContactRegion in the schema.
        /// </summary>
        public Region LeadContactRegion {
            get {
                return this._LeadContactRegion;
            }
            set {
                this.OnLeadContactRegionChanging(value);
                this._LeadContactRegion = value;
                this.OnLeadContactRegionChanged();
                this.OnPropertyChanged("LeadContactRegion");
            }
        }
        private Region _LeadContactRegion;
        partial void OnLeadContactRegionChanging(Region value);
        partial void OnLeadContactRegionChanged();
        /// <summary>
        /// There are no comments for Property LeadContactCity in the schema.
        /// </summary>
        public City LeadContactCity {
            get {
                return this._LeadContactCity;
            }
            set {
                this.OnLeadContactCityChanging(value);
                this._LeadContactCity = value;
                this.OnLeadContactCityChanged();
                this.OnPropertyChanged("LeadContactCity");
            }
        }
        private City _LeadContactCity;
        partial void OnLeadContactCityChanging(City value);
        partial void OnLeadContactCityChanged();
        /// <summary>
        /// There are no comments for Property LeadSource in the schema.
        /// </summary>
        public InformationSource LeadSource {
            get {
                return this._LeadSource;
            }
            set {
                this.OnLeadSourceChanging(value);
                this._LeadSource = value;
                this.OnLeadSourceChanged();
                this.OnPropertyChanged("LeadSource");
            }
        }
        private InformationSource _LeadSource;
        partial void OnLeadSourceChanging(InformationSource value);
        partial void OnLeadSourceChanged();
        /// <summary>
        /// There are no comments for Property LeadAccountAddressType in the schema.
        /// </summary>
        public AddressType LeadAccountAddressType {
            get {
                return this._LeadAccountAddressType;
            }
            set {
                this.OnLeadAccountAddressTypeChanging(value);
                this._LeadAccountAddressType = value;
                this.OnLeadAccountAddressTypeChanged();
                this.OnPropertyChanged("LeadAccountAddressType");
            }
        }
        private AddressType _LeadAccountAddressType;
        partial void OnLeadAccountAddressTypeChanging(AddressType value);
        partial void OnLeadAccountAddressTypeChanged();
        /// <summary>
        /// There are no comments for Property LeadAccountCountry in the schema.
        /// </summary>
        public Country LeadAccountCountry {
            get {
                return this._LeadAccountCountry;
            }
            set {
                this.OnLeadAccountCountryChanging(value);
                this._LeadAccountCountry = value;
                this.OnLeadAccountCountryChanged();
                this.OnPropertyChanged("LeadAccountCountry");
            }
        }
        private Country _LeadAccountCountry;
        partial void OnLeadAccountCountryChanging(Country value);
        partial void OnLeadAccountCountryChanged();
        /// <summary>
        /// There are no comments for Property LeadAccountRegion in the schema.
        /// </summary>
        public Region LeadAccountRegion {
            get {
                return this._LeadAccountRegion;
            }
            set {
                this.OnLeadAccountRegionChanging(value);
                this._LeadAccountRegion = value;
                this.OnLeadAccountRegionChanged();
                this.OnPropertyChanged("LeadAccountRegion");
            }
        }
        private Region _LeadAccountRegion;
        partial void OnLeadAccountRegionChanging(Region value);
        partial void OnLeadAccountRegionChanged();
        /// <summary>
        /// There are no comments for Property LeadAccountCity in the schema.
        /// </summary>
        public City LeadAccountCity {
            get {
                return this._LeadAccountCity;
            }
            set {
                this.OnLeadAccountCityChanging(value);
                this._LeadAccountCity = value;
                this.OnLeadAccountCityChanged();
                this.OnPropertyChanged("LeadAccountCity");
            }
        }
        private City _LeadAccountCity;
        partial void OnLeadAccountCityChanging(City value);
        partial void OnLeadAccountCityChanged();
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        protected virtual void OnPropertyChanged(string property) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
    }
}
