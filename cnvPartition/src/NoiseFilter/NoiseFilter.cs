/*
 * Smooths per-probe float signals and removes the dependence of intensity ratios on GC content.
 * The windowed correction goes from CorrectGCWave to AdjustLRR, ComputeLinearRegression and
 * LinearRegression. LinearRegression builds normal equations from the basis functions f0 and f1
 * and solves them with GaussianElimination, Triangulate and Pivot. The binned correction in
 * CorrectGCWavePolynomial averages ratios per GC bin, fits an AnalyteModel to those averages and
 * subtracts its prediction. It first stores the log path in detailedLogFile, which WriteModelToLog
 * reads. The Vector struct's copies share one array, so the solver's in-place steps reach the
 * caller's vector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Web.UI;
using System.Windows.Forms;
using cnvPartition;

namespace NoiseFilter
{
    public class NoiseFilterLib
    {
        /// <summary>
        /// Threshold compared with pivot and diagonal magnitudes; anything smaller makes the solver
        /// throw ArgumentException.
        /// </summary>
        private double eps;
        /// <summary>
        /// Path set by CorrectGCWavePolynomial and appended to by WriteModelToLog; it must hold a
        /// path before WriteModelToLog is called directly.
        /// </summary>
        string detailedLogFile;
        /// <summary>
        /// A basis function; LinearRegression fits y as the sum of alpha[k] * f[k](x).
        /// </summary>
        private delegate double ModelFunction(double x);

        /// <summary>
        /// Centred moving average over a window of plus or minus floor(period/2), clipped at the
        /// ends. Each output is the mean of the neighbours that exist. Example: period 5 gives a
        /// half-width of 2, so output 0 averages inputs 0 to 2. A NaN input spreads into every
        /// output whose window covers it.
        /// </summary>
        public List<float> MovingAverageSmooth(List<float> inputList, int period)
        {
            
            List<float> outputList = new List<float>();

            double half = (double)period / 2;
            // A period of 0 or 1 still gets a half-width of 1, so the smallest window is three
            // points.
            int halfPeriod = System.Convert.ToInt16(Math.Floor(half));
            if (halfPeriod < 1)
                halfPeriod = 1;   // minimum half width is 1
            for(int i=0; i< inputList.Count; i++)
            {
                int numValsInSum = 0;
                outputList.Add(0);
                for(int j= i - halfPeriod; j <= i+halfPeriod; j++ )
                {
                    if( j >= 0 && j < inputList.Count)
                    {
                        outputList[i] += inputList[j];
                        numValsInSum++;
                    }
                }

                // numValsInSum is never zero, because j = i is always inside the list.
                outputList[i] = outputList[i] / numValsInSum;
            }

            return outputList;
        }


        /// <summary>
        /// Trailing average: the first period-1 entries pass through unchanged, and NaN inputs
        /// produce NaN outputs without entering the running sum.
        /// </summary>
        public List<float> MovingAverageSmooth2(List<float> inputList, int period)
        {

            List<float> outputList = new List<float>();


            float accumulatedSum = 0;
            float smoothedVal = 0;
            int count = 0;
            for (int ctr = 0; ctr < inputList.Count; ctr++)
            {
                if (float.IsNaN(inputList[ctr]))
                {
                    outputList.Add(float.NaN);
                    continue;
                }
                count++;
                accumulatedSum += inputList[ctr];

                if (ctr >= period)
                {
                    if(float.IsNaN(inputList[ctr-period]) == false)
                        accumulatedSum -= inputList[ctr - period];
                }

                if (ctr >= period - 1)
                {
                    smoothedVal = accumulatedSum / period;
                    outputList.Add(smoothedVal);
                }
                else
                {
                    outputList.Add(inputList[ctr]);
                }

                if (count == period)
                {
                    count = 0;
                }



            }//end for ctr

            return outputList;
        }

        /// <summary>
        /// Exponential smoothing: each output is input*(1 - filterValue) + previous
        /// output*filterValue, and the first output equals the first input. Example: filterValue
        /// 0.8 and inputs 10 and 20 give 10, then 20*0.2 + 10*0.8 = 12.
        /// </summary>
        public List<float> PercentSmooth(List<float> inputList, float filterValue)
        {

            List<float> outputList = new List<float>();

            

            float accumulatedSum = 0;
            float inputVal = 0;
            float prevVal = 0;

            for (int idx = 0; idx < inputList.Count; idx++)
            {
                inputVal = inputList[idx];
                // outputList gets exactly one entry per input, so idx - 1 is always the previous
                // output.
                if (outputList.Count == 0)
                    prevVal = inputVal;
                else
                    prevVal = outputList[idx - 1];

                //keep the previous value if inputVal is NaN or infinite


                if (float.IsInfinity(inputVal) || float.IsNaN(inputVal))
                {
                    // A NaN or infinite input repeats the previous output, so the smoothed series
                    // has no gap.
                    outputList.Add(prevVal);
                }
                else
                {
                    accumulatedSum = inputVal * (1 - filterValue) + prevVal * filterValue;
                    outputList.Add(accumulatedSum);
                }

            }//end for ctr

            return outputList;
        }

        /// <summary>
        /// Splits the series into consecutive, non-overlapping windows of windowSize probes, and
        /// each window gets its own line fit. For example, 2500 probes with a window of 1000 give
        /// windows of 1000, 1000 and 500. gcContentList must be at least as long as lrrList, and
        /// windowSize must be positive; with 0 the outer loop never advances.
        /// </summary>
        public List<float> CorrectGCWave(List<float> lrrList, List<float> gcContentList, int windowSize)
        {
            List<float> adjustedLRRList = new List<float>();
            int lrrCtr = 0;
            int ctr = 0;
            while (lrrCtr < lrrList.Count)
            {
                List<float> currentGCList = new List<float>();
                List<float> currentLrrList = new List<float>();

                // ctr counts within the window, and lrrCtr runs across the whole list.
                for (; ctr < windowSize && lrrCtr < lrrList.Count; ctr++, lrrCtr++)
                {
                    currentGCList.Add(gcContentList[lrrCtr]);
                    currentLrrList.Add(lrrList[lrrCtr]);
                }

                List<float> newLrr = AdjustLRR(currentGCList, currentLrrList);

                adjustedLRRList.AddRange(newLrr);
                // Resets the window count so the next window starts at the probe that follows this
                // one.
                ctr = 0;
            }
            return adjustedLRRList;
        }

        /// <summary>
        /// Puts each probe in one of gcBins equal-width bins between the lowest and highest GC, and
        /// averages the non-NaN LRR per bin. Qualifying bins become points (bin start, mean LRR)
        /// for a polynomial fit, and the fitted value at each probe's GC is subtracted from its
        /// LRR. gcVals and lrrVals must have the same length.
        /// </summary>
        public List<float> CorrectGCWavePolynomial(List<float> lrrVals, List<float> gcVals, int gcBins, string logFileName)
        {
            this.detailedLogFile = logFileName;
            List<float> correctedLRR = new List<float>();

            //-- compute avg LRR probes falling in each GC bin; then fit data using polynomial model

            AnalyteModel model = new AnalyteModel();
            model.Type = AnalyteModel.ModelType.POLYNOMIAL;

            // define GC bin size 
            float minGC = float.MaxValue;
            // The range covers every GC value, including those whose LRR is NaN.
            float maxGC = float.MinValue;
            foreach (float gc in gcVals)
            {
                minGC = Math.Min(minGC, gc);
                maxGC = Math.Max(maxGC, gc);
            }

            int binCount = gcBins;  //number of GC bins; avg LRR is computed within each bin
            // gcBins must be positive. Example: GC from 0.2 to 0.7 with 10 bins gives a binSize of
            // 0.05, and gc 0.33 falls in bin 2, which starts at 0.3.
            float binSize = (maxGC - minGC) / binCount;  // GC is between 0 and 1


            int[] numberOfPointsInBin = new int[binCount];
            float[] sumLRRvalsInBin = new float[binCount];
            float[] startGCInBin = new float[binCount];

            for (int ctr = 0; ctr < gcVals.Count; ctr++)
            {
                float gc = gcVals[ctr];
                float lrr = lrrVals[ctr];
                int binNumber = 0;
                // If all GC values are equal, binSize is 0 and every probe goes into bin 0.
                if (binSize > 0)
                {
                    binNumber = (int)((gc - minGC) / binSize);
                    // Only the maximum GC computes to binCount, and it is folded into the last
                    // bin. With the numbers above, gc 0.7 gives 0.5/0.05 = 10, which becomes 9.
                    if (binNumber == binCount)
                        binNumber--;
                }

                // NaN ratios are left out of both the counts and the sums.
                if (!float.IsNaN(lrr))
                {
                    numberOfPointsInBin[binNumber]++;
                    startGCInBin[binNumber] = minGC + (binNumber * binSize);
                    sumLRRvalsInBin[binNumber] = sumLRRvalsInBin[binNumber] + lrr;
                }
            }

            // define model points as GC bin versus avg LRR
            for (int ctr = 0; ctr < binCount; ctr++)
            {
                // Only bins starting in [0.25, 0.65) with at least 50 probes become model points.
                // Empty bins keep a start of 0, fail the range test and never divide by a zero
                // count.
                if (startGCInBin[ctr] >= 0.25f && startGCInBin[ctr] < 0.65f && numberOfPointsInBin[ctr] >= 50)
                {
                    float avgLRR = sumLRRvalsInBin[ctr] / numberOfPointsInBin[ctr];
                    model.AddPoint(startGCInBin[ctr], avgLRR);
                }
            }

            // fit the data
            model.FitCurve();

            // for checking, write bin value and avg LRR
            if (!string.IsNullOrEmpty(detailedLogFile))
            {
                WriteModelToLog(model);
            }
            // now correct LRR values
            for (int ctr = 0; ctr < lrrVals.Count; ctr++)
            {
                float lrr = lrrVals[ctr];
                // Every probe is corrected by the model value at its own GC, including probes
                // outside the range used for fitting.
                float modelLRR = model.RFU(gcVals[ctr]);
                float adjustedLRR = 0;

                if (!float.IsNaN(lrr))
                {
                    adjustedLRR = lrr - modelLRR;
                }
                else
                {
                    // A NaN ratio stays NaN, so its place in the output is kept.
                    adjustedLRR = float.NaN;
                }
                correctedLRR.Add(adjustedLRR);
            }

            return correctedLRR;
        }

        /// <summary>
        /// Appends the four model parameters to detailedLogFile, then one line per model point.
        /// Each point is read as a System.Web.UI.Pair of bin start and mean LRR. The file is opened
        /// in append mode, so repeated runs add to it.
        /// </summary>
        public void WriteModelToLog(AnalyteModel model)
        {
            using (TextWriter logWriter = new StreamWriter(detailedLogFile, true))
            {
                logWriter.WriteLine("AnalyteModel Log File\n\n");
                logWriter.WriteLine("Total number of probes passed to AnalyteModel = " + model.points.Count + "\n\n");
                logWriter.WriteLine("Model parameters:\n");
                logWriter.WriteLine("Param A: " + model.ParamA());
                logWriter.WriteLine("Param B: " + model.ParamB());
                logWriter.WriteLine("Param C: " + model.ParamC());
                logWriter.WriteLine("Param D: " + model.ParamD());
                logWriter.WriteLine();
                logWriter.WriteLine("GC Bins:");
                for (int ctr = 0; ctr < model.points.Count; ctr++)
                    logWriter.WriteLine(ctr + "\t" + ((Pair)model.points[ctr]).First + "\t" + ((Pair)model.points[ctr]).Second);

            }
        }//end WriteModelToLog()

        /// <summary>
        /// Fills the given map from a tab-separated file whose first line is a header. Column one
        /// is the key and column two the GC value. A missing file leaves the map unchanged, and the
        /// same dictionary instance is returned.
        /// </summary>
        public Dictionary<string, float> ReadGCFile(Dictionary<string, float> gcMap, string filename)
        {
            if (File.Exists(filename))
            {


                using (FileStream inputStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    StreamReader reader = new StreamReader(inputStream);
                    //skip the first line since they are headers
                    string line = reader.ReadLine();
                    // The first line was consumed above as the header.
                    while ((line = reader.ReadLine()) != null)
                    {
                        string trimmedLine = line.Trim();
                        // Every data line needs a tab and a second column; otherwise splitArray[1]
                        // throws IndexOutOfRangeException.
                        string[] splitArray = trimmedLine.Split('\t');

                        //add to map if the target SNP is not in it yet
                        if (!gcMap.ContainsKey(splitArray[0]))
                        {
                            // The first occurrence of a key wins, and keys already in the passed
                            // map are kept. A value that does not parse as an invariant-culture
                            // number (decimal point) becomes 0.5.
                            float gcVal = 0;
                            bool validFloat = float.TryParse(splitArray[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out gcVal);
                            if (!validFloat)
                                gcVal = 0.5f;
                            gcMap.Add(splitArray[0], gcVal);
                        }
                    }
                }//end using
            }//end if
            return gcMap;
        }//end ReadGCFile

        /// <summary>
        /// Fits one line of LRR against GC for this window and subtracts it. A NaN in either list
        /// makes that probe's output NaN.
        /// </summary>
        public List<float> AdjustLRR(List<float> currentGCList, List<float> currentLrrList)
        {
            List<float> adjustedLrr = new List<float>();
            double intercept = 0;
            double slope = 0;

            ComputeLinearRegression(currentGCList, currentLrrList, out intercept, out slope);
            
            //now perform the change in LRR
            for (int ctr = 0; ctr < currentGCList.Count; ctr++)
            {
                // Subtracts intercept + slope*gc. Example: intercept 0.1, slope 0.4, gc 0.5 and
                // lrr 0.3 give 0.3 - 0.1 - 0.2 = 0.0.
                adjustedLrr.Add((float)(currentLrrList[ctr] + (-1 * intercept) + (-1 * slope * currentGCList[ctr])));
            }

            return adjustedLrr;
        }//end AdjustLRR

        /// <summary>
        /// Runs the general least-squares solver with a constant basis and a linear basis, so the
        /// coefficients come back as intercept and slope. It writes both to the console.
        /// </summary>
        public void ComputeLinearRegression(List<float> currentGCList, List<float> currentLrrList,
                                              out double intercept, out double slope)
        {
            // The order fixes the meaning: results[0] multiplies f0, which is 1, and results[1]
            // multiplies f1, which is x.
            NoiseFilterLib.ModelFunction[] modelFunctions = new ModelFunction[2];
            modelFunctions[0] = f0;
            modelFunctions[1] = f1;

            double[] xValues = new double[currentGCList.Count];
            double[] yValues = new double[currentLrrList.Count];

            for (int ctr = 0; ctr < xValues.Length; ctr++)
            {
                xValues[ctr] = currentGCList[ctr];
                yValues[ctr] = currentLrrList[ctr];
            }
            double sigma = 0;
            Vector results = LinearRegression(xValues, yValues, modelFunctions, out sigma);
                    
            intercept = results[0];
            slope = results[1];

            Console.WriteLine("Regression results = " + results.ToString());
            Console.WriteLine("Sigma = " + sigma);

        }//end ComputeLinearRegression()

      
        /// <summary>
        /// Closed-form straight-line fit that returns the intercept, the slope and the residual
        /// spread in one array.
        /// </summary>
        double[] StraightLineRegression(double[] xArray, double[] yArray)
        {
            int arrayLength = xArray.Length;
            double avgX = 0;
            double avgY = 0;
            double SumXY = 0;
            double SSX = 0;
            double a1 = 0;
            double a2 = 0;
            double Sigma = 0;
            double RMS = 0;
            int ctr;
            int num_vals = 0;


            for (ctr = 0; ctr < arrayLength; ctr++)
            {

                if (!double.IsNaN(xArray[ctr]) && !double.IsNaN(yArray[ctr]))
                {
                    avgX = avgX + xArray[ctr];
                    avgY = avgY + yArray[ctr];
                    num_vals++;
                }
            };
            avgX = avgX / num_vals;
            avgY = avgY / num_vals;


            for (ctr = 0; ctr < arrayLength; ctr++)
            {
                if (!double.IsNaN(xArray[ctr]) && !double.IsNaN(yArray[ctr]))
                {
                    SumXY = SumXY + yArray[ctr] * (xArray[ctr] - avgX);
                    SSX = SSX + xArray[ctr] * (xArray[ctr] - avgX);
                }
            };

            // Slope = sum of y(x - avgX) divided by sum of x(x - avgX); the intercept then puts
            // the line through the averages.
            a2 = SumXY / SSX;
            a1 = avgY - avgX * a2;  //intercept

            for (ctr = 0; ctr < arrayLength; ctr++)
            {
                if (!double.IsNaN(xArray[ctr]) && !double.IsNaN(yArray[ctr]))
                {
                    RMS = RMS + ((yArray[ctr] - a1 - a2 * xArray[ctr]) * (yArray[ctr] - a1 - a2 * xArray[ctr]));
                }

            };

            // Uses n - 2 degrees of freedom, since two parameters were fitted.
            Sigma = Math.Sqrt(RMS / (num_vals - 2));

            double[] result = new double[3];
            result[0] = a1;
            result[1] = a2;
            result[2] = Sigma;
            return result;
        }//end StraightLineRegression

        /// <summary>
        /// Least squares by normal equations: A[j,k] is the sum of f_j(x) f_k(x) and b[k] is the
        /// sum of f_k(x) y, over pairs where neither value is NaN. Solving A alpha = b gives the
        /// coefficients. Example with f0 and f1 and points (0,1) and (1,3): A = [[2,1],[1,1]] and b
        /// = (4,3), so alpha = (1,2), meaning intercept 1 and slope 2.
        /// </summary>
        Vector LinearRegression(double[] xarray, double[] yarray, ModelFunction[] f, out double sigma)
        { 
            int m = f.Length;
            Matrix A = new Matrix(m, m);
            Vector b = new Vector(m);
            int n = xarray.Length;
            int valid_n = 0;
            for(int k =0; k < m; k++)
            {
                b[k] = 0;
                for (int i = 0; i < n; i++)
                {
                    if (!double.IsNaN(xarray[i]) && !double.IsNaN(yarray[i]))
                    {
                        b[k] = b[k] + f[k](xarray[i]) * yarray[i];
                        if (k == 0)
                            valid_n++;
                    }
                }
            }

            for (int j = 0; j < m; j++)
            {
                for (int k = 0; k < m; k++)
                {
                    A[j, k] = 0;
                    for (int i = 0; i < n; i++)
                    {
                        if (!double.IsNaN(xarray[i]) && !double.IsNaN(yarray[i]))
                        {
                            A[j, k] = A[j, k] + f[j](xarray[i]) * f[k](xarray[i]);
                        }
                    }
                }
             
            }
            // A and b are overwritten by the elimination, so they cannot be reused afterwards.
            Vector alpha = GaussianElimination(A, b);
            
            double delta = 0;
            // Sums the squared residuals of the fitted model for sigma.
            for (int i = 0; i < n; i++)
            {
                double val = 0;
                for (int k = 0; k < m; k++)
                {
                    if( !double.IsNaN(xarray[i]))
                        val = val + alpha[k] * f[k](xarray[i]);
                }
                if( !double.IsNaN(xarray[i]) && !double.IsNaN(yarray[i]))
                    delta = delta + (yarray[i] - val) * (yarray[i] - val);
            }
            sigma = Math.Sqrt(delta / (valid_n - m));
            return alpha;

        }
        private static double f0(double x)
        {
            return 1.0;
        }

        private static double f1(double x)
        {
            return x;
        }

        private static double f2(double x)
        {
            return x * x;
        }

        private static double f3(double x)
        {
            return x * x * x;
        }

        /// <summary>
        /// Reduces A to upper-triangular form, then solves from the last row upward. Throws
        /// ArgumentException when a diagonal element's magnitude is below eps.
        /// </summary>
        Vector GaussianElimination(Matrix A, Vector b)
        {
            Triangulate(A, b);
            //solve by back substitution
            int n = b.GetSize();
            Vector x = new Vector(n);
            for (int iRow = n - 1; iRow >= 0; iRow--)
            {
                double e = A[iRow, iRow];
                if (Math.Abs(e) < eps)
                {
                    throw new ArgumentException("Diagonal element is too small.");
                }
                // x starts as zeros and is filled from the bottom. When row iRow is solved, the
                // entries at and left of the diagonal still multiply zero, so the dot product adds
                // only the already-solved terms.
                x[iRow] = (b[iRow] - Vector.DotProduct(A.GetRowVector(iRow), x)) / e;
            }
            return x;
        }//end GaussianElimination

        /// <summary>
        /// Forward elimination with partial pivoting, done in place on A and b. Only columns right
        /// of k are updated, so leftovers below the diagonal remain; back substitution multiplies
        /// them by zero.
        /// </summary>
        void Triangulate(Matrix A, Vector b)
        {
            int n = A.GetRows();
            for (int k = 0; k < n - 1; k++)
            {
                double e = Pivot(A, b, k);
                if (Math.Abs(e) < eps)
                {
                    throw new ArgumentException("Diagonal element is too small.");
                }
                // Subtracts t times pivot row k from each lower row, and applies the same step to
                // b so the system stays equivalent.
                for (int i = k + 1; i < n; i++)
                {
                    double t = A[i, k] / e;
                    for (int j = k + 1; j < n; j++)
                    {
                        A[i, j] -= t * A[k, j];
                    }
                    b[i] -= t * b[k];
                }
            }
        }//end Triangulate

        /// <summary>
        /// Picks the row at or below q with the largest magnitude in column q, moves it to row q
        /// and returns the new diagonal value. A column of zeros leaves the rows in place.
        /// </summary>
        double Pivot(Matrix A, Vector b, int q)
        {
            int n = b.GetSize();

            //find largest element in q-th column
            int id = q;
            double max = 0;
            for (int i = q; i < n; i++)
            {
                double value = Math.Abs(A[i, q]);
                if (value > max)
                {
                    max = value;
                    id = i;
                }
            }
            //exchange rows
            if (id > q)
            {

                // b is swapped with the same indices, so its entries stay paired with A's rows.
                A.GetRowSwap(q, id);
                b.GetSwap(q, id);
            }
            return A[q, q];
        }//end Pivot



    }//end class NoiseFilterLib

    /// <summary>
    /// Fixed-length vector of doubles. Copies of the struct share one array, so a change made
    /// through any copy is seen by all of them.
    /// </summary>
    public struct Vector
    {
        readonly int size;
        public double[] vector;

        public Vector(int size)
        {
            this.size = size;
            vector = new double[size];
            for (int i = 0; i < size; i++)
            {
                vector[i] = 0;
            }
        }

        /// <summary>
        /// Wraps the given array without copying it.
        /// </summary>
        public Vector(double[] vector)
        {
            this.size = vector.Length;
            this.vector = vector;
        }


        public double this[int n]
        {
            get
            {
                // Reads are checked against size.
                if( n < 0 || n >= size)
                    throw new ArgumentOutOfRangeException("n is out of range");

                return vector[n];
            }
            set
            {
                // Writes rely on the array's own bounds check, which throws
                // IndexOutOfRangeException.
                vector[n] = value;
            }
        }

        /// <summary>
        /// Formats the vector as "(a, b, c)"; it needs a size of at least 1.
        /// </summary>
        public override string ToString()
        {
            string str = "(";
            for (int i = 0; i < size - 1; i++)
            {
                str = str + vector[i].ToString() + ", ";
            }
            str = str + vector[size - 1].ToString() + ")";
            return str;
        }

        
        public override bool Equals(object obj)
        {
            // Equality compares array references, so two vectors with equal contents but separate
            // arrays are unequal.
            return obj is Vector && Equals((Vector)obj);
        }

        public bool Equals(Vector v)
        {
            return vector == v.vector;
        }

        public override int GetHashCode()
        {
            // Hashes the array reference, which keeps it consistent with Equals.
            return vector.GetHashCode();
        }

        public static bool operator ==(Vector v1, Vector v2)
        {
            return v1.Equals(v2);
        }

        public static bool operator !=(Vector v1, Vector v2)
        {
            return !v1.Equals(v2);
        }

        public static Vector operator +(Vector v)
        {
            // Returns the same vector, sharing its array.
            return v;
        }

        public static Vector operator -(Vector v)
        {
            // Builds a new array, so the operand is left unchanged.
            double[] values = new double[v.GetSize()];
            for (int i = 0; i < v.GetSize(); i++)
            {
                values[i] = -v[i];
            }
            return new Vector(values);
        }

        public int GetSize()
        {
            return size;
        }


        /// <summary>
        /// Swaps two entries in place. The returned Vector wraps the same array, which is why Pivot
        /// can ignore the return value.
        /// </summary>
        public Vector GetSwap(int m, int n)
        {
            double t = vector[m];
            vector[m] = vector[n];
            vector[n] = t;
            return new Vector(vector);
        }
        public double GetNorm()
        {
            double value = 0;
            for (int i = 0; i < size; i++)
            {
                value = value + vector[i] * vector[i];
            }
            return Math.Sqrt(value);
        }

        /// <summary>
        /// Loops over v1's size, so v2 must be at least as long or its indexer throws.
        /// </summary>
        public static double DotProduct(Vector v1, Vector v2)
        {
            double value = 0;
            for (int i = 0; i < v1.size; i++)
            {
                value += v1[i] * v2[i];
            }
            return value;
        }
    }

    /// <summary>
    /// Fixed-size rows x columns matrix of doubles. Like Vector, copies of the struct share one
    /// array, so the solver's in-place row swaps and eliminations reach the caller's matrix.
    /// </summary>
    public struct Matrix
    {
        readonly int rows;
        readonly int columns;
        public double[,] matrix;

        public Matrix(int rows, int columns)
        {
            this.rows = rows;
            this.columns = columns;
            matrix = new double[rows, columns];
        }

        public double this[int i, int j]
        {
            get { return matrix[i, j]; }
            set { matrix[i, j] = value; }
        }

        public int GetRows()
        {
            return rows;
        }

        /// <summary>
        /// Row i copied into a new Vector.
        /// </summary>
        public Vector GetRowVector(int i)
        {
            double[] row = new double[columns];
            for (int j = 0; j < columns; j++)
            {
                row[j] = matrix[i, j];
            }
            return new Vector(row);
        }

        /// <summary>
        /// Swaps two rows in place, as Vector.GetSwap swaps two entries; the returned Matrix shares
        /// the same array.
        /// </summary>
        public Matrix GetRowSwap(int m, int n)
        {
            for (int j = 0; j < columns; j++)
            {
                double t = matrix[m, j];
                matrix[m, j] = matrix[n, j];
                matrix[n, j] = t;
            }
            return this;
        }
    }
}
