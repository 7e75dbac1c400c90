using System.CodeDom.Compiler;
using System;
using System.Data.Services;
using System.Data.Services.Client;
using System.Data.Services.Common;
using System.ComponentModel;

namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference
{
    [EntitySetAttribute("KnowledgeBaseCollection")]
    [DataServiceKeyAttribute("Id")]
    public class KnowledgeBase : INotifyPropertyChanged
    {

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public static KnowledgeBase CreateKnowledgeBase(System.Guid ID)
        {
            KnowledgeBase knowledgeBase = new KnowledgeBase
            {
                Id = ID
            };

            return knowledgeBase;
        }

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public System.Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private System.Guid _Id;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private string _Name;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.DateTime> CreatedOn
        {
            get
            {
                return _CreatedOn;
            }
            set
            {
                _CreatedOn = value;
                OnPropertyChanged("CreatedOn");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.DateTime> _CreatedOn;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.Guid> CreatedById
        {
            get
            {
                return _CreatedById;
            }
            set
            {
                _CreatedById = value;
                OnPropertyChanged("CreatedById");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.Guid> _CreatedById;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.DateTime> ModifiedOn
        {
            get
            {
                return _ModifiedOn;
            }
            set
            {
                _ModifiedOn = value;
                OnPropertyChanged("ModifiedOn");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.DateTime> _ModifiedOn;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.Guid> ModifiedById
        {
            get
            {
                return _ModifiedById;
            }
            set
            {
                _ModifiedById = value;
                OnPropertyChanged("ModifiedById");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.Guid> _ModifiedById;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<int> ProcessListeners
        {
            get
            {
                return _ProcessListeners;
            }
            set
            {
                _ProcessListeners = value;
                OnPropertyChanged("ProcessListeners");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<int> _ProcessListeners;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public string Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                _Notes = value;
                OnPropertyChanged("Notes");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private string _Notes;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public string Code
        {
            get
            {
                return _Code;
            }
            set
            {
                _Code = value;
                OnPropertyChanged("Code");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private string _Code;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public string Keywords
        {
            get
            {
                return _Keywords;
            }
            set
            {
                _Keywords = value;
                OnPropertyChanged("Keywords");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private string _Keywords;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<System.Guid> TypeId
        {
            get
            {
                return _TypeId;
            }
            set
            {
                _TypeId = value;
                OnPropertyChanged("TypeId");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<System.Guid> _TypeId;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Nullable<int> ViewsCount
        {
            get
            {
                return _ViewsCount;
            }
            set
            {
                _ViewsCount = value;
                OnPropertyChanged("ViewsCount");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Nullable<int> _ViewsCount;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public string NotHtmlNote
        {
            get
            {
                return _NotHtmlNote;
            }
            set
            {
                _NotHtmlNote = value;
                OnPropertyChanged("NotHtmlNote");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private string _NotHtmlNote;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Contact CreatedBy
        {
            get
            {
                return _CreatedBy;
            }
            set
            {
                _CreatedBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Contact _CreatedBy;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public Contact ModifiedBy
        {
            get
            {
                return _ModifiedBy;
            }
            set
            {
                _ModifiedBy = value;
                OnPropertyChanged("ModifiedBy");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private Contact _ModifiedBy;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public KnowledgeBaseType Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
                OnPropertyChanged("Type");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private KnowledgeBaseType _Type;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public DataServiceCollection<Comment> CommentCollectionByKnowledgeBase
        {
            get
            {
                return _CommentCollectionByKnowledgeBase;
            }
            set
            {
                _CommentCollectionByKnowledgeBase = value;
                OnPropertyChanged("CommentCollectionByKnowledgeBase");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private DataServiceCollection<Comment> _CommentCollectionByKnowledgeBase = new DataServiceCollection<Comment>(null, TrackingMode.None);

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public DataServiceCollection<Favorites> FavoritesCollectionByKnowledgeBase
        {
            get
            {
                return _FavoritesCollectionByKnowledgeBase;
            }
            set
            {
                _FavoritesCollectionByKnowledgeBase = value;
                OnPropertyChanged("FavoritesCollectionByKnowledgeBase");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private DataServiceCollection<Favorites> _FavoritesCollectionByKnowledgeBase = new DataServiceCollection<Favorites>(null, TrackingMode.None);

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public DataServiceCollection<KnowledgeBaseFile> KnowledgeBaseFileCollectionByKnowledgeBase
        {
            get
            {
                return _KnowledgeBaseFileCollectionByKnowledgeBase;
            }
            set
            {
                _KnowledgeBaseFileCollectionByKnowledgeBase = value;
                OnPropertyChanged("KnowledgeBaseFileCollectionByKnowledgeBase");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private DataServiceCollection<KnowledgeBaseFile> _KnowledgeBaseFileCollectionByKnowledgeBase = new DataServiceCollection<KnowledgeBaseFile>(null, TrackingMode.None);

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public DataServiceCollection<KnowledgeBaseInFolder> KnowledgeBaseInFolderCollectionByKnowledgeBase
        {
            get
            {
                return _KnowledgeBaseInFolderCollectionByKnowledgeBase;
            }
            set
            {
                _KnowledgeBaseInFolderCollectionByKnowledgeBase = value;
                OnPropertyChanged("KnowledgeBaseInFolderCollectionByKnowledgeBase");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private DataServiceCollection<KnowledgeBaseInFolder> _KnowledgeBaseInFolderCollectionByKnowledgeBase = new DataServiceCollection<KnowledgeBaseInFolder>(null, TrackingMode.None);

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public DataServiceCollection<KnowledgeBaseTagDecoupling> KnowledgeBaseTagDecouplingCollectionByKnowledgeBase
        {
            get
            {
                return _KnowledgeBaseTagDecouplingCollectionByKnowledgeBase;
            }
            set
            {
                _KnowledgeBaseTagDecouplingCollectionByKnowledgeBase = value;
                OnPropertyChanged("KnowledgeBaseTagDecouplingCollectionByKnowledgeBase");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private DataServiceCollection<KnowledgeBaseTagDecoupling> _KnowledgeBaseTagDecouplingCollectionByKnowledgeBase = new DataServiceCollection<KnowledgeBaseTagDecoupling>(null, TrackingMode.None);

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public DataServiceCollection<Like> LikeCollectionByKnowledgeBase
        {
            get
            {
                return _LikeCollectionByKnowledgeBase;
            }
            set
            {
                _LikeCollectionByKnowledgeBase = value;
                OnPropertyChanged("LikeCollectionByKnowledgeBase");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private DataServiceCollection<Like> _LikeCollectionByKnowledgeBase = new DataServiceCollection<Like>(null, TrackingMode.None);

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public event PropertyChangedEventHandler PropertyChanged;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        protected virtual void OnPropertyChanged(string property)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

    }
}
