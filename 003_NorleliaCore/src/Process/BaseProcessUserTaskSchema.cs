namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: BaseProcessUserTaskSchema

	/// <summary>
	/// Base schema of processes and process user tasks: a schema with parameters.
	/// </summary>
	[DesignModeProperty(Name = "Parameters", UsageType = DesignModeUsageType.None, MetaPropertyName = ParametersMetaIndex)]
	public abstract class BaseProcessUserTaskSchema : Schema
	{

		#region Constants: Private

		private const string ParametersMetaIndex = "BK2";

		#endregion

		#region Fields: Private

		private ProcessSchemaParameterCollection _parameters;
		private DataValueTypeManager _dataValueTypeManager;

		#endregion

		#region Constructors: Protected

		protected BaseProcessUserTaskSchema(ISchemaManager schemaManager) : base(schemaManager) { }

		protected BaseProcessUserTaskSchema(BaseProcessUserTaskSchema source) : base(source) {
			if (source._parameters != null) {
				_parameters = new ProcessSchemaParameterCollection(source._parameters) {
					ParentMetaSchema = this
				};
			}
			_dataValueTypeManager = source._dataValueTypeManager;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Schema parameters.
		/// </summary>
		public ProcessSchemaParameterCollection Parameters {
			get {
				return _parameters ?? (_parameters = new ProcessSchemaParameterCollection {
					ParentMetaSchema = this
				});
			}
		}

		/// <summary>
		/// Manager of the data value types of the parameters.
		/// </summary>
		public DataValueTypeManager DataValueTypeManager {
			get {
				// The data value types are an application manager, as for the entity schemas.
				if (_dataValueTypeManager == null && SchemaManager?.AppConnection != null) {
					_dataValueTypeManager = (DataValueTypeManager)AppManagerProvider.GetManager("DataValueTypeManager");
				}
				return _dataValueTypeManager;
			}
			set {
				_dataValueTypeManager = value;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Sets the fixed properties of a newly created schema.
		/// </summary>
		protected virtual void InitializeProperties() { }

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			if (reader.CurrentName == ParametersMetaIndex) {
				reader.ReadInto();
				Parameters.ReadMetaData(reader);
				reader.ReadOut();
			}
		}

		#endregion

		#region Methods: Public

		public override void InitializeLocalizableValues(string resourceManagerName, string resourceGroupName = null) {
			base.InitializeLocalizableValues(resourceManagerName, resourceGroupName);
			foreach (ProcessSchemaParameter parameter in Parameters) {
				parameter.InitializeLocalizableValues(Storage, resourceManagerName,
					StringUtilities.ConcatIfNotEmpty(new[] { resourceGroupName, "Parameters", parameter.Name }, "."));
			}
		}

		public override void GetLocalizableValues(ICollection<LocalizableValue> values, bool includeInherited) {
			base.GetLocalizableValues(values, includeInherited);
			foreach (ProcessSchemaParameter parameter in Parameters) {
				parameter.GetLocalizableValues(values, includeInherited);
			}
		}

		public override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			foreach (ProcessSchemaParameter parameter in Parameters) {
				parameter.LoadLocalizableValues();
			}
		}

		/// <summary>
		/// Returns the entity schema whose columns the parameter value expressions of the schema
		/// may use: the entity schema of the schema.
		/// </summary>
		public Norlelia.Core.Entities.EntitySchema GetParameterExpressionsEntitySchema() {
			Guid entitySchemaUId = (this as ProcessUserTaskSchema)?.EntitySchemaUId
				?? (this as BaseProcessSchema)?.EntitySchemaUId ?? Guid.Empty;
			if (entitySchemaUId == Guid.Empty) {
				return null;
			}
			var entitySchemaManager = (Norlelia.Core.Entities.EntitySchemaManager)SchemaManagerProvider
				.GetManager("EntitySchemaManager");
			return entitySchemaManager.FindInstanceByUId(entitySchemaUId);
		}

		/// <summary>
		/// Adds the schema and all its nested items to <paramref name="metaItems"/>.
		/// </summary>
		public virtual void GetMetaItems(ICollection<IMetaItem> metaItems) {
			Parameters.GetMetaItems(metaItems);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			if (_parameters != null && _parameters.Count > 0) {
				writer.WriteStartCollection(ParametersMetaIndex);
				_parameters.WriteMetaData(writer);
				writer.WriteFinishCollection();
			}
		}

		#endregion

	}

	#endregion

}
