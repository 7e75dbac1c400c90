/*
 * Runs DataService select queries in-process against real Contact rows. WithContacts seeds two
 * contacts whose names carry a fresh tag and saves a Contact entity schema into a new package. It
 * then hands the tag to a test body and deletes everything in a finally block. CreateNameQuery
 * builds a Contact Name query around one filter that each test supplies. The tests cover an
 * equality filter, a current-date macro combined with a starts-with filter, and the exception for
 * an unknown root schema.
 */
namespace Norlelia.Tests.Nui
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.ServiceModelContract;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.WebService;
	using Xunit;
	using DataValueType = Norlelia.Nui.ServiceModel.DataContract.DataValueType;
	using FilterType = Norlelia.Nui.ServiceModel.DataContract.FilterType;
	using EntitySchema = Norlelia.Core.Entities.EntitySchema;

	/// <summary>
	/// DataService's select in-process with the system user connection (in the session of the current request).
	/// </summary>
	public class DataServiceTests
	{
		/// <summary>
		/// Builds a column expression by path, used as the left side of each compare filter.
		/// </summary>
		internal static BaseExpression SchemaColumn(string path) {
			return new BaseExpression { ExpressionType = EntitySchemaQueryExpressionType.SchemaColumn, ColumnPath = path };
		}

		/// <summary>
		/// Selects only the Name column of the root schema. The given filter sits under the key
		/// "filter" in a filter group, so a caller can add further filters to Items beside it, as
		/// the macro test does.
		/// </summary>
		internal static SelectQuery CreateNameQuery(string rootSchemaName, Filter filter) {
			return new SelectQuery {
				RootSchemaName = rootSchemaName,
				Columns = new SelectQueryColumns {
					Items = new Dictionary<string, SelectQueryColumn> {
						["Name"] = new SelectQueryColumn { Expression = new ColumnExpression {
							ExpressionType = EntitySchemaQueryExpressionType.SchemaColumn, ColumnPath = "Name" } }
					}
				},
				Filters = new Filters {
					RootSchemaName = rootSchemaName,
					FilterType = FilterType.FilterGroup,
					Items = new Dictionary<string, Filter> { ["filter"] = filter }
				}
			};
		}

		/// <summary>
		/// Adds two contacts as the entity jobs do, whose names start with a new tag (A created now, B three days ago),
		/// puts the platform's Contact schema into a new package of the workspace (its table is there: WebApp/db), runs
		/// the action with the tag, then removes them.
		/// </summary>
		internal static void WithContacts(Action<string> action) {
			NuiApp.SetCurrentRequest();
			UserConnection userConnection = NuiApp.UserConnection;
			string tag = "UsrNuiData" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Guid packageUId = NuiApp.CreatePackage(tag + "Package");
			// The schema is built from the platform Contact schema with a new UId, and that UId is
			// what the finally block deletes its SysSchema row by.
			var schema = new EntitySchema(userConnection.SystemEntitySchemaManager.GetInstanceByName("Contact")) {
				UId = Guid.NewGuid()
			};
			try {
				foreach (string suffix in new[] { "A", "B" }) {
					Entity contact = userConnection.SystemEntitySchemaManager.GetInstanceByName("Contact")
						.CreateEntity(userConnection);
					// Default values are set first, so the Name and CreatedOn set next are the
					// values that get saved.
					contact.SetDefColumnValues();
					contact.SetColumnValue("Name", tag + suffix);
					// A gets the current time and B a time three days back, so a filter on today's
					// date matches A only.
					contact.SetColumnValue("CreatedOn", suffix == "A" ? DateTime.Now : DateTime.Now.AddDays(-3));
					Assert.True(contact.Save());
				}
				EntitySchemaManager manager = userConnection.EntitySchemaManager;
				var item = (ISchemaManagerItem<EntitySchema>)manager.CreateSchema(schema.Name, null, userConnection,
					schema.UId, false);
				item.Instance = schema;
				item.PackageUId = packageUId;
				Assert.True(manager.SaveSchema(item, userConnection, false, false));
				// The action runs only after both contacts and the schema are saved. A failure
				// inside it still reaches the finally block.
				action(tag);
			} finally {
				// Deletes with a LIKE on the tag followed by %, which removes every contact of
				// this run, including one saved before a later failure.
				new Delete(userConnection).From("Contact").Where("Name").IsLike(Column.Parameter(tag + "%")).Execute();
				NuiApp.RemoveSchema(schema.UId, packageUId);
				userConnection.EntitySchemaManager.ClearItems(null, EventArgs.Empty);
			}
		}

		[Fact]
		public void SelectQueryReturnsTheContactsThatPassTheFilter() {
			WithContacts(tag => {
				SelectQuery query = CreateNameQuery("Contact", new Filter {
					FilterType = FilterType.CompareFilter,
					ComparisonType = FilterComparisonType.Equal,
					LeftExpression = SchemaColumn("Name"),
					RightExpression = new BaseExpression {
						ExpressionType = EntitySchemaQueryExpressionType.Parameter,
						Parameter = new Parameter { DataValueType = DataValueType.Text, Value = tag + "A" }
					}
				});

				// Only A has the tag followed by "A", so exactly one row must come back.
				SelectQueryResponse response = new DataService().Post(query);

				Assert.True(response.Success);
				Assert.Equal(tag + "A", Assert.Single(response.Rows)["Name"]);
			});
		}

		[Fact]
		public void MacroFilterTakesTheContactsCreatedToday() {
			WithContacts(tag => {
				SelectQuery query = CreateNameQuery("Contact", new Filter {
					FilterType = FilterType.CompareFilter,
					ComparisonType = FilterComparisonType.Equal,
					LeftExpression = SchemaColumn("CreatedOn"),
					RightExpression = new BaseExpression {
						ExpressionType = EntitySchemaQueryExpressionType.Function,
						FunctionType = FunctionType.Macros,
						MacrosType = EntitySchemaQueryMacrosType.CurrentDate
					}
				});
				// A second filter, requiring names that start with the tag, joins the group under
				// the key "name". Contacts of other runs created today are therefore left out, and
				// only A passes both filters.
				query.Filters.Items["name"] = new Filter {
					FilterType = FilterType.CompareFilter,
					ComparisonType = FilterComparisonType.StartWith,
					LeftExpression = SchemaColumn("Name"),
					RightExpression = new BaseExpression {
						ExpressionType = EntitySchemaQueryExpressionType.Parameter,
						Parameter = new Parameter { DataValueType = DataValueType.Text, Value = tag }
					}
				};

				SelectQueryResponse response = new DataService().Post(query);

				Assert.Equal(tag + "A", Assert.Single(response.Rows)["Name"]);
			});
		}

		[Fact]
		public void SelectQueryOfAnUnknownSchemaFails() {
			NuiApp.SetCurrentRequest();
			// An empty filter group is enough here, because the query fails on its root schema
			// name.
			SelectQuery query = CreateNameQuery("UsrNoSuchSchema", new Filter { FilterType = FilterType.FilterGroup,
				Items = new Dictionary<string, Filter>() });

			// ThrowsAny accepts ItemNotFoundException or any type derived from it.
			Assert.ThrowsAny<ItemNotFoundException>(() => new DataService().Post(query));
		}
	}
}
