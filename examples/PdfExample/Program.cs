using System;
using Drarivan.PdfXpressSdk;

// Starts the PDF engine and prints its version.
class Program
{
    static void Main(string[] args)
    {
        using (PdfXpress pdfx = new PdfXpress())
        {
            pdfx.Initialize();
            Console.WriteLine("PdfXpress " + pdfx.Version + ", worker " + pdfx.Worker);
        }
    }
}
