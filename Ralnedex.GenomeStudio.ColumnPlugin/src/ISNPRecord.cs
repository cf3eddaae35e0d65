namespace Ralnedex.GenomeStudio.ColumnPlugin
{
    /// <summary>
    /// A minimal interface that plugins may use to obtain information
    /// about a SNP
    /// </summary>
    public interface ISNPRecord
    {
        /// <summary>
        /// Gets the raw x value for this SNP
        /// </summary>
        float RawX { get; }

        /// <summary>
        /// Gets the raw y value for this SNP
        /// </summary>
        float RawY { get; }

        /// <summary>
        /// Gets the normalized X value for this SNP
        /// </summary>
        float NormX { get; }

        /// <summary>
        /// Gets the normalized Y value for this SNP
        /// </summary>
        float NormY { get; }

        /// <summary>
        /// Gets the heterozigote frequency for this SNP
        /// </summary>
        float HetFreq { get; }

        /// <summary>
        /// Gets the chromosome position for this SNP
        /// </summary>
        int ChromosomePosition { get; }

        /// <summary>
        /// Gets the string chromosome value for this SNP
        /// </summary>
        string Chromosome { get; }

        /// <summary>
        /// Gets the genotyping call for this SNP
        /// </summary>
        GenotypeCall Call { get; }

        /// <summary>
        /// Provides access to cluster information pertinent to this SNP
        /// for the AA genotype.
        /// </summary>
        IClusterPosition ClusterPositionAA { get; }
        /// <summary>
        /// Provides access to cluster information pertinent to this SNP
        /// for the AB genotype.
        /// </summary>
        IClusterPosition ClusterPositionAB { get; }
        /// <summary>
        /// Provides access to cluster information pertinent to this SNP
        /// for the BB genotype.
        /// </summary>
        IClusterPosition ClusterPositionBB { get; }
    }
}
