namespace Norlelia.Core.BusinessRules.Meta.Concrete
{
	#region Using

	using System;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	#endregion

	#region Class: BaseBusinessRuleElement

	/// <summary>
	/// Base element of a business rule (case, condition, expression, action) bound to the entity
	/// schema the rule belongs to.
	/// </summary>
	internal abstract class BaseBusinessRuleElement : MetaItem
	{

		#region Constants: Private

		private const string ElementTypePropertyName = "ElementType";
		private const string ElementValuePropertyName = "ElementValue";

		#endregion

		#region Constructors: Protected

		protected BaseBusinessRuleElement() { }

		protected BaseBusinessRuleElement(BaseBusinessRuleElement source) : base(source) {
			EntitySchema = source.EntitySchema;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Entity schema the rule belongs to.
		/// </summary>
		public EntitySchema EntitySchema { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Reads a nested element written by <see cref="WriteWrappedValue"/>: its kind first, then
		/// its own values. The element is created for the kind and bound to this element's schema.
		/// </summary>
		protected TElement ReadWrappedValue<TElement>(DataReader reader) where TElement : BaseBusinessRuleElement {
			TElement result = null;
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				switch (reader.CurrentName) {
					case ElementTypePropertyName:
						var elementType = reader.GetEnumValue<BusinessRuleElementType>();
						result = BusinessRuleElementFactory.CreateBusinessRuleElement<TElement>(elementType, EntitySchema);
						break;
					case ElementValuePropertyName:
						reader.ReadInto();
						if (result != null) {
							result.ReadMetaData(reader);
						}
						reader.ReadOut();
						break;
				}
				reader.Read();
			}
			return result;
		}

		/// <summary>
		/// Writes a nested element with its kind, so that <see cref="ReadWrappedValue"/> can create
		/// it again. Nothing is written for a null element.
		/// </summary>
		protected void WriteWrappedValue(DataWriter writer, BaseBusinessRuleElement element) {
			if (element == null) {
				return;
			}
			BusinessRuleElementType elementType = BusinessRuleElementFactory.FindEnumTypeByType(element.GetType());
			writer.WriteValue(ElementTypePropertyName, elementType, BusinessRuleElementType.UndefinedType);
			writer.WriteStartObject(ElementValuePropertyName);
			element.WriteMetaData(writer);
			writer.WriteFinishObject();
		}

		#endregion

	}

	#endregion

}
