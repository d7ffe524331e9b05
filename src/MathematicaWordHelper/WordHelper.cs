// Support MathML Conversion
using DocumentFormat.OpenXml.Packaging;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Collections.Generic;

// Support Class Method
using System;

namespace MathematicaWordHelper
{
    public class WordHelper
    {
        public string GetWordDocumentText(string docFilePath)
        {
            string text = string.Empty;
            // Starts a separate Word process; it is quit and released below, but an exception
            // before that point leaves it running.
            Microsoft.Office.Interop.Word.Application wordApplication = new Microsoft.Office.Interop.Word.Application();
            Microsoft.Office.Interop.Word.Document wordDocument;
            object fileName = docFilePath;
            object confirmConversions = Type.Missing;
            // Opening read-only keeps Word from locking the file for writing or prompting to save
            // edits.
            object readOnly = true;
            object addToRecentFiles = Type.Missing;
            object passwordDocument = Type.Missing;
            object passwordTemplate = Type.Missing;
            object revert = Type.Missing;
            object writePasswordDocument = Type.Missing;
            object writePasswordTemplate = Type.Missing;
            object format = Type.Missing;
            object encoding = Type.Missing;
            object visible = Type.Missing;
            object openAndRepair = Type.Missing;
            object documentDirection = Type.Missing;
            object noEncodingDialog = Type.Missing;
            object xmlTransform = Type.Missing;

            // Word interop library identifies files by reference.
            // Accordingly, we need to define objects to use as references.
            wordDocument =  wordApplication.Documents.Open
                (ref fileName, 
                 ref confirmConversions,
                 ref readOnly, 
                 ref addToRecentFiles,
                 ref passwordDocument, 
                 ref passwordTemplate,
                 ref revert, 
                 ref writePasswordDocument,
                 ref writePasswordTemplate, 
                 ref format,
                 ref encoding, 
                 ref visible,
                 ref openAndRepair, 
                 ref documentDirection,
                 ref noEncodingDialog, 
                 ref xmlTransform);

            // Text is read before Close, since the Range belongs to the open document and cannot
            // be used after it closes.
            text = wordDocument.Content.Text.ToString();

            object saveChanges = Type.Missing;
            object originalFormat = Type.Missing;
            object routeDocument = Type.Missing;
            wordDocument.Close
                (ref saveChanges, 
                 ref originalFormat, 
                 ref routeDocument);

            // Passing false tells Word to quit without saving, so no save prompt can block the
            // call.
            object doNotSaveChanges = false;
            object quitOriginalFormat = Type.Missing;
            object quitRouteDocument = Type.Missing;
            wordApplication.Quit
                (ref doNotSaveChanges, 
                 ref quitOriginalFormat, 
                 ref quitRouteDocument);

            // The document is released before the application; both references would otherwise
            // keep the COM objects alive until finalization.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(wordDocument);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(wordApplication);

            return text;
        }

        public string GetWordDocumentAsMathML(string docFilePath, int officeVersion=15)
        {
            // Builds the stylesheet path from the version number, so 15 gives c:\Program
            // Files\Microsoft Office\Office15\OMML2MML.XSL, the same file the string overload uses
            // by default.
            return GetWordDocumentAsMathML(docFilePath, @"c:\Program Files\Microsoft Office\Office" + officeVersion + @"\OMML2MML.XSL");
        }
        /// <summary>
        /// Reads the whole document's open xml
        /// then converts the Office Math Markup Language to MathML
        /// Via the XSLT mapping and transformations
        /// </summary>
        public string GetWordDocumentAsMathML( string docFilePath, string officeMathMLSchemaFilePath = @"c:\Program Files\Microsoft Office\Office15\OMML2MML.XSL")
        {
            string ret = string.Empty;

            using (var wordDocument = WordprocessingDocument.Open(docFilePath, isEditable: false))
            {
                // just grab the whole doc 
                string documentOpenXml = wordDocument.MainDocumentPart.Document.OuterXml;

                // assume the file path is a word document
                XslCompiledTransform transform = new XslCompiledTransform();

                // Load the Transform
                transform.Load(officeMathMLSchemaFilePath);

                using (TextReader tr = new StringReader(documentOpenXml))
                {
                    using (XmlReader reader = XmlReader.Create(tr))
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // set the conformance to fragment
                            XmlWriterSettings settings = transform.OutputSettings.Clone();
                            // Fragment conformance lets the writer accept output with several
                            // top-level elements or loose text, which a whole-document transform
                            // can produce.
                            settings.ConformanceLevel = ConformanceLevel.Fragment;
                            // Without this, the writer would put an XML declaration at the start
                            // of each returned string.
                            settings.OmitXmlDeclaration = true;
                            
                            // transform and set in a xml writer
                            XmlWriter writer = XmlWriter.Create(ms, settings);
                            
                            // run mapping and transformations
                            transform.Transform(reader, writer);

                            // reset where we are in the stream
                            ms.Seek(0, SeekOrigin.Begin);

                            // final step, read the transformed stream
                            using (StreamReader sr = new StreamReader(ms, System.Text.Encoding.UTF8))
                            {
                                // The result is the stylesheet's output for the entire main
                                // document body, not just its equations.
                                ret = sr.ReadToEnd();
                            }
                        }
                    }
                }
            }
            return ret;
        }

        public string[] GetWordDocumentAsMathMLFormulas( string docFilePath, int officeVersion=15)
        {
            // Same path rule as the whole-document overload: version 16 resolves to the Office16
            // folder, and the file must exist there or loading the transform throws.
            return GetWordDocumentAsMathMLFormulas(docFilePath, @"c:\Program Files\Microsoft Office\Office" + officeVersion + @"\OMML2MML.XSL");
        }
        /// <summary>
        /// Iterates through the math paragraphs in the open xml
        /// then converts the Office Math Markup Language to MathML
        /// Via the XSLT mapping and transformations
        /// 
        /// This one splits by the math paragraph (m:oMathPara)
        /// and converts each one to MathML separately
        /// </summary>
        public string[] GetWordDocumentAsMathMLFormulas(string docFilePath, string officeMathMLSchemaFilePath = @"c:\Program Files\Microsoft Office\Office15\OMML2MML.XSL")
        {

            // A document with no equation blocks returns an empty array rather than null.
            var ret = new List<string>();

            using (var wordDocument = WordprocessingDocument.Open(docFilePath, isEditable: false))
            {
                // iterate through all the math formulas
                foreach(var paragraph in wordDocument.MainDocumentPart.Document.Descendants<DocumentFormat.OpenXml.Math.Paragraph>())
                {
                    // Only this m:oMathPara subtree is transformed, so each array entry holds one
                    // equation block's MathML.
                    var paragraphOpenXml = paragraph.OuterXml;

                    // assume the file path is a word document
                    XslCompiledTransform transform = new XslCompiledTransform();

                    // Load the Transform
                    transform.Load(officeMathMLSchemaFilePath);

                    using (TextReader tr = new StringReader(paragraphOpenXml))
                    {
                        using (XmlReader reader = XmlReader.Create(tr))
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                // set the conformance to fragment
                                XmlWriterSettings settings = transform.OutputSettings.Clone();
                                settings.ConformanceLevel = ConformanceLevel.Fragment;
                                settings.OmitXmlDeclaration = true;

                                // transform and set in a xml writer
                                XmlWriter writer = XmlWriter.Create(ms, settings);

                                // run mapping and transformations
                                transform.Transform(reader, writer);

                                // reset where we are in the stream
                                ms.Seek(0, SeekOrigin.Begin);

                                // final step, read the transformed stream
                                using (StreamReader sr = new StreamReader(ms, System.Text.Encoding.UTF8))
                                {
                                    // Entries keep document order, one per m:oMathPara; inline
                                    // math outside an m:oMathPara is not included.
                                    ret.Add(sr.ReadToEnd());
                                }
                            }
                        }
                    }
                }
            }

            // return the MathML of each formula
            return ret.ToArray();
        }
    }
}
