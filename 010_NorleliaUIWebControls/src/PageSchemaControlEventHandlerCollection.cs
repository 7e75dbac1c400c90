/*
 * Holds the event handlers set on one page control; each handler pairs a design-mode event
 * argument descriptor with a value, and the collection keeps its owning control. Lookup matches
 * event name and handler name with ordinal comparison, and GetByName throws where FindByName
 * returns null. Copying makes new handler objects but keeps the same descriptor, value and owner
 * references.
 */
namespace Norlelia.UI.WebControls
{
	using System;
	using System.Collections.ObjectModel;
	using Norlelia.Core;
	using Norlelia.Common;

	#region Class: PageSchemaControlEventHandler

	public class PageSchemaControlEventHandler : ICloneable
	{
		#region Constructors: Public

		public PageSchemaControlEventHandler()
		{
		}

		/// <summary>
		/// Copies the Descriptor and Value references as they are.
		/// </summary>
		public PageSchemaControlEventHandler(PageSchemaControlEventHandler source)
		{
			Descriptor = source.Descriptor;
			Value = source.Value;
		}

		#endregion

		#region Properties: Public

		public DesignModeEventArgumentDescriptor Descriptor { get; set; }

		public object Value { get; set; }

		#endregion

		#region Methods: Public

		public object Clone()
		{
			return new PageSchemaControlEventHandler(this);
		}

		#endregion
	}

	#endregion

	#region Class: PageSchemaControlEventHandlerCollection

	public class PageSchemaControlEventHandlerCollection : Collection<PageSchemaControlEventHandler>, ICloneable
	{
		#region Constructors: Public

		public PageSchemaControlEventHandlerCollection(PageControl control)
		{
			_control = control;
		}

		/// <summary>
		/// The copy keeps the same owner control and gets a new handler object for each item.
		/// </summary>
		public PageSchemaControlEventHandlerCollection(PageSchemaControlEventHandlerCollection source)
		{
			_control = source.Control;
			foreach (var item in source) {
				Add(new PageSchemaControlEventHandler(item));
			}
		}

		#endregion

		#region Properties: Public

		private readonly PageControl _control;
		public PageControl Control {
			get {
				return _control;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Handlers whose descriptor has no Event are skipped; a handler with a null Descriptor
		/// throws NullReferenceException.
		/// </summary>
		public PageSchemaControlEventHandler FindByName(string eventName, string handlerName)
		{
			foreach (PageSchemaControlEventHandler item in this) {
				if (item.Descriptor.Event != null && string.CompareOrdinal(item.Descriptor.Event.Name, eventName) == 0
					&& string.CompareOrdinal(item.Descriptor.Name, handlerName) == 0) {
					return item;
				}
			}
			return null;
		}

		public PageSchemaControlEventHandler GetByName(string eventName, string handlerName)
		{
			var handler = FindByName(eventName, handlerName);
			if (handler != null) {
				return handler;
			}
			// The names are joined with no separator, so "Click" and "OnClick" give
			// "ClickOnClick".
			throw new ItemNotFoundException(new LocalizableString("Norlelia.UI.WebControls", "PageSchemaControlEventHandlerCollection.Exception.EventHandlerByNameNotFound"), eventName + handlerName);
		}

		public object Clone()
		{
			return new PageSchemaControlEventHandlerCollection(this);
		}

		#endregion
	}

	#endregion
}
