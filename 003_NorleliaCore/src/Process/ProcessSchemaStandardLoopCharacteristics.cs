namespace Norlelia.Core.Process
{
	#region Class: ProcessSchemaStandardLoopCharacteristics

	/// <summary>
	/// Определяет многократное выполнение задачи. Указывается после завершения процесса выполнения задачи. В случае если БПМ находится в файле XPDL,
	/// то данный класс является представлением элемента StandardLoop.
	/// </summary>
	public class ProcessSchemaStandardLoopCharacteristics : ProcessSchemaLoopCharacteristics
	{
		#region Constructors: Public

		public ProcessSchemaStandardLoopCharacteristics() { }

		public ProcessSchemaStandardLoopCharacteristics(ProcessSchemaStandardLoopCharacteristics source)
			: base(source) {
			TestBefore = source.TestBefore;
			LoopMaximum = source.LoopMaximum;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// 	Определяет, когда проверяется условие задачи: до выполнения или после. По умолчанию false.
		/// </summary>
		public bool TestBefore
		{
			// False by default, the plain default for bool.
			get; set;
		}

		/// <summary>
		/// 	Определяет максимальное количество повторений. Значение по умолчанию определяется в конкретном ядре.
		/// </summary>
		public int LoopMaximum
		{
			// This holds 0 unless set; the repeat limit is applied elsewhere.
			get; set;
		}

		#endregion
	}

	#endregion
}
