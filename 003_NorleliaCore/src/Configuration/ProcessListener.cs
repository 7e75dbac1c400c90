using System;
using System.Data;
using Norlelia.Core.DB;

namespace Norlelia.Core.Configuration
{

	#region Class: ProcessListener

	/// <summary>
	/// Listener tied to a process schema and its data record. The reader constructor fills only the
	/// base fields.
	/// </summary>
	[Serializable]
	public class ProcessListener : BaseProcessListener
	{
		/// <summary>
		/// Создает экземпляр класса на основе <paramref name="reader"/>, который отстартован на строке в результирующей
		/// выборке
		/// </summary>
		internal ProcessListener(IDataReader reader, DBTypeConverter dbTypeConverter, string defManagerName)
			: base(reader, dbTypeConverter, defManagerName) {
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ProcessListener"/>.
		/// </summary>
		public ProcessListener()
		{}

		#region Properties: Public

		/// <summary>
		/// Not read from the row; stays Guid.Empty until set by the caller.
		/// </summary>
		public Guid ProcessSchemaUId {get;set;}

		public Guid SysProcessDataId {get;set;}

		#endregion
	}
	#endregion

}
