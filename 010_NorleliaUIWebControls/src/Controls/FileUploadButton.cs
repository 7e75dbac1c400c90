namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web;
	using System.Web.UI;
	using System.ComponentModel;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;

	/// <span class="langru">Компонент-кнопка для выбора файла</span>
	[DefaultProperty("Caption")]
	[InstanceOf(ClassName = "Norlelia.FileUploadButton")]
	[DesignModeClass(UsageType = DesignModeUsageType.Object, DefNamePrefix = "FileUploadButton")]
	[DesignModeProperty(Group = "Behaviour", Position = 13, Name = "IsMultiSelect",
		UsageType = DesignModeUsageType.Both, DefValue = false, MetaPropertyName = "HT2")]
	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.Server, MetaPropertyName = "HT1")]
	[DefaultEvent("Click")]
	public class FileUploadButton : ButtonBase
	{

		#region Constants

		/// <summary>
		/// Key under which AjaxEvents is persisted in page metadata; must match the
		/// MetaPropertyName in the class attribute, or saved designs stop loading this property.
		/// </summary>
		private const string AjaxEventsPropertyName = "HT1";
		/// <summary>
		/// Key for IsMultiSelect in both ViewState and metadata; must match the MetaPropertyName
		/// "HT2" in the DesignModeProperty attribute.
		/// </summary>
		private const string IsMultiSelectPropertyName = "HT2";

		#endregion

		#region Fields

		/// <summary>
		/// Shared by all instances and returned as is by CaptionDependences, so a change to it
		/// affects every button.
		/// </summary>
		private static readonly Collection<string> _captionDependences = new Collection<string>(
			new[] { "Name", "Caption" });
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected bool _defaultIsMultiSelect = false;
		/// <summary>
		/// Cached on first read for the rest of the request; null means not computed yet, an empty
		/// array means no files.
		/// </summary>
		private HttpPostedFile[] _postedFiles;
		private string[] _fileNames;
		private FileUploadButtonAjaxEvents _ajaxEvents;

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Creates new instance of the <see cref="FileUploadButton"/> class as a clone of <paramref name="source"/>.
		/// </summary>
		/// <param name="source">Source of clonning.</param>
		protected FileUploadButton(FileUploadButton source)
			: base(source)
		{
			// The events are copied only if the source ever created them, so a clone does not
			// materialize an empty events object.
			if (source._ajaxEvents != null) {
				AjaxEvents = new FileUploadButtonAjaxEvents(source._ajaxEvents);
			}
			// Only a non-default value is written, which keeps ViewState free of an entry that
			// would equal the fallback anyway.
			if (source.IsMultiSelect != _defaultIsMultiSelect) {
				IsMultiSelect = source.IsMultiSelect;
			}
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Creates new instance of the <see cref="FileUploadButton"/> class.
		/// </summary>
		public FileUploadButton()
		{
		}

		#endregion

		#region Properties: Public

		public override string XTypeName
		{
			get {
				return "fileuploadbutton";
			}
		}

		/// <span class="langru">
		/// Cписок имен свойств, значения которых, если любое из них изменится, нужно также
		/// отправить на клиент, поскольку они влияют на отображение компонента.
		/// </span>
		/// <span class="langen">
		/// List of property names whose values, if any of them changes, must also be sent
		/// to the client, since they affect how the component is displayed.
		/// </span>
		public override Collection<string> CaptionDependences
		{
			get { return _captionDependences; }
		}

		/// <span class="langru">
		/// Вычисляет, собирается ли этот экземпляр FileUploadButton получать множество файлов,
		/// или только один.
		/// </span>
		/// <span class="langen">
		/// Gets the value that indicates whether this instance is multi-select
		/// </span>
		public bool IsMultiSelect
		{
			get {
				// With no ViewState entry, this falls back to the protected default, false unless
				// a subclass changes it.
				return (bool)(ViewState[IsMultiSelectPropertyName] ?? _defaultIsMultiSelect);
			}
			set {
				ViewState[IsMultiSelectPropertyName] = value;
			}
		}

		/// <summary>
		/// Gets the collection of files uploaded by the browser during the last post.
		/// </summary>
		public HttpPostedFile[] PostedFiles
		{
			get {
				if (_postedFiles != null) {
					return _postedFiles;
				}
				// Outside a postback, or with no request, nothing can have been uploaded; the
				// empty result is cached too.
				if (Page == null || !Page.IsPostBack || Context == null || Context.Request == null) {
					_postedFiles = new HttpPostedFile[] {};
					return _postedFiles;
				}
				List<HttpPostedFile> files = new List<HttpPostedFile>();
				// Matches only inputs posted under this control's client id plus "-file", so files
				// from other upload inputs on the page are ignored. With multi-select, several
				// entries share the key, and each one is kept.
				string clientId = ClientID + "-file";
				HttpFileCollection files1 = Context.Request.Files;
				for (int i = 0; i < files1.Count; ++i) {
					if (files1.GetKey(i) != clientId) {
						continue;
					}
					HttpPostedFile file = files1[i];
					// The browser posts an entry with an empty file name when nothing was picked,
					// so such entries are skipped.
					if (string.IsNullOrEmpty(file.FileName)) {
						continue;
					}
					files.Add(files1[i]);
				}
				_postedFiles = files.ToArray();
				return _postedFiles;
			}
		}

		/// <summary>
		/// Gets the collection of file names uploaded by the browser during the last post.
		/// </summary>
		public string[] FileNames
		{
			get {
				if (_fileNames != null) {
					return _fileNames;
				}
				// Goes through PostedFiles, so the names keep the same order and count as the
				// files.
				if (!HasFiles) {
					return _fileNames = new string[] {};
				}
				List<string> fileNames = new List<string>();
				foreach (HttpPostedFile file in PostedFiles) {
					fileNames.Add(file.FileName);
				}
				_fileNames = fileNames.ToArray();
				return _fileNames;
			}
		}

		/// <span class="langru">
		/// Определяет, была ли выбрана кнопка "Выбрать файл". Если нет, то FileCount = 0.
		/// </span>
		/// <span class="langen">
		/// Returns false if a user hasn't clicked the "Browse..." button.
		/// </span>
		public bool HasFiles
		{
			get {
				// Reading this triggers and caches the request scan in PostedFiles.
				return PostedFiles.Length > 0;
			}
		}

		#endregion

		#region Properties: Public, Design time, Serverside

		/// <span class="langru">
		/// Определяет что выполняется при возникновении события компонента компоненте.
		/// </span>
		/// <span class="langen">
		/// Defines what to do when specific component event happens.
		/// </span>
		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
		[SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly",
			Justification = "Соответствует спецификации: Методика разработки разметки страниц")]
		[ViewStateMember]
		public FileUploadButtonAjaxEvents AjaxEvents
		{
			get {
				// Created lazily. If ViewState tracking has already begun, the new object starts
				// tracking too, so later changes are saved.
				if (_ajaxEvents == null) {
					_ajaxEvents = new FileUploadButtonAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			private set {
				// Rebinds the parent and owners of an assigned instance, so it behaves like one
				// created by the getter.
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Обрабатывает значения метаданных
		/// </summary>
		/// 
		/// <param name="reader">Объект, представляющий читатель данных, возвращаемых источником данных.</param>
		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				// The nested object has to be entered and left around ReadMetaData so the reader
				// stays positioned for the next property.
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case IsMultiSelectPropertyName:
					IsMultiSelect = reader.GetBoolValue();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Выполняет окончательное применение метаданных
		/// </summary>
		protected override void CompleteApplyingMetaDataValues()
		{
		    base.CompleteApplyingMetaDataValues();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates new instance of the <see cref="FileUploadButton"/> class 
		/// as a clone of this instance.
		/// </summary>
		/// <returns>Created clone.</returns>
		public override object Clone()
		{
			return new FileUploadButton(this);
		}

		/// <summary>
		/// Записывает исходную конфигурацию компонента
		/// в указанный объект
		/// <see cref="ClientConfigWriter"/>.
		/// </summary>
		/// <param name="writer">Объект записи исходной конфигурации компонента.</param>
		/// <param name="owner">Объект, формирующий часть конфигурации</param>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("isMultiSelect", IsMultiSelect, _defaultIsMultiSelect);
		}

		/// <summary>
		/// Добавляет информацию к объекту <see cref="DataWriter" /> о компоненте, которая будет записана в хранилище (например, в вид).
		/// </summary>
		/// <param name="writer">Объект для записи информации.</param>
		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			writer.WriteValue(IsMultiSelectPropertyName, IsMultiSelect, _defaultIsMultiSelect);
			// The getter always creates an instance, so this check never skips, and an events
			// object is always written.
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion

	}

}
