/*
 * Each test builds a condition or a nested condition group in memory and passes it through
 * ReadBack, which writes its metadata as JSON and reads it into a fresh instance of the same type.
 * The asserts then check that the restored element has the right operand types, column paths,
 * comparison type and logical operation. In a group, reading back the outer element must also
 * rebuild every inner condition and inner group with their own kinds.
 */
namespace Norlelia.Tests.Process
{
	using System.Collections.Generic;
	using System.IO;
	using Norlelia.Common;
	using Norlelia.Core.BusinessRules.Meta;
	using Norlelia.Core.BusinessRules.Meta.Concrete;
	using Norlelia.Core.BusinessRules.Meta.Concrete.Conditions;
	using Norlelia.Core.BusinessRules.Meta.Concrete.Expressions;
	using Xunit;

	/// <summary>
	/// A business rule condition keeps its operands through its metadata: each operand is written with its kind
	/// and read back as an element of that kind with its values.
	/// </summary>
	public class BusinessRuleTests
	{
		[Fact]
		public void ComparisonConditionReadsBackItsOperandsOfTheirKinds() {
			// ComparisonType is left unset here, so the assert below checks that the value read
			// back for an unset comparison is Equal.
			var condition = new ComparisonBusinessRuleCondition {
				LeftExpression = new ColumnBusinessRuleExpression { ColumnMetaPath = "Account" },
				RightExpression = new ColumnBusinessRuleExpression { ColumnMetaPath = "Owner.Account" }
			};
			ComparisonBusinessRuleCondition restored = ReadBack(condition);
			Assert.Equal(BusinessRuleComparisonType.Equal, restored.ComparisonType);
			// Assert.IsType both checks the restored operand's kind and returns it typed, so
			// ColumnMetaPath can be read from it.
			Assert.Equal("Account", Assert.IsType<ColumnBusinessRuleExpression>(restored.LeftExpression).ColumnMetaPath);
			Assert.Equal("Owner.Account",
				Assert.IsType<ColumnBusinessRuleExpression>(restored.RightExpression).ColumnMetaPath);
		}

		[Fact]
		public void ConditionGroupReadsBackItsConditions() {
			var group = new BusinessRuleConditionGroup {
				LogicalOperation = BusinessRuleLogicalOperation.Or,
				Items = new List<BaseBusinessRuleCondition> {
					new ComparisonBusinessRuleCondition {
						LeftExpression = new ColumnBusinessRuleExpression { ColumnMetaPath = "Account" },
						RightExpression = new ColumnBusinessRuleExpression { ColumnMetaPath = "Owner.Account" }
					},
					new BusinessRuleConditionGroup {
						Items = new List<BaseBusinessRuleCondition> {
							new ComparisonBusinessRuleCondition {
								LeftExpression = new ColumnBusinessRuleExpression { ColumnMetaPath = "Type" },
								RightExpression = new ColumnBusinessRuleExpression { ColumnMetaPath = "Owner.Type" }
							}
						}
					}
				}
			};
			BusinessRuleConditionGroup restored = ReadBack(group);
			Assert.Equal(BusinessRuleLogicalOperation.Or, restored.LogicalOperation);
			// Two items are expected: the comparison and the inner group, which counts as one item
			// however many conditions it holds.
			Assert.Equal(2, restored.Items.Count);
			Assert.Equal("Owner.Account", Assert.IsType<ColumnBusinessRuleExpression>(
				Assert.IsType<ComparisonBusinessRuleCondition>(restored.Items[0]).RightExpression).ColumnMetaPath);
			var inner = Assert.IsType<BusinessRuleConditionGroup>(restored.Items[1]);
			// The inner group's LogicalOperation is never set, so And is what an unset group reads
			// back as, while the outer group kept its explicit Or.
			Assert.Equal(BusinessRuleLogicalOperation.And, inner.LogicalOperation);
			Assert.Equal("Type", Assert.IsType<ColumnBusinessRuleExpression>(
				Assert.IsType<ComparisonBusinessRuleCondition>(Assert.Single(inner.Items)).LeftExpression).ColumnMetaPath);
		}

		/// <summary>
		/// The new() constraint lets ReadBack create the empty target of the same type that was
		/// written. The element's metadata goes inside one wrapping object named "Condition", and
		/// the text is taken only after the writer's using block has finished that object.
		/// </summary>
		private static T ReadBack<T>(T element) where T : BaseBusinessRuleElement, new() {
			var writer = new StringWriter();
			using (var dataWriter = new JsonDataWriter(new JsonDataWriterSettings(), writer)) {
				dataWriter.WriteStartObject("Condition");
				element.WriteMetaData(dataWriter);
				dataWriter.WriteFinishObject();
			}
			var restored = new T();
			using (var dataReader = new JsonDataReader(new StringReader(writer.ToString()))) {
				// Read and then ReadInto step the reader into the wrapping object that
				// WriteStartObject opened, so ReadMetaData starts at the element's own properties.
				dataReader.Read();
				dataReader.ReadInto();
				restored.ReadMetaData(dataReader);
			}
			return restored;
		}
	}
}
