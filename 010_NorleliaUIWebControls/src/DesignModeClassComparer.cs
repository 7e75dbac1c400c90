/*
 * Decides whether two design-mode page control trees are equivalent by walking them recursively. A
 * plain PageControl is compared on a fixed set of identity fields, while any other control type is
 * compared on every property its type descriptor lists, plus its AJAX events through the private
 * helper. Children are then paired by UId and compared the same way. Localizable text and images
 * count as different only when both sides have a value for the current culture.
 */
namespace Norlelia.UI.WebControls
{
	using System;
	using System.Linq;
	using Norlelia.Core;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	public class DesignModeClassComparer
	{
		#region Methods: Private

		/// <summary>
		/// Reads each descriptor-named event from both objects, requires matching runtime type
		/// names, then compares every listed argument with Object.Equals; a null descriptor or
		/// event yields false.
		/// </summary>
		private static bool AreAjaxEventsEquals(DesignModeEventDescriptorCollection ajaxEventsDescriptor,
				object event1, object event2) {
			if (ajaxEventsDescriptor == null) {
				return false;
			}
			if (event1 == null || event2 == null) {
				return false;
			}
			if (event1.GetType().Name != event2.GetType().Name) {
				return false;
			}
			foreach (DesignModeEventDescriptor item in ajaxEventsDescriptor) {
				object item1 = ReflectionUtilities.GetPropertyValue(event1, item.Name);
				object item2 = ReflectionUtilities.GetPropertyValue(event2, item.Name);
				if (item1.GetType().Name != item2.GetType().Name) {
					return false;
				}
				foreach (var property in item.Arguments) {
					object t1 = ReflectionUtilities.GetPropertyValue(item1, property.Name);
					object t2 = ReflectionUtilities.GetPropertyValue(item2, property.Name);
					if (!Object.Equals(t1, t2)) {
						return false;
					}
				}
			}
			return true;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns false for a null input, for differing runtime type names or for a
		/// non-PageControl; true means the whole subtree matched.
		/// </summary>
		public static bool AreControlEquals(object control1, object control2) {
			if (control1 == null || control2 == null) {
				return false;
			}
			if (control1.GetType().Name != control2.GetType().Name) {
				return false;
			}
			if (!(control1 is PageControl)) {
				return false;
			}
			var pageServerControl1 = control1 as PageControl;
			var pageServerControl2 = control2 as PageControl;
			// This is an exact name match, so only the base type takes this branch; every derived
			// type goes through its descriptor below.
			if (control1.GetType().Name == "PageControl") {
				if ((control1 as PageControl).Name != (control2 as PageControl).Name) {
					return false;
				}
				var caption1HasValue = pageServerControl1.Caption.HasCultureValue(GeneralResourceStorage.CurrentCulture);
				var caption2HasValue = pageServerControl2.Caption.HasCultureValue(GeneralResourceStorage.CurrentCulture);
				// If either caption lacks a current-culture value, captions are ignored rather
				// than treated as different.
				if (caption1HasValue && caption2HasValue) {
					if (pageServerControl1.Caption != pageServerControl2.Caption) {
						return false;
					}
				}
				if (pageServerControl1.ID != pageServerControl2.ID) {
					return false;
				}
				if (pageServerControl1.UId != pageServerControl2.UId) {
					return false;
				}
				if (pageServerControl1.CreatedInSchemaUId != pageServerControl2.CreatedInSchemaUId) {
					return false;
				}
				if (pageServerControl1.ModifiedInSchemaUId != pageServerControl2.ModifiedInSchemaUId) {
					return false;
				}
				if (pageServerControl1.ParentSchema.UId != pageServerControl2.ParentSchema.UId) {
					return false;
				}
			} else {
				// The descriptor is found by the runtime type name in the parent schema's type
				// manager, so ParentSchema must be a PageSchema here.
				var schemaManager = (pageServerControl1.ParentSchema as PageSchema).PageSchemaControlTypeManager;
				var controlType = schemaManager.GetInstanceByName(control1.GetType().Name);
				var classDescriptor = controlType.Descriptor;
				foreach (var propertyDescriptor in classDescriptor.Properties) {
					var property1 = pageServerControl1.GetPropertyValue(propertyDescriptor.Name);
					var property2 = pageServerControl2.GetPropertyValue(propertyDescriptor.Name);
					var locProperty1 = property1 as LocalizableString;
					var locProperty2 = property2 as LocalizableString;
					// Two localizable strings are compared only when both have a current-culture
					// value; otherwise the property is skipped.
					if (locProperty1 != null && locProperty2 != null) {
						if (locProperty1.HasCultureValue(GeneralResourceStorage.CurrentCulture) &&
								locProperty2.HasCultureValue(GeneralResourceStorage.CurrentCulture)) {
							if (locProperty1 != locProperty2) {
								return false;
							}
						} else {
							continue;
						}
					} else {
						// For images, the sources must match first, and then only the fields that
						// belong to that source are compared.
						if (property1 is ControlImage) {
							var property1Img = property1 as ControlImage;
							var property2Img = property2 as ControlImage;
							if (property1Img.Source != property2Img.Source) {
								return false;
							}
							// A continue inside this switch moves to the next descriptor property,
							// so images never reach the Object.Equals check below.
							switch (property1Img.Source) {
								case ControlImageSource.None:
									// With no source, two images match whatever their other fields
									// hold.
									continue;
								case ControlImageSource.Image:
									var prop1HasValue = property1Img.Image.HasCultureValue(GeneralResourceStorage.CurrentCulture);
									var prop2HasValue = property2Img.Image.HasCultureValue(GeneralResourceStorage.CurrentCulture);
									if (prop1HasValue && prop2HasValue) {
										if (property1Img.Image != property2Img.Image) {
											return false;
										}
									}
									// ResourceName is compared even when the culture check above
									// skipped the image comparison.
									if (property1Img.ResourceName != property2Img.ResourceName) {
										return false;
									} else {
										continue;
									}
								case ControlImageSource.ImageListSchema: {
										if (property1Img.SchemaUId != property2Img.SchemaUId) {
											return false;
										}
										if (property1Img.ItemUId != property2Img.ItemUId) {
											return false;
										} else {
											continue;
										}
									}
								case ControlImageSource.ImageList: {
										if (property1Img.SchemaUId != property2Img.SchemaUId) {
											return false;
										}
										if (property1Img.ImageListUId != property2Img.ImageListUId) {
											return false;
										}
										if (property1Img.ImageUId != property2Img.ImageUId) {
											return false;
										} else {
											continue;
										}
									}
								case ControlImageSource.ResourceManager:
									if (property1Img.ResourceManagerName != property2Img.ResourceManagerName) {
										return false;
									}
									if (property1Img.ResourceItemName != property2Img.ResourceItemName) {
										return false;
									} else {
										continue;
									}
								case ControlImageSource.Url:
									if (property1Img.Url != property2Img.Url) {
										return false;
									} else {
										continue;
									}
								// A source value not listed here makes the controls unequal.
								default:
									return false;
							}
						}

						if (!Object.Equals(property1, property2)) {
							return false;
						}
					}
				}
				// AJAX events are checked only when the descriptor declares at least one event.
				if (classDescriptor.Events.Count != 0) {
					var ajaxEvents1 = pageServerControl1.GetPropertyValue("AjaxEvents");
					var ajaxEvents2 = pageServerControl2.GetPropertyValue("AjaxEvents");
					if (!AreAjaxEventsEquals(classDescriptor.Events, ajaxEvents1, ajaxEvents2)) {
						return false;
					}
				}
			}
			// Equal counts together with the UId lookup below make child order irrelevant. A UId
			// the second tree lacks gives a null lookup result, which the recursive call turns
			// into false.
			if (pageServerControl1.Controls.Count != pageServerControl2.Controls.Count) {
				return false;
			}
			foreach (PageControl item in pageServerControl1.Controls) {
				var control = pageServerControl2.FindPageControlByUId(item.UId);
				if (!AreControlEquals(item, control)) {
					return false;
				}
			}
			return true;
		}

		#endregion
	}
}
