// Stand-in for the missing Karta map engine: reports an error to the user.
using System;

namespace Karta.Infrastructure
{
    public interface IErrorReporter
    {
        void ReportError(Exception ex);
    }
}
