/*
 * Tests the user task schema service in-process. It must find a schema that
 * NuiApp.SaveUserTaskSchema stored and return its UId, name and metadata, and it must throw for an
 * unknown UId.
 */
namespace Norlelia.Tests.Nui
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.WebService;
	using Xunit;

	/// <summary>
	/// ProcessUserTaskSchemaManagerService in-process with the system user connection: the designer reads user task
	/// schemas saved in a package of the workspace.
	/// </summary>
	public class ProcessUserTaskSchemaManagerServiceTests
	{
		private class Service : ProcessUserTaskSchemaManagerService
		{
			public override UserConnection UserConnection => NuiApp.UserConnection;
		}

		/// <summary>
		/// The service reads a list of items; this builds one item whose "uId" key holds the UId as
		/// text.
		/// </summary>
		private static ProcessUserTaskSchemaRequest Request(Guid uId) {
			return new ProcessUserTaskSchemaRequest {
				ItemsData = new List<Dictionary<string, string>> {
					new Dictionary<string, string> { { "uId", uId.ToString() } }
				}
			};
		}

		[Fact]
		public void DesignerReadsSavedUserTaskSchema() {
			string name = "UsrNuiTask" + Guid.NewGuid().ToString("N").Substring(0, 8);
			ProcessUserTaskSchema schema = NuiApp.SaveUserTaskSchema(name);

			try {
				AllSchemaResponse<ContractProcessUserTaskSchema> response = new Service().Post(Request(schema.UId));

				Assert.True(response.Success);
				ContractProcessUserTaskSchema contract = Assert.Single(response.Schemas);
				Assert.Equal(schema.UId, contract.UId);
				Assert.Equal(name, contract.Name);
				Assert.Contains(name, contract.MetaData);
				// The reset-all request must also succeed after the read.
				Assert.True(new Service().Post(new ProcessUserTaskSchemaResetAllRequest()).Success);
			} finally {
				NuiApp.RemoveUserTaskSchema(schema);
			}
		}

		[Fact]
		public void UnknownUserTaskSchemaIsNotFound() {
			// Throws requires exactly ItemNotFoundException, not a derived type.
			Assert.Throws<ItemNotFoundException>(() => new Service().Post(Request(Guid.NewGuid())));
		}
	}
}
