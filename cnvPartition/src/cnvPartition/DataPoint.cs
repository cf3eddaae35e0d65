/*
 * Defines one probe record and orders records by chromosome number first and position second, so a
 * sorted list runs chromosome by chromosome with positions ascending inside each.
 */
using System;
using System.Linq;

namespace cnvPartition
{
    public class DataPoint : IComparable
    {
        public string chr;
        public int position;
        public float lrr;
        public float baf;
        public string gtype;
        public float hetFreq;
        public float gcContent;
        /// <summary>
        /// The argument is cast directly, so comparing with an object that is not a DataPoint
        /// throws InvalidCastException.
        /// </summary>
        public int CompareTo(Object objItem)
        {
            DataPoint pInput = (DataPoint)objItem;
            int comp1 = getNumericChromosome(pInput.chr);
            int comp2 = getNumericChromosome(chr);

            if (comp2.Equals(comp1))
            {
                return position.CompareTo(pInput.position);
            }
            else
            {
                return comp2.CompareTo(comp1);
            }
        }

        /// <summary>
        /// Strips a "chr" prefix, then maps X to 23, Y to 24, XY to 25 and any name starting with M
        /// to 26. Other names are parsed as integers, and unparsable ones such as "Un" all share
        /// 27, so they sort after every named chromosome. Example: "chr7" becomes "7" and returns
        /// 7.
        /// </summary>
        private int getNumericChromosome(string chrString)
        {
            String chrStringAux = String.Empty;

            if (chrString.Contains("chr"))
            {
                chrStringAux = chrString.Substring(3, chrString.Length - 3);
            }
            else
            {
                chrStringAux = chrString;
            }


            if (chrStringAux == "X")
            {
                return 23;
            }
            else if(chrStringAux == "Y")
            {
                return 24;
            }
            else if(chrStringAux == "XY")
            {
                return 25;
            }
            else if(chrStringAux.StartsWith("M"))
            {
                return 26;
            }

            int numericChr;
            if (int.TryParse(chrStringAux, out numericChr))
            {
                return numericChr;
            }
            else
            {
                return 27;
            }
        }
    }


}
