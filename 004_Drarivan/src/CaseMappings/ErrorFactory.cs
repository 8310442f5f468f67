using System;
using System.Globalization;
using Drarivan.SmartZoneOCRSdk;

namespace CaseMappings
{
   /// <summary>
   /// Turns a nonzero status of an engine call into the exception the caller throws.
   /// </summary>
   static class ErrorFactory
   {
      internal static Exception CreateException(int status)
      {
         return new InternalException(status.ToString(CultureInfo.InvariantCulture), null);
      }
   }
}
