/*
 * Base for every token the context writes: the abstract flags tell GeneratorContext how to stack,
 * indent and space it, Open stores the context that WriteLine depends on, and Close does nothing
 * unless overridden.
 */
namespace Norlelia.Core.CodeGeneration
{
	public abstract class GeneratorToken
	{

    #region Fields: Private

		private GeneratorContext _context;

    #endregion

    #region Properties: Public

	  public abstract GeneratorTokenType TokenType { get; }

	  public abstract bool Closeable { get; }

	  public abstract bool ChangeContextLevel { get; }

	  public abstract bool HasInternalIdent { get; }

	  public abstract bool HasExternalIdent { get; }

	  public string Name { get; internal set; }

	  public int Level { get; internal set; }

    #endregion

    #region Properties: Protected

	  protected GeneratorContext Context {
			get {
				return _context;
			}
		}

    #endregion

    #region Properties: Public

	  /// <summary>
	  /// Returning false makes WriteToken close this token as soon as the next one is written.
	  /// </summary>
	  public virtual bool IsContainerToken {
			get {
				return true;
			}
		}

    #endregion

    #region Methods: Protected

	  protected void WriteLine(string text) {
			Context.WriteLine(text);
		}

    #endregion

    #region Methods: Public

	  public virtual void Open(GeneratorContext context) {
			_context = context;
		}

	  public virtual void Close() {
		}

    #endregion

	}

}
