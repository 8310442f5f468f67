/*
 * Argument checks that throw the standard argument exceptions. Messages for range and equality
 * failures come from the assembly's localized string resources.
 */
#pragma warning disable 1591
namespace Drarivan.PdfXpressSdk {
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

using System.Security;


using Drarivan.PdfXpressSdk;

internal class PdfxAssert {

	//This method has no effect if minimumValue <= actual value <= maximumValue.
	internal static void IsInRangeInclusive(string parameterName, IComparable actualValue, IComparable minimumValue, IComparable maximumValue) {
        
		// The resource manager is built on every call, even when the value is in range.
		ResourceManager rm = new ResourceManager("Drarivan.PdfXpressSdk.Strings", Assembly.GetExecutingAssembly());
        
		// Both bounds are inclusive: with bounds 1 and 10, the values 1 and 10 pass while 0 and 11
		// throw.
		if ( -1 == actualValue.CompareTo(minimumValue)  ||  1 == actualValue.CompareTo(maximumValue) ) {
			throw new ArgumentOutOfRangeException(
			parameterName,
			actualValue,
			String.Format(
			NumberFormatInfo.CurrentInfo,
			rm.GetString("argumentOutOfRangeInclusiveFormatString", CultureInfo.CurrentUICulture),
			minimumValue, maximumValue)); }
	}
	
	//This method has no effect if expectedValue is equal to actualValue.
	internal static void AreEqual(string parameterName, IComparable actualValue, IComparable expectedValue) {

		ResourceManager rm = new ResourceManager("Drarivan.PdfXpressSdk.Strings", Assembly.GetExecutingAssembly());

		// Equals on boxed values requires matching types, so an int 1 compared against a long 1
		// counts as unequal.
		if (!expectedValue.Equals(actualValue) ) {
			throw new ArgumentException(
			String.Format(
			NumberFormatInfo.CurrentInfo,
			rm.GetString("argumentValueIsUnexpectedFormatString", CultureInfo.CurrentUICulture),
			expectedValue, actualValue),
			parameterName); }
	}
	//Determines whether the parameter is null
	internal static void IsNotNull(string parameterName, object parameter) {
		
		if (parameter == null) 
			throw new ArgumentNullException(parameterName);
    }
	
	//Determines whether the enum type contains the parameter
	internal static void IsMemberOf(Type enumType, String parameterName, object parameter) {
		
		// A type that is not an enum passes without any check. For an undefined value, ToString
		// gives its number, which int.Parse turns into the reported value.
		if (enumType.IsEnum && !Enum.IsDefined( enumType, parameter ) )
			throw new InvalidEnumArgumentException(parameterName, int.Parse(parameter.ToString()), enumType );
    }	
}
}
#pragma warning restore 1591
