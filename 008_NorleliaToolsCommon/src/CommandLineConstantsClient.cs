namespace Norlelia.Tools.Common {

	using Norlelia.Common;

	/// <summary>
	/// Класс, описывающий параметр командной строки "HELP".
	/// </summary>
	public class HelpCommandLineParameter : CommandLineParameter {

		/// <summary>
		/// Создает новый экземпляр класса <see cref="HelpCommandLineParameter"/>.
		/// </summary>
		public HelpCommandLineParameter() {
			Name = "help";
			Description = (string)new LocalizableString("Norlelia.Tools.Common",
				"HelpCommandLineParameter.DescriptionMessage");
			IsRequired = false;
			// The value is preset to the parameter name. The other parameters here leave their
			// value unset.
			Value = "help";
		}
	}

	/// <summary>
	/// Класс, описывающий параметр командной строки "OPERATION".
	/// </summary>
	public class OperationCommandLineParameter<TOperations> : EnumCommandLineParameter<TOperations> {

		/// <summary>
		/// Создает новый экземпляр класса <see cref="OperationCommandLineParameter{TOperations}"/>.
		/// </summary>
		public OperationCommandLineParameter() {
			// The accepted values are governed by the enum base type TOperations. This parameter
			// is required.
			Name = "operation";
			Description = (string)new LocalizableString("Norlelia.Tools.Common",
				"OperationCommandLineParameter.DescriptionMessage");
			IsRequired = true;
		}

	}
	
	/// <summary>
	/// Класс, описывающий параметр командной строки "USER".
	/// </summary>
	public class UserCommandLineParameter : CommandLineParameter {

		/// <summary>
		/// Создает экземпляр класса параметра с заданными свойствами.
		/// </summary>
		public UserCommandLineParameter() {
			Name = "user";
			Description = (string)new LocalizableString("Norlelia.Tools.Common",
				"UserCommandLineParameter.DescriptionMessage");
			IsRequired = true;
		}
	}

	/// <summary>
	/// Класс, описывающий параметр командной строки "PASSWORD".
	/// </summary>
	public class PasswordCommandLineParameter : CommandLineParameter {
		/// <summary>
		/// Создает новый экземпляр класса.
		/// </summary>
		public PasswordCommandLineParameter() {
			Name = "password";
			Description = (string)new LocalizableString(
				"Norlelia.Tools.Common",
				"PasswordCommandLineParameter.DescriptionMessage");
			// The password is optional and marked as secured, unlike the other parameters.
			IsRequired = false;
			IsSecured = true;
		}

	}

	/// <summary>
	/// Класс, описывающий параметр командной строки "WORKSPACENAME".
	/// </summary>
	class WorkspaceNameCommandLineParameter : CommandLineParameter {
		/// <summary>
		/// Создает новый экземпляр класса параметра с заданными свойствами.
		/// </summary>
		public WorkspaceNameCommandLineParameter() {
			// This class and AutoExitCommandLineParameter have no access modifier, so they are
			// internal to this assembly.
			Name = "workspaceName";
			Description = (string)new LocalizableString("Norlelia.Tools.Common",
				"WorkspaceNameCommandLineParameter.DescriptionMessage");
			IsRequired = true;
		}
	}

	/// <summary>
	/// Класс, описывающий параметр командной строки "AutoExit".
	/// </summary>
	class AutoExitCommandLineParameter : CommandLineParameter {

		/// <summary>
		/// Создает экземпляр класса параметра с заданными свойствами.
		/// </summary>
		public AutoExitCommandLineParameter() {
			// IsRequired is not set, so it keeps the base class default.
			Name = "autoExit";
			Description = (string)new LocalizableString("Norlelia.Tools.Common",
				"AutoExitCommandLineParameter.DescriptionMessage");
		}
	}

}
