/*
 * Writes generated source through a TextWriter and tracks open tokens, newest first at index 0.
 * WriteToken first closes the newest token if it is not a container or shares the new token's
 * type, then opens the new one, stacks it if closeable, records its level and raises the indent if
 * it changes context. Each token's recorded level lets CloseOpenedTokens close everything from a
 * given depth.
 */
using System.Text;
using System.IO;
using System.Collections.ObjectModel;


namespace Norlelia.Core.CodeGeneration
{
	public class GeneratorContext
	{

    #region Fields: Private

		private Collection<GeneratorToken> _openedTokens;
		private int _level = 0;
		/// <summary>
		/// False means a blank line is owed before the next token that has external ident; starting
		/// true keeps the output from beginning with a blank line.
		/// </summary>
		private bool _hasExternalIdent = true;

    #endregion

    #region Constructors: Public

		public GeneratorContext (TextWriter writer) {
			Writer = writer;
		}

    #endregion

		#region Properties: Public

		public TextWriter Writer { get; private set; }

		public MemoryStream Stream { get; set; }

		public Collection<GeneratorToken> OpenedTokens {
			get {
				return _openedTokens ?? (_openedTokens = new Collection<GeneratorToken>());
			}
		}

		public int Level {
			get {
				return _level;
			}
			private set {
				_level = value;
				// Rebuilds the indent prefix with one tab per level, so level 2 gives two tabs; a
				// negative level would make the StringBuilder constructor throw.
				var builder = new StringBuilder(_level);
				for (var i = 0; i < _level; i++) {
					builder.Append("\t");
				}
				LevelTabs = builder.ToString();
			}
		}

		internal string LevelTabs {
			get;
			private set;
		}

		#endregion

    #region Methods: Private

		private void CheckTokenExternalIdent(GeneratorToken token) {
			if (!token.HasExternalIdent) {
				_hasExternalIdent = false;
				return;
			}
			if (!_hasExternalIdent) {
				Writer.WriteLine();
				_hasExternalIdent = true;
			}
		}

		private void CloseToken(GeneratorToken token) {
			if (token.ChangeContextLevel) {
				Level--;
			}
			if (token.HasInternalIdent && !_hasExternalIdent) {
				_hasExternalIdent = true;
				Writer.WriteLine();
			}
			token.Close();
			// A token with external ident then gets its trailing blank line at once through the
			// check below; otherwise the blank line stays owed.
			_hasExternalIdent = false;
			CheckTokenExternalIdent(token);
		}

		private void CloseFirstOpenedToken() {
			CloseToken(OpenedTokens[0]);
			OpenedTokens.RemoveAt(0);
		}

		private void PrepareIfHasInternalIdent(GeneratorToken token) {
			if (token.HasInternalIdent) {
				Writer.WriteLine();
				if (token.ChangeContextLevel) {
					_hasExternalIdent = true;
				}
			}
		}

		private void InsertTokenIfCloaseable(GeneratorToken token) {
			if (token.Closeable) {
				OpenedTokens.Insert(0, token);
			}
		}

    #endregion

    #region Methods: Public

		public void Close () {
			CloseOpenedTokens(0);
			Writer.Close();
		}

		public void CloseOpenedTokens (int topLevel) {
			var tokensForRemove = new Collection<GeneratorToken>();
			foreach (var token in OpenedTokens) {
				if (token.Level >= topLevel) {
					CloseToken(token);
					tokensForRemove.Add(token);
				}
			}
			// Removal waits until after the loop because changing the collection during foreach
			// would throw.
			foreach (var token in tokensForRemove) {
				OpenedTokens.Remove(token);
			}
		}

		public void WriteToken (GeneratorToken token) {
			if (OpenedTokens.Count > 0) {
				if (!OpenedTokens[0].IsContainerToken){
					CloseFirstOpenedToken();
				}
				if (OpenedTokens.Count > 0 && OpenedTokens[0].TokenType == token.TokenType) {
					var regionToken = OpenedTokens[0] as RegionToken;
					// A region whose RegionTokenType is Custom stays open, so the new region nests
					// inside it instead of ending it.
					if (regionToken == null || regionToken.RegionTokenType != RegionTokenType.Custom) {
						CloseFirstOpenedToken();
					}
				}
			}
			CheckTokenExternalIdent(token);
			token.Open(this);
			PrepareIfHasInternalIdent(token);
			InsertTokenIfCloaseable(token);
			token.Level = Level;
			if (token.ChangeContextLevel) {
				Level++;
			}
		}

		public void WriteLine (string text) {
			Writer.WriteLine(LevelTabs + text);
		}

    #endregion

	}

}
