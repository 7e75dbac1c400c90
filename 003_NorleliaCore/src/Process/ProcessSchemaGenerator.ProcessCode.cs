/*
 * Generates the C# source of a process schema class. It collects the lines of each generated
 * method body in string collections, then emits them through the base generator's writing helpers.
 * WriteProcessCode opens the class region and header, and lets helper steps fill the constructor,
 * Start, ProcessQueue, ThrowEvent and OnExecuted bodies. It then wraps those bodies in switch
 * statements and closing lines and writes properties and methods grouped by visibility. Process
 * tokens are inserted before the bodies are built and removed at the end.
 * GetPropertyPathByMetaPath turns a dot-separated meta path into either a code expression or a
 * caption path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Norlelia.Common;
using Norlelia.Core.CodeGeneration;
using Norlelia.Core.Entities;
using Norlelia.Core.Packages;

namespace Norlelia.Core.Process {
	#region Class: ProcessSchemaGenerator

	public partial class ProcessSchemaGenerator : SchemaCodeGenerator<ProcessSchema>
	{
		#region Fields: Private

		/// <summary>
		/// Matches a segment that ends in "[Name:Item]"; the Item group is optional and cannot
		/// contain a colon, so "[Parameter:abc]" yields PropertyName "Parameter" and Item "abc".
		/// </summary>
		private static readonly Regex _regexPropertyNameParser = new Regex(@"\[(?<PropertyName>[\w]+):(?<Item>[^\:]+)?\]$");
		/// <summary>
		/// Lazy match, so a string holding two "[#...#]" macros yields two separate matches instead
		/// of one spanning both.
		/// </summary>
		private static readonly Regex _regexParameterMacros = new Regex(@"\[#(.+?)#]");
		private static readonly Regex _regexSysVariableMacros = new Regex(@"\[#SysVariable\.(.+?)#]");
		private static readonly Regex _regexSysSettingsMacros = new Regex(@"\[#SysSettings\.(.+?)#]");
		private static readonly Regex _regexLookupValueMacros = new Regex(@"\[#Lookup\.(.+?)\.(.+?)#]");
		/// <summary>
		/// Matches a double-quoted literal, optionally prefixed by '@' characters, up to the first
		/// quote whose preceding character is not a backslash, so escaped quotes stay inside the
		/// match.
		/// </summary>
		private static readonly Regex _regexConstString = new Regex("(@*\".*?[^\\\\]\")");

		#endregion

		#region Methods: Public

		/// <summary>
		/// Writes the generated code for a process schema.
		/// </summary>
		/// <param name="context">The instance of the <see cref="GeneratorContext"/>with the generator context information.</param>
		/// <param name="resource">The instance of the <see cref="SchemaCodeGeneratorResource{ProcessSchema}"/> with the generator's process schema resource information. The resource data type is <see cref="ProcessSchema"/>.</param>
		/// <param name="sourceVisibility">The <see cref="GeneratorTokenVisibility"/> enumeration value that store the process code access level.</param>
		public virtual void WriteProcessCode(GeneratorContext context, SchemaCodeGeneratorResource<ProcessSchema> resource, GeneratorTokenVisibility sourceVisibility) {
			ProcessSchema schema = resource.Item;
			Collection<string> constructorBodyContent = new Collection<string>();
			// The generated Start body binds context.Process to the generated instance before any
			// element-specific lines are appended.
			Collection<string> startBodyContent = new Collection<string> { "context.Process = this;" };
			Collection<string> executedHandlerBodyContent = new Collection<string>();
			// The generated ProcessQueue body returns the base result early when the queue is
			// empty; otherwise it switches on the head task, with cases added by
			// WriteElementsProcessCode and the switch closed further down.
			Collection<string> processQueueBodyContent = new Collection<string>() { "bool result = base.ProcessQueue(context);", "if (context.QueueTasks.Count == 0) {", "\treturn result;", "}",
				"switch (context.QueueTasks.Peek()) {"};
			// After the base call, the generated body attaches OnExecuted only to flow elements
			// whose CreatedInSchemaUId equals this schema's InternalSchemaUId; elements created in
			// other schemas are left unchanged.
			Collection<string> completeApplyingFlowElementsPropertiesData = new Collection<string>() { "base.CompleteApplyingFlowElementsPropertiesData();", "foreach (var item in FlowElements) {",
				"\tforeach (var itemValue in item.Value) {", "\t\tif (Guid.Equals(itemValue.CreatedInSchemaUId, InternalSchemaUId)) {",
				"\t\t\titemValue.ExecutedEventHandler = OnExecuted;", "\t\t}", "\t}", "}"};
			Collection<string> messageBodyContent = new Collection<string>();
			Collection<string> flowElementsInitializeContent = new Collection<string>();
			Collection<MethodCollectionItem> internalMethods = new Collection<MethodCollectionItem>();
			// For a private class, two tokens opened earlier in the context are closed first, so
			// the class is written outside them.
			if (sourceVisibility == GeneratorTokenVisibility.Private) {
				context.CloseOpenedTokens(2);
			}
			WriteClassRegion(context, resource.Name, sourceVisibility);
			WriteClassName(context, resource.Name, resource.ParentFullName, false, resource.IsGeneric,
				resource.GenericTypeParameter, resource.GenericConstraint, sourceVisibility, GetExcludeDocumentationSection());
			// InitializeMetaPathParameterValues is called from the generated constructor; its
			// definition is added to the protected methods later in this method.
			constructorBodyContent.Add("InitializeMetaPathParameterValues();");
			Collection<PropertyCollectionItem> properties = new Collection<PropertyCollectionItem>();
			// Private InternalSchemaUId returns the owner schema UId as a literal; the generated
			// CompleteApplyingFlowElementsPropertiesData body compares against it.
			Collection<PropertyCollectionItem> internalPropertiesData = new Collection<PropertyCollectionItem>() {
				new PropertyCollectionItem("InternalSchemaUId", "Guid", new Collection<string>{ String.Format("return {0};", GeneratorUtilities.GenerateValue(GetOwnerSchemaUId(schema)))
				})};
			Collection<MethodCollectionItem> processPropertiesData = new Collection<MethodCollectionItem>();
			Collection<MethodCollectionItem> processDesignMethods = new Collection<MethodCollectionItem>();
			// Tokens stay inserted for every step up to RemoveProcessTokens at the end of this
			// method.
			InsertProcessTokens(schema);
			WriteProcessProperties(context, schema, properties);
			PrepareStartMethodBody(resource, constructorBodyContent, startBodyContent, properties);
			WriteConstructor(context, resource.Name, GeneratorTokenVisibility.Public,
				"UserConnection userConnection", true, "userConnection", constructorBodyContent);
			WriteProcessUserDefinedMethods(schema, processDesignMethods);
			// Must run before the wrapping below, because it appends the case lines that the
			// switch headers and closing braces enclose.
			WriteElementsProcessCode(schema, processQueueBodyContent, executedHandlerBodyContent, messageBodyContent, startBodyContent);
			// The message switch is opened only when element cases exist, so no empty switch is
			// emitted; base.ThrowEvent is appended after it in every case.
			if (messageBodyContent.Count > 0) {
				messageBodyContent.Insert(0, "switch(message) {");
				messageBodyContent.Add("}");
			}
			messageBodyContent.Add("base.ThrowEvent(context, message);");
			// Embedded schemas also drain the queue after ThrowEvent and after each OnExecuted.
			if (IsEmbeddedProcessSchemaGenerator) {
				messageBodyContent.Add("ProcessQueue(context);");
			}
			if (executedHandlerBodyContent.Count > 0) {
				executedHandlerBodyContent.Insert(0, "switch (e.Context.SenderName) {");
				executedHandlerBodyContent.Add("}");
			}
			if (IsEmbeddedProcessSchemaGenerator) {
				executedHandlerBodyContent.Add("ProcessQueue(e.Context);");
			}
			// Closes the switch opened in the initial ProcessQueue body; the generated code then
			// calls ProcessQueue again while the base result is false and tasks remain.
			processQueueBodyContent.Add("}");
			processQueueBodyContent.Add("if (!result && context.QueueTasks.Count > 0) {");
			processQueueBodyContent.Add("\tProcessQueue(context);");
			processQueueBodyContent.Add(@"}");
			processQueueBodyContent.Add("return result;");
			AddSchemaMethods(schema, schema.ParentSchema, processPropertiesData, processDesignMethods);
			processPropertiesData.Add(new MethodCollectionItem("PrepareStart", true, string.Empty, "ProcessExecutingContext context", true, "context", startBodyContent));
			// Every schema overrides ProcessQueue with the body built above, embedded or not.
			processPropertiesData.Add(new MethodCollectionItem("ProcessQueue", true, "bool", "ProcessExecutingContext context",
				false, string.Empty, processQueueBodyContent));
			processPropertiesData.Add(new MethodCollectionItem("CompleteApplyingFlowElementsPropertiesData", true, string.Empty, string.Empty,
				false, string.Empty, completeApplyingFlowElementsPropertiesData));
			// Localizable strings join the public properties before they are written.
			AddSchemaLocalizableStringsAsProperties(schema, properties);
			WritePropertyCollection(context, GeneratorTokenVisibility.Private, internalPropertiesData);
			WritePropertyCollection(context, GeneratorTokenVisibility.Public, properties);
			AddInitializeMetaPathParameterValuesMethod(schema, processPropertiesData);
			// Only flow nodes not inherited from a parent schema are registered; a node named
			// Start1 yields "FlowElements[Start1.SchemaElementUId] = new
			// Collection<ProcessFlowElement> { Start1 };", the doubled braces escaping
			// string.Format.
			foreach (ProcessSchemaFlowElement flowElement in schema.GetFlowElements()) {
				if ((flowElement is ProcessSchemaFlowNode) && !flowElement.IsInherited) {
					flowElementsInitializeContent.Add(string.Format("FlowElements[{0}.SchemaElementUId] = new Collection<ProcessFlowElement> {{ {0} }};", flowElement.Name));
				}
			}
			Collection<string> writeMethodBodyContent;
			Collection<string> readMethodBodyContent;
			Collection<string> cloneShallowMethodBodyContent;
			internalMethods.Add(new MethodCollectionItem("InitializeFlowElements", false, string.Empty, false, string.Empty, flowElementsInitializeContent));
			internalMethods.Add(new MethodCollectionItem("OnExecuted", false, string.Empty, "object sender, ProcessActivityAfterEventArgs e", false, string.Empty, executedHandlerBodyContent));
			WriteConditionalFlowExpressionExecuteMethods(schema, internalMethods);
			WriteProcessExecutionContextItemMethods(schema, internalMethods);
			// ThrowEvent is added only now, after its body has been fully wrapped.
			processDesignMethods.Add(new MethodCollectionItem("ThrowEvent", true, string.Empty, "ProcessExecutingContext context, string message", false, string.Empty, messageBodyContent));
			writeMethodBodyContent = new Collection<string>();
			readMethodBodyContent = new Collection<string>();
			cloneShallowMethodBodyContent = new Collection<string>();
			// One pass fills both the read and the write bodies.
			WriteReadAndWritePropertiesDataMethodsBody(schema, readMethodBodyContent, writeMethodBodyContent);
			WriteCloneShallowMethodBody(schema, cloneShallowMethodBodyContent);
			processDesignMethods.Add(new MethodCollectionItem("WritePropertiesData", true, string.Empty, "DataWriter writer, bool writeFlowElements = true", false, string.Empty, writeMethodBodyContent));
			// ApplyPropertiesDataValues is emitted only when there is something to read, whereas
			// WritePropertiesData is emitted even with an empty body.
			if (readMethodBodyContent.Count > 0) {
				processPropertiesData.Add(new MethodCollectionItem("ApplyPropertiesDataValues", true, string.Empty,
					"DataReader reader",
					false, string.Empty, readMethodBodyContent));
			}
			processDesignMethods.Add(new MethodCollectionItem("CloneShallow", true, "object", string.Empty, false, string.Empty, cloneShallowMethodBodyContent));
			// Methods are written in three groups: private helpers, protected overrides, then
			// public methods.
			WriteMethodCollection(context, GeneratorTokenVisibility.Private, internalMethods);
			WriteMethodCollection(context, GeneratorTokenVisibility.Protected, processPropertiesData);
			WriteMethodCollection(context, GeneratorTokenVisibility.Public, processDesignMethods);
			RemoveProcessTokens(schema);
		}

		#endregion

		#region Methods: Public

		public virtual string GetPropertyPathByMetaPath(ProcessSchemaParameter parameter, string propertyMetaPath, bool getDisplayPropertyPath = false,
				bool addProcessPropertyPath = true)
		{
			// An empty meta path throws, naming the parameter caption and the name of the element
			// that contains the parameter.
			if (string.IsNullOrEmpty(propertyMetaPath)) {
				throw new MetaPathNullOrEmptyException(parameter.Caption.ToString(), parameter.ProcessSchema.FlowElements.GetByUId(parameter.ContainerUId).Name);
			}
			ProcessSchema schema = parameter.ProcessSchema;
			// Each dot-separated segment is either a bracketed token or a design-mode meta
			// property name of the type reached so far.
			string[] propertyNameArray = propertyMetaPath.Split(new char[] { '.' });
			ProcessSchemaBaseElement baseElement = null;
			ProcessSchemaParameter currentParameter = null;
			Type currentType = null;
			StringBuilder propertyPathSb = new StringBuilder();
			for (int i = 0; i < propertyNameArray.Length; i++) {
				string propertyName = propertyNameArray[i];
				Match m = RegexPropertyNameParser.Match(propertyName);
				if (m.Success) {
					string tokenPropertyName = m.Groups["PropertyName"].Value;
					string tokenItemValue = m.Groups["Item"].Value;
					// Every token resets the current type to the schema type; only an Element
					// token narrows it.
					currentType = schema.GetType();
					// IsSchema is checked separately from the chain below; bool.Parse throws when
					// the item is not "True" or "False".
					if (string.Equals(tokenPropertyName, "IsSchema")) {
						if (bool.Parse(tokenItemValue).Equals(true)) {
							propertyPathSb.Append(".Schema");
						}
					}
					if (string.Equals(tokenPropertyName, "Element")) {
						if (Guid.TryParse(tokenItemValue, out var uId)) {
							baseElement = schema.GetBaseElementByUId(uId);
							currentType = baseElement.GetType();
							if (getDisplayPropertyPath) {
								propertyPathSb.Append(baseElement.Caption);
							} else {
								propertyPathSb.Append(baseElement.Name);
							}
						} else {
							throw new InvalidTypeCastException(tokenItemValue.GetType(), typeof(bool));
						}
					} else if (string.Equals(tokenPropertyName, "Parameter")) {
						if (Guid.TryParse(tokenItemValue, out var uId)) {
							// Если метод вызывается не для элемента а для схемы процесса. Пространство имен параметров в "схеме", не использует параметры элемента.
							if (baseElement == null) {
								currentParameter = schema.Parameters.FindByUId(uId) ?? schema.ExecutionContexts.GetByUId(uId);
							} else {
								currentParameter = ((IParametrizedProcessSchemaElement)baseElement).Parameters.GetByUId(uId);
							}
							if (getDisplayPropertyPath) {
								propertyPathSb.Append("." + currentParameter.Caption);
							} else {
								propertyPathSb.Append("." + currentParameter.Name);
							}
						} else {
							throw new InvalidTypeCastException(tokenItemValue.GetType(), typeof(Guid));
						}
					} else if (string.Equals(tokenPropertyName, "EntityColumn")) {
						if (Guid.TryParse(tokenItemValue, out var uId)) {
							// An EntityColumn segment emits text only when the current parameter
							// is entity-typed with a reference schema and the column resolves;
							// otherwise it adds nothing.
							if (currentParameter != null && currentParameter.DataValueType is EntityDataValueType && currentParameter.ReferenceSchema != null) {
								EntitySchemaColumn referenceColumn = currentParameter.ReferenceSchema.GetSchemaColumnByMetaPath(tokenItemValue);
								if (referenceColumn != null) {
									// Captures the path built so far, without the column, as the
									// expression of the entity the column is read from.
									string executionContextItemName = propertyPathSb.ToString();
									if (getDisplayPropertyPath) {
										propertyPathSb.AppendFormat("." + referenceColumn.Caption);
									} else {
										// A parameter not found among the schema's own parameters
										// is reached through "process." when
										// addProcessPropertyPath is set.
										if ((schema.Parameters.FindByUId(parameter.UId) == null) && addProcessPropertyPath) {
											executionContextItemName = "process." + executionContextItemName;
										}
										// Produces a guarded read: if Element1.Account has its
										// primary column loaded, it yields
										// Element1.Account.GetTypedColumnValue<T>("column"),
										// otherwise the default value of the column's type.
										propertyPathSb.AppendFormat(".IsColumnValueLoaded({0}.Schema.PrimaryColumn.Name) ? ", executionContextItemName);
										propertyPathSb.AppendFormat(
										"{0}.GetTypedColumnValue<{1}>(\"{2}\") : {3}",
										executionContextItemName,
										GeneratorUtilities.GenerateTypeAlias(referenceColumn.ValueType),
										referenceColumn.ColumnValueName,
										GeneratorUtilities.GenerateDefValue(referenceColumn.ValueType));
									}
								}
							}
						} else {
							throw new InvalidTypeCastException(tokenItemValue.GetType(), typeof(Guid));
						}
					}
				} else {
					// Plain segments use the first meta property whose MetaPropertyName matches; a
					// name with no match adds nothing to the path.
					Collection<DesignModePropertyDescriptor> metaProperties = GetDesignModeClassDescriptor(currentType).Properties;
					foreach (DesignModePropertyDescriptor metaProperty in metaProperties) {
						if (string.Equals(metaProperty.MetaPropertyName, propertyName)) {
							if (getDisplayPropertyPath) {
								propertyPathSb.Append("." + metaProperty.Caption);
							} else {
								propertyPathSb.Append("." + metaProperty.Name);
							}
							break;
						}
					}
				}
			}
			// Drops the leading dot left when the path starts with a parameter, ".Schema" or a
			// meta property, so "[Parameter:uid]" resolving to Amount returns "Amount".
			if ((propertyPathSb.Length > 0) && (propertyPathSb[0] == '.')) {
				propertyPathSb.Remove(0, 1);
			}
			return propertyPathSb.ToString();
		}

		/// <summary>
		/// Delegates to GetSchemaMetaPath with the same arguments.
		/// </summary>
		public virtual string GetMetaPath(ProcessSchema schema, string path) {
			return GetSchemaMetaPath(schema, path);
		}

		#endregion
	}

	#endregion

}
