// Stand-in for Microsoft.Office.Interop.Word: only the members PelnoDor calls.
// The enum values are Word's own, so they can be passed straight to Word.
namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat
    {
        wdFormatPDF = 17,
    }

    public enum WdSaveOptions
    {
        wdDoNotSaveChanges = 0,
    }
}
