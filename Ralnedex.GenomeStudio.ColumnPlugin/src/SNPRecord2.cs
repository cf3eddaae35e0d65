using System;

namespace Ralnedex.GenomeStudio.ColumnPlugin
{
    [Serializable]
    public class SNPRecord2 : SNPPluginRecord, ISNPRecord2
    {
        private string _snpName;
        private float _logR;
        private float _bAlleleFreq;
        private bool _intensityOnly;
        private float _fracA;
        private float _fracC;
        private float _fracG;
        private float _fracT;
        private int _auxValue;
        private byte _expectedNumberOfClusters;
        private float _minorFrequency;
        private bool _markerInCNVRegion;
        private float _genTrainScore;

        /// <summary>
        /// Indicates whether this is an intensity-only SNP
        /// </summary>
        public bool IntensityOnly
        {
            get
            {
                return this._intensityOnly;
            }
            set
            {
                this._intensityOnly = value;
            }
        }

        /// <summary>
        /// The name of the SNP
        /// </summary>
        public String SNPName
        {
            get
            {
                return this._snpName;
            }
        }

        public SNPRecord2(string snpName)
        {
            this._snpName = snpName;
        }

        /// <summary>
        /// Extended SNP record constructor
        /// </summary>
        /// <param name="snpName"></param>
        /// <param name="spr"></param>
        public SNPRecord2(string snpName, SNPPluginRecord spr)
        {
            this._snpName = snpName;
            this._rawx = spr._rawx;
            this._rawY = spr._rawY;
            this._normX = spr._normX;
            this._normY = spr._normY;
            this._hetFreq = spr._hetFreq;
            this._chrPosition = spr._chrPosition;
            this.Chromosome = spr.Chromosome;
            this._call = spr._call;
            this.AA._rDev = spr.AA._rDev;
            this.AA._rMean = spr.AA._rMean;
            this.AA._thetaDev = spr.AA._thetaDev;
            this.AA._thetaMean = spr.AA._thetaMean;
            this.AB._rDev = spr.AB._rDev;
            this.AB._rMean = spr.AB._rMean;
            this.AB._thetaDev = spr.AB._thetaDev;
            this.AB._thetaMean = spr.AB._thetaMean;
            this.BB._rDev = spr.BB._rDev;
            this.BB._rMean = spr.BB._rMean;
            this.BB._thetaDev = spr.BB._thetaDev;
            this.BB._thetaMean = spr.BB._thetaMean;
        }

        /// <summary>
        /// Access to lof R value for this SNP
        /// </summary>
        public float LogR
        {
            get
            {
                return _logR;
            }
            set
            {
                _logR = value;
            }
        }

        /// <summary>
        /// Access to B-Allele frequency for this SNP
        /// </summary>
        public float BAlleleFreq
        {
            get
            {
                return _bAlleleFreq;
            }
            set
            {
                _bAlleleFreq = value;
            }
        }

        /// <summary>
        /// Gets the containing object as an instance of the core SNPPluginRecord
        /// </summary>
        /// <returns>An instance of SNPPluginRecord</returns>
        public SNPPluginRecord AsSNPPluginRecord()
        {
            SNPPluginRecord spr = new SNPPluginRecord();
            spr._call = this._call;
            spr._chrPosition = this._chrPosition;
            spr.Chromosome = this.Chromosome;
            spr._hetFreq = this._hetFreq;
            spr._normX = this._normX;
            spr._normY = this._normY;
            spr._rawx = this._rawx;
            spr._rawY = this._rawY;
            spr.AA = this.AA;
            spr.BB = this.BB;
            spr.AB = this.AB;
            return spr;
        }

        /// <summary>
        /// Sets/returns the fraction of A alleles
        /// </summary>
        public float FracA 
        {
            get
            {
                return this._fracA;
            }
            set
            {
                this._fracA = value;
            }
        }

        /// <summary>
        /// Sets/returns the fraction of C alleles
        /// </summary>
        public float FracC
        {
            get
            {
                return this._fracC;
            }
            set
            {
                this._fracC = value;
            }
        }

        /// <summary>
        /// Sets/returns the fraction of G alleles
        /// </summary>
        public float FracG
        {
            get
            {
                return this._fracG;
            }
            set
            {
                this._fracG = value;
            }
        }

        /// <summary>
        /// Sets/returns the fraction of T alleles
        /// </summary>
        public float FracT
        {
            get
            {
                return this._fracT;
            }
            set
            {
                this._fracT = value;
            }
        }

        /// <summary>
        /// Gets/sets an auxillary value for analysis extensions. Default is zero
        /// </summary>
        public int AuxValue
        {
            get
            {
                return this._auxValue;
            }
            set
            {
                this._auxValue = value;
            }
        }

        /// <summary>
        /// Expected number of clusters for a SNP, if manifest provided some indication.
        /// Default is zero.
        /// </summary>
        public byte ExpectedNumberOfClusters
        {
            get
            {
                return this._expectedNumberOfClusters;
            }
            set
            {
                this._expectedNumberOfClusters = value;
            }
        }

        /// <summary>
        /// The minor allele frequency, according to the manifest. If not available,
        /// must be zero.
        /// </summary>
        public float MinorFrequency
        {
            get
            {
                return this._minorFrequency;
            }
            set
            {
                this._minorFrequency = value;
            }
        }

        /// <summary>
        /// Whether the marker is in a CNV region.
        /// </summary>
        public bool MarkerInCNVRegion
        {
            get
            {
                return this._markerInCNVRegion;
            }
            set
            {
                this._markerInCNVRegion = value;
            }
        }

        /// <summary>
        /// The GenTrain Score, which is the option used for many columns, so therefore a legacy method
        /// </summary>
        public float GenTrainScore
        {
            get
            {
                return this._genTrainScore;
            }
            set
            {
                this._genTrainScore = value;
            }
        }
    }
}
