using System;

using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Util;

namespace SyriFen.Search.Engine
{
    /// <summary>
    /// Engine-wide options of the search library, set once per process before the first job:
    /// the index format and the analyzer. CdtSearchWrapper splits every text into lower-case words
    /// itself, so the analyzer only has to split at the spaces between them.
    /// </summary>
    internal class DtsSearchInterface
    {
        internal static readonly LuceneVersion Version = LuceneVersion.LUCENE_48;

        private static Analyzer analyzer = null;

        public static void Init()
        {
            lock (typeof(DtsSearchInterface))
            {
                if (analyzer == null)
                {
                    analyzer = new WhitespaceAnalyzer(Version);
                }
            }
        }

        public static Analyzer Analyzer
        {
            get
            {
                lock (typeof(DtsSearchInterface))
                {
                    return analyzer;
                }
            }
        }
    }
}
