namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives
	
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	#endregion
	
	#region Class: LookupEditEventArgs
	
	/// <summary>
	/// Вспомогательный класс для настройки отображения и фильтрации данных 
	/// справочника относительно контекста, переданного в event-аргументе
	/// </summary>
	public class LookupEditEventArgs : EventArgs
	{
		
		#region Fields: Private
		
		/// <summary>
		/// One instance is shared through Empty. Its Filters and ParametersValue are mutable, so
		/// anything added to them is seen by every caller that uses Empty.
		/// </summary>
		private static readonly LookupEditEventArgs _empty;
		/// <summary>
		/// Each dictionary in the collection is one filter, mapping column names to filter values.
		/// </summary>
		private readonly Collection<Dictionary<string, object>> _filters = new Collection<Dictionary<string, object>>();
		private readonly Dictionary<string, object> _parametersValue = new Dictionary<string, object>();
		
		#endregion
		
		#region Constructors: Private
		
		static LookupEditEventArgs()
		{
			_empty = new LookupEditEventArgs();
		}
		
		#endregion
		
		#region Properties: Public
		
		public static LookupEditEventArgs Empty {
			get {
				return _empty;
			}
		}
		
		/// <summary>
		/// Набор пар "Имя столбца" => "Значение фильтра" для наложения фильтра на
		/// выборку
		/// </summary>
		public Collection<Dictionary<string, object>> Filters
		{
			get
			{
				return _filters;
			}
		}

		/// <summary>
		/// Параметры для использования в PrepareLookupFilter
		/// </summary>
		public Dictionary<string, object> ParametersValue
		{
			get
			{
				return _parametersValue;
			}
		}
		
		/// <summary>
		/// Приоритетный признак: не использовать иерархию
		/// </summary>
		/// <value>
		/// <c>true</c> - store запускается без использования параметра иерархии независимо от 
		/// конфигурации справочника (его поддержки), <c>false</c> - будет работать конфигурация 
		/// справочника.
		/// </value>
		public bool NotUseHierarchy { get; set; }
		
		#endregion
		
		#region Methods: Public
		
		public LookupEditEventArgs()
		{
		}
		
		#endregion

	}
	
	#endregion
}
