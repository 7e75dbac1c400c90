// Stand-in for the vendor's configuration activity log library (assembly ConfigurationActivityLog): one record of
// the configuration activity log.
namespace Sellezo.ConfigurationActivityLog.Abstractions.Models
{
	using System;

	/// <summary>
	/// One record of the configuration activity log.
	/// </summary>
	public class ConfigurationActivityLogModel
	{
		public Guid Id { get; set; }
		public Guid OperationId { get; set; }
		public DateTime OperationDate { get; set; }
		public string ElementName { get; set; }
		public Guid TypeId { get; set; }
		public string ApplicationCode { get; set; }
		public string Description { get; set; }
		public Guid StatusId { get; set; }
		public Guid? ParentId { get; set; }
	}
}
