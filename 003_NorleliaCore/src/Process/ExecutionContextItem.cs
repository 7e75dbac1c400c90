/*
 * Defines a process schema parameter whose only design-time editable property is Body, shown as a
 * script editor, while the attributes hide the inherited parameter properties from the designer.
 * Body keeps no field of its own and reads and writes the inherited SourceValue.
 */
namespace Norlelia.Core.Process
{
	#region Class: ExecutionContextItem

	/// <summary>
	/// Describes the configuration element of the execution context.
	/// </summary>
	[DesignModeProperty(Name = "IsPerformer", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "IsValueSerializable", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "Group", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "DataValueType", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "ReferenceSchemaUId", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "Direction", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "IsResult", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "IsRequired", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "SourceValue", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "Body", DefValue = "", UsageType = DesignModeUsageType.General,
	Editor = "xtype=memoedit;height=440;margin=1;isScriptEditor=true;")]
	public class ExecutionContextItem : ProcessSchemaParameter
	{
		#region Constructors: Public

		public ExecutionContextItem() { }

		public ExecutionContextItem(DataValueType dataValueType) : base(dataValueType) { }

		public ExecutionContextItem(ProcessSchema processSchema) : base(processSchema) { }

		public ExecutionContextItem(ProcessSchemaParameter source) : base(source) { }

		#endregion

		#region Properties: Public

		public virtual string Body {
			get {
				return SourceValue.Value;
			}

			set {
				SourceValue.Value = value;
				// The value source follows the text: for example "x = 1" marks the source as Code,
				// while null or "" marks it as None, so an empty body never counts as code.
				SourceValue.Source = string.IsNullOrEmpty(value)
						? ProcessSchemaParameterValueSource.None
						: ProcessSchemaParameterValueSource.Code;
			}
		}

		#endregion
	}

	#endregion
}
