using System.CodeDom.Compiler;
using System.Data.Services.Common;
using System.ComponentModel;

namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference
{
    /// <summary>
    /// Entity of the data service set "SysModuleReportCollection", with the properties the add-in reads.
    /// </summary>
    [EntitySetAttribute("SysModuleReportCollection")]
    [DataServiceKeyAttribute("Id")]
    [HasStream]
    public class SysModuleReport : INotifyPropertyChanged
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
        public SysModuleReportType Type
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
        private SysModuleReportType _Type;

        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        public SysModule SysModule
        {
            get
            {
                return _SysModule;
            }
            set
            {
                _SysModule = value;
                OnPropertyChanged("SysModule");
            }
        }
        [GeneratedCodeAttribute("System.Data.Services.Design", "1.0.0")]
        private SysModule _SysModule;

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
