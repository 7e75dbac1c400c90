/*
 * Emits C# source text that rebuilds data-source page controls in a generated page class.
 * WriteControl collects a Create or Update method body as a list of string lines, registers it
 * with the PageSchemaGenerator and adds a placement or call line to its InitControlsMethod. Inner
 * properties such as the structure, its Columns and QuickViewColumns collections and Filters are
 * walked recursively through AddControlInnerProperties, GenerateInnerProperty and
 * UpdateInnerPropertyPropertiesSetters. These emit setters only for values that differ from the
 * descriptor default or, for inherited items, from the same control in the parent schema.
 * PageSchema and ColumnVariableIsDeclared are shared state across these calls, and separate passes
 * emit event-handler stubs and control accessor properties.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Web;
using System.Web.UI;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.CodeGeneration;
using Norlelia.UI.WebControls.Controls;
#endregion

namespace Norlelia.UI.WebControls {
	/// <summary>
	/// Represents the page schema control generator class for <see cref="DataSource"/>.
	/// </summary>
	public partial class DataSourceControlGenerator : PageSchemaControlGenerator
	{
		#region Properties
		#region Public Properties
		/// <summary>
		/// Overwritten by WriteControl on each call before any code is generated; the inheritance
		/// lookup, the ModifiedInSchemaUId setters and the column identity setters all read it, so
		/// it must be set first.
		/// </summary>
		public override PageSchema PageSchema { get; set; }

		/// <summary>
		/// Filled on the first read of AppConnection and then kept for the life of this generator,
		/// even if PageSchema is later replaced.
		/// </summary>
		private AppConnection _appConnection;

		/// <summary>
		/// Gets the application connection.
		/// </summary>
		public AppConnection AppConnection {
			get {
				// When PageSchema is null the connection comes from the current HTTP application
				// state entry "AppConnection"; otherwise it comes from the schema manager's
				// workspace. If the `as` cast yields null, the next read tries again.
				if (_appConnection == null) {
					_appConnection = PageSchema == null
							? HttpContext.Current.Application["AppConnection"] as AppConnection
							: PageSchema.SchemaManagerProvider.Workspace.AppConnection;
				}
				return _appConnection;
			}
		}

		/// <summary>
		/// Checked before each emitted "DataSourceStructureColumn column = null;" line and set
		/// right after it, so one generated method body declares the local once and later column
		/// code reuses it; it must be false again at the start of a new method body for that body
		/// to get its own declaration.
		/// </summary>
		public bool ColumnVariableIsDeclared { get; set; }

		#endregion
		#endregion
		#region Methods
		#region Private Methods
		/// <summary>
		/// Passes each filter, in enumeration order, to AddFilter with the same descriptor and
		/// output body, so the emitted filter code follows the collection order.
		/// </summary>
		private void AddFilters(PageControl control, PageControl parentControl,
				IEnumerable<IDataSourceFilterItem> filters, DesignModePropertyDescriptor innerPropertyDescriptor,
				PageSchemaGenerator generator, Collection<string> methodBody) {
			foreach (IDataSourceFilterItem filter in filters) {
				AddFilter(filter, innerPropertyDescriptor, control, parentControl, generator, methodBody);
			}
		}

		/// <summary>
		/// Generates code for each entry of a Columns or QuickViewColumns collection. Each entry's
		/// class descriptor is resolved from its runtime type, and it is handed to
		/// GenerateInnerProperty in item mode (addItem true), with the collection's descriptor path
		/// as itemPath and a running index.
		/// </summary>
		private void AddInnerPropertyItems(PageControl control, PageControl parentControl, string controlPropertyName,
				System.Collections.IEnumerable innerPropertyItems, DesignModePropertyDescriptor parentPropertyDescriptor, 
				string itemPropertyPath, PageSchemaGenerator generator, Collection<string> methodBody) {
			// Counts every entry, including ones that emit no code, so the third entry gets index
			// 2.
			int i = 0;
			foreach (object item in innerPropertyItems) {
				DesignModeClassDescriptor itemClassDescriptor = GetClassDescriptor(item.GetType());
				GenerateInnerProperty((IDesignItem)item, parentPropertyDescriptor, itemClassDescriptor, control,
						parentControl, controlPropertyName, generator, methodBody, parentPropertyDescriptor.Path,
						itemPropertyPath, i++, true);
			}
		}

		/// <summary>
		/// Decides whether one column property differs and, if so, emits a tab-indented "column.X =
		/// value;" line. Own items compare against the fixed default passed in; inherited items
		/// compare against the parent control's value. The closing brace of any block opened here
		/// is emitted later by GenerateInnerProperty.
		/// </summary>
		private void AddItemProperty(IDesignItem item, string propertyName, Object propertyValue, Object defaultValue,
				string itemPath, string itemPropertyPath, int itemIndex, PageControl parentControl,
				Collection<string> methodBody, out bool propertyChanged, ref bool findColumnByMetahPathIsAdded, string controlPropertyName) {
			if (!item.IsInherited) {
				propertyChanged = !Object.Equals(propertyValue, defaultValue);
			} else {
				// Reads the parent control's value at the path itemPath + "." + propertyName, the
				// same property of the inherited column as defined in the parent schema.
				object defStructureColumnPropertyValue = ReflectionUtilities.GetPropertyValueByPath(
						parentControl, itemPath + "." + propertyName);
				propertyChanged = !Object.Equals(defStructureColumnPropertyValue, propertyValue);
			}
			if (propertyChanged) {
				if (!ColumnVariableIsDeclared) {
					methodBody.Add("DataSourceStructureColumn column = null;");
					ColumnVariableIsDeclared = true;
				}
				// For inherited columns the lookup by meta path and its "if (column != null) {"
				// block are emitted once per column; the ref flag is shared by all property calls
				// for that column in AddDataSourceStructureColumn.
				if (item.IsInherited && !findColumnByMetahPathIsAdded) {
					methodBody.Add(string.Format("column = {0}.DefStructure.Columns.FindByMetaPath(\"{1}\");",
							controlPropertyName, ((DataSourceStructureColumn) item).MetaPath));
					findColumnByMetahPathIsAdded = true;
					methodBody.Add("if (column != null) {");
				}
				// For own columns the column variable was already assigned by the TryAdd call, and
				// this line lands inside the if-block opened there.
				methodBody.Add(string.Format("\tcolumn.{0} = {1};",propertyName, 
						GeneratorUtilities.GenerateValue(propertyValue)));
			}
		}

		/// <summary>
		/// Recursive core of inner-property generation. In item mode (addItem true) it emits code
		/// that adds or locates one collection entry; otherwise it emits setters for a property
		/// object of the control. It then closes any open if-block, and if the reference is itself
		/// a collection it recurses into its entries through GenerateInnerPropertyEntries.
		/// </summary>
		private void GenerateInnerProperty(IDesignItem innerPropertyRef,
				DesignModePropertyDescriptor innerPropertyDescriptor, DesignModeClassDescriptor classDescriptor,
				PageControl control, PageControl parentControl, string controlPropertyName, PageSchemaGenerator generator,
				Collection<string> methodBody, string itemPath, string itemPropertyPath, int itemIndex, bool addItem) {
			bool propertiesChanged = false;
			// A non-null value means the reference is a collection; its entries are processed at
			// the end, after the owner's own lines.
			var enumerableProperty = innerPropertyRef as System.Collections.IEnumerable;
			if (addItem) {
				// Structure columns take this branch whether inherited or not, because
				// AddDataSourceStructureColumn handles both cases. Inherited entries of other
				// types emit nothing in item mode.
				if (innerPropertyRef is DataSourceStructureColumn) {
					propertiesChanged = AddDataSourceStructureColumn((DataSourceStructureColumn)innerPropertyRef,
							innerPropertyDescriptor, methodBody, controlPropertyName, itemIndex, itemPath,
							itemPropertyPath, parentControl, propertiesChanged);
				} else if (!innerPropertyRef.IsInherited) {
					// Emits a collection Add call with an object initializer that sets the entry's
					// identity fields from its design-time values.
					methodBody.Add(string.Format("{0}.{1}.Add(", controlPropertyName,
							innerPropertyDescriptor.Path));
					methodBody.Add(string.Format("\tnew {0}()", innerPropertyRef.GetType().FullName) + "{");
					methodBody.Add(string.Format("\t\tUId = {0},",
							GeneratorUtilities.GenerateValue(innerPropertyRef.UId)));
					methodBody.Add(string.Format("\t\tID = {0},",
							GeneratorUtilities.GenerateValue("c" + innerPropertyRef.UId.ToString("N"))));
					methodBody.Add(string.Format("\t\tName = \"{0}\",", innerPropertyRef.Name));
					methodBody.Add(string.Format("\t\tCreatedInSchemaUId = {0},",
							GeneratorUtilities.GenerateValue(innerPropertyRef.CreatedInSchemaUId)));
					methodBody.Add(string.Format("\t\tModifiedInSchemaUId = {0}",
							GeneratorUtilities.GenerateValue(innerPropertyRef.ModifiedInSchemaUId)));
					methodBody.Add("\t});");
				}
			}
			if (!addItem) {
				// Identity setters are written only for own, non-collection objects; a collection
				// gets only its entries' code.
				if (!innerPropertyRef.IsInherited && enumerableProperty == null) {
					GenerateOwnMainPropertiesSetters(innerPropertyRef, innerPropertyDescriptor, methodBody,
							controlPropertyName);
				}
				// The returned flag is true only when an inherited object has a property that
				// differs from its parent copy.
				propertiesChanged = UpdateInnerPropertyPropertiesSetters(innerPropertyRef, addItem, methodBody,
						controlPropertyName, itemPath, itemPropertyPath, parentControl, propertiesChanged,
						classDescriptor, control, generator);
			}
			// Marks an inherited item as modified by this schema when any of its values changed.
			// For a column entry this writes into the open "if (column != null) {" block and then
			// closes it.
			if (propertiesChanged && innerPropertyRef.IsInherited) {
				GenerateModifiedInSchemaUIdSetter(addItem, innerPropertyDescriptor, methodBody, controlPropertyName,
						itemIndex);
				if (addItem) {
					methodBody.Add("}");
				}
			}
			// Closes the "if (column != null) {" block that AddDataSourceStructureColumn opened
			// after the TryAdd call for an own column.
			if (innerPropertyRef is DataSourceStructureColumn && !innerPropertyRef.IsInherited) {
				methodBody.Add("}");
			}

			// Entries are generated after the owning object's setters, so the generated code
			// configures the owner before filling its collection.
			if (enumerableProperty != null) {
				GenerateInnerPropertyEntries(innerPropertyDescriptor, methodBody, controlPropertyName, parentControl,
						enumerableProperty, control, generator);
			}
		}

		/// <summary>
		/// Emits identity assignments on the control's inner property object through its descriptor
		/// path. The generated ID is computed at run time from the UId, Name is written only when
		/// non-empty, and both schema UIds are copied from the object rather than taken from the
		/// current page schema.
		/// </summary>
		private void GenerateOwnMainPropertiesSetters(IDesignItem innerProperty,
				DesignModePropertyDescriptor innerPropertyDescriptor, Collection<string> methodBody,
				string controlPropertyName) {
			methodBody.Add(string.Format("{0}.{1}.UId = {2};",
					controlPropertyName, innerPropertyDescriptor.Path,
					GeneratorUtilities.GenerateValue(innerProperty.UId)));
			methodBody.Add(string.Format("{0}.{1}.ID = \"c\" + {2}.{3}.UId.ToString(\"N\");",
					controlPropertyName, innerPropertyDescriptor.Path, controlPropertyName, innerPropertyDescriptor.Path));
			if (!String.IsNullOrEmpty(innerProperty.Name)) {
				methodBody.Add(string.Format("{0}.{1}.Name = \"{2}\";",
						controlPropertyName, innerPropertyDescriptor.Path, innerProperty.Name));
			}
			methodBody.Add(string.Format("{0}.{1}.CreatedInSchemaUId = {2};",
					controlPropertyName, innerPropertyDescriptor.Path,
					GeneratorUtilities.GenerateValue(innerProperty.CreatedInSchemaUId)));
			methodBody.Add(string.Format("{0}.{1}.ModifiedInSchemaUId = {2};",
					controlPropertyName, innerPropertyDescriptor.Path,
					GeneratorUtilities.GenerateValue(innerProperty.ModifiedInSchemaUId)));

		}

		/// <summary>
		/// Only collections whose descriptor is named Columns, QuickViewColumns or Filters produce
		/// entry code; any other collection is skipped. For Filters the value must be a
		/// DataSourceFilterCollection or the cast throws.
		/// </summary>
		private void GenerateInnerPropertyEntries(DesignModePropertyDescriptor innerPropertyDescriptor,
				Collection<string> methodBody, string controlPropertyName, PageControl parentControl,
				System.Collections.IEnumerable enumerableProperty, PageControl control, PageSchemaGenerator generator) {
			if (innerPropertyDescriptor.Name == "Columns" || innerPropertyDescriptor.Name == "QuickViewColumns") {
				AddInnerPropertyItems(control, parentControl, controlPropertyName, enumerableProperty,
						innerPropertyDescriptor, controlPropertyName + "." + innerPropertyDescriptor.Path, generator, methodBody);
			} else if (innerPropertyDescriptor.Name == "Filters") {
				AddFilters(control, parentControl,
						(DataSourceFilterCollection)enumerableProperty, innerPropertyDescriptor, generator, methodBody);
			}
		}

		/// <summary>
		/// In item mode the line targets the local column variable with a tab indent, to sit inside
		/// the open if-block. Otherwise it targets the full property path. Either way it stamps the
		/// current page schema's UId.
		/// </summary>
		private void GenerateModifiedInSchemaUIdSetter(bool addItem, DesignModePropertyDescriptor innerPropertyDescriptor,
				Collection<string> methodBody, string controlPropertyName, int itemIndex) {
			if (addItem) {
				methodBody.Add(string.Format("\tcolumn.ModifiedInSchemaUId = {0};",
						GeneratorUtilities.GenerateValue(PageSchema.UId)));
			} else {
				methodBody.Add(string.Format("{0}.{1}.ModifiedInSchemaUId = {2};",
						controlPropertyName, innerPropertyDescriptor.Path,
						GeneratorUtilities.GenerateValue(PageSchema.UId)));
			}
		}

		/// <summary>
		/// Emits a setter for each eligible property of an inner object whose value changed and
		/// recurses into nested inner properties. Own objects are compared with the descriptor
		/// default and inherited ones with the parent control. Only inherited differences raise the
		/// returned flag, so only they trigger the ModifiedInSchemaUId line in
		/// GenerateInnerProperty.
		/// </summary>
		private bool UpdateInnerPropertyPropertiesSetters(IDesignItem innerProperty, bool addItem,
				Collection<string> methodBody, string controlPropertyName, string itemPath, string itemPropertyPath,
				PageControl parentControl, bool propertiesChanged, DesignModeClassDescriptor classDescriptor, 
				PageControl control, PageSchemaGenerator generator) {
			// These column-name properties are skipped for every control except a
			// VirtualDataSource.
			var keyProperties = new List<string>() {
				"HierarchicalColumnName", "PrimaryColumnName", "PrimaryDisplayColumnName", "PrimaryImageColumnName"
			};
			string prefixInnerProperty = "DefStructure";
			string defaultInnerProperty = "Columns";
			string quickViewInnerProperty = "QuickViewColumns";
			
			// When the object named DefStructure has a class descriptor without a Columns entry,
			// descriptors for Columns and QuickViewColumns are built from the object's type and
			// added as inner properties, so the loop below recurses into both collections. The
			// class descriptor is changed in place, so a later call that passes the same
			// descriptor object skips this block.
			if (innerProperty.Name != null && innerProperty.Name.Equals(prefixInnerProperty)
					&& classDescriptor.Properties.FindByName(defaultInnerProperty) == null) {
				Type type = innerProperty.GetType();
				PropertyInfo columnsProperty = type.GetProperty(defaultInnerProperty);
				PropertyInfo quickViewColumnsProperty = type.GetProperty(quickViewInnerProperty);
				PropertyInfo propertyInfo = control.GetType().GetProperty(innerProperty.Name);
				// The parent descriptor is built from the control's own DefStructure property,
				// which roots the synthesized Columns and QuickViewColumns paths under it.
				var defStructureDescriptor = new DesignModePropertyDescriptor(propertyInfo);
				defStructureDescriptor.Name = innerProperty.Name;
				var parentPropertyDescriptor = defStructureDescriptor;

				classDescriptor.Properties.Add(new DesignModePropertyDescriptor(columnsProperty, parentPropertyDescriptor) {
					Name = defaultInnerProperty,
					ViewName = innerProperty.Name,
					InnerProperty = true
				});
				classDescriptor.Properties.Add(new DesignModePropertyDescriptor(quickViewColumnsProperty, parentPropertyDescriptor) {
					Name = quickViewInnerProperty,
					ViewName = innerProperty.Name,
					InnerProperty = true
				});
			}

			// Skips the Name property and any LocalizableString or LocalizableImage property;
			// everything else is either recursed into or compared.
			foreach (DesignModePropertyDescriptor descriptor in classDescriptor.Properties) {
				if ((control is VirtualDataSource || !keyProperties.Contains(descriptor.Name)) &&
						descriptor.Name != "Name" && descriptor.PropertyInfo.PropertyType != typeof (LocalizableString) &&
						descriptor.PropertyInfo.PropertyType != typeof (LocalizableImage)) {
					var propertyRef = GetInnerPropertyRef(descriptor, innerProperty);
					bool propertyChanged = false;
					if (descriptor.InnerProperty) {
						// Nested objects recurse in non-item mode with an empty itemPath and index
						// 0. The class descriptor falls back to resolving the runtime type when
						// the descriptor carries none.
						GenerateInnerProperty(propertyRef, descriptor, descriptor.ClassDescriptor ?? GetClassDescriptor((propertyRef).GetType()),
								control, parentControl, controlPropertyName, generator, methodBody, string.Empty, itemPropertyPath, 0, false);
					} else {
						if (innerProperty.IsInherited) {
							// Collection entries are looked up under their item path, for example
							// "DefStructure.Columns" plus ".Width"; other objects use the
							// descriptor's own path from the parent control root.
							string path = addItem ? itemPath + "." + descriptor.Name : descriptor.Path;
							object defStructureColumnPropertyValue = ReflectionUtilities.GetPropertyValueByPath(parentControl, path);
							object columnPropertyValue = ReflectionUtilities.GetPropertyValue(innerProperty, descriptor.Name);
							if (!Object.Equals(defStructureColumnPropertyValue, columnPropertyValue)) {
								// Raises both the local flag, which triggers the setter below, and
								// the accumulated result returned to the caller.
								propertiesChanged = propertyChanged = true;
							}
						} else if (!Object.Equals(ReflectionUtilities.GetPropertyValue(innerProperty, descriptor.Name), descriptor.DefValue)) {
							propertyChanged = true;
						}
						if (propertyChanged) {
							// The value is read again from the object and rendered by
							// PageSchemaGenerator.GenerateValue, using the schema, control name
							// and user connection.
							methodBody.Add(string.Format("{0}.{1} = {2};",
									controlPropertyName, descriptor.Path,
									PageSchemaGenerator.GenerateValue(descriptor,
											ReflectionUtilities.GetPropertyValue(innerProperty, descriptor.Name),
											PageSchema, control.Name, generator.UserConnection)));
						}
					}
				}
			}
			return propertiesChanged;
		}

		/// <summary>
		/// Handles one structure column in item mode. For an own column in Columns or
		/// QuickViewColumns it emits a TryAdd call by meta path, opens an if-block on the result
		/// and sets identity fields. Then it emits each customized property through AddItemProperty
		/// and finally the caption. The result is the incoming flag raised by any change.
		/// </summary>
		private bool AddDataSourceStructureColumn(DataSourceStructureColumn column,
				DesignModePropertyDescriptor innerPropertyDescriptor, Collection<string> methodBody,
				string controlPropertyName, int itemIndex, string itemPath, string itemPropertyPath,
				PageControl parentControl, bool propertiesChanged) {
			if (!column.IsInherited) {
				if (innerPropertyDescriptor.Name.Equals("Columns") || innerPropertyDescriptor.Name.Equals("QuickViewColumns")) {
					if (!ColumnVariableIsDeclared) {
						methodBody.Add("DataSourceStructureColumn column = null;");
						ColumnVariableIsDeclared = true;
					}
					// Columns uses TryAddColumnByMetaPath; QuickViewColumns uses
					// TryAddQuickViewColumnByMetaPath.
					string operationName = innerPropertyDescriptor.Name.Equals("Columns")
							? "TryAddColumnByMetaPath" : "TryAddQuickViewColumnByMetaPath";
					string filterCollection = innerPropertyDescriptor.Path;
					// Keeps the part of the path before the first dot, so "DefStructure.Columns"
					// becomes "DefStructure". The path must contain a dot, or Remove(-1) throws
					// ArgumentOutOfRangeException.
					filterCollection = filterCollection.Remove(filterCollection.IndexOf("."));
					methodBody.Add(string.Format("column = {0}.{1}.{2}(\"{3}\");",
							controlPropertyName, filterCollection, operationName, column.MetaPath));
					methodBody.Add("if (column != null) {");
					methodBody.Add(string.Format("\tcolumn.UId = {0};",
							GeneratorUtilities.GenerateValue(column.UId)));
					methodBody.Add(string.Format("\tcolumn.Name = {0};",
									GeneratorUtilities.GenerateValue(column.Name)));
					// Both schema UIds of a new column are set to the current page schema's UId,
					// while CreatedInPackageId is copied from the column.
					methodBody.Add(string.Format("\tcolumn.CreatedInSchemaUId = {0};",
							GeneratorUtilities.GenerateValue(PageSchema.UId)));
					methodBody.Add(string.Format("\tcolumn.ModifiedInSchemaUId = {0};",
							GeneratorUtilities.GenerateValue(PageSchema.UId)));
					methodBody.Add(string.Format("\tcolumn.CreatedInPackageId = {0};",
							GeneratorUtilities.GenerateValue(column.CreatedInPackageId)));
				}
			}

			bool propertyChanged;
			// Shared by every AddItemProperty call and the caption step for this column, so an
			// inherited column gets exactly one lookup and one open if-block.
			bool findColumnByMetahPathIsAdded = false;

			// Each property is emitted only when its UseCustom flag is set, and it is compared
			// with a fixed default. The defaults are IsVisible true, IsAlwaysSelect false,
			// IsHideable true, MenuDisabled false, IsResizable true, IsSortable true, Width 100,
			// OrderDirection NotSpecified, OrderPosition 0 and Required false. For example, an own
			// column with UseCustomWidth and Width 200 emits a Width line; with Width 100 it emits
			// none.
			if (column.UseCustomIsVisible) {
				AddItemProperty(column, "IsVisible", column.IsVisible, true, itemPath, itemPropertyPath, itemIndex,
						parentControl, methodBody, out propertyChanged, ref findColumnByMetahPathIsAdded, controlPropertyName);
				// Raises the accumulated flag on any change and never lowers it.
				propertiesChanged = (propertyChanged) ? true : propertiesChanged;
			}
			if (column.UseCustomIsAlwaysSelect) {
				AddItemProperty(column, "IsAlwaysSelect", column.IsAlwaysSelect, false, itemPath, itemPropertyPath,
						itemIndex, parentControl, methodBody, out propertyChanged, ref findColumnByMetahPathIsAdded, controlPropertyName);
				propertiesChanged = (propertyChanged) ? true : propertiesChanged;
			}
			if (column.UseCustomIsHideable) {
				AddItemProperty(column, "IsHideable", column.IsHideable, true, itemPath, itemPropertyPath, itemIndex,
						parentControl, methodBody, out propertyChanged, ref findColumnByMetahPathIsAdded, controlPropertyName);
				propertiesChanged = (propertyChanged) ? true : propertiesChanged;
			}
			if (column.UseCustomMenuDisabled) {
				AddItemProperty(column, "MenuDisabled", column.MenuDisabled, false, itemPath, itemPropertyPath,
						itemIndex, parentControl, methodBody, out propertyChanged, ref findColumnByMetahPathIsAdded, controlPropertyName);
				propertiesChanged = (propertyChanged) ? true : propertiesChanged;
			}
			if (column.UseCustomIsResizable) {
				AddItemProperty(column, "IsResizable", column.IsResizable, true, itemPath, itemPropertyPath, itemIndex,
						parentControl, methodBody, out propertyChanged, ref findColumnByMetahPathIsAdded, controlPropertyName);
				propertiesChanged = (propertyChanged) ? true : propertiesChanged;
			}
			if (column.UseCustomIsSortable) {
				AddItemProperty(column, "IsSortable", column.IsSortable, true, itemPath, itemPropertyPath, itemIndex,
						parentControl, methodBody, out propertyChanged, ref findColumnByMetahPathIsAdded, controlPropertyName);
				propertiesChanged = (propertyChanged) ? true : propertiesChanged;
			}
			if (column.UseCustomWidth) {
				AddItemProperty(column, "Width", column.Width, 100, itemPath, itemPropertyPath, itemIndex,
						parentControl, methodBody, out propertyChanged, ref findColumnByMetahPathIsAdded, controlPropertyName);
				propertiesChanged = (propertyChanged) ? true : propertiesChanged;
			}
			if (column.UseCustomOrderDirection) {
				AddItemProperty(column, "OrderDirection", column.OrderDirection, OrderDirection.NotSpecified, itemPath, itemPropertyPath, itemIndex,
						parentControl, methodBody, out propertyChanged, ref findColumnByMetahPathIsAdded, controlPropertyName);
				propertiesChanged = (propertyChanged) ? true : propertiesChanged;
			}
			if (column.UseCustomOrderPosition) {
				AddItemProperty(column, "OrderPosition", column.OrderPosition, 0, itemPath, itemPropertyPath, itemIndex,
						parentControl, methodBody, out propertyChanged, ref findColumnByMetahPathIsAdded, controlPropertyName);
				propertiesChanged = (propertyChanged) ? true : propertiesChanged;
			}
			if (column.UseCustomRequired) {
				AddItemProperty(column, "Required", column.Required, false, itemPath, itemPropertyPath, itemIndex,
						parentControl, methodBody, out propertyChanged, ref findColumnByMetahPathIsAdded, controlPropertyName);
				propertiesChanged = (propertyChanged) ? true : propertiesChanged;
			}

			// The caption is written whenever UseCustomCaption is set, with no comparison to the
			// parent. For an inherited column with no block open yet, it opens the lookup block
			// first and raises the flag, so GenerateInnerProperty later stamps ModifiedInSchemaUId
			// and closes the block.
			if (column.UseCustomCaption) {
				if (column.IsInherited && !findColumnByMetahPathIsAdded) {
					if (!ColumnVariableIsDeclared) {
						methodBody.Add("DataSourceStructureColumn column = null;");
						ColumnVariableIsDeclared = true;
					}
					methodBody.Add(string.Format("column = {0}.DefStructure.Columns.FindByMetaPath(\"{1}\");",
							controlPropertyName, column.MetaPath));
					findColumnByMetahPathIsAdded = true;
					methodBody.Add("if (column != null) {");
					propertiesChanged = true;
				}
				methodBody.Add(string.Format("column.Caption.SetResourceInfo(\"{0}\", \"{1}\");",
						column.Caption.ResourceManagerName, column.Caption.ResourceItemName));
			}

			return propertiesChanged;
		}

		/// <summary>
		/// For an own structure, emits an Add() call on the first segment of the descriptor path,
		/// then indexed setters for UId, Name and both schema UIds at itemIndex. The incoming flag
		/// is returned unchanged.
		/// </summary>
		private bool AddDataSourceStructure(DataSourceStructure structure,
				DesignModePropertyDescriptor innerPropertyDescriptor, Collection<string> methodBody,
				string controlPropertyName, int itemIndex, string itemPath, string itemPropertyPath,
				PageControl parentControl, bool propertiesChanged) {
			if (!structure.IsInherited) {
				string operationName = innerPropertyDescriptor.Path;
				// Same rule as for columns: the part before the first dot is kept, so the path
				// must contain a dot.
				operationName = operationName.Remove(operationName.IndexOf("."));
				methodBody.Add(string.Format("{0}.{1}.{2}();",
						controlPropertyName, operationName, "Add"));
				methodBody.Add(string.Format("{0}.{1}[{2}].UId = {3};",
						controlPropertyName, innerPropertyDescriptor.Path, itemIndex,
						GeneratorUtilities.GenerateValue(structure.UId)));
				methodBody.Add(string.Format("{0}.{1}[{2}].Name = {3};",
						controlPropertyName, innerPropertyDescriptor.Path, itemIndex,
						GeneratorUtilities.GenerateValue(structure.Name)));
				methodBody.Add(string.Format("{0}.{1}[{2}].CreatedInSchemaUId = {3};",
						controlPropertyName, innerPropertyDescriptor.Path, itemIndex,
						GeneratorUtilities.GenerateValue(PageSchema.UId)));
				methodBody.Add(string.Format("{0}.{1}[{2}].ModifiedInSchemaUId = {3};",
						controlPropertyName, innerPropertyDescriptor.Path, itemIndex,
						GeneratorUtilities.GenerateValue(PageSchema.UId)));
			}
			return propertiesChanged;
		}

		/// <summary>
		/// Reads the property through reflection; the result is null when the value is null or not
		/// an IDesignItem.
		/// </summary>
		private IDesignItem GetInnerPropertyRef(DesignModePropertyDescriptor descriptor, IDesignItem parent) {
			return descriptor.PropertyInfo.GetValue(parent, null) as IDesignItem;
		}

		/// <summary>
		/// Resolves the design-time descriptor of a web control type through the connection's
		/// resolver; the first call here also triggers the lazy AppConnection lookup.
		/// </summary>
		private DesignModeClassDescriptor GetClassDescriptor(Type type) {
			return AppConnection.DesignModeClassResolver.ResolveClass(type, DesignModeItemKind.WebControl, DesignModeUsageType.Design);
		}

		/// <summary>
		/// Returns the control's position in its container. For IContent containers it subtracts
		/// the preceding children that are also inner-property items, so only ordinary children are
		/// counted. For example, with children [A (inner item), B, C], C has raw index 2, A is
		/// subtracted, and the result is 1. Counting stops at the first child whose ID equals the
		/// control's ID.
		/// </summary>
		private int RetrieveControlIndex(PageControl control, PageControl controlContainer) {
			int indexControl = controlContainer.Controls.IndexOf(control);
			if (controlContainer is IContent) {
				int indexWithInnerProperty = 0;
				foreach (IDesignItem innerItem in controlContainer.Controls) {
					if (innerItem.ID.Equals(control.ID)) {
						break;
					}
					IDesignItem inner = controlContainer.FindInnerPropertyItem(innerItem.ID);
					if (inner != null) {
						indexWithInnerProperty++;
					}
				}
				indexControl -= indexWithInnerProperty;
			}
			return indexControl;
		}

		/// <summary>
		/// Finds the control with the same UId in the parent schema; returns null when there is no
		/// parent schema or no match.
		/// </summary>
		protected PageControl GetInheritanceParentPageControl(Guid uid) {
			if (this.PageSchema.ParentSchema != null) {
				PageControl parentControl = this.PageSchema.ParentSchema.FindPageControlByUId(uid);
				if (parentControl != null) {
					return parentControl;
				}
			}
			return null;
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Emits event-handler code for a control and, when it is a container, for its children.
		/// For each descriptor event that matches a configured ajax event marked
		/// IsProcessEventHandler, it adds a public method named control name + event name that
		/// calls ThrowEvent. It also adds matching subscribe and unsubscribe lines to the protected
		/// method bodies.
		/// </summary>
		public override void GeneratePageControlEventHandlers(PageControl control, PageSchemaControlType controlType,
				Collection<CodeGenerator.MethodCollectionItem> publicMethods,
			Collection<string> protectedSubscribeMethods, Collection<string> protectedUnsubscribeMethods) {
			PropertyInfo propertyInfo = controlType.WebControlType.GetProperty("AjaxEvents");
			if (propertyInfo != null) {
				var componentAjaxEvents = propertyInfo.GetValue(control, null) as ComponentAjaxEvents;
				foreach (DesignModeEventDescriptor eventDescriptor in controlType.Descriptor.Events) {
						foreach (AjaxEventTriplet ajaxEvent in componentAjaxEvents.AjaxEvents) {
							if (eventDescriptor.Name.Equals(ajaxEvent.Name)) {
								string methodName = control.Name + ajaxEvent.Name;
								bool isProcessEventHandlerInParentSchema = false;
								// For an inherited control, the same control is looked up by UId
								// in the parent of its own parent schema. If that copy already
								// processes the event, no handler is generated here.
								if (control.IsInherited) {
									var parentSchema = control.ParentSchema as PageSchema;
									PageSchema parentSchemaParent = parentSchema.ParentSchema;
									if (parentSchemaParent != null) {
										PageControl controlInParentSchemaParent = parentSchemaParent.FindPageControlByUId(control.UId);
										if (controlInParentSchemaParent != null) {
											ComponentAjaxEvents parentComponentAjaxEvents = controlInParentSchemaParent.GetPropertyValue("AjaxEvents") as ComponentAjaxEvents;
											ComponentAjaxEvent eventInParentSchemaParent = ReflectionUtilities.GetPropertyValue(parentComponentAjaxEvents, ajaxEvent.Name) as ComponentAjaxEvent;
											isProcessEventHandlerInParentSchema = eventInParentSchemaParent.IsProcessEventHandler;
										}
									}    
								}
								
								if (ajaxEvent.AjaxEvent.IsProcessEventHandler && !isProcessEventHandlerInParentSchema) {
									var methodCollectionItem = new CodeGenerator.MethodCollectionItem(methodName,
										"object sender, EventArgs e", false, string.Empty, new Collection<string> {
											"object result = ThrowEvent(\"" + methodName + "\");"
										});
									publicMethods.Add(methodCollectionItem);
									// EntityDataSource controls, matched by full type name, bind
									// some events directly. BeforeSave maps to BeforeSaveRow and
									// Saved to SaveRow, while Loaded and BeforeLoad use the event
									// of the same name. For example, control Orders with
									// BeforeSave gets "Orders.BeforeSaveRow += OrdersBeforeSave;".
									// Other events go through AjaxEvents.<name>.Event.
									if (controlType.WebControlType.FullName == typeof(EntityDataSource).FullName) {
										if (ajaxEvent.Name == "Loaded" || ajaxEvent.Name == "Saved" || ajaxEvent.Name == "BeforeLoad" || ajaxEvent.Name == "BeforeSave") {
											if (ajaxEvent.Name == "BeforeSave") {
												protectedSubscribeMethods.Add(control.Name + ".BeforeSaveRow += " + control.Name + "BeforeSave;");
												protectedUnsubscribeMethods.Add(control.Name + ".BeforeSaveRow -= " + control.Name + "BeforeSave;");
											} else if (ajaxEvent.Name == "Saved") {
												protectedSubscribeMethods.Add(control.Name + ".SaveRow += " + control.Name + "Saved;");
												protectedUnsubscribeMethods.Add(control.Name + ".SaveRow -= " + control.Name + "Saved;");
											} else {
												protectedSubscribeMethods.Add(control.Name + "." + ajaxEvent.Name + " += " + methodCollectionItem.MethodName + ";");
												protectedUnsubscribeMethods.Add(control.Name + "." + ajaxEvent.Name + " -= " + methodCollectionItem.MethodName + ";");
											}															
										} else {
											protectedSubscribeMethods.Add(control.Name + ".AjaxEvents." + ajaxEvent.Name + ".Event += " + methodCollectionItem.MethodName + ";");
											protectedUnsubscribeMethods.Add(control.Name + ".AjaxEvents." + ajaxEvent.Name + ".Event -= " + methodCollectionItem.MethodName + ";");
										}								
									} else {
										protectedSubscribeMethods.Add(control.Name + ".AjaxEvents." + ajaxEvent.Name + ".Event += " + methodCollectionItem.MethodName + ";");
										protectedUnsubscribeMethods.Add(control.Name + ".AjaxEvents." + ajaxEvent.Name + ".Event -= " + methodCollectionItem.MethodName + ";");
									}
								}
							}
						}
				}
			}
			// Child control types are resolved through the type manager by the child's short type
			// name.
			if (control.IsContainer) {
				foreach (PageControl childControl in control.Controls) {
					GeneratePageControlEventHandlers(childControl,
						PageSchema.PageSchemaControlTypeManager.GetInstanceByName(childControl.GetType().Name),
						publicMethods, protectedSubscribeMethods, protectedUnsubscribeMethods);
				}
			}
		}

		/// <summary>
		/// Adds an accessor property for each own control, then visits the children of containers
		/// and of controls whose type has inner properties. The getter returns a backing field
		/// named "_" plus the lower-camel-case name when generateAsPageSchemaProperty is true;
		/// otherwise it finds the control by ID through PageContainer and casts it. Inherited
		/// controls get no property, but their children are still visited.
		/// </summary>
		public override void GeneratePageControlsAsProperties(PageControl control, PageSchemaControlType controlType,
				Collection<CodeGenerator.PropertyCollectionItem> properties, string pageSchemaName,
				bool generateAsPageSchemaProperty) {
			string fullTypeName = control.GetType().FullName;
			CodeGenerator.FieldToken fieldToken = generateAsPageSchemaProperty ? new CodeGenerator.FieldToken(
					"_" + control.Name.ToLowerCamelCase(), fullTypeName) : null;
			string body;
			if (generateAsPageSchemaProperty) {
				var lines = new Collection<string> {
					string.Format("return _{0};", control.Name.ToLowerCamelCase())
				};
				// Concatenating the single line gives that line unchanged.
				body = string.Concat(lines);
			} else {
				body = string.Format("return ({0})PageContainer.FindPageControl(\"{1}\", true);", fullTypeName,
						control.ID);
			}
			if (!control.IsInherited) {
				properties.Add(new CodeGenerator.PropertyCollectionItem(control.Name, fullTypeName,
						new Collection<string> { body }, fieldToken));
			}
			if ((control.IsContainer || controlType.Descriptor.InnerProperties.Count > 0)) {
				foreach (PageControl childControl in control.Controls) {
					GeneratePageControlsAsProperties(childControl,
							this.PageSchema.PageSchemaControlTypeManager.GetInstanceByName(
									childControl.GetType().Name), properties, pageSchemaName,
							generateAsPageSchemaProperty);
				}
			}
		}

		/// <summary>
		/// Writes the control internals to the page file.
		/// </summary>
		/// <param name="generator"><see cref="PageSchemaGenerator"/>The page schema generator.</param>
		/// <param name="control"><see cref="PageControl"/>Generated control.</param>
		/// <param name="controlType"><see cref="PageSchemaControlType"/>Generated control type.</param>
		/// <param name="innerPropertyName"><see cref="String"/>The inner property name.</param>
		/// <param name="controlContainer"><see cref="PageControl"/>Container of the generated control.</param>
		/// <param name="pageSchema"><see cref="PageSchema"/>Current page schema.</param>
		/// <param name="writeInnerProperty"><see cref="Boolean"/>Write inner property.</param>
		public override void WriteControl(PageSchemaGenerator generator, PageControl control,
					PageSchemaControlType controlType, string innerPropertyName, PageControl controlContainer,
					PageSchema pageSchema, bool writeInnerProperty, int innerPropertyItemIndex = -1) {
			// A control that is an inner-property item of its container is written only when
			// writeInnerProperty is true; otherwise the container's own generation emits it.
			IDesignItem innerControlProperty = controlContainer == null ? null
					: controlContainer.FindInnerPropertyItem(control.ID);
			if (innerControlProperty == null || writeInnerProperty) {
				PageSchema = pageSchema;
				var controlMethodBody = new Collection<string>();
				bool hasChanges = false;
				PageControl parentControl = null;
				string controlPropertyName;
				string setterLinePattern;
				// An inherited control is addressed by its existing name with a plain setter. An
				// own control is created into an underscore-prefixed backing field, given its
				// identity, and stamped with the current schema's UId as both created-in and
				// modified-in value.
				if (control.IsInherited) {
					controlPropertyName = control.Name;
					setterLinePattern = "{0}.{1} = {2};";
				} else {
					controlPropertyName = control.Name.ToLowerCamelCase();
					setterLinePattern = "_{0}.{1} = {2};";
					controlMethodBody.Add(string.Format("_{0} = new {1}();",
						controlPropertyName, control.GetType().FullName));
					controlMethodBody.Add(string.Format("_{0}.UId = {1};",
						controlPropertyName, GeneratorUtilities.GenerateValue(control.UId)));
					controlMethodBody.Add(string.Format("_{0}.Name = \"{1}\";",
						controlPropertyName, control.Name));
					controlMethodBody.Add(string.Format("_{0}.CreatedInSchemaUId = {1};",
						controlPropertyName, GeneratorUtilities.GenerateValue(pageSchema.UId)));
					controlMethodBody.Add(string.Format("_{0}.ModifiedInSchemaUId = {1};",
						controlPropertyName, GeneratorUtilities.GenerateValue(pageSchema.UId)));
					controlMethodBody.Add(string.Format("_{0}.CreatedInPackageId = {1};",
						controlPropertyName, GeneratorUtilities.GenerateValue(control.CreatedInPackageId)));
				}
				bool needCheckModifiedUId = true;
				if (control.IsInherited) {
					// The parent copy is null when the control is absent from the parent schema;
					// then no property counts as changed below.
					parentControl = GetInheritanceParentPageControl(control.UId);
					var thisControlAsEntityDataSource = control as EntityDataSource;
					var parentControlAsEntityDataSource = parentControl as EntityDataSource;
					if (parentControlAsEntityDataSource != null && thisControlAsEntityDataSource != null) {
						Guid parentControlSchemaUId = parentControlAsEntityDataSource.SchemaUId;
						Guid currentControlSchemaUId = thisControlAsEntityDataSource.SchemaUId;
						if (!currentControlSchemaUId.Equals(parentControlSchemaUId)) {
							needCheckModifiedUId = true;
						}
					}
				}
				foreach (DesignModePropertyDescriptor descriptor in controlType.Descriptor.Properties) {
					bool propertyChanged = false;
					// Name and LocalizableString properties are never written here.
					if (descriptor.Name == "Name" || descriptor.PropertyInfo.PropertyType == typeof(LocalizableString)) {
						continue;
					}
					// Holds the control's current value, which is compared below.
					object defPropertyValue = control.GetPropertyValue(descriptor.Name);
					if (control.IsInherited) {
						// Only inherited differences set hasChanges, so only inherited controls
						// get the ModifiedInSchemaUId setter below.
						if (parentControl != null && !Object.Equals(defPropertyValue, parentControl.GetPropertyValue(descriptor.Name))) {
							hasChanges = propertyChanged = true;
						}
					} else if (!Object.Equals(defPropertyValue, descriptor.DefValue)) {
						propertyChanged = true;
					}
					if (propertyChanged) {
						controlMethodBody.Add(string.Format(setterLinePattern,
								controlPropertyName, descriptor.Name,
								PageSchemaGenerator.GenerateValue(descriptor, control.GetPropertyValue(descriptor.Name),
										pageSchema, control.Name, generator.UserConnection)));
					}
				}
				if (hasChanges) {
					controlMethodBody.Add(string.Format(setterLinePattern,
							controlPropertyName, "ModifiedInSchemaUId", GeneratorUtilities.GenerateValue(
									pageSchema.UId)));
				}

				string controlIDStrPattern = string.Empty;
				int controlIndex = 0;

				// Places an own control by wrapping a call to its Create method. Inside an inner
				// property the call is "Container.Prop.Add(...)". At the top level, or when the
				// container has the UId checked below, it is "Controls.AddAt(index, ...)".
				// Otherwise it is "ContainerID.InsertItem(index, ...)". For example, Orders third
				// at top level gives "Controls.AddAt(2, CreateOrders());".
				if (!control.IsInherited) {
					string method = string.Format("Create{0}()", control.Name);
					if (!string.IsNullOrEmpty(innerPropertyName)) {
						controlIDStrPattern = string.Format("{0}.{1}", controlContainer.Name, innerPropertyName)
								+ ".Add({0});";
					} else {
						if (controlContainer == null || controlContainer.UId.ToString().Equals(
								"b3fd54fa-11ab-490c-b85e-7a982cdfcf65")) {
							controlIndex = PageSchema.TopLevelControl.Controls.IndexOf(control);
							controlIDStrPattern = string.Format("Controls.AddAt({0}, ", controlIndex) + "{0});";
						} else {
							controlIndex = controlContainer.Controls.IndexOf(control);
							controlIDStrPattern = string.Format("{0}", controlContainer.ID)
								+ string.Format(".InsertItem({0}, ", controlIndex) + "{0});";
						}
					}
					generator.InitControlsMethod.MethodBody.Add(string.Format(controlIDStrPattern, method));
				}
				else {
					// An inherited control that is not an inner-property item is moved to its
					// current index with MoveItem. Inside a nested container the index comes from
					// RetrieveControlIndex.
					if (string.IsNullOrEmpty(innerPropertyName)) {
						// here we check if control need to be moved by index.
						if (controlContainer == null || controlContainer.UId.ToString().Equals(
								"b3fd54fa-11ab-490c-b85e-7a982cdfcf65")) {
							controlIndex = PageSchema.TopLevelControl.Controls.IndexOf(control);
							controlIDStrPattern = string.Format("{0}.MoveItem(", "TopLevelControl") +
							                      controlIndex + ", " + controlPropertyName + ");";
						}
						else {
							controlIndex = RetrieveControlIndex(control, controlContainer);
							controlIDStrPattern = string.Format("{0}.MoveItem(", controlContainer.ID) +
							                      controlIndex + ", " + controlPropertyName + ");";
						}
					}
					if (!string.IsNullOrEmpty(controlIDStrPattern)) {
						generator.InitControlsMethod.MethodBody.Add(controlIDStrPattern);
					}
				}

				// Inner property code is appended to the same body; own controls are addressed
				// through the underscore-prefixed field.
				AddControlInnerProperties(control, parentControl, controlType,
								string.Format("{0}{1}", control.IsInherited ? string.Empty : "_",
								controlPropertyName), generator, controlMethodBody);

				// An inherited control gets an Update method only when some line was generated. An
				// own control gets a Create method ending in a return of the field, plus an empty
				// Update method whose call is queued after the placement line.
				if (control.IsInherited) {
					if (controlMethodBody.Count > 0) {
						string methodName = string.Format("Update{0}", control.Name);
						generator.ProtectedMethods.Add(new CodeGenerator.MethodCollectionItem(methodName, true,
							string.Empty, string.Empty, needCheckModifiedUId,
							string.Empty, controlMethodBody));
					}
				} else {
					controlMethodBody.Add(string.Format("return _{0};", control.Name.ToLowerCamelCase()));
					generator.ProtectedMethods.Add(new CodeGenerator.MethodCollectionItem(
							string.Format("Create{0}", control.Name), control.GetType().FullName, string.Empty,
							false, string.Empty, controlMethodBody));
					string updateMethodName = string.Format("Update{0}", control.Name);
					generator.ProtectedMethods.Add(new CodeGenerator.MethodCollectionItem(
							updateMethodName, false, string.Empty, string.Empty, false, string.Empty,
							new Collection<string>()));
					generator.InitControlsMethod.MethodBody.Add(string.Format("{0}();", updateMethodName));
				}
			}
		}

		/// <summary>
		/// Runs GenerateInnerProperty in non-item mode for each inner property of the control type,
		/// with empty item paths, appending to the given method body.
		/// </summary>
		public override void AddControlInnerProperties(PageControl control, PageControl parentControl,
				PageSchemaControlType controlType, string controlPropertyName, PageSchemaGenerator generator,
				Collection<string> methodBody) {
			foreach (DesignModePropertyDescriptor innerPropertyDescriptor in controlType.Descriptor.InnerProperties) {
				IDesignItem innerProperty = GetInnerPropertyRef(innerPropertyDescriptor, control);
				GenerateInnerProperty(innerProperty, innerPropertyDescriptor, innerPropertyDescriptor.ClassDescriptor, 
						control, parentControl, controlPropertyName, generator, methodBody, string.Empty, string.Empty, 0, false);
			}
		}

		#endregion
		#endregion
	}
}
