namespace Ralnedex.GenomeStudio.ColumnPlugin
{
    /// <summary>
    /// A minimal interface that plugins may use to obtain information
    /// about a sample and chromosome
    /// </summary>
    public interface ISampleAndChromosomeData
    {
        /// <summary>
        /// Gets the name of the project with which this data is associated
        /// </summary>
        string ProjectName { get; }

        /// <summary>
        /// Gets the number of SNPs found in this data set
        /// </summary>
        int NumberOfSNPs { get; }

        /// <summary>
        /// Gets the number of samples found in this data set
        /// </summary>
        int NumberOfSamples { get; }

        /// <summary>
        /// Gets the name of the sample with which this data is associated
        /// </summary>
        string SampleName { get; }

        /// <summary>
        /// Gets the number of SNPs contained in this data set.
        /// </summary>
        int NumberOfSnpRecord { get; }

        /// <summary>
        /// Gets a SNP record by index from this data set
        /// </summary>
        /// <param name="snpIndex">Index of SNP to get</param>
        /// <returns>The SNP record, or null if unavailable</returns>
        ISNPRecord GetSNPRecord(int snpIndex);
    }
}
