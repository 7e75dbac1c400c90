/*
 * Common identity for schema and column items: a UId, name, caption and parent UId. Name is
 * virtual so a subclass can react when it is assigned.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public class DataItem
	{
		[DataMember]
		public Guid UId { get; set; }

		[DataMember]
		public virtual string Name { get; set; }

		[DataMember]
		public string Caption { get; set; }

		[DataMember]
		public Guid ParentItemUId { get; set; }
	}
}
