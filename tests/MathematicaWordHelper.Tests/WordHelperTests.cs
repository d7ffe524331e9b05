/*
 * Checks WordHelper's text and MathML output against .docx files built in the temp folder from raw
 * WordprocessingML and Office Math markup. Each test writes a document from paragraph fragments,
 * then runs WordHelper with the stylesheet copied next to the test binaries. The version-number
 * overloads are checked by copying that stylesheet into the Office15 folder and comparing with the
 * explicit-path results.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using MathematicaWordHelper;
using Xunit;

public class WordHelperTests
{
    /// <summary>
    /// Declared on the root element so the w: and m: prefixes in every fragment resolve.
    /// </summary>
    const string Namespaces = "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" "
        + "xmlns:m=\"http://schemas.openxmlformats.org/officeDocument/2006/math\"";
    /// <summary>
    /// A display equation block for a over 2; Power is the same shape for x cubed.
    /// </summary>
    const string Fraction = "<w:p><m:oMathPara><m:oMath><m:f><m:num><m:r><m:t>a</m:t></m:r></m:num>"
        + "<m:den><m:r><m:t>2</m:t></m:r></m:den></m:f></m:oMath></m:oMathPara></w:p>";
    const string Power = "<w:p><m:oMathPara><m:oMath><m:sSup><m:e><m:r><m:t>x</m:t></m:r></m:e>"
        + "<m:sup><m:r><m:t>3</m:t></m:r></m:sup></m:sSup></m:oMath></m:oMathPara></w:p>";
    static readonly string Stylesheet = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OMML2MML.XSL");
    readonly WordHelper helper = new WordHelper();

    static string Paragraph(string text) => "<w:p><w:r><w:t>" + text + "</w:t></w:r></w:p>";

    static string MakeDocument(params string[] paragraphs)
    {
        // A fresh GUID name keeps tests from sharing a file.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
        // Disposing the package writes and closes it before the path is handed to WordHelper.
        using (var document = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
        {
            document.AddMainDocumentPart().Document =
                new Document("<w:document " + Namespaces + "><w:body>" + string.Concat(paragraphs) + "</w:body></w:document>");
        }
        return path;
    }

    [Fact]
    public void TextHasEachParagraphEndedByCarriageReturn()
    {
        string path = MakeDocument(Paragraph("First line"), Paragraph("Second &amp; last"));

        // The escaped ampersand comes back decoded, and every paragraph, including the last, ends
        // with a carriage return.
        Assert.Equal("First line\rSecond & last\r", helper.GetWordDocumentText(path));
        Assert.Throws<COMException>(() => helper.GetWordDocumentText(path + ".missing"));
    }

    [Fact]
    public void FormulasAreEachEquationBlockInDocumentOrder()
    {
        string[] formulas = helper.GetWordDocumentAsMathMLFormulas(
            MakeDocument(Paragraph("Before"), Fraction, Paragraph("Between"), Power), Stylesheet);

        Assert.Equal(2, formulas.Length);
        // Equations inside oMathPara come out with block display.
        Assert.StartsWith("<mml:math display=\"block\"", formulas[0]);
        Assert.Contains("<mml:mfrac><mml:mrow><mml:mi>a</mml:mi></mml:mrow><mml:mrow><mml:mn>2</mml:mn></mml:mrow></mml:mfrac>", formulas[0]);
        Assert.Contains("<mml:msup><mml:mrow><mml:mi>x</mml:mi></mml:mrow><mml:mrow><mml:mn>3</mml:mn></mml:mrow></mml:msup>", formulas[1]);
        // A document without equations gives an empty array, not null.
        Assert.Empty(helper.GetWordDocumentAsMathMLFormulas(MakeDocument(Paragraph("No math")), Stylesheet));
    }

    [Fact]
    public void WholeDocumentHasTextWithEquationsInPlace()
    {
        string mathML = helper.GetWordDocumentAsMathML(
            MakeDocument(Paragraph("Before"), Fraction, Paragraph("Between"), Power), Stylesheet);

        // Text and equations interleave in document order, with no separator between paragraphs.
        Assert.Matches("^Before<mml:math[^>]*><mml:mfrac>.*</mml:math>Between<mml:math[^>]*><mml:msup>.*</mml:math>$", mathML);
    }

    [Fact]
    public void OfficeVersionFindsThatVersionsStylesheet()
    {
        string path = MakeDocument(Paragraph("Before"), Fraction);
        string office15 = @"c:\Program Files\Microsoft Office\Office15\OMML2MML.XSL";
        File.Copy(Stylesheet, office15, true);
        try
        {
            // Version 15 must resolve to the Office15 copy and give the same output as the
            // explicit path.
            Assert.Equal(helper.GetWordDocumentAsMathML(path, Stylesheet), helper.GetWordDocumentAsMathML(path, 15));
            Assert.Equal(helper.GetWordDocumentAsMathMLFormulas(path, Stylesheet), helper.GetWordDocumentAsMathMLFormulas(path, 15));
            // No stylesheet exists for version 99, so some IOException is expected.
            Assert.ThrowsAny<IOException>(() => helper.GetWordDocumentAsMathML(path, 99));
            Assert.ThrowsAny<IOException>(() => helper.GetWordDocumentAsMathMLFormulas(path, 99));
        }
        finally
        {
            // Runs even when an assertion fails, so the copied stylesheet never outlives the test.
            File.Delete(office15);
        }
    }
}
