namespace Norlelia.Tests.Nui
{
	using System;
	using Norlelia.Core;
		using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.WebService;
	using Xunit;

	/// <summary>
	/// SchemaDesignerUtilitiesService in-process, behind the login, with the system user connection of the start.
	/// Reading the locks of a package that has a working copy goes through SharpSvn, which loads only on Windows
	/// (the test host crashes in it under Mono), so only the answer of the program's workspace, which names no working copy folder, is tried here.
	/// </summary>
	public class SchemaDesignerUtilitiesServiceTests
	{
		private class Service : SchemaDesignerUtilitiesService
		{
			protected override UserConnection UserConnection => NuiApp.UserConnection;
		}

		[Fact]
		public void WorkspaceWithoutWorkingCopyAnswersErrorInfoInsteadOfThrowing() {
			GetSchemasWithForeignLockResponse response = new Service().Post(new GetSchemasWithForeignLockRequest {
				PackageUId = Guid.NewGuid(), Schemas = new[] { "UsrSchema1" }
			});

			Assert.False(response.Success);
			Assert.Contains("packageCopyPath", response.ErrorInfo.Message);
			Assert.Null(response.LockedSchemas);
		}
	}
}
