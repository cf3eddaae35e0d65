using System;
using System.Linq;
using System.Drawing.Design;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace cnvPartition
{
    /// <summary>
    /// Defines our Partition Plugin All input parameters are specified here.
    /// </summary>
    class cnvPartitionProperties
    {
        /// <summary>
        /// include sex chromsomes in analysis?
        /// </summary>
		private bool includeSexChromosomes = true;
		
        /// <summary>
        /// include mitochondria in analysis?
        /// </summary>
        private bool includeMitochondria = false;
		
        /// <summary>
        /// exclude intensity only probes in analysis?
        /// </summary>
        private bool excludeIntensityOnly = false;
		
        /// <summary>
        /// exclude probes that have this Aux value in the SNP table
        /// </summary>
        private int excludeProbesWithAuxValue = -1;
			
        /// <summary>
        /// adjust Log R ratio for Y SNP?
        /// </summary>
        private bool adjustYLRR = true;

        /// <summary>
        /// adjust Log R ratio for GC Wave?
        /// </summary>
        private bool gcWaveAdjustLRR = false;
        
        /// <summary>
        /// set to "linear" or "polynomial". Default is "linear"
        /// </summary>
        private string gcWaveAdjustType = "Linear";
        
        /// <summary>
        /// gc wave adjustment window.  default = 115000.
        /// </summary>
        private int gcWaveAdjustmentWindow = 115000;
        
        /// <summary>
        /// adjust gc wave w/ samples grouped in this many GC bins.
        /// </summary>
        private int gcWaveAdjustGCBins = 5000;
       
                
        /// <summary>
        /// use GC file to adjust for GC waves?  Else, use Frac C + Frac G per probe.
        /// </summary>
        private string gcFile = String.Empty;
        
        /// <summary>
        /// use the GC file to adjust for GC waves?
        /// </summary>
        private bool useGcFile = true;
        
        /// <summary>
        /// smooth Log R Ratio?
        /// </summary>
        private bool smoothLRR = false;
        
        /// <summary>
        /// Moving average period.
        /// </summary>
        private int smoothingMovingAveragePeriod = 2;
        
        /// <summary>
        /// perform "average ploidy" adjustment to "raise" LRR prior to performing CNV analysis?
        /// </summary>
        private bool averagePloidyAdjustLRR = false;
        
        /// <summary>
        /// Threshold value used to perform LRR average ploidy adjustments.  
        /// Sample LRRs are not adjusted if the value we adjust by is less than this number.
        /// </summary>
        private float averagePloidyAdjustLRRThreshold = 2.5f;
        
        /// <summary>
        /// Threshold for partitioning process.  Lower values result in more regions, and vice versa.
        /// </summary>
        private float partitioningThreshold = 6f;
        
        /// <summary>
        /// Threshold to remove CNV regions if thier confidence score is less than this threshold.
        /// </summary>
        private float confidenceThreshold = 100f;
        
        /// <summary>
        /// Any CNV region not located within Probe Gaps of this size will be removed from the analysis results.
        /// </summary>
        private int gapSizeThreshold = 1000000;
        
        /// <summary>
        /// CNVRegions with Probe count below this threshold will not be included in the analysis results.
        /// </summary>
        private int minProbeCount = 3;
        
        /// <summary>
        /// Probes with GenTrain score below this threshold will NOT be included in the analysis.
        /// </summary>
        private float genTrainThreshold = 0.75f;

        /// <summary>
        /// should we detect extended homozygosity?
        /// </summary>
        private bool detectExtendedHomozygosity = true;

        /// <summary>
        /// should we detect only copy neutral loh?
        /// </summary>
        private bool copyNeutralLOHOnly = true;
        
        /// <summary>
        /// chi square value. default is 23.5
        /// </summary>
        private float chiSquareThreshold = 23.5f;
        
        /// <summary>
        /// minimum homozygote count required to detect extended homozygosity. default is 50.
        /// </summary>
        private int minHomozygoteCount = 50;
        
        /// <summary>
        /// minimum extended homozygosity length
        /// </summary>
        private int minHomozygousRegionSize = 10000000;

        /// <summary>
        /// log diagnostic info.
        /// </summary>
        private bool logDiagnosticInfo = false;
        
        /// <summary>
        /// help prevent cn=3 region call if lrr is negative.
        /// </summary>
        private bool useSimpleHeterosomyFix = false;
        /// <summary>
        /// the path to cnvPartition config file
        /// </summary>
        public string configPath;
        
        /// <summary>
        /// use paired samples if available.
        /// </summary>
        private bool usePairedSamples = true;
        
        /// <summary>
        /// Constructs and Initalizes the cnvPartitionProperties instance.
        /// </summary>
        public cnvPartitionProperties()
        {
            // The config folder is resolved from the host application's startup directory, not
            // from this assembly's location, so the plugin must sit in CNVAlgorithm/cnvPartition
            // under the host's folder.
            configPath = Path.Combine(Application.StartupPath,"CNVAlgorithm/cnvPartition");
            
            //see if the config file exists
        	string configFile = Path.Combine(configPath, dllFile);
            // A missing config file is treated as fatal: the constructor throws rather than
            // falling back to the field defaults, so no instance exists without the file.
            if(File.Exists(configFile + ".config")){
            	// OpenExeConfiguration is given the path of the assembly itself; it reads the
            	// .config file that sits beside that path, the file checked above.
            	config = ConfigurationManager.OpenExeConfiguration(configFile);
                appSettings = config.AppSettings.Settings;
                
                // Must run after appSettings is assigned, since SetProperties reads every key
                // through it.
                SetProperties();
            }else{
            	// Throwing here means callers that construct this class must handle the missing
            	// file case themselves.
            	throw new Exception("Missing config file: "+configFile + ".config");
            }
        }
        
        /// <summary>
        /// Filled only when the config file exists; it stays null otherwise, but the constructor
        /// throws in that case before any reader could use it.
        /// </summary>
        protected KeyValueConfigurationCollection appSettings;
        /// <summary>
        /// the name of cnvPartition assembly
        /// </summary>
        protected String dllFile = "cnvPartition.dll";
        /// <summary>
        /// Kept so the opened configuration outlives the constructor; appSettings is taken from it.
        /// </summary>
        Configuration config;
     
        
        /// <summary>
        /// set members from external config
        /// </summary>
        private void SetProperties()
        {
            // Each key must be present in appSettings: a missing key returns null from the indexer
            // and reading .Value then throws. An empty value keeps the field default. A value that
            // does not parse throws FormatException and stops the load part way, leaving earlier
            // keys applied and later ones at their defaults.
            if (!String.IsNullOrEmpty(appSettings["IncludeSexChromosomes"].Value))
                includeSexChromosomes = Boolean.Parse(appSettings["IncludeSexChromosomes"].Value);
                
            if (!String.IsNullOrEmpty(appSettings["IncludeMitochondria"].Value))
                includeMitochondria = Boolean.Parse(appSettings["IncludeMitochondria"].Value);
            
            if (!String.IsNullOrEmpty(appSettings["ExcludeIntensityOnly"].Value))
                excludeIntensityOnly = Boolean.Parse(appSettings["ExcludeIntensityOnly"].Value);
            
            //exclude probes with Aux.  Default is exclude none.
    		if (!String.IsNullOrEmpty(appSettings["ExcludeProbesWithAuxValue"].Value))
                excludeProbesWithAuxValue = Int32.Parse(appSettings["ExcludeProbesWithAuxValue"].Value);

            if (!String.IsNullOrEmpty(appSettings["AdjustYLRR"].Value))
                adjustYLRR = Boolean.Parse(appSettings["AdjustYLRR"].Value);

            if (!String.IsNullOrEmpty(appSettings["GcWaveAdjustLRR"].Value))
                gcWaveAdjustLRR = Boolean.Parse(appSettings["GcWaveAdjustLRR"].Value);

            // Copied as written with no check, so case and spelling are whatever the file holds;
            // the field default is "Linear".
            if (!String.IsNullOrEmpty(appSettings["GcWaveAdjustType"].Value))
                gcWaveAdjustType = appSettings["GcWaveAdjustType"].Value;

            if (!String.IsNullOrEmpty(appSettings["GcWaveAdjustmentWindow"].Value))
                gcWaveAdjustmentWindow = Int32.Parse(appSettings["GcWaveAdjustmentWindow"].Value);

            if (!String.IsNullOrEmpty(appSettings["GcWaveAdjustGCBins"].Value))
                gcWaveAdjustGCBins = Int32.Parse(appSettings["GcWaveAdjustGCBins"].Value);

            // An empty GcFile value keeps String.Empty, even when UseGcFile is true.
            if (!String.IsNullOrEmpty(appSettings["GcFile"].Value))
                gcFile = appSettings["GcFile"].Value;

            if (!String.IsNullOrEmpty(appSettings["UseGcFile"].Value))
                useGcFile = Boolean.Parse(appSettings["UseGcFile"].Value);

            if (!String.IsNullOrEmpty(appSettings["SmoothLRR"].Value))
                smoothLRR = Boolean.Parse(appSettings["SmoothLRR"].Value);

            // Parsed with no range check; zero or negative periods pass through unchanged.
            if (!String.IsNullOrEmpty(appSettings["SmoothingMovingAveragePeriod"].Value))
                smoothingMovingAveragePeriod = Int32.Parse(appSettings["SmoothingMovingAveragePeriod"].Value);

            if (!String.IsNullOrEmpty(appSettings["AveragePloidyAdjustLRR"].Value))
                averagePloidyAdjustLRR = Boolean.Parse(appSettings["AveragePloidyAdjustLRR"].Value);

            // Single.Parse reads the invariant culture, so "2.5" means 2.5 on every system, also
            // where the decimal separator is a comma. The same applies to every Single.Parse below.
            if (!String.IsNullOrEmpty(appSettings["AveragePloidyAdjustLRRThreshold"].Value))
                averagePloidyAdjustLRRThreshold = Single.Parse(appSettings["AveragePloidyAdjustLRRThreshold"].Value, CultureInfo.InvariantCulture);
            
            // Keys are read in a fixed order, so on a parse failure only the keys above the
            // failing one take effect.
            if (!String.IsNullOrEmpty(appSettings["ConfidenceThreshold"].Value))
                confidenceThreshold = Single.Parse(appSettings["ConfidenceThreshold"].Value, CultureInfo.InvariantCulture);

            if (!String.IsNullOrEmpty(appSettings["GenTrainThreshold"].Value))
                genTrainThreshold = Single.Parse(appSettings["GenTrainThreshold"].Value, CultureInfo.InvariantCulture);

            if (!String.IsNullOrEmpty(appSettings["GapSizeThreshold"].Value))
                gapSizeThreshold = Int32.Parse(appSettings["GapSizeThreshold"].Value);

            if (!String.IsNullOrEmpty(appSettings["MinProbeCount"].Value))
                minProbeCount = Int32.Parse(appSettings["MinProbeCount"].Value);

            // Parsed as Int32, so sizes above 2147483647 throw OverflowException.
            if (!String.IsNullOrEmpty(appSettings["MinHomozygousRegionSize"].Value))
                minHomozygousRegionSize = Int32.Parse(appSettings["MinHomozygousRegionSize"].Value);

            if (!String.IsNullOrEmpty(appSettings["LogDiagnosticInfo"].Value))
                logDiagnosticInfo = Boolean.Parse(appSettings["LogDiagnosticInfo"].Value);

            if (!String.IsNullOrEmpty(appSettings["DetectExtendedHomozygosity"].Value))
                detectExtendedHomozygosity = Boolean.Parse(appSettings["DetectExtendedHomozygosity"].Value);
            
            if (!String.IsNullOrEmpty(appSettings["CopyNeutralLOHOnly"].Value))
                copyNeutralLOHOnly = Boolean.Parse(appSettings["CopyNeutralLOHOnly"].Value);
            
            if (!String.IsNullOrEmpty(appSettings["MinHomozygoteCount"].Value))
                minHomozygoteCount = Int32.Parse(appSettings["MinHomozygoteCount"].Value);

            // PartitioningThreshold and UsePairedSamples have no key here and always start at
            // their field defaults (6 and true).
            if (!String.IsNullOrEmpty(appSettings["ChiSquareThreshold"].Value))
                chiSquareThreshold = Single.Parse(appSettings["ChiSquareThreshold"].Value, CultureInfo.InvariantCulture);

            if (!String.IsNullOrEmpty(appSettings["UseSimpleHeterosomyFix"].Value))
                useSimpleHeterosomyFix = Boolean.Parse(appSettings["UseSimpleHeterosomyFix"].Value);
        }
        
        #region Plugin Properties

        /// <summary>
        /// Gets or sets whether Sex Chromosomes should be included in analysis.
        /// </summary>
        [DisplayName("Include Sex Chromosomes")]
        [Category("Options")]
        [Description("Set this flag to true if you want to include X, Y, and XY (pseudoautosomal) chromosomes in the analysis.")] 
        [DefaultValue(false)]
        [Browsable(true)]
        public bool IncludeSexChromosomes
        {
            // The [DefaultValue(false)] attribute does not match the field default of true, so the
            // grid shows this value as changed from its default when it is true.
            get { return includeSexChromosomes; }
            set { includeSexChromosomes = value; }
        }
       
        /// <summary>
        /// Gets or sets whether Mitochondrial chromsomes should be included in analysis.
        /// </summary>
        [DisplayName("Include Mitochondrial Chromosomes")]
        [Description("Set this flag to true if you want to include mitochondrial chromosomes in the analysis.")] 
        [DefaultValue(false)]
        [Browsable(false)]
        [Category("Options")]
        public bool IncludeMitochondria
        {
            // Browsable(false) keeps this out of the options grid; it is changed only by code or
            // the config file.
            get { return includeMitochondria; }
            set { includeMitochondria = value; }
        }

		/// <summary>
		/// exclude probes with this value
		/// </summary>
		[Description("Exclude probes with this Aux column value in the SNP Table.")] 
		[DefaultValue(false)]
		[Browsable(false)]
		[DisplayName("ExcludeProbesWithAuxValue")]
		[Category("Options")]
		public int ExcludeProbesWithAuxValue
		{
			// Declared with [DefaultValue(false)] on an int; the grid compares against a bool, so
			// this value never matches its declared default.
			get { return excludeProbesWithAuxValue; }
			set { excludeProbesWithAuxValue = value; }
		}

        /// <summary>
        /// Gets or sets whether to exclude intensity only probes from analysis
        /// </summary>
        [DisplayName("Exclude Intensity Only")]
        [Category("Options")]
		[Browsable(true)]
        [Description("If true, then exclude probes with IntensityOnly = 1.")] 
        [DefaultValue(false)]
        public bool ExcludeIntensityOnly
        {
            // One of the few options marked Browsable(true) and shown in the grid.
            get { return excludeIntensityOnly; }
            set { excludeIntensityOnly = value; }
        }
          
        /// <summary>
        /// Gets or sets whether to adjust Y chromosome Log R Ratios.
        /// </summary>
        [DisplayName("Adjust Y Log R Ratios")]
        [Description("Set this flag to true to adjust Log R Ratios downward for homozygous Y SNPs.")] 
        [DefaultValue(false)]
        [Category("Options")]
        [Browsable(false)]
        public bool AdjustYLRR
        {
            // The field starts true while the attribute says false.
            get { return adjustYLRR; }
            set { adjustYLRR = value; }
        }

        /// <summary>
        /// Flag to adjust sample Log R Ratios to compensate for Gc Waves
        /// </summary>
        [DefaultValue(false)]
        [Browsable(true)]
        [Category("Options")]
        [DisplayName("GC Wave Adjust")]
        [Description("Set this flag to true if you want to adjust Log R Ratios for GC waves.")]
		public bool GcWaveAdjustLRR
		{
			// Shown in the grid; the related type, window, bin and GC file options are hidden, so
			// they come only from the config file.
			get { return gcWaveAdjustLRR; }
			set { gcWaveAdjustLRR = value;}
		}

        /// <summary>
        /// Type of Gc Wave Adjustment to perform
        /// </summary>
        [Browsable(false)]
        [DisplayName("GC Wave Adjust Type")]
        [Description("Set to Linear or Polynomial.")]
        [DefaultValue(false)]
        [Category("Options")]
        public string GcWaveAdjustType
        {
            // Any string is accepted; nothing here limits it to Linear or Polynomial.
            get { return gcWaveAdjustType; }
            set { gcWaveAdjustType = value; }
        }

        /// <summary>
        /// Size of the Gc Wave Adjustment Window
        /// </summary>
        [DefaultValue(false)]
        [Browsable(false)]
        [Category("Options")]
        [DisplayName("GC Wave Adjustment Window")]
        [Description("The GC wave adjustment window.")]
		public int GcWaveAdjustmentWindow
		{
			// The field default is 115000; the false DefaultValue attribute never matches an int.
			get { return gcWaveAdjustmentWindow; }
			set { gcWaveAdjustmentWindow = value; }
		}

        /// <summary>
        /// number of bins to use in GC Wave Adjustment routine
        /// </summary>
        [Description("GC Wave Adjust GC Bins.")]
        [Category("Options")]
        [DisplayName("GC Wave Adjust GC Bins")]
        [Browsable(false)]
        [DefaultValue(false)]
		public int GcWaveAdjustGCBins
		{
			// Field default is 5000 bins.
			get { return gcWaveAdjustGCBins; }
			set { gcWaveAdjustGCBins = value; }
		}

        /// <summary>
        /// file containing G+C content for probes.
        /// </summary>
        [Browsable(false)]
        [Category("Options")]
        [DefaultValue(false)]
        [DisplayName("GC File")]
		[Description("The name of the optional GC content file.  Two columns are the Probe name and the fraction of G+C (0 to 1).")]
		public string GcFile
		{
			// Holds only what the config file supplies; empty when none is given.
			get { return gcFile; }
			set { gcFile = value; }
		}

        /// <summary>
        /// true if gc file should be used, or use fraC + fracG at each probe.
        /// </summary>
        [DisplayName("Use GC File")]
        [Browsable(false)]
        [Category("Options")]
        [DefaultValue(false)]
		[Description("If set to true, use the GC content file for GC wave adjustment.  Else, use the Frac C + Frac G for each probe.")]
		public bool UseGcFile
		{
			// Field default is true, so the GC file is chosen unless the config says otherwise.
			get { return useGcFile; }
			set { useGcFile = value; }
		}

        /// <summary>
        /// flag to smooth the log r ratio.
        /// </summary>
        [DefaultValue(false)]
        [Browsable(false)]
        [Category("Options")]
        [DisplayName("Smooth Log R Ratio")]
        [Description("Set this flag to true if you want to smooth the Log R Ratio.")]
		public bool SmoothLRR
		{
			// Field default false; SmoothingMovingAveragePeriod only matters when this is true.
			get { return smoothLRR; }
			set { smoothLRR = value; }
		}

        /// <summary>
        /// average number of probes to average over.
        /// </summary>
        [Category("Options")]
        [Browsable(false)]
        [DisplayName("Smoothing Moving Average Period")]
        [Description("The smoothing moving average period.")] 
        [DefaultValue(false)]
		public int SmoothingMovingAveragePeriod
		{
			// Field default 2.
			get { return smoothingMovingAveragePeriod; }
			set { smoothingMovingAveragePeriod = value; }
		}
		
        /// <summary>
        /// flag to perform "average ploidy" adjustment.  Will adjust all 
        /// sample Log R Ratios to make the average ploidy equal to 3.
        /// </summary>
        [Category("Options")]
        [Browsable(false)]
   		[DisplayName("Average Ploidy Adjust LRR")]
        [Description("Set this flag to true to turn on Average Ploidy Adjustment of the Log R Ratio.")]
        [DefaultValue(false)]
		public bool AveragePloidyAdjustLRR
		{
			// Field default false.
			get { return averagePloidyAdjustLRR; }
			set { averagePloidyAdjustLRR = value; }
		}
		
        /// <summary>
        /// threshold for activating the "average ploidy" adjustment. Log R Ratios
        /// are only adjusted if they differ from 3 by AveragePloidyAdjustLRRThreshold.
        /// </summary>
        [Browsable(false)]
        [Category("Options")]
   		[DisplayName("Average Ploidy Adjust LRR Threshold")]
        [Description("The threshold for activating the Average Ploidy Adjustment.")]
        [DefaultValue(false)]
		public float AveragePloidyAdjustLRRThreshold
		{
			// Field default 2.5.
			get { return averagePloidyAdjustLRRThreshold; }
			set { averagePloidyAdjustLRRThreshold = value; }
		}
		
        /// <summary>
        /// threshold for partitioning logic.
        /// </summary>
		[DisplayName("Partitioning Threshold")]
		[DefaultValue(false)]
        [Category("Options")]
        [Browsable(false)]
        [Description("Threshold used in partitioning logic.  Lower values leads to more regions and vice versa.  Change with caution.")] 
		public float PartitioningThreshold
		{
			// Never read from the config file; only code that sets this property changes it from
			// 6.
			get { return partitioningThreshold; }
			set { partitioningThreshold = value; }
		}
		
        /// <summary>
        /// Regions with confidence scores below this threshold will
        /// not be printed to the CNV txt file.
        /// </summary>
        [Browsable(true)]
        [Description("CNV Regions with a confidence below this value will be removed from the analysis results.")]
		[DefaultValue(false)]
		[Category("Options")]
		[DisplayName("Confidence Threshold")]
		public float ConfidenceThreshold
		{
			// Shown in the grid; field default 100.
			get { return confidenceThreshold; }
			set { confidenceThreshold = value; }
		}
		
        /// <summary>
        /// Probes with GenTrain scores below this threshold
        /// are NOT included in the cnvPartition analysis.
        /// </summary>
        [Description("Do not include probes in analysis if they have a GenTrain score below this threshold.")]
        [DefaultValue(false)]
        [Browsable(false)]
        [Category("Options")]
        [DisplayName("GenTrain Threshold")]
		public float GenTrainThreshold
		{
			// Field default 0.75.
			get { return genTrainThreshold; }
			set { genTrainThreshold = value; }
		}
				
        /// <summary>
        /// Used when producing cnv.txt file.
        /// Any region whose size is greater than this threshold will not
        /// be included in the final results.
        /// </summary>
        [Category("Options")]
        [Description("Regions within probe gaps whose size is greater than this number will not be considered to be within CNV regions.  This helps prevent CNVs from being called across large probe gaps, such as across centromeres.")] 
        [DefaultValue(false)]
        [DisplayName("Probe Gap Size Threshold")]
        [Browsable(false)]
		public int GapSizeThreshold
		{
			// Field default 1000000.
			get { return gapSizeThreshold; }
			set { gapSizeThreshold = value; }
		}
		
		/// <summary>
		/// exclude cnv regions in the output that don't have at least this minimum # of probes
		/// </summary>
		[DefaultValue(false)]
		[DisplayName("Minimum Probe Count")]
		[Browsable(true)]
        [Description("Regions with probe counts less than this number will not be detected.")]
		[Category("Options")]        
		public int MinProbeCount
		{
			// Shown in the grid; field default 3.
			get { return minProbeCount; }
			set { minProbeCount = value; }
		}

		/// <summary>
		/// homozygous regions must be atleast this length
		/// </summary>
		[DisplayName("Minimum Homozygous Region Size")]
        [Description("Homozygous regions less than this length will not be detected.")]
        [DefaultValue(false)]
		[Category("Options")]
		[Browsable(true)]        
		public int MinHomozygousRegionSize
		{
			// Shown in the grid; field default 10000000.
			get { return minHomozygousRegionSize; }
			set { minHomozygousRegionSize = value; }
		}
		
        /// <summary>
        /// log diagnostic info into temp file.
        /// </summary>
        [Description("Log diagnostic info to a file in the application's temp file directory.")]
        [Category("Options")]
        [DisplayName("Log Diagnostic Info")]
        [Browsable(false)]
        [DefaultValue(false)]
		public bool LogDiagnosticInfo
		{
			// Field default false.
			get { return logDiagnosticInfo; }
			set { logDiagnosticInfo = value; }
		}

        /// <summary>
        /// detect regions of extended homozygosity?
        /// </summary>
        [Description("If set to true, then detect regions of extended homozygosity.")]
		[Browsable(true)]
		[DefaultValue(false)]
        [Category("Options")]
		[DisplayName("Detect Extended Homozygosity")]
		public bool DetectExtendedHomozygosity
		{
			// Shown in the grid; field default true.
			get { return detectExtendedHomozygosity; }
			set { detectExtendedHomozygosity = value; }
		}

        /// <summary>
        /// detect only copy neutral extended homozygosity?
        /// </summary>
        [DefaultValue(false)]
        [Description("If set to true, then only detect regions of extended homozygosity if they are copy neutral.")]
        [Browsable(false)]
		[Category("Options")]
		[DisplayName("Detect Only Copy Neutral Extended Homozygosity")]
		public bool CopyNeutralLOHOnly
		{
			// Field default true.
			get { return copyNeutralLOHOnly; }
			set { copyNeutralLOHOnly = value; }
		}
		
        /// <summary>
        /// minimum homozygous count to detect extended homozygosity.
        /// </summary>
        [Description("The minimum number of homozygotes needed to detect an extended homozygosity region.")]
		[DefaultValue(false)]
		[Category("Options")]
		[DisplayName("Minimum Homozygote Count")]
		[Browsable(false)]		
		public int MinHomozygoteCount
		{
			// Field default 50.
			get { return minHomozygoteCount; }
			set { minHomozygoteCount = value; }
		}

        /// <summary>
        /// chi square threshold for detecting extended homozygosity.
        /// </summary>
		[DisplayName("Chi Square Threshold")]
		[DefaultValue(false)]
		[Description("The minimum Chi Square value needed to detect an extended homozygosity region.")]
		[Browsable(false)]		
		[Category("Options")]
		public float ChiSquareThreshold
		{
			// Field default 23.5.
			get { return chiSquareThreshold; }
			set { chiSquareThreshold = value; }
		}
		
        /// <summary>
        /// use paired samples
        /// </summary>
        [Browsable(false)]
		[DisplayName("Use Paired Samples")]
		[DefaultValue(false)]
        [Category("Options")]
		[Description("Use paired sample data if available.")]
		public bool UsePairedSamples
		{
			// Has no config key; starts true and changes only through this setter.
			get { return usePairedSamples; }
            set { usePairedSamples = value; }
		}

        /// <summary>
        /// prevent cn=3 region if lrr is negative.
        /// </summary>
        [Description("Help prevent CN=3 region if the mean LRR < 0.")]
        [DefaultValue(false)]
        [DisplayName("Use Simple Heterosomy Fix")]
        [Browsable(false)]
		[Category("Options")]
		public bool UseSimpleHeterosomyFix
		{
		    // Field default false.
		    get { return useSimpleHeterosomyFix; }
			set { useSimpleHeterosomyFix = value; }
		}
        
        #endregion Plugin Properties
	}
}
