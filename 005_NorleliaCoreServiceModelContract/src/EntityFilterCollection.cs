/*
 * Composite filter that groups child filters under one LogicalOperation. Because it is itself an
 * EntityFilter, collections can nest to build filter trees, and it can be enumerated directly over
 * its children.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[Serializable]
	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public class EntityFilterCollection : EntityFilter, IEnumerable<EntityFilter>
	{
		#region Fields: Private

		/// <summary>
		/// Created lazily by Items, so a deserialized instance without the member still yields an
		/// empty list instead of null.
		/// </summary>
		private List<EntityFilter> _items;
		#endregion

		#region Constructors: Public

		public EntityFilterCollection() {
			Kind = FilterKind.Collection;
		}
		#endregion

		#region Properties: Public

		[DataMember]
		public LogicalOperation LogicalOperation { get; set; }

		[DataMember]
		public List<EntityFilter> Items {
			get {
				return _items ?? (_items = new List<EntityFilter>());
			}
			set {
				_items = value;
			}
		}
		#endregion
		#region Methods: Public

		/// <summary>
		/// An empty collection returns an empty string. Otherwise each child's text is followed by
		/// the operator: for children A and B with operation Op the result is ( A Op B Op).
		/// </summary>
		public override string ToString() {
			if (Items.Count == 0) {
				return string.Empty;
			}
			string result = "(";
			foreach (EntityFilter item in Items) {
				result += " " + item.ToString() + " " + LogicalOperation;
			}
			return result + ")";
		}

		public void Add(EntityFilter filter) {
			Items.Add(filter);
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() {
			return Items.GetEnumerator();
		}

		#endregion

		#region IEnumerable<EntityFilter> Members

		/// <summary>
		/// Enumerates through Items, so foreach over an instance that was never filled sees an
		/// empty list.
		/// </summary>
		public IEnumerator<EntityFilter> GetEnumerator() {
			return Items.GetEnumerator();
		}

		#endregion
	}
}
