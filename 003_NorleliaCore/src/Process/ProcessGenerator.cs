namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.ObjectModel;
	using Norlelia.Common;
	using Norlelia.Core.CodeGeneration;
	using MethodCollectionItem = Norlelia.Core.CodeGeneration.CodeGenerator.MethodCollectionItem;

	#endregion

	#region Class: ProcessGenerator

	/// <summary>
	/// Helpers shared by the code generators of processes and process user tasks: names of the
	/// generated classes and the code that reads and writes parameter values.
	/// </summary>
	public class ProcessGenerator
	{

		#region Methods: Public

		/// <summary>
		/// Name of the generated class of a process element: the element name followed by
		/// "FlowElement".
		/// </summary>
		public static string GetProcessElementClassName(ProcessSchemaFlowElement element) {
			return element.Name + "FlowElement";
		}

		/// <summary>
		/// Name of the generated class of the process that holds the element.
		/// </summary>
		public static string GetFlowNodeSchemaName(ProcessSchemaFlowElement element) {
			return element.ProcessSchema.Name;
		}

		/// <summary>
		/// Finds the lane with the given identifier in the pools of the process.
		/// </summary>
		public static ProcessSchemaLane FindProcessSchemaLane(ProcessSchema processSchema, Guid laneUId) {
			foreach (ProcessSchemaLaneSet laneSet in processSchema.LaneSets) {
				ProcessSchemaLane lane = laneSet.Lanes.FindByUId(laneUId);
				if (lane != null) {
					return lane;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds a parameter of the process by its identifier.
		/// </summary>
		public static ProcessSchemaParameter FindParameter(Guid parameterUId, ProcessSchema processSchema) {
			return processSchema.Parameters.FindByUId(parameterUId);
		}

		/// <summary>
		/// Adds the Assign method of the generated class of an element: it copies the element from
		/// another instance of the same class.
		/// </summary>
		public static void WriteMethodAssign(Collection<MethodCollectionItem> methods, string className,
				ProcessSchemaFlowElement element) {
			var methodBody = new Collection<string> {
				"base.Assign(processElement);",
				string.Format("var source = processElement as {0};", className),
				"if (source == null) {",
				"\treturn;",
				"}",
				"Name = source.Name;"
			};
			methods.Add(new MethodCollectionItem("Assign", true, string.Empty, "ProcessFlowElement processElement",
				false, string.Empty, methodBody));
		}

		/// <summary>
		/// Makes the bodies of ApplyPropertiesDataValues and WritePropertiesData of a user task
		/// class: every parameter of the task's own is written under its name and read back from it.
		/// </summary>
		public void GenerateMethodsApplyAndWritePropertyValues(ProcessUserTaskSchema schema,
				Collection<string> applyMetaDataMethodBody, Collection<string> writePropertiesDataMethodBody) {
			foreach (ProcessSchemaParameter parameter in schema.Parameters) {
				if (parameter.CreatedInSchemaUId != Guid.Empty && parameter.CreatedInSchemaUId != schema.UId) {
					continue;
				}
				DataValueType dataValueType = parameter.DataValueType;
				if (dataValueType == null) {
					continue;
				}
				string typeName = GeneratorUtilities.GenerateTypeAlias(dataValueType.ValueType);
				writePropertiesDataMethodBody.Add(string.Format(
					"writer.WriteValue(\"{0}\", typeof({1}), {0}, null);", parameter.Name, typeName));
				applyMetaDataMethodBody.Add(string.Format("\tcase \"{0}\":", parameter.Name));
				applyMetaDataMethodBody.Add(string.Format("\t\t{0} = reader.GetValue<{1}>();", parameter.Name, typeName));
				applyMetaDataMethodBody.Add("\tbreak;");
			}
			if (applyMetaDataMethodBody.Count > 0) {
				applyMetaDataMethodBody.Insert(0, "base.ApplyPropertiesDataValues(reader);");
				applyMetaDataMethodBody.Insert(1, "switch (reader.CurrentName) {");
				applyMetaDataMethodBody.Add("}");
			}
		}

		#endregion

	}

	#endregion

}
