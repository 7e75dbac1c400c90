using System.CodeDom.Compiler;
using System.Data.Services.Common;
using System.ComponentModel;

namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference
{
    /// <summary>
    /// Entity of the data service set "SysModuleReportTableCollection", with the properties the add-in reads.
    /// </summary>
    [EntitySetAttribute("SysModuleReportTableCollection")]
    [DataServiceKeyAttribute("Id")]
    public class SysModuleReportTable : INotifyPropertyChanged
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
        public SysModuleReport SysModuleReport
        {
            get
            {
                return _SysModuleReport;
            }
            set
            {
                _SysModuleReport = value;
                OnPropertyChanged("SysModuleReport");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private SysModuleReport _SysModuleReport;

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
        public string MacrosList
        {
            get
            {
                return _MacrosList;
            }
            set
            {
                _MacrosList = value;
                OnPropertyChanged("MacrosList");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private string _MacrosList;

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
