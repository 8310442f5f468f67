using System;
using Drarivan.SmartZoneOCRSdk;
using Xunit;

namespace Drarivan.Tests.Part004
{
    public class CharacterSetTests
    {
        [Fact]
        public void SetMultipleLanguagesKeepsLanguagesOfOneGroupTogether()
        {
            var set = CharacterSet.Digits;

            Assert.True(set.SetMultipleLanguages(new[] { Language.English, Language.German, Language.Russian }));
            Assert.Equal(new[] { Language.English, Language.German, Language.Russian }, set.GetMultipleLanguages());

            // Thai and Vietnamese go with WesternEuropean only, in either order; other groups never mix.
            Assert.True(set.SetMultipleLanguages(new[] { Language.WesternEuropean, Language.Thai }));
            Assert.True(set.SetMultipleLanguages(new[] { Language.Vietnamese, Language.WesternEuropean }));
            Assert.False(set.SetMultipleLanguages(new[] { Language.English, Language.Greek }));
            Assert.False(set.SetMultipleLanguages(new[] { Language.Japanese, Language.Korean }));
            Assert.False(set.SetMultipleLanguages(new[] { Language.English, Language.Thai }));
            Assert.False(set.SetMultipleLanguages(new Language[0]));
            Assert.False(set.SetMultipleLanguages(new Language[71]));

            // A refused call leaves the set as it was.
            Assert.Equal(new[] { Language.Vietnamese, Language.WesternEuropean }, set.GetMultipleLanguages());
        }
    }
}
