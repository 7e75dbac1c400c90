using System.CodeDom.Compiler;
using System.Data.Services.Common;
using System.ComponentModel;

namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference
{
    /// <summary>
    /// Entity of the data service set "SysModuleCollection", with the properties the add-in reads.
    /// </summary>
    [EntitySetAttribute("SysModuleCollection")]
    [DataServiceKeyAttribute("Id")]
    public class SysModule : INotifyPropertyChanged
    {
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
        public string Caption
        {
            get
            {
                return _Caption;
            }
            set
            {
                _Caption = value;
                OnPropertyChanged("Caption");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private string _Caption;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public SysModuleEntity SysModuleEntity
        {
            get
            {
                return _SysModuleEntity;
            }
            set
            {
                _SysModuleEntity = value;
                OnPropertyChanged("SysModuleEntity");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private SysModuleEntity _SysModuleEntity;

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
