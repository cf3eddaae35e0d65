using System;

namespace Ralnedex.GenomeStudio.ColumnPlugin
{
    public enum GenotypeCall
    {
        NO_CALL = 0,
        AA = 1,
        AB = 2,
        BB = 3
    }

    [Serializable]
    public class SNPPluginRecord : ISNPRecord
    {
        public float _rawx;
        public float _rawY;
        public float _normX;
        public float _normY;
        public float _hetFreq;
        public int _chrPosition;
        private String _chromosome;
        public GenotypeCall _call;

        /// <summary>
        /// Plugin-friendly raw x value
        /// </summary>
        public float RawX
        {
            get
            {
                return _rawx;
            }
        }

        /// <summary>
        /// Plugin-friendly raw y value
        /// </summary>
        public float RawY
        {
            get
            {
                return _rawY;
            }
        }

        /// <summary>
        /// Plugin-friendly normalized x value
        /// </summary>
        public float NormX
        {
            get
            {
                return _normX;
            }
        }

        /// <summary>
        /// Plugin-friendly normalized y value
        /// </summary>
        public float NormY
        {
            get
            {
                return _normY;
            }
        }

        /// <summary>
        /// Plugin-friendly heterozigote frequency
        /// </summary>
        public float HetFreq
        {
            get
            {
                return _hetFreq;
            }
        }

        /// <summary>
        /// Plugin-friendly chromosome position value
        /// </summary>
        public int ChromosomePosition
        {
            get
            {
                return _chrPosition;
            }
        }

        /// <summary>
        /// Plugin-friendly chromosomal value
        /// </summary>
        public string Chromosome
        {
            get
            {
                return _chromosome;
            }
            set
            {
                _chromosome = value;
            }
        }

        /// <summary>
        /// Plugin-friendly genotyping call
        /// </summary>
        public GenotypeCall Call
        {
            get
            {
                return _call;
            }
        }

        /// <summary>
        /// Access to cluster position representing the AA genotype
        /// </summary>
        public ClusterColumnPluginPosition AA = new ClusterColumnPluginPosition();
        /// <summary>
        /// Access to cluster position representing the AB genotype
        /// </summary>
        public ClusterColumnPluginPosition AB = new ClusterColumnPluginPosition();
        /// <summary>
        /// Access to cluster position representing the BB genotype
        /// </summary>
        public ClusterColumnPluginPosition BB = new ClusterColumnPluginPosition();

        /// <summary>
        /// Plugin-friendly access to cluster position representing the
        /// AA genotype
        /// </summary>
        public IClusterPosition ClusterPositionAA
        {
            get { return this.AA; }
        }
        /// <summary>
        /// Plugin-friendly access to cluster position representing the
        /// AB genotype
        /// </summary>
        public IClusterPosition ClusterPositionAB
        {
            get { return this.AB; }
        }
        /// <summary>
        /// Plugin-friendly access to cluster position representing the
        /// BB genotype
        /// </summary>
        public IClusterPosition ClusterPositionBB
        {
            get { return this.BB; }
        }
    }
}
