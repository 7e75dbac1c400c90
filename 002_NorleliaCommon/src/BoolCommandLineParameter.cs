namespace Norlelia.Common {
	#region Class: BoolCommandLineParameter

	/// <summary>
	/// Определен, если в параметрах запуска указан с нужным знаком
	/// </summary>
	public class BoolCommandLineParameter : CommandLineParameter {

		#region Constructors: Public

		/// <summary>
		/// Инициализирует новый экземпляр Класса <see cref="BoolCommandLineParameter"/>
		/// </summary>
		public BoolCommandLineParameter() {
		}

		#endregion

	}

	#endregion

}
