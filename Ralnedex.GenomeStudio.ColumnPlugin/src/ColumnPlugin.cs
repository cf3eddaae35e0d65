using System;
using System.Collections.Generic;

namespace Ralnedex.GenomeStudio.ColumnPlugin
{
    /// <summary>
    /// Definition of the column plugin class
    /// </summary>
    public abstract class ColumnPlugin : MarshalByRefObject
    {

        /// <summary>
        /// Evaluates a sample's genotyping calls and calculates result.
        /// 
        /// </summary>
        /// <param name="projectData">Project data contained in a plugin</param>
        /// <returns>Plugin result list</returns>
        public abstract List<float> EvaluateAlgorithm(ISampleAndChromosomeData2 projectData);

        /// <summary>
        /// Get the plugin column's name
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Optional property to maintain by the plugin
        /// </summary>
        public virtual Object AlgorithmProperties
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Plugin author to be displayed in the plugin menu
        /// </summary>
        public virtual string Author
        {
            get { return ""; }
        }

        /// <summary>
        /// Plugin version to be displayed in the plugin menu
        /// </summary>
        public virtual string Version
        {
            get { return ""; }
        }

        /// <summary>
        /// Plugin author institution to be displayed in the plugin menu
        /// </summary>
        public virtual string Company
        {
            get { return ""; }
        }

        /// <summary>
        /// Optional url that can be connected to the plugin
        /// </summary>
        public virtual string Url
        {
            get { return ""; }
        }

        /// <summary>
        /// Brief description of the plugin to be displayed in the plugin menu
        /// </summary>
        public virtual string Description
        {
            get { return "No description provided"; }
        }

        /// <summary>
        /// Plugin creation date to be displayed in the plugin menu
        /// </summary>
        public virtual string CreateDate
        {
            get { return ""; }
        }

        /// <summary>
        /// Default name of plugin after the Import of the plugin script
        /// </summary>
        public virtual string DefaultColumnName
        {
            get { return ""; }
        }

    }
}
