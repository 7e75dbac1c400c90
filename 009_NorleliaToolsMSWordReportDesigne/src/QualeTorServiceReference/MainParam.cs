using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data.Services.Client;
using System.Data.Services.Common;

namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference {
    /// <summary>
    /// There are no comments for MainParam in the schema.
    /// </summary>
    [DataServiceKey("Id")]
    [EntitySet("MainParamCollection")]
    public class MainParam : INotifyPropertyChanged {
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private DataServiceCollection<CommandParams> _CommandParamsCollectionByMainParam = new DataServiceCollection<CommandParams>(null, TrackingMode.None);
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private DataServiceCollection<Macros> _MacrosCollectionByMainParam = new DataServiceCollection<Macros>(null, TrackingMode.None);
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private DataServiceCollection<MainParamLcz> _MainParamLczCollectionByRecord = new DataServiceCollection<MainParamLcz>(null, TrackingMode.None);
        /// <summary>
        /// Create a new resource.
        /// </summary>
        /// <param name="ID">Initial value of Id.</param>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public static MainParam CreateMainParam(System.Guid ID) {
            MainParam mainParam = new MainParam();
            mainParam.Id = ID;
            return mainParam;
        }
        /// <summary>
        /// There are no comments for Property Id in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public System.Guid Id {
            get {
                return this._Id;
            }
            set {
                this._Id = value;
                this.OnPropertyChanged("Id");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private System.Guid _Id;
        /// <summary>
        /// There are no comments for Property Name in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public string Name {
            get {
                return this._Name;
            }
            set {
                this._Name = value;
                this.OnPropertyChanged("Name");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private string _Name;
        /// <summary>
        /// There are no comments for Property CreatedOn in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.DateTime> CreatedOn {
            get {
                return this._CreatedOn;
            }
            set {
                this._CreatedOn = value;
                this.OnPropertyChanged("CreatedOn");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.DateTime> _CreatedOn;
        /// <summary>
        /// There are no comments for Property CreatedById in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.Guid> CreatedById {
            get {
                return this._CreatedById;
            }
            set {
                this._CreatedById = value;
                this.OnPropertyChanged("CreatedById");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.Guid> _CreatedById;
        /// <summary>
        /// There are no comments for Property ModifiedOn in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.DateTime> ModifiedOn {
            get {
                return this._ModifiedOn;
            }
            set {
                this._ModifiedOn = value;
                this.OnPropertyChanged("ModifiedOn");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.DateTime> _ModifiedOn;
        /// <summary>
        /// There are no comments for Property ModifiedById in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.Guid> ModifiedById {
            get {
                return this._ModifiedById;
            }
            set {
                this._ModifiedById = value;
                this.OnPropertyChanged("ModifiedById");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.Guid> _ModifiedById;
        /// <summary>
        /// There are no comments for Property ProcessListeners in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<int> ProcessListeners {
            get {
                return this._ProcessListeners;
            }
            set {
                this._ProcessListeners = value;
                this.OnPropertyChanged("ProcessListeners");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<int> _ProcessListeners;
        /// <summary>
        /// There are no comments for Property SubjectSchemaUId in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.Guid> SubjectSchemaUId {
            get {
                return this._SubjectSchemaUId;
            }
            set {
                this._SubjectSchemaUId = value;
                this.OnPropertyChanged("SubjectSchemaUId");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.Guid> _SubjectSchemaUId;
        /// <summary>
        /// There are no comments for Property CreatedBy in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Contact CreatedBy {
            get {
                return this._CreatedBy;
            }
            set {
                this._CreatedBy = value;
                this.OnPropertyChanged("CreatedBy");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Contact _CreatedBy;
        /// <summary>
        /// There are no comments for Property ModifiedBy in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Contact ModifiedBy {
            get {
                return this._ModifiedBy;
            }
            set {
                this._ModifiedBy = value;
                this.OnPropertyChanged("ModifiedBy");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Contact _ModifiedBy;
        /// <summary>
        /// There are no comments for Property CommandParamsCollectionByMainParam in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public DataServiceCollection<CommandParams> CommandParamsCollectionByMainParam {
            get {
                return this._CommandParamsCollectionByMainParam;
            }
            set {
                this._CommandParamsCollectionByMainParam = value;
                this.OnPropertyChanged("CommandParamsCollectionByMainParam");
            }
        }
        /// <summary>
        /// There are no comments for Property MacrosCollectionByMainParam in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public DataServiceCollection<Macros> MacrosCollectionByMainParam {
            get {
                return this._MacrosCollectionByMainParam;
            }
            set {
                this._MacrosCollectionByMainParam = value;
                this.OnPropertyChanged("MacrosCollectionByMainParam");
            }
        }
        /// <summary>
        /// There are no comments for Property MainParamLczCollectionByRecord in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public DataServiceCollection<MainParamLcz> MainParamLczCollectionByRecord {
            get {
                return this._MainParamLczCollectionByRecord;
            }
            set {
                this._MainParamLczCollectionByRecord = value;
                this.OnPropertyChanged("MainParamLczCollectionByRecord");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        protected virtual void OnPropertyChanged(string property) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
    }
}
