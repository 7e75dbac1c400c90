namespace Norlelia.UI.WebControls.ResourceHandlers {
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using System.Drawing;
	using System.Linq;
	using Norlelia.Core.Factories;
	using Norlelia.UI.WebControls.Controls;

	/// <summary>
	/// Обработчик ресурсов на основе UID ресурса.
	/// </summary>
	internal abstract class SchemaResourceHandlerByResourceUId : SchemaResourceHandlerBase
	{
		#region Constructors: Protected

		/// <summary>
		///  Конструктор по умолчанию.
		/// </summary>
		/// <param name="workspace">Рабочее пространство.</param>
		protected SchemaResourceHandlerByResourceUId(SysWorkspace workspace) : base(workspace) {
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Получить изображение в схеме PageSchema. Изображения хранятся в списке изображений элементов - ImageList.
		/// </summary>
		private LocalizableImage TryGetPageSchemaImage(Schema schema) {
			// Only page schemas hold images inside their controls; any other schema type gives
			// null here so the next lookup can try it.
			var pageSchema = schema as PageSchema;
			if (pageSchema == null) {
				return null;
			}
			// Image list controls are searched in order, and the first one holding a matching item
			// wins.
			foreach (var control in pageSchema.Controls.OfType<ImageList>()) {
				var item = ImageLocator(control.Items);
				if (item != null) {
					return item.Image;
				}
			}
			return null;
		}

		/// <summary>
		/// Получить изображения, хранящиеся в списке изображений схемы - ImageList.
		/// </summary>
		/// <typeparam name="T">Тип схемы с изображениями.</typeparam>
		private LocalizableImage TryGetImage<T>(Schema schema, Func<T, ImageListSchemaItemCollection> func)
			where T : class, IMetaItem {
			// A schema of a different type gives null instead of failing the cast.
			var checkedSchema = schema as T;
			if (checkedSchema == null) {
				return null;
			}
			var item = ImageLocator(func(checkedSchema));
			if (item == null) {
				return null;
			}
			return item.Image;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Возвращает изображение.
		/// </summary>
		protected override NorleliaImage ResourceLocator(Schema schema) {
			// Lookups run in this order: page schema controls first, then the schema's own image
			// list; the first non-null image is used.
			var toLoadImageAction = new Func<Schema, LocalizableImage>[] {
				TryGetPageSchemaImage,
				(s) => TryGetImage<ImageListSchema>(s, imageListSchema => imageListSchema.Items)
			};
			foreach (var actionItem in toLoadImageAction) {
				var image = actionItem(schema);
				if (image != null) {
					// An image that was found but has no value is returned as null without trying
					// the remaining lookups.
					return image.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Получить изображение из коллекции к изображениям.
		/// </summary>
		/// <param name="collection">Коллекция изображений элементов.</param>
		protected abstract ImageListItem ImageLocator(ImageListItemCollection collection);

		/// <summary>
		/// Возвращает изображения.
		/// </summary>
		/// <param name="collection">Коллекция изображений схемы.</param>
		protected abstract ImageListSchemaItem ImageLocator(ImageListSchemaItemCollection collection);

		#endregion
	}
}
