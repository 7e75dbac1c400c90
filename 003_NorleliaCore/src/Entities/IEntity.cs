/*
 * Defines an entity record: it is fetched by a column condition, a column list or a key, its
 * column values are checked, read and set, and it is then saved or deleted. The fetch, set, save
 * and delete calls return a bool, and both Save flags default to true.
 */
using System.Collections.Generic;
namespace Norlelia.Core.Entities
{
	public interface IEntity
	{
		bool FetchFromDB(string conditionColumnName, object conditionValue, bool useDisplayValues = true);
		bool FetchFromDB(IEnumerable<string> columnNamesToFetch, bool useDisplayValues);
		bool FetchFromDB(object keyValue, bool useDisplayValues);
		bool GetIsColumnValueLoaded(string valueName);
		TResult GetTypedColumnValue<TResult>(string valueName);
		bool SetColumnValue(string valueName, object value);
		bool Save(bool validateRequired = true, bool setColumnDefValue = true);
		bool Delete(object keyValue);
	}
}
