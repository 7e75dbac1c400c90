/*
 * Holds the fields shared by process listener records. They are filled either by hand through the
 * parameterless constructor or from the current row of a data reader. Subclasses read their own
 * columns once this constructor has run.
 */
using System;
using System.Data;
using Norlelia.Common;
using Norlelia.Core.DB;
using Norlelia.Core.Entities;

namespace Norlelia.Core.Configuration {

	#region Class: BaseProcessListener

	[Serializable]
	public abstract class BaseProcessListener
	{
		/// <summary>
		/// Создает экземпляр класса на основе <paramref name="reader"/>, который отстартован на строке в результирующей
		/// выборке
		/// </summary>
		internal BaseProcessListener(IDataReader reader, DBTypeConverter dbTypeConverter, string defManagerName)
		{
			Id = dbTypeConverter.DBValueToGuid(reader["Id"]);
			// The stored integer is cast straight to EntityChangeType, so a number with no
			// matching member still gives an enum value and no error.
			RecordChangetype = (EntityChangeType)dbTypeConverter.DBValueToInt(reader["RecordChangeType"]);
			ConditionData = DBUtilities.GetColumnValue<string>(reader, "ConditionData") ?? string.Empty;
			ChangedColumns = DBUtilities.GetColumnValue<string>(reader, "ChangedColumns") ?? string.Empty;
			string managerName = DBUtilities.GetColumnValue<string>(reader, "ManagerName");
			// A null or empty ManagerName column falls back to defManagerName, so a row holding ""
			// with default "M" yields "M".
			ManagerName = managerName.IsNotNullOrEmpty() ? managerName : defManagerName;
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="BaseProcessListener"/>.
		/// </summary>
		public BaseProcessListener()
		{}

		#region Properties: Public

		public Guid Id {get;set;}

		public EntityChangeType RecordChangetype {get;set;}

		public string ConditionData {get;set;}

		public string ChangedColumns {get;set;}

		public string ManagerName {get;set;}

		#endregion
	}
	#endregion
}
