// Stand-in for the missing Brejc.DemLibrary library: the registry of DEM sources and the active one.
using System;
using System.Collections.Generic;
using System.Linq;
using Brejc.DemLibrary.Srtm;
using Brejc.DemLibrary.SrtmV3;
using Brejc.DemLibrary.ViewfinderPanoramas;
using Brejc.Rasters;

namespace Brejc.DemLibrary
{
    [Serializable]
    public class DemException : Exception
    {
        public DemException(string message)
            : base(message)
        {
        }
    }

    public interface IDemSourcesRegistry
    {
        IRasterSource ActiveSource { get; }

        void SetActiveSource(string sourceId);
    }

    public class DemSourcesRegistry : IDemSourcesRegistry
    {
        private readonly List<IRasterSource> sources;
        private IRasterSource activeSource;

        public DemSourcesRegistry(NasaSrtm1Source srtm1, NasaSrtm3Source srtm3, NasaSrtmV3R1Source srtmV3R1, NasaSrtmV3R3Source srtmV3R3, AlpsDem1Source alps1)
            : this(new IRasterSource[] { srtmV3R3, srtmV3R1, srtm3, srtm1, alps1 })
        {
        }

        /// <summary>
        /// Registers the sources; the first one is active.
        /// </summary>
        public DemSourcesRegistry(IEnumerable<IRasterSource> sources)
        {
            this.sources = sources.ToList();
            this.activeSource = this.sources.FirstOrDefault();
        }

        public IRasterSource ActiveSource
        {
            get { return this.activeSource; }
        }

        public void SetActiveSource(string sourceId)
        {
            IRasterSource source = this.sources.FirstOrDefault(s => string.Equals(s.SourceId, sourceId, StringComparison.OrdinalIgnoreCase));
            if (source == null)
            {
                throw new DemException(string.Format(
                    "Unknown DEM source '{0}' (known: {1})", sourceId, string.Join(", ", this.sources.Select(s => s.SourceId))));
            }

            this.activeSource = source;
        }
    }
}
