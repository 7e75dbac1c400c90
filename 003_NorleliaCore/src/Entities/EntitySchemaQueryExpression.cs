/*
 * Models one operand of an entity schema query (a schema column reached by a dotted path, a
 * function, a constant parameter, a sub query, or an arithmetic pair of nested expressions) and
 * turns it into a database query column expression, a result data value type or a caption by
 * switching on ExpressionType. Column paths are split at their last dot into a join path and a
 * column name, and the column itself is resolved lazily from RootSchema. Localizable columns can
 * be rendered through an is-null function built over two copies of the expression. State
 * round-trips through WriteMetaData and ApplyMetaDataValue under short keys, and the read side
 * depends on the order in which the write side emits them. Changes to ExpressionType, Function,
 * ParameterValue and ParameterValueForcedType raise a cancellable before-event and an after-event.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;
using Norlelia.Common;
using Norlelia.Core.DB;

namespace Norlelia.Core.Entities {

	#region Class: EntitySchemaQueryExpression

	/// <summary>
	/// Represents base entity schema query expression.
	/// </summary>
	public class EntitySchemaQueryExpression : MetaItem
	{

		#region Constants: Private

		/// <summary>
		/// Key under which ExpressionType is written by WriteMetaData and matched in
		/// ApplyMetaDataValue; the keys below pair the same way with their properties.
		/// </summary>
		private const string ExpressionTypePropertyName = "O1";

		private const string SourceNamePropertyName = "O2";

		private const string SourceAliasPropertyName = "O3";

		private const string PathPropertyName = "O4";

		private const string FunctionPropertyName = "O5";

		private const string ParameterValuePropertyName = "O6";

		private const string ParameterValueForcedTypePropertyName = "O7";

		private const string QueryColumnAliasPropertyName = "O8";

		/// <summary>
		/// Key for the function's runtime type name; it is written before the function object so
		/// that ApplyMetaDataValue knows which function class to create when it reaches
		/// FunctionPropertyName.
		/// </summary>
		private const string FunctionTypeNamePropertyName = "O9";

		/// <summary>
		/// Key for the data value type UId of ParameterValue; it is written only when no forced
		/// type exists and is read before the value so the stored text can be converted.
		/// </summary>
		private const string ParameterValueTypeUIdPropertyName = "O10";

		private const string SubQueryPropertyName = "O11";

		private const string ArithmeticOperationPropertyName = "O12";

		private const string LeftArithmeticOperandPropertyName = "O13";

		private const string RightArithmeticOperandPropertyName = "O14";

		private const string IsBlockPropertyName = "O15";

		private const string IsNegativePropertyName = "O16";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Manager taken from the first UserConnection passed to GetDataValueTypeManager and reused
		/// for every later parameter expression built by this instance.
		/// </summary>
		private DataValueTypeManager _dataValueTypeManager;

		/// <summary>
		/// Function class name read from metadata; it is consumed later in the same read, when the
		/// FunctionPropertyName entry arrives.
		/// </summary>
		private string _functionTypeName;

		/// <summary>
		/// Data value type UId read from metadata; ApplyMetaDataValue uses it to convert the stored
		/// parameter text when ParameterValueForcedType is null.
		/// </summary>
		private Guid _parameterValueTypeUId;

		/// <summary>
		/// Cached result of GetLocalizationQueryColumnExpression; once set, later calls return this
		/// same object whatever security engine they pass.
		/// </summary>
		private QueryColumnExpression _localizationExpression;

		/// <summary>
		/// Set once IsLocalizable has been computed from SchemaColumn or assigned explicitly, so
		/// the column flag is not read again.
		/// </summary>
		private bool _isIsLocalizableInitialized;

		private bool _isLocalizable;

		/// <summary>
		/// Set after the first computation of LocalizationJoinPath, which is then returned
		/// unchanged.
		/// </summary>
		private bool _isLocalizationJoinPathInitialized;

		private string _localizationJoinPath;

		private EntitySchemaQueryExpressionType _expressionType;

		private string _path;

		private string _joinPath;

		private string _schemaColumnName;

		private EntitySchemaColumn _schemaColumn;

		private EntitySchemaQueryFunction _function;

		private object _parameterValue;

		private DataValueType _parameterValueForcedType;

		private EntitySchemaQuery _subQuery;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryExpression"/> class.
		/// </summary>
		public EntitySchemaQueryExpression() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryExpression"/> class.
		/// </summary>
		/// <param name="expressionType">Expression type.</param>
		public EntitySchemaQueryExpression(EntitySchemaQueryExpressionType expressionType) {
			// Goes through the property setter, so ExpressionType events fire if handlers are
			// attached; the other constructors assign the same way.
			ExpressionType = expressionType;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryExpression"/> class.
		/// </summary>
		/// <param name="rootSchema">Root schema of entity schema query expression.</param>
		/// <param name="schemaColumnPath">Schema column path of entity schema query expression.</param>
		public EntitySchemaQueryExpression(EntitySchema rootSchema, string schemaColumnPath) {
			RootSchema = rootSchema;
			ExpressionType = EntitySchemaQueryExpressionType.SchemaColumn;
			// Assigning Path also fills JoinPath and SchemaColumnName through the regex split in
			// the Path setter.
			Path = schemaColumnPath;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryExpression"/> class.
		/// </summary>
		/// <param name="rootSchema">Root schema of entity schema query expression.</param>
		/// <param name="schemaColumn">Schema column of entity schema query expression.</param>
		/// <param name="schemaColumnPath">Schema column path of entity schema query expression.</param>
		public EntitySchemaQueryExpression(EntitySchema rootSchema, EntitySchemaColumn schemaColumn, string schemaColumnPath) {
			RootSchema = rootSchema;
			ExpressionType = EntitySchemaQueryExpressionType.SchemaColumn;
			SchemaColumn = schemaColumn;
			// SchemaColumn is set before Path, so the lazy lookup in the SchemaColumn getter is
			// never needed for this instance.
			Path = schemaColumnPath;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryExpression"/> class.
		/// </summary>
		/// <param name="function">Function of entity schema query expression.</param>
		public EntitySchemaQueryExpression(EntitySchemaQueryFunction function) {
			ExpressionType = EntitySchemaQueryExpressionType.Function;
			Function = function;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryExpression"/> class.
		/// </summary>
		/// <param name="subQuery">Sub query of entity schema query expression.</param>
		public EntitySchemaQueryExpression(EntitySchemaQuery subQuery) {
			ExpressionType = EntitySchemaQueryExpressionType.SubQuery;
			SubQuery = subQuery;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryExpression"/> class.
		/// </summary>
		/// <param name="arithmeticOperation">Arithmetic operation.</param>
		/// <param name="leftArithmeticOperand">Left arithmetic operand or first arithmetic operand.</param>
		/// <param name="rightArithmeticOperand">Right arithmetic operand or second arithmetic operand.</param>
		public EntitySchemaQueryExpression(ArithmeticOperation arithmeticOperation, EntitySchemaQueryExpression leftArithmeticOperand, EntitySchemaQueryExpression rightArithmeticOperand) {
			ExpressionType = EntitySchemaQueryExpressionType.ArithmeticOperation;
			ArithmeticOperation = arithmeticOperation;
			LeftArithmeticOperand = leftArithmeticOperand;
			RightArithmeticOperand = rightArithmeticOperand;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryExpression"/> class.
		/// </summary>
		/// <param name="source">Source to copy.</param>
		public EntitySchemaQueryExpression(EntitySchemaQueryExpression source) : base(source) {
			ExpressionType = source.ExpressionType;
			SourceName = source.SourceName;
			SourceAlias = source.SourceAlias;
			// The backing fields are copied directly, so the Path setter's regex split is not run
			// again for the copy.
			_path = source.Path;
			_joinPath = source.JoinPath;
			_schemaColumnName = source.SchemaColumnName;
			RootSchema = source.RootSchema;
			// Reading source.SchemaColumn can trigger a lookup through RootSchema, so the column
			// is copied only when a root schema exists.
			if (RootSchema != null) {
				SchemaColumn = source.SchemaColumn;
			}
			if (source.Function != null) {
				// Function, SubQuery and both operands are cloned, so editing the copy's tree
				// leaves the source untouched, while ParentQuery and ParameterValue are shared
				// references.
				Function = (EntitySchemaQueryFunction)source.Function.Clone();
			}
			ParameterValueForcedType = source.ParameterValueForcedType;
			ParameterValue = source.ParameterValue;
			if (source.SubQuery != null) {
				SubQuery = (EntitySchemaQuery)source.SubQuery.Clone();
				// SubQueryOptions must be assigned after SubQuery, because the SubQuery setter
				// resets the options to null.
				if (source.SubQueryOptions != null) {
					SubQueryOptions = source.SubQueryOptions;
				}
			}
			ArithmeticOperation = source.ArithmeticOperation;
			if (source.LeftArithmeticOperand != null) {
				LeftArithmeticOperand = (EntitySchemaQueryExpression)source.LeftArithmeticOperand.Clone();
			}
			if (source.RightArithmeticOperand != null) {
				RightArithmeticOperand = (EntitySchemaQueryExpression)source.RightArithmeticOperand.Clone();
			}
			QueryColumnAlias = source.QueryColumnAlias;
			ParentQuery = source.ParentQuery;
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Internal alias with no reads or writes inside this class.
		/// </summary>
		internal string ForcedQueryColumnAlias { get; set; }

		/// <summary>
		/// Is expression necessary to use check localization function.
		/// </summary>
		internal bool UseIsNullFunction { get; set; }

		/// <summary>
		/// Is expression with schema column and it is marked to localize.
		/// </summary>
		internal bool IsLocalizable {
			// When SchemaColumn is null the default false is returned without caching, so a later
			// read can still pick up the column's flag once it resolves.
			get {
				if (_isIsLocalizableInitialized || SchemaColumn == null) {
					return _isLocalizable;
				}
				_isLocalizable = SchemaColumn.IsLocalizable;
				_isIsLocalizableInitialized = true;
				return _isLocalizable;
			}
			// An explicit assignment pins the value and stops any later reading from SchemaColumn;
			// GetLocalizationQueryColumnExpression uses this to mark its replacement copy as not
			// localizable.
			set {
				_isLocalizable = value;
				_isIsLocalizableInitialized = true;
			}
		}

		/// <summary>
		/// Returns localization join path if <see cref="IsLocalizable"/> is true.
		/// </summary>
		internal string LocalizationJoinPath {
			// Example with UseEntitySchemaLczNaming off: JoinPath "Owner" and a column whose
			// parent schema is named "Contact" give "Owner.[SysContactLcz:RecordId]"; with an
			// empty JoinPath the root schema is used, and a schema already named "SysX" gives
			// "[SysXLcz:RecordId]".
			get {
				if (!IsLocalizable) {
					return null;
				}
				if (_isLocalizationJoinPathInitialized) {
					return _localizationJoinPath;
				}
				if (StringUtilities.IsNullOrEmpty(JoinPath)) {
					_localizationJoinPath = GetSchemaLocalizationJoinPath(RootSchema);
				} else {
					// With a join path the column lives in a joined schema, so the localization
					// schema is derived from the column's parent schema, not from RootSchema.
					string isLczJoinPath = GetSchemaLocalizationJoinPath(SchemaColumn.ParentSchema);
					_localizationJoinPath = string.Format("{0}.{1}", JoinPath, isLczJoinPath);
				}
				_isLocalizationJoinPathInitialized = true;
				return _localizationJoinPath;
			}
		}

		/// <summary>
		/// Alias of <see cref="EntitySchemaQuery"/> that replaces SourceAlias.
		/// Using in localization case.
		/// </summary>
		internal string ReplacementSourceAlias { get; set; }

		#endregion

		#region Properties: Public

		/// <summary>
		/// Expression type.
		/// </summary>
		public EntitySchemaQueryExpressionType ExpressionType {
			get {
				return _expressionType;
			}
			// A real change first raises ExpressionTypeChanging; if a handler sets Cancel, the
			// setter returns and the old type stays. Assigning the current value stores it again
			// and raises no events.
			set {
				bool changed = (_expressionType != value);
				if (changed) {
					EntitySchemaQueryExpressionTypeBeforeChangedEventArgs e = new EntitySchemaQueryExpressionTypeBeforeChangedEventArgs(_expressionType, value);
					OnExpressionTypeChanging(e);
					if (e.Cancel) {
						return;
					}
				}
				EntitySchemaQueryExpressionType oldValue = _expressionType;
				_expressionType = value;
				if (changed) {
					EntitySchemaQueryExpressionTypeChangedEventArgs e = new EntitySchemaQueryExpressionTypeChangedEventArgs(oldValue, value);
					OnExpressionTypeChanged(e);
				}
			}
		}


		/// <summary>
		/// Indicates whether expression is a block.
		/// </summary>
		public bool IsBlock {
			get;
			set;
		}


		/// <summary>
		/// Copied onto the generated query column expression by CreateQueryColumnExpression, as
		/// IsBlock is.
		/// </summary>
		public bool IsNegative {
			get;
			set;
		}

		/// <summary>
		/// Source database object name, actually table name.
		/// </summary>
		public string SourceName {
			get;
			internal set;
		}


		/// <summary>
		/// Source alias.
		/// </summary>
		public string SourceAlias {
			get;
			internal set;
		}


		/// <summary>
		/// Entity column full path.
		/// </summary>
		public string Path {
			get {
				return _path;
			}
			// The regex splits at the last dot: "Account.Owner.Name" gives JoinPath
			// "Account.Owner" and SchemaColumnName "Name"; "Name" with no dot fails to match,
			// leaving JoinPath null and the whole path as the column name.
			set {
				_path = value;
				// Null or empty clears both derived parts, so JoinPath and SchemaColumnName never
				// go stale against Path.
				if (string.IsNullOrEmpty(value)) {
					_joinPath = null;
					_schemaColumnName = null;
				} else {
					Match match = _regexColumnPathPrefixAndSufix.Match(_path);
					if (match.Success) {
						_joinPath = match.Groups["Prefix"].Value;
						_schemaColumnName = match.Groups["Sufix"].Value;
					} else {
						_joinPath = null;
						_schemaColumnName = _path;
					}
				}
			}
		}

		/// <summary>
		/// Entity schema joins path.
		/// </summary>
		public string JoinPath {
			get {
				return _joinPath;
			}
		}

		/// <summary>
		/// Entity schema column name.
		/// </summary>
		public string SchemaColumnName {
			get {
				return _schemaColumnName;
			}
		}

		/// <summary>
		/// Entity root schema.
		/// </summary>
		public EntitySchema RootSchema {
			get;
			internal set;
		}

		/// <summary>
		/// Entity column.
		/// </summary>
		public EntitySchemaColumn SchemaColumn {
			// The column is looked up by Path on first read and kept; a null lookup result is not
			// remembered, so the lookup runs again on the next read.
			get {
				return _schemaColumn ?? (_schemaColumn = RootSchema.GetSchemaColumnByPath(Path));
			}
			internal set {
				_schemaColumn = value;
			}
		}

		/// <summary>
		/// Function.
		/// </summary>
		public EntitySchemaQueryFunction Function {
			get {
				return _function;
			}
			set {
				// The second test alone already detects a change; a null-to-null assignment counts
				// as unchanged and raises no events.
				bool changed = (_function != null && !_function.Equals(value)) || (!object.Equals(_function, value));
				if (changed) {
					EntitySchemaQueryPropertyBeforeChangedEventArgs<EntitySchemaQueryFunction> e = new EntitySchemaQueryPropertyBeforeChangedEventArgs<EntitySchemaQueryFunction>(_function, value);
					OnFunctionChanging(e);
					if (e.Cancel) {
						return;
					}
				}
				EntitySchemaQueryFunction oldValue = _function;
				_function = value;
				if (changed) {
					EntitySchemaQueryPropertyChangedEventArgs<EntitySchemaQueryFunction> e = new EntitySchemaQueryPropertyChangedEventArgs<EntitySchemaQueryFunction>(oldValue, value);
					OnFunctionChanged(e);
				}
			}
		}

		/// <summary>
		/// Is expression result of <see cref="EntitySchemaAggregationQueryFunction"/>.
		/// </summary>
		public bool IsAggregationFunction {
			// True only for a Function expression whose function is an aggregation function; a
			// Function type with a null function gives false.
			get {
				return ((ExpressionType == EntitySchemaQueryExpressionType.Function)
						&& (Function is EntitySchemaAggregationQueryFunction));
			}
		}

		/// <summary>
		/// Is sub query expression.
		/// </summary>
		public bool IsSubQuery {
			get {
				return (ExpressionType == EntitySchemaQueryExpressionType.SubQuery);
			}
		}

		/// <summary>
		/// Parameter value.
		/// </summary>
		public object ParameterValue {
			get {
				return _parameterValue;
			}
			set {
				// Equality goes through object.Equals, so boxed values compare by value: assigning
				// a new boxed 5 over an existing 5 raises no events.
				bool changed = (_parameterValue != null && !_parameterValue.Equals(value)) || (!object.Equals(_parameterValue, value));
				if (changed) {
					EntitySchemaQueryPropertyBeforeChangedEventArgs<object> e = new EntitySchemaQueryPropertyBeforeChangedEventArgs<object>(_parameterValue, value);
					OnParameterValueChanging(e);
					if (e.Cancel) {
						return;
					}
				}
				object oldValue = _parameterValue;
				_parameterValue = value;
				if (changed) {
					EntitySchemaQueryPropertyChangedEventArgs<object> e = new EntitySchemaQueryPropertyChangedEventArgs<object>(oldValue, value);
					OnParameterValueChanged(e);
				}
			}
		}

		/// <summary>
		/// Parameter value forced type.
		/// </summary>
		public DataValueType ParameterValueForcedType {
			get {
				return _parameterValueForcedType;
			}
			set {
				// Same change detection and cancel rule as ParameterValue; the forced type takes
				// precedence over the value's CLR type when the result type is computed.
				bool changed = (_parameterValueForcedType != null && !_parameterValueForcedType.Equals(value)) || (!object.Equals(_parameterValueForcedType, value));
				if (changed) {
					EntitySchemaQueryPropertyBeforeChangedEventArgs<DataValueType> e = new EntitySchemaQueryPropertyBeforeChangedEventArgs<DataValueType>(_parameterValueForcedType, value);
					OnParameterValueForcedTypeChanging(e);
					if (e.Cancel) {
						return;
					}
				}
				DataValueType oldValue = _parameterValueForcedType;
				_parameterValueForcedType = value;
				if (changed) {
					EntitySchemaQueryPropertyChangedEventArgs<DataValueType> e = new EntitySchemaQueryPropertyChangedEventArgs<DataValueType>(oldValue, value);
					OnParameterValueForcedTypeChanged(e);
				}
			}
		}

		public string DisplayValue { get; set; }

		/// <summary>
		/// Sub query.
		/// </summary>
		public EntitySchemaQuery SubQuery {
			get {
				return _subQuery;
			}
			// Assigning the same instance returns early and keeps the options; any other
			// assignment, null included, clears SubQueryOptions.
			set {
				if (_subQuery == value) {
					return;
				}
				_subQuery = value;
				SubQueryOptions = null;
			}
		}

		/// <summary>
		/// Sub query options.
		/// </summary>
		public EntitySchemaQueryOptions SubQueryOptions {
			// Only applied when a sub query is rendered; when null, the sub query builds its
			// select query without options.
			get;
			set;
		}


		/// <summary>
		/// Query column alias.
		/// </summary>
		public string QueryColumnAlias {
			get;
			internal set;
		}

		/// <summary>
		/// Parent query.
		/// </summary>
		public EntitySchemaQuery ParentQuery {
			get;
			set;
		}

		/// <summary>
		/// Arithmetic operation.
		/// </summary>
		public ArithmeticOperation ArithmeticOperation {
			get;
			set;
		}

		/// <summary>
		/// Left arithmetic operand or first arithmetic operand.
		/// </summary>
		public EntitySchemaQueryExpression LeftArithmeticOperand {
			get;
			set;
		}

		/// <summary>
		/// Right arithmetic operand or second arithmetic operand.
		/// </summary>
		public EntitySchemaQueryExpression RightArithmeticOperand {
			get;
			set;
		}

		#endregion

		#region Events

		/// <summary>
		/// Generates when <see cref="EntitySchemaQueryExpression.ExpressionType" /> property is changing (before change) event.
		/// </summary>
		public event EventHandler<EntitySchemaQueryExpressionTypeBeforeChangedEventArgs> ExpressionTypeChanging;

		/// <summary>
		/// Guard raised while ExpressionTypeChanging handlers run, so a handler that changes
		/// ExpressionType again does not cause the event to be raised recursively.
		/// </summary>
		private bool _isInExpressionTypeChanging;

		/// <summary>
		/// Indicates whether the <see cref="ExpressionTypeChanging" /> event is in process.
		/// </summary>
		public bool IsInExpressionTypeChanging {
			get {
				return _isInExpressionTypeChanging;
			}
		}

		/// <summary>
		/// Generates when <see cref="ExpressionTypeChanging" /> event is in process.
		/// <param name="e">Event arguments.</param>
		/// </summary>
		protected virtual void OnExpressionTypeChanging(EntitySchemaQueryExpressionTypeBeforeChangedEventArgs e) {
			// Returning early still lets the setter go on, so without handlers or during re-entry
			// the change is never cancelled.
			if (ExpressionTypeChanging == null || _isInExpressionTypeChanging) {
				return;
			}
			_isInExpressionTypeChanging = true;
			try {
				ExpressionTypeChanging(this, e);
			} finally {
				_isInExpressionTypeChanging = false;
			}
		}

		/// <summary>
		/// Generates when <see cref="EntitySchemaQueryExpression.ExpressionType" /> property is changed (after change) event.
		/// </summary>
		public event EventHandler<EntitySchemaQueryExpressionTypeChangedEventArgs> ExpressionTypeChanged;

		private bool _isInExpressionTypeChanged;

		/// <summary>
		/// Indicates whether the <see cref="ExpressionTypeChanged" /> event is in process.
		/// </summary>
		public bool IsInExpressionTypeChanged {
			get {
				return _isInExpressionTypeChanged;
			}
		}

		/// <summary>
		/// Generates when <see cref="ExpressionTypeChanged" /> event is in process.
		/// <param name="e">Event arguments.</param>
		/// </summary>
		protected virtual void OnExpressionTypeChanged(EntitySchemaQueryExpressionTypeChangedEventArgs e) {
			// Same re-entry guard as the before-event, applied to the after-event; the new value
			// is already stored when handlers run.
			if (ExpressionTypeChanged == null || _isInExpressionTypeChanged) {
				return;
			}
			_isInExpressionTypeChanged = true;
			try {
				ExpressionTypeChanged(this, e);
			} finally {
				_isInExpressionTypeChanged = false;
			}
		}

		/// <summary>
		/// Generates when <see cref="EntitySchemaQueryExpression.Function" /> property is changing (before change) event.
		/// </summary>
		public event EventHandler<EntitySchemaQueryPropertyBeforeChangedEventArgs<EntitySchemaQueryFunction>> FunctionChanging;

		private bool _isInFunctionChanging;

		/// <summary>
		/// Indicates whether the <see cref="FunctionChanging" /> event is in process.
		/// </summary>
		public bool IsInFunctionChanging {
			get {
				return _isInFunctionChanging;
			}
		}

		/// <summary>
		/// Generates when <see cref="FunctionChanging" /> event is in process.
		/// <param name="e">Event arguments.</param>
		/// </summary>
		protected virtual void OnFunctionChanging(EntitySchemaQueryPropertyBeforeChangedEventArgs<EntitySchemaQueryFunction> e) {
			// The Function, ParameterValue and ParameterValueForcedType events below follow the
			// same guard and finally pattern as the ExpressionType events.
			if (FunctionChanging == null || _isInFunctionChanging) {
				return;
			}
			_isInFunctionChanging = true;
			try {
				FunctionChanging(this, e);
			} finally {
				_isInFunctionChanging = false;
			}
		}

		/// <summary>
		/// Generates when <see cref="EntitySchemaQueryExpression.Function" /> property is changed (after change) event.
		/// </summary>
		public event EventHandler<EntitySchemaQueryPropertyChangedEventArgs<EntitySchemaQueryFunction>> FunctionChanged;

		private bool _isInFunctionChanged;

		/// <summary>
		/// Indicates whether the <see cref="FunctionChanged" /> event is in process.
		/// </summary>
		public bool IsInFunctionChanged {
			get {
				return _isInFunctionChanged;
			}
		}

		/// <summary>
		/// Generates when <see cref="FunctionChanged" /> event is in process.
		/// <param name="e">Event arguments.</param>
		/// </summary>
		protected virtual void OnFunctionChanged(EntitySchemaQueryPropertyChangedEventArgs<EntitySchemaQueryFunction> e) {
			if (FunctionChanged == null || _isInFunctionChanged) {
				return;
			}
			_isInFunctionChanged = true;
			try {
				FunctionChanged(this, e);
			} finally {
				_isInFunctionChanged = false;
			}
		}

		/// <summary>
		/// Generates when <see cref="EntitySchemaQueryExpression.ParameterValue" /> property is changing (before change) event.
		/// </summary>
		public event EventHandler<EntitySchemaQueryPropertyBeforeChangedEventArgs<object>> ParameterValueChanging;

		private bool _isInParameterValueChanging;

		/// <summary>
		/// Indicates whether the <see cref="ParameterValueChanging" /> event is in process.
		/// </summary>
		public bool IsInParameterValueChanging {
			get {
				return _isInParameterValueChanging;
			}
		}

		/// <summary>
		/// Generates when <see cref="ParameterValueChanging" /> event is in process.
		/// <param name="e">Event arguments.</param>
		/// </summary>
		protected virtual void OnParameterValueChanging(EntitySchemaQueryPropertyBeforeChangedEventArgs<object> e) {
			if (ParameterValueChanging == null || _isInParameterValueChanging) {
				return;
			}
			_isInParameterValueChanging = true;
			try {
				ParameterValueChanging(this, e);
			} finally {
				_isInParameterValueChanging = false;
			}
		}

		/// <summary>
		/// Generates when <see cref="EntitySchemaQueryExpression.ParameterValue" /> property is changed (after change) event.
		/// </summary>
		public event EventHandler<EntitySchemaQueryPropertyChangedEventArgs<object>> ParameterValueChanged;

		private bool _isInParameterValueChanged;

		/// <summary>
		/// Indicates whether the <see cref="ParameterValueChanged" /> event is in process.
		/// </summary>
		public bool IsInParameterValueChanged {
			get {
				return _isInParameterValueChanged;
			}
		}

		/// <summary>
		/// Generates when <see cref="ParameterValueChanged" /> event is in process.
		/// <param name="e">Event arguments.</param>
		/// </summary>
		protected virtual void OnParameterValueChanged(EntitySchemaQueryPropertyChangedEventArgs<object> e) {
			if (ParameterValueChanged == null || _isInParameterValueChanged) {
				return;
			}
			_isInParameterValueChanged = true;
			try {
				ParameterValueChanged(this, e);
			} finally {
				_isInParameterValueChanged = false;
			}
		}

		/// <summary>
		/// Generates when <see cref="EntitySchemaQueryExpression.ParameterValueForcedType" /> property is changing (before change) event.
		/// </summary>
		public event EventHandler<EntitySchemaQueryPropertyBeforeChangedEventArgs<DataValueType>> ParameterValueForcedTypeChanging;

		private bool _isInParameterValueForcedTypeChanging;

		/// <summary>
		/// Indicates whether the <see cref="ParameterValueForcedTypeChanging" /> event is in process.
		/// </summary>
		public bool IsInParameterValueForcedTypeChanging {
			get {
				return _isInParameterValueForcedTypeChanging;
			}
		}

		/// <summary>
		/// Generates when <see cref="ParameterValueForcedTypeChanging" /> event is in process.
		/// <param name="e">Event arguments.</param>
		/// </summary>
		protected virtual void OnParameterValueForcedTypeChanging(EntitySchemaQueryPropertyBeforeChangedEventArgs<DataValueType> e) {
			if (ParameterValueForcedTypeChanging == null || _isInParameterValueForcedTypeChanging) {
				return;
			}
			_isInParameterValueForcedTypeChanging = true;
			try {
				ParameterValueForcedTypeChanging(this, e);
			} finally {
				_isInParameterValueForcedTypeChanging = false;
			}
		}

		/// <summary>
		/// Generates when <see cref="EntitySchemaQueryExpression.ParameterValueForcedType" /> property is changed (after change) event.
		/// </summary>
		public event EventHandler<EntitySchemaQueryPropertyChangedEventArgs<DataValueType>> ParameterValueForcedTypeChanged;

		private bool _isInParameterValueForcedTypeChanged;

		/// <summary>
		/// Indicates whether the <see cref="ParameterValueForcedTypeChanged" /> event is in process.
		/// </summary>
		public bool IsInParameterValueForcedTypeChanged {
			get {
				return _isInParameterValueForcedTypeChanged;
			}
		}

		/// <summary>
		/// Generates when <see cref="ParameterValueForcedTypeChanged" /> event is in process.
		/// <param name="e">Event arguments.</param>
		/// </summary>
		protected virtual void OnParameterValueForcedTypeChanged(EntitySchemaQueryPropertyChangedEventArgs<DataValueType> e) {
			if (ParameterValueForcedTypeChanged == null || _isInParameterValueForcedTypeChanged) {
				return;
			}
			_isInParameterValueForcedTypeChanged = true;
			try {
				ParameterValueForcedTypeChanged(this, e);
			} finally {
				_isInParameterValueForcedTypeChanged = false;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Wraps a constant in a Parameter expression with a fresh UId; the double operator
		/// overloads use it for their right operand.
		/// </summary>
		private static EntitySchemaQueryExpression CreateParameterExpression(object parameterValue) {
			return new EntitySchemaQueryExpression(EntitySchemaQueryExpressionType.Parameter) {
				ParameterValue = parameterValue,
				UId = Guid.NewGuid()
			};
		}

		/// <summary>
		/// Uses the name of the schema that owns the column, which differs from SourceName when the
		/// column is reached through joins; without a column or parent schema it falls back to
		/// SourceName.
		/// </summary>
		private string GetSchemaColumnSourceName() {
			if (SchemaColumn == null || SchemaColumn.ParentMetaSchema == null) {
				return SourceName;
			}
			return SchemaColumn.ParentMetaSchema.Name;
		}

		private QueryColumnExpression GetLocalizationQueryColumnExpression(DBSecurityEngine dbSecurityEngine) {
			if (_localizationExpression != null) {
				return _localizationExpression;
			}
			string schemaColumnSourceName = GetSchemaColumnSourceName();
			// When the column may not be read, a constant null is cached and returned instead of
			// the is-null construction.
			if (!dbSecurityEngine.GetIsEntitySchemaColumnReadingAllowed(schemaColumnSourceName, SchemaColumnName)) {
				return _localizationExpression = Column.Const(null);
			}
			// Both copies set UseIsNullFunction to false, so rendering them goes to the plain
			// column branch of CreateQueryColumnExpression and does not loop back into this
			// method.
			EntitySchemaQueryExpression checkExpression = new EntitySchemaQueryExpression(this) {
				UseIsNullFunction = false
			};
			// The replacement copy gets a new UId, is marked not localizable and, when
			// ReplacementSourceAlias is set, points at that alias instead of the original source
			// alias.
			var replacementExpression = new EntitySchemaQueryExpression(this) {
				UseIsNullFunction = false,
				IsLocalizable = false,
				UId = Guid.NewGuid()
			};
			if (StringUtilities.IsNotNullOrEmpty(ReplacementSourceAlias)) {
				replacementExpression.SourceAlias = ReplacementSourceAlias;
			}
			// The wrapper carries this expression's QueryColumnAlias, so the rendered is-null
			// function has the same column alias as the plain column would.
			var expression = new EntitySchemaQueryExpression(
				new EntitySchemaIsNullQueryFunction(ParentQuery) {
					CheckExpression = checkExpression,
					ReplacementExpression = replacementExpression
				}) { QueryColumnAlias = QueryColumnAlias };
			_localizationExpression = expression.CreateQueryColumnExpression(dbSecurityEngine);
			return _localizationExpression;
		}

		/// <summary>
		/// Example: an Amount column times a parameter gives the Amount caption, then " * ", then
		/// the parameter caption; an operation outside the four cases throws.
		/// </summary>
		private string GetArithmeticExpressionCaption() {
			string result;

			switch (ArithmeticOperation) {
				case ArithmeticOperation.Addition:
					result = " + ";
					break;
				case ArithmeticOperation.Subtraction:
					result = " - ";
					break;
				case ArithmeticOperation.Multiplication:
					result = " * ";
					break;
				case ArithmeticOperation.Division:
					result = " / ";
					break;
				default:
					throw new UnsupportedTypeException(ArithmeticOperation.ToString());
			}

			// Both operands are dereferenced, so an expression built with a null operand throws
			// here.
			return LeftArithmeticOperand.GetCaption() + result + RightArithmeticOperand.GetCaption();
		}

		private DataValueType GetParameterResultDataValueType(DataValueTypeManager dataValueTypeManager) {
			// Throws only when neither a value nor a forced type exists; the exception message
			// receives SchemaColumnName.
			if (ParameterValue == null && ParameterValueForcedType == null) {
				throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core", "EntitySchemaQueryExpression.Exception.ParameterValueAndParameterValueTypeAreNull"),
					SchemaColumnName);
			}
			if (ParameterValueForcedType != null){
				return ParameterValueForcedType;
			}
			// Matching is by exact CLR type: a double such as the 1.5 from "expr * 1.5" maps to
			// "Float2", while a long or byte reaches the UnsupportedTypeException at the end.
			Type type = ParameterValue.GetType();
			if (type == typeof(string)) {
				return dataValueTypeManager.GetInstanceByName("Text");
			}
			if (type == typeof(int)) {
				return dataValueTypeManager.GetInstanceByName("Integer");
			}
			if (type == typeof(float) || type == typeof(double) || type == typeof(decimal)) {
				return dataValueTypeManager.GetInstanceByName("Float2");
			}
			if (type == typeof(bool)) {
				return dataValueTypeManager.GetInstanceByName("Boolean");
			}
			if (type == typeof(DateTime)) {
				return dataValueTypeManager.GetInstanceByName("DateTime");
			}
			if (type == typeof(Guid)) {
				return dataValueTypeManager.GetInstanceByName("Guid");
			}
			if (type == typeof(TimeSpan)) {
				return dataValueTypeManager.GetInstanceByName("Time");
			}
			throw new UnsupportedTypeException(type);
		}

		private DataValueType GetSubQueryResultDataValueType(DataValueTypeManager dataValueTypeManager) {
			if (SubQuery == null) {
				throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core", "EntitySchemaQueryExpression.Exception.ParameterValueIsNull"),
					"SubQuery");
			}
			DataValueType result = null;
			// Exactly one selecting column is allowed: the first sets the result, a second throws,
			// and columns with IsSelecting false are ignored.
			foreach (EntitySchemaQueryColumn schemaColumn in SubQuery.Columns) {
				if (!schemaColumn.IsSelecting) {
					continue;
				}
				if (result == null) {
					result = schemaColumn.GetResultDataValueType(dataValueTypeManager);
				} else {
					throw new InvalidObjectStateException();
				}
			}
			// Reached when the sub query selects no columns at all.
			if (result == null) {
				throw new InvalidObjectStateException("EntitySchemaQueryColumn.Exception.EmptySelectQueryColumns");
			}
			return result;
		}

		/// <summary>
		/// The left operand decides the type; for an Integer column times 1.5 the result is
		/// Integer, not Float2. The right operand is used only when the left is null.
		/// </summary>
		private DataValueType GetArithmeticOperationResultDataValueType(DataValueTypeManager dataValueTypeManager) {
			if (LeftArithmeticOperand != null) {
				return LeftArithmeticOperand.GetResultDataValueType(dataValueTypeManager);
			}
			if (RightArithmeticOperand != null) {
				return RightArithmeticOperand.GetResultDataValueType(dataValueTypeManager);
			}
			throw new InvalidObjectStateException(string.Format(CultureInfo.CurrentCulture,
				new LocalizableString("Norlelia.Core", "EntitySchemaQueryExpression.Exception.TwoParameterValuesAreNull"),
				ExpressionType.ToString(), "LeftArithmeticOperand", "RightArithmeticOperand"));
		}

		private DataValueTypeManager GetDataValueTypeManager(UserConnection userConnection) {
			// The manager is fetched from the first connection and cached, so later calls ignore
			// the connection they are given.
			return _dataValueTypeManager ?? (_dataValueTypeManager = userConnection.DataValueTypeManager);
		}

		private QueryColumnExpression CreateSchemaColumnQueryColumnExpression(DBSecurityEngine dbSecurityEngine) {
			// Fills in the source table and alias on first use and keeps them on the instance: the
			// alias is ParentQuery.RootSchemaAlias when set, otherwise the root schema name.
			if (StringUtilities.IsNullOrEmpty(SourceName)) {
				SourceName = RootSchema.Name;
				if ((ParentQuery != null) && StringUtilities.IsNotNullOrEmpty(ParentQuery.RootSchemaAlias)) {
					SourceAlias = ParentQuery.RootSchemaAlias;
				} else {
					SourceAlias = RootSchema.Name;
				}
			}
			QueryColumnExpression result;
			string schemaColumnSourceName = GetSchemaColumnSourceName();
			// A secure column in a query that hides secure values is rendered as a constant null
			// before any rights check.
			if ((ParentQuery != null) && ParentQuery.HideSecurityValue && SchemaColumn.DataValueType.IsSecure) {
				result = Column.Const(null);
			} else if ((ParentQuery != null)
				&& !ParentQuery.UseAdminRights
				|| dbSecurityEngine.GetIsEntitySchemaColumnReadingAllowed(schemaColumnSourceName, SchemaColumnName)) {
				result = new QueryColumnExpression(SourceAlias, SchemaColumnName);
			} else {
				result = Column.Const(null);
			}
			return result;
		}

		/// <summary>
		/// The parameter's value type comes from GetParameterResultDataValueType, so a value with
		/// no forced type and an unsupported CLR type throws here.
		/// </summary>
		private QueryColumnExpression CreateParameterQueryColumnExpression(DBSecurityEngine dbSecurityEngine) {
			return new QueryColumnExpression(
				new QueryParameter(ParameterValue) {
				ValueType = GetParameterResultDataValueType(GetDataValueTypeManager(dbSecurityEngine.UserConnection))
			});
		}

		private QueryColumnExpression CreateSubQueryQueryColumnExpression(DBSecurityEngine dbSecurityEngine) {
			if (SubQueryOptions == null) {
				return new QueryColumnExpression(SubQuery.GetSelectQuery(dbSecurityEngine.UserConnection));
			}
			return new QueryColumnExpression(SubQuery.GetSelectQuery(dbSecurityEngine.UserConnection, SubQueryOptions));
		}

		/// <summary>
		/// Operands are rendered recursively, so nested arithmetic becomes a nested query column
		/// expression tree; both operands must be non-null.
		/// </summary>
		private QueryColumnExpression CreateArithmeticOperationQueryColumnExpression(DBSecurityEngine dbSecurityEngine) {
			return new QueryColumnExpression(ArithmeticOperation,
				LeftArithmeticOperand.CreateQueryColumnExpression(dbSecurityEngine),
				RightArithmeticOperand.CreateQueryColumnExpression(dbSecurityEngine));
		}

		private string GetSchemaLocalizationJoinPath(string schemaName) {
			// The "Sys" prefix is added only when missing: "Contact" becomes "SysContactLcz" and
			// "SysAdminUnit" becomes "SysAdminUnitLcz".
			string isLczSchemaName = schemaName.StartsWith("Sys") ? schemaName + "Lcz" : "Sys" + schemaName + "Lcz";
			return string.Format("[{0}:RecordId]", isLczSchemaName);
		}

		private string GetSchemaLocalizationJoinPath(EntitySchema schema) {
			// The global setting chooses between the schema's own LocalizationSchemaName and the
			// name derived by the string overload.
			if (!GlobalAppSettings.UseEntitySchemaLczNaming) {
				return GetSchemaLocalizationJoinPath(schema.Name);
			}
			string isLczSchemaName = schema.LocalizationSchemaName;
			return string.Format("[{0}:RecordId]", isLczSchemaName);
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Called once per metadata entry; entries arrive in the order WriteMetaData writes them,
		/// which the cases below depend on.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case ExpressionTypePropertyName:
					// Reading the type goes through the property setter, so ExpressionType events
					// can fire during deserialization.
					ExpressionType = reader.GetEnumValue<EntitySchemaQueryExpressionType>();
					break;
				case IsBlockPropertyName:
					IsBlock = reader.GetBoolValue();
					break;
				case IsNegativePropertyName:
					IsNegative = reader.GetBoolValue();
					break;
				case SourceNamePropertyName:
					SourceName = reader.GetStringValue();
					break;
				case SourceAliasPropertyName:
					SourceAlias = reader.GetStringValue();
					break;
				case PathPropertyName:
					Path = reader.GetStringValue();
					break;
				case QueryColumnAliasPropertyName:
					QueryColumnAlias = reader.GetStringValue();
					break;
				case FunctionTypeNamePropertyName:
					_functionTypeName = reader.GetStringValue();
					break;
				case ParameterValueForcedTypePropertyName:
					// An empty UId means no forced type was stored; otherwise the type is looked
					// up through RootSchema's manager provider, so RootSchema must already be set.
					Guid parameterValueForcedTypeUId = reader.GetGuidValue();
					if (!parameterValueForcedTypeUId.Equals(Guid.Empty)) {
						var parameterValueForcedTypeManager = RootSchema.Manager.Provider.GetManager("DataValueTypeManager") as DataValueTypeManager; 
						ParameterValueForcedType = parameterValueForcedTypeManager.GetInstanceByUId(parameterValueForcedTypeUId);
					}
					break;
				case ParameterValueTypeUIdPropertyName:
					_parameterValueTypeUId = reader.GetGuidValue();
					break;
				case ParameterValuePropertyName:
					string parameterValue = reader.GetStringValue();
					if (!string.IsNullOrEmpty(parameterValue)) {
						Type entitySchemaManagerSchemaParameterType;
						// The target type comes from the forced type if one was read, else from
						// the UId read earlier under ParameterValueTypeUIdPropertyName; an empty
						// stored string leaves ParameterValue unchanged.
						if (ParameterValueForcedType == null) {
							var schemaParameterManager = RootSchema.Manager.Provider.GetManager("DataValueTypeManager") as DataValueTypeManager;
							Type schemaParameterType = schemaParameterManager.GetInstanceByUId(_parameterValueTypeUId).ValueType;
							entitySchemaManagerSchemaParameterType = schemaParameterType;
						} else {
							entitySchemaManagerSchemaParameterType = ParameterValueForcedType.ValueType;
						}
						// When the resolved data value type has no CLR value type, the raw string
						// is kept as the parameter value.
						ParameterValue = entitySchemaManagerSchemaParameterType == null
							? parameterValue : DataTypeUtilities.ValueAsType(parameterValue, entitySchemaManagerSchemaParameterType);
					}
					break;
				case FunctionPropertyName:
					// Depends on the type name read earlier; any other name leaves Function as it
					// was, and while it is still null the nested object is not entered.
					switch (_functionTypeName) {
						case "EntitySchemaAggregationQueryFunction":
							Function = new EntitySchemaAggregationQueryFunction(ParentQuery);
							break;
						case "EntitySchemaIsNullQueryFunction":
							Function = new EntitySchemaIsNullQueryFunction(ParentQuery);
							break;
					}
					if (Function != null) {
						// ReadInto and ReadOut bracket the nested object, so the nested reader
						// consumes only the function's own entries and the outer loop resumes
						// after them.
						reader.ReadInto();
						Function.ReadMetaData(reader);
						reader.ReadOut();
					}
					break;
				case ArithmeticOperationPropertyName:
					ArithmeticOperation = reader.GetEnumValue<ArithmeticOperation>();
					break;
				case LeftArithmeticOperandPropertyName:
					// Each operand is a fresh expression filled from its own nested object, which
					// mirrors the recursive write in WriteMetaData.
					LeftArithmeticOperand = new EntitySchemaQueryExpression();
					reader.ReadInto();
					LeftArithmeticOperand.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case RightArithmeticOperandPropertyName:
					RightArithmeticOperand = new EntitySchemaQueryExpression();
					reader.ReadInto();
					RightArithmeticOperand.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Collects schema-column expressions that need joins, meaning those with a non-empty
		/// JoinPath, and walks into functions, sub queries and both operands; Parameter expressions
		/// add nothing.
		/// </summary>
		internal void AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions) {
			switch (_expressionType) {
				case EntitySchemaQueryExpressionType.SchemaColumn:
					if (!string.IsNullOrEmpty(JoinPath)) {
						expressions.Add(this);
					}
					break;
				case EntitySchemaQueryExpressionType.Function:
					if (Function != null) {
						Function.AddUsingJoinedExpressions(expressions);
					}
					break;
				case EntitySchemaQueryExpressionType.SubQuery:
					if (SubQuery != null) {
						SubQuery.AddUsingJoinedExpressions(expressions);
					}
					break;
				case EntitySchemaQueryExpressionType.ArithmeticOperation:
					if (LeftArithmeticOperand != null) {
						LeftArithmeticOperand.AddUsingJoinedExpressions(expressions);
					}
					if (RightArithmeticOperand != null) {
						RightArithmeticOperand.AddUsingJoinedExpressions(expressions);
					}
					break;
			}
		}

		#endregion

		#region Operators: Public

		/// <summary>
		/// Addition for both expressions. Creates new <see cref="EntitySchemaQueryExpression"/>.
		/// </summary>
		/// <param name="leftOperand">Left operand.</param>
		/// <param name="rightOperand">Right operand.</param>
		/// <returns><see cref="EntitySchemaQueryExpression"/>.</returns>
		public static EntitySchemaQueryExpression operator +(EntitySchemaQueryExpression leftOperand, EntitySchemaQueryExpression rightOperand) {
			return new EntitySchemaQueryExpression(ArithmeticOperation.Addition, leftOperand, rightOperand);
		}

		/// <summary>
		/// Addition for left expression and <see cref="Double"/> value. Creates new <see cref="EntitySchemaQueryExpression"/>.
		/// </summary>
		/// <param name="leftOperand">Left operand.</param>
		/// <param name="rightOperand">Right operand.</param>
		/// <returns><see cref="EntitySchemaQueryExpression"/>.</returns>
		public static EntitySchemaQueryExpression operator +(EntitySchemaQueryExpression leftOperand, double rightOperand) {
			// The double overloads accept only a right-hand number; the number becomes a Parameter
			// expression whose type resolves to "Float2".
			return new EntitySchemaQueryExpression(ArithmeticOperation.Addition, leftOperand,
				CreateParameterExpression(rightOperand));
		}

		/// <summary>
		/// Subtraction for both expressions. Creates new <see cref="EntitySchemaQueryExpression"/>.
		/// </summary>
		/// <param name="leftOperand">Left operand.</param>
		/// <param name="rightOperand">Right operand.</param>
		/// <returns><see cref="EntitySchemaQueryExpression"/>.</returns>
		public static EntitySchemaQueryExpression operator -(EntitySchemaQueryExpression leftOperand, EntitySchemaQueryExpression rightOperand) {
			return new EntitySchemaQueryExpression(ArithmeticOperation.Subtraction, leftOperand, rightOperand);
		}

		/// <summary>
		/// Subtraction for left expression and <see cref="Double"/> value. Creates new <see cref="EntitySchemaQueryExpression"/>.
		/// </summary>
		/// <param name="leftOperand">Left operand.</param>
		/// <param name="rightOperand">Right operand.</param>
		/// <returns><see cref="EntitySchemaQueryExpression"/>.</returns>
		public static EntitySchemaQueryExpression operator -(EntitySchemaQueryExpression leftOperand, double rightOperand) {
			return new EntitySchemaQueryExpression(ArithmeticOperation.Subtraction, leftOperand,
				CreateParameterExpression(rightOperand));
		}

		/// <summary>
		/// Multiplication for both expressions. Creates new <see cref="EntitySchemaQueryExpression"/>.
		/// </summary>
		/// <param name="leftOperand">Left operand.</param>
		/// <param name="rightOperand">Right operand.</param>
		/// <returns><see cref="EntitySchemaQueryExpression"/>.</returns>
		public static EntitySchemaQueryExpression operator *(EntitySchemaQueryExpression leftOperand, EntitySchemaQueryExpression rightOperand) {
			return new EntitySchemaQueryExpression(ArithmeticOperation.Multiplication, leftOperand, rightOperand);
		}

		/// <summary>
		/// Multiplication for left expression and <see cref="Double"/> value. Creates new <see cref="EntitySchemaQueryExpression"/>.
		/// </summary>
		/// <param name="leftOperand">Left operand.</param>
		/// <param name="rightOperand">Right operand.</param>
		/// <returns><see cref="EntitySchemaQueryExpression"/>.</returns>
		public static EntitySchemaQueryExpression operator *(EntitySchemaQueryExpression leftOperand, double rightOperand) {
			return new EntitySchemaQueryExpression(ArithmeticOperation.Multiplication, leftOperand,
				CreateParameterExpression(rightOperand));
		}

		/// <summary>
		/// Division for both expressions. Creates new <see cref="EntitySchemaQueryExpression"/>.
		/// </summary>
		/// <param name="leftOperand">Left operand.</param>
		/// <param name="rightOperand">Right operand.</param>
		/// <returns><see cref="EntitySchemaQueryExpression"/>.</returns>
		public static EntitySchemaQueryExpression operator /(EntitySchemaQueryExpression leftOperand, EntitySchemaQueryExpression rightOperand) {
			return new EntitySchemaQueryExpression(ArithmeticOperation.Division, leftOperand, rightOperand);
		}

		/// <summary>
		/// Division for left expression and <see cref="Double"/> value. Creates new <see cref="EntitySchemaQueryExpression"/>.
		/// </summary>
		/// <param name="leftOperand">Left operand.</param>
		/// <param name="rightOperand">Right operand.</param>
		/// <returns><see cref="EntitySchemaQueryExpression"/>.</returns>
		public static EntitySchemaQueryExpression operator /(EntitySchemaQueryExpression leftOperand, double rightOperand) {
			return new EntitySchemaQueryExpression(ArithmeticOperation.Division, leftOperand,
				CreateParameterExpression(rightOperand));
		}

		/// <summary>
		/// Example: "Account.Owner.Name" returns "Account.Owner"; "Name" returns an empty string,
		/// unlike the Path setter, which stores null in that case.
		/// </summary>
		public static string GetJoinPath(string columnPath) {
			if (string.IsNullOrEmpty(columnPath)) {
				throw new ArgumentNullOrEmptyException("columnPath");
			}
			Match match = _regexColumnPathPrefixAndSufix.Match(columnPath);
			if (match.Success) {
				return match.Groups["Prefix"].Value;
			}
			return string.Empty;
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Each value is passed together with its default: the SchemaColumn type, false, the
			// empty string, an empty Guid or the Addition operation.
			writer.WriteValue(ExpressionTypePropertyName, ExpressionType, EntitySchemaQueryExpressionType.SchemaColumn);
			writer.WriteValue(IsBlockPropertyName, IsBlock, false);
			writer.WriteValue(IsNegativePropertyName, IsNegative, false);
			writer.WriteValue(SourceNamePropertyName, SourceName, string.Empty);
			writer.WriteValue(SourceAliasPropertyName, SourceAlias, string.Empty);
			writer.WriteValue(PathPropertyName, Path, string.Empty);
			if (Function != null) {
				// The runtime class name is written before the function object because
				// ApplyMetaDataValue needs it to pick the class when the object arrives.
				var functionName = Function.GetType().Name;
				writer.WriteValue(FunctionTypeNamePropertyName, functionName, string.Empty);
			}
			if (ParameterValueForcedType != null) {
				// The forced type and the value type UId are written before the value, since
				// ApplyMetaDataValue needs one of them to convert the stored value.
				writer.WriteValue(ParameterValueForcedTypePropertyName, ParameterValueForcedType.UId, Guid.Empty);	
			}
			if (ParameterValue != null) {
				if (ParameterValueForcedType == null) {
					// Without a forced type, the UId comes from GetResultDataValueType, which
					// switches on ExpressionType, so RootSchema must be set for the manager
					// lookup.
					var valueTypeManager = RootSchema.Manager.Provider.GetManager("DataValueTypeManager") as DataValueTypeManager;
					var resultValueType = GetResultDataValueType(valueTypeManager);
					var resultValueTypeId = resultValueType.UId;
					writer.WriteValue(ParameterValueTypeUIdPropertyName, resultValueTypeId, Guid.Empty);	
				}
				// The value is written together with its runtime CLR type.
				writer.WriteValue(ParameterValuePropertyName, ParameterValue.GetType(), ParameterValue, null);
			}
			writer.WriteValue(QueryColumnAliasPropertyName, QueryColumnAlias, string.Empty);
			if (Function != null) {
				writer.WriteStartObject(FunctionPropertyName);
				Function.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (SubQuery != null) {
				writer.WriteStartObject(SubQueryPropertyName);
				writer.WriteFinishObject();
			}
			writer.WriteValue(ArithmeticOperationPropertyName, ArithmeticOperation, ArithmeticOperation.Addition);
			// Operands are written recursively as nested objects, so a whole arithmetic tree is
			// stored in one pass.
			if (LeftArithmeticOperand != null) {
				writer.WriteStartObject(LeftArithmeticOperandPropertyName);
				LeftArithmeticOperand.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (RightArithmeticOperand != null) {
				writer.WriteStartObject(RightArithmeticOperandPropertyName);
				RightArithmeticOperand.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		/// <summary>
		/// Uses the copy constructor, which clones the function, sub query and operands but shares
		/// ParentQuery.
		/// </summary>
		public override object Clone() {
			return new EntitySchemaQueryExpression(this);
		}

		/// <summary>
		/// Creates the representation of a query column expression.
		/// </summary>
		/// <returns>The representation of a query column expression.</returns>
		public QueryColumnExpression CreateQueryColumnExpression(DBSecurityEngine dbSecurityEngine) {
			QueryColumnExpression queryColumnExpression;
			switch (ExpressionType) {
				case EntitySchemaQueryExpressionType.SchemaColumn:
					// The is-null form is used only when the column is localizable and
					// UseIsNullFunction is set; the copies it builds turn the flag off, which ends
					// the recursion.
					if (IsLocalizable && UseIsNullFunction) {
						queryColumnExpression = GetLocalizationQueryColumnExpression(dbSecurityEngine);
					} else {
						queryColumnExpression = CreateSchemaColumnQueryColumnExpression(dbSecurityEngine);
					}
					break;
				case EntitySchemaQueryExpressionType.Function:
					// A Function expression with a null Function throws here; Parameter, SubQuery
					// and ArithmeticOperation each delegate to their private builder.
					queryColumnExpression = Function.CreateQueryColumnExpression(dbSecurityEngine);
					break;
				case EntitySchemaQueryExpressionType.Parameter:
					queryColumnExpression = CreateParameterQueryColumnExpression(dbSecurityEngine);
					break;
				case EntitySchemaQueryExpressionType.SubQuery:
					queryColumnExpression = CreateSubQueryQueryColumnExpression(dbSecurityEngine);
					break;
				case EntitySchemaQueryExpressionType.ArithmeticOperation:
					queryColumnExpression = CreateArithmeticOperationQueryColumnExpression(dbSecurityEngine);
					break;
				default:
					throw new UnsupportedTypeException(ExpressionType.ToString());
			}
			// Alias and flags are stamped on every result, including the cached localization
			// expression, which is therefore updated in place on each call.
			queryColumnExpression.Alias = QueryColumnAlias;
			queryColumnExpression.IsBlock = IsBlock;
			queryColumnExpression.IsNegative = IsNegative;
			return queryColumnExpression;
		}

		/// <summary>
		/// Retrieves the result data value type.
		/// </summary>
		/// <param name="dataValueTypeManager">Data value type manager.</param>
		/// <returns>Result data value type.</returns>
		public DataValueType GetResultDataValueType(DataValueTypeManager dataValueTypeManager) {
			switch (ExpressionType) {
				case EntitySchemaQueryExpressionType.SchemaColumn:
					// Column types come straight from the schema column, which may be looked up by
					// Path on this access.
					return SchemaColumn.DataValueType;
				case EntitySchemaQueryExpressionType.Function:
					return Function.GetResultDataValueType(dataValueTypeManager);
				case EntitySchemaQueryExpressionType.Parameter:
					return GetParameterResultDataValueType(dataValueTypeManager);
				case EntitySchemaQueryExpressionType.SubQuery:
					return GetSubQueryResultDataValueType(dataValueTypeManager);
				case EntitySchemaQueryExpressionType.ArithmeticOperation:
					return GetArithmeticOperationResultDataValueType(dataValueTypeManager);
				default:
					throw new UnsupportedTypeException(ExpressionType.ToString());
			}
		}

		/// <summary>
		/// Returns localizable expression caption.
		/// </summary>
		public string GetCaption() {
			switch (ExpressionType) {
				case EntitySchemaQueryExpressionType.SchemaColumn:
					// A lookup column with no join path shows its own caption; with a join path,
					// and when SchemaColumnName differs from the column's ColumnValueName, the
					// caption of the join path is shown instead.
					if (SchemaColumn.IsLookupType) {
						if (string.IsNullOrEmpty(JoinPath)) {
							return SchemaColumn.Caption;
						}
						if(SchemaColumn.ColumnValueName != SchemaColumnName) {
							return RootSchema.GetSchemaColumnFullCaptionByPath(JoinPath, ".");
						}
					}
					// Otherwise the full caption chain along Path is joined with dots.
					return RootSchema.GetSchemaColumnFullCaptionByPath(Path, ".");
				case EntitySchemaQueryExpressionType.Function:
					return Function.GetCaption();
				case EntitySchemaQueryExpressionType.Parameter:
					return new LocalizableString("Norlelia.Core", "EntitySchemaQueryExpression.ParameterCaption");
				case EntitySchemaQueryExpressionType.SubQuery:
					return SubQuery.Caption;
				case EntitySchemaQueryExpressionType.ArithmeticOperation:
					return GetArithmeticExpressionCaption();
				default:
					throw new UnsupportedTypeException(ExpressionType.ToString());
			}
		}

		#endregion

		/// <summary>
		/// The greedy Prefix group makes the split happen at the last dot, and both groups need at
		/// least one character, so "a." or ".b" do not match.
		/// </summary>
		private static readonly Regex _regexColumnPathPrefixAndSufix = new Regex(@"(?<Prefix>.+)\.(?<Sufix>.+)$");
	}


	#endregion

}
