/*
 * Base of the filter tree. Its KnownType list names the three subclasses, so a field typed
 * EntityFilter can carry any of them. Only subclasses can assign Kind in code.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	[Serializable]
	[KnownType(typeof(EntityPrimaryColumnFilter))]
	[KnownType(typeof(EntityFilterCollection))]
	[KnownType(typeof(EntityColumnValueFilter))]
	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public class EntityFilter
	{

		#region Properties
		[DataMember]
		public FilterKind Kind { get; protected set; }
		#endregion
	}
}
