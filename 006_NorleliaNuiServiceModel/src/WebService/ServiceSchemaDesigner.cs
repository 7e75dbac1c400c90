/*
 * Specializes the generic schema designer for service schemas. SchemaManager supplies the service
 * schema manager, ApplyChanges copies contract values onto the ServiceSchema instance, and
 * SaveSchema persists it through ServiceSchemaManager after the base save. Service schemas report
 * no parent and run no validation actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlelia.Core;
using Norlelia.Core.Entities;
using Norlelia.Nui.ServiceModel.DataContract;
using Norlelia.Services;
using Norlelia.Services.Metadata;
using Norlelia.Common;

namespace Norlelia.Nui.ServiceModel.WebService
{
	/// <summary>
	/// Класс, реализующий методы создания схем сервиса
	/// </summary>
	public class ServiceSchemaDesigner : BaseSchemaDesigner<ServiceDataContract>
	{

		#region Constructors: Public
		public ServiceSchemaDesigner(UserConnection userConnection) : base(userConnection) { }
		#endregion

		#region Properties: Protected
		protected override ISchemaManager SchemaManager
		{
			get { return UserConnection.GetServiceSchemaManager(); }
		}
		#endregion

		#region Methods: Protected

		/// <summary>
		/// Base fields are applied first, then service-specific values are copied. AuthInfo,
		/// methods and namespaces are converted with explicit casts. The method and namespace lists
		/// are replaced wholesale only when the contract supplies Items. Null Items leaves the
		/// existing lists untouched, while an empty dictionary clears them.
		/// </summary>
		protected override void ApplyChanges(ServiceDataContract schema, ISchemaManagerItem managerItem)
		{
			base.ApplyChanges(schema, managerItem);
			var serviceSchema = (ServiceSchema)managerItem.Instance;
			serviceSchema.BaseUri = schema.BaseUri;
			serviceSchema.Type = schema.Type;
			serviceSchema.RetryCount = schema.RetryCount;
			serviceSchema.PackageUId = schema.PackageUId;
			serviceSchema.AuthInfo = (ServiceAuthInfo)schema.AuthInfo;
			if (schema.Methods?.Items != null) {
				serviceSchema.ServiceMethods.Clear();
				serviceSchema.ServiceMethods.AddRange(schema.Methods.Items.Values.Select(v => (ServiceMethod)v));
			}
			if (schema.Namespaces?.Items != null) {
				serviceSchema.ServiceNamespaces.Clear();
				serviceSchema.ServiceNamespaces.AddRange(schema.Namespaces.Items.Values.Select(v => (ServiceNamespace)v));
			}
		}

		/// <summary>
		/// The base save runs first, then the instance is saved through ServiceSchemaManager with
		/// the flags true and false.
		/// </summary>
		protected override void SaveSchema(ServiceDataContract schema, ISchemaManagerItem managerItem)
		{
			base.SaveSchema(schema, managerItem);
			((ServiceSchemaManager)SchemaManager).SaveSchema((ISchemaManagerItem<ServiceSchema>)managerItem, UserConnection, true, false);
		}

		protected override Guid GetParentUId(ServiceDataContract schema)
		{
			// Service schemas are designed without a parent, so Guid.Empty is always returned.
			return Guid.Empty;
		}

		protected override List<SchemaValidationAction> GetValidationActions()
		{
			// An empty list means no validation actions run for service schemas.
			return new List<SchemaValidationAction>();
		}
		#endregion

	}
}
