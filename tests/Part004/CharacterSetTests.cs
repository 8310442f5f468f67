/*
 * Tests the OCR character set: its factories, adding and removing characters, copying, and the
 * rules for languages. A set from the Digits factory starts as a known set in WesternEuropean and
 * stops being known once characters are added. Languages combine only within a group, and a
 * refused language change leaves the set's language as it was.
 */
using System;
using Drarivan.SmartZoneOCRSdk;
using Xunit;

namespace Drarivan.Tests.Part004
{
    public class CharacterSetTests
    {
        [Fact]
        public void FactoriesAddRemoveContainsAndCopy()
        {
            var set = CharacterSet.Digits;
            Assert.True(set.IsKnownCharacterSet);
            Assert.Equal(Language.WesternEuropean, set.Language);

            // Each character of the string is added, the space included, and the change ends the
            // known-set state.
            set.Add("b a");
            Assert.True(set.Contains('a') && set.Contains(' ') && set.Contains('b'));
            Assert.False(set.IsKnownCharacterSet);

            // Removing nothing keeps every character, white space included.
            set.Remove("");
            Assert.True(set.Contains(' '));
            set.Remove("a");
            Assert.False(set.Contains('a'));
            Assert.True(set.Contains('b'));

            // The copy constructor gives a set that contains the same characters and compares
            // equal to its source.
            var several = new CharacterSet();
            several.SetMultipleLanguages(new[] { Language.English, Language.German });
            several.Add("xyz");
            var copy = new CharacterSet(several);
            Assert.True(copy.Contains('x'));
            Assert.Equal(several, copy);
            // Setting a single language replaces the whole language list with just that one
            // language.
            set.Language = Language.German;
            Assert.Equal(new[] { Language.German }, set.GetMultipleLanguages());
        }

        [Fact]
        public void SetMultipleLanguagesKeepsLanguagesOfOneGroupTogether()
        {
            var set = CharacterSet.Digits;

            // English, German and Russian are accepted together, and the list reads back in the
            // order given.
            Assert.True(set.SetMultipleLanguages(new[] { Language.English, Language.German, Language.Russian }));
            Assert.Equal(new[] { Language.English, Language.German, Language.Russian }, set.GetMultipleLanguages());

            // Thai and Vietnamese go with WesternEuropean only, in either order; other groups never mix.
            Assert.True(set.SetMultipleLanguages(new[] { Language.WesternEuropean, Language.Thai }));
            Assert.True(set.SetMultipleLanguages(new[] { Language.Vietnamese, Language.WesternEuropean }));
            Assert.False(set.SetMultipleLanguages(new[] { Language.English, Language.Greek }));
            Assert.False(set.SetMultipleLanguages(new[] { Language.Japanese, Language.Korean }));
            Assert.False(set.SetMultipleLanguages(new[] { Language.English, Language.Thai }));
            // An empty list is refused, and so is a 71-element list.
            Assert.False(set.SetMultipleLanguages(new Language[0]));
            Assert.False(set.SetMultipleLanguages(new Language[71]));

            // A refused call leaves the set as it was.
            Assert.Equal(new[] { Language.Vietnamese, Language.WesternEuropean }, set.GetMultipleLanguages());
        }

        [Fact]
        public void UnsupportedCombinationsAreRefusedWithTheirMessages()
        {
            var digits = CharacterSet.Digits;
            // The refused assignment throws with the language named in its message and keeps the
            // old language.
            var e = Assert.Throws<InvalidOperationException>(() => digits.Language = Language.Japanese);
            Assert.Contains("Japanese", e.Message);
            Assert.Equal(Language.WesternEuropean, digits.Language);

            var japanese = new CharacterSet();
            japanese.Language = Language.Japanese;
            // A set switched to Japanese refuses the Latin character 'a'.
            Assert.Throws<InvalidOperationException>(() => japanese.Add("a"));

            var greek = new CharacterSet();
            greek.Language = Language.Greek;
            // Adding a Greek set into a default set fails with Greek named in the message. Adding
            // 'q' to the Greek set fails with the character quoted.
            e = Assert.Throws<InvalidOperationException>(() => new CharacterSet().Add(greek));
            Assert.Contains("Greek", e.Message);
            e = Assert.Throws<InvalidOperationException>(() => greek.Add("q"));
            Assert.Contains("'q'", e.Message);
        }
    }
}
