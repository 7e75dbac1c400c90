namespace Norlelia.Tools.MSWordReportDesigner
{
    using Microsoft.Office.Tools.Ribbon;

    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
    internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
    {
        /// <summary>
        /// Returns the QualeTorRibbon class instance.
        /// </summary>
        internal QualeTorRibbon QualeTorRibbon
        {
            get
            {
                return this.GetRibbon<QualeTorRibbon>();
            }
        }
        
        /// <summary>
        /// Required by Visual Studio design‐time surface infrastructure. Do not instantiate 
        /// directly.
        /// </summary>
        internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory) : 
                base(factory)
        {
        }
    }
}
