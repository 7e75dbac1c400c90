/*
 * Modal dialog for editing a server's name and address. The caller sets ServerName and
 * ServerAddress to prefill the two text boxes, shows the form, and reads the same properties back
 * after OK. Placeholder captions set in InitializeComponent are replaced with localized texts when
 * the form loads.
 */
namespace Norlelia.Tools.MSWordReportDesigner
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Norlelia.Common;

	/// <summary>
	/// Form editing a server's name and address.
	/// </summary>
	public class ServerEditForm : Form
	{
		#region Fields: Private

		private readonly TextBox _nameEdit = new TextBox();
		private readonly TextBox _addressEdit = new TextBox();
		private readonly Label _nameCaption = new Label();
		private readonly Label _addressCaption = new Label();
		private readonly Button _okButton = new Button();
		private readonly Button _cancelButton = new Button();

		#endregion

		#region Constructors: Public

		public ServerEditForm() {
			InitializeComponent();
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Server name.
		/// </summary>
		public string ServerName {
			// Reads the text box directly, so the value is whatever the user typed, with no
			// trimming or validation.
			get { return _nameEdit.Text; }
			set { _nameEdit.Text = value; }
		}

		/// <summary>
		/// Server address.
		/// </summary>
		public string ServerAddress {
			get { return _addressEdit.Text; }
			set { _addressEdit.Text = value; }
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Enter and Esc close the dialog through AcceptButton and CancelButton, because each
		/// button carries its own DialogResult.
		/// </summary>
		private void InitializeComponent() {
			_nameCaption.Location = new Point(8, 15);
			_nameCaption.Size = new Size(90, 13);
			_nameCaption.Text = "Name";
			_nameEdit.Location = new Point(100, 12);
			_nameEdit.Size = new Size(280, 20);
			_nameEdit.Name = "ServerNameEdit";
			_addressCaption.Location = new Point(8, 41);
			_addressCaption.Size = new Size(90, 13);
			_addressCaption.Text = "Address";
			_addressEdit.Location = new Point(100, 38);
			_addressEdit.Size = new Size(280, 20);
			_addressEdit.Name = "ServerAddressEdit";
			_okButton.DialogResult = DialogResult.OK;
			_okButton.Location = new Point(210, 70);
			_okButton.Size = new Size(82, 23);
			_okButton.Text = "OK";
			_cancelButton.DialogResult = DialogResult.Cancel;
			_cancelButton.Location = new Point(298, 70);
			_cancelButton.Size = new Size(82, 23);
			_cancelButton.Text = "Cancel";
			AcceptButton = _okButton;
			CancelButton = _cancelButton;
			ClientSize = new Size(392, 104);
			Controls.AddRange(new Control[] { _nameCaption, _nameEdit, _addressCaption, _addressEdit, _okButton, _cancelButton });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ServerEditForm";
			StartPosition = FormStartPosition.CenterParent;
			Load += ServerEditForm_Load;
		}

		private void ServerEditForm_Load(object sender, EventArgs e) {
			// Builds the key under "ServerEditForm.", so "Caption" looks up
			// "ServerEditForm.Caption".
			Func<string, string> localize = resource =>
				new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ServerEditForm." + resource).ToString();
			Text = localize("Caption");
			_nameCaption.Text = localize("ServerName.Caption");
			_addressCaption.Text = localize("ServerAddress.Caption");
			_okButton.Text = localize("OkButton.Caption");
			_cancelButton.Text = localize("CancelButton.Caption");
		}

		#endregion
	}
}
