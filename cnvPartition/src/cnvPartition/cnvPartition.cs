/*
 * Detects copy-number changes and runs of homozygosity for one sample at a time from per-probe log
 * R ratio (LRR) and B allele frequency (BAF) values, and returns them as bookmark regions.
 * EvaluateCNVAlgorithm filters probes into parallel lists and can correct LRR for ploidy, GC wave
 * and noise. It then hands arrays to cnvpartition, which turns each probe into an expected copy
 * number, standardizes it, and recursively splits each chromosome or gap-bounded block using z
 * scores and t-tests. Each region gets a copy number from summed per-state log-likelihoods, equal
 * neighbours are merged, and expected sex-chromosome states, low-confidence regions and short
 * regions are dropped. The shared fields S, S_squares, CN, allstarts, allstops, dataPoints,
 * regionStarts and regionEnds are filled by cnvpartition before partition, CombineAdjacentRegions
 * or FindHomozygosityRegion read them, and their index lists are 1-based.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Ralnedex.GenomeStudio.ColumnPlugin;

using AlgLibNET;
using NoiseFilter;

namespace cnvPartition
{
  /// <summary>
  /// Per-sample working state lives in instance fields that each EvaluateCNVAlgorithm call
  /// overwrites.
  /// </summary>
  public class cnvPartition : CNVAlgorithm
  {
    /// <summary>
    /// Copied from _props at the start of each EvaluateCNVAlgorithm call; ExtractHomozygosityRegion
    /// compares a run's count of called probes against it.
    /// </summary>
    private int minHomozygoteCount;
    /// <summary>
    /// Lower bound on a homozygous run's n·s / (n - s) statistic in ExtractHomozygosityRegion.
    /// </summary>
    private float chiSquareThreshold;
    /// <summary>
    /// Lower bound on the base-pair distance between the first and last probe of a homozygous run.
    /// </summary>
    private int minHomozygousRegion;
    private double eps = Math.Pow(10, -200);
    /// <summary>
    /// Added to every density so Math.Log never receives zero; its log, about -69.08, also serves
    /// as the floor score for a state that cannot fit.
    /// </summary>
    private float eps_float = (float) Math.Pow(10, -30);
    /// <summary>
    /// Prefix sums of CN with S[0] = 0 and S[k] the sum of the first k values, so the sum over
    /// 1-based probes a..b is S[b] - S[a - 1].
    /// </summary>
    private float[] S;
    /// <summary>
    /// Prefix sums of squared CN in the same layout as S, used for pooled variances in the split
    /// tests.
    /// </summary>
    private double[] S_squares;
    /// <summary>
    /// Standardized expected copy number per probe, 0-based, in the sorted dataPoints order.
    /// </summary>
    private float[] CN;
    private int[] chrstarts;
    private int[] chrstops;
    /// <summary>
    /// 1-based first and last probes of each block that partition works on: a chromosome run, cut
    /// further at large position gaps; allstarts[k] pairs with allstops[k].
    /// </summary>
    private int[] allstarts;
    private int[] allstops;
    /// <summary>
    /// 1-based first and last probes of each merged region, index-aligned with the bookmark list
    /// cnvpartition builds.
    /// </summary>
    private List<int> regionStarts;
    private List<int> regionEnds;
    /// <summary>
    /// Probes kept after filtering, sorted; every 1-based index in the fields above refers to this
    /// list.
    /// </summary>
    private List<DataPoint> dataPoints;
    private string currentChr;
    private string currentSample;
    private cnvPartitionProperties _props = new cnvPartitionProperties();
    private NoiseFilterLib noiseFilterLib = new NoiseFilterLib();

    private string tempDir;
    private string logChr = "2";
    private string logFile;
    private string detailedLogFile;
    private string inputLogFile;
    /// <summary>
    /// 1-based counter for progress text, advanced after each sample that reaches partitioning and
    /// wrapped by UpdateProgressMessage.
    /// </summary>
    private int sampleNumber = 1;
    /// <summary>
    /// "Sequencing" selects the LRR-only copy-number model; any other value uses the LRR plus BAF
    /// model.
    /// </summary>
    private string dataType = "Array";
    private int estimatedReadDepth = 40;
    Dictionary<string, float> gcMap = new Dictionary<string,float>();

    /// <summary>
    /// 1/sqrt(2π) and ln(sqrt(2π)), the normal-density constants used by dnorm and log_dnorm.
    /// </summary>
    private static double INV_SQRT_2PI_double = 0.3989422804014327;
    private static double LOG_SQRT_2PI_double = 0.9189385332046728;

    public cnvPartition()
    {

    }

    #region CNVAlgorithm Members

    /// <summary>
    /// Prefixes the sample counter and ID to the message. When the counter exceeds the project's
    /// sample count it restarts at 1, so after "96 of 96" the next run reports 1.
    /// </summary>
    private void UpdateProgressMessage(string message, ISampleAndChromosomeData2 projectData)
    {
      int numSamples = projectData.NumberOfSamples;
      if (sampleNumber > numSamples)
      {
        sampleNumber = 1;
      }
      string progMsg = "Processing Sample : " + sampleNumber + " of " + numSamples + ", Name: " + currentSample;
      Console.WriteLine(progMsg);
      projectData.UpdateProgressMessage(progMsg + ", " + message);
    }

    /// <summary>
    /// Runs the whole pipeline for the sample exposed by projectData: probe filtering into parallel
    /// lists, optional LRR corrections, then cnvpartition. The lists share one index per kept
    /// probe, so every kept probe adds one entry to each list, and to gcList only when GC
    /// adjustment is on.
    /// </summary>
    public override List<CNVBookmarkRegion> EvaluateCNVAlgorithm(ISampleAndChromosomeData2 projectData)
    {
      setTempDir();
      minHomozygoteCount = _props.MinHomozygoteCount;
      chiSquareThreshold = _props.ChiSquareThreshold;
      minHomozygousRegion = _props.MinHomozygousRegionSize;
      List<CNVBookmarkRegion> bookmarkList = new List<CNVBookmarkRegion>();
      string sampleGender = projectData.Gender;
      bool isEmpty = true;
      currentSample = projectData.SampleID;
      // SetLogFile builds paths from tempDir and currentSample, so it runs after both are set;
      // every later diagnostic write appends to the files it names.
      if (_props.LogDiagnosticInfo)
      {
        SetLogFile();
      }

      if (_props.LogDiagnosticInfo)
      {
        using (TextWriter diagnosticW = new StreamWriter(detailedLogFile, true))
        {
          diagnosticW.WriteLine("Sample gender = " + sampleGender);
          diagnosticW.WriteLine();
        }
      }

      UpdateProgressMessage("Getting SNP data..", projectData);
      projectData.UpdateProgressPercent(10);
      List<string> SNPNameList = new List<string>();
      List<string> SNPChromList = new List<string>();
      List<int> SNPPosList = new List<int>();
      List<float> SNPLrrList = new List<float>();
      List<float> SNPBafList = new List<float>();
      List<string> genotypeList = new List<string>();
      List<float> hetFreqList = new List<float>();
      List<float> gcList = new List<float>();
      List<bool> IntensityOnlyList = new List<bool>();
      Dictionary<string, float> gcFileData = new Dictionary<string, float>();

      int snpTotalCount = 0;
      int snpFilterCount = 0;

      // GC values come from the file only when adjustment, file use and a path are all set;
      // otherwise each probe falls back to its own G plus C fraction.
      if (_props.GcWaveAdjustLRR && _props.UseGcFile && !String.IsNullOrEmpty(_props.GcFile))
      {
        UpdateProgressMessage("Reading GC content file...", projectData);
        gcFileData = noiseFilterLib.ReadGCFile(gcFileData, _props.GcFile);
      }

      for (int i = 0; i < projectData.NumberOfSNPs; i++)
      {
        ISNPRecord2 snpRecord = projectData.GetSNPRecordV2(i);

        // Probes whose aux value equals the configured exclusion value are skipped before
        // counting, so snpTotalCount leaves them out.
        if (snpRecord.AuxValue != _props.ExcludeProbesWithAuxValue)
        {
          string chrom = snpRecord.Chromosome;
          snpTotalCount++;

          // Filter chrom and GenTrain score
          if ((chrom != "X" && chrom != "Y" && chrom != "XY" || _props.IncludeSexChromosomes) 
              && (!chrom.StartsWith("M") || _props.IncludeMitochondria)
              && (!(snpRecord.GenTrainScore < _props.GenTrainThreshold) || snpRecord.IntensityOnly) // genTrain or intensity only
              && (!snpRecord.IntensityOnly || !_props.ExcludeIntensityOnly))
          {
            // A probe reaches here only when four tests pass. It is autosomal or sex chromosomes
            // are included. Its chromosome does not start with M, or mitochondria are included.
            // Its GenTrain score meets the threshold, or it is intensity-only. It is not
            // intensity-only while intensity-only probes are excluded.
            snpFilterCount++;
            SNPNameList.Add(snpRecord.SNPName);
            SNPPosList.Add(snpRecord.ChromosomePosition);
            IntensityOnlyList.Add(snpRecord.IntensityOnly);
            // LRR and BAF are rounded to 7 decimals before any correction.
            SNPLrrList.Add((float)Math.Round(snpRecord.LogR, 7));
            SNPChromList.Add(chrom);

            if (_props.GcWaveAdjustLRR)
            {
              if (_props.UseGcFile && !String.IsNullOrEmpty(_props.GcFile))
              {
                if (gcFileData.ContainsKey(snpRecord.SNPName))
                {
                  gcList.Add(gcFileData[snpRecord.SNPName]);
                }
                else // use frac ACGT
                {
                  gcList.Add(snpRecord.FracG + snpRecord.FracC);
                }
              }
              else // use frac ACGT
              {
                gcList.Add(snpRecord.FracG + snpRecord.FracC);
              }
            }

            if (snpRecord.IntensityOnly)
            {
              // Intensity-only probes carry NaN BAF; the dcn density functions turn a NaN BAF term
              // into 1, so such probes are scored on LRR alone.
              SNPBafList.Add(float.NaN);
            }
            else
            {
              SNPBafList.Add((float)Math.Round(snpRecord.BAlleleFreq, 7));
            }

            // isEmpty stays true only if every kept probe has NaN LRR or no probe is kept, and
            // then an empty list is returned below.
            if (!float.IsNaN(snpRecord.LogR))
            {
              isEmpty = false;
            }
            if (_props.DetectExtendedHomozygosity)
            {
              GenotypeCall callCode = snpRecord.Call;
              genotypeList.Add(callCode.ToString());
              hetFreqList.Add(snpRecord.HetFreq);
            }
            else
            {
              // Placeholders keep genotypeList and hetFreqList aligned with the other lists when
              // homozygosity detection is off.
              genotypeList.Add(string.Empty);
              hetFreqList.Add(float.NaN);
            }
          }
        }
      }

      if (_props.LogDiagnosticInfo)
      {
        using (TextWriter diagnosticW = new StreamWriter(detailedLogFile, true))
        {
          diagnosticW.WriteLine("Total number of probes passed to cnvPartition = " + snpTotalCount);
          diagnosticW.WriteLine("Total number of probes after filtering = " + snpFilterCount);
          diagnosticW.WriteLine();
        }
      }

      if (_props.LogDiagnosticInfo)
      {
        UpdateProgressMessage("Writing input log file...", projectData);
        // The input log holds the filtered values before any LRR correction, one tab-separated row
        // per probe.
        using (TextWriter iLogW = new StreamWriter(inputLogFile, true))
        {
          for (int i = 0; i < SNPLrrList.Count; i++)
          {
            iLogW.Write(SNPChromList[i]);
            iLogW.Write("\t");
            iLogW.Write(SNPPosList[i]);
            iLogW.Write("\t");
            iLogW.Write(SNPLrrList[i]);
            iLogW.Write("\t");
            iLogW.Write(SNPBafList[i]);
            iLogW.Write("\t");
            iLogW.Write(IntensityOnlyList[i]);
            iLogW.Write("\n");
          }
        }
      }

      if (_props.AveragePloidyAdjustLRR)
      {
        UpdateProgressMessage("Estimating average ploidy...", projectData);
        // EstimatePloidy uses only BAF values strictly between 0.1 and 0.9.
        float estCN = EstimatePloidy(SNPBafList, projectData);
        UpdateProgressMessage("Estimated average ploidy = " + estCN, projectData);
        // Ploidy correction is applied only when the estimate exceeds AveragePloidyAdjustLRRThreshold
        // (2.5 by default), so near-diploid samples keep their LRR.
        if (estCN > _props.AveragePloidyAdjustLRRThreshold)
        {
            UpdateProgressMessage("Adjusting Log R Ratios for average ploidy...", projectData);
            List<float> adjLRRList = new List<float>();
            adjLRRList = AdjustLogRNorm(SNPLrrList, estCN);
            // Each correction replaces SNPLrrList's contents in place, so the later steps (GC
            // wave, then smoothing) work on the adjusted values in this fixed order.
            SNPLrrList.Clear();
            SNPLrrList.AddRange(adjLRRList);
        }
      }

      if (_props.GcWaveAdjustLRR)
      {
        List<float> gc_adj_lrr = new List<float>();

        UpdateProgressMessage("GC wave adjust: Adjusting Log R Ratios for GC Wave...", projectData);
        // Only the exact string "Linear" selects the windowed correction; any other value uses the
        // polynomial fit over GC bins.
        if (_props.GcWaveAdjustType == "Linear")
        {
          gc_adj_lrr = noiseFilterLib.CorrectGCWave(SNPLrrList, gcList, _props.GcWaveAdjustmentWindow);
        }
        else // Polynomial
        {
          gc_adj_lrr = noiseFilterLib.CorrectGCWavePolynomial(SNPLrrList, gcList, _props.GcWaveAdjustGCBins, detailedLogFile);
        }
        SNPLrrList.Clear();
        SNPLrrList.AddRange(gc_adj_lrr);
      }

      int smoothingWindowSize = _props.SmoothingMovingAveragePeriod;
      // A period of 0 or less turns smoothing off even when SmoothLRR is set.
      if (_props.SmoothLRR && smoothingWindowSize > 0)
      {
        UpdateProgressMessage("Smoothing Log R Ratios...", projectData);
        List<float> smoothedLRRList = new List<float>();
        smoothedLRRList = noiseFilterLib.MovingAverageSmooth(SNPLrrList, smoothingWindowSize);

        SNPLrrList.Clear();
        SNPLrrList.AddRange(smoothedLRRList);
      }

      if (isEmpty)
      {
        return new List<CNVBookmarkRegion>();
      }
      else
      {
        // The sample's gender string decides, inside cnvpartition, whether Y probes are removed
        // and which sex-chromosome calls count as expected.
        bookmarkList.AddRange(cnvpartition(SNPChromList.ToArray(), SNPPosList.ToArray(), SNPLrrList.ToArray(), SNPBafList.ToArray(), genotypeList.ToArray(), hetFreqList.ToArray(), projectData.SampleID, 5, sampleGender, projectData));
      }

      SNPPosList.Clear();
      SNPLrrList.Clear();
      SNPBafList.Clear();
      SNPChromList.Clear();
      genotypeList.Clear();
      hetFreqList.Clear();

      // The counter advances only on this path; the empty-LRR return above leaves it unchanged.
      sampleNumber++;
      return bookmarkList;
    }

    /// <summary>
    /// Appends a header and one name/LRR line per probe to a per-sample file in tempDir. Because
    /// the file opens in append mode, each call adds another header.
    /// </summary>
    private void WriteAdjustedLRRFile(List<string> nameList, List<float> adjustedLRRList, ISampleAndChromosomeData2 projectData)
    {
      UpdateProgressMessage("Writing Adjusted LRR file...", projectData);
      
      string header = "Name\tGCC_LRR";
      
      string filePath = System.IO.Path.Combine(tempDir, "GCCLRR_" + AppDomain.CurrentDomain.FriendlyName +"_"+ currentSample + ".txt");
      TextWriter tw = new StreamWriter(filePath, true);
      tw.WriteLine(header);
      
      for (int i = 0; i < nameList.Count; i++)
      {
        tw.Write(nameList[i]);
        tw.Write("\t");
        tw.WriteLine(adjustedLRRList[i]);
      }
      tw.Close();
    }

    /// <summary>
    /// Returns the distinct chromosome names of all probes in first-seen order, without any
    /// filtering; each probe costs a scan of the names found so far.
    /// </summary>
    private String[] getChromosomes(ISampleAndChromosomeData2 projectData)
    {
      List<String> chrList = new List<String>();

      for (int i = 0; i < projectData.NumberOfSNPs; i++)
      {
        ISNPRecord2 snp = projectData.GetSNPRecordV2(i);
        String chrom = snp.Chromosome;
        if (!chrList.Contains(chrom))
        {
          chrList.Add(chrom);
        }
      }
      return chrList.ToArray<String>();
    }

    #endregion

    #region "dnorm wrappers"

    /// <summary>
    /// Per-probe likelihood of copy number 0. LRR above 0 gets the eps_float floor; otherwise it is
    /// a wide normal centred at -5 with SD 2, and BAF plays no part. With log_it the floor is
    /// log(eps_float), and eps_float is added after the log.
    /// </summary>
    private float[] dcn0(float[] lrr, float[] baf, bool log_it)
    {
      float mu = -5;
      float lrrsd = 2;
      float[] phi = new float[lrr.Length];
      for (int i = 0; i < lrr.Length; i++)
      {
        if (lrr[i] > 0)
        {
          if (log_it)
          {
            phi[i] = (float)Math.Log(eps_float);
          }
          else
          {
            phi[i] = eps_float;
          }
        }
        else
        {
          if (log_it)
          {
            phi[i] = (float)(log_dnorm(lrr[i], mu, lrrsd) + eps_float);
          }
          else
          {
            phi[i] = (float)(dnorm(lrr[i], mu, lrrsd) + eps_float);
          }
        }
      }
      return phi;
    }

    /// <summary>
    /// Copy number 1: BAF is a two-peak mixture at 0 and 1 with SD 0.03 and no heterozygous peak,
    /// and LRR is normal at -0.45 with SD lrdev. The two parts multiply, or add as logs when log_it
    /// is set.
    /// </summary>
    private float[] dcn1(float[] lrr, float[] baf, float lrdev, bool log_it)
    {
      float mu = -0.45f;
      float[] phi = new float[lrr.Length];

      for (int i = 0; i < lrr.Length; i++)
      {
        float bafsd = 0.03f;

        float baf_part = (float)(dnorm(baf[i], 0, bafsd) + dnorm(baf[i], 1, bafsd) + eps_float);
        // Check if baf_part is NaN and if so, set it to 1
        if (float.IsNaN(baf_part))
        {
          baf_part = 1f;
        }
        float lrr_part = (float)(dnorm(lrr[i], mu, lrdev) + eps_float);
        if (log_it)
        {
          phi[i] = (float)Math.Log(baf_part) + (float)Math.Log(lrr_part);
        }
        else
        {
          phi[i] = baf_part * lrr_part;
        }
      }
      return phi;
    }
    
    /// <summary>
    /// Copy-neutral LOH: the same BAF peaks at 0 and 1 as copy number 1, but with LRR centred at 0
    /// as for copy number 2.
    /// </summary>
    private float[] dcn_neutralLOH(float[] lrr, float[] baf, float lrdev, bool log_it)
    {
      float[] phi = new float[lrr.Length];

      for (int i = 0; i < lrr.Length; i++)
      {
        float bafsd = 0.03f;

        float baf_part = (float)(dnorm(baf[i], 0, bafsd) + dnorm(baf[i], 1, bafsd) + eps_float);
        // Check if baf_part is NaN and if so, set it to 1
        if (float.IsNaN(baf_part))
        {
          baf_part = 1f;
        }
        float lrr_part = (float)(dnorm(lrr[i], 0, lrdev) + eps_float);
        if (log_it)
        {
          phi[i] = (float)Math.Log(baf_part) + (float)Math.Log(lrr_part);
        }
        else
        {
          phi[i] = baf_part * lrr_part;
        }
      }
      return phi;
    }
    
    /// <summary>
    /// Copy number 2: BAF peaks at 0, 0.5 and 1. het_freq weights the 0.5 peak and each homozygous
    /// peak gets (1 - het_freq) / 2, doubled. With het_freq 1/3, as cnvpartition passes, the
    /// weights are 2/3, 1/3 and 2/3. LRR is centred at 0.
    /// </summary>
    private float[] dcn2(float[] lrr, float[] baf, float het_freq, float lrdev, bool log_it)
    {

      float bafsd = 0.03f;
      float phomoz = (1 - het_freq) / 2;
      float[] phi = new float[lrr.Length];

      for (int i = 0; i < lrr.Length; i++)
      {
        float baf_part = (float)(phomoz * dnorm(baf[i], 0, bafsd) * 2
                                + het_freq * dnorm(baf[i], 0.5, bafsd)
                                + phomoz * dnorm(baf[i], 1, bafsd) * 2
                                + eps_float);
        // Check if baf_part is NaN and if so, set it to 1
        if (float.IsNaN(baf_part))
        {
          baf_part = 1f;
        }
        float lrr_part = (float)(dnorm(lrr[i], 0, lrdev) + eps_float);
        if (log_it)
        {
          phi[i] = (float)Math.Log(baf_part) + (float)Math.Log(lrr_part);
        }
        else
        {
          phi[i] = baf_part * lrr_part;
        }
      }
      return phi;
    }
    
    /// <summary>
    /// Copy number 3: BAF peaks at 0, 1/3, 2/3 and 1, each middle peak weighted het_freq / 2; LRR
    /// is centred at 0.3.
    /// </summary>
    private float[] dcn3(float[] lrr, float[] baf, float het_freq, float lrdev, bool log_it)
    {
      float bafsd = 0.03f;
      float phomoz = (1 - het_freq) / 2;
      float phetbb = het_freq / 2;
      float mu = 0.3f;
      float[] phi = new float[lrr.Length];

      for (int i = 0; i < lrr.Length; i++)
      {
        float baf_part = (float)(phomoz * dnorm(baf[i], 0, bafsd) * 2
                          + phetbb * dnorm(baf[i], 1.0 / 3, bafsd)
                          + phetbb * dnorm(baf[i], 2.0 / 3, bafsd)
                          + phomoz * dnorm(baf[i], 1, bafsd) * 2
                          + eps_float);

        // Check if baf_part is NaN and if so, set it to 1
        if (float.IsNaN(baf_part))
        {
          baf_part = 1f;
        }
        float lrr_part = (float)(dnorm(lrr[i], mu, lrdev) + eps_float);
        if (log_it)
        {
          phi[i] = (float)Math.Log(baf_part) + (float)Math.Log(lrr_part);
        }
        else
        {
          phi[i] = baf_part * lrr_part;
        }
      }

      // With the fix on, a segment whose mean LRR is below 0 gets log(eps_float), the floor that
      // dcn0 uses, for every CN 3 probe, so CN 3 cannot win there. It only applies in log mode.
      if(_props.UseSimpleHeterosomyFix)
      {
        if(log_it)
        {
          float meanLrr = mean(lrr);
          if(meanLrr < 0)
          {
            for (int i = 0; i < lrr.Length; i++)
            {
              phi[i] = (float)Math.Log(eps_float);
            }
          }
        }
      }

      return phi;
    }
    
    /// <summary>
    /// Copy number 4: BAF peaks at 0, 0.25, 0.5, 0.75 and 1, each middle peak weighted het_freq /
    /// 3; LRR is centred at 0.75.
    /// </summary>
    private float[] dcn4(float[] lrr, float[] baf, float het_freq, float lrdev, bool log_it)
    {
      float bafsd = 0.03f;
      float phomoz = (1 - het_freq) / 2;
      float phetbbbb = het_freq / 3;
      float mu = 0.75f;
      float[] phi = new float[lrr.Length];

      for (int i = 0; i < lrr.Length; i++)
      {
        float baf_part = (float)(phomoz * dnorm(baf[i], 0, bafsd) * 2
                          + phetbbbb * dnorm(baf[i], 0.25, bafsd)
                          + phetbbbb * dnorm(baf[i], 0.5, bafsd)
                          + phetbbbb * dnorm(baf[i], 0.75, bafsd)
                          + phomoz * dnorm(baf[i], 1, bafsd) * 2
                          + eps_float);

        // Check if baf_part is NaN and if so, set it to 1
        if (float.IsNaN(baf_part))
        {
          baf_part = 1f;
        }
        float lrr_part = (float)(dnorm(lrr[i], mu, lrdev) + eps_float);
        if (log_it)
        {
          phi[i] = (float)Math.Log(baf_part) + (float)Math.Log(lrr_part);
        }
        else
        {
          phi[i] = baf_part * lrr_part;
        }
      }
      return phi;
    }
    
    /// <summary>
    /// LRR-only likelihood centred at 1.3 with SD lrdev; het_freq and baf do not enter.
    /// </summary>
    private float[] dcn5(float[] lrr, float[] baf, float het_freq, float lrdev, bool log_it)
    {
      float lrr_mu = 1.3f;
      float[] lrr_confidence = new float[lrr.Length];
      for (int i = 0; i < lrr.Length; i++)
      {
        float lrr_part = (float)(dnorm(lrr[i], lrr_mu, lrdev) + eps_float);
        if (log_it)
        {
          lrr_confidence[i] = (float)Math.Log(lrr_part);
        }
        else
        {
          lrr_confidence[i] = lrr_part;
        }
      }

      return lrr_confidence;
    }
    
    /// <summary>
    /// Sequencing model. For each copy number k from 0 through 50 it sums the per-probe LRR scores
    /// into confList[k], so that entry scores the whole segment as copy number k. The SD shrinks
    /// with k as 0.3·log2((k+3)/(k+2)): about 0.176 for k = 0, 0.097 for k = 2 and 0.067 for k = 4.
    /// </summary>
    private void dcnX(float[] lrr, float lrdev, out List<float> confList, bool log_it)
    {
      confList = new List<float>();

      int upperLimit = 50;

      for (int i = 0; i <= upperLimit; i++)
      {
        float[] confidence = new float[lrr.Length];
        float mu = CalculateExpectedLogRatio(i);
        float lrr_sd = 0.3f * (float)(Math.Log(i + 3, 2) - Math.Log(i + 2, 2));

        for (int j = 0; j < lrr.Length; j++)
        {
          float lrr_part = (float)(dnorm(lrr[j], mu, lrr_sd) + eps_float);
          if (log_it)
          {
            confidence[j] = (float)Math.Log(lrr_part);
          }
          else
          {
            confidence[j] = lrr_part;
          }
        }

        // sum_remove_na drops NaN and infinite terms, so each entry totals finite values only.
        float constConf = sum_remove_na(confidence);
        confList.Add(constConf);
      }
    }

    /// <summary>
    /// Per-probe form of dcnX: confList[k] is the score of one LRR value under copy number k, for k
    /// = 0..50.
    /// </summary>
    private void dcnX_single(float lrr, float lrdev, out List<float> confList, bool log_it)
    {
      confList = new List<float>();

      int upperLimit = 50;

      for (int i = 0; i <= upperLimit; i++)
      {
        float confidence = 0;
        float mu = CalculateExpectedLogRatio(i);
        float lrr_sd = 0.3f * (float)(Math.Log(i + 3, 2) - Math.Log(i + 2, 2));

        
        float lrr_part = (float)(dnorm(lrr, mu, lrr_sd) + eps_float);
        if (log_it)
        {
          confidence = (float)Math.Log(lrr_part);
        }
        else
        {
          confidence = lrr_part;
        }

        confList.Add(confidence);
      }
    }

    /// <summary>
    /// Expected LRR for a copy number is log2(cn / 2), so 1 gives -1, 2 gives 0, 3 about 0.585 and
    /// 4 gives 1. Copy number 0 is pinned at -5 because log2(0) is undefined.
    /// </summary>
    private float CalculateExpectedLogRatio(int cn)
    {
      float exprat = -5;

      if (cn == 0)
      {
        exprat = -5;
      }
      else
      {
        exprat = (float)Math.Log(cn / 2f, 2);
      }

      return exprat;
    }

    #endregion

    #region "Copy Number Evaluation"

    /// <summary>
    /// Expected copy number per probe: the likelihood-weighted mean of states 0..4, sum(k·Lk) /
    /// sum(Lk). A dominant state 2 gives about 2; equal likelihoods for states 1 and 3 alone also
    /// give 2.
    /// </summary>
    private float[] lrrbaf2cn(float[] lrr, float[] baf, float het_freq, float lrdev)
    {
      float[] cn0 = dcn0(lrr, baf, false);
      float[] cn1 = dcn1(lrr, baf, lrdev, false);
      float[] cn2 = dcn2(lrr, baf, het_freq, lrdev, false);
      float[] cn3 = dcn3(lrr, baf, het_freq, lrdev, false);
      float[] cn4 = dcn4(lrr, baf, het_freq, lrdev, false);


      float[] cn = new float[lrr.Length];

      for (int i = 0; i < lrr.Length; i++)
      {
        cn[i] = ((cn1[i] + 2 * cn2[i] + 3 * cn3[i] + 4 * cn4[i]) / (cn0[i] + cn1[i] + cn2[i] + cn3[i] + cn4[i]));
      }
      return cn;
    }

    /// <summary>
    /// Sequencing counterpart: per probe, the weighted mean over states 0..50 using dcnX_single
    /// densities.
    /// </summary>
    private float[] lrrbaf2cn_seq(float[] lrr, float lrdev)
    {
      float[] cn = new float[lrr.Length];
      List<float> confList;
      for (int i = 0; i < lrr.Length; i++)
      {
        float denom = 0;
        float num = 0;
        dcnX_single(lrr[i], lrdev, out confList, false);
        for (int j = 0; j < confList.Count; j++)
        {
          num = num + confList[j] * j;
          denom = denom + confList[j];
        }
        cn[i] = num / denom;
      }
      return cn;
    }

    #endregion

    #region "Partitioning"

    /// <summary>
    /// For each candidate window [p2[i], p3[i]] inside block [p1, p4] (1-based, inclusive), returns
    /// a z score comparing the window mean with the mean of the rest of the block. If p2 and p3
    /// differ in length, the shorter array's first element is repeated, so one edge stays fixed
    /// while the other varies.
    /// </summary>
    private float[] three_way_split(int p1, int[] p2, int[] p3, int p4)
    {
      int numSplits = 0;
      if (p2.Length > p3.Length)
      {
        numSplits = p2.Length;
        int first = p3[0];
        p3 = new int[numSplits];
        for (int i = 0; i < numSplits; i++)
        {
          p3[i] = first;
        }
      }
      else if (p3.Length > p2.Length)
      {
        numSplits = p3.Length;
        int first = p2[0];
        p2 = new int[numSplits];
        for (int i = 0; i < numSplits; i++)
        {
          p2[i] = first;
        }
      }
      else
      {
        numSplits = p2.Length;
      }

      float[] z = new float[numSplits];
      for (int i = 0; i < numSplits; i++)
      {
        // n1 is the block size minus the window size: p1 = 1, p4 = 30 and window 10..13 give n3 =
        // 4 and n1 = 26.
        int n1 = p2[i] - p3[i] + p4 - p1;
        int n3 = p3[i] - p2[i] + 1;
        float sumBeforeWindow = 0;
        float sumBeforeBlock = 0;
        double squaresBeforeBlock = 0;
        double squaresBeforeWindow = 0;

        // S[0] is 0, so these guards only skip a lookup that would return zero.
        if (p2[i] > 1)
        {
          sumBeforeWindow = S[p2[i] - 1];
          squaresBeforeWindow = S_squares[p2[i] - 1];
        }

        if (p1 > 1)
        {
          sumBeforeBlock = S[p1 - 1];
          squaresBeforeBlock = S_squares[p1 - 1];
        }

        // sumV1 joins the part right of the window, S[p4] - S[p3], with the part left of it, S[p2
        // - 1] - S[p1 - 1].
        double sumV1 = S[p4] - S[p3[i]] + (sumBeforeWindow - sumBeforeBlock);
        double sumV2 = S[p3[i]] - sumBeforeWindow;
        double v1 = sumV1 / n1;
        double v2 = sumV2 / n3;

        float sigma = 0;
        float sigma1 = 0;
        float sigma2 = 0;
        // Equal means score 0 without computing any sigma.
        if (v1 == v2)
        {
          sigma = 0;
          z[i] = 0;
        }
        else
        {
          // CN is standardized to SD 1 over the sample, so sqrt(1/n1 + 1/n3) is the standard error
          // under unit variance. When a mean is below -2 and both sides have at least two probes,
          // a pooled-variance error is also computed from S_squares. The smaller of the two is
          // used, which can only raise z.
          if ((v1 < -2 || v2 < -2) && (n1 > 1 && n3 > 1))
          {
            float sd = 0;
            float sd2 = 0;
            double sd1_1 = S_squares[p4] - S_squares[p3[i]] + (squaresBeforeWindow - squaresBeforeBlock);
            double sd2_1 = S_squares[p3[i]] - squaresBeforeWindow;
            sd = (float)Math.Sqrt((sd1_1 - ((sumV1 * sumV1) / n1)) / (n1 - 1));
            sd2 = (float)Math.Sqrt((sd2_1 - ((sumV2 * sumV2) / n3)) / (n3 - 1));

            float sigmaTTest = 0;
            // The pooled standard deviation: the square root of the pooled variance.
            sigmaTTest = (float)Math.Sqrt(((n1 - 1) * (sd * sd) + (n3 - 1) * (sd2 * sd2)) / (n1 + n3 - 2));
            sigma1 = sigmaTTest * (float)Math.Sqrt(1f / n1 + 1f / n3);
            sigma2 = (float)Math.Sqrt(1f / n1 + 1f / n3);
            if (sigma1 < sigma2)
            {
              sigma = sigma1;
            }
            else
            {
              sigma = sigma2;
            }

            z[i] = (float)System.Math.Abs(v1 - v2) / sigma;
            continue;
          }
          // Example: n1 = 26 and n3 = 4 give sigma = sqrt(1/26 + 1/4) ≈ 0.537, so a mean
          // difference of 1.5 gives z ≈ 2.79.
          sigma = (float)Math.Sqrt(1f / n1 + 1f / n3);
          z[i] = (float)System.Math.Abs(v1 - v2) / sigma;
        }
      }

      return z;
    }

    /// <summary>
    /// Variant of three_way_split that always uses the unit-variance standard error, in float
    /// arithmetic.
    /// </summary>
    private float[] three_way_split_old(int p1, int[] p2, int[] p3, int p4)
    {
      int numSplits = 0;
      if (p2.Length > p3.Length)
      {
        numSplits = p2.Length;
        int first = p3[0];
        p3 = new int[numSplits];
        for (int i = 0; i < numSplits; i++)
        {
          p3[i] = first;
        }
      }
      else if (p3.Length > p2.Length)
      {
        numSplits = p3.Length;
        int first = p2[0];
        p2 = new int[numSplits];
        for (int i = 0; i < numSplits; i++)
        {
          p2[i] = first;
        }
      }
      else
      {
        numSplits = p2.Length;
      }

      float[] z = new float[numSplits];
      for (int i = 0; i < numSplits; i++)
      {
        int n1 = p2[i] - p3[i] + p4 - p1;
        int n3 = p3[i] - p2[i] + 1;
        float sumBeforeWindow = 0;
        float sumBeforeBlock = 0;

        if (p2[i] > 1)
        {
          sumBeforeWindow = S[p2[i] - 1];
        }

        if (p1 > 1)
        {
          sumBeforeBlock = S[p1 - 1];
        }

        float sumV1 = S[p4] - S[p3[i]] + (sumBeforeWindow - sumBeforeBlock);
        float sumV2 = S[p3[i]] - sumBeforeWindow;
        float v1 = sumV1 / n1;
        float v2 = sumV2 / n3;

        float sigma = (float)Math.Sqrt(1f / n1 + 1f / n3);
        z[i] = System.Math.Abs(v1 - v2) / sigma;
      }

      return z;
    }

    /// <summary>
    /// Two-way counterpart of three_way_split. Each p2[i] starts the right part, so left is [p1,
    /// p2[i] - 1] and right is [p2[i], p3], with the same pooled-variance branch when a mean is
    /// below -2.
    /// </summary>
    private float[] two_way_split_old(int p1, int[] p2, int p3)
    {
      float[] z = new float[p2.Length];
      for (int i = 0; i < p2.Length; i++)
      {
        int n1 = p2[i] - p1;
        int n2 = p3 - p2[i] + 1;
        float sum1 = 0;
        double sumSquares1 = 0;
        if (p1 > 1)
        {
          sum1 = S[p1 - 1];
          sumSquares1 = S_squares[p1 - 1];
        }
        else
        {
          sum1 = 0;
          sumSquares1 = 0;
        }

        float sumV1 = S[p2[i] - 1] - sum1;
        float sumV2 = S[p3] - S[p2[i] - 1];
        float v1 = sumV1 / n1;
        float v2 = sumV2 / n2;

        float sigma = 0;
        float sigma1 = 0;
        float sigma2 = 0;
        if (v1 == v2)
        {
          sigma = 0;
          z[i] = 0;
          continue;
        }
        else
        {
          if ((v1 < -2 || v2 < -2) && (n1 > 1 && n2 > 1))
          {
            float sd1 = 0;
            float sd2 = 0;

            double sd1_1 = S_squares[p2[i] - 1] - sumSquares1;
            double sd2_1 = S_squares[p3] - S_squares[p2[i] - 1];
            sd1 = (float)Math.Sqrt((sd1_1 - ((sumV1 * sumV1) / n1)) / (n1 - 1));
            sd2 = (float)Math.Sqrt((sd2_1 - ((sumV2 * sumV2) / n2)) / (n2 - 1));

            float sigmaTTest = 0;
            sigmaTTest = (float)Math.Sqrt(((n1 - 1) * (sd1 * sd1) + (n2 - 1) * (sd2 * sd2)) / (n1 + n2 - 2));
            sigma1 = sigmaTTest * (float)Math.Sqrt(1f / n1 + 1f / n2);
            sigma2 = (float)Math.Sqrt(1f / n1 + 1f / n2);
            if (sigma1 < sigma2)
            {
              sigma = sigma1;
            }
            else
            {
              sigma = sigma2;
            }
            z[i] = System.Math.Abs(v1 - v2) / sigma;
            continue;
          }
        }
        sigma = (float)Math.Sqrt(1f / n1 + 1f / n2);
        z[i] = System.Math.Abs(v1 - v2) / sigma;
      }
      return z;
    }

    /// <summary>
    /// For each candidate split p2[i], compares the mean of [p1, p2[i] - 1] with that of [p2[i],
    /// p3] using the unit-variance standard error. Example: p1 = 1, p3 = 20 and p2 = 6 give n1 = 5
    /// and n2 = 15.
    /// </summary>
    private float[] two_way_split(int p1, int[] p2, int p3)
    {
      float[] z = new float[p2.Length];
      for (int i = 0; i < p2.Length; i++)
      {
        int n1 = p2[i] - p1;
        int n2 = p3 - p2[i] + 1;

        float sum1 = 0;
        if (p1 > 1)
        {
          sum1 = S[p1 - 1];
        }
        else
        {
          sum1 = 0;
        }

        float sumV1 = S[p2[i] - 1] - sum1;
        float sumV2 = S[p3] - S[p2[i] - 1];
        float v1 = sumV1 / n1;
        float v2 = sumV2 / n2;

        float sigma = (float)Math.Sqrt(1f / n1 + 1f / n2);
        z[i] = System.Math.Abs(v1 - v2) / sigma;
      }
      return z;
    }

    /// <summary>
    /// Tries every split from p1 + 1 to p2 and returns the best as the first probe of the right
    /// part, with its z and the block size. Ties go to the earliest split through which_max.
    /// </summary>
    private void pick_binary_split(int p1, int p2, out int split, out float z, out int n)
    {
      int numBoundaries = (p2 - (p1 + 1) + 1);
      int[] positions = new int[numBoundaries];
      float[] z_vals = new float[numBoundaries];
      for (int i = 0; i < numBoundaries; i++)
      {
        positions[i] = (p1 + 1) + i;
      }

      z_vals = two_way_split(p1, positions, p2);
      int maxPosIndex = which_max(z_vals);
      int bestPos = p1 + maxPosIndex + 1;
      split = bestPos;
      z = z_vals[maxPosIndex];
      n = (p2 - p1 + 1);
    }

    /// <summary>
    /// Finds the width-w window in [p1, p2] whose mean differs most from the rest, then lets one
    /// edge move. Windows start at p1 through p2 - w + 1, so p1 = 1, p2 = 20 and w = 4 give 17
    /// windows.
    /// </summary>
    private void pick_most_different_segment(int p1, int p2, int w, out int left, out int right, out float z)
    {
      int numBreakpoints = p2 - w + 1 - p1 + 1;
      int[] breakPoints = new int[numBreakpoints];
      int[] breakPointsRight = new int[numBreakpoints];
      float[] z_vals = new float[numBreakpoints];

      for (int i = 0; i < numBreakpoints; i++)
      {
        breakPoints[i] = i + p1;
      }

      for (int i = 0; i < numBreakpoints; i++)
      {
        breakPointsRight[i] = breakPoints[i] + w - 1;
      }

      z_vals = three_way_split(p1, breakPoints, breakPointsRight, p2);
      left = p1 + which_max(z_vals);
      right = left + w - 1;

      int tempLeft = left;
      int tempRight = right;

      int tempBestPos1 = 0;
      float tempBestZ1 = 0;
      int tempBestN1 = 0;

      int tempBestPos2 = 0;
      float tempBestZ2 = 0;
      int tempBestN2 = 0;

      //Evaluate positions before and after, to see if we should refine the split
      pick_binary_split(p1, right, out tempBestPos1, out tempBestZ1, out tempBestN1);

      pick_binary_split(left, p2, out tempBestPos2, out tempBestZ2, out tempBestN2);

      // If the best single split in [p1, right] beats the one in [left, p2], the left edge may
      // move left to that split and the right edge is rescanned for widths of at least w.
      // Otherwise the right edge may move right to just before that split and the left edge is
      // rescanned. Min and Max keep the window from shrinking on the moved side.
      if (tempBestZ1 > tempBestZ2)
      {
        left = Math.Min(tempLeft, tempBestPos1);
        int[] breakLeft = new int[1];
        breakLeft[0] = left;
        int numBreaks = (p2 - (left + w - 1) + 1);
        int[] breakRight = new int[numBreaks];
        for (int i = 0; i < numBreaks; i++)
        {
          breakRight[i] = i + (left + w - 1);
        }
        float[] new_z = three_way_split(p1, breakLeft, breakRight, p2);
        right = left + which_max(new_z) + w - 1;
      }
      else
      {
        right = Math.Max(tempRight, tempBestPos2 - 1);
        int[] breakRight = new int[1];
        breakRight[0] = right;
        int numBreaks = right - w + 1 - p1 + 1;
        int[] breakLeft = new int[numBreaks];
        for (int i = 0; i < numBreaks; i++)
        {
          breakLeft[i] = i + p1;
        }
        float[] new_z = three_way_split(p1, breakLeft, breakRight, p2);
        left = p1 + which_max(new_z);
      }

      // The reported z is recomputed for the final window, since the refinement may have moved
      // either edge.
      int[] leftD = new int[1];
      int[] rightD = new int[1];
      leftD[0] = left;
      rightD[0] = right;
      float[] z_valsD = new float[1];
      z_valsD = three_way_split(p1, leftD, rightD, p2);
      z = z_valsD[0];
    }

    /// <summary>
    /// Runs pick_most_different_segment at widths 4, 8, 16 and 32, each below min(block size - 2,
    /// 33), and keeps the window with the highest z. A 12-probe block has a limit of 10, so only
    /// widths 4 and 8 run. best_z starts at -1, so the first width tried always sets the result; a
    /// block of 6 or fewer probes tries none.
    /// </summary>
    private void quick_find(int p1, int p2, out int best_left, out int best_right, out float best_z)
    {
      int numPos = p2 - p1 + 1;

      best_z = -1;
      best_left = 0;
      best_right = 0;

      float temp_best_z = 0;
      int left = 0;
      int right = 0;

      int maxWidth = System.Math.Min(numPos - 2, 33);
      for (int i = 4; i < maxWidth; i *= 2)
      {
        pick_most_different_segment(p1, p2, i, out left, out right, out temp_best_z);
        if (temp_best_z > best_z)
        {
          best_left = left;
          best_right = right;
          best_z = temp_best_z;
        }
      }
    }

    /// <summary>
    /// Joins CN values from 0-based index attempt_left to attempt_right, with a comma after each
    /// value including the last.
    /// </summary>
    private string GetCurrentCNString(int attempt_left, int attempt_right)
    {
      StringBuilder segmentCNString = new StringBuilder();
      for (int i = attempt_left; i <= attempt_right; i++)
      {
        segmentCNString.Append(CN[i] + ",");
      }
      return segmentCNString.ToString();
    }

    /// <summary>
    /// Array model: sums the per-probe log-likelihoods of states 0..4 over the region and picks the
    /// largest. Example: sums -900, -500, -300, -250 and -400 choose state 3 with conf -250 -
    /// (-300) = 50. When state 2 wins, conf is its raw sum.
    /// </summary>
    private void estimatecn(float[] baf, float[] lrr, float het_freq, float lrdev,
                            out int cn, out float conf, string chr, int startPos, int endPos)
    {

      float[] cn0 = dcn0(lrr, baf, true);
      float[] cn1 = dcn1(lrr, baf, lrdev, true);
      float[] cn2 = dcn2(lrr, baf, het_freq, lrdev, true);
      float[] cn3 = dcn3(lrr, baf, het_freq, lrdev, true);
      float[] cn4 = dcn4(lrr, baf, het_freq, lrdev, true);

      float cn0Sum = sum_remove_na(cn0);
      float cn1Sum = sum_remove_na(cn1);
      float cn2Sum = sum_remove_na(cn2);
      float cn3Sum = sum_remove_na(cn3);
      float cn4Sum = sum_remove_na(cn4);

      float[] allSums = new float[5] { cn0Sum, cn1Sum, cn2Sum, cn3Sum, cn4Sum };

      cn = which_max(allSums);
      
      if (cn == 2)
      {
        conf = allSums[cn];
      }
      else
      {
        conf = allSums[cn] - allSums[2]; //if conf is different from cn2, compare it to cn2 so that extra cns are not called just because they are bigger
      }

      if (_props.LogDiagnosticInfo)
      {
        string resultsString = chr + "\t" + startPos + "\t" + endPos + "\t" + cn0Sum + "\t" + cn1Sum + "\t" + cn2Sum + "\t" + cn3Sum + "\t" + cn4Sum + "\t" + lrr.Length + "\t" + cn + "\t" + conf;

        using (TextWriter w = new StreamWriter(logFile, true))
        {
          w.WriteLine(resultsString);
        }
      }
    }

    /// <summary>
    /// Sequencing model: scores the region under copy numbers 0..50 with dcnX and takes the best.
    /// conf is measured against state 2, so a region called 2 always gets conf 0.
    /// </summary>
    private void estimatecn_seq(float[] baf, float[] lrr, float het_freq, float lrdev,
                        out int cn, out float conf, string chr, int startPos, int endPos)
    {
      List<float> allSums;
      dcnX(lrr, lrdev, out allSums, true);
      float[] cnX = allSums.ToArray();

      cn = which_max(cnX);

        conf = cnX[cn] - cnX[2]; //if conf is different from cn2, compare it to cn2 so that extra cns are not called just because they are bigger
    }
    
    /// <summary>
    /// Recursively splits the 1-based block [p1, p2] and returns the 1-based first probes of the
    /// new regions inside it. Blocks under 8 probes, or whose best z is below
    /// PartitioningThreshold, return null; an empty array means neither t-test was significant.
    /// </summary>
    private int[] partition(int p1, int p2)
    {
      if ((p2 - p1 + 1) < 8) return null;
      int best_left = 0;
      int best_right = 0;
      float best_z = 0;
      quick_find(p1, p2, out best_left, out best_right, out best_z);
      if (best_z < _props.PartitioningThreshold) return null;
      // leftEnd is clamped to p1, so a window that starts at p1 leaves a one-probe left sample,
      // which the length check below treats as untestable.
      int leftEnd = Math.Max(p1, best_left - 1);
      float[] leftCN = new float[leftEnd - p1 + 1];
      for (int i = 0; i < (leftEnd - p1 + 1); i++)
      {
        // CN is 0-based while p1 is 1-based, hence the -1.
        leftCN[i] = CN[i + p1 - 1];
      }
      float[] segmentCN = new float[best_right - best_left + 1];
      for (int i = 0; i < (best_right - best_left + 1); i++)
      {
        segmentCN[i] = CN[i + best_left - 1];
      }
      int rightStart = Math.Min(best_right + 1, p2);
      float[] rightCN = new float[p2 - rightStart + 1];
      for (int i = 0; i < (p2 - rightStart + 1); i++)
      {
        rightCN[i] = CN[i + rightStart - 1];
      }

      int leftLength = leftCN.Length;
      int segmentLength = segmentCN.Length;
      int rightLength = rightCN.Length;
      float t_test_p1 = 0;
      float t_test_p2 = 0;
      // The left test needs more than 3 probes on each side but the right test only more than 1. A
      // side that is too short gets p = 1 and never yields a break.
      if (leftLength > 3 && segmentLength > 3)
      {
        t_test_p1 = t_test(leftCN, segmentCN);
      }
      else
      {
        t_test_p1 = 1;
      }
      if (segmentLength > 1 && rightLength > 1)
      {
        t_test_p2 = t_test(segmentCN, rightCN);
      }
      else
      {
        t_test_p2 = 1;
      }

      int[] partitions;
      Breakpoints breakList = new Breakpoints();
      // t_test returns the two-tailed p-value of the Welch test, compared with a 0.01
      // significance level, so a break is kept on each side whose mean differs from the segment's.
      if (t_test_p1 < 0.01 && t_test_p2 < 0.01)
      {
        // Each sub-block recurses on its own; one with fewer than 8 probes returns null.
        int[] part1 = partition(p1, best_left - 1);
        int[] part2 = partition(best_left, best_right);
        int[] part3 = partition(best_right + 1, p2);

        breakList.positions.Add(best_left);
        breakList.positions.Add(best_right + 1);
        breakList.AddRange(part1);
        breakList.AddRange(part2);
        breakList.AddRange(part3);
      }
      else if (t_test_p1 < 0.01)
      {
        // Only the left edge is significant, so the window joins the right part [best_left, p2].
        int[] part1 = partition(p1, best_left - 1);
        int[] part2 = partition(best_left, p2);
        breakList.positions.Add(best_left);
        breakList.AddRange(part1);
        breakList.AddRange(part2);
      }
      else if (t_test_p2 < 0.01)
      {
        // Only the right edge is significant, so the window joins the left part [p1, best_right].
        int[] part1 = partition(p1, best_right);
        int[] part2 = partition(best_right + 1, p2);

        breakList.positions.Add(best_right + 1);
        breakList.AddRange(part1);
        breakList.AddRange(part2);
      }

      partitions = breakList.positions.ToArray();

      if (breakList.positions.Count == 0)
      {
        partitions = new int[0];
      }
      
      return partitions;
    }

    /// <summary>
    /// Turns the parallel probe arrays into CNV bookmarks. It builds and sorts DataPoints, scores
    /// each probe's expected copy number, partitions every block, calls a copy number per region,
    /// merges equal neighbours, then filters. When no block yields a breakpoint the bookmark list
    /// stays empty, homozygosity detection is skipped too, and the result is empty.
    /// </summary>
    private List<CNVBookmarkRegion> cnvpartition(string[] chr, int[] pos, float[] lrr, float[] baf, string[] gtype,
                                               float[] hetFreq, string sample_id, int w, string gender, ISampleAndChromosomeData2 projectData)
    {
      UpdateProgressMessage("Starting cnvpartition...", projectData);
      projectData.UpdateProgressPercent(20);
      List<CNVBookmarkRegion> bookmarkList = new List<CNVBookmarkRegion>();
      dataPoints = new List<DataPoint>(1);


      //Remove chromosome Y if subject is female
      for (int i = 0; i < pos.Length; i++)
      {
        DataPoint dp = new DataPoint();
        dp.chr = chr[i];
        dp.position = pos[i];
        dp.lrr = lrr[i];
        dp.baf = baf[i];
        dp.gtype = gtype[i];
        dp.hetFreq = hetFreq[i];

        // Y probes are dropped when the gender string contains F anywhere; probes with NaN LRR are
        // dropped in the next branch.
        if (gender.ToUpper().Contains("F") && (chr[i] == "Y"))
        {
          if (_props.LogDiagnosticInfo)
          {
            using (TextWriter detailedW = new StreamWriter(detailedLogFile, true))
            {
              detailedW.WriteLine("Removed female Y probe at:" + chr[i] + ", " + pos[i]);
            }
          }

        }
        //Remove NaN LRRs
        else if (!float.IsNaN(dp.lrr))
        {
          dataPoints.Add(dp);
        }
        else
        {
          if (_props.LogDiagnosticInfo)
          {
            using (TextWriter detailedW = new StreamWriter(detailedLogFile, true))
            {
              detailedW.WriteLine("Removed NaN LRR for probe at:" + chr[i] + ", " + pos[i]);
              detailedW.WriteLine("LRR: " + lrr[i] + ", BAF: " + baf[i] + ", GTYPE: " + gtype[i]);
            }
          }
        }
      }

      //Release data
      Array.Clear(lrr, 0, lrr.Length);
      Array.Clear(baf, 0, baf.Length);
      Array.Clear(gtype, 0, gtype.Length);
      Array.Clear(hetFreq, 0, hetFreq.Length);
      lrr = null;
      baf = null;
      gtype = null;
      hetFreq = null;

      if (_props.LogDiagnosticInfo)
      {
        using (TextWriter detailedW = new StreamWriter(detailedLogFile, true))
        {
          detailedW.WriteLine();
          detailedW.WriteLine("Total number of probes after removing NaN LRR = " + dataPoints.Count);
          detailedW.WriteLine();
        }
      }

      // Sorting must come before block detection, which treats each change of chromosome name as a
      // new block and takes position differences between neighbours.
      dataPoints.Sort();

      if (_props.AdjustYLRR)
      {
        for (int i = 0; i < dataPoints.Count; i++)
        {
          DataPoint dp = dataPoints[i];
          if (dp.chr == "Y")
          {

            // On Y, probes with homozygous-looking BAF (below 0.2 or above 0.8) and LRR above -0.3
            // are shifted down by 0.6.
            if ((dp.baf < 0.2 || dp.baf > 0.8) && dp.lrr > -0.3)
            {
              dp.lrr = dp.lrr - 0.6f;
            }
          }
        }
      }

      int numSNPs = dataPoints.Count;

      // Fixed model parameters: LRR SD 0.18 and heterozygote frequency 1/3 feed every density call
      // below.
      float lrdev = 0.18f;
      float het_freq = 0.33333334f;

      float[] BAF = new float[dataPoints.Count];
      float[] LRR = new float[dataPoints.Count];

      for (int i = 0; i < dataPoints.Count; i++)
      {
        DataPoint dp = dataPoints[i];

        BAF[i] = dp.baf;
        LRR[i] = dp.lrr;
      }
      
      UpdateProgressMessage("Compute copy numbers...", projectData);
      projectData.UpdateProgressPercent(40);
      float[] rawCN;
      if (this.DataType == "Sequencing")
      {
        rawCN = lrrbaf2cn_seq(LRR, lrdev);
      }
      else
      {
        rawCN = lrrbaf2cn(LRR, BAF, het_freq, lrdev);
      }
      // Standardizing CN to mean 0 and SD 1 is what lets the split tests use sqrt(1/n1 + 1/n2) as
      // a standard error; S and S_squares are built from this scaled CN.
      CN = Scale(rawCN);
      Array.Clear(rawCN, 0, rawCN.Length);
      rawCN = null;
      S = cumsum(CN);
      S_squares = cumsumSquares(CN);
      // Fills chrstarts, chrstops, allstarts and allstops, which the loop below and
      // CombineAdjacentRegions need.
      EvaluateChrStartsAndStops(dataPoints);
      
      List<int> breakStarts = new List<int>();
      
      UpdateProgressMessage("Compute breakpoints...", projectData);
      projectData.UpdateProgressPercent(60);
      for (int i = 0; i < allstarts.Length; i++)
      {
        // allstarts is 1-based, hence the -1.
        currentChr = dataPoints[allstarts[i] - 1].chr;
        // partition returns null for short or flat blocks, and only non-null break arrays are
        // collected.
        int[] breaks = partition(allstarts[i], allstops[i]);
        if (breaks != null)
        {
          breakStarts.AddRange(breaks);
        }
      }
      Array.Clear(CN, 0, CN.Length);
      Array.Clear(S, 0, S.Length);
      CN = null;
      S = null;
      List<int> regionLengths = new List<int>();
      if (breakStarts.Count != 0)
      {

        // Every block start is also a region start, so block starts are added to the breakpoints
        // before sorting.
        breakStarts.AddRange(allstarts);
        
        breakStarts.Sort();
        int[] startMarks = new int[numSNPs];
        for (int i = 0; i < numSNPs; i++)
        {
          // startMarks[i] marks the 1-based probe i + 1 as a region start. numRegions is read from
          // the running count of those marks and bounds the loop that indexes breakStarts.
          if (breakStarts.Contains(i + 1))
          {
            startMarks[i] = 1;
          }
        }

        // The int overload of cumsum has no leading zero, so its last entry is the total number of
        // marked starts.
        int[] breakIndex = cumsum(startMarks);
        int numRegions = breakIndex[startMarks.Length - 1];
        int[] estimates_cn = new int[numRegions];
        float[] estimates_conf = new float[numRegions];
        UpdateProgressMessage("Estimate copy number in each region...", projectData);
        projectData.UpdateProgressPercent(80);
        for (int i = 0; i < numRegions; i++)
        {
          int numReg = 0;
          string chromosome = dataPoints[breakStarts[i] - 1].chr;
          int startPos = dataPoints[breakStarts[i] - 1].position;
          int endPos = 0;

          if (i == numRegions - 1)
          {
            // The final region runs to the last stop, inclusive.
            numReg = allstops[allstops.Length - 1] - breakStarts[i] + 1;
            endPos = dataPoints[allstops[allstops.Length - 1] - 1].position;
          }
          else
          {
            // Other regions stop one probe before the next start. Starts 40 and 55 give 15 probes,
            // 40..54, and endPos is the position of 1-based probe 54, at index 53.
            numReg = breakStarts[i + 1] - breakStarts[i];
            endPos = dataPoints[breakStarts[i + 1] - 2].position;
          }

          float[] subLRR = new float[numReg];
          float[] subBAF = new float[numReg];
          // LRR and BAF are 0-based copies of the sorted, Y-adjusted values, so the 1-based start
          // needs -1.
          Array.Copy(LRR, breakStarts[i] - 1, subLRR, 0, numReg);
          Array.Copy(BAF, breakStarts[i] - 1, subBAF, 0, numReg);

          if (this.DataType == "Sequencing")
          {
            estimatecn_seq(subBAF,
                            subLRR,
                            het_freq,
                            lrdev,
                            out estimates_cn[i],
                            out estimates_conf[i],
                            chromosome,
                            startPos,
                            endPos);
          }
          else
          {
            estimatecn(subBAF,
                            subLRR,
                            het_freq,
                            lrdev,
                            out estimates_cn[i],
                            out estimates_conf[i],
                            chromosome,
                            startPos,
                            endPos);
          }
        }

        UpdateProgressMessage("Combine adjacent regions...", projectData);
        projectData.UpdateProgressPercent(85);
        int[] combinedEstCN;
        float[] combinedConfidences;
        // Merging checks allstarts, so regions in different blocks never merge even when their
        // calls match.
        List<int> combinedRegionStarts = CombineAdjacentRegions(numRegions, estimates_cn, estimates_conf, breakStarts, out combinedEstCN, out combinedConfidences);

        regionStarts = new List<int>();
        regionEnds = new List<int>();
        FindRegionStartsAndEnds(dataPoints.Count, combinedRegionStarts, out regionStarts, out regionEnds);

        UpdateProgressMessage("Output CNV regions...", projectData);
        projectData.UpdateProgressPercent(90);
        // regionStarts and regionEnds are index-aligned with combinedEstCN and combinedConfidences
        // because all of them come from the same merged starts.
        for (int i = 0; i < regionStarts.Count; i++)
        {
          CNVBookmarkRegion cnvRegion = default(CNVBookmarkRegion);
          cnvRegion.chr = dataPoints[regionStarts[i] - 1].chr;
          cnvRegion.start = dataPoints[regionStarts[i] - 1].position;
          cnvRegion.stop = dataPoints[regionEnds[i] - 1].position;
          cnvRegion.value = combinedEstCN[i];
          cnvRegion.confidence = combinedConfidences[i];

          // The length counts probes: a region spanning indices 10..14 gives 5. MinProbeCount is
          // compared against this value.
          regionLengths.Add(((regionEnds[i] - 1) - (regionStarts[i] - 1)) + 1);

          bookmarkList.Add(cnvRegion);
        }
      }


      List<CNVBookmarkRegion> homozygosityList = new List<CNVBookmarkRegion>();
      // Homozygosity detection reads the regionStarts and regionEnds filled above, so it runs only
      // when regions exist.
      if (bookmarkList.Count > 0 && _props.DetectExtendedHomozygosity)
      {
        homozygosityList = FindHomozygosityRegion(bookmarkList, dataPoints);
        UpdateProgressMessage("Detecting regions of extended homozygosity...", projectData);
        projectData.UpdateProgressPercent(95);
      }

      UpdateProgressMessage("Filtering out low confidence regions...", projectData);
      projectData.UpdateProgressPercent(100);

      List<CNVBookmarkRegion> finalRegionList = new List<CNVBookmarkRegion>(1);
      for (int i = 0; i < bookmarkList.Count; i++)
      {
        // Autosomal copy number 2 is normal and is dropped. X and Y regions always pass this first
        // test so that the next test can judge them by gender.
        if ((bookmarkList[i].chr == "X")
            || (bookmarkList[i].chr == "Y")
            || bookmarkList[i].value != 2)
        {
          // Expected sex-chromosome states are dropped: X at 2 for genders starting with F, and X
          // or Y at 1 for genders starting with M. Any other gender keeps every X and Y region.
          if ((!gender.ToUpper().StartsWith("F") || (bookmarkList[i].chr != "X" || bookmarkList[i].value != 2))
              && (!gender.ToUpper().StartsWith("M") || (bookmarkList[i].chr != "X" || bookmarkList[i].value != 1))
              && (!gender.ToUpper().StartsWith("M") || (bookmarkList[i].chr != "Y" || bookmarkList[i].value != 1)))
          {
            if (!(bookmarkList[i].confidence < _props.ConfidenceThreshold))
            {
              // regionLengths is aligned with bookmarkList, so index i gives this region's probe
              // count.
              float currLength = regionLengths[i];
              if (currLength >= _props.MinProbeCount)
              {
                finalRegionList.Add(bookmarkList[i]);
              }
            }
          }


        }
      }

      // LOH regions are appended after the CNV filters and bypass the confidence and probe-count
      // checks.
      if (homozygosityList.Count > 0)
      {
        finalRegionList.AddRange(homozygosityList);
      }

      return finalRegionList;

    }

    #endregion

    #region "LOH"

    /// <summary>
    /// Scans each CNV region for homozygous runs, skipping Y and, when CopyNeutralLOHOnly is set,
    /// every region not called 2. Runs found carry the enclosing region's copy number.
    /// </summary>
    private List<CNVBookmarkRegion> FindHomozygosityRegion(List<CNVBookmarkRegion> regionList, List<DataPoint> dataPoints)
    {
      List<CNVBookmarkRegion> allHomozygosityList = new List<CNVBookmarkRegion>();

      for (int i = 0; i < regionList.Count; i++)
      {
        CNVBookmarkRegion currRegion = regionList[i];
        if (currRegion.chr == "Y")
        {
          continue;
        }
        if((currRegion.value == 2 && _props.CopyNeutralLOHOnly) || !_props.CopyNeutralLOHOnly)
        {
          List<DataPoint> probesInRegion = new List<DataPoint>();

          // regionStarts and regionEnds are the fields filled by cnvpartition and are indexed by
          // the same i as regionList. They are 1-based, so the 0-based loop runs from start - 1
          // up to end - 1.
          int startIndex = regionStarts[i] - 1;
          int endIndex = regionEnds[i];
          for (int j = startIndex; j < endIndex; j++)
          {
            probesInRegion.Add(dataPoints[j]);
          }
          float cn = currRegion.value;
          allHomozygosityList.AddRange(ExtractHomozygosityRegion(probesInRegion, cn));
        }
      }
      return allHomozygosityList;
    }

    /// <summary>
    /// Finds runs of probes without an AB call among one region's probes. A run starts at a probe
    /// that is neither AB nor NC and extends to the next AB or to the end; NC and NO_CALL probes
    /// inside it are stepped over and not counted.
    /// </summary>
    private List<CNVBookmarkRegion> ExtractHomozygosityRegion(List<DataPoint> dataPoints, float cn)
    {
      List<CNVBookmarkRegion> homozygosityRegList = new List<CNVBookmarkRegion>();

      int probeCount = 0;
      int lohEnd = 0;
      int lohBegin = 0;
      float sumHetFreq = 0;
      float chiSquare = 0;

      for (lohBegin = 0; lohBegin < dataPoints.Count; lohBegin++)
      {
        if (dataPoints[lohBegin].gtype != "AB" && dataPoints[lohBegin].gtype != "NC")
        {
          // The while loop counts every called probe of the run, the first one included.
          probeCount = 0;
          lohEnd = lohBegin;
          sumHetFreq = 0;
          while ((lohEnd < dataPoints.Count) && (dataPoints[lohEnd].gtype != "AB"))
          {
            //Get Valid gtype
            if (dataPoints[lohEnd].gtype != "NC" && dataPoints[lohEnd].gtype != "NO_CALL")
            {
              sumHetFreq += dataPoints[lohEnd].hetFreq;
              probeCount++;
            }
            lohEnd++;
          }

          // The statistic is n·s / (n - s), with n the counted probes and s the sum of their
          // HetFreq: 50 probes at HetFreq 0.3 give s = 15 and 50·15/35 ≈ 21.4.
          chiSquare = probeCount * sumHetFreq / (probeCount - sumHetFreq);
          // The size runs from the first probe to the last probe before the AB or the end, which
          // may be an uncounted no-call.
          int homozygousRegionSizeBp = (dataPoints[lohEnd - 1].position) - (dataPoints[lohBegin].position);
          // All three thresholds must hold; a run made only of no-calls has n = 0, its statistic
          // is NaN, and it fails the comparison.
          if (probeCount >= minHomozygoteCount && chiSquare >= chiSquareThreshold && homozygousRegionSizeBp >= minHomozygousRegion)
          {
            CNVBookmarkRegion cnvRegion = default(CNVBookmarkRegion);
            cnvRegion.chr = dataPoints[0].chr;
            cnvRegion.start = (dataPoints[lohBegin].position);
            cnvRegion.stop = (dataPoints[lohEnd - 1].position);
            cnvRegion.value = cn;
            cnvRegion.confidence = chiSquare;
            cnvRegion.comment = "LOH Region";

            homozygosityRegList.Add(cnvRegion);

            if (_props.LogDiagnosticInfo)
            {
              // NaN fills the per-state likelihood columns, which have no meaning for an LOH row.
              string resultsString = cnvRegion.chr + "\t" + cnvRegion.start + "\t" + cnvRegion.stop + "\t" + float.NaN + "\t" + float.NaN + "\t" + float.NaN + "\t" + float.NaN + "\t" + float.NaN + "\t" + cnvRegion.confidence + "\t" + probeCount + "\t" + cnvRegion.value + "\t" + cnvRegion.confidence;

              using (TextWriter w = new StreamWriter(logFile, true))
              {
                w.WriteLine(resultsString);
              }
            }
          }
          // Jumps past the run; the loop increment then also skips lohEnd, which is an AB probe or
          // past the end.
          lohBegin = lohEnd;
        }
      }
      return homozygosityRegList;
    }

    #endregion

    #region "Region Evalutation and Conversion"

    /// <summary>
    /// Merges consecutive regions with the same copy number and averages their confidences. It
    /// returns the 1-based starts of the merged regions, with combined_cn and combined_conf aligned
    /// to them.
    /// </summary>
    private List<int> CombineAdjacentRegions(int numRegions, int[] estimates_cn, float[] estimates_conf, List<int> breakList, out int[] combined_cn, out float[] combined_conf)
    {
      List<int> combinedValues = new List<int>(1);
      List<float> combinedConfidences = new List<float>(1);
      List<int> combinedRegionStarts = new List<int>(1);
      float confidence = 0;
      int count = 0;

      int oldValue = -1;

      List<int> allStartsList = new List<int>(1);
      allStartsList.AddRange(allstarts);

      for (int i = 0; i < numRegions; i++)
      {
        // A region that begins a block resets oldValue, forcing a new merged region even when its
        // copy number matches the previous one.
        if (allStartsList.Contains(breakList[i]))
        {
          oldValue = -1;
        }
        int currentCN = estimates_cn[i];
        if (currentCN != oldValue)
        {
          combinedValues.Add(estimates_cn[i]);
          combinedRegionStarts.Add(breakList[i]);
          // A new group closes the previous group's average; the first group has nothing to close.
          // Example: calls 2, 2, 3 with conf 10, 20, 5 give groups 2 and 3 with conf 15 and 5.
          if (combinedValues.Count > 1)
          {
            combinedConfidences.Add(confidence / count);
          }

          count = 0;
          confidence = 0;
        }
        oldValue = currentCN;
        confidence += estimates_conf[i];
        count++;
      }

      // Closes the average of the last group.
      combinedConfidences.Add(confidence / count);
      combined_cn = combinedValues.ToArray();
      combined_conf = combinedConfidences.ToArray();


      return combinedRegionStarts;
    }

    /// <summary>
    /// Each end is one before the next start, and the last end is dataCount: starts 1, 40 and 70
    /// with 100 probes give ends 39, 69 and 100.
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

    #endregion

    #region "Utility methods"

    /// <summary>
    /// Takes an already standardized x and returns the density of the unstandardized value,
    /// exp(-x²/2) / (sqrt(2π)·sd).
    /// </summary>
    private double dnorm(double x, double sd)
    {
      return Math.Exp(-(x * x) / (2)) * INV_SQRT_2PI_double / sd;
    }

    /// <summary>
    /// Standardizes first: x = 0.3, mean 0 and sd 0.15 are evaluated at 2.
    /// </summary>
    private double dnorm(double x, double mean, double sd)
    {
      return dnorm((x - mean) / sd, sd);
    }

    /// <summary>
    /// LOG_SQRT_2PI_double is log(sqrt(2π)), so the whole expression is negated.
    /// </summary>
    private double log_dnorm(double x, double sd)
    {
      return -(LOG_SQRT_2PI_double + ((x * x) / 2) + Math.Log(sd));
    }

    /// <summary>
    /// Log-density counterpart with the same standardization as dnorm.
    /// </summary>
    private double log_dnorm(double x, double mean, double sd)
    {
      return log_dnorm((x - mean) / sd, sd);
    }



    /// <summary>
    /// Returns the first index of the largest value. Later equal values do not replace it, NaN
    /// never wins, and an empty or all-NaN array gives 0.
    /// </summary>
    private int which_max(float[] inArray)
    {
      int temp_pos = 0;
      float temp_val = float.MinValue;
      for (int i = 0; i < inArray.Length; i++)
      {
        if (inArray[i] > temp_val)
        {
          temp_pos = i;
          temp_val = inArray[i];
        }
      }

      return temp_pos;
    }

    private int which_max(double[] inArray)
    {
      int temp_pos = 0;
      double temp_val = double.MinValue;
      for (int i = 0; i < inArray.Length; i++)
      {
        if (inArray[i] > temp_val)
        {
          temp_pos = i;
          temp_val = inArray[i];
        }
      }
      return temp_pos;
    }

    /// <summary>
    /// Skips NaN and ±Infinity, so a state with a log(0) term is scored only on its finite probes.
    /// </summary>
    private float sum_remove_na(float[] cn_in)
    {
      float sum = 0;
      for (int i = 0; i < cn_in.Length; i++)
      {
        if (!float.IsNaN(cn_in[i]) && !float.IsInfinity(cn_in[i]))
        {
          sum = sum + cn_in[i];
        }
      }
      return sum;
    }

    private double sum_remove_na(double[] cn_in)
    {
      double sum = 0;
      for (int i = 0; i < cn_in.Length; i++)
      {
        if (!double.IsNaN(cn_in[i]) && !double.IsInfinity(cn_in[i]))
        {
          sum = sum + cn_in[i];
        }
      }
      return sum;
    }

    /// <summary>
    /// Returns n + 1 values, with output[0] = 0 and output[k] the sum of the first k inputs, so
    /// 1-based range sums need no special case: [2, 1, 3] gives [0, 2, 3, 6].
    /// </summary>
    private float[] cumsum(float[] input)
    {
      float[] output = new float[input.Length + 1];
      float sum = 0;
      for (int i = 1; i <= input.Length; i++)
      {
        sum += input[i - 1];
        output[i] = sum;
      }
      return output;
    }

    private double[] cumsum(double[] input)
    {
      double[] output = new double[input.Length + 1];
      double sum = 0;
      for (int i = 1; i <= input.Length; i++)
      {
        sum += input[i - 1];
        output[i] = sum;
      }
      return output;
    }

    /// <summary>
    /// Unlike the float and double overloads, this one has length n and no leading zero: [0, 1, 1,
    /// 0] gives [0, 1, 2, 2].
    /// </summary>
    private int[] cumsum(int[] input)
    {
      int[] output = new int[input.Length];
      int sum = 0;
      for (int i = 0; i < input.Length; i++)
      {
        sum += input[i];
        output[i] = sum;
      }
      return output;
    }

    /// <summary>
    /// Same n + 1 layout as cumsum, with the running sum kept in double, for the pooled variances
    /// in the split tests.
    /// </summary>
    private double[] cumsumSquares(float[] input)
    {
      double[] output = new double[input.Length + 1];
      double sum = 0;
      for (int i = 1; i <= input.Length; i++)
      {
        sum += input[i - 1] * input[i - 1];
        output[i] = sum;
      }
      return output;
    }

    /// <summary>
    /// Z-scores the values using the sample SD (divisor n - 1): [1, 2, 3] has mean 2 and SD 1 and
    /// gives [-1, 0, 1].
    /// </summary>
    private float[] Scale(float[] cn)
    {
      float sum = 0;
      float mean = 0;
      float[] cnMinusMean = new float[cn.Length];
      float[] result = new float[cn.Length];

      for (int i = 0; i < cn.Length; i++)
      {
        sum += cn[i];
      }
      mean = sum / cn.Length;

      for (int i = 0; i < cn.Length; i++)
      {
        cnMinusMean[i] = cn[i] - mean;
      }

      float squareSum = 0;
      for (int i = 0; i < cn.Length; i++)
      {
        squareSum += cnMinusMean[i] * cnMinusMean[i];
      }
      float stdDev = (float)Math.Sqrt(squareSum / (cn.Length - 1));
      for (int i = 0; i < cn.Length; i++)
      {
        result[i] = cnMinusMean[i] / stdDev;
      }
      return result;
    }

    /// <summary>
    /// Double version of Scale, with the same n - 1 divisor.
    /// </summary>
    private double[] Scale(double[] cn)
    {
      double sum = 0;
      double mean = 0;
      double[] cnMinusMean = new double[cn.Length];
      double[] result = new double[cn.Length];

      for (int i = 0; i < cn.Length; i++)
      {
        sum += cn[i];
      }
      mean = sum / cn.Length;

      for (int i = 0; i < cn.Length; i++)
      {
        cnMinusMean[i] = cn[i] - mean;
      }

      double squareSum = 0;
      for (int i = 0; i < cn.Length; i++)
      {
        squareSum += cnMinusMean[i] * cnMinusMean[i];
      }
      double stdDev = Math.Sqrt(squareSum / (cn.Length - 1));
      for (int i = 0; i < cn.Length; i++)
      {
        result[i] = cnMinusMean[i] / stdDev;
      }
      return result;
    }

    /// <summary>
    /// Builds 1-based blocks: a chromosome starts wherever the name differs from the previous
    /// probe's, and each gap larger than GapSizeThreshold splits it further. Example: chromosome 1
    /// on probes 1..10 with a gap after probe 4, and chromosome 2 on 11..20, give starts 1, 5, 11
    /// and stops 4, 10, 20.
    /// </summary>
    private void EvaluateChrStartsAndStops(List<DataPoint> dataPoints)
    {
      List<int> chrStart = new List<int>(1);
      List<int> chrStop = new List<int>(1);
      List<int> allStart = new List<int>(1);
      List<int> allStop = new List<int>(1);
      int i = 0;
      // "-1" marks that no chromosome has been seen yet, so the first probe opens a block without
      // closing one.
      string pre = "-1";
      for (; i < dataPoints.Count; i++)
      {
        string chr = dataPoints[i].chr;
        if (chr != pre)
        {
          chrStart.Add(i + 1);
          if (pre != "-1")
          {
            chrStop.Add(i);
          }
        }
        pre = chr;
      }
      // After the loop, i equals the probe count, the 1-based index of the last probe, which
      // closes the final chromosome.
      chrStop.Add(i);

      List<int> gapStops = new List<int>();
      List<int> gapStarts = new List<int>();

      EvaluateProbeGaps(dataPoints, chrStart, chrStop, out gapStarts, out gapStops);

      allStart.AddRange(chrStart);
      allStop.AddRange(chrStop);
      // Probes after gaps become starts and probes before gaps become stops; sorting the two lists
      // separately pairs them up because blocks do not overlap.
      allStart.AddRange(gapStops);
      allStop.AddRange(gapStarts);
      allStart.Sort();
      allStop.Sort();


      chrstarts = chrStart.ToArray();
      chrstops = chrStop.ToArray();
      allstarts = allStart.ToArray();
      allstops = allStop.ToArray();


    }

    /// <summary>
    /// Compares neighbouring probes within each chromosome. With 0-based i starting at the 1-based
    /// chromosome start, dataPoints[i - 1] and dataPoints[i] are 1-based probes i and i + 1, so
    /// gapStarts records the last probe before a gap and gapStops the first probe after it.
    /// </summary>
    private void EvaluateProbeGaps(List<DataPoint> dataPoints, List<int> chrStartList, List<int> chrStopList, 
                                            out List<int> gapStarts, out List<int> gapStops)
    {


      gapStarts = new List<int>();
      gapStops = new List<int>();

      int gapsThreshold = _props.GapSizeThreshold;

      for (int k = 0; k < chrStartList.Count; k++)
      {

        for (int i = chrStartList[k]; i < chrStopList[k]; i++)
        {
          int gapSize = dataPoints[i].position - dataPoints[i - 1].position;
          if (gapSize > gapsThreshold)
          {
            gapStarts.Add(i);
            gapStops.Add(i + 1);
          }
        }
      }
    }

    /// <summary>
    /// An empty list gives 0/0, which is NaN in float arithmetic.
    /// </summary>
    private float mean(List<int> inputList)
    {
      int sum = 0;
      float mean = 0;
      for (int i = 0; i < inputList.Count; i++)
      {
        sum = sum + inputList[i];
      }
      mean = ((float)sum) / inputList.Count;
      return mean;
    }

    private float mean(float[] inputList)
    {
      float sum = 0;
      float mean = 0;
      for (int i = 0; i < inputList.Length; i++)
      {
        sum = sum + inputList[i];
      }
      mean = ((float)sum) / inputList.Length;
      return mean;
    }

    private float mean(List<float> inputList)
    {
      float sum = 0;
      float mean = 0;
      for (int i = 0; i < inputList.Count; i++)
      {
        sum = sum + inputList[i];
      }
      mean = ((float)sum) / inputList.Count;
      return mean;
    }

    /// <summary>
    /// Population SD, dividing by the count rather than by count - 1.
    /// </summary>
    private float stdDev(List<int> inputList, float mean)
    {
      float sd = 0;
      float stdDevSubtotal = 0;
      for (int i = 0; i < inputList.Count; i++)
      {
        stdDevSubtotal = stdDevSubtotal + ((float)Math.Pow(mean - inputList[i], 2));
      }
      sd = (float)Math.Sqrt(stdDevSubtotal / inputList.Count);
      return sd;
    }

    private float stdDev(List<float> inputList, float mean)
    {
      float sd = 0;
      float stdDevSubtotal = 0;
      for (int i = 0; i < inputList.Count; i++)
      {
        stdDevSubtotal = stdDevSubtotal + ((float)Math.Pow(mean - inputList[i], 2));
      }
      sd = (float)Math.Sqrt(stdDevSubtotal / inputList.Count);
      return sd;
    }

    /// <summary>
    /// Welch unequal-variance t-test from AlgLib; only the two-tailed p-value is returned.
    /// </summary>
    private double t_test(double[] x, double[] y)
    {
      double bothTails = 0;
      double leftTail = 0;
      double rightTail = 0;
      studentttests.unequalvariancettest(ref x, x.Length, ref y, y.Length, ref bothTails, ref leftTail, ref rightTail);
      return bothTails;
    }

    /// <summary>
    /// Returns the two-tailed p-value of the Welch test. The one-tailed p-values are discarded.
    /// </summary>
    private float t_test(float[] x, float[] y)
    {
      float bothTails = 0;
      float leftTail = 0;
      float rightTail = 0;
      studentttests.unequalvariancettest(ref x, x.Length, ref y, y.Length, ref bothTails, ref leftTail, ref rightTail);
      return bothTails;
    }


    /// <summary>
    /// Population SD of LRR over probes whose chromosome name contains none of X, Y and M.
    /// </summary>
    private float ComputeLogRStdDev(List<DataPoint> dataPoints)
    {
      float mean = 0;
      float sd = 0;
      List<float> lrrList = new List<float>();

      for (int i = 0; i < dataPoints.Count; i++)
      {
        DataPoint dp = dataPoints[i];

        if (!dp.chr.Contains("X") && !dp.chr.Contains("Y") && !dp.chr.Contains("M"))
        {
          lrrList.Add(dp.lrr);
        }
      }

      mean = this.mean(lrrList);
      sd = this.stdDev(lrrList, mean);

      return sd;

    }

    /// <summary>
    /// Estimates average ploidy from heterozygous-range BAF by hard-assignment clustering. Nine
    /// clusters have fixed centres, the allele ratios for 2 to 6 copies, each tagged with its copy
    /// number in cnK. Each pass assigns every probe to its most likely cluster and re-estimates
    /// each cluster's share and SD. The estimate is the share-weighted mean of cnK, and passes
    /// repeat until it changes by at most 0.01.
    /// </summary>
    private float EstimatePloidy(List<float> bafList, ISampleAndChromosomeData2 projectData)
    {
      float tolerance = 0.01f;
      List<float> cnMeans = new List<float>();
      cnMeans.Add(2 / 12f);
      cnMeans.Add(2 / 10f);
      cnMeans.Add(2 / 8f);
      cnMeans.Add(2 / 6f);
      cnMeans.Add(2 / 4f);
      cnMeans.Add(2 / 3f);
      cnMeans.Add(6 / 8f);
      cnMeans.Add(8 / 10f);
      cnMeans.Add(10 / 12f);

      List<float> cnK = new List<float>();
      cnK.Add(6);
      cnK.Add(5);
      cnK.Add(4);
      cnK.Add(3);
      cnK.Add(2);
      cnK.Add(3);
      cnK.Add(4);
      cnK.Add(5);
      cnK.Add(6);

      int numCN = cnMeans.Count;

      List<float> filteredBafList = new List<float>();
      for (int i = 0; i < bafList.Count; i++)
      {
        float currBaf = bafList[i];
        if (!float.IsNaN(currBaf) && currBaf > 0.1 && currBaf < 0.9)
        {
          filteredBafList.Add(currBaf);
        }
      }

      int numProbes = filteredBafList.Count;
      float meanBaf = mean(filteredBafList);
      float estBafSD = stdDev(filteredBafList, meanBaf);
      List<float> cnSD = new List<float>();
      List<float> probCN = new List<float>();
      for (int i = 0; i < numCN; i++)
      {
        cnSD.Add(estBafSD);
        probCN.Add(1f / numCN);
      }
      float[,] probability = new float[numProbes, numCN];
      float oldSum = 0;
      // oldSum 0 and newSum 2 differ by more than the tolerance, so at least one pass runs. If
      // every probe falls in the 0.5 cluster, that cluster's share is 1 and the estimate is 2.
      float newSum = 2;
      int iterations = 0;
      while ((Math.Abs(oldSum - newSum) > tolerance))
      {
        iterations++;
        for (int j = 0; j < numCN; j++)
        {
          for (int i = 0; i < numProbes; i++)
          {
            // Log-likelihood of each probe under each cluster, plus the log of that cluster's
            // current share.
            probability[i, j] = (float)log_dnorm(filteredBafList[i], cnMeans[j], cnSD[j]) + (float)Math.Log(probCN[j]);
          }
        }

        int[] whichMax = new int[numProbes];
        for (int i = 0; i < numProbes; i++)
        {
          float[] temp_p = new float[numCN];
          for (int j = 0; j < numCN; j++)
          {
            temp_p[j] = probability[i, j];
          }
          whichMax[i] = which_max(temp_p);
        }

        for (int j = 0; j < numCN; j++)
        {
          float sum1 = 0;
          int[] probesInCN = new int[numCN];
          List<float> listForCN = new List<float>();
          for (int i = 0; i < numProbes; i++)
          {
            if (whichMax[i] == j)
            {
              listForCN.Add(filteredBafList[i]);
              sum1 += filteredBafList[i];
              probesInCN[j]++;
            }
          }
          // A cluster that receives no probes gets share 0; its log share becomes -Infinity and
          // its SD NaN, so it is never chosen again.
          probCN[j] = (float)probesInCN[j] / numProbes;
          // Cluster centres stay fixed; this mean only feeds the SD.
          float cnMean = sum1 / probesInCN[j];
          float cnSd = stdDev(listForCN, cnMean);
          cnSD[j] = cnSd;
        }
        oldSum = newSum;
        newSum = 0;
        for (int i = 0; i < numCN; i++)
        {
          newSum = newSum + (cnK[i] * probCN[i]);
        }
      }
      return newSum;
    }

    private List<float> AdjustLogRNorm(List<float> lrrList, float estCN)
    {
      List<float> adjLRRList = new List<float>();
      for(int i = 0; i < lrrList.Count; i++)
      {
        float currLrr = lrrList[i];
        if(float.IsNaN(currLrr))
        {
          adjLRRList.Add(float.NaN);
        }
        else
        {
          // Adds log2(estCN) - 1, which is log2(estCN / 2): an estimate of 4 raises every LRR by
          // 1, and NaN entries stay NaN.
          float newLrr = lrrList[i] + (float)Math.Log(estCN,2) - 1;
          adjLRRList.Add(newLrr);
        }
      }
      return adjLRRList;
    }

    #endregion

    #region "Logging"

    /// <summary>
    /// Creates, if absent, a fixed folder under the user's local application data where all log and
    /// output files are written.
    /// </summary>
    private void setTempDir()
    {
      //Get current user folder for Ralnedex/cnvPartition
      String path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ralnedex");
      tempDir = Path.Combine(path, "cnvPartition");
      if (!Directory.Exists(tempDir))
      {
        Directory.CreateDirectory(tempDir);
      }
    }

    /// <summary>
    /// Names the three diagnostic files from the app domain name, the sample ID and a MMdd_hhmm
    /// stamp (hh is a 12-hour clock), then writes their headers. The result log and detailed log
    /// open for append, so the same sample in the same minute adds a second header to the same
    /// file; the input log opens to overwrite.
    /// </summary>
    private void SetLogFile()
    {
      string dateTimeString;
      DateTime currDateTime = System.DateTime.Now;
      dateTimeString = currDateTime.ToString("MMdd_hhmm");

      logFile = Path.Combine(tempDir, "cnvPartitionLog_" + AppDomain.CurrentDomain.FriendlyName + "_" + currentSample + "_" + dateTimeString + ".txt");
      string logHeader = "Chr\tStart Pos\tEnd Pos\tslikcn0\tslikcn1\tslikcn2\tslikcn3\tslikcn4\tslikcnNeutralLOH\tProbe Count\tCN\tConf";
      using (TextWriter textWriter = new StreamWriter(logFile, true))
      {
        textWriter.WriteLine(logHeader);
      }

      detailedLogFile = Path.Combine(tempDir, "cnvPartitionDetailedLog_" + AppDomain.CurrentDomain.FriendlyName + "_" + currentSample + "_" + dateTimeString + ".txt");
      string detailedLogHeader = "Function\tChr\tP1\tP2\tPos1\tPos2\tmu1\tmu2\tse\tw\tbest_left\tbest_right\tblPos\tbrPos\tbest_z";
      using (TextWriter detailedW = new StreamWriter(detailedLogFile, true))
      {
        detailedW.WriteLine(detailedLogHeader);
      }

      inputLogFile = Path.Combine(tempDir, "cnvPartitionInputLog_" + AppDomain.CurrentDomain.FriendlyName + "_" + currentSample + "_" + dateTimeString + ".txt");
      string inputLogHeader = "Chr\tPos\tLRR\tBAF";
      using (TextWriter inputW = new StreamWriter(inputLogFile, false))
      {
        inputW.WriteLine(inputLogHeader);
      }
    }

    /// <summary>
    /// Sets only the detailed log path, without the app domain name and without writing a header.
    /// </summary>
    private void SetDetailedLogFile()
    {
      string dateTimeString;
      DateTime currDateTime = System.DateTime.Now;
      dateTimeString = currDateTime.ToString("MMdd_hhmm");
      detailedLogFile = Path.Combine(tempDir, "cnvPartitionDetailedLog_" + currentSample + "_" + dateTimeString + ".txt");
    }
    #endregion

    #region Property Implementations

    /// <summary>
    /// Reports the name with the Version string appended.
    /// </summary>
    public override string Name
    {
      get
      {
        return "cnvPartition " + Version;
      }
    }
    public override string Version
    {
      get
      {
        return "3.1.6";
      }
    }

    public override object AlgorithmProperties
    {
      get { return _props; }
      // The as cast yields null for any object that is not cnvPartitionProperties.
      set { _props = value as cnvPartitionProperties; }
    }

    /// <summary>
    /// cnvpartition compares this against "Sequencing" to choose the copy-number model.
    /// </summary>
    public string DataType
    {
      get { return dataType; }
      set { dataType = value; }
    }

    public int EstimatedReadDepth
    {
      get { return estimatedReadDepth; }
      set { estimatedReadDepth = value; }
    }

    #endregion
  }


}
