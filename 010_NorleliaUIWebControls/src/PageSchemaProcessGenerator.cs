/*
 * Generates the embedded events process of a page schema and converts between dot-separated UId
 * paths and bracketed meta paths. GetMetaPath cuts a path at each ".PageContainer." segment. Every
 * piece but the last names a page container control; the target page schema of that control is
 * found, and the walk continues in that schema's events process. The last piece goes to the base
 * GetSchemaMetaPath. GetPropertyPathByMetaPath goes the other way and turns tokens such as
 * [IsOwnerSchema:true] and [Element:{...}] into a readable property path. The code-generation
 * overrides set a fixed process name, the constructor signatures, an InstanceUId property and an
 * empty end-event step.
 */
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Linq;
using Norlelia.Core;
using Norlelia.Core.CodeGeneration;
using Norlelia.Core.Process;
using Norlelia.Common;

#region Class: PageSchemaProcessGenerator

namespace Norlelia.UI.WebControls
{

	public class PageSchemaProcessGenerator : EmbeddedProcessSchemaGenerator
	{

		#region Constructors: Public

		/// <summary>
		/// Sets the base target property name to Page and turns on WithoutProcessCode.
		/// </summary>
		public PageSchemaProcessGenerator(UserConnection userConnection, string namespaceName) : base(userConnection, namespaceName) {
			_targetPropertyName = "Page";
			WithoutProcessCode = true;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Reads the last dot-separated part of path as the UId of a control in the owner page
		/// schema. It then returns the page schema whose UId is that control's PageSchemaUId
		/// property; a last part that is not a GUID gives null. The owner must be a PageSchema that
		/// contains the control.
		/// </summary>
		private PageSchema GetPageContainerSchema(ProcessSchema schema, string path) {
			var pathparts = path.Split('.');
			var uid = pathparts[pathparts.Length - 1];
			if (!uid.IsValidGuid()) {
				return null;
			}
			var schemaOwnerSchema = schema.OwnerSchema as PageSchema;
			var pageControl = schemaOwnerSchema.FindPageControlByUId(new Guid(uid));
			return schemaOwnerSchema.PageSchemaManager.FindInstanceByUId((Guid)pageControl.GetPropertyValue("PageSchemaUId"));
		}

		/// <summary>
		/// Builds the meta path of the element named by the last GUID in path; the first part must
		/// also parse as a GUID. Example with owner UId O and process UId P: "O.X" drops O, and X
		/// is not P, so it gives [IsOwnerSchema:true].[IsSchema:false].[Element:{X}]. "P.X" keeps P
		/// as its first item, so it gives [IsOwnerSchema:false].[IsSchema:false].[Element:{X}].
		/// </summary>
		private string GetPageSchemaElemetMetaPath(ProcessSchema processSchema, string path,
				Dictionary<string, string> metaPathTemplates) {
			var parts = path.Split('.');
			if (parts.Length == 0) {
				return string.Empty;
			}
			if (!parts[parts.Length - 1].IsValidGuid()) {
				return string.Empty;
			}
			var metaItems = new List<string>();
			var notOwnerSchemaIndex = 0;
			// A leading owner UId is stripped, so paths with or without it resolve in the same
			// way.
			if (new Guid(parts[0]).Equals(processSchema.OwnerSchema.UId)) {
				notOwnerSchemaIndex = 1;
			}
			for (var i = notOwnerSchemaIndex; i < parts.Length; i++) {
				metaItems.Add(parts[i]);
			}
			var isSchemaMetaItem = new Guid(metaItems[0]).Equals(processSchema.UId) == false;
			var fullpath = StringUtilities.ConcatIfNotEmpty(new[] {
				string.Format(metaPathTemplates["OwnerSchema"], isSchemaMetaItem ? "true" : "false"),
				string.Format(metaPathTemplates["Schema"], "false"),
				string.Format(metaPathTemplates["Element"], metaItems[metaItems.Count - 1])
			}, ".");

			return fullpath;
		}
		#endregion


		#region Methods: Protected

		/// <summary>
		/// Every flow node gets the same class name: the schema-name macro followed by
		/// EventsProcess.
		/// </summary>
		protected override string GetFlowNodeProcessSchemaName(ProcessSchemaFlowNode flowNode) {
			return CodeGenerator.SchemaNameMacros + "EventsProcess";
		}

		/// <summary>
		/// Adds two constructor signatures. The first takes the process schema manager, plus the
		/// owner schema when isEmbedded is true. The second takes a source of the schema's own
		/// type.
		/// </summary>
		protected override System.Collections.ObjectModel.Collection<CodeGenerator.BaseMethodCollectionItem>	GetConstructorCollection
				(string schemaName, bool isEmbedded) {
			var constructorCollection = new System.Collections.ObjectModel.Collection<CodeGenerator.BaseMethodCollectionItem>();
			if (isEmbedded) {
				constructorCollection.Add(new CodeGenerator.BaseMethodCollectionItem(
						"ProcessSchemaManager processSchemaManager, ProcessBasedSchema ownerSchema", true,
						"processSchemaManager, ownerSchema"));
			} else {
				constructorCollection.Add(new CodeGenerator.BaseMethodCollectionItem("ProcessSchemaManager processSchemaManager",
						true, "processSchemaManager"));
			}
			constructorCollection.Add(new CodeGenerator.BaseMethodCollectionItem(schemaName + " source", true,
					"source"));
			return constructorCollection;
		}

		/// <summary>
		/// Left empty, so end events add no lines to either method body.
		/// </summary>
		protected override void PrepareEndEventActivity(ProcessSchema schema, ProcessSchemaFlowNode flowNode,
				System.Collections.ObjectModel.Collection<string> processQueueMethodBody,
				System.Collections.ObjectModel.Collection<string> executedMethodBody) {
		}

		/// <summary>
		/// The generated InstanceUId getter joins the page's InstanceId with the container's
		/// UniqueID, so two containers on one page get different values. The base properties are
		/// added after it.
		/// </summary>
		protected override void WriteProcessProperties(GeneratorContext context, ProcessSchema processSchema,
				System.Collections.ObjectModel.Collection<CodeGenerator.PropertyCollectionItem> publicProperties) {
			publicProperties.Add(new CodeGenerator.PropertyCollectionItem(
					"InstanceUId", "string", true, new System.Collections.ObjectModel.Collection<string> {
						"return ((Norlelia.UI.WebControls.Page)Page.AspPage).InstanceId.ToString() + ",
						"Page.PageContainer.UniqueID;"
					}));
			base.WriteProcessProperties(context, processSchema, publicProperties);
		}

		#endregion


		#region Methods: Public

		/// <summary>
		/// Example: "A.PageContainer.B.PageContainer.C" splits into A, B and C. A adds its element
		/// meta path and "[Schema:{page UId}].", and schema moves to that page's events process. B
		/// is then resolved inside that process in the same way, and C is passed to
		/// GetSchemaMetaPath against the innermost schema.
		/// </summary>
		public override string GetMetaPath(ProcessSchema schema, string path) {

			var resultPath = string.Empty;
			string pageContainerRelativePath = ".PageContainer.";
			var metaPathTemplates = new Dictionary<string, string> {
				{ "Schema", "[IsSchema:{0}]" },
				{ "OwnerSchema", "[IsOwnerSchema:{0}]" },
				{ "Element", "[Element:{{{0}}}]" },
				{ "Parameter", "[Parameter:{{{0}}}]" },
				{ "PageInstance", "[Schema:{{{0}}}]" },
			};
			// RemoveEmptyEntries keeps a separator at either end from producing an empty piece.
			var pagesElements = path.Split(new string[] { pageContainerRelativePath }, StringSplitOptions.RemoveEmptyEntries);
			var lastPageElementPath = path;
			if (pagesElements.Length != 1) {
				for (var i = 0; i < pagesElements.Length - 1; i++) {
					var pageElementPath = GetPageSchemaElemetMetaPath(schema, pagesElements[i], metaPathTemplates);
					var pageSchema = GetPageContainerSchema(schema, pagesElements[i]);
					schema = pageSchema.EventsProcessSchema;
					resultPath += StringUtilities.ConcatIfNotEmpty(new[] {
						pageElementPath,
						string.Format(metaPathTemplates["PageInstance"], pageSchema.UId) + "."
					}, ".");
				}
				lastPageElementPath = pagesElements[pagesElements.Length - 1];
			}
			resultPath += GetSchemaMetaPath(schema, lastPageElementPath);
			return resultPath;
		}

		/// <summary>
		/// Walks the tokens in order, adding to a display path and tracking the type reached so
		/// far. An IsOwnerSchema token starts at TargetPropertyName and the page schema when true,
		/// or at "this" and the process schema when false. An IsSchema token with true adds
		/// ".Schema". With the owner flag set, an Element token adds the name of that page control;
		/// otherwise it adds the name of that process element, which later Parameter tokens use.
		/// Example: [IsOwnerSchema:true].[Element:{X}], with X a control named Button1, gives
		/// TargetPropertyName followed by ".Button1".
		/// </summary>
		public override string GetPropertyPathByMetaPath(ProcessSchemaParameter parameter, string propertyMetaPath,
				bool getDisplayPropertyPath = false, bool addProcessPropertyPath = true) {
			if (string.IsNullOrEmpty(propertyMetaPath)) {
				throw new ArgumentNullOrEmptyException("propertyMetaPath");
			}
			var processSchema = parameter.ProcessSchema;
			var metaPathParts = propertyMetaPath.Split('.');
			var isOwnerSchema = false;
			ProcessSchemaBaseElement baseElement = null;
			var resultType = (Type)null;
			var displayPropertyPath = new System.Text.StringBuilder();
			foreach (var metaPathPart in metaPathParts) {
				var match = RegexPropertyNameParser.Match(metaPathPart);
				if (match.Success) {
					var propertyName = match.Groups["PropertyName"].Value;
					var item = match.Groups["Item"].Value;
					if (string.Equals(propertyName, "IsOwnerSchema")) {
						// isOwnerSchema keeps its value for later Element tokens and is false if
						// no such token comes first; text other than true or false throws.
						var isOwnerPropertyParsed = bool.TryParse(item, out isOwnerSchema);
						if (isOwnerPropertyParsed) {
							if (isOwnerSchema) {
								displayPropertyPath.Append(TargetPropertyName);
								resultType = typeof(PageSchema);
							} else {
								displayPropertyPath.Append("this");
								resultType = typeof(ProcessSchema);
							}
						} else {
							throw new InvalidTypeCastException(item.GetType(), typeof(bool));
						}
					}
					if (string.Equals(propertyName, "IsSchema")) {
						var isSchemaPropertyParsed = bool.TryParse(item, out var isSchema);
						if (isSchemaPropertyParsed) {
							if (isSchema) {
								displayPropertyPath.Append(".Schema");
							}
						}
					}
					if (string.Equals(propertyName, "Element")) {
						if (isOwnerSchema) {
							var isElementPropertyParsed = Guid.TryParse(item, out var elementUId);
							if (isElementPropertyParsed) {
								// The owner schema must be a PageSchema, and an unknown control
								// UId throws ItemNotFoundException.
								var pageControl = ((PageSchema)processSchema.OwnerSchema).FindPageControlByUId(elementUId);
								if (pageControl != null) {
									resultType = pageControl.GetType();
									displayPropertyPath.Append("." + pageControl.Name);
								} else {
									throw new ItemNotFoundException(
											new LocalizableString("Norlelia.Core", "MetaItemCollection.Exception.ItemNotFoundBy.UId"),
											elementUId.ToString("B").ToUpper());
								}
							} else {
								throw new InvalidTypeCastException(item.GetType(), typeof(Guid));
							}
						} else {
							var isBaseElementFound = Guid.TryParse(item, out var isBaseElement);
							if (isBaseElementFound) {
								baseElement = processSchema.GetBaseElementByUId(isBaseElement);
								resultType = baseElement.GetType();
								displayPropertyPath.Append("." + baseElement.Name);
							} else {
								throw new InvalidTypeCastException(item.GetType(), typeof(Guid));
							}
						}
					}
					// Parameters come from the last element found or, when no element token came
					// first, from the process schema cast to BaseProcessUserTaskSchema.
					if (string.Equals(propertyName, "Parameter")) {
						var isUidParsed = Guid.TryParse(item, out var parameterUId);
						if (isUidParsed) {
							var processSchemaParameter = baseElement == null
								? ((BaseProcessUserTaskSchema)processSchema).Parameters.GetByUId(parameterUId)
								: ((IParametrizedProcessSchemaElement)baseElement).Parameters.GetByUId(parameterUId);
							displayPropertyPath.Append("." + processSchemaParameter.Name);
						} else {
							throw new InvalidTypeCastException(item.GetType(), typeof(Guid));
						}
					}
				} else {
					// A token the regex does not match is compared with each MetaPropertyName of
					// the current type's descriptor; the first match adds its Name, and no match
					// adds nothing.
					var descriptor = GetDesignModeClassDescriptor(resultType);
					foreach (var propertyDescriptor in descriptor.Properties) {
						if (string.Equals(propertyDescriptor.MetaPropertyName, metaPathPart)) {
							displayPropertyPath.Append("." + propertyDescriptor.Name);
							break;
						}
					}
				}
			}
			return displayPropertyPath.ToString();
		}
		#endregion

	}

}
#endregion
