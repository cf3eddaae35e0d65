using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PluginHost;
using Ralnedex.GenomeStudio.ColumnPlugin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace cnvPartition.Tests
{
    /// <summary>
    /// Makes a sample in code with a fixed random seed: probes 50 kb apart on each chromosome, noisy
    /// Log R Ratio and B Allele Freq for the copy number of each stretch.
    /// </summary>
    public class SampleBuilder
    {
        private readonly Random random = new Random(20261218);
        private readonly List<SNPRecord2> records = new List<SNPRecord2>();
        private readonly Dictionary<string, int> nextIndex = new Dictionary<string, int>();

        /// <summary>Log R Ratios of copy number / 2 in log2 and no B Allele Freq signal.</summary>
        public bool Sequencing;
        /// <summary>Log R Ratio added per unit of GC content (FracC + FracG) away from 0.45.</summary>
        public double GcWave;
        public double LrrNoise = 0.15;

        public static int Position(int index)
        {
            return 10000 + index * 50000;
        }

        public static int Index(int position)
        {
            return (position - 10000) / 50000;
        }

        /// <summary>GC content that runs as a slow wave along each chromosome.</summary>
        public static double Gc(int index)
        {
            return 0.45 + 0.2 * Math.Sin(index / 60.0);
        }

        /// <summary>
        /// Appends count probes of copy number cn to chromosome chr; homozygous gives only AA and BB
        /// calls; change edits each record last.
        /// </summary>
        public SampleBuilder Add(string chr, int count, int cn, bool homozygous = false, Action<SNPRecord2> change = null)
        {
            for (int n = 0; n < count; n++)
            {
                int index;
                nextIndex.TryGetValue(chr, out index);
                nextIndex[chr] = index + 1;

                int b = cn < 2 || homozygous || random.Next(3) < 2 ? cn * random.Next(2) : 1 + random.Next(cn - 1);
                double mean = Sequencing ? Math.Log(cn / 2.0, 2) : new[] { -3.0, -0.45, 0, 0.3, 0.75 }[cn];
                double gc = Gc(index);
                SNPRecord2 record = new SNPRecord2("rs" + (records.Count + 1));
                record.Chromosome = chr;
                record._chrPosition = Position(index);
                record._call = b == 0 ? GenotypeCall.AA : b == cn ? GenotypeCall.BB : GenotypeCall.AB;
                record.LogR = (float)(mean + LrrNoise * Gauss() + GcWave * (gc - 0.45));
                record.BAlleleFreq = Sequencing ? float.NaN : (float)Math.Min(1, Math.Max(0, (double)b / cn + 0.03 * Gauss()));
                record.GenTrainScore = 0.85f;
                record._hetFreq = 0.4f;
                record.FracC = (float)(gc / 2);
                record.FracG = (float)(gc / 2);
                if (change != null)
                {
                    change(record);
                }
                records.Add(record);
            }
            return this;
        }

        /// <summary>A one-copy loss on chromosome 1 (probes 500-699) and a gain on 2 (900-1099).</summary>
        public SampleBuilder LossAndGain()
        {
            return Add("1", 500, 2).Add("1", 200, 1).Add("1", 800, 2)
                .Add("2", 900, 2).Add("2", 200, 3).Add("2", 400, 2);
        }

        public HostSample Build(string gender = "Female", string sampleId = "S1")
        {
            HostSample sample = new HostSample(records.Count, sampleId, gender);
            sample.recordList.AddRange(records);
            return sample;
        }

        private double Gauss()
        {
            return Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
        }
    }

    /// <summary>
    /// The host's side: the plug-in loaded as the host loads it, with options set on the object
    /// that AlgorithmProperties returns, as the host's options grid sets them.
    /// </summary>
    public static class Host
    {
        public static CNVAlgorithm Plugin(params object[] nameValuePairs)
        {
            CNVAlgorithm plugin = Program.LoadPlugin();
            object options = plugin.AlgorithmProperties;
            for (int i = 0; i < nameValuePairs.Length; i += 2)
            {
                TypeDescriptor.GetProperties(options)[(string)nameValuePairs[i]].SetValue(options, nameValuePairs[i + 1]);
            }
            return plugin;
        }

        /// <summary>Runs the plug-in and describes each region as "chr:first-last=value" in probe indices.</summary>
        public static string[] Regions(CNVAlgorithm plugin, HostSample sample)
        {
            return plugin.EvaluateCNVAlgorithm(sample)
                .Select(r => r.chr + ":" + SampleBuilder.Index(r.start) + "-" + SampleBuilder.Index(r.stop) + "=" + r.value
                    + (string.IsNullOrEmpty(r.comment) ? "" : " " + r.comment))
                .ToArray();
        }
    }
}
