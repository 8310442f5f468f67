/*
 * Decides whether a data item type string is accepted. Null and empty pass, as does a string that
 * starts with one fixed prefix, exactly matches an entry of exactTypes, or starts with an entry of
 * prefixTypes.
 */
using System;
using TextResources;

#pragma warning disable 1591
#pragma warning disable 1572
#pragma warning disable 1573
#pragma warning disable 1574

namespace About
{
    internal class DataTypeValidator
    {
        /// <summary>
        /// The private constructor keeps this type static-only.
        /// </summary>
        private DataTypeValidator()
        {}

        private static readonly string[] exactTypes = new string[]
		{
			TextTable.GetString14(),
			TextTable.GetString15(),
			TextTable.GetString16(),
			TextTable.GetString17(),
			TextTable.GetString18(),
			TextTable.GetString19(),
			TextTable.GetString20(),
			TextTable.GetString21(),
			TextTable.GetString22(),
			TextTable.GetString23(),
		};
		private static readonly string[] prefixTypes = new string[]
		{
			TextTable.GetString24(),
			TextTable.GetString25(),
			TextTable.GetString26(),
		};

		/// Determines whether a data item type is supported.
		///
		internal static bool IsValid(string l)
		{
			// Null and empty are accepted as the absence of a type.
			if (string.IsNullOrEmpty(l))
			{
				return true;
			}

			if (l.StartsWith(TextTable.GetString13(), StringComparison.Ordinal))
			{
				return true;
			}

			foreach (string transform in exactTypes)
			{
				// Comparison is ordinal, so letter case matters and a type that differs only in
				// case is rejected.
				if (String.Compare(l, transform, StringComparison.Ordinal) == 0)
				{
					return true;
				}
			}

			foreach (string clippingType in prefixTypes)
			{
				if (l.StartsWith(clippingType, StringComparison.Ordinal))
				{
					return true;
				}
			}

			return false;
		}
    }
}
