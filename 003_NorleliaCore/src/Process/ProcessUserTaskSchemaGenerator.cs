/*
 * Generates C# source for a process user task from a ProcessUserTaskSchema: a schema class named
 * by resource.SchemaName and a task class named by resource.Name. WriteSchemaClassBody sets the
 * output order: schema constructors, then protected initialisation and Create…Parameter methods,
 * then public schema methods, then WriteProcessTaskCode for the task class with its design-mode
 * attributes, constructor, parameter-backed properties, InternalExecute and data read/write
 * methods. Each writer builds lines into MethodCollectionItem or PropertyCollectionItem lists and
 * passes them to base-class writers, so the order of a list is the order of the emitted members.
 * The schema's InitializeParameters calls a generated Create{Name}Parameter for each non-inherited
 * parameter, and each script-valued parameter becomes a Func field that the task constructor
 * fills.
 */
namespace Norlelia.Core.Process
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Reflection;
	using Norlelia.Common;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.Entities;

	#endregion

	/// <summary>
	/// Relies on the base SchemaCodeGenerator to call SpecifyCommonUsingCollection and
	/// WriteSchemaClassBody; everything else here is reached from those two overrides.
	/// </summary>
	public class ProcessUserTaskSchemaGenerator : SchemaCodeGenerator<ProcessUserTaskSchema>
	{

		#region Fields: Protected

		protected const string EmptyStringDefParameter = "";

		#endregion

		#region Fields: Private

		/// <summary>
		/// One ProcessGenerator per generator instance, used only by
		/// WriteReadAndWritePropertiesDataMethodsBody to build the property data bodies.
		/// </summary>
		private readonly ProcessGenerator _processGenerator = new ProcessGenerator();

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Passes the connection to the base class; ConvertFormulaTaskBodyToCode later reads it
		/// back through UserConnection to resolve system setting and system variable macros.
		/// </summary>
		public ProcessUserTaskSchemaGenerator(UserConnection userConnection, string namespaceName)
			: base(userConnection, namespaceName) {
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Emits the schema's CreateProcessUserTask factory, which builds the task class from the
		/// given connection and stamps it with the schema's UId. The task class constructor written
		/// by WriteProcessTaskCode assigns the same UId.
		/// </summary>
		private static void AddCreateProcessUserTaskSchemaMethod(string name, ProcessUserTaskSchema schema,
				Collection<CodeGenerator.MethodCollectionItem> publicMethods) {
			var body = new Collection<string> {
				"return new " + name + "(userConnection) {",
				"\tSchemaUId = " + GeneratorUtilities.GenerateValue(schema.UId),
				"};"
			};

			publicMethods.Add(new CodeGenerator.MethodCollectionItem("CreateProcessUserTask", true, "ProcessUserTask",
				"UserConnection userConnection", false, string.Empty, body));
		}

		/// <summary>
		/// The generated InitializePrimaryInfo runs the generated InitializeProperties (see
		/// AddInitializeSchemaPropertiesMethod) before base.InitializePrimaryInfo, and
		/// InitializeLocalizableValues after it. Keep these three lines in this order when editing.
		/// </summary>
		private static void AddInitializePrimaryInfoSchemaMethod(Collection<CodeGenerator.MethodCollectionItem> publicMethods) {
			var body = new Collection<string>
			{
				"InitializeProperties();",
				"base.InitializePrimaryInfo();",
				"InitializeLocalizableValues();"
			};
			publicMethods.Add(new CodeGenerator.MethodCollectionItem("InitializePrimaryInfo", true, "void", string.Empty,
				false, string.Empty, body));
		}

		/// <summary>
		/// The emitted Clone calls the copy constructor that takes a source schema, which
		/// WriteSchemaConstructors emits under the same SchemaName; renaming one without the other
		/// breaks the generated class.
		/// </summary>
		private static void AddCloneSchemaMethod(string schemaName, Collection<CodeGenerator.MethodCollectionItem> publicMethods) {
			var body = new Collection<string> {
				string.Format("return new {0}(this);", schemaName)
			};
			publicMethods.Add(new CodeGenerator.MethodCollectionItem("Clone",
				true, "object", string.Empty, false, string.Empty,
				body));
		}

		/// <summary>
		/// Copies the schema's own GetResultParameterAllValues method verbatim into the schema
		/// class. If the schema does not define one, FindByName returns null and nothing is added.
		/// </summary>
		private static void AddGetResultParameterAllValuesSchemaMethod(ProcessUserTaskSchema schema, 
				Collection<CodeGenerator.MethodCollectionItem> publicMethods) {
			var method = schema.Methods.FindByName("GetResultParameterAllValues");
			if (method != null) {
				// The argument list's string form becomes the emitted parameter list as is.
				var methodArguments = method.Arguments.ToString();
				var methodResultValueTypeName = method.ResultValueTypeName;
				var methodName = method.Name;
				var bodyCollection = new Collection<string> { method.Body };
				publicMethods.Add(new CodeGenerator.MethodCollectionItem(methodName, true, methodResultValueTypeName,
					methodArguments, false, string.Empty, bodyCollection));
			}
		}
		/// <summary>
		/// Same pattern as the method above, for SynchronizeDynamicParameters; absent means nothing
		/// is emitted.
		/// </summary>
		private static void AddSynchronizeDynamicParametersSchemaMethod(ProcessUserTaskSchema processTaskSchema, 
				Collection<CodeGenerator.MethodCollectionItem> publicMethods) {
			var method = processTaskSchema.Methods.FindByName("SynchronizeDynamicParameters");
			if (method != null) {
				var bodyCollection = new Collection<string> { method.Body };
				var methodResultValueTypeName = method.ResultValueTypeName;
				var methodArguments = method.Arguments.ToString();
				publicMethods.Add(new CodeGenerator.MethodCollectionItem(
					method.Name, true, methodResultValueTypeName, methodArguments,
					false, string.Empty, bodyCollection));
			}
		}

		/// <summary>
		/// Copies every schema method into the task class except those whose names are listed in
		/// ProcessUserTaskSchema.DesignSchemaMethods. Each method keeps its own override flag,
		/// return type, argument text and body.
		/// </summary>
		private static void WritePublicProcessUsertaskMethods(ProcessUserTaskSchema schema,
				Collection<CodeGenerator.MethodCollectionItem> publicMethods) {
			foreach (var method in schema.Methods) {
				if (!ProcessUserTaskSchema.DesignSchemaMethods.Contains(method.Name)) {
					var methodContent = new MethodCollectionItem(
						method.Name,
						method.IsOverride,
						method.ResultValueTypeName,
						method.Arguments.ToString(), false,
						string.Empty, new Collection<string> { method.Body });
					publicMethods.Add(methodContent);
				}
			}
		}

		/// <summary>
		/// Turns a parameter's script text into code. The macro passes run in order on one builder:
		/// lookup values, system variables, system settings, then date-time values. The result is
		/// then converted by ConvertToCodeConstString. The last two passes need UserConnection.
		/// </summary>
		private string ConvertFormulaTaskBodyToCode(string formulaTaskBody) {
			var body = new System.Text.StringBuilder(formulaTaskBody);
			GeneratorUtilities.ConvertToCodeLookupValueMacros(body);
			GeneratorUtilities.ConvertToCodeSysVariableMacros(UserConnection, body);
			GeneratorUtilities.ConvertToCodeSysSettingsMacros(UserConnection, body);
			GeneratorUtilities.ConvertToCodeAllDateTimeValuesMacros(body);
			var source = body.ToString();
			// The extra 64 characters only set the starting capacity; the builder still grows if
			// the converted text is longer.
			var code = new System.Text.StringBuilder(source.Length + 64);
			GeneratorUtilities.ConvertToCodeConstString(source, code);
			return code.ToString();
		}
		
		/// <summary>
		/// Collects the distinct parameter groups in first-seen order. Groups that are null, have
		/// no value, or have an empty value are dropped. Duplicates are found by exact,
		/// case-sensitive comparison of Group.Value. For example, parameters grouped "A", "B", "A"
		/// and "" yield [A, B].
		/// </summary>
		private List<LocalizableString> GetParametersGroups(ProcessUserTaskSchema schema) {
			var parametersGroups = new List<LocalizableString>();
			var addedParametersGroups = new List<string>();
			foreach (var processSchemaParameter in schema.Parameters) {
				if (processSchemaParameter.Group == null || !processSchemaParameter.Group.HasValue ||
					processSchemaParameter.Group.Value.Equals(string.Empty) ||
					addedParametersGroups.Contains(processSchemaParameter.Group.Value)) {
					continue;
				}
				addedParametersGroups.Add(processSchemaParameter.Group.Value);
				parametersGroups.Add(processSchemaParameter.Group);
			}
			return parametersGroups;
		}

		/// <summary>
		/// Adds one constructor line per own parameter whose source is a non-empty Script. Each
		/// line assigns a lambda to the parameter's backing field. This matches the property
		/// generator: only those parameters get a Func-typed field, while empty scripts get a plain
		/// field.
		/// </summary>
		private void GenerateInitializationParameterFieldValues(Collection<string> initParameterFieldValues, IEnumerable<ProcessSchemaParameter> parameters) {
			foreach (var processSchemaParameter in parameters) {
				if (processSchemaParameter.IsInherited
					|| processSchemaParameter.SourceValue.Source != ProcessSchemaParameterValueSource.Script
					|| string.IsNullOrEmpty(processSchemaParameter.SourceValue.Value)) {
					continue;
				}
				var paramFieldValue = ConvertFormulaTaskBodyToCode(processSchemaParameter.SourceValue.Value);
				// For a parameter whose converted script is X, this produces "<field> = () => {
				// return X; };", so the script is evaluated again each time the property is read.
				paramFieldValue = GetParameterFieldName(processSchemaParameter) + " = () => { return " + paramFieldValue + "; };";
				initParameterFieldValues.Add(paramFieldValue);
			}
		}
		/// <summary>
		/// Builds the backing field name as an underscore followed by
		/// StringUtilities.ToLowerCamelCase of the parameter name. Every field, constructor
		/// initializer and property body here uses this one helper, so they always agree.
		/// </summary>
		private string GetParameterFieldName(ProcessSchemaParameter parameter) {
			return "_" + StringUtilities.ToLowerCamelCase(parameter.Name);
		}

		private void WriteProcessTaskCode(GeneratorContext context, SchemaCodeGeneratorResource<ProcessUserTaskSchema> resource) {
			var schema = resource.Item;
			// Opens the task class region. The DesignModeGroup and DesignModeProperty attributes
			// below are written before WriteClassName, so they decorate the class header.
			WriteClassRegion(context, resource.Name, GeneratorTokenVisibility.Public);

			var parametersGroups = GetParametersGroups(schema);
			// Group positions are one-based and follow the order returned by GetParametersGroups:
			// the first distinct group gets Position = 1, the next gets 2.
			var position = 1;
			foreach (var parametersGroup in parametersGroups) {
				WriteAttribute(context, "DesignModeGroup", new List<string> {
						String.Format("Name = \"{0}\"", parametersGroup),
						"Position = " + position,
						"UseSolutionStorage = true",
						String.Format("ResourceManager = \"{0}\"", parametersGroup.ResourceManagerName),
						String.Format("CaptionResourceItem = \"{0}\"", parametersGroup.ResourceItemName),
						String.Format("DescriptionResourceItem = \"{0}\"", parametersGroup.ResourceItemName)
					});
				position++;
			}
			
			// Emits a DesignModeProperty for every parameter, inherited ones included. A parameter
			// with no group value gets Group = "" rather than being skipped.
			foreach (var p in schema.Parameters) {
				var groupIsNotEmpty = p.Group != null && p.Group.HasValue;
				WriteAttribute(context, "DesignModeProperty", new List<string> {
						String.Format("Name = \"{0}\"", p.Name),
						String.Format("Group = \"{0}\"", groupIsNotEmpty ? p.Group.Value : string.Empty),
						"ValuesProvider = \"ProcessSchemaParameterValueProvider\"",
						"Editor=\"xtype=processschemaparametervalueedit;" +
						"dataProvider=processschemaparametervalueprovider\"",
						String.Format("ResourceManager = \"{0}\"", p.Caption.ResourceManagerName),
						String.Format("CaptionResourceItem = \"{0}\"", p.Caption.ResourceItemName),
						String.Format("DescriptionResourceItem = \"{0}\"", p.Caption.ResourceItemName),
						"UseSolutionStorage = true"
					});
			}
			WriteClassName(context, resource.Name, resource.ParentName, schema.IsPartial, resource.IsGeneric,
					resource.GenericTypeParameter, resource.GenericConstraint, GeneratorTokenVisibility.Public,
					GetExcludeDocumentationSection());
			WriteRegion(context, RegionTokenType.Constructors, GeneratorTokenVisibility.Public);
			// SchemaUId is assigned first in the constructor body, and the script lambdas from
			// GenerateInitializationParameterFieldValues follow it.
			var bodyCollection = new Collection<string> {
				"SchemaUId = " + GeneratorUtilities.GenerateValue(schema.UId) + ";"
			};
			GenerateInitializationParameterFieldValues(bodyCollection, schema.Parameters);
			WriteConstructor(context, resource.Name, GeneratorTokenVisibility.Public, "UserConnection userConnection", true, "userConnection", bodyCollection);
			var propertyCollection = new Collection<CodeGenerator.PropertyCollectionItem>();
			// Builds one property per own parameter. The shape depends on SourceValue.Source. A
			// continue inside the switch moves on to the next parameter with no property added.
			foreach (var parameter in schema.Parameters) {
				if (parameter.IsInherited) {
					continue;
				}
				var propertyName = parameter.Name;
				var isInherited = parameter.IsInherited;
				var getAccessModifier = isInherited ? string.Empty : "virtual ";
				var fieldName = GetParameterFieldName(parameter);
				var propertyType = parameter.DataValueType.ValueType;
				var propertyTypeAlias = GeneratorUtilities.GenerateTypeAlias(propertyType);
				var getBody = "return {0};";

				switch (parameter.SourceValue.Source) {
					case ProcessSchemaParameterValueSource.ConstValue:
						// A constant value that has a MetaPath gets no property at all here.
						if (!string.IsNullOrEmpty(parameter.SourceValue.MetaPath)) {
							continue;
						}

						// Reference types other than string and object get a lazily created field.
						// LocalizableString is bound to the schema's resource item, and Entity is
						// built for ReferenceSchemaUId with lazy loading. Any other class gets a
						// parameterless new. EntityColumnMappingCollection gets no property in
						// this branch.
						if (propertyType.IsClass && propertyType != typeof (string) && propertyType != typeof (object)) {
							if (propertyType == typeof (LocalizableString)) {
								propertyCollection.Add(new CodeGenerator.PropertyCollectionItem(propertyName, getAccessModifier + propertyTypeAlias, isInherited,
									new Collection<string> {
										string.Format("return {0} ?? ({0} = new LocalizableString(Storage, Schema.GetResourceManagerName(), \"{1}\"));", fieldName, parameter.SourceValue.ResourceItemName)
									},
									new Collection<string> {
										string.Format("{0} = value;", fieldName)
									},
									new CodeGenerator.FieldToken(fieldName, propertyTypeAlias)));
							} else if (propertyType == typeof (Entity)) {
								propertyCollection.Add(new CodeGenerator.PropertyCollectionItem(propertyName, getAccessModifier + propertyTypeAlias, isInherited,
									new Collection<string> {
										string.Format("return {0} ?? ({0} =", fieldName),
										"\tnew Entity(UserConnection) {",
										"\t\tSchema = UserConnection.EntitySchemaManager.GetInstanceByUId(",
										string.Format("\t\t\t{0}),", GeneratorUtilities.GenerateValue(parameter.ReferenceSchemaUId)),
										"\t\tUseLazyLoad = true",
										"\t});"
									},
									new Collection<string> {
										string.Format("{0} = value;", fieldName)
									},
									new CodeGenerator.FieldToken(fieldName, propertyTypeAlias)));
							} else if (propertyType != typeof (EntityColumnMappingCollection)) {
								propertyCollection.Add(new CodeGenerator.PropertyCollectionItem(propertyName, getAccessModifier + propertyTypeAlias,
									isInherited,
									new Collection<string> {
										string.Format("return {0} ?? ({0} = new {1}());", fieldName, propertyTypeAlias)
									},
									new Collection<string> {
										string.Format("{0} = value;", fieldName)
									},
									new CodeGenerator.FieldToken(fieldName, propertyTypeAlias)));
							}
						} else {
							// Value types, string and object get a private field initialised from
							// the constant SourceValue.Value converted to the parameter's value
							// type, and a plain get and set.
							var propertySetBody = new Collection<string> {
								string.Format("{0} = value;", fieldName)
							};
							var propertyFormulaBody = new Collection<string> {
								string.Format(getBody, fieldName)
							};
							var valueInitializer = GeneratorUtilities.GenerateValue(parameter.SourceValue.Value,
								null, parameter.DataValueType.ValueType, 4);
							var valueField = new CodeGenerator.FieldToken(fieldName, propertyTypeAlias,
								GeneratorTokenVisibility.Private, valueInitializer);
							var propertyFormulaItem = new CodeGenerator.PropertyCollectionItem(
								propertyName,
								getAccessModifier + propertyTypeAlias,
								isInherited,
								propertyFormulaBody,
								propertySetBody,
								valueField
							);
							propertyCollection.Add(propertyFormulaItem);
						}
						break;
					case ProcessSchemaParameterValueSource.Script:
						// Script parameters wrap the value in a Func. With an empty script, a
						// plain field of the value type is emitted instead, because the
						// constructor gives such parameters no lambda.
						var propertyScriptTypeAlias = getAccessModifier + propertyTypeAlias;
						if (string.IsNullOrEmpty(parameter.SourceValue.Value)) {
							propertyCollection.Add(new CodeGenerator.PropertyCollectionItem(propertyName, propertyScriptTypeAlias, isInherited,
								new Collection<string> {
									string.Format(getBody, fieldName)
								},
								new Collection<string> {
									fieldName + " = value;"
								},
								new CodeGenerator.FieldToken(fieldName, propertyTypeAlias)));
							break;
						}
						// The getter invokes the stored Func. If the field is null, it first
						// stores a Func returning the type's default value. The setter below wraps
						// the assigned value in a new lambda, so after a set the script is no
						// longer evaluated.
						getBody = "return ({0} ?? ({0} = () => " +
							GeneratorUtilities.GenerateDefValue(parameter.DataValueType.ValueType) + ")).Invoke();";
						var propertyScriptBody = new Collection<string> {
							string.Format("{0} = () => {{ return value; }};", fieldName)
						};
						var propertyFormulaType = "Func<" + propertyTypeAlias + ">";
						var propertyFormulaField = new CodeGenerator.FieldToken(fieldName,
							propertyFormulaType, GeneratorTokenVisibility.Private);
						// Not "propertyFormulaItem": the ConstValue case declares that name in a nested block (CS0136).
						var propertyScriptItem = new CodeGenerator.PropertyCollectionItem(
							propertyName,
							propertyScriptTypeAlias,
							isInherited,
							new Collection<string> {
								string.Format(getBody, fieldName)
							},
							propertyScriptBody,
							propertyFormulaField
						);
						propertyCollection.Add(propertyScriptItem);
						break;
					// Parameters with no source value get lazily created LocalizableString and
					// Entity fields. Other types fall to the last branch.
					case ProcessSchemaParameterValueSource.None:
						if (propertyType == typeof (LocalizableString)) {
							propertyCollection.Add(new CodeGenerator.PropertyCollectionItem(propertyName, getAccessModifier + propertyTypeAlias,
								new Collection<string> {
									string.Format("return {0} ?? ({0} = new {1}());", fieldName, propertyTypeAlias)
								},
								new Collection<string> {
									string.Format("{0} = value;", fieldName)
								},
								new CodeGenerator.FieldToken(fieldName, propertyTypeAlias)));
						} else if (propertyType == typeof (EntityColumnMappingCollection)) {
							// For a mapping collection parameter the emitted property and field
							// use the EntityColumnMappingValues type, created with two empty
							// dictionaries. The reassignment lasts only for this loop iteration.
							propertyTypeAlias = "EntityColumnMappingValues";
							propertyCollection.Add(new CodeGenerator.PropertyCollectionItem(propertyName, getAccessModifier + propertyTypeAlias,
								new Collection<string> {
									string.Format("return {0} ?? ( {0} = new EntityColumnMappingValues (", fieldName),
									"\tnew Dictionary<string, object>(),",
									"\tnew Dictionary<string, string>()));"
								},
								new Collection<string> {
									string.Format("{0} = value;", fieldName)
								},
								new CodeGenerator.FieldToken(fieldName, propertyTypeAlias)));
						} else if (propertyType == typeof (Entity)) {
							propertyCollection.Add(new CodeGenerator.PropertyCollectionItem(propertyName, getAccessModifier + propertyTypeAlias,
								new Collection<string> {
									string.Format("return {0} ?? ({0} = new Entity(UserConnection));", fieldName)
								},
								new Collection<string> {
									string.Format("{0} = value;", fieldName)
								},
								new CodeGenerator.FieldToken(fieldName, propertyTypeAlias)));
						} else {
                            propertyCollection.Add(new CodeGenerator.PropertyCollectionItem(propertyName, getAccessModifier + propertyTypeAlias, true));
						}
						break;
				}
			}
			// InternalExecute returns true when ExecuteBody is the empty string; otherwise the
			// schema's body is used verbatim.
			var methodCollection = new Collection<CodeGenerator.MethodCollectionItem> {
					new CodeGenerator.MethodCollectionItem("InternalExecute", true, "bool", "ProcessExecutingContext context",
						false, string.Empty, new Collection<string> {
							schema.ExecuteBody == string.Empty ? "return true;" :	schema.ExecuteBody})
				};
			// Localizable strings of the schema are appended after the parameter properties, and
			// the property region is written only if something was collected.
			AddSchemaLocalizableStringsAsProperties(schema, propertyCollection);
			if (propertyCollection.Count > 0) {
				WritePropertyCollection(context, GeneratorTokenVisibility.Public, propertyCollection);
			}
			// Partial schemas get neither InternalExecute nor the copied schema methods (see
			// WriteProcessUserTaskMethods). WritePropertiesData, ApplyPropertiesDataValues and
			// TryGetPerformer are still written.
			if (!schema.IsPartial) {
				WriteMethodCollection(context, GeneratorTokenVisibility.Protected, methodCollection);
			}
			WriteProcessUserTaskMethods(context, resource, schema);
		}

		private void WriteProcessUserTaskMethods(GeneratorContext context, SchemaCodeGeneratorResource<ProcessUserTaskSchema> resource,
				ProcessUserTaskSchema schema) {
			var publicMethods = new Collection<CodeGenerator.MethodCollectionItem>();
			var protectedMethods = new Collection<CodeGenerator.MethodCollectionItem>();
			if (!schema.IsPartial) {
				WritePublicProcessUsertaskMethods(schema, publicMethods);
			}
			var applyMetaDataMethodBody = new Collection<string>();
			var writePropertiesDataMethodBody = new Collection<string>();
			// The two bodies are passed by position. The collection given here as the third
			// argument becomes the body of WritePropertiesData below, and the one given as the
			// second argument becomes the body of ApplyPropertiesDataValues.
			WriteReadAndWritePropertiesDataMethodsBody(schema, writePropertiesDataMethodBody, applyMetaDataMethodBody);
			publicMethods.Add(new CodeGenerator.MethodCollectionItem("WritePropertiesData", true, string.Empty, "DataWriter writer",
				false, string.Empty, applyMetaDataMethodBody));
			// TryGetPerformer is emitted only when the schema has a performer parameter. It
			// returns that parameter's property through the out Guid and always reports success.
			var performerParameter = schema.Parameters.GetPerformerParameter();
			if (performerParameter != null) {
				publicMethods.Add(new CodeGenerator.MethodCollectionItem(
					"TryGetPerformer", true, "bool", "out Guid performerUId", false, string.Empty, new Collection<string>() {
						string.Format("performerUId = {0};", performerParameter.Name),
						"return true;"
					}));
			}
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem("ApplyPropertiesDataValues", true, string.Empty,
				"DataReader reader", false, string.Empty, writePropertiesDataMethodBody));
			if (publicMethods.Count != 0) {
				WriteMethodCollection(context, GeneratorTokenVisibility.Public, publicMethods);
			}
			if (protectedMethods.Count != 0) {
				WriteMethodCollection(context, GeneratorTokenVisibility.Protected, protectedMethods);
			}
		}
		/// <summary>
		/// Writes the Create{Name}Parameter factories. The first loop handles inherited parameters
		/// that the parent schema also has. It emits an override that calls the base factory and
		/// patches only what differs from the parent. The second loop emits full factories for the
		/// schema's own parameters.
		/// </summary>
		private void WriteSchemaCreateParametersMethods(GeneratorContext context, SchemaCodeGeneratorResource<ProcessUserTaskSchema> resource,
			ProcessUserTaskSchema processTaskSchema, Collection<CodeGenerator.MethodCollectionItem> protectedMethods) {
			var parentProcessTaskSchema = processTaskSchema.ParentSchema;
			foreach (var resultParameter in processTaskSchema.Parameters) {
				// Each inherited parameter is compared with the parameter of the same name in the
				// parent schema.
				var currentParameter = parentProcessTaskSchema == null || !resultParameter.IsInherited
					? null
					: parentProcessTaskSchema.Parameters.FindByName(resultParameter.Name);
				if (currentParameter == null) {
					continue;
				}
				var resultParameterDataValueType = resultParameter.DataValueType;
				var currentParameterDataValueType = currentParameter.DataValueType;
				var resultDataValueTypeProperties = resultParameterDataValueType.GetType().GetProperties();
				// Despite its name, dataTypeIsEqual becomes true when the type names differ. It
				// also becomes true when names match but any public property value other than
				// Manager differs, compared with object.Equals. The first difference found ends
				// the scan.
				var dataTypeIsEqual = false;

				if (string.CompareOrdinal(resultParameterDataValueType.Name, currentParameterDataValueType.Name) == 0) {
					foreach (var property in resultDataValueTypeProperties) {
						if (string.Equals(property.Name, "Manager", StringComparison.Ordinal)) {
							continue;
						}
						var resultDataValueTypePropertyValue = property.ForceGetValue(resultParameterDataValueType);
						var currentDataValueTypePropertyValue = property.ForceGetValue(currentParameterDataValueType);
						if (!object.Equals(resultDataValueTypePropertyValue, currentDataValueTypePropertyValue)) {
							dataTypeIsEqual = true;
							break;
						}
					}
				} else {
					dataTypeIsEqual = true;
				}
				// captionIsEqual is likewise true when the caption differs from the parent's. If
				// neither flag is set, no override is emitted and the base factory is used
				// unchanged.
				var captionIsEqual = !object.Equals(currentParameter.Caption, resultParameter.Caption);
				if (dataTypeIsEqual || captionIsEqual) {
					var dataValueTypeClass = resultParameterDataValueType.GetType();
					var bodyCollection = new Collection<string> {
						string.Format("ProcessSchemaParameter parameter = base.Create{0}Parameter();", resultParameter.Name)
					};
					if (dataTypeIsEqual) {
						bodyCollection.Add("parameter.DataValueType =");
						// The override clones the data value type by name before changing it, then
						// casts the clone to the concrete runtime type recorded here.
						bodyCollection.Add("\tDataValueTypeManager.GetDataValueTypeClone(parameter.DataValueType.Name);");
						bodyCollection.Add(string.Format("{0} dataValueType = parameter.DataValueType as {0};", dataValueTypeClass.Name));
						// Only properties marked with MetaTypePropertyAttribute are written, and
						// only when their value differs from the attribute's DefValue. Name is
						// excluded because the clone is already looked up by name.
						foreach (var property in resultDataValueTypeProperties) {
							if (property.Name != "Name") {
								var customAttribute = Attribute.GetCustomAttribute(property, typeof(MetaTypePropertyAttribute));
								var attribute = customAttribute as MetaTypePropertyAttribute;
								if (attribute != null) {
									var resultDataValueTypePropertyValue = property.ForceGetValue(resultParameterDataValueType);
									if (!object.Equals(resultDataValueTypePropertyValue, attribute.DefValue)) {
										bodyCollection.Add(
											string.Format("dataValueType.{0} = {1};", property.Name,
											GeneratorUtilities.GenerateValue(resultDataValueTypePropertyValue, null, 3)));
									}
								}
							}
						}
					}
					if (captionIsEqual) {
						bodyCollection.Add(string.Format("parameter.Caption = {0};", GeneratorUtilities.GenerateValue(resultParameter.Caption, null, 3)));
					}
					bodyCollection.Add("return parameter;");
					protectedMethods.Add(new CodeGenerator.MethodCollectionItem(
						string.Format("Create{0}Parameter", resultParameter.Name), true, "ProcessSchemaParameter",
						string.Empty, false, string.Empty, bodyCollection));
				}
			}
			foreach (var processSchemaParameter in processTaskSchema.Parameters) {
				if (processSchemaParameter.IsInherited) {
					continue;
				}
				// Builds an object initializer line by line. The Name line is written without a
				// comma and gets one appended next. Every optional member added later ends in a
				// comma, and IsLazy is always the last member, without one.
				var bodyCollection = new Collection<string> {
					"return new ProcessSchemaParameter(SchemaManagerProvider) {",
					string.Format("\tUId = {0},", GeneratorUtilities.GenerateValue(processSchemaParameter.UId)),
					string.Format("\tName = \"{0}\"", processSchemaParameter.Name)
				};
				bodyCollection[bodyCollection.Count - 1] += ",";
				bodyCollection.Add(string.Format("\tDataValueType = DataValueTypeManager.GetInstanceByName(\"{0}\"),",
						processSchemaParameter.DataValueType.Name));
				// SourceValue is written only when there is a source. ReferenceSchemaName is
				// written only when the reference UId is empty and a name is set.
				// ReferenceSchemaUId is always written.
				if (processSchemaParameter.SourceValue.Source != ProcessSchemaParameterValueSource.None) {
					bodyCollection.Add(string.Format("\tSourceValue = {0},",
							GeneratorUtilities.GenerateValue(processSchemaParameter.SourceValue, null, (processSchemaParameter.SourceValue).GetType(), 4)));
				}
				var schemaUId = processSchemaParameter.ReferenceSchemaUId;
				var schemaName = processSchemaParameter.ReferenceSchemaName;
				if (GuidUtilities.IsEmpty(schemaUId) && StringUtilities.IsNotNullOrEmpty(schemaName)) {
					bodyCollection.Add(string.Format("\tReferenceSchemaName = {0},",
						GeneratorUtilities.GenerateValue(schemaName)));
				}
				bodyCollection.Add(string.Format("\tReferenceSchemaUId = {0},",
					GeneratorUtilities.GenerateValue(processSchemaParameter.ReferenceSchemaUId)));
				bodyCollection.Add(string.Format("\tIsResult = {0},",
					GeneratorUtilities.GenerateValue(processSchemaParameter.IsResult, null, processSchemaParameter.IsResult.GetType(), 4)));
				bodyCollection.Add(string.Format("\tIsPerformer = {0},",
					GeneratorUtilities.GenerateValue(processSchemaParameter.IsPerformer, null, processSchemaParameter.IsPerformer.GetType(), 4)));
				bodyCollection.Add(string.Format("\tIsValueSerializable = {0},",
					GeneratorUtilities.GenerateValue(processSchemaParameter.IsValueSerializable, null, processSchemaParameter.IsValueSerializable.GetType(), 4)));
				bodyCollection.Add(string.Format("\tIsRequired = {0},",
					GeneratorUtilities.GenerateValue(processSchemaParameter.IsRequired, null, processSchemaParameter.IsRequired.GetType(), 4)));
				bodyCollection.Add(string.Format("\tIsLazy = {0}",
					GeneratorUtilities.GenerateValue(processSchemaParameter.IsLazy, null, processSchemaParameter.IsLazy.GetType(), 4)));
				bodyCollection.Add("};");
				protectedMethods.Add(new CodeGenerator.MethodCollectionItem(
					string.Format("Create{0}Parameter", processSchemaParameter.Name), "ProcessSchemaParameter",
						string.Empty, false, string.Empty, bodyCollection));
			}
		}

		/// <summary>
		/// All protected schema methods go out as one block, in this order: the initialisation
		/// methods, the Create…Parameter factories, then the class methods gathered by
		/// AddSchemaClassMethods.
		/// </summary>
		private void WriteSchemaProtectedMethods(GeneratorContext context, SchemaCodeGeneratorResource<ProcessUserTaskSchema>  resource,
				ProcessUserTaskSchema processTaskSchema) {
			var protectedMethods = new Collection<CodeGenerator.MethodCollectionItem>();
			AddSchemaInitializeMethods(resource, processTaskSchema, protectedMethods);
			WriteSchemaCreateParametersMethods(context, resource, processTaskSchema, protectedMethods);
			AddSchemaClassMethods(resource.Item, resource.Item.ParentSchema, protectedMethods);
			WriteMethodCollection(context, GeneratorTokenVisibility.Protected, protectedMethods);
		}

		private void AddSchemaInitializeMethods(SchemaCodeGeneratorResource<ProcessUserTaskSchema> resource, 
				ProcessUserTaskSchema processTaskSchema, Collection<CodeGenerator.MethodCollectionItem> protectedMethods) {
			AddInitializeSchemaPropertiesMethod(resource, processTaskSchema, protectedMethods);
			AddInitializeSchemaParametersMethods(resource, processTaskSchema, protectedMethods);
			AddInitializeSchemaLocalizableStringsMethods(processTaskSchema, protectedMethods);
		}

		/// <summary>
		/// Emits InitializeProperties, which assigns the schema's identity, usage type, edit page
		/// UIds, zipped execute body, referenced schema UIds and flags. Values come from the schema
		/// instance at generation time.
		/// </summary>
		private void AddInitializeSchemaPropertiesMethod(SchemaCodeGeneratorResource<ProcessUserTaskSchema> resource,
				ProcessUserTaskSchema processTaskSchema, Collection<CodeGenerator.MethodCollectionItem> protectedMethods) {
			var bodyCollection = new Collection<string> {
				string.Format("UId = {0};", GeneratorUtilities.GenerateValue(processTaskSchema.UId)),
				string.Format("RealUId = {0};", GeneratorUtilities.GenerateValue(processTaskSchema.RealUId)),
				string.Format("Name = \"{0}\";", resource.Name),
				string.Format("CreatedInPackageId = {0};", GeneratorUtilities.GenerateValue(resource.Item.CreatedInPackageId))
			};
			var usageType = GeneratorUtilities.GeneratePropertyValue(processTaskSchema,
				processTaskSchema.GetType().GetProperty("UsageType"));
			bodyCollection.Add("UsageType = " + usageType + ";");
			bodyCollection.Add(string.Format("ParametersEditPageSchemaUId = {0};",
				GeneratorUtilities.GenerateValue(processTaskSchema.ParametersEditPageSchemaUId)));
			bodyCollection.Add(string.Format("ParametersEditPageSchemaV2UId = {0};",
					GeneratorUtilities.GenerateValue(processTaskSchema.ParametersEditPageSchemaV2UId)));
			bodyCollection.Add(string.Format("DcmParametersEditPageSchemaV2UId = {0};",
					GeneratorUtilities.GenerateValue(processTaskSchema.DcmParametersEditPageSchemaV2UId)));
			var executeBody = GeneratorUtilities.GeneratePropertyValue(processTaskSchema,
				processTaskSchema.GetType().GetProperty("ExecuteBody"));
			// The property value is expected to end with a closing quote, which is why the check
			// anchors on a quote and the insert goes before the last character. For example, a
			// body ending in DoWork(); gets "\nreturn true;" added before the quote. A body
			// already ending in return done; is left as is.
			var regex = new System.Text.RegularExpressions.Regex("return\\s+\\w+\\s*;\\s*\"$");
			if (regex.Match(executeBody).Length == 0) {
				executeBody = executeBody.Insert(executeBody.Length - 1, "\nreturn true;");
			}
			// The final execute body text is emitted as a byte array string and assigned to
			// ZipExecuteBody.
			var zipExecuteBody = GeneratorUtilities.GetByteArrayStringForCodeGeneration(executeBody);
			bodyCollection.Add("ZipExecuteBody = " + zipExecuteBody + ";");
			foreach (var referenceSchemaUId in processTaskSchema.ReferenceSchemaUIds) {
				bodyCollection.Add(string.Format("ReferenceSchemaUIds.Add({0});", GeneratorUtilities.GenerateValue(referenceSchemaUId)));
			}
			var serializeToDb = GeneratorUtilities.GeneratePropertyValue(processTaskSchema, processTaskSchema.GetType().GetProperty("SerializeToDB"));
			bodyCollection.Add(string.Format("{0} = {1};", "SerializeToDB", serializeToDb));
			var isUserTask = GeneratorUtilities.GeneratePropertyValue(processTaskSchema, processTaskSchema.GetType().GetProperty("IsUserTask"));
			bodyCollection.Add(string.Format("{0} = {1};", "IsUserTask", isUserTask));
			var isPartial = GeneratorUtilities.GeneratePropertyValue(processTaskSchema, processTaskSchema.GetType().GetProperty("IsPartial"));
			bodyCollection.Add(string.Format("{0} = {1};", "IsPartial", isPartial));
	
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem("InitializeProperties", true, string.Empty, true, string.Empty, bodyCollection));
		}
		
		/// <summary>
		/// The emitted InitializeParameters calls SetParametersDefInheritance first, then adds each
		/// own parameter in schema order. Each call relies on the matching factory from the second
		/// loop of WriteSchemaCreateParametersMethods, which covers the same non-inherited set.
		/// </summary>
		private void AddInitializeSchemaParametersMethods(SchemaCodeGeneratorResource<ProcessUserTaskSchema> resource,
			ProcessUserTaskSchema processTaskSchema, Collection<CodeGenerator.MethodCollectionItem> protectedMethods) {
			var bodyCollection = new Collection<string> {
				"SetParametersDefInheritance();"
			};
			foreach (var parameter in processTaskSchema.Parameters) {
				if (!parameter.IsInherited) {
					bodyCollection.Add(string.Format("Parameters.Add(Create{0}Parameter());", parameter.Name));
				}
			}
			protectedMethods.Add(new CodeGenerator.MethodCollectionItem("InitializeParameters", true, string.Empty, true, string.Empty, bodyCollection));
		}
		
		/// <summary>
		/// Public schema methods are written in a fixed order. GetResultParameterAllValues and
		/// SynchronizeDynamicParameters are included only when the schema defines them.
		/// </summary>
		private void WriteSchemaPublicMethods(GeneratorContext context, SchemaCodeGeneratorResource<ProcessUserTaskSchema> resource,
				ProcessUserTaskSchema processTaskSchema) {
			var publicMethods = new Collection<CodeGenerator.MethodCollectionItem>();
			AddCloneSchemaMethod(resource.SchemaName, publicMethods);
			AddGetParentRealUIdsMethod(publicMethods, resource.Item.RealUId);
			AddInitializePrimaryInfoSchemaMethod(publicMethods);
			AddGetResultParameterAllValuesSchemaMethod(processTaskSchema, publicMethods);
			AddSynchronizeDynamicParametersSchemaMethod(processTaskSchema, publicMethods);
			AddCreateProcessUserTaskSchemaMethod(resource.Name, processTaskSchema, publicMethods);
			WriteMethodCollection(context, GeneratorTokenVisibility.Public, publicMethods);
		}
		
		/// <summary>
		/// Emits two constructors, one taking the manager and one copying from a source schema.
		/// Each passes its argument on and has an empty body.
		/// </summary>
		private void WriteSchemaConstructors(GeneratorContext context, SchemaCodeGeneratorResource<ProcessUserTaskSchema> resource,
			ProcessUserTaskSchema processTaskSchema) {
			var constructors = new Collection<CodeGenerator.BaseMethodCollectionItem> {
				new CodeGenerator.BaseMethodCollectionItem("ProcessUserTaskSchemaManager processUserTaskSchemaManager",
					true, "processUserTaskSchemaManager", new Collection<string>()),
				new CodeGenerator.BaseMethodCollectionItem("ProcessUserTaskSchema source", true, "source", new Collection<string>())
			};
			WriteConstructorCollection(context, resource.SchemaName, GeneratorTokenVisibility.Public, constructors);
		}
		
		#endregion

		#region Methods: Protected

		/// <summary>
		/// These namespaces are made available to both generated classes, so generated bodies can
		/// use Newtonsoft.Json, web controls or globalization types without qualification.
		/// </summary>
		protected override void SpecifyCommonUsingCollection(Collection<string> commonUsingCollection, ProcessUserTaskSchema schema) {
			commonUsingCollection.Add("System");
			commonUsingCollection.Add("System.Collections.Generic");
			commonUsingCollection.Add("System.Collections.ObjectModel");
			commonUsingCollection.Add("System.Globalization");
			commonUsingCollection.Add("Norlelia.Common");
			commonUsingCollection.Add("Norlelia.Core");
			commonUsingCollection.Add("Norlelia.Core.Configuration");
			commonUsingCollection.Add("Norlelia.Core.DB");
			commonUsingCollection.Add("Norlelia.Core.Entities");
			commonUsingCollection.Add("Norlelia.Core.Process");
			commonUsingCollection.Add("Norlelia.UI.WebControls.Controls");
			commonUsingCollection.Add("Newtonsoft.Json");
			commonUsingCollection.Add("Newtonsoft.Json.Linq");
		}

		/// <summary>
		/// The schema class members come first, then WriteProcessTaskCode writes the task class.
		/// Reordering these calls changes the layout of the generated file.
		/// </summary>
		protected override void WriteSchemaClassBody(GeneratorContext context, SchemaCodeGeneratorResource<ProcessUserTaskSchema> resource, GeneratorTokenVisibility sourceVisibility) {
			var processTaskSchema = resource.Item;
			WriteSchemaConstructors(context, resource, processTaskSchema);
			WriteSchemaProtectedMethods(context, resource, processTaskSchema);
			WriteSchemaPublicMethods(context, resource, processTaskSchema);
			WriteProcessTaskCode(context, resource);
		}

		/// <summary>
		/// Being protected virtual, a subclass can replace how the property data bodies are
		/// produced. The caller passes the two collections in the order described in
		/// WriteProcessUserTaskMethods.
		/// </summary>
		protected virtual void WriteReadAndWritePropertiesDataMethodsBody(ProcessUserTaskSchema schema,
			Collection<string> applyMetaDataMethodBody, Collection<string> writePropertiesDataMethodBody) {
			_processGenerator.GenerateMethodsApplyAndWritePropertyValues(schema, applyMetaDataMethodBody,
				writePropertiesDataMethodBody);
		}

		#endregion
	}
}
