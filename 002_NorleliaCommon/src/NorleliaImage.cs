/*
 * Represents an image either as a wrapped GDI+ Image or as raw bytes with a file extension, the
 * latter used for SVG, and builds culture-dependent values on a resource link. LocalizableValue
 * holds the link (optional storage, manager name, item name) and resolves the manager lazily.
 * LocalizableValue<T> keeps a locked per-culture cache that lookups fill from that manager on
 * demand. LocalizableImage and LocalizableString supply the typed resource reads and their own
 * equality, merge and conversion rules, with NorleliaImageConverter handling image bytes and
 * LocalizableStringConverter parsing "@manager,item" text. Setting Storage or either name property
 * clears the resolved manager and the cache, so later reads go to the new link.
 */
namespace Norlelia.Common
{
	using System;
	using System.Data;
	using System.IO;
	using System.Linq;
	using System.Drawing;
	using System.Drawing.Imaging;
	using Norlelia.Common.Json;

	/// <exclude />
	[Serializable]
	public class NorleliaImage
	{
		internal const string SvgFileExtension = ".svg";
		/// <summary>
		/// Width, Height and Size report this value for instances without a GDI+ image, so an SVG
		/// reports 25 by 25 whatever its drawing size.
		/// </summary>
		private const int DEFAULT_RESX_IMAGE_SIZE = 25;
		private const string IMAGE_UNKNOWN_MIME_TYPE = "image/unknown";
		private const string SVG_MIME_TYPE = "image/svg+xml";
		/// <summary>
		/// _image is filled only in Image mode, and _data and _extension only in Data mode.
		/// ContentType decides which fields the members read, and because it has a public setter it
		/// must be kept matching the fields that were filled.
		/// </summary>
		private Image _image;
		private byte[] _data;
		private string _extension;

		/// <summary>
		/// Clones the bytes so that later changes to the caller's array do not reach the stored
		/// data; fileBytes must not be null.
		/// </summary>
		internal NorleliaImage(byte[] fileBytes, string fileExtension) {
			_extension = fileExtension;
			_data = (byte[])fileBytes.Clone();
			ContentType = NorleliaImageContentType.Data;
		}

		/// <summary>
		/// Leaves bytes and extension null, so ToByteArray and GetImageFileExtension return null
		/// and GetMimeType returns image/unknown.
		/// </summary>
		public NorleliaImage() {
			ContentType = NorleliaImageContentType.Data;
		}

		/// <summary>
		/// Keeps the passed instance, not a copy, so disposing it elsewhere also invalidates this
		/// wrapper.
		/// </summary>
		public NorleliaImage(Image image) {
			_image = image;
			ContentType = NorleliaImageContentType.Image;
		}

		public NorleliaImageContentType ContentType { get; set; }

		/// <include file="Norlelia.Common.doc.xml" name="//Members[@name='T:Norlelia.Common.NorleliaImage']/Properties[@name='P:RawFormat']/*" />
		public ImageFormat RawFormat {
			// Only a GDI+ image has a format; Data mode throws instead of returning a value.
			get {
				if (ContentType == NorleliaImageContentType.Image) {
					return _image.RawFormat;
				}
				throw new NullReferenceException();
			}
		}

		/// <include file="Norlelia.Common.doc.xml" name="//Members[@name='T:Norlelia.Common.NorleliaImage']/Properties[@name='P:Width']/*" />
		public int Width {
			get {
				return ContentType == NorleliaImageContentType.Image ? _image.Width : DEFAULT_RESX_IMAGE_SIZE;
			}
		}

		/// <include file="Norlelia.Common.doc.xml" name="//Members[@name='T:Norlelia.Common.NorleliaImage']/Properties[@name='P:Height']/*" />
		public int Height {
			get {
				return ContentType == NorleliaImageContentType.Image ? _image.Height : DEFAULT_RESX_IMAGE_SIZE;
			}
		}

		public Size Size {
			get {
				return ContentType == NorleliaImageContentType.Image ? _image.Size : new Size(DEFAULT_RESX_IMAGE_SIZE, DEFAULT_RESX_IMAGE_SIZE);
			}
		}

		internal static NorleliaImage FromSvgBytes(byte[] imageData) {
			return new NorleliaImage(imageData, SvgFileExtension);
		}

	/// <summary>
	/// Succeeds only for a byte array that ImageResourceData.TryRead accepts, and the constructor
	/// clones the bytes it read. Any other object, including null, yields false with image set to
	/// null.
	/// </summary>
	internal static bool TryCreate(object data, out NorleliaImage image) {
		image = null;
		if (data is byte[] bytes && ImageResourceData.TryRead(bytes, out ImageResourceData result)) {
			image = new NorleliaImage(result.Bytes, result.FileExtension);
			return true;
		}
		return false;
	}

	/// <summary>
	/// All three parts come from the same mode, so the MIME type, bytes and extension describe the
	/// same content.
	/// </summary>
	internal ImageResourceData GetResourceData() {
		return new ImageResourceData {
			MimeType = GetMimeType(),
			Bytes = ToByteArray(),
			FileExtension = GetImageFileExtension(),
		};
	}

		/// <summary>
		/// Both conversions wrap the given instance without copying it.
		/// </summary>
		public static implicit operator NorleliaImage(Image value) {
			return new NorleliaImage(value);
		}

		public static implicit operator NorleliaImage(Bitmap value) {
			return new NorleliaImage(value);
		}

		/// <include file="Norlelia.Common.doc.xml" name="//Members[@name='T:Norlelia.Common.NorleliaImage']/Methods[@name='M:FromFile(System.String)']/*" />
		public static NorleliaImage FromFile(string filename) {
			// The == check is case-sensitive: "logo.svg" is read as raw bytes, while "logo.SVG" or
			// "logo.png" are decoded through Image.FromFile.
			string fileExtension = Path.GetExtension(filename);
			return fileExtension == SvgFileExtension
				? new NorleliaImage(File.ReadAllBytes(filename), fileExtension)
				: new NorleliaImage(Image.FromFile(filename));
		}

		/// <summary>
		/// Decodes through GDI+ whatever the content, so SVG needs the overload that takes an
		/// extension. GDI+ may read the stream after this returns, so the stream should stay open
		/// while the image is in use.
		/// </summary>
		public static NorleliaImage FromStream(Stream stream) {
			return new NorleliaImage(Image.FromStream(stream));
		}

		public static NorleliaImage FromSvgStream(Stream stream) {
			return FromStream(stream, SvgFileExtension);
		}

		/// <summary>
		/// For ".svg" the whole stream is read into bytes, after which it may be closed; any other
		/// extension falls through to GDI+ decoding.
		/// </summary>
		public static NorleliaImage FromStream(Stream stream, string fileExtension) {
			return fileExtension == SvgFileExtension
				? new NorleliaImage(StreamUtilities.ReadAllBytes(stream), fileExtension)
				: FromStream(stream);
		}

		public string GetMimeType() {
			// Matches the RawFormat GUID against the installed decoders, and a format without a
			// matching decoder reports image/unknown. In Data mode only the ".svg" extension maps
			// to a known type.
			if (ContentType == NorleliaImageContentType.Image) {
				foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders()) {
					if (codec.FormatID == _image.RawFormat.Guid) {
						return codec.MimeType;
					}
				}
				return IMAGE_UNKNOWN_MIME_TYPE;
			}
			return _extension == SvgFileExtension
				? SVG_MIME_TYPE
				: IMAGE_UNKNOWN_MIME_TYPE;
		}

		public byte[] ToByteArray() {
			// The _image null check covers Image mode built from a null Image. In Data mode the
			// stored array itself is returned rather than a copy, so callers must not modify it.
			return (ContentType == NorleliaImageContentType.Image && _image != null)
				? _image.ToByteArray()
				: _data;
		}

		public string GetImageFileExtension() {
			return (ContentType == NorleliaImageContentType.Image && _image != null)
				? _image.GetImageFileExtension()
				: _extension;
		}

		/// <summary>
		/// Returns null in Data mode.
		/// </summary>
		public Image GetImage() {
			return _image;
		}

		public void Save(Stream stream, ImageFormat format) {
			// Only Image mode can be encoded here; Data mode throws, and its bytes are available
			// from ToByteArray instead.
			if (ContentType == NorleliaImageContentType.Image) {
				_image.Save(stream, format);
			} else {
				throw new NullReferenceException();
			}
		}
	}

	/// <summary>
	/// Converts between NorleliaImage and byte arrays. Only those two targets are handled, and any
	/// other target throws NotImplementedException.
	/// </summary>
	public class NorleliaImageConverter
	{
		public object ConvertTo(object value, Type destinationType) {
			if (destinationType == typeof(byte[])) {
				// An Image is wrapped first by the implicit conversion; any other value is cast to
				// NorleliaImage, so a value of another type throws InvalidCastException.
				return value is Image
					? ((NorleliaImage)(Image)value).ToByteArray()
					: ((NorleliaImage)value).ToByteArray();
			}
			if (destinationType == typeof(NorleliaImage) && value is byte[]) {
				// The stream stays open for the lifetime of the image, as GDI+ reads from it lazily.
				var imageStream = new MemoryStream((byte[])value);
				// The bytes must be in a format GDI+ can decode.
				return new NorleliaImage(Image.FromStream(imageStream));
			}
			throw new NotImplementedException();
		}
	}

	public class LocalizableImage : LocalizableValue<NorleliaImage>
	{
		/// <summary>
		/// A plain mutable instance shared by every caller of Empty, unlike the read-only
		/// LocalizableString.Empty, so a value set on it is seen by all of them.
		/// </summary>
		static readonly LocalizableImage _empty = new LocalizableImage();

		/// <include file="Norlelia.Common.doc.xml" name="//Members[@name='T:Norlelia.Common.LocalizableImage']/Constructors/Constructor[@name='M:.ctor()']/*" />
		public LocalizableImage() {
		}

		/// <include file="Norlelia.Common.doc.xml" name="//Members[@name='T:Norlelia.Common.LocalizableImage']/Constructors/Constructor[@name='M:.ctor(System.Data.Binary)']/*" />
		[Obsolete("7.15.0 | Method is not in use and will be removed in upcoming releases")]
		public LocalizableImage(byte[] data) { }

		public LocalizableImage(NorleliaImage value) : base(value) {
		}

		public LocalizableImage(string resourceManagerName, string resourceItemName)
			: base(resourceManagerName, resourceItemName) {
		}

		public LocalizableImage(IResourceStorage storage, string resourceManagerName, string resourceItemName)
				: base(storage, resourceManagerName, resourceItemName) {
		}

		/// <include file="Norlelia.Common.doc.xml" name="//Members[@name='T:Norlelia.Common.LocalizableImage']/Constructors/Constructor[@name='M:.ctor(Norlelia.Common.LocalizableImage)']/*" />
		public LocalizableImage(LocalizableImage source) : base((LocalizableValue<NorleliaImage>)source) {

		}

		static public LocalizableImage Empty {
			get {
				return _empty;
			}
		}

		/// <summary>
		/// Reads the raw resource object for the given culture and leaves its conversion to an
		/// image to GraphicUtilities.
		/// </summary>
		protected override NorleliaImage GetFromResourceManager(System.Globalization.CultureInfo culture,
			string itemName) {
			object resourceValue = ResourceManager.GetObject(itemName, culture);
			return GraphicUtilities.GetImageFromResourceObject(resourceValue, ResourceItemName);
		}

		/// <summary>
		/// Differs from GetFromResourceManager only in the manager call it makes; the base lookup
		/// does not cache values obtained this way.
		/// </summary>
		protected override NorleliaImage GetFromResourceManagerWithCultureFallback(System.Globalization.CultureInfo culture,
			string itemName) {
			object resourceValue = ResourceManager.GetObjectWithCultureFallback(itemName, culture);
			return GraphicUtilities.GetImageFromResourceObject(resourceValue, ResourceItemName);
		}

		/// <summary>
		/// Exposes the base lookup without culture fallback. A found value is cached for the
		/// culture, and with throwIfNoManager an unresolvable manager raises ItemNotFoundException.
		/// </summary>
		internal NorleliaImage FindCultureValue(System.Globalization.CultureInfo culture, bool throwIfNoManager = false) {
			return GetCultureValue(culture, throwIfNoManager);
		}

		/// <summary>
		/// Both null gives null. A null source clears the target's resource link and cached values
		/// and returns the target. Equal objects, or a source with a complete resource link, return
		/// the source as it is. Otherwise the source's cached culture values are copied onto the
		/// target, overwriting matching cultures; SetCultureValue skips nulls, so cultures cleared
		/// in the source stay as they are in the target.
		/// </summary>
		public static LocalizableImage Merge(LocalizableImage target, LocalizableImage source) {
			if (target == null && source == null) {
				return null;
			}
			if (source == null) {
				target.SetResourceInfo(null, null, true);
				return target;
			}
			if (Equals(source, target)) {
				return source;
			}
			if (target == null
				|| (!string.IsNullOrEmpty(source.ResourceManagerName) && !string.IsNullOrEmpty(source.ResourceItemName))) {
				return source;
			}
			foreach (var cultureValue in source.CultureValues) {
				target.SetCultureValue(cultureValue.Key, cultureValue.Value);
			}
			return target;
		}

		public static implicit operator LocalizableImage(NorleliaImage value) {
			return new LocalizableImage(value);
		}

		public static implicit operator NorleliaImage(LocalizableImage localizableImage) {
			// Reads the current culture with fallback, so the result is null when no value is set
			// or found.
			return localizableImage != null ? localizableImage.Value : null;
		}

		/// <summary>
		/// Only the exact empty string gives an empty instance; null reaches
		/// Convert.FromBase64String and throws ArgumentNullException. Any other text must be Base64
		/// of image bytes that GDI+ can decode.
		/// </summary>
		public static implicit operator LocalizableImage(string value) {
			if (string.Equals(value, string.Empty)) {
				return new LocalizableImage();
			}
			var imageBinData = Convert.FromBase64String(value);
			var converter = new NorleliaImageConverter();
			return new LocalizableImage((NorleliaImage)converter.ConvertTo(imageBinData, typeof(NorleliaImage)));
		}

		/// <summary>
		/// Returns a localized caption that means set or not set, not the image data, so the string
		/// produced here cannot be turned back into the image by the string operator.
		/// </summary>
		public static implicit operator string(LocalizableImage localizableImage) {
			bool hasValue = localizableImage != null && localizableImage.HasValue;
			string imageResValueCaption = hasValue
				? (string)new LocalizableString("Norlelia.Common", "LocalizableImage.Strings.Image")
				: (string)new LocalizableString("Norlelia.Common", "LocalizableImage.Strings.NotSet");
			return imageResValueCaption;
		}

		public override string ToString() {
			// Goes through the implicit string conversion, so it yields the caption rather than
			// the image content.
			return this;
		}

		/// <summary>
		/// Two instances match when their resource links are equal and both lack a value, or when
		/// the links are equal, both have values and the encoded bytes are equal. HasValue and
		/// Value read the current culture with fallback and may load from the resource manager.
		/// </summary>
		public override bool Equals(object obj) {
			if (!(obj is LocalizableImage)) {
				return false;
			}
			LocalizableImage localizableImage = (LocalizableImage)obj;
			if (String.Equals(localizableImage.ResourceManagerName, ResourceManagerName)
				&& String.Equals(localizableImage.ResourceItemName, ResourceItemName)
				&& !localizableImage.HasValue && !HasValue) {
				return true;
			}
			if (!String.Equals(localizableImage.ResourceManagerName, ResourceManagerName)
				|| !String.Equals(localizableImage.ResourceItemName, ResourceItemName)
				|| !localizableImage.HasValue
				|| !HasValue) {
				return false;
			}
			// Image-mode values are re-encoded by ToByteArray, so two wrappers of the same picture
			// are compared by their encoded bytes rather than by reference.
			var converter = new NorleliaImageConverter();
			var imageBinData = (byte[]) converter.ConvertTo(localizableImage.Value, typeof(byte[]));
			var currentImage = (byte[]) converter.ConvertTo(Value, typeof(byte[]));
			return ArrayUtilities.Equals(imageBinData, currentImage);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override object Clone() {
			// The copy constructor takes the storage, the resource link and a snapshot of the
			// cached culture values, so later changes to one object's cache do not affect the
			// other.
			return new LocalizableImage(this);
		}

		/// <include file="Norlelia.Common.doc.xml" name="//Members[@name='T:Norlelia.Common.LocalizableImage']/Methods[@name='M:GetCultureValue(System.Globalization.CultureInfo)']/*" />
		public NorleliaImage GetCultureValue(System.Globalization.CultureInfo culture) {
			// The lookup runs without culture fallback and throws ItemNotFoundException naming the
			// manager when the manager cannot be resolved. A null result, for example when no
			// resource link is set, raises the localized not-found exception below.
			NorleliaImage NorleliaImageData = FindCultureValue(culture, true);
			if (NorleliaImageData != null) {
				return NorleliaImageData;
			}
			throw new ItemNotFoundException(string.Format(
				(string)new LocalizableString("Norlelia.Common", "LocalizableImage.Exception.ResourceForManagerNotFound"),
				ResourceItemName, ResourceManagerName));
		}
	}

	/// <summary>
	/// The attribute makes TypeDescriptor-based callers, such as designers, use
	/// LocalizableStringConverter for text conversions.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(LocalizableStringConverter))]
	public class LocalizableString : LocalizableValue<string>
	{
		/// <summary>
		/// A read-only singleton whose Value is the empty string and which rejects non-empty
		/// values.
		/// </summary>
		private static readonly EmptyLocalizableString _empty = new EmptyLocalizableString();

		/// <include file="Norlelia.Common.doc.xml" name="//Members[@name='T:Norlelia.Common.LocalizableString']/Constructors/Constructor[@name='M:.ctor()']/*" />
		public LocalizableString() {
		}

		public LocalizableString(string value) : base(value) {
		}

		public LocalizableString(string resourceManagerName, string resourceItemName)
			: base(resourceManagerName, resourceItemName) {
		}

		public LocalizableString(IResourceStorage storage, string resourceManagerName, string resourceItemName)
				: base(storage, resourceManagerName, resourceItemName) { }

		/// <include file="Norlelia.Common.doc.xml" name="//Members[@name='T:Norlelia.Common.LocalizableString']/Constructors/Constructor[@name='M:.ctor(Norlelia.Common.LocalizableString)']/*" />
		public LocalizableString(LocalizableString source) : base((LocalizableValue<string>)source) {
		}


		static public LocalizableString Empty {
			get {
				return _empty;
			}
		}

		protected override string GetFromResourceManager(System.Globalization.CultureInfo culture, string itemName) {
			string stringValue = ResourceManager.GetString(itemName, culture);
			return stringValue;
		}


		protected override string GetFromResourceManagerWithCultureFallback(System.Globalization.CultureInfo culture, string itemName) {
			string stringValue = ResourceManager.GetStringWithCultureFallback(itemName, culture);
			return stringValue;
		}

		/// <summary>
		/// Turns a missing value into an empty string, so callers cannot tell a value that was
		/// never set from one set to empty.
		/// </summary>
		internal string FindCultureValue(System.Globalization.CultureInfo culture, bool throwIfNoManager = false) {
			return GetCultureValue(culture, throwIfNoManager) ?? string.Empty;
		}

		/// <include file="Norlelia.Common.doc.xml" name="//Members[@name='T:Norlelia.Common.LocalizableString']/Operators/Operator[@name='T:System.String']/*" />
		static public implicit operator LocalizableString(string value) {
			return new LocalizableString(value);
		}

		/// <include file="Norlelia.Common.doc.xml" name="//Members[@name='T:Norlelia.Common.LocalizableString']/Operators/Operator[@name='M:System.String.op_Implicit(Norlelia.Common.LocalizableString)']/*" />
		static public implicit operator string(LocalizableString localizableString) {
			// A null instance converts to null; any other gives the current culture's value with
			// fallback.
			return localizableString != null ? localizableString.Value : null;
		}

		static public bool operator ==(LocalizableString op1, LocalizableString op2) {
			// The casts to object avoid calling this operator recursively; a non-null left side
			// defers to Equals.
			return (object)op1 == null ? (object)op2 == null : op1.Equals(op2);
		}

		static public bool operator !=(LocalizableString op1, LocalizableString op2) {
			// With both sides non-null this negates Equals; otherwise it is true exactly when one
			// side is null.
			return ((object)op1 != null && (object)op2 != null) ? !op1.Equals(op2) : ((object)op1 == null ^ (object)op2 == null);
		}

		static public bool IsNullOrEmpty(LocalizableString localizableString) {
			// HasValue reads Value, so this check may trigger a resource lookup for the current
			// culture.
			return localizableString == null ||
				!localizableString.HasValue || string.IsNullOrEmpty(localizableString.Value);
		}

		/// <summary>
		/// Follows the same rules as LocalizableImage.Merge, except that a null source leaves the
		/// target and its resource link untouched.
		/// </summary>
		static public LocalizableString Merge(LocalizableString target, LocalizableString source) {
			if (target == null && source == null) {
				return null;
			}
			if (source == null) {
				return target;
			}
			if (Equals(source, target)) {
				return source;
			}
			if (target == null
				|| (!string.IsNullOrEmpty(source.ResourceManagerName) && !string.IsNullOrEmpty(source.ResourceItemName))) {
				return source;
			}
			foreach (var cultureValue in source.CultureValues) {
				target.SetCultureValue(cultureValue.Key, cultureValue.Value);
			}
			return target;
		}

		public override bool Equals(object obj) {
			// This check rejects a different link, or an argument without a value against this
			// instance with one; the next check covers the reverse case. Example: same link with
			// both values "OK" gives true; same link with one value null gives false.
			if (obj == null || !(obj is LocalizableString)
				|| !String.Equals(((LocalizableString)obj).ResourceManagerName, ResourceManagerName)
				|| !String.Equals(((LocalizableString)obj).ResourceItemName, ResourceItemName)
				|| !((LocalizableString)obj).HasValue && HasValue) {
				return false;
			}
			if (((LocalizableString)obj).HasValue != HasValue) {
				return false;
			}
			if (((LocalizableString)obj).HasValue) {
				// String.Equals on two strings compares ordinally and is case-sensitive.
				return String.Equals(((LocalizableString)obj).Value, Value);
			}
			return true;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override string ToString() {
			return Value ?? string.Empty;
		}

		public override object Clone() {
			return new LocalizableString(this);
		}

		/// <summary>
		/// Compares only the current-culture values, ordinally, and ignores the resource links; a
		/// null argument throws ArgumentNullException.
		/// </summary>
		public bool EqualsByValue(LocalizableString caption) {
			if (caption == null) {
				throw new ArgumentNullException("caption");
			}
			if (!HasValue && !caption.HasValue) {
				return true;
			}
			return HasValue && caption.HasValue &&
				Value.Equals(caption.Value, StringComparison.Ordinal);
		}

		/// <include file="Norlelia.Common.doc.xml" name="//Members[@name='T:Norlelia.Common.LocalizableString']/Methods[@name='M:GetCultureValue(System.Globalization.CultureInfo)']/*" />
		public string GetCultureValue(System.Globalization.CultureInfo culture) {
			var cultureValue = GetCultureValue(culture, true);
			if (cultureValue != null) {
				return cultureValue;
			}
			throw new ItemNotFoundException(string.Format(
				(string)new LocalizableString("Norlelia.Common", "LocalizableString.Exception.ResourceForManagerNotFound"),
				ResourceItemName, ResourceManagerName));
		}

		/// <summary>
		/// Keeps the values of the shared Empty instance fixed: the Value setter always throws, and
		/// SetCultureValue accepts only null or empty input, which it drops.
		/// </summary>
		class EmptyLocalizableString : LocalizableString {
			public override string Value {
				get {
					return String.Empty;
				}
				set {
					var exceptionMessage = new LocalizableString("Norlelia.Common", "EmptyLocalizableString.Exception.ObjectIsReadOnlyException");
					throw new ObjectIsReadOnlyException(exceptionMessage);
				}
			}

			/// <summary>
			/// Reports no value even though Value returns an empty string, so HasValue is false and
			/// IsNullOrEmpty is true for this instance.
			/// </summary>
			protected override bool HasAnyValue() {
				return false;
			}

			public override void SetCultureValue(System.Globalization.CultureInfo culture, string value) {
				// Null or empty input is ignored without error, so merging or loading empty values
				// into Empty does not throw.
				if (string.IsNullOrEmpty(value)) {
					return;
				}
				var exceptionMessage = new LocalizableString("Norlelia.Common", "EmptyLocalizableString.Exception.ObjectIsReadOnlyException");
				throw new ObjectIsReadOnlyException(exceptionMessage);
			}

			public override bool HasCultureValue(System.Globalization.CultureInfo culture) {
				return false;
			}
		}
	}
	
	public class LocalizableStringConverter : System.ComponentModel.TypeConverter
	{
		/// <summary>
		/// Возвращает признак возможности конвертации в объект типа LocalizableString.
		/// </summary>
		/// <param name="context">Контекст для описания формата.</param>
		/// <param name="sourceType">Тип, который хотят использовать в качестве источника.</param>
		/// <returns>Признак возможности конвертации в объект типа LocalizableString.</returns>
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType) {
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Возвращает признак конвертации в объект указанного типа.
		/// </summary>
		/// <param name="context">Контекст для описания формата.</param>
		/// <param name="destinationType">Тип, который хотят использовать в качестве назначения.</param>
		/// <returns>True, если объект сконвертирован, иначе False.</returns>
		public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType) {
			return destinationType == typeof(string) || destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)
				|| base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Конвертирует из строки в объект LocalizableString.
		/// </summary>
		/// <param name="context">Контекст для описания формата.</param>
		/// <param name="culture">Культура для описания формата.</param>
		/// <param name="value">Значение, которое необходимо преобразовать.</param>
		/// <returns>Сконвертированное значение.</returns>
		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			if (value.GetType() != typeof(string)) {
				return base.ConvertFrom(context, culture, value);
			}
			var strValue = (string)value;
			// Text without a leading @ is a literal value. Text with it is a resource link
			// "@manager,item", optionally followed by "~"-separated format arguments.
			if (!strValue.StartsWith("@", System.StringComparison.Ordinal)) {
				return new LocalizableString(strValue);
			}
			string[] parameters = null;
			object[] formatedResources = null;
			// Everything after the first ~ is split into arguments. Example: "@Mgr,Item~5~x" gives
			// the arguments "5" and "x" and leaves the link "@Mgr,Item".
			var salt = strValue.IndexOf("~", System.StringComparison.Ordinal);
			if (salt != -1) {
				parameters = strValue.Substring(salt + 1).Split('~');
				strValue = strValue.Substring(0, salt);
			}
			// The link must contain a comma because index 1 is read below; TrimStart removes every
			// leading @ from the manager name.
			string[] resourceLink = strValue.Split(',');
			if (parameters != null) {
				formatedResources = parameters.Cast<object>().ToArray();
				var resourceStringValue = new LocalizableString(resourceLink[0].TrimStart('@'), resourceLink[1]);
				// With arguments the result is the formatted text for the current culture, a plain
				// string rather than a LocalizableString, so the resource link is not kept.
				return string.Format((string)resourceStringValue, formatedResources);
			}
			return new LocalizableString(resourceLink[0].TrimStart('@'), resourceLink[1]);
		}

		/// <summary>
		/// Конвертирует объект LocalizableString в строку или в описатель экземпляра.
		/// </summary>
		/// <param name="context">Контекст для описания формата.</param>
		/// <param name="culture">Культура для описания формата.</param>
		/// <param name="value">Значение, которое необходимо преобразовать.</param>
		/// <param name="destinationType">Тип, в который преобразуется значение.</param>
		/// <returns>Когда возможна конвертация, значение конвертируется в строку или дескриптор экземпляра,
		/// иначе возвращается объект, который передается в метод.</returns>
		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
			if (destinationType == null) {
				throw new ArgumentNullException("destinationType");
			}
			var localizableString = value == null ? null : (LocalizableString)value;
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) {
				System.Reflection.ConstructorInfo constructor;
				// A null value is described by the parameterless constructor.
				if (localizableString == null) {
					constructor = typeof(LocalizableString).GetConstructor(Type.EmptyTypes);
					return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constructor,
						null);
				}
				// With both names the instance is described by its resource link; otherwise it is
				// described by its current-culture value only, so values stored for other cultures
				// are left out.
				bool hasSourceInfo = !string.IsNullOrEmpty(localizableString.ResourceManagerName) &&
					!string.IsNullOrEmpty(localizableString.ResourceItemName);
				var parameters = hasSourceInfo
					? new Type[] { typeof(string), typeof(string) }
					: new Type[] { typeof(string) };
				constructor = typeof(LocalizableString).GetConstructor(parameters);
				if (constructor != null) {
					var arguments = new System.Collections.ObjectModel.Collection<object>();
					if (hasSourceInfo) {
						arguments.Add(localizableString.ResourceManagerName);
						arguments.Add(localizableString.ResourceItemName);
					} else {
						arguments.Add(localizableString.Value);
					}
					return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constructor, arguments);
				}
			}
			if (destinationType == typeof(string)) {
				// Null, valueless and empty instances all become the empty string.
				if (LocalizableString.IsNullOrEmpty(localizableString)) {
					return string.Empty;
				}
				return localizableString.Value;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// Holds the resource link that all localizable types share: optional storage, manager name and
	/// item name, plus the manager resolved from them.
	/// </summary>
	public abstract class LocalizableValue : ICloneable
	{
		private IResourceStorage _storage;
		/// <summary>
		/// Holds the resolved manager; the Storage and name property setters clear it.
		/// </summary>
		private IResourceManager _resourceManager;

		private string _resourceManagerName;
		private string _resourceItemName;

		protected LocalizableValue() { }
		protected LocalizableValue(string resourceManagerName, string resourceItemName) {
			_resourceManagerName = resourceManagerName;
			_resourceItemName = resourceItemName;
		}

		protected LocalizableValue(IResourceStorage storage, string resourceManagerName, string resourceItemName) {
			_storage = storage;
			_resourceManagerName = resourceManagerName;
			_resourceItemName = resourceItemName;
		}
		/// <summary>
		/// Copies the link but not the resolved manager, which the copy resolves again on first
		/// use.
		/// </summary>
		protected LocalizableValue(LocalizableValue source) {
			_storage = source.Storage;
			_resourceManagerName = source.ResourceManagerName;
			_resourceItemName = source.ResourceItemName;
		}
		public IResourceStorage Storage {
			get {
				return _storage;
			}
			set {
				_storage = value;
				_resourceManager = null;
				ResetCultureValues();
			}
		}
		public IResourceManager ResourceManager {
			get {
				// A cached manager is reused only while its BaseName still equals the manager
				// name, so a name changed through SetResourceInfo also leads to a new resolution.
				if (_resourceManager != null && _resourceManager.BaseName == ResourceManagerName) {
					return _resourceManager;
				}
				
				// Without both names there is nothing to look up, and null is returned without
				// touching the cached manager.
				if (string.IsNullOrEmpty(ResourceManagerName) || string.IsNullOrEmpty(ResourceItemName)) {
					return null;
				}

				// Storage, when set, supplies the manager; otherwise the global resolver does. A
				// null result is stored as null and resolved again on the next read.
				_resourceManager = Storage == null ? GeneralResourceStorage.ResourceManagerResolver(ResourceManagerName) : Storage.GetManager(ResourceManagerName);

				return _resourceManager;
			}
		}
		public string ResourceManagerName {
			get {
				return _resourceManagerName;
			}
			set {
				_resourceManagerName = value;
				_resourceManager = null;
				ResetCultureValues();
			}
		}

		public string ResourceItemName {
			get {
				return _resourceItemName;
			}
			set {
				_resourceItemName = value;
				_resourceManager = null;
				ResetCultureValues();
			}
		}

		protected abstract void ResetCultureValues();
		public abstract bool HasCultureValue(System.Globalization.CultureInfo culture);

		public abstract void LoadCultureValues();

		internal virtual void LoadCultureValues(System.Collections.Generic.IEnumerable<System.Globalization.CultureInfo> culturesInfo) { }

		/// <summary>
		/// Unlike the name setters, this leaves the cached manager in place and relies on the
		/// BaseName check in ResourceManager. With resetValue false, culture values loaded for the
		/// old link stay cached.
		/// </summary>
		public void SetResourceInfo(string resourceManagerName, string resourceItemName,
			bool resetValue = true) {
			_resourceManagerName = resourceManagerName;
			_resourceItemName = resourceItemName;
			if (resetValue) {
				ResetCultureValues();
			}
		}

		public void SetResourceInfo(IResourceStorage storage, string resourceManagerName,
			string resourceItemName, bool resetValue = true) {
			_storage = storage;
			_resourceManagerName = resourceManagerName;
			_resourceItemName = resourceItemName;
			if (resetValue) {
				ResetCultureValues();
			}
		}

		public abstract object Clone();
	}
	
	public abstract class LocalizableValue<T> : LocalizableValue where T: class
	{
		/// <summary>
		/// Keyed by CultureInfo and locked on itself for every access. A key holding null marks a
		/// cleared culture and blocks loading from resources for it until the cache is reset.
		/// </summary>
		private readonly System.Collections.Generic.IDictionary<System.Globalization.CultureInfo, T> _cultureValues
			= new System.Collections.Generic.Dictionary<System.Globalization.CultureInfo, T>();

		protected LocalizableValue() { }
		protected LocalizableValue(T value) {
			Value = value;
		}
		protected LocalizableValue(string resourceManagerName, string resourceItemName)
			: base(resourceManagerName, resourceItemName) {
		}

		protected LocalizableValue(IResourceStorage storage, string resourceManagerName, string resourceItemName)
				: base(storage, resourceManagerName, resourceItemName) { }

		/// <summary>
		/// Takes a snapshot through CultureValues, so source and copy hold separate dictionaries.
		/// </summary>
		protected LocalizableValue(LocalizableValue<T> source) : base(source) {
			_cultureValues = source.CultureValues;
		}

		protected abstract T GetFromResourceManager(System.Globalization.CultureInfo culture, string itemName);
		protected abstract T GetFromResourceManagerWithCultureFallback(System.Globalization.CultureInfo culture, string itemName);

		public virtual T Value {
			get {
				// Reads with culture fallback, and such results are not cached, so each read of a
				// resource-backed value repeats the manager call until a value is stored for the
				// culture.
				return GetCultureValueWithFallback(System.Globalization.CultureInfo.CurrentCulture, false);
			}
			set {
				// Stores under the current culture; SetCultureValue ignores null, so assigning
				// null does not clear a value.
				SetCultureValue(System.Globalization.CultureInfo.CurrentCulture, value);
			}
		}
		public bool HasValue {
			get {
				return HasAnyValue();
			}
		}
		public System.Collections.Generic.IDictionary<System.Globalization.CultureInfo, T> CultureValues {
			get {
				lock (_cultureValues) {
					// Returns a copy taken under the lock, so callers can enumerate or change it
					// without affecting the cache or racing other threads.
					var valValues = new System.Collections.Generic.Dictionary<System.Globalization.CultureInfo, T>(_cultureValues);
					return valValues;
				}
			}
		}

		/// <summary>
		/// Order: a cached entry first, including null entries left by ClearCultureValue; then null
		/// if the link is incomplete; then a missing manager either throws or gives null; only
		/// after that is the resource manager asked. Example: a culture cleared with
		/// ClearCultureValue returns null here even when the resource still holds text.
		/// </summary>
		private T GetCultureValue(System.Globalization.CultureInfo culture, bool throwIfNoManager, bool useCultureFallback) {
			T value;
			lock (_cultureValues) {
				if (_cultureValues.TryGetValue(culture, out value)) {
					return value;
				}
			}
			if (StringUtilities.IsNullOrEmpty(ResourceManagerName) || StringUtilities.IsNullOrEmpty(ResourceItemName)) {
				return value;
			}
			if (ResourceManager == null) {
				if (throwIfNoManager) {
					throw new ItemNotFoundException(ResourceManagerName);
				}
				return value;
			}
			// The manager call runs outside the lock, so two threads may load the same culture at
			// once, and the later store wins.
			value = useCultureFallback
				? GetFromResourceManagerWithCultureFallback(culture, ResourceItemName)
				: GetFromResourceManager(culture, ResourceItemName);
			// Only exact-culture results are cached; a fallback value is returned but not stored
			// under the requested culture.
			if (!useCultureFallback && value != null) {
				SetCultureValue(culture, value);
			}
			return value;
		}

		protected override void ResetCultureValues() {
			lock (_cultureValues) {
				_cultureValues.Clear();
			}
		}

		protected virtual bool HasAnyValue() {
			// Goes through the virtual Value, so it reads the current culture with fallback and
			// may query the resource manager.
			return Value != null;
		}

		/// <summary>
		/// Preloads each listed culture without fallback: found values are cached, missing ones
		/// leave no entry, and a missing manager is ignored.
		/// </summary>
		internal override void LoadCultureValues(System.Collections.Generic.IEnumerable<System.Globalization.CultureInfo> culturesInfo) {
			foreach (var cultureInfo in culturesInfo) {
				GetCultureValue(cultureInfo, false);
			}
		}

		public void ClearCultureValues() {
			lock (_cultureValues) {
				// Iterates a snapshot of the keys, so writing to the dictionary does not break the
				// enumeration, and the nested lock in ClearCultureValue is reentrant on the same
				// thread. Entries are set to null rather than removed.
				CollectionUtilities.ForEach(CultureValues.Keys, ClearCultureValue);
			}
		}

		internal void ClearForeignCultureValues() {
			lock(_cultureValues) {
				// Works like ClearCultureValues but keeps the entry for
				// CultureInfo.CurrentCulture.
				CollectionUtilities.ForEach(CultureValues.Keys.Where(key => !key.Equals(System.Globalization.CultureInfo.CurrentCulture)), ClearCultureValue);
			}
		}

		public override void LoadCultureValues() {
			LoadCultureValues(GeneralResourceStorage.Cultures);
		}

		public override bool HasCultureValue(System.Globalization.CultureInfo culture) {
			// Uses the lookup without fallback, so a found value is cached as a side effect.
			return GetCultureValue(culture, false) != null;
		}

		public virtual void SetCultureValue(System.Globalization.CultureInfo culture, T value) {
			// Null is dropped instead of stored; ClearCultureValue is the way to blank a culture.
			if (value == null) {
				return;
			}
			lock (_cultureValues) {
				_cultureValues[culture] = value;
			}
		}

		public T GetCultureValue(System.Globalization.CultureInfo culture, bool throwIfNoManager) {
			return GetCultureValue(culture, throwIfNoManager, false);
		}

		public T GetCultureValueWithFallback(System.Globalization.CultureInfo culture, bool throwIfNoManager) {
			return GetCultureValue(culture, throwIfNoManager, true);
		}

		public void ClearCultureValue(System.Globalization.CultureInfo culture) {
			lock (_cultureValues) {
				// Stores null instead of removing the key, so later lookups return null from the
				// cache rather than reading the resource again. ResetCultureValues, called when
				// the link changes, removes such entries.
				_cultureValues[culture] = null;
			}
		}
	}
}
