namespace Norlelia.UI.WebControls {
	using System;
	using Norlelia.Core;
	using System.Collections.ObjectModel;
	using Norlelia.Core.DB;
	using Norlelia.Core.Factories;

	#region Class: SchemaClientMethod

	/// <summary>
	/// Представляет метаописание клиентского метода.
	/// </summary>
	public class SchemaClientMethod: MetaItem {
		#region Fields: Private

		/// <summary>
		/// The argument list is created only when first read, so copying can skip a source that
		/// never had arguments.
		/// </summary>
		private Collection<string> _arguments;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		public SchemaClientMethod(){
		}

		/// <summary>
		/// ctor
		/// </summary>
		public SchemaClientMethod(SchemaClientMethod source) : base(source) {
			// The copy constructor copies the flags and the body and builds a new argument list,
			// so changes to the copy's arguments do not reach the source.
			IsInherited = source.IsInherited;
			IsOverride = source.IsOverride;
			IsCustom = source.IsCustom;
			Body = source.Body;
			// The field is read instead of the property so that copying does not create an empty
			// list on the source.
			if (source._arguments != null) {
				foreach (string argument in source._arguments) {
					Arguments.Add(argument);
				}
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Признак того, что метод определен на базовой схеме.
		/// </summary>
		public bool IsInherited {
			get;
			set;
		}

		/// <summary>
		/// Коллекция параметров метода.
		/// </summary>
		public Collection<string> Arguments {
			// Reading the property never returns null; the first read creates and keeps an empty
			// list.
			get { return _arguments ?? (_arguments = new Collection<string>()); }
		}

		/// <summary>
		/// Признак того, что метод переопределяет метод базовой схемы.
		/// </summary>
		public bool IsOverride {
			get;
			set;
		}

		/// <summary>
		/// Признак того, что метод был изменен пользователем.
		/// </summary>
		public bool IsCustom {
			get;
			set;
		}

		/// <summary>
		/// Тело метода.
		/// </summary>
		public string Body {
			get;
			set;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// <inheritdoc cref="ICloneable.Clone" />
		/// </summary>
		public override object Clone() {
			// Cloning goes through the copy constructor, so the clone gets its own argument list.
			return new SchemaClientMethod(this);
		}

		#endregion
	}
	#endregion

}
