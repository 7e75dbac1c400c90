/*
 * Lists the kinds of schema content: JS, CSS, LESS, and source code.
 */
namespace Norlelia.Core.DesignMode
{
	internal enum SchemaContentType
	{
		Js,
		Css,
		Less,
		SourceCode
	}
}
