using System;
using Drarivan.SmartZoneOCRSdk;

// Builds a character set, then tries to start the SmartZone OCR engine.
class Program
{
    static void Main(string[] args)
    {
        CharacterSet set = CharacterSet.Digits;
        set.Add("xyz");
        Console.WriteLine("Character set: languages " + string.Join(", ", set.GetMultipleLanguages())
            + ", contains 'y': " + set.Contains('y') + ", known kind: " + set.IsKnownCharacterSet);
        Console.WriteLine("English with Greek: " + set.SetMultipleLanguages(new[] { Language.English, Language.Greek }));
        Console.WriteLine("English with Russian: " + set.SetMultipleLanguages(new[] { Language.English, Language.Russian }));

        try
        {
            using (SmartZoneOCR ocr = new SmartZoneOCR())
                Console.WriteLine("SmartZone OCR started");
        }
        catch (InternalException e)
        {
            Console.WriteLine("SmartZone OCR cannot start: the engine library was not found at " + e.InnerException.Message);
        }
    }
}
