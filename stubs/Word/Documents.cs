// Stand-in for Microsoft.Office.Interop.Word: only the members PelnoDor calls.
// Documents and Document wrap Word's own COM objects and forward calls to them.
namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// In Word's interop assembly, Documents and Document are COM interfaces that Word's own
    /// objects implement. In this stub they are classes wrapping a late-bound object, and their
    /// constructors are internal, so only this assembly can create one.
    /// </summary>
    public class Documents
    {
        private readonly object _documents;

        internal Documents(object documents)
        {
            _documents = documents;
        }

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly,
            ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate,
            ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate,
            ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            var document = LateBound.Call(_documents, "Open", FileName, ConfirmConversions, ReadOnly,
                AddToRecentFiles, PasswordDocument, PasswordTemplate, Revert, WritePasswordDocument,
                WritePasswordTemplate, Format, Encoding, Visible, OpenAndRepair, DocumentDirection,
                NoEncodingDialog, XMLTransform);
            return new Document(document);
        }
    }

    public interface _Document
    {
        void Activate();

        void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments,
            ref object Password, ref object AddToRecentFiles, ref object WritePassword,
            ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat,
            ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding,
            ref object AddBiDiMarks);
    }

    public class Document : _Document
    {
        private readonly object _document;

        internal Document(object document)
        {
            _document = document;
        }

        public void Activate()
        {
            LateBound.Call(_document, "Activate");
        }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments,
            ref object Password, ref object AddToRecentFiles, ref object WritePassword,
            ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat,
            ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding,
            ref object AddBiDiMarks)
        {
            LateBound.Call(_document, "SaveAs", FileName, FileFormat, LockComments, Password,
                AddToRecentFiles, WritePassword, ReadOnlyRecommended, EmbedTrueTypeFonts,
                SaveNativePictureFormat, SaveFormsData, SaveAsAOCELetter, Encoding, InsertLineBreaks,
                AllowSubstitutions, LineEnding, AddBiDiMarks);
        }
    }
}
