/*
 * Describes a column set-value action: its value, display value, operation kind, and long and
 * short captions.
 */
namespace Norlelia.Core.DB
{
	public interface ISetValueAction
	{
		object Value { get; set; }
		object DisplayValue { get; set; }
		SetColumnValueActionType OperationType { get; set; }
		string Caption { get; set; }
		string ShortCaption { get; set; }
	}
}
