namespace Norlelia.Core.Process
{
	using Norlelia.Common;

	#region Class: ProcessSchemaDesignDataReader

	/// <summary>
	/// Reads the metadata that the designers send back: schema meta data as the schema managers write it, or meta
	/// item meta data.
	/// </summary>
	public class ProcessSchemaDesignDataReader : ProcessJsonDataReader
	{

		#region Fields: Private

		private bool _isStarted;

		#endregion

		#region Constructors: Public

		public ProcessSchemaDesignDataReader(string metaData, DesignModeClassResolver resolver) : base(metaData) {
			ValidateUtilities.CheckArgumentNull(resolver, "resolver");
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// The first read also steps over the wrapper of schema meta data ({"MetaData": {"Schema": {"ManagerName":
		/// ..., ...}}}, as the schema managers write it), so that the schema's own properties follow.
		/// </summary>
		public override string Read() {
			string name = base.Read();
			if (_isStarted) {
				return name;
			}
			_isStarted = true;
			if (base.CurrentName == "MetaData") {
				ReadInto();
				if (base.CurrentName == "Schema") {
					ReadInto();
				}
				if (base.CurrentName == "ManagerName") {
					base.Read();
				}
			}
			return CurrentName;
		}

		#endregion

	}

	#endregion

}
