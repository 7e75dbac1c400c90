/*
 * Generates C# source text that rebuilds a page's control tree. For each control it writes a
 * factory or update method into the generator's method lists, plus a line in the init-controls
 * method that inserts or moves the control in its container. WriteControl drives the walk. It
 * writes only property values that differ from the descriptor default for new controls, or from
 * the parent schema's copy for inherited ones. It then passes nested design items to
 * AddControlInnerProperties, which recurses through AddInnerProperty and AddInnerPropertyItems.
 * Separate recursive passes write event subscriptions and accessor properties, and WriteControl
 * stores the schema it receives in PageSchema for the helpers to read.
 */
namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Reflection;
	using System.Web;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.CodeGeneration;
	using static Norlelia.Core.CodeGeneration.CodeGenerator;
	using Norlelia.UI.WebControls.Controls;

	#endregion

	/// <summary>
	/// Every method appends generated lines to collections passed in or owned by the
	/// PageSchemaGenerator, so the order of calls decides the order of lines in the output.
	/// </summary>
	public class GeneralControlGenerator : PageSchemaControlGenerator
	{

		#region Partial Methods

		/// <summary>
		/// Добавляет указанные дочерние элементы управления
		/// </summary>
		/// <param name="control">Задает макет страницы</param>
		/// <param name="parentControl">Родительский элемент управления</param>
		/// <param name="innerPropertyItems">Дочерние элементы управления</param>
		/// <param name="parentPropertyDescriptor">Дескриптор свойства родительского элемента управления</param>
		/// <param name="generator">Генератор схемы страницы</param>
		/// <param name="methodBody">Тело метода для добавления элементов управления</param> 
		private void AddInnerPropertyItems(PageControl control, PageControl parentControl, IEnumerable innerPropertyItems,
				DesignModePropertyDescriptor parentPropertyDescriptor, PageSchemaGenerator generator,
				Collection<string> methodBody) {
			// Position of each item in the enumerated collection, used as the InsertItem or
			// MoveItem index. It counts PageControl items and plain design items alike, so the
			// index matches the item's place in the whole collection.
			int i = 0;
			DesignModeClassDescriptor dmDescr;
			foreach (object item in innerPropertyItems) {
				// Controls held in an item collection are written as full controls;
				// writeInnerProperty true makes WriteControl emit them even though they are inner
				// property items of their container, and the control type is found by the item's
				// short type name.
				if (item is PageControl) {
					WriteControl(generator, (PageControl)item,
						this.PageSchema.PageSchemaControlTypeManager.GetInstanceByName(item.GetType().Name),
						parentPropertyDescriptor.Name, control, PageSchema, true, i);
				} else {
					// Plain items are written as collection entries (addItem true) with a path of
					// the parent property path plus the item's UId, which is later used to read
					// the parent schema's value of each item property.
					dmDescr = GetClassDescriptor(item.GetType());
					AddInnerProperty((IDesignItem)item, parentPropertyDescriptor,
						dmDescr, control, parentControl, generator, methodBody,
						parentPropertyDescriptor.Path + "." + ((IDesignItem)item).UId.ToString(), i, true);
				}
				i++;
			}
		}
		/// <summary>
		/// Filled on first use by the AppConnection getter and cached from then on.
		/// </summary>
		private Norlelia.Core.AppConnection _appConnection;

		/// <summary>
		/// Set by WriteControl before it generates anything; the helper methods read the schema
		/// UId, control type manager and parent schema from it.
		/// </summary>
		public override PageSchema PageSchema { get; set; }
		/// <summary>
		/// Writes code for one design item of a control. A new item in a collection gets an
		/// InsertItem call with an object initializer, an inherited item in a collection gets a
		/// MoveItem call, and a non-collection item reached as a property gets direct identity
		/// assignments. Then come changed property values, then ModifiedInSchemaUId if an inherited
		/// item changed, and last the item's own child items.
		/// </summary>
		private void AddInnerProperty(IDesignItem innerProperty, DesignModePropertyDescriptor innerPropertyDescriptor,
				DesignModeClassDescriptor classDescriptor, PageControl control, PageControl parentControl,
				PageSchemaGenerator generator, Collection<string> methodBody, string itemPropertyPath, int itemIndex,
				bool addItem) {
			// Same naming rule as WriteControl: a new control is reached through its field, "_"
			// plus the lower camel case name, and an inherited one through its name as is; for a
			// new control "Grid" this gives "_grid".
			string name = control.IsInherited ? control.Name : control.Name.ToLowerCamelCase();
			string publicPrefix = control.IsInherited ? string.Empty : "_";
			bool isModifiedInSchema = false;
			// Index of the initializer's closing "});" line; it stays -1 unless an initializer is
			// written, and only the branch that inserts into the initializer reads it.
			int initializerEndIndex = -1;
			// Non-null when the item itself enumerates child items; such items get no identity
			// assignments when reached as a property, and their children are written at the end.
			IEnumerable nestedCollections = innerProperty as IEnumerable;
			if (!innerProperty.IsInherited) {
				if (addItem) {
					// For a new control "Grid" and index 2 this starts "_grid.InsertItem(2, "
					// followed by "new <item type>(){", the identity lines and "});".
					methodBody.Add(publicPrefix + string.Format("{0}.InsertItem({1}, ", name, itemIndex));
					methodBody.Add(string.Format("\tnew {0}()", innerProperty.GetType().FullName) + "{");
					methodBody.Add(string.Format("\t\tUId = {0},", GeneratorUtilities.GenerateValue(innerProperty.UId)));
					// The ID is "c" followed by the UId in "N" format, the 32 hex digits without
					// hyphens.
					methodBody.Add(string.Format("\t\tID = {0},",
						GeneratorUtilities.GenerateValue("c" + innerProperty.UId.ToString("N"))));
					methodBody.Add(string.Format("\t\tName = \"{0}\",", innerProperty.Name));
					methodBody.Add(string.Format("\t\tCreatedInSchemaUId = {0},", GeneratorUtilities.GenerateValue(innerProperty.CreatedInSchemaUId)));
					methodBody.Add(string.Format("\t\tModifiedInSchemaUId = {0}", GeneratorUtilities.GenerateValue(innerProperty.ModifiedInSchemaUId)));
					methodBody.Add("\t});");
					// Remembers where the initializer ends so that changed properties found below
					// can be inserted inside it.
					initializerEndIndex = methodBody.Count - 1;
				} else
					if (nestedCollections == null) {
						// The object already exists on the control, so its identity is assigned
						// through the descriptor path, e.g. "_grid.Settings.UId = ..."; the ID
						// line computes "c" plus the UId at run time rather than as a literal.
						methodBody.Add(publicPrefix + "{0}.{1}.UId = new Guid(\"{2}\");".FormatWith(name, innerPropertyDescriptor.Path, innerProperty.UId.ToString()));
						methodBody.Add((publicPrefix + "{0}.{1}.ID = \"c\" + " + publicPrefix + "{2}.{3}.UId.ToString(\"N\");").FormatWith(name, innerPropertyDescriptor.Path, name, innerPropertyDescriptor.Path));
						// A Name line is written only when the item has a non-empty name.
						if (!string.IsNullOrEmpty(innerProperty.Name)) {
							methodBody.Add(publicPrefix + "{0}.{1}.Name = \"{2}\";".FormatWith(name, innerPropertyDescriptor.Path, innerProperty.Name));
						}
						methodBody.Add(publicPrefix + "{0}.{1}.CreatedInSchemaUId = {2};".FormatWith(name, innerPropertyDescriptor.Path, GeneratorUtilities.GenerateValue(innerProperty.CreatedInSchemaUId)));
						methodBody.Add(publicPrefix + "{0}.{1}.ModifiedInSchemaUId = {2};".FormatWith(name, innerPropertyDescriptor.Path, GeneratorUtilities.GenerateValue(innerProperty.ModifiedInSchemaUId)));
					}
			} else {
				if (addItem) {
					// An inherited item already exists from the parent schema, so only its
					// position is set, by moving the item found by UId to itemIndex. An inherited
					// item that is not in a collection writes nothing here.
					methodBody.Add(publicPrefix + string.Format("{0}.MoveItem({1}, ", name, itemIndex) +
						string.Format("FindDesignItemByUId({0}));", GeneratorUtilities.GenerateValue(innerProperty.UId)));
				}
			}
			// Name was written with the identity lines, and localizable strings and images get no
			// code from this loop.
			foreach (DesignModePropertyDescriptor property in classDescriptor.Properties) {
				if (property.Name == "Name") {
					continue;
				}
				Type propertyType = property.PropertyInfo.PropertyType;
				if ((propertyType == typeof (LocalizableString)) ||
					(propertyType == typeof (LocalizableImage))) {
					continue;
				}
				// Current value of this property on the item, or null when it is not an
				// IDesignItem.
				var propertyRef = GetInnerPropertyRef(property, innerProperty);
				bool getModifiedInSchemaUIdPropertyValue = false;
				// A nested object recurses with addItem false, an empty item path and index 0, so
				// its own values are written through their descriptor paths.
				if (property.InnerProperty) {
					AddInnerProperty(propertyRef, property, property.ClassDescriptor,
						control, parentControl, generator, methodBody, string.Empty, 0, false);
				} else {
					if (innerProperty.IsInherited) {
						//item property path
						string propertyPath = addItem ? itemPropertyPath + "." + property.Name : property.Path;
						// An inherited item is compared with the value the parent schema's control
						// holds at the same path, e.g. "<collection path>.<uid>.Width" for a
						// collection item. Any difference marks both this property and the whole
						// item as modified.
						var parentPropertyValue = parentControl.GetPropertyValueByPath(propertyPath);
						var propertyValue = innerProperty.GetPropertyValue(property.Name);
						if (!Equals(parentPropertyValue, propertyValue)) {
							isModifiedInSchema = getModifiedInSchemaUIdPropertyValue = true;
						}
					} else
						getModifiedInSchemaUIdPropertyValue = !Equals(innerProperty.GetPropertyValue(property.Name), property.DefValue);
					if (getModifiedInSchemaUIdPropertyValue) {
						if (addItem) {
							if (innerProperty.IsInherited) {
								// An inherited collection item is changed by index on the
								// collection property, e.g. "_grid.Columns[2].Width = <value>;".
								methodBody.Add(publicPrefix + string.Format("{0}.{1}[{2}].{3} = {4};", name, innerPropertyDescriptor.Path,
									itemIndex, property.Name, PageSchemaGenerator.GenerateValue(property,
									innerProperty.GetPropertyValue(property.Name), this.PageSchema,
									control.Name, generator.UserConnection)));
							} else {
								// Inserts before the last two lines of the item initializer added
								// above, the ModifiedInSchemaUId line and the closing "});", so
								// the property lands inside the object initializer. The position
								// of the closing line is tracked, so lines appended after the
								// initializer do not shift it.
								methodBody.Insert(initializerEndIndex - 1, "\t\t" + string.Format("{0} = {1},", property.Name, PageSchemaGenerator.GenerateValue(property,
									innerProperty.GetPropertyValue(property.Name), this.PageSchema,
									control.Name, generator.UserConnection)));
								// Example: if methodBody had n lines before the item, the
								// initializer fills indexes n to n+7 with "});" at n+7. A property
								// is inserted at n+6, just above the ModifiedInSchemaUId line,
								// which has no trailing comma and so stays last. The closing line
								// moves to n+8, and the next insert goes to n+7.
								initializerEndIndex++;
							}
						} else {
							// An item reached as a property is assigned through the property's
							// full descriptor path.
							methodBody.Add(publicPrefix + string.Format("{0}.{1} = {2};", name, property.Path,
								PageSchemaGenerator.GenerateValue(property,
								innerProperty.GetPropertyValue(property.Name), this.PageSchema,
								control.Name, generator.UserConnection)));
						}
					}
				}
			}
			// Only an inherited item with at least one changed property is stamped with the
			// current schema's UId.
			if (isModifiedInSchema) {
				if (addItem) {
					methodBody.Add(publicPrefix + string.Format("{0}.{1}[{2}].ModifiedInSchemaUId = {3};", name, innerPropertyDescriptor.Path,
						itemIndex, GeneratorUtilities.GenerateValue(this.PageSchema.UId)));
				} else {
					methodBody.Add(publicPrefix + string.Format("{0}.{1}.ModifiedInSchemaUId = {2};", name, innerPropertyDescriptor.Path,
						GeneratorUtilities.GenerateValue(this.PageSchema.UId)));
				}
			}
			// Child items are written after the item's own properties and reuse
			// innerPropertyDescriptor, so their paths and InsertItem calls build on it.
			if (nestedCollections != null) {
				AddInnerPropertyItems(control, parentControl, nestedCollections,
					innerPropertyDescriptor, generator, methodBody);
			}
		}

		/// <summary>
		/// Reads the descriptor's property by reflection and returns it as a design item, or null
		/// if it is not one.
		/// </summary>
		private IDesignItem GetInnerPropertyRef(DesignModePropertyDescriptor descriptor, IDesignItem parent) {
			return descriptor.PropertyInfo.GetValue(parent, null) as IDesignItem;
		}

		/// <summary>
		/// Возвращает индекс порядка указанного дочернего элемента управления в родительском элементе управления.
		/// </summary>
		/// <param name="control">Элемент управления.</param>
		/// <param name="controlContainer">Родительский элемент управления.</param>
		/// <returns>Возвращает индекс порядка указанного дочернего элемента управления в родительском элементе управления.</returns>
		private int RetrieveControlIndex(PageControl control, PageControl controlContainer) {
			// For IContent containers, earlier entries of Controls that are also inner property
			// items are subtracted from the index. Example: Controls = [A, B, C] with B an inner
			// property item gives C index 2 - 1 = 1.
			int controlIndex = controlContainer.Controls.IndexOf(control);
			if (controlContainer is IContent) {
				var innerItemCounter = 0;
				foreach (IDesignItem containerControl in controlContainer.Controls) {
					// Counting stops at the first entry with the same ID as the control; if none
					// matches, every entry is examined.
					if (containerControl.ID.Equals(control.ID)) {
						break;
					}
					var innerItemControl = controlContainer.FindInnerPropertyItem(containerControl.ID);
					if (innerItemControl != null) {
						innerItemCounter++;
					}
				}
				controlIndex -= innerItemCounter;
			}
			return controlIndex;
		}

		/// <summary>
		/// Возвращает макет родительской страницы.
		/// </summary>
		/// <param name="uid">Идентификатор макета страницы.</param>
		/// <returns>Возвращает макет родительской страницы.</returns>
		protected PageControl GetInheritanceParentPageControl(Guid uid) {
			// Returns null when the schema has no parent or the parent has no control with this
			// UId.
			var parentPageSchema = this.PageSchema.ParentSchema;
			if (parentPageSchema != null) {
				PageControl parentPageControl = parentPageSchema.FindPageControlByUId(uid);
				if (parentPageControl != null) {
					return parentPageControl;
				}
			}
			return null;
		}

		/// <summary>
		/// Добавляет указанные обработчики событий в макет страницы.
		/// </summary>
		/// <param name="control">Задает макет страницы.</param>
		/// <param name="controlType">Тип макета страницы.</param>
		/// <param name="publicMethods">Список публичных методов.</param>
		/// <param name="protectedSubscribeMethods">Список защищенных методов.</param>
		/// <param name="protectedUnsubscribeMethods">Список отключенных защищенных методов.</param>
		public override void GeneratePageControlEventHandlers(PageControl control, PageSchemaControlType controlType,
				Collection<MethodCollectionItem> publicMethods, Collection<string> protectedSubscribeMethods,
				Collection<string> protectedUnsubscribeMethods) {
			// For each event the descriptor declares that also appears in the control's
			// AjaxEvents, this writes a public handler method and matching subscribe and
			// unsubscribe lines, then recurses into child controls.
			PropertyInfo ajaxEventsProp = controlType.WebControlType.GetProperty("AjaxEvents");
			if (ajaxEventsProp != null) {
				var ajaxEvents = ajaxEventsProp.GetValue(control, null) as ComponentAjaxEvents;
				foreach (var eventInfo in controlType.Descriptor.Events) {
					foreach (AjaxEventTriplet item in ajaxEvents.AjaxEvents) {
						if (eventInfo.Name.Equals(item.Name)) {
							string methodName = control.Name + item.Name;
							var handlerIsOverrode = false;
							// For an inherited control, finds whether the parent schema's copy of
							// the control already handled this event; if it did, the handler is
							// not written again.
							if (control.IsInherited) {
								var pageControlIsInherited = control.ParentSchema as PageSchema;
								var pageControlParentSchema = pageControlIsInherited.ParentSchema;
								if (pageControlParentSchema != null) {
									var pageControl = pageControlParentSchema.FindPageControlByUId(control.UId);
									if (pageControl != null) {
										var pageControlAjaxEvents = pageControl.GetPropertyValue("AjaxEvents") as ComponentAjaxEvents;
										var ajaxEvent = pageControlAjaxEvents.GetPropertyValue(item.Name) as ComponentAjaxEvent;
										handlerIsOverrode = ajaxEvent.IsProcessEventHandler;
									}
								}
							}
							// Example: control "Save" with event "Click" gives public method
							// SaveClick(object sender, EventArgs e) with body object result =
							// ThrowEvent("SaveClick"); and the subscription
							// "Save.AjaxEvents.Click.Event += SaveClick;".
							if (item.AjaxEvent.IsProcessEventHandler && !handlerIsOverrode) {
								var methodItem = new MethodCollectionItem(methodName, "object sender, EventArgs e",
									false, string.Empty, new Collection<string> {
									"object result = ThrowEvent(\"" + methodName + "\");",
								});

								publicMethods.Add(methodItem);

								// On an EntityDataSource, four events are wired to the control's
								// own events rather than to AjaxEvents. BeforeSave goes to
								// BeforeSaveRow, Saved goes to SaveRow, and Loaded and BeforeLoad
								// keep their names. continue skips the generic subscription below.
								if (string.Equals(controlType.WebControlType.FullName, typeof(EntityDataSource).FullName)) {
									if (string.Equals(item.Name, "Loaded") || string.Equals(item.Name, "Saved") || string.Equals(item.Name, "BeforeLoad")
										|| string.Equals(item.Name, "BeforeSave")) {
										if (string.Equals(item.Name, "BeforeSave")) {
											protectedSubscribeMethods.Add(control.Name + ".BeforeSaveRow += " + control.Name + "BeforeSave;");
											protectedUnsubscribeMethods.Add(control.Name + ".BeforeSaveRow -= " + control.Name + "BeforeSave;");
											continue;
										} else if (string.Equals(item.Name, "Saved")) {
											protectedSubscribeMethods.Add(control.Name + ".SaveRow += " + control.Name + "Saved;");
											protectedUnsubscribeMethods.Add(control.Name + ".SaveRow -= " + control.Name + "Saved;");
											continue;
										} else {
											protectedSubscribeMethods.Add(control.Name + "." + item.Name + " += " + methodItem.MethodName + ";");
											protectedUnsubscribeMethods.Add(control.Name + "." + item.Name + " -= " + methodItem.MethodName + ";");
											continue;
										}
									}
								}
								protectedSubscribeMethods.Add(control.Name + ".AjaxEvents." + item.Name + ".Event" + " += " + methodItem.MethodName + ";");
								protectedUnsubscribeMethods.Add(control.Name + ".AjaxEvents." + item.Name + ".Event" + " -= " + methodItem.MethodName + ";");
							} else {
								// The parent schema handled the event but this schema turns it
								// off. A guarded unsubscribe is written into the subscribe list,
								// removing the inherited handler when one is attached.
								if (handlerIsOverrode == true && item.AjaxEvent.IsProcessEventHandler == false) {
									protectedSubscribeMethods.Add("if (" + control.Name + ".AjaxEvents." + item.Name + ".HasHandler) {");
									protectedSubscribeMethods.Add("\t" + control.Name + ".AjaxEvents." + item.Name + ".Event" + " -= " + methodName + ";");
									protectedSubscribeMethods.Add("}");
								}
							}
						}
					}
				}
			}
			// Recurses into every child control, finding each one's type by its short type name.
			if (control.HasControls()) {
				foreach (PageControl childControl in control.Controls) {
					GeneratePageControlEventHandlers(childControl,
						this.PageSchema.PageSchemaControlTypeManager.GetInstanceByName(childControl.GetType().Name),
						publicMethods, protectedSubscribeMethods, protectedUnsubscribeMethods);
				}
			}
		}

		/// <summary>
		/// Формирует указанные макеты страниц как ссылки.
		/// </summary>
		/// <param name="control">Задает макет страницы.</param>
		/// <param name="controlType">Тип макета страницы.</param>
		/// <param name="properties">Список внешних свойств макета станицы.</param>
		/// <param name="pageSchemaName">Файл источника.</param>
		/// <param name="generateAsPageSchemaProperty">Определяет необходимость параметриизации (поддержка кэширования макета страницы).</param>
		public override void GeneratePageControlsAsProperties(PageControl control, PageSchemaControlType controlType,
				Collection<PropertyCollectionItem> properties, string pageSchemaName, bool generateAsPageSchemaProperty) {
			// Adds one property per non-inherited control. It returns either the generated backing
			// field (generateAsPageSchemaProperty) or a lookup by control ID through
			// PageContainer.FindPageControl. Inherited controls get no property, but their
			// children are still visited.
			string pageControlTypeName = control.GetType().FullName;
			var backgroundValue = generateAsPageSchemaProperty ? new FieldToken("_" + control.Name.ToLowerCamelCase(), pageControlTypeName) : null;
			string methodValue;
			if (generateAsPageSchemaProperty) {
				Collection<string> backgroundMethodValue = new Collection<string> { "return _" + control.Name.ToLowerCamelCase() + ";" };
				// Concatenating the one-line collection gives the line itself, "return
				// _<lowerCamelName>;".
				methodValue = string.Concat(backgroundMethodValue);
			} else {
				// For example return (<control type>)PageContainer.FindPageControl("<ID>", true);
				methodValue = @"return ({0})PageContainer.FindPageControl(""{1}"", true);".FormatWith(pageControlTypeName, control.ID);
			}
			if (!control.IsInherited) {
				properties.Add(new PropertyCollectionItem(control.Name, pageControlTypeName,
					new Collection<string> { methodValue }, backgroundValue));
			}
			// Recurses into children of containers and of types that declare inner properties.
			if (control.IsContainer || (controlType.Descriptor.InnerProperties.Count > 0)) {
				foreach (PageControl childControl in control.Controls) {
					GeneratePageControlsAsProperties(childControl,
							this.PageSchema.PageSchemaControlTypeManager.GetInstanceByName(childControl.GetType().Name), properties,
							pageSchemaName, generateAsPageSchemaProperty);
				}
			}
		}

		/// <summary>
		/// Добавляет указанный элемент управления на макет страницы.
		/// </summary>
		/// <param name="generator">Генератор схемы страницы.</param>
		/// <param name="control">Добавляемый элемент управления.</param>
		/// <param name="controlType">Добавляемый тип элемента управления.</param>
		/// <param name="innerPropertyName">Имя свойства, который принадлежит родительскому элементу управления.</param>
		/// <param name="controlContainer">Целевой контейнер, куда будет добавлен элемент управления.</param>
		/// <param name="pageSchema">Схема страницы.</param>
		/// <param name="writeInnerProperty">Записывать дочерний элемент управления.</param>
		/// <param name="innerPropertyItemIndex">Индекс (позиция) элемента в свойстве.</param>
		public override void WriteControl(PageSchemaGenerator generator, PageControl control, PageSchemaControlType controlType,
				string innerPropertyName, PageControl controlContainer, PageSchema pageSchema,
				bool writeInnerProperty, int innerPropertyItemIndex = -1) {
			// parent is non-null when the control is held as an item in one of the container's
			// inner properties. Such controls are written only when reached through
			// AddInnerPropertyItems with writeInnerProperty true, not by the container walk.
			IDesignItem parent = controlContainer == null ? null : controlContainer.FindInnerPropertyItem(control.ID);
			PageSchemaControlGenerator controlTypeGenerator = controlType.PageSchemaControlGenerator;
			// A type-specific generator of another class takes over the whole control and gets an
			// empty inner property name and index -1.
			if (controlTypeGenerator != null && controlTypeGenerator.GetType() != this.GetType()) {
				controlTypeGenerator.WriteControl(generator, control, controlType, string.Empty, controlContainer,
					pageSchema, false, -1);
				return;
			}
			if (parent == null || writeInnerProperty) {
				// Stored before any helper runs, because the helpers and
				// GetInheritanceParentPageControl read PageSchema.
				this.PageSchema = pageSchema;
				var controlMethodBody = new Collection<string>();
				bool addModifiedInSchemaUId = false;
				PageControl parentControl = null;
				string name = control.IsInherited ? control.Name : control.Name.ToLowerCamelCase();
				// New controls are set through their "_" field and inherited ones through their
				// name.
				string setPropertyValueTemplate = control.IsInherited ? "{0}.{1} = {2};" : "_{0}.{1} = {2};";
				if (!control.IsInherited) {
					// A new control's factory body starts by creating it and setting its identity;
					// both CreatedInSchemaUId and ModifiedInSchemaUId are set to the current
					// schema's UId.
					controlMethodBody.Add(string.Format("_{0} = new {1}();", name, control.GetType().FullName));
					controlMethodBody.Add(string.Format("_{0}.UId = {1};", name, GeneratorUtilities.GenerateValue(control.UId)));
					controlMethodBody.Add(string.Format("_{0}.Name = \"{1}\";", name, control.Name));
					controlMethodBody.Add(string.Format("_{0}.CreatedInSchemaUId = {1};", name, GeneratorUtilities.GenerateValue(pageSchema.UId)));
					controlMethodBody.Add(string.Format("_{0}.ModifiedInSchemaUId = {1};", name, GeneratorUtilities.GenerateValue(pageSchema.UId)));
					controlMethodBody.Add(string.Format("_{0}.CreatedInPackageId = {1};", name, GeneratorUtilities.GenerateValue(control.CreatedInPackageId)));
				}
				PropertyInfo ajaxEventsProp = controlType.WebControlType.GetProperty("AjaxEvents");
				if (ajaxEventsProp != null) {
					var ajaxEvents = ajaxEventsProp.GetValue(control, null) as ComponentAjaxEvents;
					foreach (var eventInfo in controlType.Descriptor.Events) {
						foreach (AjaxEventTriplet item in ajaxEvents.AjaxEvents) {
							if (eventInfo.Name.Equals(item.Name)) {
								// Only flags that are true are written.
								if (item.AjaxEvent.IsProcessEventHandler) {
									controlMethodBody.Add((control.IsInherited ? string.Empty : "_") + name
										+ ".AjaxEvents." + item.Name + ".IsProcessEventHandler = true;");
								}
								if (item.AjaxEvent.ShowLoadMask) {
									controlMethodBody.Add((control.IsInherited ? string.Empty : "_") + name
										+ ".AjaxEvents." + item.Name + ".ShowLoadMask = true;");
								}
							}
						}
					}
				}
				foreach (DesignModePropertyDescriptor property in controlType.Descriptor.Properties) {
					bool getModifiedInSchemaUIdPropertyValue = false;
					if (property.Name == "Name" || property.PropertyInfo.PropertyType == typeof(LocalizableString)
						|| property.PropertyInfo.PropertyType == typeof(LocalizableImage)) {
						continue;
					}
					object propertyValue = control.GetPropertyValue(property.Name);
					if (control.IsInherited) {
						// An inherited control is compared with the parent schema's copy. If no
						// copy is found, no line is written for the property. parentControl is
						// passed on for inner property comparisons.
						parentControl = GetInheritanceParentPageControl(control.UId);
						if (parentControl != null) {
							if (!Equals(propertyValue, parentControl.GetPropertyValue(property.Name))) {
								addModifiedInSchemaUId = getModifiedInSchemaUIdPropertyValue = true;
							}
						}
					} else {
						// A new control writes only values that differ from the descriptor
						// default.
						getModifiedInSchemaUIdPropertyValue = !Equals(propertyValue, property.DefValue);
					}
					if (getModifiedInSchemaUIdPropertyValue) {
						controlMethodBody.Add(string.Format(setPropertyValueTemplate, name, property.Name,
							PageSchemaGenerator.GenerateValue(property, propertyValue,
							pageSchema, control.Name, generator.UserConnection)));
					}
				}
				if (addModifiedInSchemaUId) {
					controlMethodBody.Add(string.Format(setPropertyValueTemplate, name, "ModifiedInSchemaUId",
						GeneratorUtilities.GenerateValue(pageSchema.UId)));
				}
				string parentInsertMethod = string.Empty;
				int insertOrMoveControlIndex = 0;
				if (!control.IsInherited) {
					// The init-controls method gets a line that calls the generated Create<Name>()
					// factory.
					string createControlFormat = string.Format("Create{0}()", control.Name);
					if (!string.IsNullOrEmpty(innerPropertyName)) {
						// An inner property item is inserted at its item index, e.g.
						// "Grid.InsertItem(0, CreateEdit());"; this branch uses the container's
						// Name, while the others use its ID.
						parentInsertMethod = string.Format("{0}", controlContainer.Name) + string.Format(".InsertItem({0}, ", innerPropertyItemIndex) + "{0});";
					} else {
						// A null container or a container with this fixed UId is treated as top
						// level. The index comes from TopLevelControl.Controls, e.g. index 3 gives
						// "Controls.AddAt(3, CreateEdit());".
						if ((controlContainer == null) || (controlContainer.UId.ToString().Equals("b3fd54fa-11ab-490c-b85e-7a982cdfcf65"))) {
							insertOrMoveControlIndex = this.PageSchema.TopLevelControl.Controls.IndexOf(control);
							parentInsertMethod = string.Format("Controls.AddAt({0}, ", insertOrMoveControlIndex) + "{0});";
						} else {
							insertOrMoveControlIndex = RetrieveControlIndex(control, controlContainer);
							parentInsertMethod = string.Format("{0}", controlContainer.ID) + string.Format(".InsertItem({0}, ", insertOrMoveControlIndex) + "{0});";
						}
					}
					generator.InitControlsMethod.MethodBody.Add(string.Format(parentInsertMethod, createControlFormat));
				} else {
					// An inherited control already exists, so it is only moved, e.g.
					// "TopLevelControl.MoveItem(0, Edit);".
					if (!string.IsNullOrEmpty(innerPropertyName)) {
						parentInsertMethod = string.Format("{0}.MoveItem(", controlContainer.ID) + innerPropertyItemIndex + ", " + name + ");";
					} else {
						if ((controlContainer == null) || (controlContainer.UId.ToString().Equals("b3fd54fa-11ab-490c-b85e-7a982cdfcf65"))) {
							insertOrMoveControlIndex = this.PageSchema.TopLevelControl.Controls.IndexOf(control);
							parentInsertMethod = string.Format("{0}.MoveItem(", "TopLevelControl") + insertOrMoveControlIndex.ToString() + ", " + name + ");";
						} else {
							insertOrMoveControlIndex = RetrieveControlIndex(control, controlContainer);
							parentInsertMethod = string.Format("{0}.MoveItem(", controlContainer.ID) + insertOrMoveControlIndex.ToString() + ", " + name + ");";
						}
					}
					if (!string.IsNullOrEmpty(parentInsertMethod)) {
						generator.InitControlsMethod.MethodBody.Add(parentInsertMethod);
					}
				}
				// Children are written after the parent's insert line has been appended, so in the
				// init-controls method the parent is placed before its children.
				if (control.IsContainer) {
					foreach (PageControl childControl in control.Controls) {
						WriteControl(generator, childControl, pageSchema.PageSchemaControlTypeManager.GetInstanceByName(childControl.GetType().Name),
							string.Empty, control, pageSchema, false);
					}
				}
				// Inner property code goes into the same method body, before the return line added
				// below.
				AddControlInnerProperties(control, parentControl, controlType, (control.IsInherited ? string.Empty : "_") + name,
					generator, controlMethodBody);
				// An inherited control gets an Update<Name> method only when it has lines to run.
				// Its call is inserted at index 1 of the init method, so calls written later come
				// before earlier ones.
				if (control.IsInherited) {
					if (controlMethodBody.Count > 0) {
						string methodName = string.Format("Update{0}", control.Name);
						generator.PrivateMethods.Add(new MethodCollectionItem(methodName, methodBody: controlMethodBody));
						generator.InitControlsMethod.MethodBody.Insert(1, string.Format("{0}();", methodName));
					}
				} else {
					//Для не наследуемых элементов добавляем создание объекта страницы.
					controlMethodBody.Add(string.Format("return _{0};", control.Name.ToLowerCamelCase()));
					// The factory returns the control's concrete type and is called from the
					// insert line written above.
					generator.ProtectedMethods.Add(new MethodCollectionItem(string.Format("Create{0}", control.Name),
						control.GetType().FullName, methodBody: controlMethodBody));
				}
			}
		}

		/// <summary>
		/// Добавляет указанные внутренние свойства в макет страницы.
		/// </summary>
		/// <param name="control">Задает макет страницы.</param>
		/// <param name="parentControl">Родительский макет страницы.</param>
		/// <param name="controlType">Тип макета страницы.</param>
		/// <param name="controlPropertyName">Имя свойства элемента управления.</param>
		/// <param name="generator">Генератор схемы страницы.</param>
		/// <param name="methodBody">Тело метода для добавления элементов управления.</param>
		public override void AddControlInnerProperties(PageControl control, PageControl parentControl, PageSchemaControlType controlType,
				string controlPropertyName, PageSchemaGenerator generator, Collection<string> methodBody) {
			// Each inner property declared by the control type is written with addItem false and
			// its own descriptor path.
			foreach (DesignModePropertyDescriptor innerPropertyDescriptor in controlType.Descriptor.InnerProperties) {
				var innerProperty = GetInnerPropertyRef(innerPropertyDescriptor, control);
				AddInnerProperty(innerProperty, innerPropertyDescriptor, innerPropertyDescriptor.ClassDescriptor,
					control, parentControl, generator, methodBody, string.Empty, 0, false);
			}
		}

		/// <summary>
		/// Resolves the design-mode class descriptor through the connection from AppConnection.
		/// </summary>
		public DesignModeClassDescriptor GetClassDescriptor(Type type) {
			return AppConnection.DesignModeClassResolver.ResolveClass(type);
		}

		/// <summary>
		/// Resolved on first access: from the PageSchema workspace when PageSchema is set,
		/// otherwise from the "AppConnection" entry of the current HTTP application state. The
		/// result is cached, so a later change of PageSchema does not change it.
		/// </summary>
		public Norlelia.Core.AppConnection AppConnection {
			get {
				if (_appConnection == null) {
					_appConnection = (this.PageSchema == null) ?
						HttpContext.Current.Application["AppConnection"] as Norlelia.Core.AppConnection :
						this.PageSchema.SchemaManagerProvider.Workspace.AppConnection;
				}
				return _appConnection;
			}
		}

		#endregion
	}
}	
