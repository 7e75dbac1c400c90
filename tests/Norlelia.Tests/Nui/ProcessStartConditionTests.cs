/*
 * Checks that a process start condition in data-contract filter form decides whether a listener is
 * kept for a record. The condition is a filter group that compares Contact.Name with a generated
 * name. It is serialized to JSON with a class-name marker in front and attached to a listener.
 * ProcessEngine.ActualizeProcessSchemaListeners then runs with a freshly inserted contact, and a
 * listener that is still in the collection afterwards counts as a match.
 */
namespace Norlelia.Tests.Nui
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Newtonsoft.Json;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Xunit;
	using DataValueType = Norlelia.Nui.ServiceModel.DataContract.DataValueType;
	using FilterType = Norlelia.Nui.ServiceModel.DataContract.FilterType;
	using EntitySchema = Norlelia.Core.Entities.EntitySchema;

	/// <summary>
	/// The start condition of a process (ProcessEngine.GetIsMatchCondition, through the public listener check) in the
	/// data-contract filter form that 006's ProcessDataContractFilterConverter turns into a query filter.
	/// </summary>
	public class ProcessStartConditionTests
	{
		[Fact]
		public void ConditionKeepsTheListenerOfARecordThatPassesItOnly() {
			UserConnection userConnection = NuiApp.UserConnection;
			string name = "UsrStartCondition" + Guid.NewGuid().ToString("N").Substring(0, 8);
			var filters = new Filters {
				FilterType = FilterType.FilterGroup,
				Items = new Dictionary<string, Filter> {
					["name"] = new Filter {
						FilterType = FilterType.CompareFilter,
						ComparisonType = FilterComparisonType.Equal,
						LeftExpression = new BaseExpression {
							ExpressionType = EntitySchemaQueryExpressionType.SchemaColumn, ColumnPath = "Name"
						},
						RightExpression = new BaseExpression {
							ExpressionType = EntitySchemaQueryExpressionType.Parameter,
							Parameter = new Parameter { DataValueType = DataValueType.Text, Value = name }
						}
					}
				}
			};
			// SerializeObject yields text that starts with "{". Substring(1) drops that brace, so
			// the marker constant becomes the first element, giving "{" + marker + "," + the rest
			// of the object.
			string condition = "{" + ProcessConvertorUtilities.DataContractFilterGroupClassName + ","
				+ JsonConvert.SerializeObject(filters).Substring(1);
			EntitySchema contactSchema = userConnection.SystemEntitySchemaManager.GetInstanceByName("Contact");
			// Inserts a contact with the given name, loads it as an entity, and runs the
			// actualization on a collection holding one listener. The result is true only when
			// that one listener is left afterwards.
			bool Matches(string contactName) {
				Guid id = Guid.NewGuid();
				new Insert(userConnection).Into("Contact").Set("Id", Column.Parameter(id))
					.Set("Name", Column.Parameter(contactName)).Execute();
				Entity contact = contactSchema.CreateEntity(userConnection);
				Assert.True(contact.FetchFromDB(id));
				var listeners = new Collection<ProcessSchemaListener> {
					new ProcessSchemaListener { ConditionData = condition }
				};
				ProcessEngine.ActualizeProcessSchemaListeners(userConnection, contact, listeners);
				return listeners.Count == 1;
			}
			try {
				Assert.True(Matches(name));
				// The same condition with name + "Other" fails the Equal comparison, so the
				// listener must not be left.
				Assert.False(Matches(name + "Other"));
			} finally {
				// The LIKE pattern name% removes both inserted contacts, the matching one and the
				// one with the "Other" suffix.
				new Delete(userConnection).From("Contact").Where("Name").IsLike(Column.Parameter(name + "%")).Execute();
			}
		}
	}
}
