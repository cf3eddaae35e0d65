using System;
using System.Collections.Generic;

namespace Ralnedex.GenomeStudio.ColumnPlugin
{
    /// <summary>
    /// Sample and chromosome data on which column plugins operate 
    /// </summary>
    [Serializable]
    public class SampleAndChromosomeData : ISampleAndChromosomeData
    {
        /// <summary>
        /// Index of sample that gave rise to this dataset
        /// </summary>
        private int _sampleIndex;
        /// <summary>
        /// String name of project that has this sample
        /// </summary>
        private string _projectName;
        /// <summary>
        /// Number of SNPS in the manifest
        /// </summary>
        private int _numberOfSNPS;
        /// <summary>
        /// Number of samples in project
        /// </summary>
        private int _numberOfSamples;
        /// <summary>
        /// String name of sample which gave rise to this data
        /// </summary>
        private string _sampleName;

        /// <summary>
        /// Array of SNP record data
        /// </summary>
        public List<SNPPluginRecord> recordList = new List<SNPPluginRecord>();

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="sampleIndex"></param>
        /// <param name="projectName"></param>
        /// <param name="numberOfSNPS"></param>
        /// <param name="numberOfSamples"></param>
        /// <param name="sampleName"></param>
        public SampleAndChromosomeData(int sampleIndex, string projectName, int numberOfSNPS, int numberOfSamples, string sampleName)
        {
            _sampleIndex = sampleIndex;
            _projectName = projectName;
            _numberOfSNPS = numberOfSNPS;
            _numberOfSamples = numberOfSamples;
            _sampleName = sampleName;
        }

        /// <summary>
        /// Maps the string name of the project with which this data is associated
        /// </summary>
        string ISampleAndChromosomeData.ProjectName
        {
            get 
            {
                return this._projectName;
            }
        }

        /// <summary>
        /// Maps the number of SNPs found in this data set
        /// </summary>
        int ISampleAndChromosomeData.NumberOfSNPs
        {
            get
            {
                return this._numberOfSNPS;
            }
        }

        /// <summary>
        /// Maps the number of samples found in this data set
        /// </summary>
        int ISampleAndChromosomeData.NumberOfSamples
        {
            get 
            { 
                return this._numberOfSamples; 
            }
        }

        /// <summary>
        /// Maps the sample name with which this data is associated
        /// </summary>
        string ISampleAndChromosomeData.SampleName
        {
            get 
            {
                return this._sampleName;
            }
        }

        /// <summary>
        /// Maps the number of SNPS found in this data set
        /// </summary>
        int ISampleAndChromosomeData.NumberOfSnpRecord
        {
            get
            {
                return this.recordList.Count;
            }
        }

        /// <summary>
        /// Gets a SNP record by index from this data set
        /// </summary>
        /// <param name="snpIndex">Index of SNP to get</param>
        /// <returns>The SNP record, or null if unavailable</returns>
        ISNPRecord ISampleAndChromosomeData.GetSNPRecord(int snpIndex)
        {
            if (snpIndex < 0 || snpIndex >= this.recordList.Count)
            {
                return null;
            }
            return this.recordList[snpIndex];
        }
    }
}
