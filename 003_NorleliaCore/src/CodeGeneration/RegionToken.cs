/*
 * Writes a #region line on Open and #endregion on Close; since it does not change the context
 * level, its contents keep the surrounding indent, and a following region ends it unless its
 * RegionTokenType is Custom.
 */
namespace Norlelia.Core.CodeGeneration
{

	public class RegionToken : CloseableToken
	{

		private readonly RegionTokenType _regionTokenType;

		private readonly GeneratorTokenVisibility _regionTokenVisibility;

    #region Constructors: Public


		public RegionToken(RegionTokenType tokenType, string name) {
			Name = name;
			_regionTokenType = tokenType;
		}

		public RegionToken(RegionTokenType tokenType, GeneratorTokenVisibility tokenVisibility) {
			_regionTokenType = tokenType;
			_regionTokenVisibility = tokenVisibility;
		}

		public RegionToken(RegionTokenType tokenType) {
			_regionTokenType = tokenType;
			// Type-only regions are labelled Custom; this flag is separate from
			// RegionTokenType.Custom, which is what keeps a region open in GeneratorContext.
			IsCustom = true;
		}

		#endregion

    #region Properties: Public

		public override bool ChangeContextLevel {
			get {
				return false;
			}
		}

		public override GeneratorTokenType TokenType {
			get {
				return GeneratorTokenType.Region;
			}
		}

		public RegionTokenType RegionTokenType {
			get {
				return _regionTokenType;
			}
		}

		public GeneratorTokenVisibility RegionTokenVisibility {
			get {
				return _regionTokenVisibility;
			}
		}

		public bool IsCustom {
			get;
			internal set;
		}


    #endregion

    #region Methods : Public

    /// <inheritdoc />
		public override void Open (GeneratorContext context) {
			base.Open(context);
			// The label falls back from Custom to Name to visibility, so the type-only constructor
			// with RegionTokenType.Custom writes "#region Custom: Custom".
			WriteLine("#region " + RegionTokenType + ": " +
				(IsCustom
					? "Custom"
					: (string.IsNullOrEmpty(Name)
						? RegionTokenVisibility.ToString()
						: Name)));
		}

    /// <inheritdoc />
		public override void Close () {
			base.Close();
			WriteLine("#endregion");
		}

    #endregion

	}

}
