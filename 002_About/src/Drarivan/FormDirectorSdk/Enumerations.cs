using System;
using System.ComponentModel;

namespace Drarivan.FormDirectorSdk
{
    /// <summary>
    /// This enum controls the amount of error information an error object
    /// will contain.
    /// </summary>
    [Browsable(true)]
    public enum ErrorLevel
    {
        /// <summary>
        /// Members take implicit values 0, 1, 2 in declared order, so reordering or inserting
        /// changes stored or compared values.
        /// </summary>
        Production,
        Development,
        Detailed,
        Verbose = Detailed
    }

    [Obsolete("This enum is deprecated for FormDirector.")]
    public enum EvaluationMode
    {
        Automatic = 0,
        Timeout = 1
    }
}
