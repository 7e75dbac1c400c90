/*
 * Generates the C# source of a process class and turns parameter meta paths into code or display
 * paths. WriteProcessCode first fills statement collections for the constructor, PrepareStart,
 * ProcessQueue, ThrowEvent and OnExecuted. It then lets helper methods append element-specific
 * lines to them, closes the switch blocks, and only at the end writes the properties and the
 * private, protected and public methods. GetPropertyPathByMetaPath walks a dot-separated meta path
 * segment by segment while tracking the current element, parameter and type, so each segment is
 * resolved in the context of the ones before it.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.Entities;
	#region Class: ProcessSchemaGeneratorNew

	public partial class ProcessSchemaGeneratorNew : SchemaCodeGenerator<ProcessSchema>
	{

		#region Methods: Public

		/// <summary>
		/// The order of calls matters: the collections must be complete before they are handed to
		/// the Write* methods. Structural lines such as the closing braces are added only after
		/// WriteElementsProcessCode has appended its cases.
		/// </summary>
		public virtual void WriteProcessCode(GeneratorContext context, SchemaCodeGeneratorResource<ProcessSchema> resource,
			GeneratorTokenVisibility sourceVisibility) {
			var schema = resource.Item;
			var headerStatement = new Collection<string>();
			// PrepareStart always begins by binding the executing context to this process; element
			// initialization lines are appended after this one.
			var propertyInitializeBody = new Collection<string>() { "context.Process = this;" };
			var threadCompleteStatements = new Collection<string>();
			// The generated ProcessQueue runs the base queue and returns at once if no tasks
			// remain. Otherwise it switches on the name of the next queued task.
			// WriteElementsProcessCode adds the cases, and the switch is closed further down.
			var executeMethodBody = new Collection<string>() {
				"bool result = base.ProcessQueue(context);",
				"if (context.QueueTasks.Count == 0) {",
				"\treturn result;",
				"}",
				"switch (context.QueueTasks.Peek()) {"
			};
			var throwEventeStatements = new Collection<string>();

			// Closes any regions left open before the class region starts, but only for public
			// output.
			if (sourceVisibility == GeneratorTokenVisibility.Public) {
				context.CloseOpenedTokens(GeneratorTokenType.Region);
			}
			WriteClassRegion(context, resource.Name, sourceVisibility);
			WriteClassName(context, resource.Name, resource.ParentFullName, false, resource.IsGeneric,
				resource.GenericTypeParameter, resource.GenericConstraint, sourceVisibility, GetExcludeDocumentationSection());

			// The generated constructor calls InitializeMetaPathParameterValues; that method is
			// added to the protected methods later by AddInitializeMetaPathParameterValuesMethod.
			headerStatement.Add("InitializeMetaPathParameterValues();");

			var propertyCollection = new Collection<CodeGenerator.PropertyCollectionItem>();
			// InternalSchemaUId returns the owner schema UId as a literal, and it is written with
			// private visibility.
			var protectedPropertyCollection = new Collection<CodeGenerator.PropertyCollectionItem>() {
				new CodeGenerator.PropertyCollectionItem("InternalSchemaUId", "Guid", new Collection<string> {
					string.Format("return {0};", GeneratorUtilities.GenerateValue(GetOwnerSchemaUId(schema)))
				})
			};
			var methodCollection = new Collection<CodeGenerator.MethodCollectionItem>();
			var protectedMethodCollection = new Collection<CodeGenerator.MethodCollectionItem>();
			var privateMethodCollection = new Collection<CodeGenerator.MethodCollectionItem>();

			// Runs before properties and element code are generated, so every later step that
			// reads the schema runs after it.
			InsertProcessTokens(schema);
			WriteProcessProperties(context, schema, propertyCollection);
			PrepareStartMethodBody(resource, headerStatement, propertyInitializeBody, propertyCollection);
			WriteConstructor(context, resource.Name, GeneratorTokenVisibility.Public, "UserConnection userConnection", true,
				"userConnection", headerStatement);

			WriteProcessUserDefinedMethods(schema, methodCollection);
			WriteElementsProcessCode(schema, executeMethodBody, threadCompleteStatements, throwEventeStatements,
				propertyInitializeBody);
			// The message switch is emitted only when some element contributed cases.
			// base.ThrowEvent is appended in every case, so with no cases the body is just that
			// call, followed by ProcessQueue for embedded processes.
			if (throwEventeStatements.Count > 0) {
				throwEventeStatements.Insert(0, "switch(message) {");
				throwEventeStatements.Add("}");
			}
			throwEventeStatements.Add("base.ThrowEvent(context, message);");
			//Ensure triggering of the process request only in embedded processes
			if (IsEmbeddedProcessSchemaGenerator) {
				throwEventeStatements.Add("ProcessQueue(context);");
			}
			// Same pattern for OnExecuted, whose cases are keyed by e.Context.SenderName; an empty
			// switch is never emitted.
			if (threadCompleteStatements.Count > 0) {
				threadCompleteStatements.Insert(0, "switch (e.Context.SenderName) {");
				threadCompleteStatements.Add("}");
			}
			//Ensure triggering of the process request only in embedded processes
			if (IsEmbeddedProcessSchemaGenerator) {
				threadCompleteStatements.Add("ProcessQueue(e.Context);");
			}
			// Closes the task switch. If the base call returned false and tasks are still queued,
			// the generated method calls ProcessQueue again before returning the original result.
			executeMethodBody.Add("}");
			executeMethodBody.Add("if (!result && context.QueueTasks.Count > 0) {");
			executeMethodBody.Add("\tProcessQueue(context);");
			executeMethodBody.Add("}");
			executeMethodBody.Add("return result;");

			AddSchemaMethods(schema, schema.ParentSchema, protectedMethodCollection, methodCollection);
			protectedMethodCollection.Add(new CodeGenerator.MethodCollectionItem("PrepareStart", true, string.Empty,
				"ProcessExecutingContext context", true, "context", propertyInitializeBody));
			// ProcessQueue holds the element cases, so it is emitted for every process, embedded or
			// not.
			protectedMethodCollection.Add(new CodeGenerator.MethodCollectionItem("ProcessQueue", true, "bool",
				"ProcessExecutingContext context", false, string.Empty, executeMethodBody));
			AddCompleteApplyingFlowElementsPropertiesDataMethod(protectedMethodCollection);
			AddSchemaLocalizableStringsAsProperties(schema, propertyCollection);
			WritePropertyCollection(context, GeneratorTokenVisibility.Private, protectedPropertyCollection);
			WritePropertyCollection(context, GeneratorTokenVisibility.Public, propertyCollection);
			AddInitializeMetaPathParameterValuesMethod(schema, protectedMethodCollection);

			var initializeFlowElementsStatements = new Collection<string>();
			// Only non-inherited flow nodes are mapped. For a node named Start1 this emits
			// FlowElements[Start1.SchemaElementUId] = new Collection<ProcessFlowElement> { Start1
			// };. The doubled braces in the format string produce single braces in the output.
			foreach (ProcessSchemaFlowElement flowElement in schema.GetFlowElements()) {
				if ((flowElement is ProcessSchemaFlowNode) && (!flowElement.IsInherited)) {
					initializeFlowElementsStatements.Add(string.Format("FlowElements[{0}.SchemaElementUId] = "
						+ "new Collection<ProcessFlowElement> {{ {0} }};", flowElement.Name));
				}
			}
			privateMethodCollection.Add(new CodeGenerator.MethodCollectionItem("InitializeFlowElements", false, string.Empty,
				false, string.Empty, initializeFlowElementsStatements));
			privateMethodCollection.Add(new CodeGenerator.MethodCollectionItem("OnExecuted", false, string.Empty,
				"object sender, ProcessActivityAfterEventArgs e", false, string.Empty, threadCompleteStatements));
			WriteConditionalFlowExpressionExecuteMethods(schema, privateMethodCollection);
			WriteProcessExecutionContextItemMethods(schema, privateMethodCollection);
			methodCollection.Add(new CodeGenerator.MethodCollectionItem("ThrowEvent", true, string.Empty,
				"ProcessExecutingContext context, string message", false, string.Empty, throwEventeStatements));
			var cloneStatements = new Collection<string>();
			GenerateReadAndWritePropertiesDataMethods(privateMethodCollection, protectedMethodCollection, methodCollection, schema);
			WriteCloneShallowMethodBody(schema, cloneStatements);
			methodCollection.Add(new CodeGenerator.MethodCollectionItem("CloneShallow", true, "object", string.Empty,
				false, string.Empty, cloneStatements));
			// Methods are written grouped by visibility in a fixed sequence: private, then
			// protected, then public.
			WriteMethodCollection(context, GeneratorTokenVisibility.Private, privateMethodCollection);
			WriteMethodCollection(context, GeneratorTokenVisibility.Protected, protectedMethodCollection);
			WriteMethodCollection(context, GeneratorTokenVisibility.Public, methodCollection);
		}

		/// <summary>
		/// Each segment either matches the property-name regex and is handled by its PropertyName,
		/// or is looked up among the design-mode properties of the type reached so far. An empty
		/// path throws MetaPathNullOrEmptyException, naming the parameter caption and its container
		/// element.
		/// </summary>
		public virtual string GetPropertyPathByMetaPath(ProcessSchemaParameter parameter, string propertyMetaPath,
				bool getDisplayPropertyPath = false, bool addProcessPropertyPath = true) {
			ProcessSchema processSchema = parameter.ProcessSchema;
			if (propertyMetaPath.IsNullOrEmpty()) {
				throw new MetaPathNullOrEmptyException(parameter.Caption.ToString(),
					processSchema.FlowElements.GetByUId(parameter.ContainerUId).Name);
			}
			string[] metaPaths = propertyMetaPath.Split('.');
			ProcessSchemaBaseElement element = null;
			ProcessSchemaParameter lastParameter = null;
			Type currentType = null;
			var result = new StringBuilder();
			for (var i = 0; i < metaPaths.Length; i++) {
				string metaPath = metaPaths[i];
				Match match = GeneratorUtilities.GetRegexPropertyNameParser().Match(metaPath);
				if (match.Success) {
					string propertyName = match.Groups["PropertyName"].Value;
					string item = match.Groups["Item"].Value;
					// Every matched segment first resets the current type to the process schema
					// type; an Element segment then replaces it with the element's type.
					currentType = processSchema.GetType();
					// bool.Parse throws if the item is not a boolean string; an item of false
					// appends nothing.
					if (string.Equals(propertyName, "IsSchema") && bool.Parse(item)) {
						result.Append(".Schema");
					}
					if (string.Equals(propertyName, "Element")) {
						Guid elementUId;
						if (Guid.TryParse(item, out elementUId)) {
							element = processSchema.GetBaseElementByUId(elementUId);
							currentType = element.GetType();
							// In display mode the element's name or caption is appended with no
							// process prefix.
							if (getDisplayPropertyPath) {
								result.Append(GetNameOrCaption(element));
								continue;
							}
							// Adds the process. prefix only when the owning parameter has a UId
							// that is not found among the process schema's own parameters.
							if (addProcessPropertyPath && parameter.UId.IsNotEmpty() && ProcessGenerator.FindParameter(
									parameter.UId, processSchema) == null) {
								result.Append("process.");
							}
							result.Append(element.Name);
							continue;
						}
						throw new InvalidTypeCastException(item.GetType(), typeof(bool));
					}
					if (string.Equals(propertyName, "Parameter")) {
						Guid parameterUId;
						if (Guid.TryParse(item, out parameterUId)) {
							// Without a preceding Element segment the parameter is searched on the
							// process; otherwise it is taken from that element's Parameters.
							if (element == null) {
								lastParameter = ProcessGenerator.FindParameter(parameterUId, processSchema);
							} else {
								var parametrizedProcessSchemaElement = element as IParametrizedProcessSchemaElement;
								lastParameter = parametrizedProcessSchemaElement.Parameters.GetByUId(parameterUId);
							}
							if (getDisplayPropertyPath) {
								result.Append("." + GetNameOrCaption(lastParameter));
							} else {
								// Example: for element Task1 and parameter Result the code path
								// becomes Task1.Result. A parameter with no element becomes
								// process.Result when prefixed; otherwise it becomes .Result,
								// whose leading dot is stripped at the end.
								if (addProcessPropertyPath && element == null && parameter.UId.IsNotEmpty()
									&& ProcessGenerator.FindParameter(parameter.UId, processSchema) == null) {
									result.Append("process.");
								} else {
									result.Append(".");
								}
								result.Append(lastParameter.Name);
							}
							continue;
						}
						throw new InvalidTypeCastException(item.GetType(), typeof(Guid));
					}
					if (string.Equals(propertyName, "EntityColumn")) {
						Guid entityColumnUId;
						if (Guid.TryParse(item, out entityColumnUId)) {
							// Only applies after an entity-typed parameter. If the schema or
							// column cannot be resolved, the segment is skipped and the path built
							// so far is kept.
							if (lastParameter != null && lastParameter.DataValueType is EntityDataValueType) {
								EntitySchema entitySchema = GeneratorUtilities.FindEntitySchemaByUIdOrName(processSchema.PackageUId,
									lastParameter.ReferenceSchemaUId, lastParameter.ReferenceSchemaName, UserConnection);
								if (entitySchema != null) {
									EntitySchemaColumn entitySchemaColumn = entitySchema.GetSchemaColumnByMetaPath(item);
									if (entitySchemaColumn != null) {
										string variableName = result.ToString();
										if (getDisplayPropertyPath) {
											result.Append("." + entitySchemaColumn.Caption);
										} else {
											// In code mode the path built so far becomes the
											// variable name, and the result is replaced by the
											// generated column access expression.
											result.Clear();
											string metaPathValue = GeneratorUtilities.GenerateEntityColumnValue(entitySchemaColumn,
												variableName);
											result.Append(metaPathValue);
										}
									}
								}
							}
							continue;
						}
						throw new InvalidTypeCastException(item.GetType(), typeof(Guid));
					}
					// Matched segments with any other property name contribute nothing.
					continue;
				}
				// A plain segment before any matched segment has no type to resolve against, so
				// the original meta path is returned unchanged.
				if (currentType == null) {
					return propertyMetaPath;
				}
				var classDescriptor = GetDesignModeClassDescriptor(currentType);
				// Only the first property whose MetaPropertyName equals the segment is used; if
				// none matches, the segment adds nothing.
				foreach (DesignModePropertyDescriptor property in classDescriptor.Properties) {
					if (string.Equals(property.MetaPropertyName, metaPath)) {
						if (getDisplayPropertyPath) {
							result.Append("." + property.Caption);
							break;
						}
						result.Append("." + property.Name);
						break;
					}
				}
			}
			// Removes the leading dot left by parameter or property segments that started the
			// path.
			if (result.Length > 0 && result[0] == '.') {
				result.Remove(0, 1);
			}
			return result.ToString();
		}

		public virtual string GetMetaPath(ProcessSchema schema, string path) {
			return base.GetSchemaMetaPath(schema,path);
		}

		#endregion

	}

	#endregion
}
