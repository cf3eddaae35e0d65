/*
 * Part of the host stand-in: the host's side of the SDK, one sample handed to a CNV plug-in as an
 * ISampleAndChromosomeData2. Progress calls print to the console, where the host shows them.
 */
using System;
using Ralnedex.GenomeStudio.ColumnPlugin;

namespace PluginHost
{
    public class HostSample : SampleAndChromosomeData, ISampleAndChromosomeData2
    {
        private readonly string _sampleId;
        private readonly string _gender;

        /// <summary>
        /// numberOfSNPs is the count the plug-in loops over; recordList holds that many SNPRecord2.
        /// </summary>
        public HostSample(int numberOfSNPs, string sampleId, string gender)
            : base(0, "PluginHost", numberOfSNPs, 1, sampleId)
        {
            _sampleId = sampleId;
            _gender = gender;
        }

        public string SampleID
        {
            get { return _sampleId; }
        }

        public string Gender
        {
            get { return _gender; }
        }

        public ISNPRecord2 GetSNPRecordV2(int snpIndex)
        {
            return ((ISampleAndChromosomeData)this).GetSNPRecord(snpIndex) as ISNPRecord2;
        }

        public void UpdateProgressPercent(int progressPercent)
        {
            Console.WriteLine("Progress: " + progressPercent + "%");
        }

        public void UpdateProgressMessage(string progressMessage)
        {
            Console.WriteLine(progressMessage);
        }
    }
}
