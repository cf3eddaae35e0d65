using System;

namespace Ralnedex.GenomeStudio.ColumnPlugin
{
    /// <summary>
    /// A structure use to return CNV bookmark regions as a List of CNVBookmarkRegions
    /// </summary>
    [Serializable]
    public struct CNVBookmarkRegion
    {
        /// <summary>
        /// Chromosome as a string like "1" or "X".
        /// </summary>
        public string chr;
        /// <summary>
        /// Starting position of chromosome bookmark, 0-based.
        /// </summary>
        public int start;
        /// <summary>
        /// Ending position of chromosome bookmark, half open open eg. [0-based, IE not included)
        /// </summary>
        public int stop;
        /// <summary>
        /// A float value that can be used for an score or linear representation on a graph
        /// </summary>
        public float value;
        /// <summary>
        /// A float value for the confidence or probability for the estimated CNV region
        /// </summary>
        public float confidence;
        /// <summary>
        /// A string comment about the CNV region (perhaps the estimated copy number)
        /// </summary>
        public string comment;
    }
}
