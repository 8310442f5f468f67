namespace Drarivan.SmartZoneOCRSdk
{
	using System.Globalization;
	using System.Resources;

	/// <summary>
	/// The message templates of Strings.resx.
	/// </summary>
	internal static class Strings
	{
		static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
					resourceManager = new ResourceManager("Drarivan.SmartZoneOCRSdk.Strings", typeof(Strings).Assembly);
				return resourceManager;
			}
		}

		internal static CultureInfo Culture { get; set; }

		internal static string CharsetIllegalChar
		{
			get { return ResourceManager.GetString("CharsetIllegalChar", Culture); }
		}

		internal static string LanguageNotSupportedForCharsetAPI
		{
			get { return ResourceManager.GetString("LanguageNotSupportedForCharsetAPI", Culture); }
		}

		internal static string LanguageNotSupportedForThatChar
		{
			get { return ResourceManager.GetString("LanguageNotSupportedForThatChar", Culture); }
		}

		internal static string CyrillicCharsNotSupported
		{
			get { return ResourceManager.GetString("CyrillicCharsNotSupported", Culture); }
		}

		internal static string CentralEuropeanCharsNotSupported
		{
			get { return ResourceManager.GetString("CentralEuropeanCharsNotSupported", Culture); }
		}

		internal static string CharsetLangCombNotSupported
		{
			get { return ResourceManager.GetString("CharsetLangCombNotSupported", Culture); }
		}

		internal static string LanguageNotSupportedWithCurrentEnumeType
		{
			get { return ResourceManager.GetString("LanguageNotSupportedWithCurrentEnumeType", Culture); }
		}

		internal static string CharsetTypeNotSupported
		{
			get { return ResourceManager.GetString("CharsetTypeNotSupported", Culture); }
		}
	}
}
