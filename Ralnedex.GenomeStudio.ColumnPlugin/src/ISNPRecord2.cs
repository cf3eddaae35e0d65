namespace Ralnedex.GenomeStudio.ColumnPlugin
{
    /// <summary>
    /// An advanced interface which a plugin may use to access more detailed
    /// information about a SNP.
    /// </summary>
    public interface ISNPRecord2 : ISNPRecord
    {
        /// <summary>
        /// The name of the SNP
        /// </summary>
        string SNPName { get; }

        /// <summary>
        /// Gets and sets the log R-Ratio for this SNP
        /// </summary>
        float LogR { get; set; }

        /// <summary>
        /// Gets and sets the B-Allele Freq for this SNP
        /// </summary>
        float BAlleleFreq { get; set; }

        /// <summary>
        /// Returns true if this is an intensity-only SNP
        /// </summary>
        bool IntensityOnly { get; set; }

        /// <summary>
        /// Returns the plugin friendly fraction of A alleles for this SNP
        /// </summary>
        float FracA { get; set; }
        
        /// <summary>
        /// Returns the plugin friendly fraction of C alleles for this SNP
        /// </summary>
        float FracC { get; set; }
        
        /// <summary>
        /// Returns the plugin friendly fraction of G alleles for this SNP
        /// </summary>
        float FracG { get; set; }
        
        /// <summary>
        /// Returns the plugin friendly fraction of T alleles for this SNP
        /// </summary>
        float FracT { get; set; }
        
        /// <summary>
        /// Gets/sets an auxillary value for analysis extensions. Default is zero
        /// </summary>
        int AuxValue { get; set; }

        /// <summary>
        /// Gets the expected number of clusters for a SNP, if manifest provided some indication.
        /// Default is zero.
        /// </summary>
        byte ExpectedNumberOfClusters { get; set; }

        /// <summary>
        /// The minor allele frequency, according to the manifest. If not available,
        /// must be zero.
        /// </summary>
        float MinorFrequency { get; set; }

        /// <summary>
        /// Whether the marker is in a CNV region.
        /// </summary>
        bool MarkerInCNVRegion { get; set; }

        /// <summary>
        /// The GenTrain Score, which is the option used for many columns, so therefore a legacy method
        /// </summary>
        float GenTrainScore { get; set; }
    }
}
