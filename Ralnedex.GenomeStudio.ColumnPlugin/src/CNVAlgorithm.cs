using System;
using System.Collections.Generic;
namespace Ralnedex.GenomeStudio.ColumnPlugin
{
    /// <summary>
    /// Definition of the CNV plugin class
    /// </summary>
    public abstract class CNVAlgorithm : MarshalByRefObject
    {
        /// <summary>
        /// Evaluates sample and chromosome data and returns the CNV regions to be bookmarked
        /// </summary>
        /// <param name="projectData">Project data contained in a plugin</param>
        /// <returns></returns>
        public abstract List<CNVBookmarkRegion> EvaluateCNVAlgorithm(ISampleAndChromosomeData2 projectData);

        /// <summary>
        /// Name of the cnv plugin column
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Optional algorithm properties
        /// </summary>
        public virtual Object AlgorithmProperties
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Author of the plugin
        /// </summary>
        public virtual string Author
        {
            get { return ""; }
        }

        /// <summary>
        /// Version of the plugin
        /// </summary>
        public virtual string Version
        {
            get { return ""; }
        }

        /// <summary>
        /// The company or institution for whom/which the plugin was written
        /// </summary>
        public virtual string Company
        {
            get { return ""; }
        }

        /// <summary>
        /// Optional URL field
        /// </summary>
        public virtual string Url
        {
            get { return ""; }
        }

        /// <summary>
        /// Description of the plugin
        /// </summary>
        public virtual string Description
        {
            get { return "No description provided"; }
        }

        /// <summary>
        /// Date the plugin was created
        /// </summary>
        public virtual string CreateDate
        {
            get { return ""; }
        }

    }
}
