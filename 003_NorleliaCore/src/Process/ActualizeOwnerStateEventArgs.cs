namespace Norlelia.Core.Process
{
    #region Using Directives

    using System;

    #endregion

    /// <summary>
    /// Класс описывает аргументы для события актуализации состояния владельца элемента процесса (состояния элемента/родительского процесса).
    /// </summary>
    class ActualizeOwnerStateEventArgs: EventArgs
    {
        #region Properties: Public

        /// <summary>
        /// Указывает сделана ли копия на процесс шаблона.
        /// </summary>
        public bool ProcessElementIsCloned { get; set; }

        #endregion
    }
}
