/*
 * Generates C# source for an embedded process schema by overriding steps of the base process
 * schema generator. WriteProcessCode copies the generic constraint and type parameter from the
 * resource, runs the base generation, then closes two open tokens and starts a second public
 * generic class of the same name with a UserConnection constructor. The overrides change what the
 * base emits. Catch signal events get a Message initializer, and reaching a signal event records
 * it in ActivatedEventElements. The meta-path initialization method stays empty, and CloneShallow
 * only defers to the base class. A property typed by GenericTypeParameter and named by
 * _targetPropertyName is added when the check in WriteProcessProperties passes.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.ObjectModel;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.CodeGeneration;

	/// <summary>
	/// Provides <see cref="ProcessSchema"/> object code generation functionality.
	/// </summary>
	public abstract class EmbeddedProcessSchemaGenerator : ProcessSchemaGenerator
	{
		#region Constructors: Protected

		/// <summary>
		/// Initializes a new instance of the <see cref="EmbeddedProcessSchemaGenerator"/> class instance.
		/// </summary>
		/// <param name="userConnection">User connection instance.</param>
		/// <param name="namespaceName">Target namespace name.</param>
		protected EmbeddedProcessSchemaGenerator(UserConnection userConnection, string namespaceName)
				: base(userConnection, namespaceName) {
		}

		#endregion

		#region Fields: Protected

		/// <summary>
		/// Name of the extra property written by WriteProcessProperties; empty by default and
		/// writable only through this protected field, since TargetPropertyName has no setter.
		/// </summary>
		[CLSCompliant(false)]
		protected string _targetPropertyName = string.Empty;

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Taken from the resource in WriteProcessCode and compared with _targetPropertyName in
		/// WriteProcessProperties.
		/// </summary>
		public string ParentGenericConstraint {
			get;
			set;
		}
		
		/// <summary>
		/// Type of the generated target property and its backing field, also taken from the
		/// resource in WriteProcessCode.
		/// </summary>
		public string GenericTypeParameter {
			get;
			set;
		}

		public string TargetPropertyName {
			get {
					return _targetPropertyName;
			}
		}

		/// <inheritdoc cref="ProcessSchemaGenerator.WriteProcessIntermediateCatchSignalEventProperties(Norlelia.Core.CodeGeneration.GeneratorContext, Collection{CodeGenerator.PropertyCollectionItem}, ProcessSchemaIntermediateCatchSignalEvent)"/>
		protected override void WriteProcessIntermediateCatchSignalEventProperties(GeneratorContext context,
				Collection<CodeGenerator.PropertyCollectionItem> publicProperties,
				ProcessSchemaIntermediateCatchSignalEvent catchEvent) {
			string propertyType = "ProcessIntermediateCatchSignalEvent";
			string propertyName = catchEvent.Name;
			string fieldName = "_" + StringUtilities.ToLowerCamelCase(propertyName);
			propertyType = WriteFlowElementPropertyType(context, catchEvent, propertyType);
			// The property is backed by a field named with an underscore plus the lower camel case
			// event name, and its initializer adds one line that sets Message from the schema
			// event's Message text.
			publicProperties.Add(new CodeGenerator.PropertyCollectionItem(propertyName, propertyType,
				GenerateFlowElementObjectInitializer(catchEvent, fieldName, propertyType,
					new Collection<string> {
						"\tMessage = \"" + catchEvent.Message + "\""
					}),
				new CodeGenerator.FieldToken(fieldName, propertyType)));
		}

		/// <inheritdoc cref="ProcessSchemaGenerator.PrepareNextIntermediateCatchSignalEvent"/>
		protected override void PrepareNextIntermediateCatchSignalEvent(ProcessSchemaFlowNode flowNode,
				ProcessSchemaIntermediateCatchSignalEvent nextFlowNode, Collection<string> executedMethodBody,
				bool isActivityConditionalFlow) {
			// These are exact type checks: after one of these four gateway types nothing is
			// emitted, while a subclass of them would not match and would get the lines below.
			if ((flowNode.GetType() == typeof(ProcessSchemaParallelGateway))
					|| (flowNode.GetType() == typeof(ProcessSchemaExclusiveGateway))
					|| (flowNode.GetType() == typeof(ProcessSchemaInclusiveGateway))
					|| (flowNode.GetType() == typeof(ProcessSchemaEventBasedGateway))) {
				return;
			}
			// Emits code that adds the next event's name to ActivatedEventElements, guarded by
			// Contains so repeated passes add no duplicate.
			executedMethodBody.Add("\t\t\tif (!ActivatedEventElements.Contains(\"" + nextFlowNode.Name
				+ "\")) {");
			executedMethodBody.Add("\t\t\t\tActivatedEventElements.Add(\"" + nextFlowNode.Name + "\");");
			executedMethodBody.Add("\t\t\t}");
			// For a conditional flow from an activity, this extra brace closes the condition block
			// wrapping this flow's generated code, which is opened outside this method.
			if (isActivityConditionalFlow) {
				executedMethodBody.Add("\t\t\t}");
			}
		}

		/// <inheritdoc cref="ProcessSchemaGenerator.AddInitializeMetaPathParameterValuesMethod(ProcessSchema, Collection{CodeGenerator.MethodCollectionItem})"/>
		protected override void AddInitializeMetaPathParameterValuesMethod(ProcessSchema schema,
               Collection<CodeGenerator.MethodCollectionItem> protectedMethods) {
		}

		/// <inheritdoc cref="ProcessSchemaGenerator.WriteCloneShallowMethodBody(ProcessSchema, Collection{string})"/>
		protected override void WriteCloneShallowMethodBody(ProcessSchema schema,
				Collection<string> cloneShallowMethodBody) {
			// The generated CloneShallow returns the base class result and copies no members of
			// its own.
			cloneShallowMethodBody.Add("return base.CloneShallow();");
		}

		/// <inheritdoc cref="ProcessSchemaGenerator.WriteProcessProperties(Norlelia.Core.CodeGeneration.GeneratorContext, ProcessSchema, Collection{CodeGenerator.PropertyCollectionItem})"/>
		protected override void WriteProcessProperties(GeneratorContext context, ProcessSchema processSchema,
				Collection<CodeGenerator.PropertyCollectionItem> publicProperties) {
			base.WriteProcessProperties(context, processSchema, publicProperties);
			// Writes the property only if ParentGenericConstraint equals _targetPropertyName or
			// the parent is the manager's default schema; with constraint 'Owner' and target
			// 'Owner' it is written even under another parent.
			if (!String.Equals(ParentGenericConstraint, _targetPropertyName)
					&& !Object.Equals(processSchema.ParentSchema.UId, ProcessSchemaManager.DefSchema.UId)) {
				return;
			}
			// The generated property is a plain get/set pair over a field typed by
			// GenericTypeParameter.
			string fieldName = "_" + StringUtilities.ToLowerCamelCase(_targetPropertyName);
			var publicProperty = new CodeGenerator.PropertyCollectionItem(_targetPropertyName, GenericTypeParameter,
					new Collection<string>() {
						"return " + fieldName + ";"
					}, new Collection<string>() {
						fieldName + " = value;"
					},
					new CodeGenerator.FieldToken(fieldName, GenericTypeParameter));
			// Emitted directly through WriteProperty instead of being added to publicProperties.
			WriteProperty(context, publicProperty.PropertyName, GeneratorTokenVisibility.Public,
					publicProperty.PropertyType, publicProperty.GetterBody, publicProperty.SetterBody, publicProperty.FieldToken);
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc cref="SchemaCodeGenerator.WriteProcessCode(GeneratorContext, CodeGeneration.SchemaCodeGeneratorResource{ProcessSchema}, GeneratorTokenVisibility)" />
		public override void WriteProcessCode(GeneratorContext context,
				CodeGeneration.SchemaCodeGeneratorResource<ProcessSchema> resource,
				GeneratorTokenVisibility sourceVisibility) {
			// Stored first so both values are in place for the rest of this generation pass,
			// including WriteProcessProperties.
			ParentGenericConstraint = resource.ParentGenericConstraint;
			GenericTypeParameter = resource.GenericTypeParameter;
			base.WriteProcessCode(context, resource, sourceVisibility);
			// Closes two levels left open by the base output before the second class is started.
			context.CloseOpenedTokens(2);
			WriteClassRegion(context, resource.Name, GeneratorTokenVisibility.Public);
			// The declared name is generic: resource.Name followed by resource.GenericConstraint
			// in angle brackets, so a constraint 'T' gives 'Name<T>'.
			WriteClassName(context, resource.Name, resource.Name + "<" + resource.GenericConstraint + ">",
				false, false, string.Empty, string.Empty, GeneratorTokenVisibility.Public,
				GetExcludeDocumentationSection());
			// The constructor has a single UserConnection parameter and an empty body collection.
			WriteConstructor(context, resource.Name, GeneratorTokenVisibility.Public,
				"UserConnection userConnection", true, "userConnection", new Collection<string>());
		}

		#endregion
	}
}
