/*
 * Stores images from streams and returns their Guid, optionally with a MIME type, a name or a
 * given id. It removes an image by id and reports the outcome as a bool, and it saves thumbnails
 * at a given width, height, format and quality.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using Norlelia.Common;
namespace Norlelia.Core.ImageAPI
{
	public interface IImageAPI
	{
		Guid Save(Stream source, Guid id);
		Guid Save(Stream source, string mimeType, string name);
		Guid Save(Stream source, string mimeType, string name, Guid id);
		bool Remove(Guid id);
		void SaveThumbnail(Guid id, int width, int height, ImageFormat imageFormat, long quality);
	}
}
