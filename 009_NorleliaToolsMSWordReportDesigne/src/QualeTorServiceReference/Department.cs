using System.CodeDom.Compiler;
using System.Data.Services.Common;
using System.ComponentModel;

namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference
{
    /// <summary>
    /// Entity of the data service set "DepartmentCollection", with the properties the add-in reads.
    /// </summary>
    [EntitySetAttribute("DepartmentCollection")]
    [DataServiceKeyAttribute("Id")]
    public class Department : INotifyPropertyChanged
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
