/*
 * Makes a data service context send only the properties that changed on each entity. Entities the
 * context reads start with an empty set of changed names, and entities passed to AttachEntity add
 * each changed property name to their set. When the context writes an entity, every property not
 * in its set is removed from the outgoing payload. Writing an entity that was neither read nor
 * changed throws.
 */
namespace Norlelia.Core.ServiceModelClient
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data.Services.Client;
	using System.Linq;
	using System.Xml.Linq;
	using Norlelia.Common;

	public class DataServiceContextHelper
	{

		#region Fields: Private

		/// <summary>
		/// Maps each entity to the names of its properties changed since it was read; keys depend
		/// on the entity's own equality.
		/// </summary>
		private readonly Dictionary<object, HashSet<string>> _trackingEntities =
				new Dictionary<object, HashSet<string>>();
		private readonly XNamespace _propertiesNodeNamespace =
				"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

		#endregion

		#region Constructors: Public

		public DataServiceContextHelper(DataServiceContext context) {
			context.WritingEntity += ContextWritingEntity;
			context.ReadingEntity += ContextOnReadingEntity;
		}

		#endregion

		#region Methods: Private

		private void ContextWritingEntity(object sender, ReadingWritingEntityEventArgs e) {
			HashSet<string> properties;
			if (!_trackingEntities.TryGetValue(e.Entity, out properties)) {
				throw new InvalidOperationException(new LocalizableString(
						"Norlelia.Core.ServiceModelClient", "DataServiceContextHelper.Exception.AttemptToModifyUntrackingEntity"));
			}
			// For example, after a read and a change to Name alone, only the Name element stays
			// under the payload's properties node.
			e.Data.Descendants(_propertiesNodeNamespace + "properties")
				.Elements()
				.Where(element => !properties.Contains(element.Name.LocalName))
				.Remove();
		}

		private void ContextOnReadingEntity(object sender, ReadingWritingEntityEventArgs e) {
			// A read replaces any earlier set, so changes made before reloading are forgotten.
			_trackingEntities[e.Entity] = new HashSet<string>();
		}

		private void EntityOnPropertyChanged(object sender, PropertyChangedEventArgs e) {
			HashSet<string> hashset;
			if (_trackingEntities.TryGetValue(sender, out hashset)) {
				hashset.Add(e.PropertyName);
				return;
			}
			// An entity changed before the context ever read it still gets tracked here, so it can
			// be written.
			_trackingEntities[sender] = new HashSet<string>(new[] { e.PropertyName });
		}

		#endregion

		#region Methods: Public

		public void AttachEntity(INotifyPropertyChanged entity)
		{
			// Without this subscription changes are not recorded, and a written entity then sends
			// no properties.
			entity.PropertyChanged += EntityOnPropertyChanged;
		}
		
		public T AttachEntity<T>(T entity)
			where T : INotifyPropertyChanged
		{
			entity.PropertyChanged += EntityOnPropertyChanged;
			return entity;
		}

		#endregion

	}
}
