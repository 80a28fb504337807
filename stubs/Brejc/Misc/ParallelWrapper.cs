// Stand-in for the missing Brejc library: runs loops in parallel (System.Threading.Tasks) or, when switched off, in sequence.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brejc.Misc
{
    public static class ParallelWrapper
    {
        private static bool parallelProcessing = true;

        public static void SetParallelProcessingMode(bool parallel)
        {
            parallelProcessing = parallel;
        }

        /// <summary>In sequential mode the body gets a null loop state.</summary>
        public static void ForEach<TSource, TLocal>(
            IEnumerable<TSource> source,
            ParallelOptions options,
            Func<TLocal> localInit,
            Func<TSource, ParallelLoopState, TLocal, TLocal> body,
            Action<TLocal> localFinally)
        {
            if (parallelProcessing)
            {
                Parallel.ForEach(source, options, localInit, body, localFinally);
                return;
            }

            TLocal local = localInit();
            try
            {
                foreach (TSource item in source)
                {
                    local = body(item, null, local);
                }
            }
            finally
            {
                localFinally(local);
            }
        }
    }
}
