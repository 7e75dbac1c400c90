namespace Norlelia.Tools.MSWordReportDesigner
{
	using System.Windows.Forms;
	using Norlelia.Tools.MSWordReportDesigner.Authorization;
	using Norlelia.Tools.MSWordReportDesigner.Common;

	/// <summary>
	/// Base of the add-in's forms: the server connection the form works through and the log.
	/// </summary>
	public class BaseForm : Form
	{
		#region Fields: Private

		private Logger _logger;

		#endregion

		#region Constructors: Public

		public BaseForm() {
		}

		public BaseForm(IServiceModelConnection serviceModelConnection) {
			ServiceModelConnection = serviceModelConnection;
		}

		public BaseForm(ISellezoConnection sellezoConnection) {
			SellezoConnection = sellezoConnection;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Connection through the application server's services.
		/// </summary>
		public IServiceModelConnection ServiceModelConnection { get; private set; }

		/// <summary>
		/// Connection through the design service client.
		/// </summary>
		public ISellezoConnection SellezoConnection { get; private set; }

		public Logger Logger {
			get { return _logger ?? (_logger = new Logger()); }
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Sets the captions of the form; derived forms set their own controls' captions.
		/// </summary>
		protected virtual void LocalizeForm() {
		}

		#endregion
	}
}
