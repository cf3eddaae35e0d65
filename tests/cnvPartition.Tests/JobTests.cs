/*
 * Each test builds a synthetic sample, runs the cnvPartition plug-in on it through the Host
 * helpers and compares the regions it reports, written chr:start-stop=value with any comment after
 * a space. Options go to Host.Plugin as name and value pairs, or, in the last test, through the
 * config file the plug-in reads when it is created. Changes to the culture, a temporary file or
 * the config file are undone in finally blocks.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using PluginHost;
using Ralnedex.GenomeStudio.ColumnPlugin;
using Xunit;

namespace cnvPartition.Tests
{
    /// <summary>
    /// One test a job, through cnvPartition loaded and driven as the host does it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// 2000 copy-2 probes on each of chromosomes 1 and 2 make a sample with no real change, so
        /// no region is expected unless a wave is added.
        /// </summary>
        private static SampleBuilder Normal(SampleBuilder builder)
        {
            return builder.Add("1", 2000, 2).Add("2", 2000, 2);
        }

        [Fact]
        public void CallsLossAndGainIncludingOneAtTheEndOfAChromosome()
        {
            // 850 normal then 150 copy-1 probes put the expected loss 3:850-999 at the
            // chromosome's last probe.
            SampleBuilder sample = new SampleBuilder().LossAndGain().Add("3", 850, 2).Add("3", 150, 1);

            Assert.Equal(new[] { "1:500-699=1", "2:900-1099=3", "3:850-999=1" },
                Host.Regions(Host.Plugin(), sample.Build()));
            Assert.Empty(Host.Regions(Host.Plugin(), Normal(new SampleBuilder()).Build()));
        }

        [Fact]
        public void ReportsLongCopyNeutralHomozygousRunAsLohRegion()
        {
            // Bounds are probe indexes from 0 on each chromosome: 500 normal then 200 copy-1
            // probes give 1:500-699. The 300-probe homozygous runs keep value 2 and carry the LOH
            // comment; chromosome 2's run, probes 600-899, is expected a few probes wider.
            SampleBuilder sample = new SampleBuilder().Add("1", 500, 2).Add("1", 200, 1).Add("1", 800, 2)
                .Add("2", 600, 2).Add("2", 300, 2, homozygous: true).Add("2", 600, 2)
                .Add("3", 300, 2, homozygous: true).Add("3", 1200, 2);

            // The last argument of Assert.Equal is decimal places: 202.67 must match to 2.
            Assert.Equal(new[] { "1:500-699=1", "2:599-902=2 LOH Region", "3:0-300=2 LOH Region" },
                Host.Regions(Host.Plugin(), sample.Build()));
            // The confidence is the chi-square of the run's 304 calls, Het Freq 0.4 each: 304 * 2 / 3.
            Assert.Equal(304 * 2 / 3.0, Host.Plugin().EvaluateCNVAlgorithm(sample.Build())
                .First(r => r.chr == "2" && r.comment == "LOH Region").confidence, 2);
        }

        [Fact]
        public void LinearGcWaveAdjustmentTakesOutTheWaveFromFracCGOrFromAGcFile()
        {
            // Unadjusted, the wave alone yields regions on the normal sample; linear adjustment
            // over a 1000-probe window leaves none.
            Assert.NotEmpty(Host.Regions(Host.Plugin(), Normal(new SampleBuilder { GcWave = 5 }).Build()));
            Assert.Empty(Host.Regions(Host.Plugin("GcWaveAdjustLRR", true, "GcWaveAdjustmentWindow", 1000),
                Normal(new SampleBuilder { GcWave = 5 }).Build()));

            // FracC and FracG say nothing here: the GC content comes from the file alone.
            Action<SNPRecord2> flat = r => { r.FracC = 0.225f; r.FracG = 0.225f; };
            // 2000 probes in all, with the loss at 1000-1199, one probe for each row written to
            // the GC file.
            HostSample sample = new SampleBuilder { GcWave = 5 }
                .Add("1", 1000, 2, change: flat).Add("1", 200, 1, change: flat).Add("1", 800, 2, change: flat).Build();
            string gcFile = Path.GetTempFileName();
            File.WriteAllLines(gcFile, new[] { "Name\tGC" }.Concat(Enumerable.Range(0, 2000)
                .Select(i => "rs" + (i + 1) + "\t" + SampleBuilder.Gc(i).ToString(CultureInfo.InvariantCulture))));
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The pattern accepts starts 1000 to 1002 and ends 1198 to 1201; Assert.Single fails
            // unless exactly one region is left, and returns it for the match.
            try
            {
                // The file's decimal points read the same where the culture writes a decimal comma.
                CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
                // Only the loss at 1000-1199 is left, its edges within a probe or two.
                Assert.Matches("^1:100[0-2]-1(19[89]|20[01])=1$",
                    Assert.Single(Host.Regions(Host.Plugin("GcWaveAdjustLRR", true, "GcWaveAdjustmentWindow", 1000, "GcFile", gcFile), sample)));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                File.Delete(gcFile);
            }
        }

        [Fact]
        public void PolynomialGcWaveAdjustmentTakesOutTheWave()
        {
            Assert.Empty(Host.Regions(Host.Plugin("GcWaveAdjustLRR", true, "GcWaveAdjustType", "Polynomial", "GcWaveAdjustGCBins", 20),
                Normal(new SampleBuilder { GcWave = 5 }).Build()));
        }

        [Fact]
        public void SmoothingAveragesLogRRatiosOverTheMovingWindow()
        {
            // A 30-probe loss is called on raw Log R Ratios and evened out by a 20-probe average.
            SampleBuilder sample = new SampleBuilder().Add("1", 500, 2).Add("1", 30, 1).Add("1", 800, 2)
                .Add("2", 900, 2).Add("2", 200, 3).Add("2", 400, 2);

            Assert.Contains("1:500-529=1", Host.Regions(Host.Plugin(), sample.Build()));
            // Only chromosome 1 is checked; the 200-probe gain on chromosome 2 is not asserted
            // either way.
            Assert.DoesNotContain(Host.Regions(Host.Plugin("SmoothLRR", true, "SmoothingMovingAveragePeriod", 20), sample.Build()),
                region => region.StartsWith("1:"));
        }

        [Fact]
        public void AveragePloidyAdjustmentShiftsLogRRatiosAboveItsThreshold()
        {
            // A triploid genome with one diploid stretch: its estimated ploidy is about 3.
            SampleBuilder sample = new SampleBuilder().Add("1", 1500, 3).Add("2", 600, 3).Add("2", 300, 2).Add("2", 600, 3);
            // Copy 3 reads as a gain over a diploid baseline, so the triploid stretches are called
            // and the diploid 2:600-899 is not.
            string[] unadjusted = { "1:0-1499=3", "2:0-599=3", "2:900-1499=3" };

            Assert.Equal(unadjusted, Host.Regions(Host.Plugin(), sample.Build()));
            Assert.Equal(new[] { "1:0-1499=4", "2:0-1499=4" },
                Host.Regions(Host.Plugin("AveragePloidyAdjustLRR", true), sample.Build()));
            // 3.5 is above the estimated ploidy of about 3, so no shift is made and the calls
            // match the unadjusted ones.
            Assert.Equal(unadjusted,
                Host.Regions(Host.Plugin("AveragePloidyAdjustLRR", true, "AveragePloidyAdjustLRRThreshold", 3.5f), sample.Build()));
        }

        [Fact]
        public void SequencingDataTypeCallsFromLogRRatiosAlone()
        {
            CNVAlgorithm plugin = Host.Plugin();
            // DataType is set by reflection on the loaded type, since the test holds the plug-in
            // only as CNVAlgorithm.
            plugin.GetType().GetProperty("DataType").SetValue(plugin, "Sequencing");

            Assert.Equal(new[] { "1:500-699=1", "2:900-1099=3" },
                Host.Regions(plugin, new SampleBuilder { Sequencing = true, LrrNoise = 0.12 }.LossAndGain().Build()));
        }

        [Fact]
        public void LogDiagnosticInfoWritesTheLogFiles()
        {
            // Ticks make the sample ID unique, so the search below finds only this run's logs and
            // Single never meets files from earlier runs.
            string sampleId = "Diag" + DateTime.Now.Ticks;
            Host.Regions(Host.Plugin("LogDiagnosticInfo", true), new SampleBuilder().LossAndGain().Build(sampleId: sampleId));

            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ralnedex", "cnvPartition");
            string[] files = Directory.GetFiles(folder, "*_" + sampleId + "_*.txt");
            Func<string, string> read = prefix => File.ReadAllText(files.Single(f => Path.GetFileName(f).StartsWith(prefix + "_")));
            Assert.Contains("Total number of probes passed to cnvPartition = 3000", read("cnvPartitionDetailedLog"));
            // 3001 non-empty lines: one more than the 3000 probes the detailed log counts.
            Assert.Equal(3001, read("cnvPartitionInputLog").Split('\n').Count(line => line.Length > 0));
            // In the next check, five tab-separated fields sit between the end position and the
            // probe count, 400 being 1499 - 1100 + 1.
            Assert.Contains("\n2\t" + SampleBuilder.Position(900) + "\t", read("cnvPartitionLog"));
            // The last region, 1100-1499, is estimated on all its 400 probes.
            Assert.Matches("\n2\t" + SampleBuilder.Position(1100) + "\t" + SampleBuilder.Position(1499) + "(\t[^\t]+){5}\t400\t",
                read("cnvPartitionLog"));
        }

        [Fact]
        public void OptionsComeFromTheConfigFileBesideThePlugin()
        {
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CNVAlgorithm", "cnvPartition", "cnvPartition.dll.config");
            string original = File.ReadAllText(config);
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // A decimal point reads the same where the culture writes a decimal comma.
                CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
                // Only an empty ConfidenceThreshold attribute is rewritten, so the stock file must
                // hold exactly that text.
                File.WriteAllText(config, original.Replace("key=\"ConfidenceThreshold\" value=\"\"", "key=\"ConfidenceThreshold\" value=\"999.5\""));
                // At a threshold of 999.5 the loss drops out, leaving only the gain.
                Assert.Equal(new[] { "2:900-1099=3" }, Host.Regions(Host.Plugin(), new SampleBuilder().LossAndGain().Build()));

                File.Delete(config);
                // Activator.CreateInstance wraps the error raised while the plug-in is created in
                // a TargetInvocationException, hence the check on InnerException.
                Exception error = Assert.Throws<TargetInvocationException>(() => Program.LoadPlugin());
                Assert.StartsWith("Missing config file: ", error.InnerException.Message);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                // Writing the saved text back also recreates the file deleted above.
                File.WriteAllText(config, original);
            }
        }
    }
}
