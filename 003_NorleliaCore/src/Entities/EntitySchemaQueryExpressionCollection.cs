using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Norlelia.Common;
using Norlelia.Core.DB;
using DataReader = Norlelia.Common.DataReader;
using DataWriter = Norlelia.Common.DataWriter;
namespace Norlelia.Core.Entities {

	#region Class: EntitySchemaQueryExpressionCollection

	/// <summary>
	/// Represents the collection of the query expressions.
	/// </summary>
	public class EntitySchemaQueryExpressionCollection : FactoryMetaItemCollection<EntitySchemaQueryExpression>,
			ICloneable {
		
		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryExpressionCollection"/> class. 
		/// </summary>
		/// <param name="parentQuery">Parent query</param>
		public EntitySchemaQueryExpressionCollection(EntitySchemaQuery parentQuery) {
			_parentQuery = parentQuery;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryExpressionCollection"/> class based on another 
		/// instance of the  <see cref="EntitySchemaQueryExpressionCollection"/> class. 
		/// </summary>
		/// <param name="source">Source</param>
		public EntitySchemaQueryExpressionCollection(EntitySchemaQueryExpressionCollection source) {
			// Each expression is copied, but the parent query is shared. InsertItem then sets each
			// copy's ParentQuery to that shared query.
			_parentQuery = source.ParentQuery;
			foreach (EntitySchemaQueryExpression item in source) {
				Add(new EntitySchemaQueryExpression(item));
			}
		}

		#endregion
		#region Properties: Public
		
		private EntitySchemaQuery _parentQuery;
		/// <summary>
		/// Parent query.
		/// </summary>
		public EntitySchemaQuery ParentQuery {
			get {
				return _parentQuery;
			}
			set {
				_parentQuery = value;
			}
		}
		
		#endregion
		#region Events: Public
		
		/// <summary>
		/// Occurs when the item is added to the collection.
		/// </summary>
		public event EventHandler<EntitySchemaQueryExpressionCollectionBeforeEventArgs> QueryExpressionInserting;
		
		private bool _isInQueryExpressionInserting;
		/// <summary>
		/// Indicates that item is inserting.
		/// </summary>
		public bool IsInQueryExpressionInserting {
			get {
				return _isInQueryExpressionInserting;
			}
		}
		
		/// <summary>
		/// Raises event <see cref="QueryExpressionInserting"/> when the item is added to the collection.
		/// </summary>
		/// <param name="e">Instance of the arguments.</param>
		protected virtual void OnQueryExpressionInserting(EntitySchemaQueryExpressionCollectionBeforeEventArgs e) {
			// A handler that causes this same event on this collection again does not get a nested
			// notification. The flag suppresses the inner raise until the outer handler returns.
			// The finally block clears the flag even if a handler throws.
			if ((this.QueryExpressionInserting == null) || this._isInQueryExpressionInserting) {
				return;
			}
			this._isInQueryExpressionInserting = true;
			try {
				this.QueryExpressionInserting(this, e);
			}
			finally {
				this._isInQueryExpressionInserting = false;
			}
		}
		
		/// <summary>
		/// Occurs when the item is inserted to the collection.
		/// </summary>
		public event EventHandler<EntitySchemaQueryExpressionCollectionEventArgs> QueryExpressionInserted;
		
		private bool _isInQueryExpressionInserted;
		/// <summary>
		/// Indicates that item is inserted.
		/// </summary>
		public bool IsInQueryExpressionInserted {
			get {
				return _isInQueryExpressionInserted;
			}
		}
		
		/// <summary>
		/// Raises event <see cref="QueryExpressionInserted"/> after the item is inserted to the collection.
		/// </summary>
		/// <param name="e">Instance of the arguments.</param>
		protected virtual void OnQueryExpressionInserted(EntitySchemaQueryExpressionCollectionEventArgs e) {
			if ((this.QueryExpressionInserted == null) || this._isInQueryExpressionInserted) {
				return;
			}
			this._isInQueryExpressionInserted = true;
			try {
				this.QueryExpressionInserted(this, e);
			}
			finally {
				this._isInQueryExpressionInserted = false;
			}
		}
		
		/// <summary>
		/// Occurs when the item in the collection changes.
		/// </summary>
		public event EventHandler<EntitySchemaQueryExpressionCollectionBeforeItemChangedEventArgs> QueryExpressionChanging;
		
		private bool _isInQueryExpressionChanging;
		
		/// <summary>
		/// Indicates that item is changing.
		/// </summary>
		public bool IsInQueryExpressionChanging {
			get {
				return _isInQueryExpressionChanging;
			}
		}
		
		/// <summary>
		/// Raises event <see cref="QueryExpressionChanging"/> when the item in the collection changes.
		/// </summary>
		/// <param name="e">Instance of the arguments.</param>
		protected virtual void OnQueryExpressionChanging(EntitySchemaQueryExpressionCollectionBeforeItemChangedEventArgs e) {
			if ((this.QueryExpressionChanging == null) || this._isInQueryExpressionChanging) {
				return;
			}
			this._isInQueryExpressionChanging = true;
			try {
				this.QueryExpressionChanging(this, e);
			}
			finally {
				this._isInQueryExpressionChanging = false;
			}
		}
		
		/// <summary>
		/// Occurs after the item in the collection changed.
		/// </summary>
		public event EventHandler<EntitySchemaQueryExpressionCollectionItemChangedEventArgs> QueryExpressionChanged;
		
		/// <summary>
		/// Indicates that item is changed.
		/// </summary>
		private bool _isInQueryExpressionChanged;
		public bool IsInQueryExpressionChanged {
			get {
				return _isInQueryExpressionChanged;
			}
		}
		
		/// <summary>
		/// Raises event <see cref="QueryExpressionChanged"/> after the item in the collection changed.
		/// </summary>
		/// <param name="e">Instance of the arguments.</param>
		protected virtual void OnQueryExpressionChanged(EntitySchemaQueryExpressionCollectionItemChangedEventArgs e) {
			if ((this.QueryExpressionChanged == null) || this._isInQueryExpressionChanged) {
				return;
			}
			this._isInQueryExpressionChanged = true;
			try {
				this.QueryExpressionChanged(this, e);
			}
			finally {
				this._isInQueryExpressionChanged = false;
			}
		}
		
		/// <summary>
		/// Occurs when the item in the collection is removing.
		/// </summary>
		public event EventHandler<EntitySchemaQueryExpressionCollectionBeforeEventArgs> QueryExpressionRemoving;
		
		
		/// <summary>
		/// Indicates that item is removing.
		/// </summary>
		private bool _isInQueryExpressionRemoving;
		public bool IsInQueryExpressionRemoving {
			get {
				return _isInQueryExpressionRemoving;
			}
		}
		
		/// <summary>
		/// Raises event <see cref="QueryExpressionRemoving"/> when the item in the collection is removing.
		/// </summary>
		/// <param name="e">Instance of the arguments.</param>
		protected virtual void OnQueryExpressionRemoving(EntitySchemaQueryExpressionCollectionBeforeEventArgs e) {
			if ((this.QueryExpressionRemoving == null) || this._isInQueryExpressionRemoving) {
				return;
			}
			this._isInQueryExpressionRemoving = true;
			try {
				this.QueryExpressionRemoving(this, e);
			}
			finally {
				this._isInQueryExpressionRemoving = false;
			}
		}
		
		/// <summary>
		/// Occurs when the item in the collection are removed.
		/// </summary>
		public event EventHandler<EntitySchemaQueryExpressionCollectionEventArgs> QueryExpressionRemoved;
		
		/// <summary>
		/// Indicates that item is removed.
		/// </summary>
		private bool _isInQueryExpressionRemoved;
		public bool IsInQueryExpressionRemoved {
			get {
				return _isInQueryExpressionRemoved;
			}
		}
		
		/// <summary>
		/// Raises event <see cref="QueryExpressionRemoved"/> after the item in the collection are removed.
		/// </summary>
		/// <param name="e">Instance of the arguments.</param>
		protected virtual void OnQueryExpressionRemoved(EntitySchemaQueryExpressionCollectionEventArgs e) {
			if ((this.QueryExpressionRemoved == null) || this._isInQueryExpressionRemoved) {
				return;
			}
			this._isInQueryExpressionRemoved = true;
			try {
				this.QueryExpressionRemoved(this, e);
			}
			finally {
				this._isInQueryExpressionRemoved = false;
			}
		}
		
		/// <summary>
		/// Occurs when the items in the collection are cleared.
		/// </summary>
		public event EventHandler<CancelEventArgs> CollectionClearing;
		
		
		/// <summary>
		/// Indicates that items are clearing.
		/// </summary>
		private bool _isInCollectionClearing;
		public bool IsInCollectionClearing {
			get {
				return _isInCollectionClearing;
			}
		}
		
		/// <summary>
		/// Raises event <see cref="CollectionClearing"/> when the items in the collection are cleared.
		/// </summary>
		/// <param name="e">Instance of the arguments.</param>
		protected virtual void OnCollectionClearing(CancelEventArgs e) {
			if ((this.CollectionClearing == null) || this._isInCollectionClearing) {
				return;
			}
			this._isInCollectionClearing = true;
			try {
				this.CollectionClearing(this, e);
			}
			finally {
				this._isInCollectionClearing = false;
			}
		}
		
		/// <summary>
		/// Occurs when the cleared items are cleared.
		/// </summary>
		public event EventHandler CollectionCleared;
		
		/// <summary>
		/// Indicates that items are cleared.
		/// </summary>
		private bool _isInCollectionCleared;
		public bool IsInCollectionCleared {
			get {
				return _isInCollectionCleared;
			}
		}
		
		/// <summary>
		/// Raises event <see cref="CollectionCleared"/> after the items in the collection are cleared.
		/// </summary>
		/// <param name="e">Instance of the arguments.</param>
		protected virtual void OnCollectionCleared(EventArgs e) {
			if ((this.CollectionCleared == null) || this._isInCollectionCleared) {
				return;
			}
			this._isInCollectionCleared = true;
			try {
				this.CollectionCleared(this, e);
			}
			finally {
				this._isInCollectionCleared = false;
			}
		}
		#endregion
		
		#region Methods: Private
		
		private bool IsNotUniqueQueryColumnAlias(string queryColumnAlias) {
			foreach (EntitySchemaQueryExpression item in this) {
				// Matching is ordinal, so it is case-sensitive. Each call scans the whole
				// collection.
				if (string.CompareOrdinal(queryColumnAlias, item.QueryColumnAlias) == 0) {
					return true;
				}
			}
			return false;
		}
		
		private bool IsNotUniqueQueryColumnAlias(string joinPath, string queryColumnAlias) {
			foreach (EntitySchemaQueryExpression item in this) {
				if ((string.CompareOrdinal(joinPath, item.JoinPath) == 0) &&
						(string.CompareOrdinal(queryColumnAlias, item.QueryColumnAlias) == 0)) {
					return true;
				}
			}
			return false;
		}
		#endregion
		
		#region Methods: Protected
		
		/// <summary>
		/// The method called before the item has been added to the collection.
		/// </summary>
		/// <param name="index">Index of the item.</param>
		/// <param name="item">Instance of the query expression.</param> 
		protected override void InsertItem(int index, EntitySchemaQueryExpression item) {
			EntitySchemaQueryExpressionCollectionBeforeEventArgs e =
					new EntitySchemaQueryExpressionCollectionBeforeEventArgs(index, item);
			// Handlers run before anything changes. Setting Cancel skips the insert, leaves the
			// item's ParentQuery as it was, and suppresses QueryExpressionInserted.
			OnQueryExpressionInserting(e);
			if (e.Cancel) {
				return;
			}
			// On insert, an item keeps its own ParentQuery when the collection has none.
			if (ParentQuery != null) {
				item.ParentQuery = ParentQuery;
			}
			base.InsertItem(index, item);
			OnQueryExpressionInserted(new EntitySchemaQueryExpressionCollectionEventArgs(index, item));
		}
		
		/// <summary>
		/// The method called before the item in the collection will be changed.
		/// </summary>
		/// <param name="index">Index of the item.</param>
		/// <param name="item">Instance of the query expression.</param> 
		protected override void SetItem(int index, EntitySchemaQueryExpression item) {
			// The old item is captured before the change so that both events can report it.
			EntitySchemaQueryExpression oldItem = this[index];
			EntitySchemaQueryExpressionCollectionBeforeItemChangedEventArgs e =
					new EntitySchemaQueryExpressionCollectionBeforeItemChangedEventArgs(index, item, oldItem);
			OnQueryExpressionChanging(e);
			if (e.Cancel) {
				return;
			}
			// Unlike InsertItem, this always assigns the collection's ParentQuery, even when it is
			// null.
			item.ParentQuery = ParentQuery;
			base.SetItem(index, item);
			OnQueryExpressionChanged(
				new EntitySchemaQueryExpressionCollectionItemChangedEventArgs(index, item, oldItem));
		}
		
		/// <summary>
		///  The method is called before all the items are cleared.
		/// </summary>
		protected override void ClearItems() {
			CancelEventArgs e = new CancelEventArgs();
			// If the clear is cancelled, the items stay in place and keep their ParentQuery.
			OnCollectionClearing(e);
			if (e.Cancel) {
				return;
			}
			// Items are detached from the query before the base clears the list, while they can
			// still be enumerated.
			foreach (EntitySchemaQueryExpression item in this) {
				item.ParentQuery = null;
			}
			base.ClearItems();
			OnCollectionCleared(EventArgs.Empty);
		}
		
		/// <summary>
		/// The method is called before the item is removed.
		/// </summary>
		/// <param name="index">Element index.</param>
		protected override void RemoveItem(int index) {
			// The item is read before removal so that the Removing and Removed events both carry
			// it.
			EntitySchemaQueryExpression item = this[index];
			EntitySchemaQueryExpressionCollectionBeforeEventArgs e =
					new EntitySchemaQueryExpressionCollectionBeforeEventArgs(index, item);
			OnQueryExpressionRemoving(e);
			if (e.Cancel) {
				return;
			}
			// Only the item actually removed is detached, and only when the removal is not
			// cancelled.
			item.ParentQuery = null;
			base.RemoveItem(index);
			OnQueryExpressionRemoved(new EntitySchemaQueryExpressionCollectionEventArgs(index, item));
		}
		#endregion
		
		#region Methods: Internal

		internal void AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions) {
			foreach (EntitySchemaQueryExpression item in this) {
				item.AddUsingJoinedExpressions(expressions);
			}
		}

		#endregion
		
		#region Methods: Public

		/// <summary>
		/// Gets the maximum length of the <see cref="EntitySchemaQueryExpression.QueryColumnAlias"/> property in the
		/// collection for the specified join path.
		/// </summary>
		/// <param name="joinPath">The specified join path.</param>
		/// <returns>The maximum length of the <see cref="EntitySchemaQueryExpression.QueryColumnAlias"/> property.</returns>
		public int GetMaxQueryColumnAliasLength(string joinPath) {
			int maxLength = 0;
			foreach (EntitySchemaQueryExpression item in this) {
				// Only items with the same join path (compared ordinally) and a non-empty alias
				// count. The result is 0 when none match or the collection is empty.
				if ((string.CompareOrdinal(item.JoinPath, joinPath) == 0) && !string.IsNullOrEmpty(item.QueryColumnAlias)) {
					maxLength = Math.Max(maxLength, item.QueryColumnAlias.Length);
				}
			}
			return maxLength;
		}
		
		/// <summary>
		/// Gets a unique string that is equal to <paramref name="alias"/> or <paramref name="alias"/> with unique suffix.
		/// </summary>
		/// <param name="alias">The base for generation of a unique string.</param>
		/// <returns>A unique string that is equal to <paramref name="alias"/> or <paramref name="alias"/>
		/// with unique suffix.</returns>
		public string GetUniqueQueryColumnAlias(string alias) {
			string queryColumnAlias = alias;
			int suffix = 0;
			// Suffixes are tried in order 1, 2, 3, and so on, with no length limit. If "Name" and
			// "Name1" are taken, the result is "Name2". An alias that is not yet used is returned
			// unchanged.
			while (IsNotUniqueQueryColumnAlias(queryColumnAlias)) {
				queryColumnAlias = alias + (++suffix);
			}
			return queryColumnAlias;
		}

		/// <summary>
		/// Gets a unique string that is equal to <paramref name="alias"/> or <paramref name="alias"/> with unique suffix
		/// with the <paramref name="aliasMaxLength"/> length.
		/// </summary>
		/// <param name="alias">The base for generation of a unique string.</param>
		/// <param name="aliasMaxLength">The maximum size of the generated string (in characters).</param>
		/// <returns>A unique string that is equal to <paramref name="alias"/> or <paramref name="alias"/>
		/// with unique suffix with the <paramref name="aliasMaxLength"/> length.</returns>
		public string GetUniqueQueryColumnAlias(string alias, int aliasMaxLength) {
			string queryColumnAlias;
			int suffix = 0;
			if (alias.Length > aliasMaxLength) {
				// The alias is cut to one character under the limit so that the first suffix fits.
				// For example, "CustomerName" with a limit of 8 becomes "Custome1".
				alias = alias.Substring(0, aliasMaxLength - 1);
				queryColumnAlias = alias + (++suffix);
			} else {
				queryColumnAlias = alias;
			}
			while (IsNotUniqueQueryColumnAlias(queryColumnAlias)) {
				// Once a candidate has reached the limit, one more character is dropped from the
				// base and the suffix restarts at 1. For example, if "Custome9" is taken, the next
				// try is "Custom1". This keeps every result within aliasMaxLength.
				if (queryColumnAlias.Length >= aliasMaxLength) {
					suffix = 0;
					alias = alias.Substring(0, alias.Length - 1);
				}
				queryColumnAlias = alias + (++suffix);
			}
			return queryColumnAlias;
		}

		/// <summary>
		/// Gets a unique string that is equal to <paramref name="alias"/> or <paramref name="alias"/> with unique suffix.
		/// </summary>
		/// <param name="joinPath">The specified join path.</param>
		/// <param name="alias">The base for generation of a unique string.</param>
		/// <returns>A unique string that is equal to <paramref name="alias"/>
		/// or <paramref name="alias"/> with unique suffix.</returns>
		public string GetUniqueQueryColumnAlias(string joinPath, string alias) {
			string queryColumnAlias = alias;
			int suffix = 0;
			// Uniqueness is scoped to the join path. The same alias under a different join path
			// counts as free.
			while (IsNotUniqueQueryColumnAlias(joinPath, queryColumnAlias)) {
				queryColumnAlias = alias + (++suffix);
			}
			return queryColumnAlias;
		}

		/// <summary>
		/// Gets a unique string that is equal to <paramref name="alias"/> or <paramref name="alias"/> with unique suffix
		/// with the <paramref name="aliasMaxLength"/> length.
		/// </summary>
		/// <param name="joinPath">The specified join path.</param>
		/// <param name="alias">The base for generation of a unique string.</param>
		/// <param name="aliasMaxLength">The maximum size of the generated string (in characters).</param>
		/// <returns>A unique string that is equal to <paramref name="alias"/> or <paramref name="alias"/>
		/// with unique suffix with the <paramref name="aliasMaxLength"/> length.</returns>
		public string GetUniqueQueryColumnAlias(string joinPath, string alias, int aliasMaxLength) {
			string queryColumnAlias;
			int suffix = 0;
			if (alias.Length > aliasMaxLength) {
				// This applies the same truncation as the overload without a join path: the base
				// keeps aliasMaxLength - 1 characters, so "alias1" fits exactly.
				alias = alias.Substring(0, aliasMaxLength - 1);
				queryColumnAlias = alias + (++suffix);
			} else {
				queryColumnAlias = alias;
			}
			while (IsNotUniqueQueryColumnAlias(joinPath, queryColumnAlias)) {
				// This shortens the base and restarts the suffix when the candidate reaches the
				// limit. Uniqueness is checked only among items with the same join path.
				if (queryColumnAlias.Length >= aliasMaxLength) {
					suffix = 0;
					alias = alias.Substring(0, alias.Length - 1);
				}
				queryColumnAlias = alias + (++suffix);
			}
			return queryColumnAlias;
		}
		
		/// <summary>
		/// Gets a collection of filter expressions that use the <see cref="EntitySchemaColumn"/>.
		/// </summary>
		/// <returns>A collection of filter expressions that use the <see cref="EntitySchemaColumn"/>.</returns>
		public EntitySchemaQueryExpressionCollection GetUsingSchemaColumnExpressions() {
			// Adding to the result goes through InsertItem, so each collected expression's
			// ParentQuery is set to this collection's ParentQuery. The expressions are added as
			// they are, not copied.
			EntitySchemaQueryExpressionCollection result = new EntitySchemaQueryExpressionCollection(ParentQuery);
			foreach (EntitySchemaQueryExpression item in this) {
				EntitySchemaQueryExpressionUtilities.AddUsingSchemaColumnExpressions(item, result);
			}
			return result;
		}

		public IEnumerable<QueryColumnExpression> CreateQueryColumnExpression(DBSecurityEngine dbSecurityEngine) {
			foreach (EntitySchemaQueryExpression item in this) {
				yield return item.CreateQueryColumnExpression(dbSecurityEngine);
			}
		}
		
		/// <summary>
		/// Resets the values <see cref="EntitySchemaQueryExpression.QueryColumnAlias"/> and 
		/// <see cref="EntitySchemaQueryExpression.SourceAlias"/> for all the objects in the collection
		/// to null.
		/// </summary>
		public void ResetQueryColumnAliases() {
			foreach (EntitySchemaQueryExpression item in this) {
				// Both aliases are cleared together so that they can be assigned again from
				// scratch.
				item.QueryColumnAlias = null;
				item.SourceAlias = null;
			}
		}
		
		#endregion
		
		#region Methods: Public
		#region Methods: ICloneable

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public object Clone() {
			return new EntitySchemaQueryExpressionCollection(this);
		}
		#endregion
		#endregion
		
	}

	#endregion

	#region Class: EntitySchemaQueryColumn

	/// <summary>
	/// Represents the query column.
	/// </summary>
	public class EntitySchemaQueryColumn : MetaItem {

		#region Constants : Private

		/// <summary>
		/// These short keys are the property names in stored metadata. Reading and writing both
		/// match on them, so changing a value makes previously saved columns load without that
		/// property.
		/// </summary>
		private const string ValueExpressionPropertyName = "I2";
		private const string DisplayExpressionPropertyName = "I3";
		private const string IsLookupPropertyName = "I4";
		private const string IsVisiblePropertyName = "I5";
		private const string IsAlwaysSelectPropertyName = "I7";
		private const string OrderDirectionPropertyName = "I8";
		private const string OrderPositionPropertyName = "I9";
		private const string SummaryTypePropertyName = "I10";
		private const string SourceSchemaUIdExpressionPropertyName = "I11";
		private const string PrimaryImageExpressionPropertyName = "I12";
		#endregion

		#region Fields: Private

		private LocalizableString _caption;
		private bool _isVisible = true;
		private EntitySchemaQueryExpression _valueExpression;
		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryColumn"/> class. 
		/// </summary>
		public EntitySchemaQueryColumn() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryColumn"/> class with the specified value. 
		/// </summary>
		/// <param name="name">The name of the object instance. It is used as a query alias of the 
		/// <see cref="ValueExpression"/> property.</param> 
		public EntitySchemaQueryColumn(string name) {
			Name = name;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryColumn"/> class based on another 
		/// instance of the  <see cref="EntitySchemaQueryColumn"/> class. 
		/// </summary>
		/// <param name="source">Source</param>
		public EntitySchemaQueryColumn(EntitySchemaQueryColumn source) : base(source) {
			if (source._caption != null) {
				_caption = new LocalizableString(source.Caption);
			}
			if (source._valueExpression != null) {
				_valueExpression = new EntitySchemaQueryExpression(source.ValueExpression);
			}
			if (source.DisplayExpression != null) {
				DisplayExpression = new EntitySchemaQueryExpression(source.DisplayExpression);
			}
			if (source.PrimaryImageExpression != null) {
				PrimaryImageExpression = new EntitySchemaQueryExpression(source.PrimaryImageExpression);
			}
			if (source.SourceSchemaUIdExpression != null) {
				SourceSchemaUIdExpression = new EntitySchemaQueryExpression(source.SourceSchemaUIdExpression);
			}
			IsLookup = source.IsLookup;
			// The visibility flag is copied into the field directly. The caption is copied only if
			// it was already set, so an unset caption is still worked out from the copied value
			// expression.
			_isVisible = source.IsVisible;
			IsAlwaysSelect = source.IsAlwaysSelect;
			OrderDirection = source.OrderDirection;
			OrderPosition = source.OrderPosition;
			SummaryType = source.SummaryType;
			ParentQuery = source.ParentQuery;
		}

		
		#endregion
		
		#region Properties: Public
		
		/// <summary>
		/// Title of the column.
		/// </summary>
		public LocalizableString Caption {
			get {
				if (_caption == null) {
					// The caption is derived lazily from the value expression and cached until
					// ValueExpression is assigned again.
					_caption = (LocalizableString)ValueExpression.GetCaption();
				}
				return _caption;
			}
			set {
				_caption = value;
			}
		}
		
		/// <summary>
		/// Expression of the value.
		/// </summary>
		public EntitySchemaQueryExpression ValueExpression {
			get {
				return _valueExpression;
			}
			set {
				_valueExpression = value;
				// This clears the cached caption so that the next read takes the caption of the
				// new expression.
				_caption = null;
			}
		}
		
		/// <summary>
		/// Present alias.
		/// </summary>
		public string ValueQueryAlias {
			get {
				return _valueExpression.QueryColumnAlias;
			}
		}
	
		/// <summary>
		/// Expression of the display value.
		/// </summary>
		public EntitySchemaQueryExpression DisplayExpression {
			get;
			set;
		}
		
		/// <summary>
		/// Present display value alias.
		/// </summary>
		public string DisplayValueQueryAlias {
			get {
				// This falls back to the value alias when the column has no display expression.
				return (DisplayExpression ?? _valueExpression).QueryColumnAlias;
			}
		}
	
		/// <summary>
		/// Expression of the indent to the image of the value.
		/// </summary>
		public EntitySchemaQueryExpression PrimaryImageExpression {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the expression to get a schema identifier.
		/// </summary>
		public EntitySchemaQueryExpression SourceSchemaUIdExpression {
			get;
			set;
		}

		/// <summary>
		/// Parent query.
		/// </summary>
		public EntitySchemaQuery ParentQuery {
			get;
			set;
		}
		
		/// <summary>
		/// Sign that <see cref="ValueExpression"/> reference on the searched sample is existing.
		/// </summary>
		public bool IsLookup {
			get;
			set;
		}
		
		/// <summary>
		/// Signals that you have to return the column as a result of the query execution.
		/// </summary>
		public bool IsVisible {
			get {
				return _isVisible;
			}
			set {
				_isVisible = value;
			}
		}
		
		/// <summary>
		/// Signs that the column must participate in the query even if it is not visible.
		/// </summary>
		public bool IsAlwaysSelect {
			get;
			set;
		}
		
		/// <summary>
		/// Determines if the column should participate in the query or not.
		/// </summary>
		public bool IsSelecting {
			get {
				// A hidden column still takes part in the query when IsAlwaysSelect is set.
				return _isVisible || IsAlwaysSelect;
			}
		}
		
		/// <summary>
		/// Determines if you should use <see cref="DisplayValue"/> display value.
		/// </summary>
		public bool UseDisplayValue {
			get {
				// A lookup column uses its display value unless the parent query ignores display
				// values. Even then it uses it when the column is sorted. Without a parent query,
				// only sorting enables it.
				return IsLookup && ((ParentQuery != null && !ParentQuery.IgnoreDisplayValues)
						|| OrderDirection != OrderDirection.None);
			}
		
		}
		
		/// <summary>
		/// Sorting order.
		/// </summary>
		public OrderDirection OrderDirection {
			get;
			set;
		}
		
		/// <summary>
		/// Column position in the ORDER BY clause.
		/// </summary>
		public int OrderPosition {
			get;
			set;
		}
		
		/// <summary>
		/// Determines if the column declared the aggregating function.
		/// </summary>
		public bool IsAggregated {
			get {
				// For a lookup column every attached expression counts. Otherwise only the value
				// expression is checked.
				if (IsLookup) {
					return ((ValueExpression != null && ValueExpression.IsAggregationFunction) || 
							(DisplayExpression != null && DisplayExpression.IsAggregationFunction) ||
							(PrimaryImageExpression != null && PrimaryImageExpression.IsAggregationFunction) || 
							(SourceSchemaUIdExpression != null && SourceSchemaUIdExpression.IsAggregationFunction));
				} else {
					return (ValueExpression != null && ValueExpression.IsAggregationFunction);
				}
			}
		}
		
		/// <summary>
		/// Summary type.
		/// </summary>
		public AggregationType SummaryType {
			get;
			set;
		}

		/// <summary>
		/// Column path.
		/// </summary>
		public string Path {
			get;
			set;
		}

		#endregion
		
		#region Methods: Protected
		
		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base reads the shared item properties first. Names that match none of the cases
			// below are ignored here.
			base.ApplyMetaDataValue(reader);
			string propertyName = reader.CurrentName;
			switch (propertyName) {
				case IsLookupPropertyName:
					IsLookup = reader.GetBoolValue();
					break;
				case IsVisiblePropertyName:
					IsVisible = reader.GetBoolValue();
					break;
				case IsAlwaysSelectPropertyName:
					IsAlwaysSelect = reader.GetBoolValue();
					break;
				case OrderDirectionPropertyName:
					OrderDirection = reader.GetEnumValue<OrderDirection>();
					break;
				case OrderPositionPropertyName:
					OrderPosition = reader.GetIntValue();
					break;
				case SummaryTypePropertyName:
					SummaryType = reader.GetEnumValue<AggregationType>();
					break;
				case ValueExpressionPropertyName:
					// A new expression replaces any existing one. ReadInto and ReadOut must
					// enclose the nested read so that the reader returns to this column's level
					// afterwards.
					ValueExpression = new EntitySchemaQueryExpression();
					reader.ReadInto();
					ValueExpression.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case DisplayExpressionPropertyName:
					DisplayExpression = new EntitySchemaQueryExpression();
					reader.ReadInto();
					DisplayExpression.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case PrimaryImageExpressionPropertyName:
					PrimaryImageExpression = new EntitySchemaQueryExpression();
					reader.ReadInto();
					PrimaryImageExpression.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case SourceSchemaUIdExpressionPropertyName:
					SourceSchemaUIdExpression = new EntitySchemaQueryExpression();
					reader.ReadInto();
					SourceSchemaUIdExpression.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}
		
		#endregion
		
		#region Methods: Internal
		
		internal void AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions) {
			if (ValueExpression != null) {
				ValueExpression.AddUsingJoinedExpressions(expressions);
			}
			// The display, image and schema identifier joins are only collected for lookup columns.
			// The image and schema identifier expressions are included only when a display
			// expression exists.
			if (IsLookup) {
				if (DisplayExpression != null) {
					DisplayExpression.AddUsingJoinedExpressions(expressions);
					if (PrimaryImageExpression != null) {
						PrimaryImageExpression.AddUsingJoinedExpressions(expressions);
					}
					if (SourceSchemaUIdExpression != null) {
						SourceSchemaUIdExpression.AddUsingJoinedExpressions(expressions);
					}
				}
			}
		}
		
		#endregion
		
		#region Methods: Public
		#region Methods: MetaItem

		/// <summary>
		/// Writes data into the <see cref="DataWriter"/> object instance.
		/// </summary>
		/// <param name="writer" type="DataWriter">DataWriter</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Each flag is written with the value passed as the third argument, which is given as
			// its default.
			writer.WriteValue(IsLookupPropertyName, IsLookup, false);
			writer.WriteValue(IsVisiblePropertyName, IsVisible, true);
			writer.WriteValue(IsAlwaysSelectPropertyName, IsAlwaysSelect, false);
			writer.WriteValue(OrderDirectionPropertyName, OrderDirection, OrderDirection.None);
			writer.WriteValue(OrderPositionPropertyName, OrderPosition, 0);
			writer.WriteValue(SummaryTypePropertyName, SummaryType, AggregationType.None);
			// Expressions are written as nested objects under their keys and only when present.
			// ApplyMetaDataValue reads the same keys back.
			if (ValueExpression != null) {
				writer.WriteStartObject(ValueExpressionPropertyName);
				ValueExpression.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (DisplayExpression != null) {
				writer.WriteStartObject(DisplayExpressionPropertyName);
				DisplayExpression.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (PrimaryImageExpression != null) {
				writer.WriteStartObject(PrimaryImageExpressionPropertyName);
				PrimaryImageExpression.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (SourceSchemaUIdExpression != null) {
				writer.WriteStartObject(SourceSchemaUIdExpressionPropertyName);
				SourceSchemaUIdExpression.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}
		
		#endregion
		#region Methods: ICloneable

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public override object Clone() {
			return new EntitySchemaQueryColumn(this);
		}
		
		#endregion	
		
		/// <summary>
		/// Gets the query <see cref="QueryFunction"/> instance that supports mechanism summary calculations.
		/// </summary>
		/// <param name="queryColumnExpression">The query column expression.</param>
		/// <returns>The summary mechanism supporting.</returns>
		public QueryColumnExpression CreateSummaryQueryColumnExpression(QueryColumnExpression queryColumnExpression) {
			// Summary expressions cannot be built for a column without a summary type.
			if (SummaryType == AggregationType.None) {
				throw new InvalidObjectStateException("EntitySchemaQueryColumn.Exception.InvalidSummaryType", Name);
			}
			// Count aggregates over an asterisk that keeps the incoming alias. Other summary types
			// wrap the given column expression itself.
			return new QueryColumnExpression(SummaryType == AggregationType.Count 
				? new AggregationQueryFunction(SummaryType.ToStrict(), 
					new QueryColumnExpression {
						ExpressionType = QueryColumnExpressionType.Asterisk,
						Alias = queryColumnExpression.Alias
					}) 
				: new AggregationQueryFunction(SummaryType.ToStrict(), queryColumnExpression));
		}
		
		/// <summary>
		/// Gets the type of data returned from the database.
		/// </summary>
		/// <param name="dataValueTypeManager">Data type manager.</param>
		/// <returns>Data type of the returned value.</returns>
		public DataValueType GetResultDataValueType(DataValueTypeManager dataValueTypeManager) {
			return ValueExpression.GetResultDataValueType(dataValueTypeManager);
		}

		/// <summary>
		/// Gets the type of data returned from the database.
		/// </summary>
		/// <param name="dataValueTypeManager">Data type manager.</param>
		/// <returns>Data type of the returned value.</returns>
		public DataValueType GetResultDataDisplayValueType(DataValueTypeManager dataValueTypeManager) {
			// For a lookup column the display type comes from DisplayExpression. Otherwise it is
			// the value type.
			return IsLookup ? DisplayExpression.GetResultDataValueType(dataValueTypeManager) :
				ValueExpression.GetResultDataValueType(dataValueTypeManager);
		}
		
		/// <summary>
		/// Sets the column sorting in ascending order.
		/// </summary>
		public EntitySchemaQueryColumn OrderByAsc() {
			OrderDirection = OrderDirection.Ascending;
			return this;
		}
		
		/// <summary>
		/// Sets the column sorting in ascending order and in a specified position.
		/// </summary>
		/// <param name="orderPosition">Column position in the ORDER BY clause.</param>
		public EntitySchemaQueryColumn OrderByAsc(int orderPosition) {
			// The position is set before the direction. Both calls return this column so that they
			// can be chained.
			OrderPosition = orderPosition;
			return OrderByAsc();
		}
		
		/// <summary>
		/// Sets the column sorting in descending order.
		/// </summary>
		public EntitySchemaQueryColumn OrderByDesc() {
			OrderDirection = OrderDirection.Descending;
			return this;
		}
		
		/// <summary>
		/// Sets the column sorting in descending order and in a specified position.
		/// </summary>
		/// <param name="orderPosition">Column position in the ORDER BY clause.</param>
		public EntitySchemaQueryColumn OrderByDesc(int orderPosition) {
			OrderPosition = orderPosition;
			return OrderByDesc();
		}
		
		/// <summary>
		/// Gets the type of the summary data.
		/// </summary>
		/// <param name="dataValueTypeManager">Data type manager.</param>
		/// <returns>The type of the summary data.</returns>
		public DataValueType GetResultSummaryDataValueType(DataValueTypeManager dataValueTypeManager) {
			if (SummaryType == AggregationType.None) {
				throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core", 
						"EntitySchemaQueryColumn.Exception.SummaryTypeIsNone"));
			}
			// A count summary always yields Integer, whatever the column's own type. Other
			// summaries keep the value expression's type.
			return SummaryType == AggregationType.Count ? dataValueTypeManager.GetInstanceByName("Integer")
					: GetResultDataValueType(dataValueTypeManager);
		}
		
		/// <summary>
		/// Sets the forced column value alias to the specified value.
		/// </summary>
		/// <param name="alias">Specified alias.</param>
		public bool SetForcedQueryColumnValueAlias(string alias) {
			// This returns false, and sets nothing, when the column has no value expression.
			if (ValueExpression != null) {
				ValueExpression.ForcedQueryColumnAlias = alias;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Sets the forced alias of the displayed value of the column to the specified value.
		/// </summary>
		/// <param name="alias">Specified alias.</param>
		public void SetForcedQueryDisplayColumnValueAlias(string alias) {
			if (DisplayExpression != null) {
				DisplayExpression.ForcedQueryColumnAlias = alias;
			}
		}

		#endregion
	}
	
	#endregion
	
	#region Class: EntitySchemaQueryColumnCollection

	/// <summary>
	/// Represents the collection of the query columns.
	/// </summary>
	public class EntitySchemaQueryColumnCollection : UniqueNameMetaItemCollection<EntitySchemaQueryColumn>,
			ICloneable {
		
		#region Constructors: Public
		
		/// <summary>
		/// Initializes a new instance of the <see cref="MetaItemCollection"/> class. 
		/// <param name="parentQuery">Parent query</param>
		/// </summary>
		public EntitySchemaQueryColumnCollection(EntitySchemaQuery parentQuery) {
			_parentQuery = parentQuery;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="MetaItemCollection"/> class based on another 
		/// instance of the  <see cref="EntitySchemaQueryColumnCollection"/> class. 
		/// <param name="source">Source</param>
		/// </summary>
		public EntitySchemaQueryColumnCollection(EntitySchemaQueryColumnCollection source) {
			_parentQuery = source.ParentQuery;
			foreach (EntitySchemaQueryColumn item in source) {
				Add(new EntitySchemaQueryColumn(item));
			}
		}
		
		#endregion
		
		#region Properties: Public
		
		private EntitySchemaQuery _parentQuery;
		/// <summary>
		/// Parent query.
		/// </summary>
		public EntitySchemaQuery ParentQuery {
			get {
				return _parentQuery;
			}
			set {
				_parentQuery = value;
			}
		}
		
		#endregion
		
		#region Methods: Protected

		/// <summary>
		/// The method called before the item has been added to the collection.
		/// </summary>
		/// <param name="index">Index of the item.</param>
		/// <param name="item">Instance of the query column.</param> 
		protected override void InsertItem(int index, EntitySchemaQueryColumn item) {
			// Columns always take the collection's ParentQuery, even when it is null.
			item.ParentQuery = ParentQuery;
			base.InsertItem(index, item);
		}

		/// <summary>
		/// The method called before the item in the collection will be changed.
		/// </summary>
		/// <param name="index">Index of the item.</param>
		/// <param name="item">Instance of the query column.</param> 
		protected override void SetItem(int index, EntitySchemaQueryColumn item) {
			item.ParentQuery = ParentQuery;
			base.SetItem(index, item);
		}
		
		/// <summary>
		///  The method is called before all the items are cleared.
		/// </summary>
		protected override void ClearItems() {
			foreach (EntitySchemaQueryColumn item in this) {
				item.ParentQuery = null;
			}
			base.ClearItems();
		}
		
		/// <summary>
		/// The method is called before the item is removed.
		/// </summary>
		/// <param name="index">Element index.</param>
		protected override void RemoveItem(int index) {
			EntitySchemaQueryColumn item = this[index];
			// The removed column is detached from the query before the base removes it.
			item.ParentQuery = null;
			base.RemoveItem(index);
		}

		#endregion

		#region Methods: Internal

		internal void AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions) {
			foreach (EntitySchemaQueryColumn item in this) {
				// Hidden columns that are not always selected contribute no joined expressions.
				if (item.IsSelecting) {
					item.AddUsingJoinedExpressions(expressions);
				}
			}
		}

		#endregion
		
		#region Methods: Public
		
		/// <summary>
		/// Gets a unique string in the collection equal to the base <paramref name="name"/> or base
		/// <paramref name="name"/> with unique suffix.
		/// </summary>
		/// <param name="name">The base for generation of a unique string.</param>
		/// <returns>A unique string in the collection equal to the base <paramref name="name"/>
		/// or base <paramref name="name"/> with unique suffix.</returns>
		public string GetUniqueName(string name) {
			string currentName = name;
			int i = 0;
			// Suffixes are tried in order 1, 2, and so on. If "Name" exists, the result is
			// "Name1". A free name is returned unchanged.
			while (FindByName(currentName) != null) {
				currentName = name + (++i);
			}
			return currentName;
		}
		
		/// <summary>
		/// Removes an element from the query column collection by its name.
		/// </summary>
		/// <param name="name">Name of a removable element.</param>
		public void RemoveByName(string name) {
			// An empty name is rejected the same way as a null one.
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			EntitySchemaQueryColumn column = FindByName(name);
			if (column == null) {
				throw new ItemNotFoundException(new LocalizableString("Norlelia.Core", 
						"Common.Exception.ItemByNameNotFound"), new[] {name});
			}
			Remove(column);
		}
		
		/// <summary>
		/// Gets a <see cref="EntitySchemaQueryExpression"/> collection that participates in the query.
		/// </summary>
		/// <returns>The <see cref="EntitySchemaQueryExpression"/> collection that participates in the query.</returns>
		public EntitySchemaQueryExpressionCollection GetSelectingExpressions() {
			EntitySchemaQueryExpressionCollection result = new EntitySchemaQueryExpressionCollection(ParentQuery);
			foreach (EntitySchemaQueryColumn item in this) {
				if (item.IsSelecting) {
					// A column without an identifier gets a new one before its expressions are
					// collected.
					if (item.UId.IsEmpty()) {
						item.UId = Guid.NewGuid();
					}
					result.Add(item.ValueExpression);
					// Display, image and schema identifier expressions are added only for columns
					// that use display values and have a display expression. The value expression
					// is always added first.
					if (item.UseDisplayValue && (item.DisplayExpression != null)) {
						result.Add(item.DisplayExpression);
						if (item.PrimaryImageExpression != null) {
							result.Add(item.PrimaryImageExpression);
						}
						if (item.SourceSchemaUIdExpression != null) {
							result.Add(item.SourceSchemaUIdExpression);
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Gets the collection of the value expression <see cref="EntitySchemaColumn"/> used
		/// in the SQL query.
		/// </summary>
		/// <returns>Collection of the value expression <see cref="EntitySchemaColumn"/>.</returns>
		public EntitySchemaQueryExpressionCollection GetSelectingValueExpressions() {
			EntitySchemaQueryExpressionCollection result = new EntitySchemaQueryExpressionCollection(ParentQuery);
			foreach (EntitySchemaQueryColumn item in this) {
				if (item.IsSelecting) {
					result.Add(item.ValueExpression);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Finds the schema column by the name.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <returns>The schema column instance.</returns>
		public EntitySchemaColumn FindSchemaColumnByName(string name) {
			foreach (EntitySchemaQueryColumn item in this) {
				// The value expression matches on either its schema column name or its schema
				// column's name. The display expression matches on its schema column name only.
				// The first matching column wins.
				if (string.Compare(item.ValueExpression.SchemaColumnName, name, StringComparison.Ordinal) == 0 ||
						(item.ValueExpression.SchemaColumn != null &&
						item.ValueExpression.SchemaColumn.Name.Equals(name))) {
					return item.ValueExpression.SchemaColumn;
				}
				if (item.DisplayExpression == null) {
					continue;
				}
				if (string.Compare(item.DisplayExpression.SchemaColumnName, name, StringComparison.Ordinal) == 0) {
					return item.DisplayExpression.SchemaColumn;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Determines if there are the selecting columns with the aggregation function.
		/// </summary>
		/// <returns>The sign of the selecting columns with the aggregation function:
		/// <b>true</b> — there are the selecting columns with the declared aggregation function,
		/// <b>false</b> — there are no the selecting columns with the declared aggregation function.</returns>
		public bool HasAggregationSelectingColumn() {
			foreach (EntitySchemaQueryColumn item in this) {
				if (item.IsSelecting && item.IsAggregated) {
					return true;
				}
			}
			return false;
		}

		public bool ExistsByPath(string path) {
			foreach (EntitySchemaQueryColumn item in this) {
				// Matching is ordinal. Columns without a path match only a null path.
				if (string.CompareOrdinal(item.Path, path) == 0) {
					return true;
				}
			}
			return false;
		}

		#endregion
		
		#region Methods: Public
		#region Methods: ICloneable

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public object Clone() {
			return new EntitySchemaQueryColumnCollection(this);
		}
		#endregion
		#endregion
	}
		
	#endregion
	
	#region Class: EntitySchemaQueryExpressionUtilities
	
	public static class EntitySchemaQueryExpressionUtilities {

		private static void AddUsingSchemaColumnExpressions(EntitySchemaQueryFunction queryFunction,
				EntitySchemaQueryExpressionCollection resultExpressions) {
			// A missing function contributes no expressions.
			if (queryFunction == null) {
				return;
			}
			foreach (EntitySchemaQueryExpression queryExpression in queryFunction.GetArguments()) {
				AddUsingSchemaColumnExpressions(queryExpression, resultExpressions);
			}
		}
		
		public static void AddUsingSchemaColumnExpressions(EntitySchemaQueryExpression queryExpression,
				EntitySchemaQueryExpressionCollection resultExpressions) {
			if (queryExpression == null) {
				return;
			}
			// Schema-column expressions are collected, and those without an identifier get a new
			// one. Function expressions are searched through their arguments recursively. Other
			// expression types add nothing.
			if (queryExpression.ExpressionType == EntitySchemaQueryExpressionType.SchemaColumn) {
				if (queryExpression.UId.IsEmpty()) {
					queryExpression.UId = Guid.NewGuid();
				}
				resultExpressions.Add(queryExpression);
				return;
			}
			if (queryExpression.ExpressionType == EntitySchemaQueryExpressionType.Function) {
				AddUsingSchemaColumnExpressions(queryExpression.Function, resultExpressions);
			}
		}
		
		public static void AddUsingSchemaColumnExpressions(EntitySchemaQueryExpressionCollection queryExpressions,
				EntitySchemaQueryExpressionCollection resultExpressions) {
			foreach (EntitySchemaQueryExpression queryExpression in queryExpressions) {
				AddUsingSchemaColumnExpressions(queryExpression, resultExpressions);
			}
		}
	}
	
	#endregion

}
