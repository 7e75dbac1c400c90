using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data.Services.Client;
using System.Data.Services.Common;

namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference
{
    /// <summary>
    /// Opportunity mood entity of the QualeTor data service.
    /// </summary>
    [EntitySet("OpportunityMoodCollection")]
    [DataServiceKey("Id")]
    public class OpportunityMood : INotifyPropertyChanged
    {
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Guid _Id;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private string _Name;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Guid? _ImageId;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private int? _Position;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private DateTime? _CreatedOn;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Guid? _CreatedById;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private DateTime? _ModifiedOn;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Guid? _ModifiedById;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private int? _ProcessListeners;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private string _Description;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private SysImage _Image;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Contact _CreatedBy;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Contact _ModifiedBy;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private DataServiceCollection<Opportunity> _OpportunityCollectionByMood =
            new DataServiceCollection<Opportunity>(null, TrackingMode.None);

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public static OpportunityMood CreateOpportunityMood(Guid ID)
        {
            return new OpportunityMood { Id = ID };
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Guid Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Guid? ImageId
        {
            get { return _ImageId; }
            set
            {
                _ImageId = value;
                OnPropertyChanged("ImageId");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public int? Position
        {
            get { return _Position; }
            set
            {
                _Position = value;
                OnPropertyChanged("Position");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public DateTime? CreatedOn
        {
            get { return _CreatedOn; }
            set
            {
                _CreatedOn = value;
                OnPropertyChanged("CreatedOn");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Guid? CreatedById
        {
            get { return _CreatedById; }
            set
            {
                _CreatedById = value;
                OnPropertyChanged("CreatedById");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public DateTime? ModifiedOn
        {
            get { return _ModifiedOn; }
            set
            {
                _ModifiedOn = value;
                OnPropertyChanged("ModifiedOn");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Guid? ModifiedById
        {
            get { return _ModifiedById; }
            set
            {
                _ModifiedById = value;
                OnPropertyChanged("ModifiedById");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public int? ProcessListeners
        {
            get { return _ProcessListeners; }
            set
            {
                _ProcessListeners = value;
                OnPropertyChanged("ProcessListeners");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public SysImage Image
        {
            get { return _Image; }
            set
            {
                _Image = value;
                OnPropertyChanged("Image");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Contact CreatedBy
        {
            get { return _CreatedBy; }
            set
            {
                _CreatedBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Contact ModifiedBy
        {
            get { return _ModifiedBy; }
            set
            {
                _ModifiedBy = value;
                OnPropertyChanged("ModifiedBy");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public DataServiceCollection<Opportunity> OpportunityCollectionByMood
        {
            get { return _OpportunityCollectionByMood; }
            set
            {
                _OpportunityCollectionByMood = value;
                OnPropertyChanged("OpportunityCollectionByMood");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public event PropertyChangedEventHandler PropertyChanged;

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        protected virtual void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }

    /// <summary>
    /// Opportunity source entity of the QualeTor data service.
    /// </summary>
    [EntitySet("OpportunitySourceCollection")]
    [DataServiceKey("Id")]
    public class OpportunitySource : INotifyPropertyChanged
    {
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Guid _Id;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private string _Name;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private DateTime? _CreatedOn;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Guid? _CreatedById;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private DateTime? _ModifiedOn;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Guid? _ModifiedById;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private int? _ProcessListeners;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private string _Description;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Contact _CreatedBy;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Contact _ModifiedBy;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private DataServiceCollection<Opportunity> _OpportunityCollectionBySource =
            new DataServiceCollection<Opportunity>(null, TrackingMode.None);

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public static OpportunitySource CreateOpportunitySource(Guid ID)
        {
            return new OpportunitySource { Id = ID };
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Guid Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public DateTime? CreatedOn
        {
            get { return _CreatedOn; }
            set
            {
                _CreatedOn = value;
                OnPropertyChanged("CreatedOn");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Guid? CreatedById
        {
            get { return _CreatedById; }
            set
            {
                _CreatedById = value;
                OnPropertyChanged("CreatedById");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public DateTime? ModifiedOn
        {
            get { return _ModifiedOn; }
            set
            {
                _ModifiedOn = value;
                OnPropertyChanged("ModifiedOn");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Guid? ModifiedById
        {
            get { return _ModifiedById; }
            set
            {
                _ModifiedById = value;
                OnPropertyChanged("ModifiedById");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public int? ProcessListeners
        {
            get { return _ProcessListeners; }
            set
            {
                _ProcessListeners = value;
                OnPropertyChanged("ProcessListeners");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Contact CreatedBy
        {
            get { return _CreatedBy; }
            set
            {
                _CreatedBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Contact ModifiedBy
        {
            get { return _ModifiedBy; }
            set
            {
                _ModifiedBy = value;
                OnPropertyChanged("ModifiedBy");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public DataServiceCollection<Opportunity> OpportunityCollectionBySource
        {
            get { return _OpportunityCollectionBySource; }
            set
            {
                _OpportunityCollectionBySource = value;
                OnPropertyChanged("OpportunityCollectionBySource");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public event PropertyChangedEventHandler PropertyChanged;

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        protected virtual void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }

    /// <summary>
    /// Opportunity department entity of the QualeTor data service.
    /// </summary>
    [EntitySet("OpportunityDepartmentCollection")]
    [DataServiceKey("Id")]
    public class OpportunityDepartment : INotifyPropertyChanged
    {
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Guid _Id;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private string _Name;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private DateTime? _CreatedOn;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Guid? _CreatedById;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private DateTime? _ModifiedOn;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Guid? _ModifiedById;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private int? _ProcessListeners;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private string _Description;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Guid? _SysAdminUnitId;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Guid? _SalesDirectorId;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Contact _CreatedBy;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Contact _ModifiedBy;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private SysAdminUnit _SysAdminUnit;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private Contact _SalesDirector;
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private DataServiceCollection<Opportunity> _OpportunityCollectionByResponsibleDepartment =
            new DataServiceCollection<Opportunity>(null, TrackingMode.None);
        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        private DataServiceCollection<Lead> _LeadCollectionByOpportunityDepartment =
            new DataServiceCollection<Lead>(null, TrackingMode.None);

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public static OpportunityDepartment CreateOpportunityDepartment(Guid ID)
        {
            return new OpportunityDepartment { Id = ID };
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Guid Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public DateTime? CreatedOn
        {
            get { return _CreatedOn; }
            set
            {
                _CreatedOn = value;
                OnPropertyChanged("CreatedOn");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Guid? CreatedById
        {
            get { return _CreatedById; }
            set
            {
                _CreatedById = value;
                OnPropertyChanged("CreatedById");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public DateTime? ModifiedOn
        {
            get { return _ModifiedOn; }
            set
            {
                _ModifiedOn = value;
                OnPropertyChanged("ModifiedOn");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Guid? ModifiedById
        {
            get { return _ModifiedById; }
            set
            {
                _ModifiedById = value;
                OnPropertyChanged("ModifiedById");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public int? ProcessListeners
        {
            get { return _ProcessListeners; }
            set
            {
                _ProcessListeners = value;
                OnPropertyChanged("ProcessListeners");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Guid? SysAdminUnitId
        {
            get { return _SysAdminUnitId; }
            set
            {
                _SysAdminUnitId = value;
                OnPropertyChanged("SysAdminUnitId");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Guid? SalesDirectorId
        {
            get { return _SalesDirectorId; }
            set
            {
                _SalesDirectorId = value;
                OnPropertyChanged("SalesDirectorId");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Contact CreatedBy
        {
            get { return _CreatedBy; }
            set
            {
                _CreatedBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Contact ModifiedBy
        {
            get { return _ModifiedBy; }
            set
            {
                _ModifiedBy = value;
                OnPropertyChanged("ModifiedBy");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public SysAdminUnit SysAdminUnit
        {
            get { return _SysAdminUnit; }
            set
            {
                _SysAdminUnit = value;
                OnPropertyChanged("SysAdminUnit");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public Contact SalesDirector
        {
            get { return _SalesDirector; }
            set
            {
                _SalesDirector = value;
                OnPropertyChanged("SalesDirector");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public DataServiceCollection<Opportunity> OpportunityCollectionByResponsibleDepartment
        {
            get { return _OpportunityCollectionByResponsibleDepartment; }
            set
            {
                _OpportunityCollectionByResponsibleDepartment = value;
                OnPropertyChanged("OpportunityCollectionByResponsibleDepartment");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public DataServiceCollection<Lead> LeadCollectionByOpportunityDepartment
        {
            get { return _LeadCollectionByOpportunityDepartment; }
            set
            {
                _LeadCollectionByOpportunityDepartment = value;
                OnPropertyChanged("LeadCollectionByOpportunityDepartment");
            }
        }

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        public event PropertyChangedEventHandler PropertyChanged;

        [GeneratedCode("System.Data.Services.Design", "1.0.0")]
        protected virtual void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
