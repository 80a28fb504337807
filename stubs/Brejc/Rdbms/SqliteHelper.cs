// Stand-in for the missing Brejc library: deploys the SQLite assembly for the platform. Mono.Data.Sqlite needs nothing deployed.
using log4net;

namespace Brejc.Rdbms
{
    public static class SqliteHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SqliteHelper));

        /// <summary>Does nothing: Mono.Data.Sqlite comes with Mono and uses the system's libsqlite3.</summary>
        public static void DeployAssembly(string libDirectory, string appRootDirectory)
        {
            Log.DebugFormat("SQLite: Mono.Data.Sqlite needs nothing deployed (lib '{0}', app root '{1}').", libDirectory, appRootDirectory);
        }
    }
}
