using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.ComponentModel;
using App.EncodedStrings;
using CaseMappings;

namespace Drarivan.SmartZoneOCRSdk
{
	/// <summary>
	/// CharacterSet describes a collection of characters that are valid.  This allows
	/// you to use your knowledge of the data you are OCR'ing to improve the accuracy of 
	/// recognition and the detection speed as well.  For instance, a character set of 
	/// <see cref="EnumCharacterSet.LowerCaseAlpha"/> would tell SmartZone to 
	/// restrict the returned results to lower case characters 'a' through 'z'.
	/// </summary>
	public class CharacterSet
	{
		#region Internal Constants

		private const EnumCharacterSet c_defaultCharSetType = EnumCharacterSet.Custom;
		private const Language c_defaultLanguage = Language.WesternEuropean;
		private const int c_charSetLength = 70;

		#endregion // Internal Constants

		#region Private Members		

		private EnumCharacterSet m_EnumValue;
		private bool m_charSetChanged;

		private const string westernAlphaLower = "abcdefghijklmnopqrstuvwxyzßàáâãäåæçèéêëìíîïðñòóôõöøùúûüýþÿāăąćčďđēėęěğģĩīįıķĺļľłńņňōőœŕŗřśşšţťũūůűųźżžơưəΐάέήίΰαβγδεζηθικλμνξοπρςστυφχψωϊϋόύώабвгдежзийклмнопрстуфхцчшщъыьэюяёђѓєѕіїјљњћќўџґғҗқҝңүұҳҷҹһәӣөӯạảấầẩẫậắằẳẵặẹẻẽếềểễệỉịọỏốồổỗộớờởỡợụủứừửữựỳỵỷỹ";
		private const string westernAlphaUpper = "ABCDEFGHIJKLMNOPQRSTUVWXYZÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝÞĀĂĄĆČĎĐĒĖĘĚĞĢĨĪĮİĶĹĻĽŁŃŅŇŌŐŒŔŖŘŚŞŠŢŤŨŪŮŰŲŸŹŻŽƏƠƯΆΈΉΊΌΎΏΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩΪΫЁЂЃЄЅІЇЈЉЊЋЌЎЏАБВГДЕЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯҐҒҖҚҜҢҮҰҲҶҸҺӘӢӨӮẠẢẤẦẨẪẬẮẰẲẴẶẸẺẼẾỀỂỄỆỈỊỌỎỐỒỔỖỘỚỜỞỠỢỤỦỨỪỬỮỰỲỴỶỸ";
		private const string westernAlpha = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyzÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝÞßàáâãäåæçèéêëìíîïðñòóôõöøùúûüýþÿĀāĂăĄąĆćČčĎďĐđĒēĖėĘęĚěĞğĢģĨĩĪīĮįİıĶķĹĺĻļĽľŁłŃńŅņŇňŌōŐőŒœŔŕŖŗŘřŚśŞşŠšŢţŤťŨũŪūŮůŰűŲųŸŹźŻżŽžƏƠơƯưəΆΈΉΊΌΎΏΐΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩΪΫάέήίΰαβγδεζηθικλμνξοπρςστυφχψωϊϋόύώЁЂЃЄЅІЇЈЉЊЋЌЎЏАБВГДЕЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯабвгдежзийклмнопрстуфхцчшщъыьэюяёђѓєѕіїјљњћќўџҐґҒғҖҗҚқҜҝҢңҮүҰұҲҳҶҷҸҹҺһӘәӢӣӨөӮӯกขฃคฅฆงจฉชซฌญฎฏฐฑฒณดตถทธนบปผฝพฟภมยรฤลฦวศษสหฬอฮฯะาเแโใไๅๆẠạẢảẤấẦầẨẩẪẫẬậẮắẰằẲẳẴẵẶặẸẹẺẻẼẽẾếỀềỂểỄễỆệỈỉỊịỌọỎỏỐốỒồỔổỖỗỘộỚớỜờỞởỠỡỢợỤụỦủỨứỪừỬửỮữỰựỲỳỴỵỶỷỸỹ";
		private const string westernAlphaNum = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyzÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝÞßàáâãäåæçèéêëìíîïðñòóôõöøùúûüýþÿĀāĂăĄąĆćČčĎďĐđĒēĖėĘęĚěĞğĢģĨĩĪīĮįİıĶķĹĺĻļĽľŁłŃńŅņŇňŌōŐőŒœŔŕŖŗŘřŚśŞşŠšŢţŤťŨũŪūŮůŰűŲųŸŹźŻżŽžƏƠơƯưəΆΈΉΊΌΎΏΐΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩΪΫάέήίΰαβγδεζηθικλμνξοπρςστυφχψωϊϋόύώЁЂЃЄЅІЇЈЉЊЋЌЎЏАБВГДЕЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯабвгдежзийклмнопрстуфхцчшщъыьэюяёђѓєѕіїјљњћќўџҐґҒғҖҗҚқҜҝҢңҮүҰұҲҳҶҷҸҹҺһӘәӢӣӨөӮӯกขฃคฅฆงจฉชซฌญฎฏฐฑฒณดตถทธนบปผฝพฟภมยรฤลฦวศษสหฬอฮฯะาเแโใไๅๆ๐๑๒๓๔๕๖๗๘๙ẠạẢảẤấẦầẨẩẪẫẬậẮắẰằẲẳẴẵẶặẸẹẺẻẼẽẾếỀềỂểỄễỆệỈỉỊịỌọỎỏỐốỒồỔổỖỗỘộỚớỜờỞởỠỡỢợỤụỦủỨứỪừỬửỮữỰựỲỳỴỵỶỷỸỹ";
		private const string numbersThai = "0123456789๐๑๒๓๔๕๖๗๘๙";
		private const string westernPunctuation = "!\"#%&'()*,-./:;?@[\\]_{}§©«®°·»¿๏๚๛„•№™";
		private const string westernCurrency = "$¢£¤¥฿₫€";
		private const string westernArithmetic = "',-.=";
		private const string westernComparison = "+<=>";
		private const string westernPhoneNumber = "%()*,-./";
		private const string asciiControl = "()+-./ETXetx";
		List<Language> m_Languages;
		string m_Charset;
		private readonly object m_lock = new object();
		static readonly Dictionary<Language, string> languageMap = new Dictionary<Language, string>()
		{
			{Language.Afrikaans, StringTable.StringEntry087()},
			{Language.Albanian, StringTable.StringEntry088()},
			{Language.AzerbaijaniCyrillic, StringTable.StringEntry089()},
			{Language.AzerbaijaniLatin, StringTable.StringEntry090()},
			{Language.Basque, StringTable.StringEntry091()},
			{Language.Belarusian, StringTable.StringEntry092()},
			{Language.BosnianLatin, StringTable.StringEntry093()},
			{Language.Bulgarian, StringTable.StringEntry094()},
			{Language.Catalan, StringTable.StringEntry095()},
			{Language.ChineseSimplified,string.Empty},
			{Language.ChineseTraditional,string.Empty},
			{Language.ChineseTraditionalHk,string.Empty},
			{Language.Croatian, StringTable.StringEntry093()},
			{Language.Czech, StringTable.StringEntry096()},
			{Language.Danish, StringTable.StringEntry097()},
			{Language.Dutch, StringTable.StringEntry098()},
			{Language.English, StringTable.StringEntry099()},
			{Language.Estonian, StringTable.StringEntry100()},
			{Language.Faroese, StringTable.StringEntry101()},
			{Language.Finnish, StringTable.StringEntry102()},
			{Language.French, StringTable.StringEntry103()},
			{Language.Frisian, StringTable.StringEntry104()},
			{Language.German, StringTable.StringEntry105()},
			{Language.Greek, StringTable.StringEntry106()},
			{Language.Guarani, StringTable.StringEntry107()},
			{Language.Hani, StringTable.StringEntry099()},
			{Language.Hungarian, StringTable.StringEntry108()},
			{Language.Icelandic, StringTable.StringEntry109()},
			{Language.Indonesian, StringTable.StringEntry099()},
			{Language.Irish, StringTable.StringEntry110()},
			{Language.Italian, StringTable.StringEntry111()},
			{Language.Japanese,string.Empty},
			{Language.KazakhCyrillic, StringTable.StringEntry112()},
			{Language.KazakhLatin, StringTable.StringEntry113()},
			{Language.KirghizCyrillic, StringTable.StringEntry114()},
			{Language.Kirundi, StringTable.StringEntry099()},
			{Language.Korean,string.Empty},
			{Language.Latin, StringTable.StringEntry115()},
			{Language.Latvian, StringTable.StringEntry116()},
			{Language.Lithuanian, StringTable.StringEntry117()},
			{Language.Luxembourgish, StringTable.StringEntry118()},
			{Language.Macedonian, StringTable.StringEntry119()},
			{Language.Malay, StringTable.StringEntry099()},
			{Language.Norwegian, StringTable.StringEntry097()},
			{Language.Polish, StringTable.StringEntry120()},
			{Language.Portuguese, StringTable.StringEntry121()},
			{Language.Quechua, StringTable.StringEntry091()},
			{Language.RhaetoRomanic, StringTable.StringEntry111()},
			{Language.Romanian, StringTable.StringEntry122()},
			{Language.Russian, StringTable.StringEntry123()},
			{Language.Rwanda, StringTable.StringEntry099()},
			{Language.SerbianCyrillic, StringTable.StringEntry124()},
			{Language.SerbianLatin, StringTable.StringEntry093()},
			{Language.Shona, StringTable.StringEntry099()},
			{Language.Slovak, StringTable.StringEntry125()},
			{Language.Slovenian, StringTable.StringEntry126()},
			{Language.Somali, StringTable.StringEntry099()},
			{Language.Sorbian, StringTable.StringEntry127()},
			{Language.Spanish, StringTable.StringEntry128()},
			{Language.Swahili, StringTable.StringEntry099()},
			{Language.Swedish, StringTable.StringEntry129()},
			{Language.TajikCyrillic, StringTable.StringEntry130()},
			{Language.Thai, StringTable.StringEntry131()},
			{Language.Turkish, StringTable.StringEntry132()},
			{Language.TurkmenCyrillic, StringTable.StringEntry133()},
			{Language.TurkmenLatin, StringTable.StringEntry134()},
			{Language.Ukrainian, StringTable.StringEntry135()},
			{Language.UzbekCyrillic, StringTable.StringEntry136()},
			{Language.UzbekLatin, StringTable.StringEntry099()},
			{Language.Vietnamese, StringTable.StringEntry137()},
			{Language.Wolof, StringTable.StringEntry138()},
			{Language.Xhosa, StringTable.StringEntry099()},
			{Language.Zulu, StringTable.StringEntry099()},
			{Language.WesternEuropean, StringTable.StringEntry139()},
			{Language.Baltic, StringTable.StringEntry140()},
			{Language.Cyrillic, StringTable.StringEntry141()},
			{Language.CentralEuropean, StringTable.StringEntry142()}
		};
		/// <summary>
		/// These rely on languageMap being initialised first; static field initialisers run in text
		/// order, so they must stay below the map.
		/// </summary>
		private static readonly string greekOnlyChars = CalculateExtraChars(Language.Greek);
		private static readonly string thaiOnlyChars = CalculateExtraChars(Language.Thai);
		private static readonly string vietnameseOnlyChars = CalculateExtraChars(Language.Vietnamese);
		internal enum EnumCharacterSet
		{
			Custom = 0,
			LowerCaseAlpha = 1,
			UpperCaseAlpha = 2,
			AllAlphas = 3,
			Digits = 4,
			AlphaNumeric = 7,
			Punctuation = 8,
			CurrencySymbols = 16,
			ArithmeticSymbols = 32,
			AllCharacters = 255,
			Currency = 272,
			Arithmetic = 288,
			PhoneNumber = 321
		}
		#endregion // Private member		
		#region Constructors

		/// <summary>
		/// Constructs a character set object with <see cref="EnumCharacterSet.AllCharacters"/>, <see cref="Language.WesternEuropean"/> and no symbols
		/// </summary>
		public CharacterSet()
		{
			// The default set holds every character known for WesternEuropean.
			ApplyKindForLanguage(EnumCharacterSet.AllCharacters, Language.WesternEuropean, string.Empty);
		}
		
		/// <summary>
		/// Constructs a new <see cref="CharacterSet"/> with a copy of the values from another <see cref="CharacterSet"/> 
		/// </summary>
		/// <param name="charSet"><see cref="CharacterSet"/> whose values are to be copied into the new <see cref="CharacterSet"/></param>
		public CharacterSet(CharacterSet charSet)
		{
			// Copies from another set's fields without taking its lock, and shares its language
			// list reference. The characters are taken as they are: a set of several languages
			// does not rebuild them from the ones given.
			ApplyKindAndLanguages(charSet.m_EnumValue, charSet.m_Languages, charSet.m_Charset);
			m_Charset = charSet.m_Charset;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal CharacterSet(EnumCharacterSet enumValue)
		{
			ApplyKindForLanguage(enumValue, Language.WesternEuropean, string.Empty);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal CharacterSet(EnumCharacterSet enumValue, Language lang)
		{
			ApplyKindForLanguage(enumValue, lang, string.Empty);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal CharacterSet(EnumCharacterSet enumValue, Language[] languages)
		{
			ApplyKindForLanguages(enumValue, languages, string.Empty);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the <see cref="Language"/> used in this character set
		/// </summary>
		public Language Language
		{
			get
			{
				// Throws if m_Languages is empty; every path that assigns it in this class passes
				// at least one language except ApplyCharactersForLanguages with an empty array.
				return m_Languages.First();
			}
			set
			{
				// Setting the language keeps the current kind and passes m_Charset as the custom
				// set, which only matters when the kind is Custom.
				Language[] languages = { value };
				ApplyKindForLanguages(m_EnumValue, languages, m_Charset);
			}
		}

		public int LanguageCount
		{
			get
			{
				return m_Languages.Count;
			}
		}
		public Language[] GetMultipleLanguages()
		{
			return m_Languages.ToArray();
		}
		private static LetterCase getLanguageGroup(Language language)
		{
			switch (language)
			{
				case Language.English:
				case Language.Danish:
				case Language.Dutch:
				case Language.Finnish:
				case Language.French:
				case Language.German:
				case Language.Italian:
				case Language.Norwegian:
				case Language.Portuguese:
				case Language.Spanish:
				case Language.Swedish:
				case Language.Afrikaans:
				case Language.Albanian:
				case Language.AzerbaijaniCyrillic:
				case Language.AzerbaijaniLatin:
				case Language.Basque:
				case Language.Belarusian:
				case Language.BosnianLatin:
				case Language.Bulgarian:
				case Language.Catalan:
				case Language.Croatian:
				case Language.Czech:
				case Language.Estonian:
				case Language.Faroese:
				case Language.Frisian:
				case Language.Guarani:
				case Language.Hani:
				case Language.Hungarian:
				case Language.Icelandic:
				case Language.Indonesian:
				case Language.Irish:
				case Language.KazakhCyrillic:
				case Language.KazakhLatin:
				case Language.KirghizCyrillic:
				case Language.Kirundi:
				case Language.Latin:
				case Language.Latvian:
				case Language.Lithuanian:
				case Language.Luxembourgish:
				case Language.Macedonian:
				case Language.Malay:
				case Language.Polish:
				case Language.Quechua:
				case Language.RhaetoRomanic:
				case Language.Romanian:
				case Language.Russian:
				case Language.Rwanda:
				case Language.SerbianLatin:
				case Language.SerbianCyrillic:
				case Language.Shona:
				case Language.Slovak:
				case Language.Slovenian:
				case Language.Somali:
				case Language.Sorbian:
				case Language.Swahili:
				case Language.TajikCyrillic:
				case Language.Turkish:
				case Language.TurkmenCyrillic:
				case Language.TurkmenLatin:
				case Language.Ukrainian:
				case Language.UzbekCyrillic:
				case Language.UzbekLatin:
				case Language.Wolof:
				case Language.Xhosa:
				case Language.Zulu:
					return LetterCase.UpperA;

				case Language.Greek:
					return LetterCase.LowerA;

				case Language.ChineseSimplified:
				case Language.ChineseTraditional:
					return LetterCase.UpperB;

				case Language.ChineseTraditionalHk:
					return LetterCase.LowerB;

				case Language.Japanese:
					return LetterCase.UpperC;

				case Language.Korean:
					return LetterCase.LowerC;

				case Language.Thai:
					return LetterCase.UpperD;

				case Language.Vietnamese:
					return LetterCase.LowerD;
				default:
					return LetterCase.UpperA;
			}
		}
		/// <summary>
		/// Sets multiple languages for this character set
		/// </summary>
		/// <param name="languages">the array of <see cref="Language"/> used in this character set</param>
		/// <returns>true if the languages are compatible with each other</returns>
		public bool SetMultipleLanguages(Language[] languages)
		{
			// Returns false instead of throwing on null, empty, or too many languages, and leaves
			// the current state unchanged.
			if (languages == null   ||     languages.Length == 0)
				return false;
			if (languages.Length > c_charSetLength)
				return false;

			// Every language must be in the same group as the first. The only cross-group pairs
			// let through are Thai or Vietnamese with WesternEuropean, and only when one of the
			// two is the first entry.
			Language l0 = languages.First();
			LetterCase lg0 = getLanguageGroup(languages.First());
			foreach (Language l in languages)
			{
				if (lg0 != getLanguageGroup(l))
				{
					if (!(l0 == Language.Vietnamese && l == Language.WesternEuropean))
					{
						if (!(l == Language.Vietnamese && l0 == Language.WesternEuropean))
						{
							if (!(l0 == Language.Thai && l == Language.WesternEuropean))
							{
								if (!(l == Language.Thai && l0 == Language.WesternEuropean))
								{
									return false;
								}
							}
						}
					}
				}
			}
			// Several languages always build the union of each language's full characters and then
			// report Custom; the earlier kind is dropped.
			if (languages.Length > 1)
			{
				ApplyKindForLanguages(EnumCharacterSet.AllCharacters, languages, m_Charset);
				m_EnumValue = EnumCharacterSet.Custom;
			}
			else
			{
				// A single language keeps the current kind and recomputes its characters for that
				// language.
				ApplyKindForLanguages(m_EnumValue, languages, m_Charset);
			}
			return true;
		}
		#endregion // Public Properties

		#region Internal Methods

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void ApplyCharacters(string characters)
		{
			ApplyCharacterSet(characters, this.m_Languages);
		}
		internal void ApplyCharactersForLanguage(string characters, Language language)
		{
			var languages = new List<Language>();
			languages.Add(language);
			ApplyCharacterSet(characters, languages);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void ApplyCharactersForLanguages(string characters, Language[] languages)
		{
			var languagesList = new List<Language>(languages);
			ApplyCharacterSet(characters, languagesList);
		}
		internal void ApplyCharacterSet(string characters, List<Language> languages)
		{
			lock (m_lock)
			{
				// Custom characters are only sorted and deduplicated, with no language check,
				// unlike Add.
				string charSet = DeduplicateSorted(characters);
				m_charSetChanged = true;
				m_Languages = languages;
				m_Charset = charSet;
				setEnumFromCharset();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void ApplyCharacterSetKind(EnumCharacterSet enumValue)
		{
			ApplyKindAndLanguages(enumValue, m_Languages, string.Empty);
		}
		internal void ApplyKindForLanguage(EnumCharacterSet enumValue, Language language, string customSet = "")
		{
			var languages = new List<Language>();
			languages.Add(language);
			ApplyKindAndLanguages(enumValue, languages, customSet);
		}

		internal void ApplyKindForLanguages(EnumCharacterSet enumValue, Language[] languages, string customSet = "")
		{
			var languagesList = new List<Language>(languages);
			ApplyKindAndLanguages(enumValue, languagesList, customSet);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void ApplyKindAndLanguages(EnumCharacterSet enumValue, List<Language> languages, string customSet = "")
		{
			// The kind and language checks run before the lock and throw before any field changes,
			// so a rejected request leaves the set as it was.
			foreach (var lang in languages)
			{
				checkLanguageGroupCharacterSetSupported(lang, enumValue);
			}
			lock (m_lock)
			{				
				string charset = string.Empty;

				// With more than one language the custom set is ignored and each language
				// contributes the characters of the kind, which are then merged.
				if (languages.Count > 1)
				{
					languages.ForEach(lang => { charset += BuildCharacterString(enumValue, lang, string.Empty); });
				}
				else if (enumValue == EnumCharacterSet.Custom)
				{
					charset += BuildCharacterString(enumValue, languages.First(), customSet);
				}
				else
				{
					charset += BuildCharacterString(enumValue, languages.First(), string.Empty);
				}
				
				charset = DeduplicateSorted(charset);
				m_charSetChanged = true;
				// The list is stored as given, not copied; callers here pass lists they have just
				// built.
				m_Languages = languages;
				m_Charset = charset;
				this.m_EnumValue = enumValue;
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Indicates if the charset is one of the published, built-in sets or if it
		/// contains a customized set of characters
		/// </summary>
		public bool IsKnownCharacterSet
		{
			get
			{
				lock (m_lock)
				{
					return this.m_EnumValue != EnumCharacterSet.Custom;
				}
			}
		}

		#region Static Methods

		/// <summary>
		/// Returns a <see cref="CharacterSet"/> object that contains all of the characters described by <see cref="EnumCharacterSet.LowerCaseAlpha"/>
		/// </summary>
		public static CharacterSet LowerCase
		{
			get
			{
				return new CharacterSet(EnumCharacterSet.LowerCaseAlpha);
			}
		}

		/// <summary>
		/// Returns a <see cref="CharacterSet"/> object that contains all of the characters described by <see cref="EnumCharacterSet.UpperCaseAlpha"/>
		/// </summary>
		public static CharacterSet UpperCase
		{
			get
			{
				return new CharacterSet(EnumCharacterSet.UpperCaseAlpha);
			}
		}

		/// <summary>
		/// Returns a <see cref="CharacterSet"/> object that contains all of the characters described by <see cref="EnumCharacterSet.Digits"/>
		/// </summary>
		public static CharacterSet Digits
		{
			get
			{
				return new CharacterSet(EnumCharacterSet.Digits);
			}
		}

		/// <summary>
		/// Returns a <see cref="CharacterSet"/> object that contains all of the characters described by <see cref="EnumCharacterSet.Punctuation"/>
		/// </summary>
		public static CharacterSet Punctuation
		{
			get
			{
				return new CharacterSet(EnumCharacterSet.Punctuation);
			}
		}

		/// <summary>
		/// Returns a <see cref="CharacterSet"/> object that contains all of the characters described by <see cref="EnumCharacterSet.CurrencySymbols"/>
		/// </summary>
		public static CharacterSet CurrencySymbols
		{
			get
			{
				return new CharacterSet(EnumCharacterSet.CurrencySymbols);
			}
		}

		/// <summary>
		/// Returns a <see cref="CharacterSet"/> object that contains all of the characters described by <see cref="EnumCharacterSet.ArithmeticSymbols"/>
		/// </summary>
		public static CharacterSet ArithmeticSymbols
		{
			get
			{
				return new CharacterSet(EnumCharacterSet.ArithmeticSymbols);
			}
		}

		/// <summary>
		/// Returns a <see cref="CharacterSet"/> object that contains all of the characters described by <see cref="EnumCharacterSet.AllAlphas"/>
		/// </summary>
		public static CharacterSet AllAlphas
		{
			get
			{
				return new CharacterSet(EnumCharacterSet.AllAlphas);
			}
		}

		/// <summary>
		/// Returns a <see cref="CharacterSet"/> object that contains all of the characters described by <see cref="EnumCharacterSet.AlphaNumeric"/>
		/// </summary>
		public static CharacterSet AlphaNumeric
		{
			get
			{
				return new CharacterSet(EnumCharacterSet.AlphaNumeric);
			}
		}

		/// <summary>
		/// Returns a <see cref="CharacterSet"/> object that contains all of the characters described by <see cref="EnumCharacterSet.Currency"/>
		/// </summary>
		public static CharacterSet Currency
		{
			get
			{
				return new CharacterSet(EnumCharacterSet.Currency);
			}
		}

		/// <summary>
		/// Returns a <see cref="CharacterSet"/> object that contains all of the characters described by <see cref="EnumCharacterSet.Arithmetic"/>
		/// </summary>
		public static CharacterSet Arithmetic
		{
			get
			{
				return new CharacterSet(EnumCharacterSet.Arithmetic);
			}
		}

		/// <summary>
		/// Returns a <see cref="CharacterSet"/> object that contains all of the characters described by <see cref="EnumCharacterSet.PhoneNumber"/>
		/// </summary>
		public static CharacterSet PhoneNumber
		{
			get
			{
				return new CharacterSet(EnumCharacterSet.PhoneNumber);
			}
		}

		/// <summary>
		/// Returns a <see cref="CharacterSet"/> object that contains a defined set of characters provided by SmartZone
		/// </summary>
		public static CharacterSet AllCharacters
		{
			get
			{
				return new CharacterSet(EnumCharacterSet.AllCharacters);
			}
		}
		#endregion // Static methods

		/// <summary>
		/// Determines whether the specified System.Object is equal to the current System.Object.
		/// </summary>
		public override bool Equals(object obj)
		{
			lock (m_lock)
			{
				// Only the character strings are compared; languages and kind are ignored, so sets
				// for different languages with the same characters are equal.
				return (obj != null
					&& obj is CharacterSet
					&& this.m_Charset == (obj as CharacterSet).m_Charset);
			}
		}

		/// <summary>
		/// Serves as a hash function for a particular type. System.Object.GetHashCode() 
		/// is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		public override int GetHashCode()
		{
			// Every instance hashes the same, which stays consistent with Equals comparing only
			// the character strings, since those can change after the object is placed in a hash
			// table.
			return this.GetType().GetHashCode();
		}

		#region Validation Methods

		/// <summary>
		/// Tests if a character is contained in this character set
		/// </summary>
		/// <param name="character">condidate character</param>
		/// <returns>true if the candidate character is in the set</returns>
		public virtual bool Contains(char character)
		{
			lock (m_lock)
			{
				return (!(-1 == this.m_Charset.IndexOf(character)));
			}
		}
		/// <summary>
		/// Checks that all the characters in the string come from the given language.  throw an exception if not.
		/// </summary>
		/// <param name="language"></param>
		/// <param name="characters"></param>
		private static void validateLanguage(Language language, string characters)
		{
			checkLanguageGroupCharacterSetSupported(language);
			switch (language)
			{
				case Language.Greek:
					HashSet<char> greekChars = new HashSet<char>(languageMap[Language.Greek].ToCharArray());
					HashSet<char> charactersChars = new HashSet<char>(characters.ToCharArray());
					charactersChars.ExceptWith(greekChars);
					if (charactersChars.Count > 0)
					{
						char[] errorArray = new char[charactersChars.Count];
						charactersChars.CopyTo(errorArray);
						throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.CharsetIllegalChar, DeduplicateSorted(new string(errorArray)), language.ToString(), language.ToString()));
					}
					break;
				case Language.Thai:
					// Thai and Vietnamese also accept the English letters; Greek accepts only its
					// own entry.
					HashSet<char> thaiChars = new HashSet<char>((languageMap[Language.Thai] + languageMap[Language.English]).ToCharArray());
					HashSet<char> charactersChars2 = new HashSet<char>(characters.ToCharArray());
					charactersChars2.ExceptWith(thaiChars);
					if (charactersChars2.Count > 0)
					{
						char[] errorArray = new char[charactersChars2.Count];
						charactersChars2.CopyTo(errorArray);
						throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.CharsetIllegalChar, DeduplicateSorted(new string(errorArray)), language.ToString(), language.ToString()));
					}
					break;
				case Language.Vietnamese:
					HashSet<char> vietChars = new HashSet<char>((languageMap[Language.Vietnamese] + languageMap[Language.English]).ToCharArray());
					HashSet<char> characterChars = new HashSet<char>(characters.ToCharArray());
					characterChars.ExceptWith(vietChars);
					if (characterChars.Count > 0)
					{
						char[] errorArray = new char[characterChars.Count];
						characterChars.CopyTo(errorArray);
						throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.CharsetIllegalChar, DeduplicateSorted(new string(errorArray)), language.ToString(), language.ToString()));
					}
					break;
				case Language.ChineseSimplified:
				case Language.ChineseTraditional:
				case Language.ChineseTraditionalHk:
				case Language.Japanese:
				case Language.Korean:
					throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.LanguageNotSupportedForCharsetAPI, language.ToString()));
				default:
					// For other languages, characters unique to Greek are always refused;
					// Thai-only and Vietnamese-only characters are refused except for
					// WesternEuropean, which may be combined with either.
					HashSet<char> greekExtraChars = new HashSet<char>(greekOnlyChars.ToCharArray());
					HashSet<char> latinChars = new HashSet<char>(characters.ToCharArray());
					latinChars.IntersectWith(greekExtraChars);
					if (latinChars.Count > 0)
					{
						char[] errorArray = new char[latinChars.Count];
						latinChars.CopyTo(errorArray);
						throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.LanguageNotSupportedForThatChar, DeduplicateSorted(new string(errorArray)), language.ToString()));
					}
					if (language != Language.WesternEuropean)
					{
						HashSet<char> thaiExtraChars = new HashSet<char>(thaiOnlyChars.ToCharArray());
						HashSet<char> charactersChars3 = new HashSet<char>(characters.ToCharArray());
						charactersChars3.IntersectWith(thaiExtraChars);
						if (charactersChars3.Count > 0)
						{
							char[] errorArray = new char[charactersChars3.Count];
							charactersChars3.CopyTo(errorArray);
							throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.CyrillicCharsNotSupported, DeduplicateSorted(new string(errorArray)), language.ToString()));
						}
					}
					if (language != Language.WesternEuropean)
					{
						HashSet<char> vietnameseExtraChars = new HashSet<char>(vietnameseOnlyChars.ToCharArray());
						HashSet<char> charactersChars4 = new HashSet<char>(characters.ToCharArray());
						charactersChars4.IntersectWith(vietnameseExtraChars);
						if (charactersChars4.Count > 0)
						{
							char[] errorArray = new char[charactersChars4.Count];
							charactersChars4.CopyTo(errorArray);
							throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.CentralEuropeanCharsNotSupported, DeduplicateSorted(new string(errorArray)), language.ToString()));
						}
					}
					return;
			}
		}
		/// <summary>
		/// Checks that the languages are compatible with each other.  throw an exception if not.
		/// </summary>
		/// <param name="characterSetLanguage"></param>
		/// <param name="requestedLanguage"></param>
		private static void validateLanguageGroup(Language characterSetLanguage, Language requestedLanguage)
		{
			bool languageConsistent = true;
			switch (characterSetLanguage)
			{
			case Language.ChineseSimplified:
			case Language.ChineseTraditional:
				if (requestedLanguage != Language.ChineseSimplified && requestedLanguage != Language.ChineseTraditional)
				{
					languageConsistent = false;
				}
				break;
			case Language.ChineseTraditionalHk:
				if (requestedLanguage != Language.ChineseTraditionalHk)
				{
					languageConsistent = false;
				}
				break;
			case Language.Greek:
				if (requestedLanguage != Language.Greek)
				{
					languageConsistent = false;
				}
				break;
			case Language.Japanese:
				if (requestedLanguage != Language.Japanese)
				{
					languageConsistent = false;
				}
				break;
			case Language.Korean:
				if (requestedLanguage != Language.Korean)
				{
					languageConsistent = false;
				}
				break;
			case Language.Thai:
				if (requestedLanguage != Language.Thai && requestedLanguage != Language.WesternEuropean)
				{
					languageConsistent = false;
				}
				break;
			case Language.Vietnamese:
				if (requestedLanguage != Language.Vietnamese && requestedLanguage != Language.WesternEuropean)
				{
					languageConsistent = false;
				}
				break;
			}
			if (!languageConsistent)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.CharsetLangCombNotSupported, characterSetLanguage.ToString(), requestedLanguage.ToString()));
			}
		}

		/// <summary>
		/// Checks that the language char set is supported.  throw an exception if not.
		/// </summary>
		private static void checkLanguageGroupCharacterSetSupported(Language requestedLanguage)
		{
			bool languageConsistent = true;
			switch (requestedLanguage)
			{
				case  Language.ChineseSimplified:
				case Language.ChineseTraditional:
				case Language.ChineseTraditionalHk:
				case Language.Japanese:
				case Language.Korean:
				languageConsistent = false;
				break;
			}
			if (!languageConsistent)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.LanguageNotSupportedWithCurrentEnumeType, requestedLanguage.ToString()));
			}
		}
		/// <summary>
		/// Checks that the set type/language combo is supported.  throw an exception if not.
		/// </summary>
		private static void checkLanguageGroupCharacterSetSupported(Language requestedLanguage, EnumCharacterSet characterSet)
		{
			bool languageConsistent = true;
			// This range test depends on the Language enum declaring ChineseSimplified through
			// Korean next to each other; any language placed between them in the enum would also
			// be limited to AllCharacters.
			if ((int)requestedLanguage >= (int)Language.ChineseSimplified && (int)requestedLanguage <= (int)Language.Korean)
			{
				// Asian languages accept only AllCharacters, because their map entries are empty
				// and any other kind would build an empty set.
				languageConsistent = (characterSet == EnumCharacterSet.AllCharacters);
			}
			if (!languageConsistent)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Strings.CharsetTypeNotSupported, characterSet.ToString(), requestedLanguage.ToString()));
			}
		}
		/// <summary>
		/// Adds a given set of characters to the current character set
		/// </summary>
		/// <param name="characters">string containing additional characters that should be considered valid</param>
		/// <exception cref="System.InvalidOperationException">Throw when a character not in the current language is added to the current character set</exception>
		public virtual void Add(string characters)
		{
			lock (m_lock)
			{
				// Check that the characters can be added to the character set
				foreach (Language lang in this.m_Languages)
				{
					// Every current language is checked, and any failure throws before the
					// character string is touched.
					validateLanguage(lang, characters);
				}

				// Add the characters if they don't already exist and sort them
				string newCharSet = DeduplicateSorted(this.m_Charset + characters);
				// The flag is set only when the merged string actually differs, so adding
				// characters already present does not force a resend, nor drop one pending.
				// Store the final character set
				if (newCharSet != this.m_Charset)
				{
					m_charSetChanged = true;
					this.m_Charset = newCharSet;
					setEnumFromCharset();
				}
			}
		}

		/// <summary>
		/// Adds another character set to this character set
		/// </summary>
		/// <param name="charSet">character set that should be added</param>
		public virtual void Add(CharacterSet charSet)
		{
			foreach (Language clang in charSet.m_Languages)
			{
				foreach (Language lang in this.m_Languages)
				{
						// Checked in both directions because validateLanguageGroup only restricts
						// the first argument's group; one direction alone would let, say, Greek be
						// added to an English set.
						validateLanguageGroup(lang, clang);
						validateLanguageGroup(clang, lang);
				}
				checkLanguageGroupCharacterSetSupported(clang);
			}

			Add(charSet.m_Charset);
		}

		/// <summary>
		/// Removes the given set of characters from the current character set
		/// </summary>
		/// <param name="characters">string containing characters to be removed</param>
		public virtual void Remove(string characters)
		{
			lock (m_lock)
			{
				foreach (Language lang in this.m_Languages)
				{
					checkLanguageGroupCharacterSetSupported(lang);
				}
				// Splitting this set on the characters to remove leaves the runs between them;
				// joining the runs gives the set without those characters. Characters to remove
				// that are not in the set have no effect, and no characters remove nothing (Split
				// would take an empty separator list as white space).
				string[] chars = characters.Length == 0 ? new[] { this.m_Charset } : this.m_Charset.Split(characters.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				string res = string.Empty;
				foreach (string ch in chars)
				{
					res += ch;
				}
				// ApplyCharacters re-takes m_lock; C# locks are re-entrant on the same thread, so
				// this does not deadlock. Removing everything leaves an empty set.
				ApplyCharacters(res);
			}
		}

		/// <summary>
		/// Removes one character set from this character set
		/// </summary>
		/// <param name="charSet">character set that should be removed</param>
		public virtual void Remove(CharacterSet charSet)
		{
			foreach (Language clang in charSet.m_Languages)
			{
				foreach (Language lang in this.m_Languages)
				{
					validateLanguageGroup(lang, clang);
					validateLanguageGroup(clang, lang);
				}
				checkLanguageGroupCharacterSetSupported(clang);
			}

			// Removes characters from the other set's string, so its language is only checked for
			// compatibility, not used to pick characters.
			Remove(charSet.m_Charset);
		}
		#endregion // Validation Methods

		#endregion // Public Methods
		private static bool isLanguageASIAN(Language l)
		{
			return l == Language.ChineseSimplified
				|| l == Language.ChineseTraditional
				|| l == Language.ChineseTraditionalHk
				|| l == Language.Japanese
				|| l == Language.Korean;
		}

		/// <summary>
		/// Get correct CharacterSet enum type.  If it is a "known" character string set
		/// the corresponding character set type.  Otherwise,
		/// set the character set type to "custom".
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private void setEnumFromCharset()
		{
			// Only a single-language set can be recognised as a built-in kind; any multi-language
			// set is reported as Custom.
			if (m_Languages.Count == 1)
			{
				// Asian languages map to an empty string in languageMap, so an empty set for them
				// means the engine's own full set and is treated as AllCharacters. They have no
				// other kind, so any characters make the set Custom.
				if (isLanguageASIAN(m_Languages[0]))
				{
					m_EnumValue = string.IsNullOrEmpty(m_Charset) ? EnumCharacterSet.AllCharacters : EnumCharacterSet.Custom;
				}
				else if (GetLanguageCharacters(LowerCase, m_Languages[0]).Equals(m_Charset, StringComparison.Ordinal))
				{
					m_EnumValue = EnumCharacterSet.LowerCaseAlpha;
				}
				else if (GetLanguageCharacters(UpperCase, m_Languages[0]).Equals(m_Charset, StringComparison.Ordinal))
				{
					m_EnumValue = EnumCharacterSet.UpperCaseAlpha;
				}
				else if (GetLanguageCharacters(Digits, m_Languages[0]).Equals(m_Charset, StringComparison.Ordinal))
				{
					m_EnumValue = EnumCharacterSet.Digits;
				}
				else if (GetLanguageCharacters(Punctuation, m_Languages[0]).Equals(m_Charset, StringComparison.Ordinal))
				{
					m_EnumValue = EnumCharacterSet.Punctuation;
				}
				else if (GetLanguageCharacters(CurrencySymbols, m_Languages[0]).Equals(m_Charset, StringComparison.Ordinal))
				{
					m_EnumValue = EnumCharacterSet.CurrencySymbols;
				}
				else if (GetLanguageCharacters(ArithmeticSymbols, m_Languages[0]).Equals(m_Charset, StringComparison.Ordinal))
				{
					m_EnumValue = EnumCharacterSet.ArithmeticSymbols;
				}
				else if (GetLanguageCharacters(AllAlphas, m_Languages[0]).Equals(m_Charset, StringComparison.Ordinal))
				{
					m_EnumValue = EnumCharacterSet.AllAlphas;
				}
				else if (GetLanguageCharacters(AlphaNumeric, m_Languages[0]).Equals(m_Charset, StringComparison.Ordinal))
				{
					m_EnumValue = EnumCharacterSet.AlphaNumeric;
				}
				else if (GetLanguageCharacters(Currency, m_Languages[0]).Equals(m_Charset, StringComparison.Ordinal))
				{
					m_EnumValue = EnumCharacterSet.Currency;
				}
				else if (GetLanguageCharacters(Arithmetic, m_Languages[0]).Equals(m_Charset, StringComparison.Ordinal))
				{
					m_EnumValue = EnumCharacterSet.Arithmetic;
				}
				else if (GetLanguageCharacters(AllCharacters, m_Languages[0]).Equals(m_Charset, StringComparison.Ordinal))
				{
					m_EnumValue = EnumCharacterSet.AllCharacters;
				}
				else if (GetLanguageCharacters(PhoneNumber, m_Languages[0]).Equals(m_Charset, StringComparison.Ordinal))
				{
					m_EnumValue = EnumCharacterSet.PhoneNumber;
				}
				else
				{
					m_EnumValue = EnumCharacterSet.Custom;
				}
				
			}
			else
				m_EnumValue = EnumCharacterSet.Custom;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static string BuildCharacterString(EnumCharacterSet enumValue, Language language, string customSet = "")
		{
			// A non-empty custom set replaces the kind's characters entirely; the kind is only
			// used when the custom set is null or empty.
			char[] exceptValues = string.IsNullOrEmpty(customSet) ? GetKindCharacters(enumValue, language).ToCharArray() : customSet.ToCharArray();
			string charSet = string.Empty;
			// An empty wanted list yields an empty string rather than the whole language, so
			// Custom with no custom characters gives an empty set.
			if (exceptValues.Length > 0)
			{
				charSet = LookupLanguageChars(language);

				// Splitting the language characters on the wanted characters yields the runs that
				// are not wanted; each run is then erased, leaving only wanted characters that the
				// language also has. With language chars "abcde" and wanted "bd", the runs "a",
				// "c", "e" are removed and "bd" remains.
				foreach (string s in charSet.Split(exceptValues, StringSplitOptions.RemoveEmptyEntries))
				{
					charSet = charSet.Replace(s, string.Empty);
				}
			}
			return charSet;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
        internal static string GetLanguageCharacters(CharacterSet characterSet, Language language)
		{
			// This overwrites the language of the passed set; callers here pass a freshly built
			// static instance each time, so no shared set is changed.
			characterSet.Language = language;
			return characterSet.m_Charset;
		}
		// Sort the character set and return the new character set
		// remove duplicate character in exception character set
		[EditorBrowsable(EditorBrowsableState.Never)]
        internal static string DeduplicateSorted(string exceptCharset)
		{
			// SortedDictionary orders by char code, so the result is in ordinal order with each
			// character once; "cabac" becomes "abc". Equals compares these strings, so this
			// canonical form is what makes equal sets compare equal.
			SortedDictionary<char, int> map = new SortedDictionary<char, int>();
			foreach (char c in exceptCharset)
			{
				if (!map.ContainsKey(c))
				{
					map.Add(c, 0);
				}
			}
			var nCharSet = string.Empty;
			foreach (var key in map)
			{
				// Repeated string concatenation copies the string each time, so cost grows with
				// the square of the set size.
				nCharSet += key.Key.ToString();
			}

			return nCharSet;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
        internal static string GetKindCharacters(EnumCharacterSet enumValue, Language lang)
		{
			string result = string.Empty;
			switch (enumValue)
			{
			case EnumCharacterSet.LowerCaseAlpha:
				result = westernAlphaLower;
				break;
			case EnumCharacterSet.UpperCaseAlpha:
				result = westernAlphaUpper;
				break;
			case EnumCharacterSet.Digits:
				result = StringTable.StringEntry077();
				break;
			case EnumCharacterSet.Punctuation:
				result = westernPunctuation;
				break;
			case EnumCharacterSet.CurrencySymbols:
				result = westernCurrency;
				break;
			case EnumCharacterSet.ArithmeticSymbols:
				result = westernArithmetic;
				break;
			case EnumCharacterSet.AllAlphas:
				result = westernAlpha;
				break;
			case EnumCharacterSet.AlphaNumeric:
				result = StringTable.StringEntry082();
				break;
			case EnumCharacterSet.Currency:
				result = StringTable.StringEntry077();
				result += westernCurrency;
				result += ".";
				break;
			case EnumCharacterSet.Arithmetic:
				result = StringTable.StringEntry077();
				result += westernArithmetic;
				result += westernComparison;
				break;
			case EnumCharacterSet.AllCharacters:
				result = LookupLanguageChars(lang);
				break;
			case EnumCharacterSet.PhoneNumber:
				// Thai phone numbers accept Thai digits as well as Western digits; other languages
				// take the digits from the string table.
				result = lang == Language.Thai ? numbersThai : StringTable.StringEntry077();
				result += westernPhoneNumber;
				break;
			}
			return result;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
        internal static string LookupLanguageChars(Language lang)
		{
			var result = string.Empty;			
			// A language absent from the map gives an empty string instead of throwing.
			if (!languageMap.TryGetValue(lang, out result))
			{
				return string.Empty;
			}
			return result;
		}
		/// <summary>
		/// Calculate the extra characters specific to the language.
		/// </summary>
		/// <param name="language">the language requested (e.g., Greek or Thai)</param>
		/// <returns>string with the charset extra characters</returns>
		private static string CalculateExtraChars(Language language)
		{
			// Keeps the characters of this language that appear in no other language's entry.
			// Languages with an empty entry remove nothing, and a language sharing an entry with
			// another (for example several map to the same string) would come out empty.
			IEnumerable<char> extraChars = languageMap[language];
			foreach (var v in languageMap)
			{
				if (v.Key != language)
				{
					extraChars = extraChars.Except(v.Value);
				}
			}
			return new string(extraChars.ToArray());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal string GetCharacterString()
		{
			return m_Charset;
		}

		/// <summary>
		/// Set a character set.
		/// </summary>
		/// <param name="handle"></param>
		/// <param name="updateCharSet"></param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void SendToWorker(IntPtr handle, bool updateCharSet)
		{
			lock (m_lock)
			{
				// Sends nothing when neither the caller forces it nor a local change is pending,
				// so repeated calls with an unchanged set skip the native calls.
				if (updateCharSet || m_charSetChanged)
				{
					int status = WorkerImports.WorkerSetCharacterSetString(handle, this.GetCharacterString());
					if (status != 0)
					{
						throw ErrorFactory.CreateException(status);
					}
					// The numeric kind is sent after the character string, so the engine receives
					// both; on a non-zero status the call throws before m_charSetChanged is
					// cleared, so the next call resends everything.
					status = WorkerImports.WorkerSetCharacterSetLong(handle, (int)(this.m_EnumValue));
					if (status != 0)
					{
						throw ErrorFactory.CreateException(status);
					}
					var languages = this.m_Languages.ToArray();
					var intList = new int[languages.Length];
					for (int i = 0; i < languages.Length; i++)
					{
						intList[i] = (int)languages[i];
					}
					status = WorkerImports.WorkerSetCharacterSetLanguages(handle, intList, m_Languages.Count);
					if (status != 0)
					{
						throw ErrorFactory.CreateException(status);
					}
					// Cleared only after all three native calls succeed; a throw part way leaves
					// the flag set so the whole set is sent again.
					m_charSetChanged = false;
				}
			}
		}
		/// <summary>
		/// Retrieve the character set from the worker.
		/// </summary>
		/// <param name="handle"></param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void LoadFromWorker(IntPtr handle)
		{
			lock (m_lock)
			{
			int status;
			// mode stays 0, which is Custom, when the engine reports an unknown set, so the string
			// is read back instead.
			int mode = 0;
			bool known;
			status = WorkerImports.WorkerCharacterSetIsKnown(handle, out known);
			if (status != 0)
			{
				throw ErrorFactory.CreateException(status);
			}
			if (known)
			{
				status = WorkerImports.WorkerGetCharacterSetType(handle, out mode);
				if (status != 0)
				{
					throw ErrorFactory.CreateException(status);
				}
			}
			int count;
			status = WorkerImports.WorkerGetCharacterSetLanguageCount(handle, out count);
			if (status != 0)
			{
				throw ErrorFactory.CreateException(status);
			}
			var language = new int[count];
			status = WorkerImports.WorkerGetCharacterSetLanguages(handle, language, count);
			if (status != 0)
			{
				throw ErrorFactory.CreateException(status);
			}
			var reslanguage = new Language[language.Length];
			for (int i = 0; i < language.Length; i++)
			{
				reslanguage[i]=(Language)language[i];
			}

			// For a built-in kind the characters are rebuilt here from the kind and languages
			// rather than read back, then written to the engine so its string matches what this
			// object holds.
			if (mode != (int)EnumCharacterSet.Custom)
			{
				ApplyKindForLanguages((EnumCharacterSet)mode, reslanguage);

                // Need to reset the 'custom' string in the worker in case its internal character set
                // changes when the language set is changed
                status = WorkerImports.WorkerSetCharacterSetString(handle, this.GetCharacterString());
                if (status != 0)
                {
                    throw ErrorFactory.CreateException(status);
                }
            }
			else
			{
				string address;
				status = WorkerImports.WorkerGetCharacterSetString(handle, out address);
				if (status != 0)
				{
					throw ErrorFactory.CreateException(status);
				}
				// For Custom the engine's string is taken as is and tagged with the engine's
				// languages, without language validation.
				ApplyCharactersForLanguages(address, reslanguage);
			}
				// The object now mirrors the engine, so nothing is pending to send.
				m_charSetChanged = false;
			}
		}
	}
}
