/*
 * Splits one sample's probe data into copy-number regions. Each probe's log R ratio and B allele
 * frequency become an expected copy number from five normal-mixture likelihood models; these are
 * standardised into CN and prefix-summed into S. Each chromosome or gap-bounded block is then
 * split recursively by window z-scores confirmed with Welch t-tests. Each segment takes the copy
 * number with the highest summed log-likelihood, equal neighbours within a block are merged, and
 * results are filtered by the property thresholds, optionally adding homozygous runs inside
 * copy-neutral segments. Breakpoints and region bounds are 1-based probe indices into the sorted
 * data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ralnedex.GenomeStudio.ColumnPlugin;
using AlgLibNET;
using System.Windows.Forms;

namespace cnvPartition
{
    class TomsNewAlgorithm : CNVAlgorithm
    {
        private static float INV_SQRT_2PI = (float)0.3989422804014327, LOG_SQRT_2PI = (float)0.9189385332046728;
        /// <summary>
        /// Normalising constant and its log for the normal density; dnorm multiplies by the first
        /// and log_dnorm subtracts the second.
        /// </summary>
        private static double INV_SQRT_2PI_double = 0.3989422804014327, LOG_SQRT_2PI_double = 0.9189385332046728;

        private double eps = Math.Pow(10, -200);
        /// <summary>
        /// Floor added to each density so a probe far from every peak still gives a positive value.
        /// When two floored factors are multiplied in float, the product can underflow to zero,
        /// whose log is negative infinity and is later dropped by sum_remove_na.
        /// </summary>
        private float eps_float = (float)Math.Pow(10, -45);
        /// <summary>
        /// Homozygosity thresholds copied from the properties at the start of each run and read
        /// only by ExtractHomozygosityRegion; the region size is measured in base positions.
        /// </summary>
        private int minHomozygoteCount, minHomozygousRegion;
        private float chiSquareThreshold;
        /// <summary>
        /// CN holds the standardised per-probe scores in sorted probe order, and S holds its prefix
        /// sums with S[0] = 0, so the sum over 1-based probes a..b is S[b] - S[a-1]. Both are set
        /// in cnvpartition before any partition call and cleared right after the breakpoint loop.
        /// </summary>
        private float[] S, CN;
        /// <summary>
        /// allstarts and allstops are matching sorted 1-based inclusive bounds of the blocks that
        /// partition runs on: chromosome bounds, further split at large position gaps.
        /// </summary>
        private int[] chrstarts, chrstops, allstarts, allstops;
        /// <summary>
        /// Start and end probe indices (1-based, inclusive) of the merged regions, index-aligned
        /// with the regionList built in cnvpartition; FindHomozygosityRegion relies on that
        /// alignment.
        /// </summary>
        private List<int> regionStarts;
        private List<int> regionEnds;
        /// <summary>
        /// Replaced through AlgorithmProperties; read at the start of each run and throughout the
        /// algorithm.
        /// </summary>
        private cnvPartitionProperties _props = new cnvPartitionProperties();
        private string currentChr;
        private string currentSample;
        private string tempDir;
        private string logFile;
        /// <summary>
        /// 1-based counter shown in progress messages. It persists across calls on the same
        /// instance, is incremented after each completed sample and wraps back to 1 once it passes
        /// the project's sample count.
        /// </summary>
        private int sampleNumber = 1;

        public TomsNewAlgorithm()
        {
        }

        /// <summary>
        /// Prefixes every progress line with the sample counter and ID, echoes it to the console
        /// and passes it, with the step message on a second line, to the host.
        /// </summary>
        private void UpdateProgressMessage(string message, ISampleAndChromosomeData2 projectData)
        {
            int totalSamples = projectData.NumberOfSamples;
            if (sampleNumber > totalSamples)
            {
                sampleNumber = 1;
            }

            string fullMessage = "Processing Sample : " + sampleNumber + " of " + totalSamples + ", Name: " + currentSample;
            Console.WriteLine(fullMessage);
            projectData.UpdateProgressMessage(fullMessage + "\n" + message);
        }

        /// <summary>
        /// Entry point for one sample: gathers the filtered probe vectors, hands them to
        /// cnvpartition and returns its regions. The six parallel work lists stay index-aligned
        /// because every kept SNP adds exactly one entry to each, with placeholders where a value
        /// is not needed.
        /// </summary>
        public override List<CNVBookmarkRegion> EvaluateCNVAlgorithm(ISampleAndChromosomeData2 projectData)
        {
            // The working directory must exist before SetLogFile runs, because the log path is
            // built from it.
            this.setTempDir();

            // Thresholds are re-read on every call, so property changes apply from the next sample
            // on.
            this.minHomozygoteCount = _props.MinHomozygoteCount;
            this.chiSquareThreshold = _props.ChiSquareThreshold;
            this.minHomozygousRegion = _props.MinHomozygousRegionSize;

            List<CNVBookmarkRegion> regionList = new List<CNVBookmarkRegion>();
            string gender = projectData.Gender;
            bool allLRRIsNan = true;

            // Needed by UpdateProgressMessage and by the log file name, so it is set before either
            // runs.
            currentSample = projectData.SampleID;

            if (_props.LogDiagnosticInfo) { this.SetLogFile(); }

            UpdateProgressMessage("Getting SNP data..", projectData);
            projectData.UpdateProgressPercent(10);
            List<string> work_chr = new List<string>();
            List<int> work_pos = new List<int>();
            List<float> work_lrr = new List<float>();
            List<float> work_baf = new List<float>();
            List<string> work_gtype = new List<string>();
            List<float> work_hetFreq = new List<float>();

            // Sex chromosomes and mitochondrial SNPs are dropped here unless enabled; a chromosome
            // name beginning with M counts as mitochondrial.
            for (int i = 0; i < projectData.NumberOfSNPs; i++)
            {
                ISNPRecord2 snpRecord = projectData.GetSNPRecordV2(i);
                string chromosome = snpRecord.Chromosome;

                if ((chromosome == "X" || chromosome == "Y" || chromosome == "XY") && ! _props.IncludeSexChromosomes) 
                    { continue; }

                if (chromosome.StartsWith("M") && !_props.IncludeMitochondria) 
                    { continue; }

                work_pos.Add(snpRecord.ChromosomePosition);
                // Values are rounded to 7 decimals before being narrowed to float.
                work_lrr.Add((float)Math.Round(snpRecord.LogR, 7));
                work_chr.Add(chromosome);

                // Intensity-only probes get a NaN BAF. That makes each likelihood model fall back
                // to its LRR term alone.
                if (snpRecord.IntensityOnly)
                {
                    work_baf.Add(float.NaN);
                }
                else
                {
                    work_baf.Add((float)Math.Round(snpRecord.BAlleleFreq, 7));
                }

                if (!(float.IsNaN(snpRecord.LogR))) 
                    { allLRRIsNan = false; }

                // Genotype strings are compared later against "AB" and "NC" to find homozygous
                // runs; when that detection is off, empty strings and NaN keep the lists aligned.
                if (_props.DetectExtendedHomozygosity)
                {
                    GenotypeCall call = snpRecord.Call;

                    work_gtype.Add(call.ToString());
                    work_hetFreq.Add(snpRecord.HetFreq);
                }
                else //need to populate list with something, so don't need null check, just use empty string
                {
                    work_gtype.Add(string.Empty);
                    work_hetFreq.Add(Single.NaN);
                }
            }
            // A sample whose LRR is NaN at every kept SNP returns an empty list without
            // segmentation; this path returns before sampleNumber is incremented.
            if (allLRRIsNan) { return new List<CNVBookmarkRegion>(); }
            regionList.AddRange(cnvpartition(work_chr.ToArray(), work_pos.ToArray(), work_lrr.ToArray(), work_baf.ToArray(), work_gtype.ToArray(), work_hetFreq.ToArray(), projectData.SampleID, 5, gender, projectData));
            
            work_pos.Clear();
            work_lrr.Clear();
            work_baf.Clear();
            work_chr.Clear();
            work_gtype.Clear();
            work_hetFreq.Clear();

            sampleNumber++;
            return regionList;
        }

        private string[] getChromosomes(ISampleAndChromosomeData2 projectData)
        {
            List<string> chromosomes = new List<string>();
            for (int i = 0; i < projectData.NumberOfSNPs; i++)
            {
                ISNPRecord2 snpRecord = projectData.GetSNPRecordV2(i);
                string currentChrom = snpRecord.Chromosome;
                if (!chromosomes.Contains(currentChrom))
                {
                    chromosomes.Add(currentChrom);
                }
            }
            return chromosomes.ToArray();
        }

        /// <summary>
        /// Zero-copy likelihood. BAF is ignored, any positive LRR gets only the floor value, and
        /// other LRR values are scored by a normal density with mean -5 and SD 2. With log_it the
        /// floor is added after the log is taken, so it has no practical effect there.
        /// </summary>
        private float[] dcn0(float[] lrr, float[] baf, bool log_it)
        {
            float lrrMean = -5;
            float lrrSD = 2.0f;

            float[] finalLik = new float[lrr.Length];

            for (int i = 0; i < lrr.Length; i++)
            {
                if (lrr[i] > 0)
                {
                    if (log_it)
                    {
                        finalLik[i] = (float)Math.Log(eps_float);
                    }
                    else
                    {
                        finalLik[i] = eps_float;
                    }
                }
                else
                {
                    if (log_it)
                    {
                        finalLik[i] = (float)(log_dnorm(lrr[i], lrrMean, lrrSD) + eps_float);
                    }
                    else
                    {
                        finalLik[i] = (float)(dnorm(lrr[i], lrrMean, lrrSD) + eps_float);
                    }
                }
            }

            return finalLik;
        }

        /// <summary>
        /// One-copy likelihood. The BAF term is a sum of two narrow normals (SD 0.03) at 0 and 1,
        /// and the LRR term is a normal at -0.45 with SD lrdev. The result is their product, or its
        /// log. A NaN BAF makes the BAF term NaN, which is replaced by 1 so only LRR counts.
        /// </summary>
        private float[] dcn1(float[] lrr, float[] baf, float lrdev, bool log_it)
        {
            float lrrMean = -0.45f;

            float[] finalLik = new float[lrr.Length];

            for (int i = 0; i < lrr.Length; i++)
            {
                // With SD 0.03, a BAF a few hundredths from 0 or 1 dominates this term, while a
                // mid-range BAF such as 0.5 leaves essentially only the floor.
                float dens1 = (float)(dnorm(baf[i], 0, 0.03F) + dnorm(baf[i], 1, 0.03F) + eps_float);
                float dens2 = (float)(dnorm(lrr[i], lrrMean, lrdev) + eps_float);
                if (float.IsNaN(dens1)) { dens1 = 1; }
                if (log_it)
                {
                    finalLik[i] = (float)Math.Log(dens1 * dens2);
                }
                else
                {
                    finalLik[i] = dens1 * dens2;
                }
            }

            return finalLik;
        }

        /// <summary>
        /// Copy-neutral loss of heterozygosity. The BAF term is the same as in dcn1 (peaks only at
        /// 0 and 1), but the LRR normal is centred at 0 as in dcn2, so it differs from dcn2 only in
        /// having no heterozygous BAF peak.
        /// </summary>
        private float[] dcn_neutralLOH(float[] lrr, float[] baf, float lrdev, bool log_it)
        {
            float lrrMean = 0.0f;
            float[] finalLik = new float[lrr.Length];

            for (int i = 0; i < lrr.Length; i++)
            {
                float dens1 = (float)(dnorm(baf[i], 0, 0.03F) + dnorm(baf[i], 1, 0.03F) + eps_float);
                float dens2 = (float)(dnorm(lrr[i], lrrMean, lrdev) + eps_float);
                if (float.IsNaN(dens1))
                    dens1 = 1;

                if (log_it)
                {
                    finalLik[i] = (float)Math.Log(dens1 * dens2);
                }
                else
                {
                    finalLik[i] = dens1 * dens2;
                }
            }

            return finalLik;
        }
        /// <summary>
        /// Two-copy likelihood. BAF peaks at 0, 0.5 and 1 are weighted (1-het_freq)/2, het_freq and
        /// (1-het_freq)/2, with the outer two terms doubled, and the LRR normal is centred at 0.
        /// With the het_freq of 1/3 used by cnvpartition the effective weights are 2/3, 1/3 and
        /// 2/3.
        /// </summary>
        private float[] dcn2(float[] lrr, float[] baf, float het_freq, float lrdev, bool log_it)
        {
            float lrrMean = 0.0f;
            float bafSD = 0.03F;
            float bafMean = 0.5f;

            float h1 = (float)((1 - het_freq) / 2.0);
            float h2 = het_freq;
            float h3 = h1;

            float[] finalLik = new float[lrr.Length];

            for (int i = 0; i < lrr.Length; i++)
            {
                float dens1 = (float)(h1 * dnorm(baf[i], 0, bafSD) * 2 + h2 * dnorm(baf[i], bafMean, bafSD) + h3 * dnorm(baf[i], 1, bafSD) * 2 + eps_float);
                float dens2 = (float)(dnorm(lrr[i], lrrMean, lrdev) + eps_float);

                if (float.IsNaN(dens1)) 
                { 
                    dens1 = 1; 
                }


                if (log_it)
                {
                    finalLik[i] = (float)Math.Log(dens1 * dens2);
                }
                else
                {
                    finalLik[i] = dens1 * dens2;
                }
            }

            return finalLik;
        }

        /// <summary>
        /// Three-copy likelihood. BAF peaks sit at 0, 1/3, 2/3 and 1: the outer ones are weighted
        /// (1-het_freq)/2 and doubled, the inner ones het_freq/2. The LRR normal is centred at 0.3.
        /// </summary>
        private float[] dcn3(float[] lrr, float[] baf, float het_freq, float lrdev, bool log_it)
        {
            float lrrMean = 0.3f;
            float bafSD = 0.03F;

            float h1 = (1 - het_freq) / 2;
            float h2 = het_freq / 2;
            float h3 = het_freq / 2;
            float h4 = (1 - het_freq) / 2;

            float[] finalLik = new float[lrr.Length];

            for (int i = 0; i < lrr.Length; i++)
            {
                float dens1 = (float)(h1 * dnorm(baf[i], 0, bafSD) * 2 + h2 * dnorm(baf[i], 1.0 / 3.0, bafSD) + h3 * dnorm(baf[i], 2.0 / 3, bafSD) + h4 * dnorm(baf[i], 1, bafSD) * 2 + eps_float);
                float dens2 = (float)(dnorm(lrr[i], lrrMean, lrdev) + eps_float);
                if (float.IsNaN(dens1)) { dens1 = 1; }
                if (log_it)
                {
                    finalLik[i] = (float)Math.Log(dens1 * dens2);
                }
                else
                {
                    finalLik[i] = dens1 * dens2;
                }
            }


            return finalLik;
        }

        /// <summary>
        /// Four-copy likelihood. BAF peaks sit at 0, 0.25, 0.5, 0.75 and 1, with het_freq split in
        /// thirds over the three inner peaks and doubled outer weights as in dcn3. The LRR normal
        /// is centred at 0.75.
        /// </summary>
        private float[] dcn4(float[] lrr, float[] baf, float het_freq, float lrdev, bool log_it)
        {
            float lrrMean = 0.75f;
            float bafSD = 0.03F;

            float h1 = (1 - het_freq) / 2;
            float h2 = het_freq / 3;
            float h3 = het_freq / 3;
            float h4 = het_freq / 3;
            float h5 = (1 - het_freq) / 2;

            float[] finalLik = new float[lrr.Length];

            for (int i = 0; i < lrr.Length; i++)
            {
                float dens1 = (float)(h1 * dnorm(baf[i], 0, bafSD) * 2 + h2 * dnorm(baf[i], 0.25, bafSD) + h3 * dnorm(baf[i], 0.5, bafSD) + h4 * dnorm(baf[i], 0.75, bafSD) + h5 * dnorm(baf[i], 1, bafSD) * 2 + eps_float);
                float dens2 = (float)(dnorm(lrr[i], lrrMean, lrdev) + eps_float);
                if (float.IsNaN(dens1)) { dens1 = 1; }
                if (log_it)
                {
                    finalLik[i] = (float)Math.Log(dens1 * dens2);
                }
                else
                {
                    finalLik[i] = dens1 * dens2;
                }
            }

            return finalLik;
        }

        /// <summary>
        /// Per-probe expected copy number: each model's raw likelihood acts as a weight, so the
        /// result is sum(k * L_k) / sum(L_k) for k = 0..4. If L2 and L3 are equal and the others
        /// near zero, the value is (2 + 3) / 2 = 2.5. Non-log densities are needed here because
        /// they are summed.
        /// </summary>
        private float[] lrrbaf2cn(float[] lrr, float[] baf, float het_freq, float lrdev)
        {
            float[] dcn0_array = dcn0(lrr, baf, false);
            float[] dcn1_array = dcn1(lrr, baf, lrdev, false);
            float[] dcn2_array = dcn2(lrr, baf, het_freq, lrdev, false);
            float[] dcn3_array = dcn3(lrr, baf, het_freq, lrdev, false);
            float[] dcn4_array = dcn4(lrr, baf, het_freq, lrdev, false);

            //had to leave this in floats so that it was compatable with partition function
            float[] cn = new float[lrr.Length];
            for (int i = 0; i < lrr.Length; i++)
            {
                cn[i] = (dcn1_array[i] + 2 * dcn2_array[i] + 3 * dcn3_array[i] + 4 * dcn4_array[i]) / (dcn0_array[i] + dcn1_array[i] + dcn2_array[i] + dcn3_array[i] + dcn4_array[i]);
            }

            return cn;
        }

        /// <summary>
        /// For each candidate inner segment p2[i]..p3[i] of block p1..p4 (1-based, inclusive),
        /// returns |mean(inside) - mean(outside)| / sqrt(1/n_inside + 1/n_outside), where the
        /// outside is both flanks together. Means come from the prefix sums in S, so each candidate
        /// costs constant time; the statistic assumes unit-variance scores, which Scale provides.
        /// </summary>
        private float[] three_way_split(int p1, int[] p2, int[] p3, int p4)
        {
            //make p2 and p3 the same length
            int n;
            // When the two arrays differ in length, the shorter one's first element is repeated to
            // the longer length, so one fixed edge pairs with many moving ones: p2 = {5} and p3 =
            // {8, 9, 10} become pairs (5,8), (5,9), (5,10).
            if (p2.Length > p3.Length)
            {
                n = p2.Length;
                int tmp = p3[0];
                p3 = new int[n];
                for (int i = 0; i < n; i++)
                {
                    p3[i] = tmp;
                }
            }
            else if (p3.Length > p2.Length)
            {
                n = p3.Length;
                int tmp = p2[0];
                p2 = new int[n];
                for (int i = 0; i < n; i++)
                {
                    p2[i] = tmp;
                }
            }
            else
            {
                n = p2.Length;
            }

            //do the splits
            float[] res = new float[n];

            for (int i = 0; i < n; i++)
            {
                // Outside count is the block length minus the inside length: (p4 - p1 + 1) - (p3 -
                // p2 + 1). For p1 = 1, p4 = 20 and inside 6..9, that gives 4 probes inside and 16
                // outside.
                int size1 = (p2[i] - p3[i] + p4) - p1;
                int size2 = p3[i] - p2[i] + 1;
                float leftCN = 0;
                float intermediateCN = 0;

                // S[p-1] is the sum of probes before p; the p > 1 guards give 0 exactly where S[0]
                // would also be 0.
                if (p2[i] > 1)
                {
                    leftCN = S[p2[i] - 1];
                }
                if (p1 > 1)
                {
                    intermediateCN = S[p1 - 1];
                }
                // Outside sum is the right flank (S[p4] - S[p3]) plus the left flank (S[p2-1] -
                // S[p1-1]).
                float mean1 = (S[p4] - S[p3[i]] + (leftCN - intermediateCN)) / size1;
                float mean2 = (S[p3[i]] - leftCN) / size2;
                float sd = (float)Math.Sqrt(1.0 / size1 + 1.0 / size2);
                res[i] = Math.Abs(mean1 - mean2) / sd;
            }

            return res;
        }

        /// <summary>
        /// For each candidate split p2[i] of block p1..p3, compares probes p1..p2[i]-1 with
        /// p2[i]..p3 using the same unit-variance z as three_way_split. Each split must lie in
        /// p1+1..p3 so both sides are non-empty. For p1 = 1, p3 = 10 and split 6, both sides have 5
        /// probes and the divisor is sqrt(0.4), about 0.63.
        /// </summary>
        private float[] two_way_split(int p1, int[] p2, int p3)
        {
            float[] res = new float[p2.Length];
            for (int i = 0; i < p2.Length; i++)
            {
                int size1 = p2[i] - p1;
                int size2 = (p3 - p2[i]) + 1;

                float intermediateCN = 0;
                if (p1 > 1)
                {
                    intermediateCN = S[p1 - 1];
                }
                else
                {
                    intermediateCN = 0;
                }

                float mean1 = (S[p2[i] - 1] - intermediateCN) / size1;
                float mean2 = (S[p3] - S[p2[i] - 1]) / size2;

                float sd = (float)Math.Sqrt(1.0 / size1 + 1.0 / size2);
                res[i] = Math.Abs(mean1 - mean2) / sd;
            }

            return res;
        }

        /// <summary>
        /// Tries every split point p1+1..p2 and returns the one with the largest two-way z, that z,
        /// and the block length. For p1 = 10, p2 = 20 there are 10 candidates, 11..20, and index w
        /// maps back to split 11 + w.
        /// </summary>
        private void pick_binary_split(int p1, int p2, out int split, out float z, out int n)
        {
            int s = p2 - (p1 + 1) + 1;

            int[] positions = new int[s];
            float[] zs = new float[s];

            for (int i = 0; i < s; i++)
            {
                positions[i] = p1 + 1 + i;
            }
            zs = two_way_split(p1, positions, p2);

            int w = which_max(zs);
            int split_w = p1 + w + 1;

            split = split_w;
            z = zs[w];
            n = p2 - p1 + 1;
        }

        /// <summary>
        /// Finds the width-w window inside p1..p2 that differs most from its surroundings, then
        /// refines its edges. Windows start at p1 through p2 - w + 1, so there are p2 - p1 - w + 2
        /// of them; p1 = 1, p2 = 20, w = 4 gives 17 windows.
        /// </summary>
        private void pick_most_different_segment(int p1, int p2, int w, out int left, out int right, out float z)
        {
            int n = p2 - w + 1 - p1 + 1;
            int[] lefts = new int[n];
            int[] rights = new int[n];

            float[] zs = new float[n];

            for (int i = 0; i < n; i++)
            {
                lefts[i] = i + p1;
            }
            for (int i = 0; i < n; i++)
            {
                rights[i] = lefts[i] + w - 1;
            }

            zs = three_way_split(p1, lefts, rights, p2);

            left = p1 + which_max(zs);
            right = left + w - 1;

            int left_tmp = left;
            int right_tmp = right;

            int i_tmp = 0;
            float z_tmp = 0;
            int n_tmp = 0;

            int l_tmp = 0;
            float z_tmp1 = 0;
            int n_tmp1 = 0;

            // Refinement runs a binary split on the span up to the window's right edge and another
            // on the span from its left edge. Whichever side gives the larger z decides which edge
            // moves; the other edge is then re-optimised by a three-way search with the moved edge
            // fixed.
            pick_binary_split(p1, right, out  l_tmp, out  z_tmp1, out n_tmp1);
            pick_binary_split(left, p2, out i_tmp, out z_tmp, out n_tmp);

            // Left span wins: the left edge may move left to that split point, then the right edge
            // is searched over left + w - 1 .. p2.
            if (z_tmp1 > z_tmp)
            {
                left = Math.Min(left_tmp, l_tmp);
                int[] x1 = new int[1];
                x1[0] = left;

                int n_2 = p2 - (left + w - 1) + 1;
                int[] x2 = new int[n_2];
                for (int j = 0; j < n_2; j++)
                {
                    x2[j] = j + (left + w - 1);
                }

                right = left + which_max(three_way_split(p1, x1, x2, p2)) + w - 1;
            }
            else
            {
                // Right span wins: the split point minus one may extend the right edge, then the
                // left edge is searched over p1 .. right - w + 1 with the right edge fixed.
                right = Math.Max(right_tmp, i_tmp - 1);

                int[] x1_ = new int[1];
                x1_[0] = right;

                int n3 = right - w + 1 - p1 + 1;
                int[] x2_ = new int[n3];
                for (int j = 0; j < n3; j++)
                {
                    x2_[j] = j + (p1);
                }

                left = p1 + which_max(three_way_split(p1, x2_, x1_, p2));

            }

            int[] left_x = new int[1] { left };
            int[] right_x = new int[1] { right };

            float[] three_way_res = new float[1];
            // The reported z is the three-way statistic of the final refined edges.
            three_way_res = three_way_split(p1, left_x, right_x, p2);

            z = three_way_res[0];
        }

        /// <summary>
        /// Scans window widths 4, 8, 16 and 32, stopping before min(n - 2, 33), and keeps the
        /// segment with the largest z. For n = 8 only width 4 is tried; for n = 20, widths 4, 8 and
        /// 16. If no width is tried, best_z stays -1 and both edges stay 0.
        /// </summary>
        private void quick_find(int p1, int p2, out int best_left, out int best_right, out float best_z)
        {
            int n = p2 - p1 + 1;
            best_z = -1;
            best_left = 0;
            best_right = 0;
            float z;
            int left, right;

            for (int w = 4, wmax = Math.Min(n - 2, 33); w < wmax; w *= 2)
            {
                pick_most_different_segment(p1, p2, w, out left, out right, out z);
                if (z > best_z)
                {
                    best_left = left;
                    best_right = right;
                    best_z = z;
                }
            }
        }

        /// <summary>
        /// Chooses a copy number for one segment by summing each model's per-probe log-likelihoods
        /// (NaN and infinite terms skipped) and taking the largest. Index 5 is copy-neutral LOH,
        /// which is reported as 2. conf is the winning sum minus the copy-2 sum, so it is 0 when
        /// copy 2 wins and non-negative otherwise.
        /// </summary>
        private void estimatecn(float[] baf, float[] lrr, float het_freq, float lrdev, out int cn, out float conf, string chr, int startPos, int endPos)
        {
            float[] cn0_array = dcn0(lrr, baf, true);
            float[] cn1_array = dcn1(lrr, baf, lrdev, true);
            float[] cn2_array = dcn2(lrr, baf, het_freq, lrdev, true);
            float[] cn3_array = dcn3(lrr, baf, het_freq, lrdev, true);
            float[] cn4_array = dcn4(lrr, baf, het_freq, lrdev, true);
            // The length-1 placeholder marks LOH scoring as off; the sentinel below then keeps
            // index 5 from winning. A one-probe segment also leaves a length-1 array, so it is
            // handled the same way.
            float[] cnNeutralLOH_array = new float[1];

            if (_props.DetectExtendedHomozygosity)
            {
                cnNeutralLOH_array = dcn_neutralLOH(lrr, baf, lrdev, true);
            }

            float cn0, cn1, cn2, cn3, cn4, cnNeutralLOH;
            cn0 = sum_remove_na(cn0_array);
            cn1 = sum_remove_na(cn1_array);
            cn2 = sum_remove_na(cn2_array);
            cn3 = sum_remove_na(cn3_array);
            cn4 = sum_remove_na(cn4_array);
            cnNeutralLOH = -9999999f;

            if (cnNeutralLOH_array.Length > 1)
            {
                cnNeutralLOH = sum_remove_na(cnNeutralLOH_array);
            }

            float[] cntmp = new float[6] { cn0, cn1, cn2, cn3, cn4, cnNeutralLOH };
            cn = which_max(cntmp);
            conf = cntmp[cn] - cntmp[2];

            if (cn == cntmp.Length - 1) { cn = 2; } //if this is set to Neutral-LOH then change it be Neutral (for display purposes)

            // Appends one tab-separated row per segment, matching the header written by
            // SetLogFile.
            if (_props.LogDiagnosticInfo)
            {
                string logMessage;
                logMessage = chr + "\t" + startPos + "\t" + endPos + "\t" + cn0 + "\t" + cn1 + "\t" + cn2 + "\t" + cn3 + "\t" + cn4 + "\t" + cnNeutralLOH + "\t" + lrr.Length + "\t" + cn + "\t" + conf;
                using (TextWriter tw = new StreamWriter(logFile, true))
                {
                    tw.WriteLine(logMessage);
                }
            }

        }

        /// <summary>
        /// Recursively splits block p1..p2 (1-based, inclusive) and returns the 1-based first probe
        /// of each new segment. Returns null when the block has fewer than 8 probes or the best
        /// window z is below 6. Otherwise a side split is kept only when a Welch t-test between
        /// neighbouring pieces gives a two-sided p below 0.01, and the resulting pieces are
        /// partitioned again.
        /// </summary>
        private int[] partition(int p1, int p2)
        {
            if ((p2 - p1 + 1) < 8) { return null; }
            int seg1_end, seg2_start, seg2_end, seg3_start;
            float z;
            quick_find(p1, p2, out seg2_start, out seg2_end, out z);
            if (z < 6) { return null; }

            // Max and Min keep the flanking pieces at least one probe long when the window touches
            // a block edge; CN is 0-based, hence the - 1 in the copies.
            seg1_end = Math.Max(p1, seg2_start - 1);

            float[] seg1CN = new float[seg1_end - p1 + 1];
            for (int i = 0; i < seg1_end - p1 + 1; i++)
            {
                seg1CN[i] = this.CN[i + p1 - 1];
            }

            float[] seg2CN = new float[seg2_end - seg2_start + 1];
            for (int i = 0; i < seg2_end - seg2_start + 1; i++)
            {
                seg2CN[i] = this.CN[i + seg2_start - 1];
            }

            seg3_start = Math.Min(seg2_end + 1, p2);

            float[] seg3CN = new float[p2 - seg3_start + 1];
            for (int i = 0; i < p2 - seg3_start + 1; i++)
            {
                seg3CN[i] = this.CN[i + seg3_start - 1];
            }

            //now do split left and right
            int n1 = seg1CN.Length;
            int n2 = seg2CN.Length;
            int n3 = seg3CN.Length;
            float fit1 = 0, fit2 = 0;
            // Pieces that are too short get p = 1, so that side is not split. The left test needs
            // more than 3 probes on both sides, the right one more than 1.
            if (n1 > 3 && n2 > 3)
            {
                fit1 = t_test(seg1CN, seg2CN);
            }
            else
            {
                fit1 = 1;
            }

            if (n2 > 1 && n3 > 1)
            {
                fit2 = t_test(seg2CN, seg3CN);
            }
            else
            {
                fit2 = 1;
            }

            int[] res;
            Breakpoints breaks = new Breakpoints();
            // Both sides significant: the window becomes its own segment, with breaks at its first
            // probe and one past its last.
            if (fit1 < 0.01 && fit2 < 0.01)
            {
                int[] indices1 = partition(p1, seg2_start - 1);
                int[] indices3 = partition(seg2_start, seg2_end);
                int[] indices2 = partition(seg2_end + 1, p2);

                // Breaks are added here unordered; cnvpartition sorts the combined list
                // afterwards.
                breaks.positions.Add(seg2_start);
                breaks.positions.Add(seg2_end + 1);
                breaks.AddRange(indices1);
                breaks.AddRange(indices3);
                breaks.AddRange(indices2);

                res = breaks.positions.ToArray();
            }
            else if (fit1 < 0.01)
            {
                int[] indices1 = partition(p1, seg2_start - 1);
                int[] indices2 = partition(seg2_start, p2);
                breaks.positions.Add(seg2_start);
                breaks.AddRange(indices1);
                breaks.AddRange(indices2);

                res = breaks.positions.ToArray();
            }
            else if (fit2 < 0.01)
            {
                int[] indices1 = partition(p1, seg2_end);
                int[] indices2 = partition(seg2_end + 1, p2);
                breaks.positions.Add(seg2_end + 1);
                breaks.AddRange(indices1);
                breaks.AddRange(indices2);

                res = breaks.positions.ToArray();
            }
            else
            {
                res = breaks.positions.ToArray();
            }

            if (breaks.positions.Count == 0)
            {
                res = new int[0];
            }

            return res;

        }

        /// <summary>
        /// Runs the whole pipeline on the parallel input arrays: build and sort data points,
        /// compute and standardise per-probe scores, find blocks and breakpoints, estimate and
        /// merge segment copy numbers, then filter. Order matters: CN and S must be set before the
        /// partition loop, and regionStarts/regionEnds must be filled before
        /// FindHomozygosityRegion.
        /// </summary>
        private List<CNVBookmarkRegion> cnvpartition(string[] chr, int[] pos, float[] lrr, float[] baf, string[] gtype, float[] hetFreq, string sample_id, int w, string gender, ISampleAndChromosomeData2 projectData)
        {
            UpdateProgressMessage("Starting cnvpartition...", projectData);

            projectData.UpdateProgressPercent(20);

            List<CNVBookmarkRegion> regionList = new List<CNVBookmarkRegion>();
            List<DataPoint> dataPoints = new List<DataPoint>(1);
            for (int i = 0; i < pos.Length; i++)
            {
                DataPoint data_point = new DataPoint();
                data_point.chr = chr[i];
                data_point.position = pos[i];
                data_point.lrr = lrr[i];
                data_point.baf = baf[i];
                data_point.gtype = gtype[i];
                data_point.hetFreq = hetFreq[i];
                //don't bother with NaN and Y chromosomes if they are female

                if ((gender.ToUpper().Contains("F")) && (chr[i] == "Y"))
                    { continue; }
                
                if (!(float.IsNaN(data_point.lrr)))
                    { dataPoints.Add(data_point); }

            }

            // The input arrays are cleared here; from this point only the copies held in
            // dataPoints are used.
            Array.Clear(lrr, 0, lrr.Length);
            Array.Clear(baf, 0, baf.Length);
            Array.Clear(gtype, 0, gtype.Length);
            Array.Clear(hetFreq, 0, hetFreq.Length);
            lrr = baf = null;
            gtype = null;
            hetFreq = null;

            // Block detection starts a new block at each change of chromosome label, so it relies
            // on this sort keeping each chromosome's points adjacent.
            dataPoints.Sort();
            int dataCount = dataPoints.Count;

            // Fixed LRR SD and heterozygote frequency, used by every likelihood model for this
            // sample.
            float sd = 0.18f;
            float het_freq = 1.0f / 3.0f;

            float[] dataBAF = new float[dataPoints.Count];
            float[] dataLRR = new float[dataPoints.Count];

            for (int index = 0; index < dataPoints.Count; index++)
            {
                DataPoint dataPoint = dataPoints[index];
                dataBAF[index] = dataPoint.baf;
                dataLRR[index] = dataPoint.lrr;
            }

            UpdateProgressMessage("Compute copy numbers...", projectData);
            projectData.UpdateProgressPercent(40);
            float[] cn = lrrbaf2cn(dataLRR, dataBAF, het_freq, sd);
            // Standardised to mean 0 and SD 1 so the split statistics can treat each score as unit
            // variance.
            this.CN = Scale(cn);

            Array.Clear(cn, 0, cn.Length);
            cn = null;

            this.S = cumsum(this.CN);

            EvaluateChrStartsAndStops(dataPoints);

            List<int> break_list = new List<int>();

            UpdateProgressMessage("Compute breakpoints...", projectData);
            projectData.UpdateProgressPercent(60);
            // Each block is partitioned independently, so breakpoints never span a chromosome
            // change or a large position gap.
            for (int i = 0; i < this.allstarts.Length; i++)
            {
                int[] breakPosition = partition(this.allstarts[i], this.allstops[i]);
                if (breakPosition != null)
                {
                    break_list.AddRange(breakPosition);
                }

                currentChr = dataPoints[this.allstarts[i] - 1].chr;
            }

            Array.Clear(CN, 0, CN.Length);
            Array.Clear(S, 0, S.Length);
            CN = null;
            S = null;

            List<int> regionLengths = new List<int>();
            // Regions are built only if at least one breakpoint was found; otherwise regionList
            // stays empty and the sample yields no regions, homozygosity ones included.
            if (break_list.Count != 0)
            {
                // Block starts are added as region starts as well, then everything is sorted into
                // ascending probe order.
                break_list.AddRange(this.allstarts);
                break_list.Sort();

                // typearray flags each probe that begins a region; its running total therefore
                // ends at the number of distinct region starts.
                int[] typearray = new int[dataCount];
                for (int i = 0; i < dataCount; i++)
                {
                    if (break_list.Contains(i + 1))
                    {
                        typearray[i] = 1;
                    }
                }

                int[] cumsumTypeArray = cumsum(typearray);
                int numRegions = cumsumTypeArray[typearray.Length - 1];
                int[] estimates_cn = new int[numRegions];
                float[] estimates_conf = new float[numRegions];

                UpdateProgressMessage("Estimate copy number in each region...", projectData);

                projectData.UpdateProgressPercent(80);
                for (int regionRow = 0; regionRow < numRegions; regionRow++)
                {
                    int numData = 0;
                    string chrTmp = dataPoints[break_list[regionRow] - 1].chr;
                    int startPos = dataPoints[break_list[regionRow] - 1].position;

                    int endPos = 0;
                    // The last region runs to the final block stop; every other region ends one
                    // probe before the next region start. Starts 1, 41, 77 with a final stop of
                    // 100 give lengths 40, 36 and 24.
                    if (regionRow == numRegions - 1)
                    {
                        numData = this.allstops[this.allstops.Length - 1] - break_list[regionRow] + 1;
                        endPos = dataPoints[this.allstops[this.allstops.Length - 1] - 1].position;
                    }
                    else
                    {
                        numData = break_list[regionRow + 1] - break_list[regionRow];
                        endPos = dataPoints[break_list[regionRow + 1] - 2].position;
                    }

                    float[] lrr2 = new float[numData];
                    float[] baf2 = new float[numData];
                    // break_list holds 1-based indices, so subtracting 1 gives the array offset.
                    Array.Copy(dataLRR, break_list[regionRow] - 1, lrr2, 0, numData); //this is why we had to use floats instead of ints
                    Array.Copy(dataBAF, break_list[regionRow] - 1, baf2, 0, numData);

                    estimatecn(baf2, lrr2, het_freq, sd, out  estimates_cn[regionRow], out  estimates_conf[regionRow], chrTmp, startPos, endPos);

                }

                UpdateProgressMessage("Combine adjacent regions...", projectData);
                projectData.UpdateProgressPercent(85);
                // estimates_cn and estimates_conf are read by value at the call and only
                // overwritten through the out parameters when the method returns, so the merged
                // arrays replace the originals.
                List<int> combinedRegStarts = CombineAdjacentRegions(numRegions, estimates_cn, estimates_conf, break_list, out  estimates_cn, out  estimates_conf);

                this.regionStarts = new List<int>();
                this.regionEnds = new List<int>();

                FindRegionStartsAndEnds(dataPoints.Count, combinedRegStarts, out  this.regionStarts, out  this.regionEnds);


                UpdateProgressMessage("Output CNV regions...", projectData);
                projectData.UpdateProgressPercent(90);

                for (int j = 0; j < this.regionStarts.Count; j++)
                {
                    CNVBookmarkRegion region = new CNVBookmarkRegion();
                    region.chr = dataPoints[this.regionStarts[j] - 1].chr;
                    region.start = dataPoints[this.regionStarts[j] - 1].position;
                    region.stop = dataPoints[this.regionEnds[j] - 1].position;
                    region.value = estimates_cn[j];
                    region.confidence = estimates_conf[j];

                    // Probe count of the merged region, kept in step with regionList for the
                    // MinProbeCount filter below.
                    int indexCount = this.regionEnds[j] - 1 - (this.regionStarts[j] - 1) + 1;

                    regionLengths.Add(indexCount);

                    regionList.Add(region);
                }
            }

            List<CNVBookmarkRegion> homozygosityRegList = new List<CNVBookmarkRegion>();
            // Runs on the unfiltered regionList, whose indices still match regionStarts and
            // regionEnds.
            if (regionList.Count > 0 && _props.DetectExtendedHomozygosity)
            {
                homozygosityRegList = FindHomozygosityRegion(regionList, dataPoints);
                UpdateProgressMessage("Detecting regions of extended homozygosity...", projectData);
                projectData.UpdateProgressPercent(95);

            }

            List<CNVBookmarkRegion> regionList2 = new List<CNVBookmarkRegion>(1);

            for (int index = 0; index < regionList.Count; index++)
            {
                //copy-neutral calls are only reported on the Y chromosome
                if (regionList[index].value == 2 && regionList[index].chr != "Y") 
                    { continue; }

                // The confidence and probe-count filters apply only to CNV calls; the homozygosity
                // regions appended below are not filtered here.
                if (regionList[index].confidence < _props.ConfidenceThreshold) 
                    { continue; }


                float probeCount = regionLengths[index];
                if (probeCount < _props.MinProbeCount) { continue; }
                regionList2.Add(regionList[index]);
            }


            if (homozygosityRegList.Count > 0)
            {
                regionList2.AddRange(homozygosityRegList);
            }

            return regionList2;
        }

        /// <summary>
        /// For each copy-2 merged region, copies its data points and collects the homozygous runs
        /// found in them. The 1-based inclusive bounds become a 0-based half-open loop.
        /// </summary>
        private List<CNVBookmarkRegion> FindHomozygosityRegion(List<CNVBookmarkRegion> regionList, List<DataPoint> dataPoints)
        {
            List<CNVBookmarkRegion> homozygoteRegionList = new List<CNVBookmarkRegion>();

            for (int i = 0; i < regionList.Count; i++)
            {
                if (regionList[i].value != 2) { continue; }

                List<DataPoint> dataPointList = new List<DataPoint>();
                int startCounter = this.regionStarts[i] - 1;
                int endCounter = this.regionEnds[i];

                for (int j = startCounter; j < endCounter; j++)
                {
                    dataPointList.Add(dataPoints[j]);
                }

                List<CNVBookmarkRegion> tempRegionList = ExtractHomozygosityRegion(dataPointList);

                homozygoteRegionList.AddRange(tempRegionList);
            }


            return homozygoteRegionList;
        }

        /// <summary>
        /// Scans one region for runs that start at a call other than AB or NC and continue until
        /// the next AB or the end; NC calls inside a run are skipped in the counts. A run is kept
        /// when its non-NC count, its statistic n*H/(n-H) over summed hetFreq H, and its base-pair
        /// span all reach the thresholds. The statistic becomes the confidence and the copy number
        /// is 2.
        /// </summary>
        private List<CNVBookmarkRegion> ExtractHomozygosityRegion(List<DataPoint> dataPoints)
        {

            List<CNVBookmarkRegion> homozygoteRegionList = new List<CNVBookmarkRegion>();

            int homozygoteCount = 0;
            int j = 0;
            int dataPointCount = 0;
            float heterozygoteFreqSum = 0;

            for (dataPointCount = 0; dataPointCount < dataPoints.Count; dataPointCount++)
            {
                if (dataPoints[dataPointCount].gtype != "AB" && dataPoints[dataPointCount].gtype != "NC")
                {
                    homozygoteCount = 0;
                    j = dataPointCount;
                    heterozygoteFreqSum = 0;

                    while (j < dataPoints.Count && (dataPoints[j].gtype != "AB"))
                    {
                        if (dataPoints[j].gtype != "NC")
                        {
                            heterozygoteFreqSum += dataPoints[j].hetFreq;
                            homozygoteCount = homozygoteCount + 1;
                        }
                        j = j + 1;
                    }

                    // For 100 counted calls with hetFreq 0.3 each, H = 30 and the statistic is 100
                    // * 30 / 70, about 42.9. The span runs from the first to the last point of the
                    // run, which may be an NC.
                    float currentChiSquare = homozygoteCount * heterozygoteFreqSum / (homozygoteCount - heterozygoteFreqSum);
                    int currentRegionSize = (int)dataPoints[j - 1].position - (int)dataPoints[dataPointCount].position;
                    if (homozygoteCount >= this.minHomozygoteCount && currentChiSquare >= this.chiSquareThreshold && currentRegionSize >= minHomozygousRegion)
                    {
                        CNVBookmarkRegion region = new CNVBookmarkRegion();
                        region.chr = dataPoints[0].chr;
                        region.start = dataPoints[dataPointCount].position;
                        region.stop = dataPoints[j - 1].position;
                        region.value = 2;
                        region.confidence = currentChiSquare;

                        homozygoteRegionList.Add(region);
                        if (_props.LogDiagnosticInfo)
                        {
                            string logMessage;
                            // Uses the estimatecn log layout: the likelihood columns are NaN, the
                            // statistic goes in the LOH column and the homozygote count in the
                            // probe-count column.
                            logMessage = region.chr + "\t" + region.start + "\t" + region.stop + "\t" + Single.NaN + "\t" + Single.NaN + "\t" + Single.NaN + "\t" + Single.NaN + "\t" + Single.NaN + "\t" + region.confidence + "\t" + homozygoteCount + "\t" + region.value + "\t" + region.confidence;
                            using (System.IO.TextWriter tw = new System.IO.StreamWriter(logFile, true))
                            {
                                tw.WriteLine(logMessage);
                            }
                        }
                    }

                    // Resumes after the point that stopped the run, which is an AB call or past
                    // the end.
                    dataPointCount = j;
                }
            }
            return homozygoteRegionList;

        }

        /// <summary>
        /// Merges consecutive regions with the same copy number. A new group starts whenever the
        /// copy number changes or the region begins a block, so merges never cross a chromosome or
        /// gap. A merged confidence is the mean of its members: copy numbers 1, 1, 2 with
        /// confidences 4, 6, 3 and no block start at the second give starts at regions 0 and 2,
        /// copy numbers 1, 2 and confidences 5, 3.
        /// </summary>
        private List<int> CombineAdjacentRegions(int numRegions, int[] estimates_cn, float[] estimates_conf, List<int> breakList, out int[] combined_cn, out float[] combined_conf)
        {
            List<int> combined_cn_list = new List<int>(1);
            List<float> combined_conf_list = new List<float>(1);
            List<int> combinedRegStarts = new List<int>(1);
            float confTmp = 0;
            int numConfTmp = 0;
            int cnTmpForAdjacentRegs = -1; //initialize below CN minimum

            List<int> allStartsAsList = new List<int>(1);
            allStartsAsList.AddRange(this.allstarts);

            for (int i = 0; i < numRegions; i++)
            {
                if (allStartsAsList.Contains(breakList[i]))
                {
                    cnTmpForAdjacentRegs = -1;
                }

                int currentCN = estimates_cn[i];
                if (currentCN != cnTmpForAdjacentRegs)
                {
                    combined_cn_list.Add(estimates_cn[i]);
                    combinedRegStarts.Add(breakList[i]);

                    if (combined_cn_list.Count > 1) //wait until we've found the second region before dividing (just to be consistent with arrays)
                    {
                        // A finished group's mean is emitted when the next group opens, and the
                        // last group's is added after the loop, which keeps all three lists equal
                        // in length.
                        combined_conf_list.Add(confTmp / numConfTmp);
                    }
                    numConfTmp = 0;
                    confTmp = 0;
                }

                cnTmpForAdjacentRegs = currentCN;
                confTmp = confTmp + estimates_conf[i];
                numConfTmp = numConfTmp + 1;
            }

            combined_conf_list.Add(confTmp / numConfTmp);
            combined_cn = combined_cn_list.ToArray();
            combined_conf = combined_conf_list.ToArray();

            return combinedRegStarts;
        }

        /// <summary>
        /// Each region ends one probe before the next one starts, and the last ends at dataCount:
        /// starts 1, 41, 77 with 100 points give ends 40, 76 and 100.
        /// </summary>
        private void FindRegionStartsAndEnds(int dataCount, List<int> combinedRegStarts, out List<int> regionStarts, out List<int> regionEnds)
        {
            regionStarts = new List<int>(1);
            regionEnds = new List<int>(1);

            regionStarts.AddRange(combinedRegStarts);

            for (int i = 0; i < combinedRegStarts.Count; i++)
            {
                if (i > 0)
                {
                    regionEnds.Add(combinedRegStarts[i] - 1);
                }
            }

            regionEnds.Add(dataCount);
        }


        private List<float> CorrectGCWave(List<float> lrrList)
        {
            List<float> correctedLRRList = new List<float>();

            //place holder
            correctedLRRList = lrrList;

            return correctedLRRList;
        }

        #region mathFunctions
        /// <summary>
        /// Expects x already standardised; dividing by sd turns the standard normal density into
        /// the density of the original variable.
        /// </summary>
        private double dnorm(double x, double sd) //no mean version
        {
            return (Math.Exp(-x * x / 2) * INV_SQRT_2PI_double) / sd;
        }

        private double dnorm(double x, double mean, double sd)
        {
            return dnorm((x - mean) / sd, sd);
        }

        /// <summary>
        /// Log counterpart: subtracts the log normalising constant, half of x squared, and the log
        /// of sd.
        /// </summary>
        private double log_dnorm(double x, double sd) //no mean version
        {
            return -(LOG_SQRT_2PI_double + x * x / 2.0 + Math.Log(sd));
        }

        private double log_dnorm(double x, double mean, double sd)
        {
            return log_dnorm((x - mean) / sd, sd);
        }

        /// <summary>
        /// Returns the first index of the largest value. NaN never compares greater, and if nothing
        /// exceeds Single.MinValue (an empty array, all NaN or all negative infinity) the result is
        /// 0.
        /// </summary>
        private int which_max(float[] inArray) //floats
        {
            int whichMax = 0;
            float tempMax = Single.MinValue;
            for (int i = 0; i < inArray.Length; i++)
            {
                if (inArray[i] > tempMax) { whichMax = i; tempMax = inArray[i]; }
            }
            return whichMax;
        }

        private int which_max(double[] inArray) //doubles
        {
            int whichMax = 0;
            double tempMax = Double.MinValue;
            for (int i = 0; i < inArray.Length; i++)
            {
                if (inArray[i] > tempMax) { whichMax = i; tempMax = inArray[i]; }
            }
            return whichMax;
        }

        /// <summary>
        /// Sums only finite values, so probes whose log-likelihood is NaN or infinite add nothing
        /// to a model's total.
        /// </summary>
        private float sum_remove_na(float[] cn_in) //floats
        {
            float result = 0.0f;
            for (int i = 0; i < cn_in.Length; i++)
            {
                if (!(Single.IsNaN(cn_in[i])) && (!Single.IsInfinity(cn_in[i])))
                {
                    result += cn_in[i];
                }
            }
            return result;
        }

        private double sum_remove_na(double[] cn_in) //doubles
        {
            double result = 0.0;
            for (int i = 0; i < cn_in.Length; i++)
            {
                if (!(Double.IsNaN(cn_in[i])) && (!Double.IsInfinity(cn_in[i])))
                {
                    result += cn_in[i];
                }
            }
            return result;
        }

        /// <summary>
        /// Prefix sums with a leading 0 and length n + 1: input {2, 3, 4} gives {0, 2, 5, 9}, so
        /// output[k] is the sum of the first k values.
        /// </summary>
        private float[] cumsum(float[] input) //floats
        {
            float[] output = new float[input.Length + 1];
            float sum = 0;

            for (int i = 1; i <= input.Length; i++) //summing from i=1 instead of 0 in C#
            {
                sum = sum + input[i - 1]; 
                output[i] = sum;
            }

            return output;
        }

        private double[] cumsum(double[] input) //doubles
        {
            double[] output = new double[input.Length + 1];
            double sum = 0;

            for (int i = 1; i <= input.Length; i++) //summing from i=1 instead of 0 in C#
            {
                sum = sum + input[i - 1];
                output[i] = sum;
            }

            return output;


        }

        /// <summary>
        /// Unlike the float version, there is no leading 0 and the output has the input's length:
        /// {1, 0, 1} gives {1, 1, 2}, so the last element is the total.
        /// </summary>
        private int[] cumsum(int[] input) //ints
        {
            int[] output = new int[input.Length];
            int sum = 0;

            for (int i = 0; i < input.Length; i++)
            {
                sum = sum + input[i];
                output[i] = sum;
            }

            return output;
        }

        /// <summary>
        /// Standardises to mean 0 and sample SD 1 (divisor n - 1). For {1, 2, 3}: mean 2, SD 1,
        /// result {-1, 0, 1}.
        /// </summary>
        private float[] Scale(float[] cn) //for floats
        {
            float sum = 0, mean = 0;
            float[] tmp1 = new float[cn.Length], tmp2 = new float[cn.Length];

            for (int i = 0; i < cn.Length; i++)
            {
                sum = sum + cn[i];
            }

            mean = sum / cn.Length;

            for (int i = 0; i < cn.Length; i++)
            {
                tmp1[i] = cn[i] - mean;
            }

            float tmp3 = 0;
            for (int i = 0; i < cn.Length; i++)
            {
                tmp3 += tmp1[i] * tmp1[i];
            }

            float sd = (float)Math.Sqrt(tmp3 / (cn.Length - 1));

            for (int i = 0; i < cn.Length; i++)
            {
                tmp2[i] = tmp1[i] / sd;
            }
            return tmp2;
        }

        private double[] Scale(double[] cn) //No one will use this.....just to have it as generic as possible
        {
            double sum = 0, mean = 0;
            double[] tmp1 = new double[cn.Length], tmp2 = new double[cn.Length];

            for (int i = 0; i < cn.Length; i++)
            {
                sum = sum + cn[i];
            }

            mean = sum / cn.Length;

            for (int i = 0; i < cn.Length; i++)
            {
                tmp1[i] = cn[i] - mean;
            }

            double tmp3 = 0;
            for (int i = 0; i < cn.Length; i++)
            {
                tmp3 += (tmp1[i] * tmp1[i]);
            }

            double sd = Math.Sqrt(tmp3 / (cn.Length - 1));

            for (int i = 0; i < cn.Length; i++)
            {
                tmp2[i] = tmp1[i] / sd;
            }

            return tmp2;

        }
        #endregion

        /// <summary>
        /// Finds 1-based inclusive chromosome bounds by watching for label changes, then splits
        /// them at large position gaps to form allstarts and allstops. Each gap adds an end at its
        /// left probe and a start at its right probe. Because blocks are disjoint and ascending,
        /// sorting both lists separately keeps start and stop pairs aligned.
        /// </summary>
        private void EvaluateChrStartsAndStops(List<DataPoint> dataPoints)
        {
            //find chr starts
            List<int> chrstartsList = new List<int>(1);
            List<int> chrstopsList = new List<int>(1);

            List<int> allstartsList = new List<int>(1);
            List<int> allstopsList = new List<int>(1);

            // Sentinel previous label; a stop is recorded only once a real label has been seen.
            string lastChr = "-1";
            int i;
            for (i = 0; i < dataPoints.Count; i++)
            {
                string currentChr = dataPoints[i].chr;
                if (currentChr != lastChr)
                {
                    chrstartsList.Add(i + 1);
                    if (lastChr != "-1")
                    {
                        chrstopsList.Add(i);
                    }
                }
                lastChr = currentChr;
            }

            // After the loop, i equals the point count, which is the last chromosome's 1-based
            // stop.
            chrstopsList.Add(i);

            List<int> gapStarts;
            List<int> gapStops;
            EvaluateProbeGaps(dataPoints, chrstartsList, chrstopsList, out gapStarts, out gapStops);

            allstartsList.AddRange(chrstartsList);
            allstopsList.AddRange(chrstopsList);

            allstartsList.AddRange(gapStops);
            allstopsList.AddRange(gapStarts);

            allstartsList.Sort();
            allstopsList.Sort();

            this.chrstarts = chrstartsList.ToArray();
            this.chrstops = chrstopsList.ToArray();

            this.allstarts = allstartsList.ToArray();
            this.allstops = allstopsList.ToArray();
        }

        /// <summary>
        /// Within each chromosome, compares the positions of neighbouring probes. A 1-based start
        /// used as a 0-based index points at the second probe, so j and j - 1 are 1-based probes j
        /// + 1 and j. A gap above GapSizeThreshold ends a block at j and starts one at j + 1: a gap
        /// between probes 40 and 41 adds 40 to gapStarts and 41 to gapStops.
        /// </summary>
        private void EvaluateProbeGaps(List<DataPoint> dataPoints, List<int> chrStartList, List<int> chrStopList, out List<int> gapStarts, out List<int> gapStops)
        {
            gapStarts = new List<int>();
            gapStops = new List<int>();
            int gapSizeThreshold = _props.GapSizeThreshold;

            for (int i = 0; i < chrStartList.Count; i++)
            {
                for (int j = chrStartList[i]; j < chrStopList[i]; j++)
                {
                    int gapSize = dataPoints[j].position - dataPoints[j - 1].position;

                    if (gapSize > gapSizeThreshold)
                    {
                        gapStarts.Add(j);
                        gapStops.Add(j + 1);
                    }
                }
            }
        }

        private float mean(List<int> inputList)
        {
            int sum = 0;
            float mean = 0;

            for (int i = 0; i < inputList.Count; i++)
            {
                sum += inputList[i];
            }

            mean = (float)sum / (float)inputList.Count;
            return mean;
        }

        private float mean(List<float> inputList)
        {
            float sum = 0;
            float mean = 0;

            for (int i = 0; i < inputList.Count; i++)
            {
                sum += inputList[i];
            }

            mean = sum / inputList.Count;
            return mean;
        }

        private float stdDev(List<int> inputList, float mean)
        {
            float stdDev = 0;
            float tempAdd = 0;

            for (int i = 0; i < inputList.Count; i++)
            {
                tempAdd += (float)Math.Pow((double)(mean - inputList[i]), 2);
            }

            stdDev = (float)Math.Sqrt(tempAdd / inputList.Count);
            return stdDev;
        }

        private float stdDev(List<float> inputList, float mean)
        {
            float stdDev = 0;
            float tempAdd = 0;

            for (int i = 0; i < inputList.Count; i++)
            {
                tempAdd += (float)Math.Pow((double)(mean - inputList[i]), 2);
            }

            stdDev = (float)Math.Sqrt(tempAdd / inputList.Count);
            return stdDev;
        }

        private double t_test(double[] x, double[] y)
        {
            double bothTails = 0, leftTail = 0, rightTail = 0;

            studentttests.unequalvariancettest(ref x, x.Length, ref y, y.Length, ref bothTails, ref leftTail, ref rightTail);



            //considered using leftTail, but it always come out 0.5 (which is useless for us)
            return bothTails;
        }

        /// <summary>
        /// Welch (unequal-variance) t-test from the AlgLib studentttests routine; the two-sided
        /// p-value is returned and compared with 0.01 in partition.
        /// </summary>
        private float t_test(float[] x, float[] y)
        {
            float bothTails = 0, leftTail = 0, rightTail = 0;

            studentttests.unequalvariancettest(ref x, x.Length, ref y, y.Length, ref bothTails, ref leftTail, ref rightTail);

            return bothTails;
        }

        private float ComputeLogRStdDev(List<DataPoint> dataPoints)
        {
            float logRStdDev = 0f;

            List<float> tempLRRList = new List<float>();
            for (int i = 0; i < dataPoints.Count; i++)
            {
                DataPoint dataPoint = dataPoints[i];
                if (!(dataPoint.chr.Contains("X") || dataPoint.chr.Contains("Y") || dataPoint.chr.Contains("M")))
                {
                    tempLRRList.Add(dataPoint.lrr);
                }
            }

            float mean = this.mean(tempLRRList);
            logRStdDev = this.stdDev(tempLRRList, mean);

            return logRStdDev;
        }

        /// <summary>
        /// Working folder under the local application data directory, created when it does not
        /// exist.
        /// </summary>
        private void setTempDir()
        {
            string RALNEDEX_DIR = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ralnedex");
            this.tempDir = Path.Combine(RALNEDEX_DIR, "cnvPartition");
            
            if (!Directory.Exists(this.tempDir))
            {
                Directory.CreateDirectory(this.tempDir);
            }
        }


        /// <summary>
        /// Names the log file after the sample and the month, day, 12-hour hour and minute of the
        /// call. The file is opened for append, so runs in the same minute share one file and each
        /// adds its own header row.
        /// </summary>
        private void SetLogFile()
        {
            // To create log msg of format 0123_0345
            DateTime time = DateTime.Now;
            string s = time.ToString("MMdd_hhmm");

            logFile = Path.Combine(this.tempDir, "cnvPartitionLog_" + currentSample + "_" + s + ".txt");


            string logMessage = "Chr\tStart Pos\tEnd Pos\tslikcn0\tslikcn1\tslikcn2\tslikcn3\tslikcn4\tslikcnNeutralLOH\tProbe Count\tCN\tConf";

            using (TextWriter tw = new StreamWriter(logFile, true))
            {
                tw.WriteLine(logMessage);
            }
        }

        //vv implementation of the CNVAlgorithm class methods vv
        public override string Name
        {
            // The host's display name includes the Version string.
            get { return "cnvPartition " + Version; }
        }

        public override string Version
        {
            get { return "1.2.1"; }
        }

        public override Object AlgorithmProperties
        {
            get
            {
                return _props;
            }
            set
            {
                // as yields null for any object that is not a cnvPartitionProperties.
                _props = value as cnvPartitionProperties;
            }
        }
    }
}
