/*
 * Stand-in for the genotyping host program, which is not rebuilt here. It does the host's part and
 * no more: it reads one sample's SNP table, loads the CNV algorithm plug-in from
 * CNVAlgorithm/cnvPartition under its own folder, hands it the sample and prints the regions that
 * the host would turn into bookmarks.
 *
 *   mono PluginHost.exe <snp table> <sample id> <gender>
 *
 * The table is tab-separated with a header line, columns: Name, Chr, Position, GType, Log R Ratio,
 * B Allele Freq, GenTrain Score, Het Freq, FracC, FracG, IntensityOnly, Aux.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Ralnedex.GenomeStudio.ColumnPlugin;

namespace PluginHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: PluginHost.exe <snp table> <sample id> <gender>");
                return 2;
            }
            if (!File.Exists(args[0]))
            {
                Console.Error.WriteLine("error: input file not found: " + args[0]);
                return 1;
            }
            try
            {
                HostSample sample = ReadSample(args[0], args[1], args[2]);
                CNVAlgorithm plugin = LoadPlugin();
                Console.WriteLine(plugin.Name);
                foreach (CNVBookmarkRegion region in plugin.EvaluateCNVAlgorithm(sample))
                {
                    Console.WriteLine(string.Join("\t", region.chr, region.start, region.stop,
                        region.value, region.confidence, region.comment));
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
                return 1;
            }
        }

        /// <summary>
        /// Loads cnvPartition.dll from CNVAlgorithm/cnvPartition under the host's folder, as the
        /// host does, and creates its public CNVAlgorithm.
        /// </summary>
        public static CNVAlgorithm LoadPlugin()
        {
            string path = Path.Combine(Application.StartupPath, "CNVAlgorithm", "cnvPartition", "cnvPartition.dll");
            Type type = Assembly.LoadFrom(path).GetExportedTypes()
                .First(t => typeof(CNVAlgorithm).IsAssignableFrom(t) && !t.IsAbstract);
            return (CNVAlgorithm)Activator.CreateInstance(type);
        }

        /// <summary>
        /// Reads the SNP table into one SNPRecord2 a row.
        /// </summary>
        public static HostSample ReadSample(string path, string sampleId, string gender)
        {
            List<SNPRecord2> records = new List<SNPRecord2>();
            foreach (string line in File.ReadLines(path).Skip(1).Where(l => l.Trim().Length > 0))
            {
                string[] f = line.Split('\t');
                SNPRecord2 record = new SNPRecord2(f[0]);
                record.Chromosome = f[1];
                record._chrPosition = int.Parse(f[2], CultureInfo.InvariantCulture);
                record._call = (GenotypeCall)Enum.Parse(typeof(GenotypeCall), f[3]);
                record.LogR = Number(f[4]);
                record.BAlleleFreq = Number(f[5]);
                record.GenTrainScore = Number(f[6]);
                record._hetFreq = Number(f[7]);
                record.FracC = Number(f[8]);
                record.FracG = Number(f[9]);
                record.IntensityOnly = f[10].Trim() == "1";
                record.AuxValue = int.Parse(f[11], CultureInfo.InvariantCulture);
                records.Add(record);
            }
            HostSample sample = new HostSample(records.Count, sampleId, gender);
            sample.recordList.AddRange(records);
            return sample;
        }

        private static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
