using System;

namespace Ralnedex.GenomeStudio.ColumnPlugin
{
    /// <summary>
    /// Cluster information for one genotype (AA, BB or AB).
    /// </summary>
    [Serializable]
    public class ClusterColumnPluginPosition : IClusterPosition
    {
        /// <summary>
        /// Mean R value for cluster
        /// </summary>
        public float _rMean;
        /// <summary>
        /// Mean theta value for cluster
        /// </summary>
        public float _thetaMean;
        /// <summary>
        /// R value standard deviation for cluster
        /// </summary>
        public float _rDev;
        /// <summary>
        ///  Theta value standard deviation for cluster
        /// </summary>
        public float _thetaDev;
        /// <summary>
        /// Plugin-friendly R value mean for cluster
        /// </summary>
        float IClusterPosition.RMean
        {
            get
            {
                return _rMean;
            }
        }
        /// <summary>
        /// Plugin-friendly theta value mean for cluster
        /// </summary>
        float IClusterPosition.ThetaMean
        {
            get
            {
                return _thetaMean;
            }
        }
        /// <summary>
        /// Plugin-friendly R value std dev for cluster
        /// </summary>
        float IClusterPosition.RDev
        {
            get
            {
                return _rDev;
            }
        }
        /// <summary>
        /// Plugin-friendly theta value std dev for cluster
        /// </summary>
        float IClusterPosition.ThetaDev
        {
            get
            {
                return _thetaDev;
            }
        }
        /// <summary>
        /// Default empty constructor
        /// </summary>
        public ClusterColumnPluginPosition()
        { }
    }
}
