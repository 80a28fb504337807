// Stand-in for the missing Brejc.Common library: the current time, as a service.
using System;

namespace Brejc.Common.Misc
{
    public interface ITimeService
    {
        DateTime CurrentTime { get; }
    }

    public class TimeService : ITimeService
    {
        public DateTime CurrentTime
        {
            get { return DateTime.Now; }
        }
    }
}
