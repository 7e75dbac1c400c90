namespace Norlelia.Tools.Common
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using DevExpress.LookAndFeel;
	using DevExpress.Utils;

	/// <summary>
	/// Базовая форма инструментов: соединение с сервером приложения, общая коллекция изображений и
	/// оформление.
	/// </summary>
	public class BaseForm : Form
	{
		#region Fields: Protected

		/// <summary>
		/// Изображения, которые формы назначают кнопкам и узлам дерева по индексу или имени.
		/// </summary>
		protected ImageCollection ImageCollection;

		/// <summary>
		/// Оформление форм по умолчанию.
		/// </summary>
		protected DefaultLookAndFeel defaultLookAndFeel1;

		#endregion

		#region Constructors: Public

		public BaseForm() {
			ImageCollection = new ImageCollection();
			defaultLookAndFeel1 = new DefaultLookAndFeel();
		}

		public BaseForm(IServiceModelConnection serviceModelConnection) : this() {
			ServiceModelConnection = serviceModelConnection;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Соединение с сервером приложения, через которое работает форма.
		/// </summary>
		public IServiceModelConnection ServiceModelConnection {
			get;
			private set;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Локализует форму. Наследники задают подписи своих элементов.
		/// </summary>
		protected virtual void LocalizeForm() {
		}

		#endregion
	}
}
