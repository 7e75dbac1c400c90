/*
 * Holds schema designer settings that are saved to and restored from a user profile. Structure
 * caption mode and default save action are written under short keys and read back by walking a
 * reader until the current name is empty. The design-mode attributes describe the same two
 * settings with the same keys and defaults. The caption is built lazily from resource names that
 * derived constructors may replace before it is first read.
 */
namespace Norlelia.UI.WebControls.Controls
{

	#region Using Directives

	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using Norlelia.Common;
	using Norlelia.Core.Profiles;
	using Norlelia.Core;

	#endregion

	/// <summary>
	/// Базовый класс для настроек конструкторов схем.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.WebApp.BaseDesigner")]
	[DesignModeGroup(Name = "General", CaptionResourceItem = "Settings.Groups.General.Caption",
			UsageType = DesignModeUsageType.Analyze)]
	[DesignModeGroup(Name = "SavingAction", CaptionResourceItem = "Settings.Groups.SavingAction.Caption",
		Position = 2)]
	[DesignModeProperty(Name = "DefaultSaveAction", Group = "SavingAction",
		CaptionResourceItem = "Settings.DefaultSaveAction.Caption", Position = 1,
		DefValue = DesigneModeManagerSaveAction.Save, MetaPropertyName = DefaultSaveActionPropertyName)]
	[DesignModeGroup(Name = "Appearance", CaptionResourceItem = "Settings.Groups.Appearance.Caption",
		Position = 1)]
	[DesignModeProperty(Name = "StructureCaptionMode", MetaPropertyName = StructureCaptionModePropertyName,
		CaptionResourceItem = "Settings.StructureCaptionMode.Caption", Position = 1,
		DefValue = DesigneModeManagerStructureCaptionMode.Name, Group = "Appearance")]
	public abstract class BaseDesignerSettings : IProfileSerializable {

		#region Constants: Private

		/// <summary>
		/// These keys are used both by the DesignModeProperty attributes and by profile reading and
		/// writing, so changing one leaves values stored under the old key unread.
		/// </summary>
		private const string StructureCaptionModePropertyName = "V2";
		private const string DefaultSaveActionPropertyName = "V3";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Cache for Caption, created on first access and kept afterwards.
		/// </summary>
		private LocalizableString _caption;
		
		#endregion

		#region Fields: Protected

		/// <summary>
		/// Имя менеджера ресурса схемы.
		/// </summary>
		[SuppressMessage(
			"Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string CaptionResourceManagerName = "Norlelia.WebApp.BaseDesigner";

		/// <summary>
		/// Имя ресурса заголовка схемы.
		/// </summary>
		[SuppressMessage(
			"Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string CaptionResourceItemName = "Settings.Title";

		#endregion

		#region Properties: Public

		/// <summary>
		/// Уникальный идентификатор схемы.
		/// </summary>
		public abstract Guid UId { get; }

		/// <summary>
		/// Способ отображения структуры схемы.
		/// </summary>
		[DefaultValue(DesigneModeManagerStructureCaptionMode.Name)]
		public DesigneModeManagerStructureCaptionMode StructureCaptionMode { get; set; }
		
		/// <summary>
		/// Заголовок схемы.
		/// </summary>
		public LocalizableString Caption {
			get {
				// The resource names are captured on the first read, so changing
				// CaptionResourceManagerName or CaptionResourceItemName afterwards does not affect
				// the cached caption; derived constructors run after these field initializers, so
				// names they assign there do take effect.
				return _caption ?? (_caption = new LocalizableString(CaptionResourceManagerName,
					CaptionResourceItemName));
			}
		}

		/// <summary>
		/// Действие сохранения, используемоев схемах по умолчанию.
		/// </summary>
		public DesigneModeManagerSaveAction DefaultSaveAction {
			get;
			set;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Определяет в настройку значение, полученное из профиля.
		/// </summary>
		/// <param name="reader">Считыватель данных.</param>
		protected virtual void ApplyProfileValue(DataReader reader) {
			// Names that match neither key are ignored, so a subclass can override this, handle
			// its own keys and call the base for the rest.
			switch (reader.CurrentName) {
				case StructureCaptionModePropertyName:
					StructureCaptionMode = reader.GetEnumValue<DesigneModeManagerStructureCaptionMode>();
					break;
				case DefaultSaveActionPropertyName:
					DefaultSaveAction = reader.GetEnumValue<DesigneModeManagerSaveAction>();
					break;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Записывает данные в профиль.
		/// </summary>
		/// <param name="writer">Писатель данных.</param>
		public virtual void WriteProfileData(DataWriter writer) {
			// The third argument of each call matches the DefValue declared for that setting in
			// the class attributes, Name here and Save below.
			writer.WriteValue(StructureCaptionModePropertyName, StructureCaptionMode,
				DesigneModeManagerStructureCaptionMode.Name);
			writer.WriteValue(DefaultSaveActionPropertyName, DefaultSaveAction,
				DesigneModeManagerSaveAction.Save);
		}

		/// <summary>
		/// Считывает данные из профиля.
		/// </summary>
		/// <param name="reader">Считыватель данных.</param>
		public virtual void ReadProfileData(DataReader reader) {
			// The reader is expected to be positioned on the first value; each value is applied
			// and then the reader advances, and a null or empty name ends the loop.
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				ApplyProfileValue(reader);
				reader.Read();
			}
		}

		#endregion

	}
}
