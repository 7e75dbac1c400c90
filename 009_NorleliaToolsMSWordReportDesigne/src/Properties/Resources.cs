namespace Norlelia.Tools.MSWordReportDesigner.Properties
{
	using System.Drawing;

	/// <summary>
	/// Images of the add-in's ribbon and task pane. The pictures are blank placeholders of the
	/// sizes the ribbon and the field pictures use.
	/// </summary>
	internal static class Resources
	{
		#region Methods: Private

		private static Bitmap CreateBlank(int width, int height) {
			var bitmap = new Bitmap(width, height);
			using (Graphics graphics = Graphics.FromImage(bitmap)) {
				graphics.Clear(Color.White);
			}
			return bitmap;
		}

		#endregion

		#region Properties: Internal

		internal static Bitmap favicon {
			get { return CreateBlank(32, 32); }
		}

		internal static Bitmap Exit {
			get { return CreateBlank(32, 32); }
		}

		internal static Bitmap SelectReport {
			get { return CreateBlank(32, 32); }
		}

		internal static Bitmap Save {
			get { return CreateBlank(32, 32); }
		}

		internal static Bitmap ReportData {
			get { return CreateBlank(32, 32); }
		}

		/// <summary>
		/// The picture a field's name is drawn on when an image field is inserted.
		/// </summary>
		internal static Bitmap EmptyImage {
			get { return CreateBlank(200, 40); }
		}

		#endregion
	}
}
