using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data.Services.Common;

namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference {
    /// <summary>
    /// There are no comments for Comment in the schema.
    /// </summary>
    [DataServiceKey("Id")]
    [EntitySet("CommentCollection")]
    public class Comment : INotifyPropertyChanged {
        /// <summary>
        /// Create a new resource.
        /// </summary>
        /// <param name="ID">Initial value of Id.</param>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public static Comment CreateComment(System.Guid ID) {
            Comment comment = new Comment();
            comment.Id = ID;
            return comment;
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
        /// There are no comments for Property CommentKnowledgeBase in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public string CommentKnowledgeBase {
            get {
                return this._CommentKnowledgeBase;
            }
            set {
                this._CommentKnowledgeBase = value;
                this.OnPropertyChanged("CommentKnowledgeBase");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private string _CommentKnowledgeBase;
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
        /// There are no comments for Property ContactId in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.Guid> ContactId {
            get {
                return this._ContactId;
            }
            set {
                this._ContactId = value;
                this.OnPropertyChanged("ContactId");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.Guid> _ContactId;
        /// <summary>
        /// There are no comments for Property KnowledgeBaseId in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.Guid> KnowledgeBaseId {
            get {
                return this._KnowledgeBaseId;
            }
            set {
                this._KnowledgeBaseId = value;
                this.OnPropertyChanged("KnowledgeBaseId");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.Guid> _KnowledgeBaseId;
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
        /// There are no comments for Property Contact in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Contact Contact {
            get {
                return this._Contact;
            }
            set {
                this._Contact = value;
                this.OnPropertyChanged("Contact");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Contact _Contact;
        /// <summary>
        /// There are no comments for Property KnowledgeBase in the schema.
        /// </summary>
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public KnowledgeBase KnowledgeBase {
            get {
                return this._KnowledgeBase;
            }
            set {
                this._KnowledgeBase = value;
                this.OnPropertyChanged("KnowledgeBase");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private KnowledgeBase _KnowledgeBase;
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
