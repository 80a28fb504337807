/*
 * Turns a false check into a thrown exception with a message formatted in the invariant culture,
 * so script-facing code can stop on bad input in one call.
 */
using System;
using System.Globalization;
using IronPython.Runtime.Exceptions;

namespace maperipy
{
[MaperipyDocsIgnore]
public static class PythonHelper
{
    #region Public methods

    public static void Assert(bool condition, string messageFormat, params object[] args)
    {
        if (!condition)
        {
            // Formatting runs only when the condition is false.
            string message = String.Format(CultureInfo.InvariantCulture, messageFormat, args);
            throw new AssertionException(message);
        }
    }

    public static void LookupAssert(bool condition, string messageFormat, params object[] args)
    {
        if (!condition)
        {
            // Same as Assert, but the failure is raised as a LookupException.
            string message = String.Format(CultureInfo.InvariantCulture, messageFormat, args);
            throw new LookupException(message);
        }
    }

    #endregion
}
}
