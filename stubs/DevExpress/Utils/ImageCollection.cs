// Stand-in for DevExpress.Utils.ImageCollection and ImageCollectionStreamer (DevExpress WinForms utilities):
// a component holding named images that buttons and tree lists take by index or by name.
namespace DevExpress.Utils
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;

	/// <summary>
	/// The serialized image list a form's resources hold for an <see cref="ImageCollection"/>.
	/// </summary>
	[Serializable]
	public class ImageCollectionStreamer
	{
		public ImageCollectionStreamer() {
			Images = new List<Image>();
		}

		public List<Image> Images { get; private set; }
	}

	/// <summary>
	/// Images of an <see cref="ImageCollection"/>, found by index or by key name.
	/// </summary>
	public class ImageCollectionImages
	{
		private readonly List<Image> _images = new List<Image>();
		private readonly List<string> _keys = new List<string>();

		public int Count {
			get { return _images.Count; }
		}

		public Image this[int index] {
			get { return index >= 0 && index < _images.Count ? _images[index] : null; }
		}

		public Image this[string key] {
			get {
				int index = _keys.IndexOf(key);
				return index < 0 ? null : _images[index];
			}
		}

		public void Add(Image image) {
			_images.Add(image);
			_keys.Add(string.Empty);
		}

		public int IndexOf(Image image) {
			return image == null ? -1 : _images.IndexOf(image);
		}

		/// <summary>
		/// Names the image at the index; when the resources gave no image there, a blank placeholder
		/// takes its place, so names and indexes still line up.
		/// </summary>
		public void SetKeyName(int index, string name) {
			while (_images.Count <= index) {
				Add(new Bitmap(16, 16));
			}
			_keys[index] = name;
		}

		public void Clear() {
			_images.Clear();
			_keys.Clear();
		}
	}

	/// <summary>
	/// A component holding a collection of images.
	/// </summary>
	public class ImageCollection : Component, ISupportInitialize
	{
		private readonly ImageCollectionImages _images = new ImageCollectionImages();

		public ImageCollection() {
		}

		public ImageCollection(IContainer container) {
			if (container != null) {
				container.Add(this);
			}
		}

		public ImageCollectionImages Images {
			get { return _images; }
		}

		public ImageCollectionStreamer ImageStream {
			get {
				var streamer = new ImageCollectionStreamer();
				for (int i = 0; i < _images.Count; i++) {
					streamer.Images.Add(_images[i]);
				}
				return streamer;
			}
			set {
				if (value == null) {
					return;
				}
				_images.Clear();
				foreach (Image image in value.Images) {
					_images.Add(image);
				}
			}
		}

		public void BeginInit() {
		}

		public void EndInit() {
		}
	}
}
