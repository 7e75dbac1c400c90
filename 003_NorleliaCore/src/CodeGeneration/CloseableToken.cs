/*
 * Base for tokens that open a block to be closed later; all four layout flags are true, so the
 * context stacks them, indents their contents and spaces them with blank lines.
 */
using System.Collections.ObjectModel;
using Norlelia.Common;

namespace Norlelia.Core.CodeGeneration
{
	public abstract class CloseableToken : GeneratorToken
	{
		#region Properties: Public

		public Collection<string> DocumentationBody { get; protected set; }

		public override bool Closeable {
			get {
				return true;
			}
		}

		public override bool ChangeContextLevel {
			get {
				return true;
			}
		}

		public override bool HasExternalIdent {
			get { return true; }
		}

		public override bool HasInternalIdent {
			get { return true; }
		}

		#endregion Properties: Public

		#region Methods: Protected

		protected void WriteDocumentationBody(GeneratorContext context) {
			// Lines go through the context stored by Open, so call this after Open; a null or
			// empty body writes nothing.
			if (DocumentationBody != null && DocumentationBody.Count > 0) {
				DocumentationBody.ForEach(WriteLine);
			}
		}

		#endregion Methods: Protected
	}
}
