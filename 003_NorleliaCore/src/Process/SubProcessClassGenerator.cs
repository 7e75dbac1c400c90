/*
 * Builds C# source text for a proxy class of a sub-process element, based on SubProcessProxy, by
 * writing through the CodeGenerator helpers into the shared GeneratorContext. WriteClass is the
 * entry point. It opens the region and the class, then writes a constructor, one public property
 * per parameter of the sub-process schema, private initial-value getters, and the protected
 * initialization methods. The _initialData tuples hold a parameter name, an optional literal value
 * expression and optional property metadata. They drive both InitializeParameterValues and the
 * private getters, which must agree on the getter names produced by
 * GetPropertyInitialValueMethodName.
 */
using System;
using System.Collections.ObjectModel;
using Norlelia.Common;
using Norlelia.Core.CodeGeneration;

namespace Norlelia.Core.Process
{
	#region Class: SubProcessClassGenerator

	/// <summary>
	/// Класс <see cref="SubProcessClassGenerator"/> генерирует код класса процесса-прокси для обращения к параметрам вложенного процесса.
	/// </summary>
	internal class SubProcessClassGenerator : CodeGenerator
	{

		#region Fields: Private

		/// <summary>
		/// Контекст генерации кода.
		/// </summary>
		private readonly GeneratorContext _context;

		/// <summary>
		/// Схема вложенного процесса в хранилище <see cref="ProcessSchemaManager"/>.
		/// </summary>
		private readonly ProcessSchemaSubProcess _subProcessElement;

		/// <summary>
		/// Коллекция элементов <see cref="CodeGenerator.PropertyCollectionItem"/> с данными свойств генерируемого класса.
		/// </summary>
		private readonly Collection<
			Tuple<string, string, PropertyCollectionItem>
		> _initialData;

		/// <summary>
		/// Наименование генерируемого класса.
		/// </summary>
		private readonly string _className;

		#endregion

		#region Constructors: Internal

		/// <summary>
		/// Создает экземпляр класса <see cref="SubProcessClassGenerator"/>.
		/// </summary>
		/// <param name="context">Контекст (основной класс) процесса.</param>
		/// <param name="subProcessElement">Схема вложенного процесса в хранилище <see cref="ProcessSchemaManager"/>.</param>
		/// <param name="initialData">Коллекция элементов <see cref="CodeGenerator.PropertyCollectionItem"/> с данными свойств генерируемого класса.</param>
		internal SubProcessClassGenerator(GeneratorContext context, ProcessSchemaSubProcess subProcessElement,
			Collection<Tuple<string, string, PropertyCollectionItem>> initialData) {
			// All three arguments are required; the fields below are dereferenced without further
			// checks.
			ValidateUtilities.CheckArgumentNull(context, "context");
			ValidateUtilities.CheckArgumentNull(subProcessElement, "subProcessElement");
			ValidateUtilities.CheckArgumentNull(initialData, "initialData");
			_context = context;
			_subProcessElement = subProcessElement;
			_initialData = initialData;
			// The class name is computed once here and exposed through ClassName, so the
			// constructor, the class declaration and the Assign method all use the same name.
			_className = ProcessGenerator.GetProcessElementClassName(_subProcessElement);
		}

		#endregion

		#region Properties: Internal

		internal string ClassName => _className;

		#endregion

		#region Methods: Private

		/// <summary>
		/// For example, a parameter "Amount" gives "GetAmountInitialValue". WritePrivateMethods
		/// declares this name and InitializeParameterValues calls it, so both must go through this
		/// method.
		/// </summary>
		private string GetPropertyInitialValueMethodName(string parameterName) {
			return "Get" + parameterName + "InitialValue";
		}

		/// <summary>
		/// Generates InitializeOwnProperties(Process owner). It casts owner to the class named
		/// after the containing process schema and copies the element's name, its serialization and
		/// logging flags, and its UId into the proxy as literals.
		/// </summary>
		private void WriteMethod_InitializeOwnProperties(Collection<MethodCollectionItem> methods) {
			ProcessSchema processSchema = _subProcessElement.ProcessSchema;
			var methodBody = new Collection<string> {
				string.Format("var process = ({0})owner;", processSchema.Name),
				string.Format("Name = \"{0}\";", _subProcessElement.Name),
				string.Format("SerializeToDB = {0};",
					_subProcessElement.SerializeToDB ? "true" : "false"),
				string.Format("IsLogging = {0};", _subProcessElement.IsLogging
					? "true" : "false"),
				string.Format("SchemaElementUId = {0};",
					GeneratorUtilities.GenerateValue(_subProcessElement.UId)),
				"CreatedInSchemaUId = process.InternalSchemaUId;"
			};
			ProcessSchemaLane lane = ProcessGenerator.FindProcessSchemaLane(
				processSchema, _subProcessElement.ContainerUId);
			// The ProcessLane assignment is emitted only when a lane is found for the element's
			// container.
			if (lane != null) {
				methodBody.Add("ProcessLane = process." + lane.Name + ";");
			}
			var method = new MethodCollectionItem("InitializeOwnProperties",
				true, string.Empty, "Process owner", true, "owner", methodBody);
			methods.Add(method);
		}

		/// <summary>
		/// Emits one SetParameterValue call per tuple. A non-null literal value is used as is. When
		/// the value is null but metadata exists, a call to the generated private getter is used
		/// instead, for example SetParameterValue("Amount", GetAmountInitialValue());.
		/// </summary>
		private void WriteMethod_InitializeParameterValues(Collection<MethodCollectionItem> methods) {
			ProcessSchema processSchema = _subProcessElement.ProcessSchema;
			Collection<string> methodBody = new Collection<string> {
				string.Format("var process = ({0})Owner;", processSchema.Name)
			};
			foreach (Tuple<string, string, PropertyCollectionItem> initialData in _initialData) {
				string propertyName = initialData.Item1;
				string value = initialData.Item2;
				PropertyCollectionItem propertyMetaData = initialData.Item3;
				if ((value == null) && (propertyMetaData != null)) {
					value = GetPropertyInitialValueMethodName(propertyName) + "()";
				}
				methodBody.Add(string.Format("SetParameterValue(\"{0}\", {1});", propertyName, value));
			}
			var method = new MethodCollectionItem("InitializeParameterValues",
				true, string.Empty, string.Empty, true, string.Empty, methodBody);
			methods.Add(method);
		}

		/// <summary>
		/// Private getters are written before the protected methods that call them.
		/// </summary>
		private void WriteMethods() {
			WritePrivateMethods();
			WriteProtectedMethods();
		}

		/// <summary>
		/// Turns a possibly multi-line value expression into a method body. "return " is added to
		/// the first line and ";" to the last. For example, ["a", ".B()"] becomes ["return a",
		/// ".B();"], and ["x"] becomes ["return x;"]. An empty input gives an empty body.
		/// </summary>
		private Collection<string> GetPropertyInitialValueMethodBody(Collection<string> getValueBody) {
			var methodBody = new Collection<string>();
			int returnIndex = 0;
			int lastStatementIndex = getValueBody.Count - 1;
			for (int i = 0; i < getValueBody.Count; i++) {
				string statement = getValueBody[i];
				if (i == returnIndex) {
					statement = "return " + statement;
				}
				if (i == lastStatementIndex) {
					statement = statement + ";";
				}
				methodBody.Add(statement);
			}
			return methodBody;
		}

		/// <summary>
		/// A getter is generated only for tuples whose metadata has a non-empty GetValueBody. The
		/// getter's return type is the metadata's PropertyType. If no tuple qualifies, no private
		/// section is written at all.
		/// </summary>
		private void WritePrivateMethods() {
			var methods = new Collection<MethodCollectionItem>();
			foreach (Tuple<string, string, PropertyCollectionItem> initialData in _initialData) {
				string propertyName = initialData.Item1;
				PropertyCollectionItem propertyMetaData = initialData.Item3;
				if (propertyMetaData != null) {
					Collection<string> getValueBody = propertyMetaData.GetValueBody;
					if (!CollectionUtilities.IsNullOrEmpty(getValueBody)) {
						string methodName = GetPropertyInitialValueMethodName(propertyName);
						Collection<string> methodBody = GetPropertyInitialValueMethodBody(getValueBody);
						var method = new MethodCollectionItem(methodName, false, propertyMetaData.PropertyType,
							string.Empty, false, string.Empty, methodBody);
						methods.Add(method);
					}
				}
			}
			if (methods.Count > 0) {
				WriteMethodCollection(_context, GeneratorTokenVisibility.Private, methods);
			}
		}

		/// <summary>
		/// Collects InitializeOwnProperties, InitializeParameterValues and the method added by
		/// ProcessGenerator.WriteMethodAssign, then writes all three as protected.
		/// </summary>
		private void WriteProtectedMethods() {
			var methods = new Collection<MethodCollectionItem>();
			WriteMethod_InitializeOwnProperties(methods);
			WriteMethod_InitializeParameterValues(methods);
			ProcessGenerator.WriteMethodAssign(methods, _className,
				_subProcessElement);
			WriteMethodCollection(_context, GeneratorTokenVisibility.Protected,
				methods);
		}

		/// <summary>
		/// Each sub-process parameter becomes a typed property. Its getter reads
		/// GetParameterValue&lt;T&gt;("Name") and its setter calls SetParameterValue, so the
		/// generated code keeps the values in the proxy's parameter storage rather than in fields.
		/// </summary>
		private void WriteParameterAsClassProperty(
			Collection<PropertyCollectionItem> properties,
			ProcessSchemaParameter parameter) {
			string propertyName = parameter.Name;
			string propertyType = GeneratorUtilities.GenerateTypeAlias(parameter.DataValueType.ValueType);
			var getValueBody = new Collection<string> {
				string.Format("return GetParameterValue<{0}>(\"{1}\");", propertyType, propertyName)
			};
			var setValueBody = new Collection<string> {
				string.Format("SetParameterValue(\"{0}\", value);", propertyName)
			};
			var propertyData = new PropertyCollectionItem(
				propertyName, propertyType, getValueBody, setValueBody);
			properties.Add(propertyData);
		}

		private void WritePublicProperties() {
			var properties = new Collection<PropertyCollectionItem>();
			// Properties come from the sub-process schema (Schema), while the owner cast in
			// InitializeOwnProperties uses the containing process schema (ProcessSchema).
			foreach (ProcessSchemaParameter parameter in _subProcessElement.Schema.Parameters) {
				WriteParameterAsClassProperty(properties, parameter);
			}
			WritePropertyCollection(_context,
				GeneratorTokenVisibility.Public, properties);
		}

		private void WriteProperties() {
			WritePublicProperties();
		}

		/// <summary>
		/// The generated constructor takes a UserConnection and the flow-node type named by
		/// GetFlowNodeSchemaName. It passes both to the base constructor and sets InitialSchemaUId
		/// to the sub-process schema's UId.
		/// </summary>
		private void WriteConstructor() {
			var process = _subProcessElement.Schema;
			var methodInitBody = new Collection<string> {
				string.Format("InitialSchemaUId = {0};",
					GeneratorUtilities.GenerateValue(process.UId))
			};
			string processTypeName = ProcessGenerator.GetFlowNodeSchemaName(_subProcessElement);
			string parameters = "UserConnection userConnection, " + processTypeName + " process";
			WriteConstructor(_context, _className, GeneratorTokenVisibility.Public, parameters,
				true, "userConnection, process", methodInitBody);
		}

		#endregion

		#region Methods: Internal

		internal void WriteClass() {
			WriteClassRegion(_context, _className, GeneratorTokenVisibility.Private);
			Collection<string> excludeSections = GetExcludeDocumentationSection();
			WriteClassName(_context, _className, "SubProcessProxy", false, false,
				string.Empty, string.Empty, GeneratorTokenVisibility.Public, excludeSections);
			// Конструктор.
			WriteRegion(_context, RegionTokenType.Constructors, GeneratorTokenVisibility.Public);
			WriteConstructor();
			// Свойства.
			WriteProperties();
			// Методы.
			WriteMethods();
			// Closes two of the tokens left open in the context by the writes above. This count is
			// tied to what WriteClass opens.
			_context.CloseOpenedTokens(2);
		}

		#endregion

	}

	#endregion

}
