namespace Norlelia.Core.Process
{
    #region Using Directives

    using System;

    #endregion

    /// <summary>
    /// Класс хранит описание результата формулы, который должен быть обновлён в соответствии с UpdatedResultDataValueTypeUId.
    /// </summary>
    public class ActualizeFormulaResultInfo
    {

        #region Constructors: Public

        /// <summary>
        /// Конструктор класса <see cref="ActualizeFormulaResultInfo"/>.
        /// </summary>
        /// <param name="updatedResultDataValueTypeUId">UId обновленного типа результата формулы.</param>
        /// <param name="parameterPath">Путь параметра, результат функции которого надо обновить.</param>
        public ActualizeFormulaResultInfo(Guid updatedResultDataValueTypeUId, string parameterPath) {
            // Values are stored as given; neither an empty Guid nor a null path is rejected here.
            UpdatedResultDataValueTypeUId = updatedResultDataValueTypeUId;
            ParameterPath = parameterPath;
        }

        #endregion

        #region Properties: Public

        /// <summary>
        /// UId обновленного типа результата формулы.
        /// </summary>
        public Guid UpdatedResultDataValueTypeUId { get; set; }

        /// <summary>
        /// Путь параметра, результат функции которого надо обновить.
        /// </summary>
        public string ParameterPath { get; set; }

        #endregion
    }
}
