/*
 * Abstract base for business rule actions that adds an Enabled flag and a localizable Description
 * to the shared executable base, and carries both through copying, metadata reading and metadata
 * writing. The reader hands each named value to ApplyMetaDataValue, which passes it to the base
 * first and then keeps the two names it owns. WriteMetaData writes the base values first, then
 * these two with true and an empty string as their defaults.
 */
namespace Norlelia.Core.BusinessRules.Meta.Concrete.Actions
{
	using Norlelia.Common;
	using Norlelia.Core.BusinessRules.Meta.Abstract.Actions;

	internal  abstract class BaseBusinessRuleAction : BaseBusinessRuleExecutable, IBusinessRuleAction
	{
		#region Constants: Private

		private const string EnabledPropertyName = "Enabled";
		private const string DescriptionPropertyName = "Description";

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// A new action is enabled and has an empty description, the same values WriteMetaData
		/// passes as defaults.
		/// </summary>
		protected BaseBusinessRuleAction()
		{
			Enabled = true;
			Description = LocalizableString.Empty;
		}

		protected BaseBusinessRuleAction(BaseBusinessRuleAction source) : base(source)
		{
			Enabled = source.Enabled;
			// The copy gets its own clone of the Description instead of the source's instance.
			Description = source.Description.Clone() as LocalizableString;
		}

		#endregion

		#region Properties: Public

		public bool Enabled { get; set; }

		public LocalizableString Description { get; set; }

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case EnabledPropertyName:
					Enabled = reader.GetBoolValue();
					return;
				case DescriptionPropertyName:
					Description = reader.GetLocalizableStringValue();
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			writer.WriteValue(EnabledPropertyName, Enabled, true);
			writer.WriteValue(DescriptionPropertyName, Description, LocalizableString.Empty);
		}

		#endregion

	}

}
