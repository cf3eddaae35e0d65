/*
 * Checks the plug-in's calling rules from end to end. Each test builds a synthetic sample with
 * SampleBuilder and loads the plug-in through Host.Plugin with named options set. It then compares
 * Host.Regions output with strings of the form chr:first-last=value, where first and last are
 * probe indices counted per chromosome. Each probe filter is shown both keeping and dropping the
 * same loss, and the gender tests show which X and Y states are reported.
 */
using System;
using System.Collections.Generic;
using PluginHost;
using Ralnedex.GenomeStudio.ColumnPlugin;
using Xunit;

namespace cnvPartition.Tests
{
    /// <summary>
    /// The rules that the calling rests on: probe filters, gender rules and the report thresholds.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Each edit is applied only to the records of the copy-1 stretch, so a filter that drops
        /// those probes leaves no loss to call; "none" leaves them untouched for the sex-chromosome
        /// and mitochondria rows.
        /// </summary>
        private static readonly Dictionary<string, Action<SNPRecord2>> Changes = new Dictionary<string, Action<SNPRecord2>>
        {
            { "none", r => { } },
            { "low GenTrain", r => r.GenTrainScore = 0.5f },
            { "intensity only", r => { r.IntensityOnly = true; r.GenTrainScore = 0; } },
            { "Aux 5", r => r.AuxValue = 5 },
        };

        /// <summary>
        /// A loss on chr, with its probes changed as named, is called with the option at keep and
        /// filtered out with it at drop.
        /// </summary>
        [Theory]
        [InlineData("X", "none", "IncludeSexChromosomes", true, false)]
        [InlineData("MT", "none", "IncludeMitochondria", true, false)]
        [InlineData("2", "low GenTrain", "GenTrainThreshold", 0.4f, 0.75f)]
        [InlineData("2", "intensity only", "ExcludeIntensityOnly", false, true)]
        [InlineData("2", "Aux 5", "ExcludeProbesWithAuxValue", -1, 5)]
        public void ProbeFiltersDropProbesBeforeCalling(string chr, string change, string option, object keep, object drop)
        {
            // A fresh builder per call gives each plug-in run its own sample, and the builder's
            // fixed seed makes both samples identical.
            Func<HostSample> sample = () => new SampleBuilder().Add("1", 600, 2)
                .Add(chr, 300, 2).Add(chr, 200, 1, change: Changes[change]).Add(chr, 300, 2).Build();

            // The 300 normal probes on chr come first, so the 200-probe loss spans indices
            // 300-499.
            Assert.Equal(new[] { chr + ":300-499=1" }, Host.Regions(Host.Plugin(option, keep), sample()));
            Assert.Empty(Host.Regions(Host.Plugin(option, drop), sample()));
        }

        [Fact]
        public void GenderRulesDropFemaleYAndTheNormalXAndYStates()
        {
            Func<string, HostSample> female = gender => new SampleBuilder().Add("1", 500, 2).Add("1", 200, 1).Add("1", 800, 2)
                .Add("X", 400, 2).Add("X", 200, 1).Add("X", 400, 2).Add("Y", 300, 1).Build(gender);
            HostSample male = new SampleBuilder().Add("1", 500, 2).Add("1", 200, 1).Add("1", 800, 2)
                .Add("X", 400, 1).Add("X", 200, 2).Add("X", 400, 1).Add("Y", 300, 1).Build("Male");

            // With gender unknown, no X or Y state is taken as normal, so the copy-2 X stretches
            // and the Y loss are reported as well.
            Assert.Equal(new[] { "1:500-699=1", "X:0-399=2", "X:400-599=1", "X:600-999=2", "Y:0-299=1" },
                Host.Regions(Host.Plugin(), female("Unknown")));
            Assert.Equal(new[] { "1:500-699=1", "X:400-599=1" }, Host.Regions(Host.Plugin(), female("Female")));
            // For a male, one copy of X is the normal state, so the middle copy-2 stretch is the
            // only X call, with value 2.
            Assert.Equal(new[] { "1:500-699=1", "X:400-599=2" }, Host.Regions(Host.Plugin(), male));
        }

        [Fact]
        public void ConfidenceThresholdAndMinProbeCountFilterTheRegions()
        {
            // The loss scores about 700 and the gain about 1200; each has 200 probes.
            Func<HostSample> sample = () => new SampleBuilder().LossAndGain().Build();

            // The threshold of 1000 lies between the scores of about 700 and 1200, so only the
            // gain survives; a limit of 200 keeps both 200-probe regions, while 201 drops both.
            Assert.Equal(new[] { "2:900-1099=3" }, Host.Regions(Host.Plugin("ConfidenceThreshold", 1000f), sample()));
            Assert.Equal(new[] { "1:500-699=1", "2:900-1099=3" }, Host.Regions(Host.Plugin("MinProbeCount", 200), sample()));
            Assert.Empty(Host.Regions(Host.Plugin("MinProbeCount", 201), sample()));
        }

        [Fact]
        public void GapBeforeTheLastProbeEndsTheRegionBeforeIt()
        {
            // The last probe of the last chromosome lies 5 Mb past the one before it.
            HostSample sample = new SampleBuilder().Add("1", 1000, 2).Add("2", 800, 2).Add("2", 199, 3)
                .Add("2", 1, 3, change: r => r._chrPosition += 5000000).Build();

            // Index 999 is moved 5 Mb away, so the gain stops at 998 and leaves that far probe
            // out.
            Assert.Equal(new[] { "2:800-998=3" }, Host.Regions(Host.Plugin(), sample));
        }

        [Fact]
        public void SimpleHeterosomyFixKeepsADeletionFromBeingCalledAGain()
        {
            HostSample sample = new SampleBuilder().Add("1", 500, 2).Add("1", 100, 0).Add("1", 800, 2).Build();

            // The 100 zero-copy probes at indices 500-599 must come out as a deletion with value
            // 0.
            Assert.Equal(new[] { "1:500-599=0" }, Host.Regions(Host.Plugin("UseSimpleHeterosomyFix", true), sample));
        }
    }
}
