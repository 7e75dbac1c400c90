/*
 * Calls CheckRequiredCommandLineParameter through a minimal WinForms tool subclass. A declared
 * parameter without a value, here user, throws CommandLineParameterNullOrEmptyException naming
 * that parameter. A name the command line does not declare throws ItemNotFoundException, even when
 * a value is given.
 */
namespace Norlelia.Tests.Tools
{
	using Norlelia.Common;
	using Norlelia.Tools.Common;
	using Xunit;

	/// <summary>
	/// The tool base's checks of required command-line parameters.
	/// </summary>
	public class ToolsCommandLineTests
	{
		public enum TestOperation
		{
			Run
		}

		public class TestCommandLine : BaseApplicationCommandLine<TestOperation>
		{
		}

		private class TestApplication : BaseWinFormsApplication<TestCommandLine, TestOperation>
		{
			protected override int Execute() {
				CheckRequiredCommandLineParameter("user", CommandLine.UserName);
				return 0;
			}

			public int Run() {
				return Execute();
			}

			/// <summary>
			/// This method exposes the protected check, so a test can pass any name and value.
			/// </summary>
			public void Check(string name, string value) {
				CheckRequiredCommandLineParameter(name, value);
			}
		}

		[Fact]
		public void MissingRequiredParameterIsReported() {
			var application = new TestApplication();
			var exception = Assert.Throws<CommandLineParameterNullOrEmptyException>(() => application.Run());
			Assert.Equal("user", exception.ParameterName);
		}

		[Fact]
		public void UndeclaredParameterIsNotFound() {
			Assert.Throws<ItemNotFoundException>(() => new TestApplication().Check("noSuchParameter", "x"));
		}
	}
}
