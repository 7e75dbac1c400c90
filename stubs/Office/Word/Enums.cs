// Stand-in for the enumerations of Microsoft.Office.Interop.Word (Word object model) that the add-in names.
namespace Microsoft.Office.Interop.Word
{
	public enum WdFindWrap
	{
		wdFindStop = 0,
		wdFindContinue = 1,
		wdFindAsk = 2
	}

	public enum WdFieldType
	{
		wdFieldEmpty = -1,
		wdFieldMergeField = 59
	}

	public enum WdParagraphAlignment
	{
		wdAlignParagraphLeft = 0,
		wdAlignParagraphCenter = 1,
		wdAlignParagraphRight = 2,
		wdAlignParagraphJustify = 3
	}

	public enum WdLineStyle
	{
		wdLineStyleNone = 0,
		wdLineStyleSingle = 1
	}
}
