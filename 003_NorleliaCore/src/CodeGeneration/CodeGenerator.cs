namespace Norlelia.Core.CodeGeneration
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Globalization;
	using System.Linq;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core.Packages;

	#endregion

	/// <summary>
	/// Class represents base term code generator.
	/// </summary>
	public class CodeGenerator
	{

		#region Constructors: Protected

		/// <summary>
		/// Initializes a new instance of the <see cref="CodeGenerator"/> class.
		/// </summary>
		protected CodeGenerator() {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets a string representing a macro of schema name.
		/// </summary>
		public static string SchemaNameMacros {
			get {
				return "#SchemaNameMacros#";
			}
		}

		/// <summary>
		/// Gets a string representing a macro of parent schema name used in code generation.
		/// </summary>
		public static string ParentSchemaNameMacros {
			get {
				return "#ParentSchemaNameMacros#";
			}
		}

		/// <summary>
		/// Gets a string representing a macro of last schema version name used in code generation.
		/// </summary>
		/// <value>Current value of last schema version name macros.</value>
		public static string LastSchemaVersionNameMacros {
			get {
				// The {0} placeholder is filled through string.Format before the macro is
				// substituted into the output.
				return "#LastSchemaVersionNameMacros{0}#";
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Returns documentation section that excludes the member from documentation.
		/// </summary>
		/// <returns>Instance of <see cref="Collection{T}"/></returns>
		protected Collection<string> GetExcludeDocumentationSection() {
			// The tag keeps generated members out of produced documentation.
			return new Collection<string> { "/// <exclude/>" };
		}

		/// <summary>
		/// Writes class name.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="className">Class name.</param>
		/// <param name="parentName">Parent class name.</param>
		/// <param name="isPartial">Is partial.</param>
		/// <param name="isGeneric">Is generic class.</param>
		/// <param name="typeParameterName">Type parameter name for generic class.</param>
		/// <param name="constraint">Constraint type for generic class.</param>
		/// <param name="tokenVisibility">Visibility token.</param>
		/// <param name="documentationBody">Documentation body.</param>
		protected void WriteClassName(GeneratorContext context, string className, string parentName, bool isPartial,
				bool isGeneric, string typeParameterName, string constraint, GeneratorTokenVisibility tokenVisibility,
				Collection<string> documentationBody = null) {
			// The generic form also writes the type parameter and an optional where clause; the
			// plain form ignores the type parameter and constraint.
			if (isGeneric) {
				context.WriteToken(new GenericClassToken(className, typeParameterName, parentName, constraint, isPartial,
					tokenVisibility, documentationBody));
			} else {
				context.WriteToken(new ClassToken(className, parentName, isPartial, tokenVisibility, documentationBody));
			}
		}

		/// <summary>
		/// Writes class name with the sealed and static modifiers.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="className">Class name.</param>
		/// <param name="parentName">Parent class name.</param>
		/// <param name="isFinal">Is sealed.</param>
		/// <param name="isStatic">Is static.</param>
		/// <param name="accessVisibility">Visibility token.</param>
		/// <param name="excludeDocumentationSection">Documentation body.</param>
		protected void WriteClassName(GeneratorContext context, string className, string parentName, bool isFinal,
				bool isStatic, GeneratorTokenVisibility accessVisibility, Collection<string> excludeDocumentationSection) {
			context.WriteToken(new ClassToken(className, parentName, false, accessVisibility,
				excludeDocumentationSection) { IsFinal = isFinal, IsStatic = isStatic });
		}

		/// <summary>
		/// Writes line.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="text">Written text.</param>
		protected void WriteLine(GeneratorContext context, string text) {
			context.WriteLine(text);
		}
		
		/// <summary>
		/// Writes namespace.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="namespaceName">Namespace name.</param>
		protected void WriteNamespace(GeneratorContext context, string namespaceName) {
			context.WriteToken(new NamespaceToken(namespaceName));
		}

		/// <summary>
		/// Writes using.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="usingName">Using name.</param>
		protected void WriteUsing(GeneratorContext context, string usingName) {
			context.WriteToken(new UsingToken(usingName));
		}

		/// <summary>
		/// Writes using collection.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="usingCollection">Using collection.</param>
		protected void WriteUsingCollection(GeneratorContext context, Collection<string> usingCollection) {
			foreach (string usingName in usingCollection) {
				WriteUsing(context, usingName);
			}
		}

		/// <summary>
		/// Writes using collection.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="usingCollection">Using collection.</param>
		protected void WriteUsingCollection(GeneratorContext context, List<string> usingCollection) {
			foreach (string usingName in usingCollection) {
				WriteUsing(context, usingName);
			}
		}

		/// <summary>
		/// Writes region.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="tokenType">Token type.</param>
		/// <param name="regionName">Region name.</param>
		protected void WriteRegion(GeneratorContext context, RegionTokenType tokenType, string regionName) {
			context.WriteToken(new RegionToken(tokenType, regionName));
		}

		/// <summary>
		/// Writes region.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="tokenType">Token type.</param>
		/// <param name="tokenVisibility">Token visibility type.</param>
		protected void WriteRegion(GeneratorContext context, RegionTokenType tokenType,
				GeneratorTokenVisibility tokenVisibility) {
			context.WriteToken(new RegionToken(tokenType, tokenVisibility));
		}

		/// <summary>
		/// Writes class region.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="className">Class name.</param>
		/// <param name="tokenVisibility">Token visibility type.</param>
		protected void WriteClassRegion(GeneratorContext context, string className,
				GeneratorTokenVisibility tokenVisibility) {
			// For a public class the last opened token is closed before the region is written, so
			// the new class region starts outside the previous scope.
			if (tokenVisibility == GeneratorTokenVisibility.Public) {
				context.CloseOpenedTokens(1);
			}
			context.WriteToken(new RegionToken(RegionTokenType.Class, className));
		}

		/// <summary>
		/// Writes custom region.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="tokenType">Token type.</param>
		protected void WriteCustomRegion(GeneratorContext context, RegionTokenType tokenType) {
			context.WriteToken(new RegionToken(tokenType));
		}

		/// <summary>
		/// Writes attribute.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="attributeName">Attribute name.</param>
		protected void WriteAttribute(GeneratorContext context, string attributeName) {
			context.WriteToken(new AttributeToken(attributeName));
		}

		/// <summary>
		/// Writes attribute.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="attributeName">Attribute name.</param>
		/// <param name="attributeParameters">Attribute parameters.</param>
		protected void WriteAttribute(GeneratorContext context, string attributeName,
				ICollection<string> attributeParameters) {
			context.WriteToken(new AttributeToken(attributeName, attributeParameters));
		}

		/// <summary>
		/// Writes constructor.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="className">Class name.</param>
		/// <param name="tokenVisibility">Token visibility type.</param>
		/// <param name="parameters">Method parameters.</param>
		/// <param name="callBaseConstructor">Call base constructor.</param> 
		/// <param name="baseParameters">Base parameters.</param>
		/// <param name="body">Method body.</param>
		protected void WriteConstructor(GeneratorContext context, string className, GeneratorTokenVisibility tokenVisibility,
				string parameters, bool callBaseConstructor, string baseParameters, Collection<string> body) {
			context.WriteToken(new ConstructorToken(className, tokenVisibility, parameters, callBaseConstructor,
					baseParameters, body));
		}

		/// <summary>
		/// Writes constructor.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="className">Class name.</param>
		/// <param name="tokenVisibility">Token visibility type.</param>
		/// <param name="parameters">Method parameters.</param>
		/// <param name="body">Method body.</param>
		protected void WriteConstructor(GeneratorContext context, string className,
				GeneratorTokenVisibility tokenVisibility, string parameters, Collection<string> body) {
			context.WriteToken(new ConstructorToken(className, tokenVisibility, parameters, body));
		}

		/// <summary>
		/// Writes constructor collection.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="className">Class name.</param>
		/// <param name="tokenVisibility">Token visibility type.</param>
		/// <param name="contructorCollection">Constructor collection.</param>
		protected void WriteConstructorCollection(GeneratorContext context, string className,
				GeneratorTokenVisibility tokenVisibility, Collection<BaseMethodCollectionItem> contructorCollection) {
			WriteRegion(context, RegionTokenType.Constructors, tokenVisibility);
			foreach (BaseMethodCollectionItem constructorItem in contructorCollection) {
				WriteConstructor(context, className, tokenVisibility, constructorItem.Parameters,
					constructorItem.CallBaseMethod, constructorItem.BaseParameters, constructorItem.MethodBody);
			}
		}

		/// <summary>
		/// Writes field.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="fieldName">Field name.</param>
		/// <param name="fieldType">Field type.</param>
		/// <param name="tokenVisibility">Token visibility type.</param>
		protected void WriteField(GeneratorContext context, string fieldName, string fieldType,
				GeneratorTokenVisibility tokenVisibility) {
			context.WriteToken(new FieldToken(fieldName, fieldType, tokenVisibility));
		}

		/// <summary>
		/// Writes field.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="fieldName">Field name.</param>
		/// <param name="fieldType">Field type.</param>
		protected void WriteField(GeneratorContext context, string fieldName, string fieldType) {
			context.WriteToken(new FieldToken(fieldName, fieldType));
		}

		/// <summary>
		/// Writes field collection.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="tokenVisibility">Token visibility type.</param>
		/// <param name="fieldCollection">Field collection.</param>
		protected void WriteFieldCollection(GeneratorContext context, GeneratorTokenVisibility tokenVisibility,
				Collection<FieldCollectionItem> fieldCollection) {
			WriteRegion(context, RegionTokenType.Fields, tokenVisibility);
			foreach (FieldCollectionItem fieldCollectionItem in fieldCollection) {
				WriteField(context, fieldCollectionItem.FieldName, fieldCollectionItem.FieldType, tokenVisibility);
			}
		}

		/// <summary>
		/// Writes property.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="propertyName">Property name.</param>
		/// <param name="tokenVisibility">Token visibility type.</param>
		/// <param name="propertyType">Property type.</param>
		/// <param name="getterBody">Getter body.</param>
		/// <param name="setterBody">Setter body.</param>
		/// <param name="fieldToken">Field token.</param>
		protected void WriteProperty(GeneratorContext context, string propertyName, GeneratorTokenVisibility tokenVisibility,
				string propertyType, Collection<string> getterBody, Collection<string> setterBody, FieldToken fieldToken) {
			context.WriteToken(new PropertyToken(propertyName, tokenVisibility, propertyType, getterBody, setterBody,
				fieldToken));
		}

		/// <summary>
		/// Writes property.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="propertyName">Property name.</param>
		/// <param name="tokenVisibility">Token visibility type.</param>
		/// <param name="propertyType">Property type.</param>
		/// <param name="isOverride">Is override.</param>
		/// <param name="getterBody">Getter body.</param>
		/// <param name="setterBody">Setter body.</param>
		/// <param name="fieldToken">Field token.</param>
		/// <param name="isAuto">Auto token value.</param>
		/// <param name="documentationBody">Documentation body.</param>
		protected void WriteProperty(GeneratorContext context, string propertyName, GeneratorTokenVisibility tokenVisibility,
				string propertyType, bool isOverride, Collection<string> getterBody, Collection<string> setterBody,
				FieldToken fieldToken, bool isAuto, Collection<string> documentationBody) {
			context.WriteToken(new PropertyToken(propertyName, tokenVisibility, propertyType, isOverride, getterBody,
				setterBody, fieldToken, isAuto, documentationBody));
		}

		/// <summary>
		/// Writes property collection.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="tokenVisibility">Token visibility type.</param>
		/// <param name="propertyCollection">Property collection.</param>
		protected void WritePropertyCollection(GeneratorContext context, GeneratorTokenVisibility tokenVisibility,
				Collection<PropertyCollectionItem> propertyCollection) {
			// An empty property list writes nothing, not even the region; the field and
			// constructor collections write their region even when empty.
			if (propertyCollection.Count == 0) {
				return;
			}
			WriteRegion(context, RegionTokenType.Properties, tokenVisibility);
			foreach (PropertyCollectionItem propertyCollectionItem in propertyCollection) {
				WriteProperty(context, propertyCollectionItem.PropertyName, tokenVisibility, propertyCollectionItem.PropertyType,
					propertyCollectionItem.IsOverride, propertyCollectionItem.GetterBody, propertyCollectionItem.SetterBody,
					propertyCollectionItem.FieldToken, propertyCollectionItem.IsAuto, propertyCollectionItem.DocumentationBody);
			}
		}

		/// <summary>
		/// Writes method using custom code.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="methodBody">Method body.</param>
		protected void WriteMethod(GeneratorContext context, Collection<string> methodBody) {
			context.WriteToken(new MethodToken(methodBody));
		}

		/// <summary>
		/// Writes method.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="methodName">Method name.</param>
		/// <param name="tokenVisibility">Token visibility type.</param>
		/// <param name="isOverride">Is method override base method.</param>
		/// <param name="resultType">Method result type.</param> 
		/// <param name="parameters">Method parameters.</param>
		/// <param name="callBaseMethod">Call base method with the same name in body of current method.</param>
		/// <param name="baseParameters">Base parameters.</param>
		/// <param name="methodBody">Method body.</param>
		protected void WriteMethod(GeneratorContext context, string methodName, GeneratorTokenVisibility tokenVisibility,
			bool isOverride, string resultType, string parameters, bool callBaseMethod, string baseParameters,
			Collection<string> methodBody) {
			context.WriteToken(new MethodToken(methodName, tokenVisibility, isOverride, resultType, parameters,
				callBaseMethod, baseParameters, methodBody));
		}

		/// <summary>
		/// Writes method.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="methodName">Method name.</param>
		/// <param name="tokenVisibility">Token visibility type.</param>
		/// <param name="isOverride">Is method override base method.</param>
		/// <param name="resultType">Method result type.</param> 
		/// <param name="parameters">Method parameters.</param>
		/// <param name="methodBody">Method body.</param>
		protected void WriteMethod(GeneratorContext context, string methodName, GeneratorTokenVisibility tokenVisibility,
				bool isOverride, string resultType, string parameters, Collection<string> methodBody) {
			context.WriteToken(new MethodToken(methodName, tokenVisibility, isOverride, resultType, parameters, methodBody));
		}

		/// <summary>
		/// Writes method collection.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="tokenVisibility">Token visibility type.</param>
		/// <param name="methodCollection">Method collection.</param>
		protected void WriteMethodCollection(GeneratorContext context, GeneratorTokenVisibility tokenVisibility,
				Collection<MethodCollectionItem> methodCollection) {
			// Writes the methods region before the methods by default.
			WriteMethodCollection(context, tokenVisibility, methodCollection, true);
		}

		/// <summary>
		/// Writes method collection.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="tokenVisibility">Token visibility type.</param>
		/// <param name="methodCollection">Method collection.</param>
		/// <param name="writeRegion">Write region before.</param>
		protected void WriteMethodCollection(GeneratorContext context, GeneratorTokenVisibility tokenVisibility,
				Collection<MethodCollectionItem> methodCollection, bool writeRegion) {
			if (writeRegion) {
				WriteRegion(context, RegionTokenType.Methods, tokenVisibility);
			}
			foreach (MethodCollectionItem methodCollectionItem in methodCollection) {
				// A custom item writes only its raw body lines, with no signature, braces or base
				// call, and uses none of the item's name or type.
				if (methodCollectionItem.IsCustom) {
					WriteMethod(context, methodCollectionItem.MethodBody);
				} else {
					WriteMethod(context, methodCollectionItem.MethodName, tokenVisibility, methodCollectionItem.IsOverride,
						methodCollectionItem.ResultType, methodCollectionItem.Parameters, methodCollectionItem.CallBaseMethod,
						methodCollectionItem.BaseParameters, methodCollectionItem.MethodBody);
				}
			}
		}

		/// <summary>
		/// Writes enum.
		/// </summary>
		/// <param name="context">Code generator's context.</param>
		/// <param name="enumName">Enum name.</param>
		/// <param name="enumBody">Enum body.</param>
		/// <param name="flags">Flag enumeration.</param>
		protected void WriteEnum(GeneratorContext context, string enumName, Collection<string> enumBody, bool flags = false) {
			// The enum is always wrapped in a region named after it and is always public.
			WriteRegion(context, RegionTokenType.Enum, enumName);
			context.WriteToken(new EnumToken(enumName, GeneratorTokenVisibility.Public, enumBody, flags));
		}

		#endregion

		#region Nested: Protected

		#region Class: SingleLineToken

		/// <summary>
		/// Single line code token.
		/// </summary>
		public abstract class SingleLineToken : GeneratorToken
		{

			#region Properties: Public

			/// <summary>
			/// <inheritdoc cref="GeneratorToken" />
			/// </summary>
			public override bool Closeable {
				get {
					return false;
				}
			}

			/// <summary>
			/// <inheritdoc cref="GeneratorToken" />
			/// </summary>
			public override bool ChangeContextLevel {
				get {
					return false;
				}
			}

			/// <summary>
			/// <inheritdoc cref="GeneratorToken" />
			/// </summary>
			public override bool HasExternalIdent {
				get {
					return false;
				}
			}

			/// <summary>
			/// <inheritdoc cref="GeneratorToken" />
			/// </summary>
			public override bool HasInternalIdent {
				get {
					return false;
				}
			}

			#endregion

			#region Constructors: protected

			/// <summary>
			/// Initializes a new instance of the <see cref="SingleLineToken"/> class.
			/// </summary>
			protected SingleLineToken() {
			}

			#endregion

		}

		#endregion

		#region Class: NamespaceToken

		/// <summary>
		/// Code token for namespace.
		/// </summary>
		protected class NamespaceToken : CloseableToken
		{

			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="NamespaceToken"/> class.
			/// </summary>
			/// <param name="name">Name.</param>
			public NamespaceToken(string name) {
				Name = name;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override GeneratorTokenType TokenType {
				get {
					return GeneratorTokenType.Namespace;
				}
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override void Open(GeneratorContext context) {
				base.Open(context);
				// The namespace body is enclosed in braces that the matching Close ends.
				WriteLine("namespace " + Name);
				WriteLine("{");
			}

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override void Close() {
				base.Close();
				WriteLine("}");
			}

			#endregion

		}

		#endregion

		#region Class: UsingToken

		/// <summary>
		/// Code token for using.
		/// </summary>
		protected class UsingToken : SingleLineToken
		{

			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="UsingToken"/> class.
			/// </summary>
			/// <param name="name">Name.</param>
			public UsingToken(string name) {
				Name = name;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override GeneratorTokenType TokenType {
				get {
					return GeneratorTokenType.Using;
				}
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override void Open(GeneratorContext context) {
				base.Open(context);
				WriteLine("using " + Name + ";");
			}

			#endregion

		}

		#endregion

		#region Class: DocumentationToken

		/// <summary>
		/// Code token for documentation.
		/// </summary>
		protected class DocumentationToken : SingleLineToken
		{

			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="DocumentationToken"/> class.
			/// </summary>
			/// <param name="body">Body.</param>
			public DocumentationToken(Collection<string> body) {
				Body = body;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override GeneratorTokenType TokenType {
				get {
					return GeneratorTokenType.Documentation;
				}
			}

			/// <summary>
			/// Gets or sets the value of documentation body.
			/// </summary>
			/// <value>Value of documentation body.</value>
			public Collection<string> Body {
				get;
				set;
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			public override void Open(GeneratorContext context) {
				base.Open(context);
				foreach (string bodyString in Body) {
					WriteLine(bodyString);
				}
			}

			#endregion

		}

		#endregion

		#region Class: AttributeToken

		/// <summary>
		/// Code token for attribute.
		/// </summary>
		protected class AttributeToken : SingleLineToken
		{

			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="AttributeToken"/> class.
			/// </summary>
			/// <param name="name">Name.</param>
			public AttributeToken(string name) {
				Name = name;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="AttributeToken"/> class.
			/// </summary>
			/// <param name="name">Name.</param>
			/// <param name="parameters">Parameters.</param>
			public AttributeToken(string name, ICollection<string> parameters) {
				Name = name;
				Parameters = parameters;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			public override GeneratorTokenType TokenType {
				get {
					return GeneratorTokenType.Attribute;
				}
			}

			/// <summary>
			/// Gets or sets the value of parameters.
			/// </summary>
			/// <value>Parameters.</value>
			public ICollection<string> Parameters {
				get;
				set;
			}

			#endregion

			#region Methods: Private

			/// <summary>
			/// Gets the attribute's parameters string.
			/// </summary>
			/// <returns>Attribute's parameters string.</returns>
			private string GetAttributeParametersString() {
				// With no parameters the attribute is written without parentheses, for example
				// "[Serializable]".
				if (Parameters == null || Parameters.Count == 0) {
					return string.Empty;
				}
				// The flag is true once the first parameter has been written, despite its name, so
				// every later parameter is prefixed with a comma. Example: parameters "a" and "b"
				// give "(a, b)".
				bool isFirst = false;
				StringBuilder buffer = new StringBuilder();
				buffer.Append("(");
				foreach (string parameter in Parameters) {
					buffer.AppendFormat("{0}{1}", isFirst ? ", " : string.Empty,
						parameter);
					if (!isFirst) {
						isFirst = true;
					}
				}
				buffer.Append(")");
				return buffer.ToString();
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			public override void Open(GeneratorContext context) {
				base.Open(context);
				WriteLine("[" + Name + GetAttributeParametersString() + "]");
			}

			#endregion

		}

		#endregion

		#region Class: FieldToken

		/// <summary>
		/// Field token.
		/// </summary>
		public class FieldToken : SingleLineToken
		{

			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="FieldToken"/> class.
			/// </summary>
			/// <param name="name">Token name.</param>
			/// <param name="fieldType">Field type.</param>
			public FieldToken(string name, string fieldType) {
				Name = name;
				FieldType = fieldType;
				TokenVisibility = GeneratorTokenVisibility.Private;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="FieldToken"/> class.
			/// </summary>
			/// <param name="name">Token name.</param>
			/// <param name="fieldType">Field type.</param>
			/// <param name="tokenVisibility">Token visibility.</param>
			public FieldToken(string name, string fieldType, GeneratorTokenVisibility tokenVisibility) {
				Name = name;
				FieldType = fieldType;
				TokenVisibility = tokenVisibility;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="FieldToken"/> class.
			/// </summary>
			/// <param name="name">Token name.</param>
			/// <param name="fieldType">Field type.</param>
			/// <param name="tokenVisibility">Token visibility.</param>
			/// <param name="fieldInitialValue">Field initial value.</param>
			public FieldToken(string name, string fieldType, GeneratorTokenVisibility tokenVisibility, string fieldInitialValue) {
				Name = name;
				FieldType = fieldType;
				TokenVisibility = tokenVisibility;
				FieldInitialValue = fieldInitialValue;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="FieldToken"/> class. Its callers name the arguments; the
			/// order keeps it apart from the constructors above.
			/// </summary>
			/// <param name="name">Token name.</param>
			/// <param name="fieldType">Field type.</param>
			/// <param name="value">Field initial value.</param>
			/// <param name="visibility">Token visibility.</param>
			public FieldToken(string name, string fieldType, string value = null,
					GeneratorTokenVisibility visibility = GeneratorTokenVisibility.Private)
					: this(name, fieldType, visibility, value) {
			}
			
			#endregion

			#region Properties: Public

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override GeneratorTokenType TokenType {
				get {
					return GeneratorTokenType.Field;
				}
			}

			/// <summary>
			/// Gets the token visibility.
			/// </summary>
			/// <value>Token visibility.</value>
			public GeneratorTokenVisibility TokenVisibility {
				get;
				private set;
			}

			/// <summary>
			/// Gets the field type.
			/// </summary>
			/// <value>Field type.</value>
			public string FieldType {
				get;
				private set;
			}

			/// <summary>
			/// Gets the field initial value.
			/// </summary>
			/// <value>Field initial value.</value>
			public string FieldInitialValue {
				get;
				private set;
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// <inheritdoc cref="GeneratorToken" />
			/// </summary>
			public override void Open(GeneratorContext context) {
				base.Open(context);
				// Visibility is written in lower case with the invariant culture so the keyword
				// matches C# regardless of the machine's locale. The initializer is added only
				// when the initial value is non-empty. Example: Private, "int", "_count", "0"
				// gives "private int _count = 0;".
				WriteLine(string.Format("{0} {1} {2}{3};", TokenVisibility.ToString().ToLower(CultureInfo.InvariantCulture),
					FieldType, Name, string.IsNullOrEmpty(FieldInitialValue) ? string.Empty: " = " + FieldInitialValue));
			}

			#endregion

		}

		#endregion

		#region Class: MemberInfoToken

		/// <summary>
		/// Code token for member info.
		/// </summary>
		protected abstract class MemberInfoToken : VisibilityConfigurableToken
		{

			#region Properties: Public

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override bool HasInternalIdent {
				get {
					return false;
				}
			}

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override bool IsContainerToken {
				get {
					return false;
				}
			}

			/// <summary>
			/// Gets the value of override is method.
			/// </summary>
			/// <value> True if method is override; otherwise, False.</value>
			public bool IsOverride {
				get;
				protected set;
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override void Close() {
				base.Close();
				WriteLine("}");
			}
			
			#endregion

			#region Constructors: Protected

			/// <summary>
			/// Initializes a new instance of the <see cref="MemberInfoToken"/> class.
			/// </summary>
			protected MemberInfoToken() {
			}

			#endregion

		}

		#endregion

		#region Class: ClassToken

		/// <summary>
		/// Code token for class.
		/// </summary>
		protected class ClassToken : VisibilityConfigurableToken
		{
			
			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="ClassToken"/> class.
			/// </summary>
			/// <param name="name">Name.</param>
			/// <param name="parentName">Parent name.</param>
			/// <param name="isPartial">Is partial.</param>
			/// <param name="tokenVisibility">Token visibility.</param>
			/// <param name="documentationBody">Documentation body.</param>
			public ClassToken(string name, string parentName, bool isPartial, GeneratorTokenVisibility tokenVisibility,
					Collection<string> documentationBody) {
				Name = name;
				ParentName = parentName;
				TokenVisibility = tokenVisibility;
				IsPartial = isPartial;
				DocumentationBody = documentationBody;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// Gets the value of has external ident.
			/// </summary>
			/// <value>Has external ident.</value>
			public override bool HasExternalIdent {
				get {
					return false;
				}
			}

			/// <summary>
			/// Gets the value of has internal ident.
			/// </summary>
			/// <value>Has internal ident.</value>
			public override bool HasInternalIdent {
				get {
					return false;
				}
			}

			/// <summary>
			/// Gets the token type.
			/// </summary>
			/// <value>Token type.</value>
			public override GeneratorTokenType TokenType {
				get {
					return GeneratorTokenType.Class;
				}
			}

			/// <summary>
			/// Gets the parent name.
			/// </summary>
			/// <value>Parent name.</value>
			public string ParentName {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of is partial.
			/// </summary>
			/// <value>True if is partial; otherwise, False.</value>
			public bool IsPartial {
				get;
				private set;
			}

			/// <summary>
			/// Gets or sets the value of is sealed.
			/// </summary>
			public bool IsFinal { get; set; }

			/// <summary>
			/// Gets or sets the value of is static.
			/// </summary>
			public bool IsStatic { get; set; }

			#endregion

			#region Methods: Public

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override void Open(GeneratorContext context) {
				base.Open(context);
				WriteDocumentationBody(context);
				// The parent name is always appended after a colon, so callers must supply a
				// non-empty parent or the output will not compile.
				WriteLine(TokenVisibilityString + (IsStatic ? " static" : string.Empty) +
					(IsFinal ? " sealed" : string.Empty) + (IsPartial ? " partial" : string.Empty) + " class " + Name + " : " +
					ParentName);
				WriteLine("{");
			}

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override void Close() {
				base.Close();
				WriteLine("}");
			}

			#endregion

		}

		#endregion

		#region Class: EnumToken

		/// <summary>
		/// Code token for enum.
		/// </summary>
		protected class EnumToken : VisibilityConfigurableToken
		{

			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="EnumToken"/> class.
			/// </summary>
			/// <param name="name">Name.</param>
			/// <param name="tokenVisibility">Token visibility.</param>
			/// <param name="enumBody">Enum body.</param>
			/// <param name="flags">Flag enumeration.</param>
			public EnumToken(string name, GeneratorTokenVisibility tokenVisibility, Collection<string> enumBody, bool flags) {
				Name = name;
				TokenVisibility = tokenVisibility;
				EnumBody = enumBody;
				Flags = flags;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			public override GeneratorTokenType TokenType {
				get {
					return GeneratorTokenType.Enum;
				}
			}

			/// <summary>
			/// Gets the value of enum body.
			/// </summary>
			/// <value>Enum body.</value>
			public Collection<string> EnumBody {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of flags.
			/// </summary>
			/// <value>Bool.</value>
			public bool Flags {
				get;
				private set;
			}
			#endregion

			#region Methods: Protected

			protected void WriteEnumBody() {
				if (EnumBody != null) {
					foreach (string enumItem in EnumBody) {
						// Each enum item is indented one tab relative to the enum braces; items
						// must carry their own separating commas.
						WriteLine("\t" + enumItem);
					}
				}
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			public override void Open(GeneratorContext context) {
				base.Open(context);
				// The Flags attribute is written directly above the enum declaration.
				if (Flags) {
					WriteLine("[Flags]");
				}
				WriteLine(string.Format("{0} enum {1}", TokenVisibilityString, Name));
				WriteLine("{");
				WriteEnumBody();
			}

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			public override void Close() {
				base.Close();
				WriteLine("}");
			}

			#endregion

		}

		#endregion

		#region Class: GenericClassToken

		/// <summary>
		/// Code token for generic class.
		/// </summary>
		protected class GenericClassToken : VisibilityConfigurableToken
		{

			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="GenericClassToken"/> class.
			/// </summary>
			/// <param name="name">Name.</param>
			/// <param name="typeParameterName">Type parameter name.</param>
			/// <param name="parentName">Parent name.</param>
			/// <param name="constraint">Constraint.</param>
			/// <param name="isPartial">Is partial.</param>
			/// <param name="tokenVisibility">Token visibility.</param>
			/// <param name="documentationBody">Documentation body.</param>
			public GenericClassToken(string name, string typeParameterName, string parentName, string constraint, bool isPartial,
					GeneratorTokenVisibility tokenVisibility, Collection<string> documentationBody) {
				Name = name;
				ParentName = parentName;
				TokenVisibility = tokenVisibility;
				IsPartial = isPartial;
				// An empty or null type parameter name falls back to TParameter, so the generated
				// class always has a type parameter name.
				TypeParameterName = string.IsNullOrEmpty(typeParameterName) ? "TParameter" : typeParameterName;
				Constraint = constraint;
				DocumentationBody = documentationBody;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override GeneratorTokenType TokenType {
				get {
					return GeneratorTokenType.GenericClass;
				}
			}

			/// <summary>
			/// Gets the value of has external ident.
			/// </summary>
			/// <value> True if has external ident; otherwise False..</value>
			public override bool HasExternalIdent {
				get {
					return false;
				}
			}

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			public override bool HasInternalIdent {
				get {
					return false;
				}
			}

			/// <summary>
			/// Gets the parent name.
			/// </summary>
			/// <value> Parent name.</value>
			public string ParentName {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of is partial.
			/// </summary>
			/// <value>True if is partial; otherwise, False.</value>
			public bool IsPartial {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of type parameter name.
			/// </summary>
			/// <value>Type Parameter Name.</value>
			public string TypeParameterName {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of constraint.
			/// </summary>
			/// <value>Constraint.</value>
			public string Constraint {
				get;
				private set;
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override void Open(GeneratorContext context) {
				base.Open(context);
				WriteDocumentationBody(context);
				// The where clause is appended only when a constraint is given. Example: "Foo",
				// "T", parent "Bar", constraint "class" gives "public class Foo<T> : Bar where T :
				// class".
				WriteLine(TokenVisibilityString + (IsPartial ? " partial" : string.Empty) + " class " + Name + "<" +
					TypeParameterName + "> : " + ParentName + (string.IsNullOrEmpty(Constraint) ? string.Empty :
					" where " + TypeParameterName + " : " + Constraint));
				WriteLine("{");
			}

			/// <summary>
			/// <inheritdoc cref="GeneratorToken"/>
			/// </summary>
			public override void Close() {
				base.Close();
				WriteLine("}");
			}

			#endregion

		}

		#endregion

		#region Class: PropertyToken

		/// <summary>
		/// Code token for property.
		/// </summary>
		protected class PropertyToken : MemberInfoToken
		{

			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="PropertyToken"/> class.
			/// </summary>
			/// <param name="name">Name.</param>
			/// <param name="tokenVisibility">Token visibility.</param>
			/// <param name="propertyType">Property type.</param>
			/// <param name="getterBody">Getter body.</param>
			/// <param name="setterBody">Setter body.</param>
			/// <param name="fieldToken">Field token.</param>
			public PropertyToken(string name, GeneratorTokenVisibility tokenVisibility, string propertyType,
					Collection<string> getterBody, Collection<string> setterBody, FieldToken fieldToken) {
				Name = name;
				TokenVisibility = tokenVisibility;
				PropertyType = propertyType;
				GetterBody = getterBody;
				SetterBody = setterBody;
				FieldToken = fieldToken;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="PropertyToken"/> class.
			/// </summary>
			/// <param name="name">Name.</param>
			/// <param name="tokenVisibility">Token visibility.</param>
			/// <param name="propertyType">Property type.</param>
			/// <param name="isOverride">Is override.</param>
			/// <param name="getterBody">Getter body.</param>
			/// <param name="setterBody">Setter body.</param>
			/// <param name="fieldToken">Field token.</param>
			/// <param name="isAuto">Auto token value.</param>
			/// <param name="documentationBody">Documentation body.</param>
			public PropertyToken(string name, GeneratorTokenVisibility tokenVisibility, string propertyType, bool isOverride,
					Collection<string> getterBody, Collection<string> setterBody, FieldToken fieldToken, bool isAuto,
					Collection<string> documentationBody) : this(name, tokenVisibility, propertyType, getterBody, setterBody,
					fieldToken) {
				IsOverride = isOverride;
				IsAuto = isAuto;
				DocumentationBody = documentationBody;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// <inheritdoc/>
			/// </summary>
			public override GeneratorTokenType TokenType {
				get {
					return GeneratorTokenType.Property;
				}
			}

			/// <summary>
			/// Gets the property type.
			/// </summary>
			/// <value>Property type.</value>
			public string PropertyType {
				get;
				private set;
			}

			/// <summary>
			/// Gets the getter body.
			/// </summary>
			/// <value>Getter body.</value>
			public Collection<string> GetterBody {
				get;
				private set;
			}

			/// <summary>
			/// Gets the setter body.
			/// </summary>
			/// <value>Setter body.</value>
			public Collection<string> SetterBody {
				get;
				private set;
			}

			/// <summary>
			/// Gets the field token.
			/// </summary>
			/// <value>Field token.</value>
			public FieldToken FieldToken {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of token auto.
			/// </summary>
			/// <value>Auto token value.</value>
			public bool IsAuto {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of token virtual.
			/// </summary>
			public bool IsVirtual {
				get; set;
			}

			#endregion

			#region Methods: Private

			private void WriteSignature() {
				// Override wins over virtual when both are set. When neither is set the modifier
				// is an empty string, and string.Join still puts a separator around it, leaving
				// two spaces in the signature.
				string isOverrideModifier = IsOverride ? "override" : IsVirtual ? "virtual" : string.Empty;
				// Example: visibility "public", no modifier, type "int", name "Count" gives
				// "public  int Count {" with a double space.
				string signature = string.Join(" ", TokenVisibilityString, isOverrideModifier, PropertyType, Name, "{");
				WriteLine(signature);
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			public override void Open(GeneratorContext context) {
				base.Open(context);
				// The backing field is written as its own token before the documentation and
				// signature, so it appears above the property rather than inside it.
				if (FieldToken != null) {
					context.WriteToken(FieldToken);
				}
				WriteDocumentationBody(context);
				WriteSignature();
				// An auto property always gets both accessors and ignores any getter or setter
				// body that was supplied.
				if (IsAuto) {
					WriteLine("\tget;");
					WriteLine("\tset;");
					return;
				}
				if (GetterBody != null) {
					// An empty collection produces an auto-style "get;" while null omits the
					// getter entirely; the setter follows the same rule, so a read-only property
					// is made by passing a null setter body.
					if (GetterBody.Count == 0) {
						WriteLine("\tget;");
					} else {
						WriteLine("\tget {");
						foreach (string getterBodyItem in GetterBody) {
							WriteLine("\t\t" + getterBodyItem);
						}
						WriteLine("\t}");
					}
				}
				if (SetterBody != null) {
					if (SetterBody.Count == 0) {
						WriteLine("\tset;");
					} else {
						WriteLine("\tset {");
						foreach (string setterBodyItem in SetterBody) {
							WriteLine("\t\t" + setterBodyItem);
						}
						WriteLine("\t}");
					}
				}
			}

			#endregion

		}

		#endregion

		#region Class: BaseMethodToken

		/// <summary>
		/// Code token for base method.
		/// </summary>
		protected abstract class BaseMethodToken : MemberInfoToken
		{

			#region Constructors: Protected

			/// <summary>
			/// Initializes a new instance of the <see cref="BaseMethodToken"/> class.
			/// </summary>
			/// <param name="name">Name..</param>
			/// <param name="tokenVisibility">Token visibility type.</param>
			/// <param name="parameters">Parameters.</param>
			/// <param name="methodBody">Method body.</param>
			protected BaseMethodToken(string name, GeneratorTokenVisibility tokenVisibility, string parameters,
					Collection<string> methodBody) {
				Name = name;
				TokenVisibility = tokenVisibility;
				Parameters = parameters;
				MethodBody = methodBody;
				CallBaseMethod = false;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="BaseMethodToken"/> class.
			/// </summary>
			/// <param name="name">Name.</param>
			/// <param name="tokenVisibility">Token visibility type.</param>
			/// <param name="parameters">Parameters.</param>
			/// <param name="callBaseMethod">Call base method.</param>
			/// <param name="baseParameters">Base parameters.</param>
			/// <param name="methodBody">Method body.</param>
			protected BaseMethodToken(string name, GeneratorTokenVisibility tokenVisibility, string parameters,
					bool callBaseMethod, string baseParameters, Collection<string> methodBody) {
				Name = name;
				TokenVisibility = tokenVisibility;
				Parameters = parameters;
				BaseParameters = baseParameters;
				CallBaseMethod = callBaseMethod;
				MethodBody = methodBody;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// Gets the parameters.
			/// </summary>
			/// <value>Parameters.</value>
			public string Parameters {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of call base method.
			/// </summary>
			/// <value>True if base method is called; otherwise, False. </value>
			public bool CallBaseMethod {
				get;
				set;
			}

			/// <summary>
			/// Gets the base parameters.
			/// </summary>
			/// <value>Base parameters.</value>
			public string BaseParameters {
				get;
				private set;
			}

			/// <summary>
			/// Gets the method body.
			/// </summary>
			/// <value>Method body.</value>
			public Collection<string> MethodBody {
				get;
				private set;
			}

			#endregion

			#region Methods: Protected

			/// <summary>
			/// Splits the methods body.
			/// </summary>
			/// <returns>Splitted lines.</returns>
			private IEnumerable<string> SplitMethodsBody() {
				// A body given as a single string is treated as multi-line text and split into
				// lines so each line gets its own indentation; a body of two or more entries is
				// written as given, one entry per line.
				if (MethodBody.Count == 1) {
					return MethodBody.First().SplitToLines();
				}
				return MethodBody;
			}

			/// <summary>
			/// Writes method body.
			/// </summary>
			protected void WriteMethodBody() {
				// A null body writes nothing, so the token still opens and closes an empty member.
				if (MethodBody == null) {
					return;
				}
				foreach (string methodBodyItem in SplitMethodsBody()) {
					WriteLine("\t" + methodBodyItem);
				}
			}

			#endregion
		}

		#endregion

		#region Class: MethodToken

		/// <summary>
		/// Code token for method.
		/// </summary>
		protected class MethodToken : BaseMethodToken
		{

			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="MethodToken"/> class.
			/// </summary>
			/// <param name="methodBody">Method body.</param>
			public MethodToken(Collection<string> methodBody) : base(string.Empty, GeneratorTokenVisibility.Public,
					string.Empty, methodBody) {
				// A custom method has an empty name and parameter list and is emitted as raw lines
				// only.
				IsCustom = true;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="MethodToken"/> class.
			/// </summary>
			/// <param name="name">Name.</param>
			/// <param name="tokenVisibility">Token visibility.</param>
			/// <param name="isOverride">Is override.</param>
			/// <param name="resultType">Result type.</param>
			/// <param name="parameters">Parameters.</param>
			/// <param name="methodBody">Method body.</param>
			public MethodToken(string name, GeneratorTokenVisibility tokenVisibility, bool isOverride, string resultType,
					string parameters, Collection<string> methodBody) : base(name, tokenVisibility, parameters, methodBody) {
				IsOverride = isOverride;
				ResultType = resultType;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="MethodToken"/> class.
			/// </summary>
			/// <param name="name">Name.</param>
			/// <param name="tokenVisibility">Token visibility type.</param>
			/// <param name="isOverride">Is override.</param>
			/// <param name="resultType">Result type.</param>
			/// <param name="parameters">Parameters.</param>
			/// <param name="callBaseMethod">Call base method.</param>
			/// <param name="baseParameters">Base parameters.</param>
			/// <param name="methodBody">Method body.</param>
			public MethodToken(string name, GeneratorTokenVisibility tokenVisibility, bool isOverride, string resultType,
					string parameters, bool callBaseMethod, string baseParameters, Collection<string> methodBody) :
					base(name, tokenVisibility, parameters, callBaseMethod, baseParameters, methodBody) {
				IsOverride = isOverride;
				ResultType = resultType;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// <inheritdoc cref="GeneratorToken" />
			/// </summary>
			public override GeneratorTokenType TokenType {
				get {
					return GeneratorTokenType.Method;
				}
			}

			/// <summary>
			/// Gets the result type.
			/// </summary>
			/// <value>Result type.</value>
			public string ResultType {
				get;
				private set;
			}

			/// <summary>
			/// Gets or sets a value indicating whether it is a custom code.
			/// </summary>
			/// <value>True if it is custom code; otherwise, False.</value>
			public bool IsCustom {
				get;
				private set;
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			public override void Open(GeneratorContext context) {
				base.Open(context);
				if (IsCustom) {
					WriteMethodBody();
					return;
				}

				// A non-custom method is emitted as virtual unless it is an override or private,
				// so public and protected generated methods can always be overridden. An empty or
				// null result type becomes void. Example: Public, not override, ResultType null,
				// Name "Run", Parameters "int a" gives "public virtual void Run(int a) {".
				WriteLine(TokenVisibilityString + " " + (IsOverride ? "override " :
					TokenVisibility == GeneratorTokenVisibility.Private ? string.Empty : "virtual ") +
					(string.IsNullOrEmpty(ResultType) ? "void" : ResultType) + " " + Name +
					"(" + Parameters + ") {");
				// The base call is written before the body and passes BaseParameters as given, so
				// the base method must take arguments in that form.
				if (CallBaseMethod) {
					WriteLine("\tbase." + Name + "(" + BaseParameters + ");");
				}
				WriteMethodBody();
			}

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			public override void Close() {
				// A custom method writes only its raw body and never opened a brace, so closing it
				// must not emit the closing brace that the base Close writes.
				if (IsCustom) {
					return;
				}
				base.Close();
			}

			#endregion

		}

		#endregion

		#region Class: ConstructorToken

		/// <summary>
		/// Code token for Constructor.
		/// </summary>
		protected class ConstructorToken : BaseMethodToken
		{

			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="ConstructorToken"/> class.
			/// </summary>
			/// <param name="name">Name.</param>
			/// <param name="tokenVisibility">Token visibility.</param>
			/// <param name="parameters">Parameters.</param>
			/// <param name="methodBody">Method body.</param>
			public ConstructorToken(string name, GeneratorTokenVisibility tokenVisibility, string parameters,
					Collection<string> methodBody) : base(name, tokenVisibility, parameters, methodBody) {
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="ConstructorToken"/> class.
			/// </summary>
			/// <param name="name">Name.</param>
			/// <param name="tokenVisibility">Token visibility.</param>
			/// <param name="parameters">Parameters.</param>
			/// <param name="callBaseMethod">Call base method.</param>
			/// <param name="baseParameters">Base parameters.</param>
			/// <param name="methodBody">Method body.</param>
			public ConstructorToken(string name, GeneratorTokenVisibility tokenVisibility, string parameters,
				bool callBaseMethod, string baseParameters, Collection<string> methodBody) :
				base(name, tokenVisibility, parameters, callBaseMethod, baseParameters, methodBody) {
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			public override GeneratorTokenType TokenType {
				get {
					return GeneratorTokenType.Constructor;
				}
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// <inheritdoc />
			/// </summary>
			public override void Open(GeneratorContext context) {
				base.Open(context);
				// When the base constructor is called, the opening brace moves to the next line
				// after the base call, so the header line must not end with a brace in that case.
				WriteLine(TokenVisibilityString + " " + Name + "(" + Parameters + ")" + (CallBaseMethod ? string.Empty :
					" {"));
				if (CallBaseMethod) {
					// Written as a separate line so the output reads "Name(params)" followed by
					// "\t: base(args) {"; the brace here is the only opening brace for the
					// constructor body.
					WriteLine("\t: base(" + BaseParameters + ") {");
				}
				WriteMethodBody();
			}

			#endregion

		}

		#endregion

		#region Class: BaseMethodCollectionItem

		/// <summary>
		/// Base method collection item.
		/// </summary>
		public class BaseMethodCollectionItem
		{

			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="BaseMethodCollectionItem"/> class.
			/// </summary>
			/// <param name="parameters">Parameters.</param>
			public BaseMethodCollectionItem(string parameters) {
				Parameters = parameters;
				CallBaseMethod = false;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="BaseMethodCollectionItem"/> class.
			/// </summary>
			/// <param name="parameters">Parameters.</param>
			/// <param name="callBaseMethod">Call base method.</param>
			/// <param name="baseParameters">Base parameters.</param>
			public BaseMethodCollectionItem(string parameters, bool callBaseMethod, string baseParameters) {
				Parameters = parameters;
				CallBaseMethod = callBaseMethod;
				BaseParameters = baseParameters;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="BaseMethodCollectionItem"/> class.
			/// </summary>
			/// <param name="parameters">Parameters.</param>
			/// <param name="callBaseMethod">Call base method.</param>
			/// <param name="baseParameters">Base parameters.</param>
			/// <param name="methodBody">Method body.</param>
			public BaseMethodCollectionItem(string parameters, bool callBaseMethod, string baseParameters,
					Collection<string> methodBody) {
				Parameters = parameters;
				CallBaseMethod = callBaseMethod;
				BaseParameters = baseParameters;
				MethodBody = methodBody;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// Gets the parameters.
			/// </summary>
			/// <value>Parameters.</value>
			public string Parameters {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of call base method.
			/// </summary>
			/// <value>True if base method is called; otherwise, False.</value>
			public bool CallBaseMethod {
				get;
				private set;
			}

			/// <summary>
			/// Gets the base parameters.
			/// </summary>
			/// <value>Base parameters.</value>
			public string BaseParameters {
				get;
				private set;
			}

			/// <summary>
			/// Gets the method body.
			/// </summary>
			/// <value>Method body.</value>
			public Collection<string> MethodBody {
				get;
				private set;
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// <see cref="Object.Equals(System.Object)"/>
			/// </summary>
			public override bool Equals(object obj) {
				BaseMethodCollectionItem eqObj = obj as BaseMethodCollectionItem;
				if (eqObj == null) {
					return false;
				}
				// Equality compares parameters, the base call flag and the body lines in order,
				// but not BaseParameters.
				if (eqObj.CallBaseMethod != CallBaseMethod || eqObj.Parameters != Parameters) {
					return false;
				}
				// Two null bodies count as equal, while a null body never equals a non-null one,
				// even an empty one.
				if (eqObj.MethodBody == null && MethodBody == null ) {
					return true;
				}
				if (eqObj.MethodBody == null || MethodBody == null) {
					return false;
				}
				return eqObj.MethodBody.SequenceEqual(MethodBody);
			}

			/// <summary>
			/// Returns the hash code for this instance.
			/// </summary>
			/// <returns>Instance hash code.</returns>
			public override int GetHashCode() {
				// The hash code is the reference hash, so two items that are equal by Equals can
				// still hash differently and should not be relied on as keys in hashed
				// collections.
				return base.GetHashCode();
			}

			#endregion

		}

		#endregion

		#region Class: MethodCollectionItem

		/// <summary>
		/// Method collection item.
		/// </summary>
		public class MethodCollectionItem : BaseMethodCollectionItem
		{

			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="MethodCollectionItem"/> class.
			/// </summary>
			/// <param name="methodName">Method name.</param>
			/// <param name="resultType">Result type.</param>
			/// <param name="parameters">Parameters.</param>
			/// <param name="callBaseMethod">Call base method.</param>
			/// <param name="baseParameters">Base parameters.</param>
			/// <param name="methodBody">Method body.</param>
			public MethodCollectionItem(string methodName, string resultType, string parameters, bool callBaseMethod,
					string baseParameters, Collection<string> methodBody) : base(parameters, callBaseMethod, baseParameters,
					methodBody) {
				MethodName = methodName;
				IsOverride = false;
				ResultType = resultType;
			}
			/// <summary>
			/// Initializes a new instance of the <see cref="MethodCollectionItem"/> class.
			/// </summary>
			/// <param name="methodName">Method name.</param>
			/// <param name="parameters">Parameters.</param>
			/// <param name="callBaseMethod">Call base method.</param>
			/// <param name="baseParameters">Base parameters.</param>
			/// <param name="methodBody">Method body.</param>
			public MethodCollectionItem(string methodName, string parameters, bool callBaseMethod, string baseParameters,
					Collection<string> methodBody)
					: base(parameters, callBaseMethod, baseParameters, methodBody) {
				MethodName = methodName;
				IsOverride = false;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="MethodCollectionItem"/> class.
			/// </summary>
			/// <param name="methodName">Method name.</param>
			/// <param name="isOverride">Is override.</param>
			/// <param name="parameters">Parameters.</param>
			/// <param name="callBaseMethod">Call base method.</param>
			/// <param name="baseParameters">Base parameters.</param>
			/// <param name="methodBody">Method body.</param>
			public MethodCollectionItem(string methodName, bool isOverride, string parameters, bool callBaseMethod,
					string baseParameters, Collection<string> methodBody) : base(parameters, callBaseMethod, baseParameters,
					methodBody) {
				MethodName = methodName;
				IsOverride = isOverride;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="MethodCollectionItem"/> class for a method without
			/// parameters that does not call the base method.
			/// </summary>
			/// <param name="methodName">Method name.</param>
			/// <param name="resultType">Result type; null for a method that returns nothing.</param>
			/// <param name="methodBody">Method body.</param>
			public MethodCollectionItem(string methodName, string resultType = null, Collection<string> methodBody = null)
					: this(methodName, resultType, string.Empty, false, string.Empty, methodBody) {
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="MethodCollectionItem"/> class.
			/// </summary>
			/// <param name="methodName">Method name.</param>
			/// <param name="isOverride">Is override.</param>
			/// <param name="resultType">Result type.</param>
			/// <param name="parameters">Parameters.</param>
			/// <param name="callBaseMethod">Call base method.</param>
			/// <param name="baseParameters">Base parameters.</param>
			/// <param name="methodBody">Method body.</param>
			public MethodCollectionItem(string methodName, bool isOverride, string resultType, string parameters,
					bool callBaseMethod, string baseParameters, Collection<string> methodBody) :
					base(parameters, callBaseMethod, baseParameters, methodBody) {
				MethodName = methodName;
				IsOverride = isOverride;
				ResultType = resultType;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="MethodCollectionItem"/> class.
			/// </summary>
			/// <param name="methodBody">Method body.</param>
			public MethodCollectionItem(Collection<string> methodBody) : base(string.Empty, false, string.Empty, methodBody) {
				// A custom item has empty parameters, no base call and no name, so only its body
				// is meaningful.
				IsCustom = true;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// Gets the method name.
			/// </summary>
			/// <value>Method name.</value>
			public string MethodName {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of is override.
			/// </summary>
			/// <value>True if method override; otherwise, False.</value>
			public bool IsOverride {
				get;
				private set;
			}

			/// <summary>
			/// Gets the result type.
			/// </summary>
			/// <value>Result type.</value>
			public string ResultType {
				get;
				private set;
			}

			/// <summary>
			/// Gets a value indicating whether it is custom code.
			/// </summary>
			/// <value>True if is custom code; otherwise, False.</value>
			public bool IsCustom {
				get;
				private set;
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// <see cref="Object.Equals(System.Object)"/>
			/// </summary>
			public override bool Equals(object obj) {
				// The base comparison runs first; the name, result type, override and custom flags
				// must also match.
				if (!base.Equals(obj)) {
					return false;
				}
				MethodCollectionItem eqObj = obj as MethodCollectionItem;
				if (eqObj == null) {
					return false;
				}
				return eqObj.IsOverride == IsOverride && eqObj.IsCustom == IsCustom && eqObj.ResultType == ResultType &&
					eqObj.MethodName == MethodName;
			}

			/// <summary>
			/// Returns the hash code for this instance.
			/// </summary>
			/// <returns>Instance hash code.</returns>
			public override int GetHashCode() {
				return base.GetHashCode();
			}

			#endregion

		}

		#endregion

		#region Class: FieldCollectionItem

		/// <summary>
		/// Field collection item.
		/// </summary>
		protected class FieldCollectionItem
		{

			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="FieldCollectionItem"/> class.
			/// </summary>
			/// <param name="fieldName">Field name.</param>
			/// <param name="fieldType">Field type.</param>
			public FieldCollectionItem(string fieldName, string fieldType) {
				FieldName = fieldName;
				FieldType = fieldType;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// Gets the field name.
			/// </summary>
			/// <value>Field name.</value>
			public string FieldName {
				get;
				private set;
			}

			/// <summary>
			/// Gets the field type.
			/// </summary>
			/// <value>Field type.</value>
			public string FieldType {
				get;
				private set;
			}

			#endregion

		}

		#endregion

		#region Class: PropertyCollectionItem

		/// <summary>
		/// Property collection item.
		/// </summary>
		public class PropertyCollectionItem
		{

			#region Constructors: Public

			/// <summary>
			/// Initializes a new instance of the <see cref="PropertyCollectionItem"/> class.
			/// </summary>
			/// <param name="propertyName">Property name.</param>
			/// <param name="propertyType">Property type.</param>
			/// <param name="getterBody">Getter body.</param>
			/// <param name="setterBody">Setter body.</param>
			public PropertyCollectionItem(string propertyName, string propertyType, Collection<string> getterBody,
					Collection<string> setterBody) {
				PropertyName = propertyName;
				PropertyType = propertyType;
				GetterBody = getterBody;
				SetterBody = setterBody;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="PropertyCollectionItem"/> class.
			/// </summary>
			/// <param name="propertyName">Property name.</param>
			/// <param name="propertyType">Property type.</param>
			/// <param name="getterBody">Getter body.</param>
			/// <param name="setterBody">Setter body.</param>
			/// <param name="documentationBody">Documentation body.</param>
			public PropertyCollectionItem(string propertyName, string propertyType, Collection<string> getterBody,
					Collection<string> setterBody, Collection<string> documentationBody) {
				PropertyName = propertyName;
				PropertyType = propertyType;
				GetterBody = getterBody;
				SetterBody = setterBody;
				DocumentationBody = documentationBody;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="PropertyCollectionItem"/> class.
			/// </summary>
			/// <param name="propertyName">Property name.</param>
			/// <param name="propertyType">Property type.</param>
			/// <param name="getterBody">Getter body.</param>
			public PropertyCollectionItem(string propertyName, string propertyType, Collection<string> getterBody) {
				PropertyName = propertyName;
				PropertyType = propertyType;
				GetterBody = getterBody;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="PropertyCollectionItem"/> class.
			/// </summary>
			/// <param name="propertyName">Property name.</param>
			/// <param name="propertyType">Property type.</param>
			/// <param name="getterBody">Getter body.</param>
			/// <param name="setterBody">Setter body.</param>
			/// <param name="fieldToken">Field token.</param>
			public PropertyCollectionItem(string propertyName, string propertyType, Collection<string> getterBody,
					Collection<string> setterBody, FieldToken fieldToken) {
				PropertyName = propertyName;
				PropertyType = propertyType;
				GetterBody = getterBody;
				SetterBody = setterBody;
				FieldToken = fieldToken;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="PropertyCollectionItem"/> class.
			/// </summary>
			/// <param name="propertyName">Property name.</param>
			/// <param name="propertyType">Property type.</param>
			/// <param name="getterBody">Getter body.</param>
			/// <param name="fieldToken">Field token.</param>
			public PropertyCollectionItem(string propertyName, string propertyType, Collection<string> getterBody,
					FieldToken fieldToken) {
				PropertyName = propertyName;
				PropertyType = propertyType;
				GetterBody = getterBody;
				FieldToken = fieldToken;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="PropertyCollectionItem"/> class.
			/// </summary>
			/// <param name="propertyName">Property name.</param>
			/// <param name="propertyType">Property type.</param>
			/// <param name="getterBody">Getter body.</param>
			/// <param name="fieldToken">Field token.</param>
			/// <param name="documentationBody">Documentation body.</param>
			public PropertyCollectionItem(string propertyName, string propertyType, Collection<string> getterBody,
					FieldToken fieldToken, Collection<string> documentationBody) {
				PropertyName = propertyName;
				PropertyType = propertyType;
				GetterBody = getterBody;
				FieldToken = fieldToken;
				DocumentationBody = documentationBody;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="PropertyCollectionItem"/> class.
			/// </summary>
			/// <param name="propertyName">Property name.</param>
			/// <param name="propertyType">Property type.</param>
			/// <param name="isOverride">Is override.</param>
			/// <param name="getterBody">Getter body.</param>
			public PropertyCollectionItem(string propertyName, string propertyType, bool isOverride, Collection<string> getterBody) {
				PropertyName = propertyName;
				PropertyType = propertyType;
				IsOverride = isOverride;
				GetterBody = getterBody;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="PropertyCollectionItem"/> class.
			/// </summary>
			/// <param name="propertyName">Property name..</param>
			/// <param name="propertyType">Property type.</param>
			/// <param name="isOverride">Is override.</param>
			/// <param name="getterBody">Getter body.</param>
			/// <param name="fieldToken">Field token.</param>
			public PropertyCollectionItem(string propertyName, string propertyType, bool isOverride, Collection<string> getterBody, FieldToken fieldToken) {
				PropertyName = propertyName;
				PropertyType = propertyType;
				IsOverride = isOverride;
				GetterBody = getterBody;
				FieldToken = fieldToken;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="PropertyCollectionItem"/> class.
			/// </summary>
			/// <param name="propertyName">Property name.</param>
			/// <param name="propertyType">Property type.</param>
			/// <param name="isOverride">Is override.</param>
			/// <param name="getterBody">Getter body.</param>
			/// <param name="setterBody">Setter body.</param>
			/// <param name="fieldToken">Field token.</param>
			public PropertyCollectionItem(string propertyName, string propertyType, bool isOverride, Collection<string> getterBody,
					Collection<string> setterBody, FieldToken fieldToken) {
				PropertyName = propertyName;
				PropertyType = propertyType;
				IsOverride = isOverride;
				GetterBody = getterBody;
				SetterBody = setterBody;
				FieldToken = fieldToken;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="PropertyCollectionItem"/> class.
			/// </summary>
			/// <param name="propertyName">Property name.</param>
			/// <param name="propertyType">Property type.</param>
			/// <param name="isAuto">Auto token value.</param>
			public PropertyCollectionItem(string propertyName, string propertyType, bool isAuto) {
				PropertyName = propertyName;
				PropertyType = propertyType;
				// Only the name, type and auto flag are set here; the getter and setter bodies
				// stay null.
				IsAuto = isAuto;
			}

			#endregion

			#region Properties: Public

			/// <summary>
			/// Gets the value of property name.
			/// </summary>
			/// <value>Property name.</value>
			public string PropertyName {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of property type.
			/// </summary>
			/// <value>Property type.</value>
			public string PropertyType {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of auto token.
			/// </summary>
			/// <value>Auto token.</value>
			public bool IsAuto {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of override is property.
			/// </summary>
			/// <value>True if method is override; otherwise, False.</value>
			public bool IsOverride {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of getter body.
			/// </summary>
			/// <value>Getter body.</value>
			public Collection<string> GetterBody {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of setter body.
			/// </summary>
			/// <value>Setter Body. </value>
			public Collection<string> SetterBody {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of field token.
			/// </summary>
			/// <value>Field Token.</value>
			public FieldToken FieldToken {
				get;
				private set;
			}

			/// <summary>
			/// Gets the value of field initializer body.
			/// </summary>
			/// <value>Field Initializer Body.</value>
			public string FieldInitializerBody {
				get;
				set;
			}

			/// <summary>
			/// Gets the value of documentation body.
			/// </summary>
			/// <value>Documentation Body.</value>
			public Collection<string> DocumentationBody {
				get;
				set;
			}

			/// <summary>
			/// Gets the value of token virtual.
			/// </summary>
			public bool IsVirtual {
				get; set;
			}

			/// <summary>
			/// Gets the value of GetValueBody.
			/// </summary>
			public Collection<string> GetValueBody {
				get; set;
			}

			#endregion

		}

		#endregion

		#endregion

	}

}
