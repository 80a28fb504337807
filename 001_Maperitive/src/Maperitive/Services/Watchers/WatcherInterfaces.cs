// File watchers that reload map sources and rulesets when their files change.
using System;
using Karta.RenderingRules;

namespace Maperitive.Services
{
    public interface IUpdateWatcher : IDisposable
    {
        void Start();
    }
}

namespace Maperitive.Services.Watchers
{
    using Brejc.Common.Misc;

    public interface IUpdateWatcherFactory : IFactory
    {
        /// <summary>
        /// The caller chooses the watcher type as T, and the registry stores the result as an
        /// IUpdateWatcher.
        /// </summary>
        T CreateRenderingRulesFileUpdateWatcher<T>(string fileName, IRenderingRuleset rules);
    }
}
