/*
 * Condition that combines child conditions under one logical operation, And by default. A null
 * Items list differs from an empty one. A null list is not written at all and stays null in
 * copies. Reading an Items entry always creates a new list, even when the collection holds no
 * elements. Cloning copies each child through its own Clone. Items are written as a collection of
 * objects that each hold one wrapped condition, so reading needs ReadInto and ReadOut around both
 * the collection and every item.
 */
namespace Norlelia.Core.BusinessRules.Meta.Concrete.Conditions
{
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core.BusinessRules.Meta.Abstract.Conditions;

	internal class BusinessRuleConditionGroup : BaseBusinessRuleCondition,
		IBusinessRuleConditionGroup<List<BaseBusinessRuleCondition>>
	{
		#region Constants: Private

		private const string LogicalOperationPropertyName = "LogicalOperation";
		private const string ItemsPropertyName = "Items";

		#endregion

		#region Constructors: Protected

		protected BusinessRuleConditionGroup(BusinessRuleConditionGroup source) : base(source)
		{
			// LogicalOperation is copied and each item is cloned into a new list.
			LogicalOperation = source.LogicalOperation;
			if (source.Items != null) {
				Items = source.Items.ConvertAll(item => (BaseBusinessRuleCondition)item.Clone());
			}
		}

		#endregion

		#region Constructors: Public

		public BusinessRuleConditionGroup()
		{
			// And is also the default WriteMetaData passes for LogicalOperation.
			LogicalOperation = BusinessRuleLogicalOperation.And;
		}

		#endregion

		#region Properties: Public

		public BusinessRuleLogicalOperation LogicalOperation { get; set; }

		/// <summary>
		/// Each item is written and read with its kind, as the other nested elements are.
		/// </summary>
		public List<BaseBusinessRuleCondition> Items { get; set; }

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			if (reader.CurrentName == LogicalOperationPropertyName) {
				LogicalOperation = reader.GetEnumValue<BusinessRuleLogicalOperation>();
			} else if (reader.CurrentName == ItemsPropertyName) {
				// A new list replaces any earlier Items, so a repeated Items entry keeps only the
				// last collection read.
				Items = new List<BaseBusinessRuleCondition>();
				reader.ReadInto();
				// Each entry is an object wrapping one condition, matching the WriteStartObject
				// and WriteFinishObject pair per item in WriteMetaData.
				while (reader.ReadNextCollectionItem()) {
					reader.ReadInto();
					Items.Add(ReadWrappedValue<BaseBusinessRuleCondition>(reader));
					reader.ReadOut();
				}
				reader.ReadOut();
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone()
		{
			return new BusinessRuleConditionGroup(this);
		}

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			writer.WriteValue(LogicalOperationPropertyName, LogicalOperation, BusinessRuleLogicalOperation.And);
			// A null list writes no Items collection at all, while an empty list writes an empty
			// one.
			if (Items != null) {
				writer.WriteStartCollection(ItemsPropertyName);
				foreach (BaseBusinessRuleCondition item in Items) {
					writer.WriteStartObject();
					WriteWrappedValue(writer, item);
					writer.WriteFinishObject();
				}
				writer.WriteFinishCollection();
			}
		}

		#endregion

	}

}
