namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#region Class: ProcessSchemaDesignDataReader

	/// <summary>
	/// Reads the metadata that the designers send back: schema meta data as the schema managers write it, or meta
	/// item meta data in readable form (property names in place of meta property names, as
	/// <see cref="MetaUtilities.GetReadableMetaItemMetaData"/> writes it). While a meta item reads itself
	/// (<see cref="MetaItem.ReadMetaData"/>), the names are turned back into the meta property names of the item's
	/// class, which the designer class descriptors give.
	/// </summary>
	public class ProcessSchemaDesignDataReader : ProcessJsonDataReader
	{

		#region Fields: Private

		private readonly DesignModeClassResolver _resolver;
		private readonly Stack<Dictionary<string, string>> _metaNameMaps = new Stack<Dictionary<string, string>>();
		private readonly Dictionary<Type, Dictionary<string, string>> _metaNameMapsByType =
			new Dictionary<Type, Dictionary<string, string>>();
		private bool _isStarted;

		#endregion

		#region Constructors: Public

		public ProcessSchemaDesignDataReader(string metaData, DesignModeClassResolver resolver) : base(metaData) {
			ValidateUtilities.CheckArgumentNull(resolver, "resolver");
			_resolver = resolver;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The meta property name of the current readable name for the item being read; a name that is no property
		/// name of the item's class stays as the base reader gives it.
		/// </summary>
		public override string CurrentName {
			get {
				string name = base.CurrentName;
				if (string.IsNullOrEmpty(name) || _metaNameMaps.Count == 0) {
					return name;
				}
				return _metaNameMaps.Peek().TryGetValue(name, out string metaName) ? metaName : name;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// The first read also steps over the wrapper of schema meta data ({"MetaData": {"Schema": {"ManagerName":
		/// ..., ...}}}, as the schema managers write it), so that the schema's own properties follow.
		/// </summary>
		public override string Read() {
			string name = base.Read();
			if (_isStarted) {
				return name;
			}
			_isStarted = true;
			if (base.CurrentName == "MetaData") {
				ReadInto();
				if (base.CurrentName == "Schema") {
					ReadInto();
				}
				if (base.CurrentName == "ManagerName") {
					base.Read();
				}
			}
			return CurrentName;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Inverts the map of meta property names to readable names of the class (the first meta name of a readable
		/// name wins, as in the forward map).
		/// </summary>
		private Dictionary<string, string> GetMetaNameMap(Type itemType) {
			if (_metaNameMapsByType.TryGetValue(itemType, out Dictionary<string, string> metaNames)) {
				return metaNames;
			}
			DesignModeClassDescriptor descriptor = _resolver.ResolveClass(itemType, DesignModeItemKind.All,
				DesignModeUsageType.Available);
			var readableNameMap = new Dictionary<string, DesignModePropertyMapItem>();
			descriptor.GetMetaPropertyNameMap(_resolver, readableNameMap);
			metaNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (DesignModePropertyMapItem item in readableNameMap.Values) {
				// "UId" is never mapped: meta items write their identifier under that literal name (see MetaItem).
				if (!string.IsNullOrEmpty(item.Name) && item.Name != "UId" && !metaNames.ContainsKey(item.Name)) {
					metaNames.Add(item.Name, item.MetaName);
				}
			}
			_metaNameMapsByType[itemType] = metaNames;
			return metaNames;
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// The item starts reading itself: its names are mapped by its class until <see cref="EndItem"/>.
		/// </summary>
		internal void BeginItem(MetaItem item) {
			_metaNameMaps.Push(GetMetaNameMap(item.GetType()));
		}

		internal void EndItem() {
			if (_metaNameMaps.Count > 0) {
				_metaNameMaps.Pop();
			}
		}

		#endregion

	}

	#endregion

}
