/*
 * Checks how CommandLine parses arguments into named parameters and how it reports a name that is
 * absent.
 */
namespace Norlelia.Tests.Common
{
	using Norlelia.Common;
	using Xunit;

	public class CommandLineTests
	{
		[Fact]
		public void ParsesParameters() {
			var commandLine = new CommandLine(new[] { "-user:Supervisor", "/workspaceName=Default", "-autoExit", "-verbose-", "stray" });
			Assert.True(commandLine.HasParameters);
			// Lookup ignores case; ':' and '=' both split name from value, a bare switch reads
			// "True", a trailing '-' reads "False", and "stray" has no prefix, so it is not one of
			// the four parameters.
			Assert.Equal("Supervisor", commandLine["USER"].Value);
			Assert.Equal("Default", commandLine["workspaceName"].Value);
			Assert.Equal("True", commandLine["autoExit"].Value);
			Assert.Equal("False", commandLine["verbose"].Value);
			Assert.Equal(4, commandLine.Parameters.Count);
		}

		[Fact]
		public void MissingRequiredParameterIsReported() {
			var commandLine = new CommandLine(new[] { "-user:Supervisor" });
			var required = new CommandLineParameter { Name = "user", IsRequired = true };
			// AddIfNotExists returns false because "user" was already parsed; for an absent name
			// FindByName returns null, while the indexer throws ItemNotFoundException.
			Assert.False(commandLine.Parameters.AddIfNotExists(required));
			Assert.Null(commandLine.Parameters.FindByName("operation"));
			Assert.Throws<ItemNotFoundException>(() => commandLine["operation"]);
		}
	}
}
