using System.CodeDom.Compiler;
using System;
using System.Data.Services;
using System.Data.Services.Client;
using System.Data.Services.Common;
using System.ComponentModel;

namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference
{
    [EntitySetAttribute("KnowledgeBaseTypeCollection")]
    [DataServiceKeyAttribute("Id")]
    public class KnowledgeBaseType : INotifyPropertyChanged
    {

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public static KnowledgeBaseType CreateKnowledgeBaseType(System.Guid ID)
        {
            KnowledgeBaseType knowledgeBaseType = new KnowledgeBaseType
            {
                Id = ID
            };

            return knowledgeBaseType;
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
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private string _Description;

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
        public DataServiceCollection<KnowledgeBase> KnowledgeBaseCollectionByType
        {
            get
            {
                return _KnowledgeBaseCollectionByType;
            }
            set
            {
                _KnowledgeBaseCollectionByType = value;
                OnPropertyChanged("KnowledgeBaseCollectionByType");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private DataServiceCollection<KnowledgeBase> _KnowledgeBaseCollectionByType = new DataServiceCollection<KnowledgeBase>(null, TrackingMode.None);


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
