// Prints what each of WordHelper's jobs returns for a .docx: Example <docx path> <OMML2MML.XSL path>
using System;
using MathematicaWordHelper;

class Program
{
    static void Main(string[] args)
    {
        var helper = new WordHelper();
        Console.WriteLine("Text:");
        Console.WriteLine(helper.GetWordDocumentText(args[0]).Replace("\r", Environment.NewLine));
        Console.WriteLine("Whole document as MathML:");
        Console.WriteLine(helper.GetWordDocumentAsMathML(args[0], args[1]));
        var formulas = helper.GetWordDocumentAsMathMLFormulas(args[0], args[1]);
        for (int i = 0; i < formulas.Length; i++)
        {
            Console.WriteLine("Formula " + (i + 1) + ":");
            Console.WriteLine(formulas[i]);
        }
    }
}
