/*
 * A business rule operand that holds one string, a column meta path, and carries it through
 * cloning and metadata reading and writing. WriteMetaData writes the path under the ColumnMetaPath
 * name after the base values. ApplyMetaDataValue picks it up when the reader stands on that name,
 * so both rely on the same constant.
 */
namespace Norlelia.Core.BusinessRules.Meta.Concrete.Expressions
{
	#region Using

	using Norlelia.Common;
	using Norlelia.Core.BusinessRules.Meta.Abstract.Expressions;

	#endregion

	#region Class: ColumnBusinessRuleExpression

	/// <summary>
	/// Expression whose value is a column of the record, given by its meta path.
	/// </summary>
	internal class ColumnBusinessRuleExpression : BaseBusinessRuleExpression, IColumnBusinessRuleExpression
	{

		#region Constants: Private

		private const string ColumnMetaPathPropertyName = "ColumnMetaPath";

		#endregion

		#region Constructors: Protected

		protected ColumnBusinessRuleExpression(ColumnBusinessRuleExpression source) : base(source) {
			ColumnMetaPath = source.ColumnMetaPath;
		}

		#endregion

		#region Constructors: Public

		public ColumnBusinessRuleExpression() { }

		#endregion

		#region Properties: Public

		public string ColumnMetaPath { get; set; }

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base sees each value first, so base properties still load. The path is set only
			// when the current name matches.
			base.ApplyMetaDataValue(reader);
			if (reader.CurrentName == ColumnMetaPathPropertyName) {
				ColumnMetaPath = reader.GetStringValue();
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			// The copy constructor copies the path, and through the base chain it also copies the
			// entity schema.
			return new ColumnBusinessRuleExpression(this);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(ColumnMetaPathPropertyName, ColumnMetaPath, string.Empty);
		}

		#endregion

	}

	#endregion

}
