/*
 * Stands in for the update-history fetcher in the console, where every request throws
 * NotSupportedException.
 */
using System;
using Maperitive.Updating;

namespace Maperitive.Console.DummyImplementations
{
    public class DummyAppUpdatesInfoFetcher : IAppUpdatesInfoFetcher
    {
        #region IAppUpdatesInfoFetcher Members

        public AppReleasesData FetchUpdateHistory()
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
