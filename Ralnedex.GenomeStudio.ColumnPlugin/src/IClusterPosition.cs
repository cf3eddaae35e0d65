namespace Ralnedex.GenomeStudio.ColumnPlugin
{
    /// <summary>
    /// A minimal interface that plugins may use to obtain information
    /// about a sample and chromosome object
    /// </summary>
    public interface IClusterPosition
    {
        /// <summary>
        /// Gets the R Mean value for a cluster
        /// </summary>
        float RMean { get; }
        /// <summary>
        /// Gets the Theta Mean value for a cluster
        /// </summary>
        float ThetaMean { get; }
        /// <summary>
        /// Gets the R Dev value for a cluster
        /// </summary>
        float RDev { get; }
        /// <summary>
        /// Gets the theta dev value for a cluster
        /// </summary>
        float ThetaDev { get; }
    }
}
