/*
 * Declares the public enumerations for the SDK's settings: dictionary code pages, error-reporting
 * levels, evaluation modes, field types, font attribute flags, recognition languages and page
 * orientation. None holds logic, and every member's integer value is set explicitly, so casts to
 * and from int give the same numbers even if members are reordered. Every enum except
 * DictionaryCodePage names the value 0, so a default-initialized field of those types holds a
 * named member.
 */
namespace Drarivan.SmartZoneOCRSdk {
    using System;
    using System.ComponentModel;

    /// <summary>All dictionaries available with the "Convert" product.</summary>
    public enum DictionaryCodePage : int {
        /// <summary>
        /// Each value is the Windows code page number for that script, so
        /// (int)DictionaryCodePage.LATIN1 gives 1252; no member is 0, so
        /// default(DictionaryCodePage) is an unnamed value.
        /// </summary>
        CENTRALEUROPE = 1250,
        CYRILLIC = 1251,
        LATIN1 = 1252,
        GREEK = 1253,
        TURKISH = 1254,
        BALTIC = 1257
    }

    public enum ErrorLevelInfo : int {
        Production = 0,
        Development = 1,
        Detailed = 2,
        /// <summary>
        /// These three names are aliases with the same values as the three above (Error is 0,
        /// Warning is 1, Information is 2), so they compare equal and ToString on such a value may
        /// return either name.
        /// </summary>
        Error = Production,
        Warning = Development,
        Information = Detailed
    }

    /// <summary>The dialog shown on loading of the library, sets if the evaluation mode is timed or watermarking.</summary>
    public enum EvaluationMode : int {
        TrialDialog = 0,
        Timeout = 1,
        Watermark = 2,
        Full = 3
    }

    /// <summary>Different values of areas - for future use.</summary>
    public enum FieldType : int {
        /// <summary>
        /// Values are spaced out rather than contiguous, so casting an arbitrary int such as 30
        /// yields an unnamed value; check it with Enum.IsDefined before trusting it.
        /// </summary>
        GeneralText = 0,
        Currency = 10,
        CurrencyPlus = 20,
        Date = 40,
        Email = 50,
        SocialSecurityNumber = 60,
        Time = 70,
        UnitedStatesPhoneNumber = 80,
        URL = 130,
        RegularExpression = 140,
        DataValidationList = 150,
        Unknown = 255
    }

    [Flags]
    /// <summary>A list of all available font attributes.</summary>
    public enum FontAttributes : int {
        /// <summary>
        /// Each attribute is its own power-of-two bit, so members combine with bitwise or, for
        /// example Italic | Bold is 6, and a bit is tested with (value &amp; FontAttributes.Bold)
        /// != 0.
        /// </summary>
        None = 0,
        Spaced = 1,
        Italic = 2,
        Bold = 4,
        Monospaced = 8,
        Proportional = 16,
        Serif = 32,
        Sansserif = 64
    }

    [Browsable(true)]
    public enum Language : int {
        English = 0,
        Danish = 1,
        Dutch = 2,
        Finnish = 3,
        French = 4,
        German = 5,
        Italian = 6,
        Norwegian = 7,
        Portuguese = 8,
        Spanish = 9,
        Swedish = 10,
        Afrikaans = 11,
        Albanian = 12,
        AzerbaijaniCyrillic = 13,
        AzerbaijaniLatin = 14,
        Basque = 15,
        Belarusian = 16,
        BosnianLatin = 17,
        Bulgarian = 18,
        Catalan = 19,
        Croatian = 20,
        Czech = 21,
        Estonian = 22,
        Faroese = 23,
        Frisian = 24,
        Greek = 25,
        Guarani = 26,
        Hani = 27,
        Hungarian = 28,
        Icelandic = 29,
        Indonesian = 30,
        Irish = 31,
        KazakhCyrillic = 32,
        KazakhLatin = 33,
        KirghizCyrillic = 34,
        Kirundi = 35,
        Latin = 36,
        Latvian = 37,
        Lithuanian = 38,
        Luxembourgish = 39,
        Macedonian = 40,
        Malay = 41,
        Polish = 42,
        Quechua = 43,
        RhaetoRomanic = 44,
        Romanian = 45,
        Russian = 46,
        Rwanda = 47,
        SerbianLatin = 48,
        SerbianCyrillic = 49,
        Shona = 50,
        Slovak = 51,
        Slovenian = 52,
        Somali = 53,
        Sorbian = 54,
        Swahili = 55,
        TajikCyrillic = 56,
        Turkish = 57,
        TurkmenCyrillic = 58,
        TurkmenLatin = 59,
        Ukrainian = 60,
        UzbekCyrillic = 61,
        UzbekLatin = 62,
        Wolof = 63,
        Xhosa = 64,
        Zulu = 65,
        ChineseSimplified = 66,
        ChineseTraditional = 67,
        ChineseTraditionalHk = 68,
        Japanese = 69,
        Korean = 70,
        Thai = 71,
        Vietnamese = 72,
        /// <summary>
        /// These group entries sit apart from the single languages, which run without gaps from 0
        /// to 72.
        /// </summary>
        WesternEuropean = 255,
        Baltic = 256,
        CentralEuropean = 257,
        Cyrillic = 258
    }

    public enum OCROrientationMode : int {
        /// <summary>
        /// No is 0, so an unset field of this type means no orientation mode.
        /// </summary>
        No = 0,
        Right = 1,
        Down = 2,
        Left = 3
    }
}
