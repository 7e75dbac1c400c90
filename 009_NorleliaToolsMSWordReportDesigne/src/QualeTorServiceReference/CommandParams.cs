using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data.Services.Common;

namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference {
    /// <summary>
    /// There are no comments for CommandParams in the schema.
    /// </summary>
    [DataServiceKey("Id")]
    [EntitySet("CommandParamsCollection")]
    public class CommandParams : INotifyPropertyChanged {
        /// <summary>
        /// Create a new resource.
        /// </summary>
        /// <param name="ID">Initial value of Id.</param>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public static CommandParams CreateCommandParams(System.Guid ID) {
            CommandParams commandParams = new CommandParams();
            commandParams.Id = ID;
            return commandParams;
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
        /// There are no comments for Property CommandId in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.Guid> CommandId {
            get {
                return this._CommandId;
            }
            set {
                this._CommandId = value;
                this.OnPropertyChanged("CommandId");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.Guid> _CommandId;
        /// <summary>
        /// There are no comments for Property MainParamId in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.Guid> MainParamId {
            get {
                return this._MainParamId;
            }
            set {
                this._MainParamId = value;
                this.OnPropertyChanged("MainParamId");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.Guid> _MainParamId;
        /// <summary>
        /// There are no comments for Property AdditionalParamId in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.Guid> AdditionalParamId {
            get {
                return this._AdditionalParamId;
            }
            set {
                this._AdditionalParamId = value;
                this.OnPropertyChanged("AdditionalParamId");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.Guid> _AdditionalParamId;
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
        /// There are no comments for Property Command in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Command Command {
            get {
                return this._Command;
            }
            set {
                this._Command = value;
                this.OnPropertyChanged("Command");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Command _Command;
        /// <summary>
        /// There are no comments for Property MainParam in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public MainParam MainParam {
            get {
                return this._MainParam;
            }
            set {
                this._MainParam = value;
                this.OnPropertyChanged("MainParam");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private MainParam _MainParam;
        /// <summary>
        /// There are no comments for Property AdditionalParam in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public AdditionalParam AdditionalParam {
            get {
                return this._AdditionalParam;
            }
            set {
                this._AdditionalParam = value;
                this.OnPropertyChanged("AdditionalParam");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private AdditionalParam _AdditionalParam;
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
