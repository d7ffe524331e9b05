/*
 * Declares just enough of Word's COM automation surface to open a file, read its text and shut
 * Word down. The flow runs from `new Application()` through ApplicationClass to `Documents.Open`,
 * which returns a Document. Its `Content` Range yields `Text`, then `Close` and `Quit` end the
 * session. Each interface is tied to Word by its Guid. Each member is tied to Word by its DispId.
 * Every argument is a `ref object`, so callers must hold each value in a local variable.
 */
namespace Microsoft.Office.Interop.Word
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("0002095E-0000-0000-C000-000000000046"), DefaultMember("Text"), CompilerGenerated, ComImport, TypeIdentifier]
    public interface Range
    {
        /// <summary>
        /// DispId 0 marks Text as the default value of a Range, matching `DefaultMember("Text")`,
        /// and the string crosses COM as a BSTR in both directions. GetWordDocumentText reads it
        /// once to take the whole body as one string.
        /// </summary>
        [DispId(0)]
        string Text { [DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }

    [Guid("0002096B-0000-0000-C000-000000000046"), DefaultMember("Name"), CompilerGenerated, ComImport, TypeIdentifier]
    public interface _Document
    {
        /// <summary>
        /// Gives the Range over the document's main text; the Range arrives as a COM interface
        /// pointer, not a copied value.
        /// </summary>
        [DispId(41)]
        Range Content { [DispId(41)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// All three arguments are Optional; passing Type.Missing leaves each one to Word's
        /// default.
        /// </summary>
        [DispId(1105)]
        void Close([MarshalAs(UnmanagedType.Struct), In, Optional] ref object SaveChanges, [MarshalAs(UnmanagedType.Struct), In, Optional] ref object OriginalFormat, [MarshalAs(UnmanagedType.Struct), In, Optional] ref object RouteDocument);
    }

    /// <summary>
    /// Inheriting IEnumerable lets the open-documents collection be walked with foreach; Item is
    /// its default member.
    /// </summary>
    [Guid("0002096C-0000-0000-C000-000000000046"), DefaultMember("Item"), CompilerGenerated, TypeIdentifier, ComImport]
    public interface Documents : IEnumerable
    {

        /// <summary>
        /// The sixteen arguments must stay in this order and all be passed by ref. Only FileName
        /// lacks Optional, so the rest may be Type.Missing; WordHelper sets just ReadOnly to true.
        /// </summary>
        [DispId(0x13)][return: MarshalAs(UnmanagedType.Interface)]
        Document Open([MarshalAs(UnmanagedType.Struct), In] ref object FileName, [MarshalAs(UnmanagedType.Struct), Optional, In] ref object ConfirmConversions, [MarshalAs(UnmanagedType.Struct), Optional, In] ref object ReadOnly, [MarshalAs(UnmanagedType.Struct), Optional, In] ref object AddToRecentFiles, [MarshalAs(UnmanagedType.Struct), Optional, In] ref object PasswordDocument, [MarshalAs(UnmanagedType.Struct), Optional, In] ref object PasswordTemplate, [MarshalAs(UnmanagedType.Struct), Optional, In] ref object Revert, [MarshalAs(UnmanagedType.Struct), Optional, In] ref object WritePasswordDocument, [MarshalAs(UnmanagedType.Struct), Optional, In] ref object WritePasswordTemplate, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object Format, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object Encoding, [MarshalAs(UnmanagedType.Struct), In, Optional] ref object Visible, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object OpenAndRepair, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object DocumentDirection, [Optional, In, MarshalAs(UnmanagedType.Struct)] ref object NoEncodingDialog, [MarshalAs(UnmanagedType.Struct), Optional, In] ref object XMLTransform);
    }

    [Guid("00020970-0000-0000-C000-000000000046"), DefaultMember("Name"), CompilerGenerated, ComImport, TypeIdentifier]
    public interface _Application
    {
        [DispId(6)]
        Documents Documents { [DispId(6)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// GetWordDocumentText passes false for SaveChanges and Type.Missing for the other two
        /// before releasing both COM objects.
        /// </summary>
        [DispId(0x451)]
        void Quit([MarshalAs(UnmanagedType.Struct), In, Optional] ref object SaveChanges, [MarshalAs(UnmanagedType.Struct), In, Optional] ref object OriginalFormat, [MarshalAs(UnmanagedType.Struct), Optional, In] ref object RouteDocument);
    }

    /// <summary>
    /// Word's document type; its members are those of _Document.
    /// </summary>
    [Guid("0002096B-0000-0000-C000-000000000046"), CompilerGenerated, ComImport, TypeIdentifier]
    public interface Document : _Document
    {
    }

    /// <summary>
    /// Word's application type; new Application() creates ApplicationClass, which asks COM for
    /// Word.Application.
    /// </summary>
    [Guid("00020970-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass)), CompilerGenerated, ComImport, TypeIdentifier]
    public interface Application : _Application
    {
    }

    /// <summary>
    /// Word.Application's class id; CoCreateInstance starts Word for it.
    /// </summary>
    [Guid("000209FF-0000-0000-C000-000000000046"), ComImport]
    public class ApplicationClass
    {
    }
}
