namespace Ralnedex.GenomeStudio.ColumnPlugin
{
    public interface ISampleAndChromosomeData2 : ISampleAndChromosomeData
    {
        /// <summary>
        /// Plugin-friendly sample ID value
        /// </summary>
        string SampleID { get; }

        /// <summary>
        /// Plugin-friendly sample gender value
        /// </summary>
        string Gender { get; }

        /// <summary>
        /// Returns a SNPRecord2 entry.
        /// </summary>
        /// <param name="snpIndex">The index of the desired SNP</param>
        /// <returns>An interface to a record that contains the desired information
        /// or null if one does not exist at that index.</returns>
        ISNPRecord2 GetSNPRecordV2(int snpIndex);

        /// <summary>
        /// Update the plugin progress bar
        /// </summary>
        /// <param name="progressPercent">Value from 0=0% to 100=100%. An average percent of the sample is more ideal.</param>
        void UpdateProgressPercent(int progressPercent);

        /// <summary>
        /// Update the progress bar message
        /// </summary>
        /// <param name="progressMessage">The progress message from 0-100%</param>
        void UpdateProgressMessage(string progressMessage);
    }
}
