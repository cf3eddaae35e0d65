/*
 * Checks the numerical routines the jobs rely on against values known in advance: the Welch t-test
 * and Student t distribution, curve-fitting models, single-precision gamma, the noise-filter
 * regression and smoothers, and the SDK's record lookup.
 */
using System.Collections.Generic;
using AlgLibNET;
using NoiseFilter;
using Ralnedex.GenomeStudio.ColumnPlugin;
using Xunit;

namespace cnvPartition.Tests
{
    /// <summary>
    /// The numerical pieces that the jobs rest on, on small known cases.
    /// </summary>
    public class NumericsTests
    {
        [Fact]
        public void WelchTestGivesTwoTailedAndOneTailedPValues()
        {
            // Reference values from the Welch test with 6.97 degrees of freedom (t = -2.970).
            double[] x = { 1, 2, 3, 4, 5 };
            // x has mean 3 and variance 2.5, y mean 8 and variance 14, so t = -5 / sqrt(2.5/5 +
            // 14/6) = -5 / 1.683 = -2.970.
            double[] y = { 3, 5, 7, 9, 11, 13 };
            double both = 0, left = 0, right = 0;
            studentttests.unequalvariancettest(ref x, x.Length, ref y, y.Length, ref both, ref left, ref right);
            // The two-tailed value is twice the left tail, and the right tail is 1 minus the left.
            Assert.Equal(0.0208907229, both, 8);
            Assert.Equal(0.0104453615, left, 8);
            Assert.Equal(0.9895546385, right, 8);

            float[] xf = { 1, 2, 3, 4, 5 };
            float[] yf = { 3, 5, 7, 9, 11, 13 };
            float bothf = 0, leftf = 0, rightf = 0;
            // The float overload gets the samples swapped, so t is +2.970 and the left tail takes
            // the former right tail's value.
            studentttests.unequalvariancettest(ref yf, yf.Length, ref xf, xf.Length, ref bothf, ref leftf, ref rightf);
            Assert.Equal(0.0208907229f, bothf, 6);
            Assert.Equal(0.9895546385f, leftf, 6);

            double[] single = { 7 };
            // A one-value sample has no variance estimate; the test expects 1 for all three
            // p-values.
            studentttests.unequalvariancettest(ref single, 1, ref y, y.Length, ref both, ref left, ref right);
            Assert.Equal(new[] { 1.0, 1.0, 1.0 }, new[] { both, left, right });
        }

        [Fact]
        public void StudentTDistributionAndItsInverse()
        {
            // studenttdistribution(k, t) is the probability below t with k degrees of freedom; the
            // last argument is decimal places.
            Assert.Equal(0.0288344428, studenttdistr.studenttdistribution(3, -3), 9);
            Assert.Equal(0.8418689427, studenttdistr.studenttdistribution(3, 1.2), 9);
            Assert.Equal(0.7387499172, studenttdistr.studenttdistribution(4, 0.7), 9);

            // The inverse returns the t whose lower-tail probability is p: negative below 0.5,
            // positive above it.
            Assert.Equal(1.4758840488, studenttdistr.invstudenttdistribution(5, 0.9), 7);
            Assert.Equal(-3.7469473880, studenttdistr.invstudenttdistribution(4, 0.01), 7);
            Assert.Equal(-0.2631668614, studenttdistr.invstudenttdistribution(7, 0.4), 7);
            Assert.Equal(0.2601848295, studenttdistr.invstudenttdistribution(10, 0.6), 7);
        }

        [Fact]
        public void PolynomialLinearAndSigmoidModelsFitTheirPoints()
        {
            // As CorrectGCWavePolynomial uses it: the type first, then the points, then the fit.
            AnalyteModel model = new AnalyteModel();
            model.Type = AnalyteModel.ModelType.POLYNOMIAL;
            for (int i = 0; i < 20; i++)
            {
                // x runs from 0.25 to 0.63 in 20 steps, on the cubic 1 - 2x + 3x² - 4x³.
                float x = 0.25f + 0.02f * i;
                model.AddPoint(x, 1 - 2 * x + 3 * x * x - 4 * x * x * x);
            }
            model.FitCurve();

            // ParamA to ParamD come back in order of rising power, each within 0.001.
            Assert.Equal(new[] { 1.0, -2.0, 3.0, -4.0 },
                new double[] { model.ParamA(), model.ParamB(), model.ParamC(), model.ParamD() },
                new System.Func<double, double, bool>((a, b) => System.Math.Abs(a - b) < 1e-3));
            // RFU(0.5) = 1 - 1 + 0.75 - 0.5 = 0.25.
            Assert.Equal(1 - 2 * 0.5 + 3 * 0.25 - 4 * 0.125, model.RFU(0.5f), 5);
            Assert.True(model.Norm < 1e-5);

            // LINEAR: points on 3x + 2 give back intercept 2 and slope 3, and Conc inverts RFU.
            AnalyteModel line = new AnalyteModel();
            for (int x = 1; x <= 20; x++)
            {
                line.AddPoint(x, 3 * x + 2);
            }
            // These models get their type after the points, with no FitCurve call, before the
            // parameters are read.
            line.Type = AnalyteModel.ModelType.LINEAR;

            Assert.Equal(2, line.ParamA(), 3);
            Assert.Equal(3, line.ParamB(), 3);
            Assert.Equal(32, line.RFU(10), 3);
            Assert.Equal(10, line.Conc(32), 3);
            Assert.True(line.Norm < 1e-3);

            // SIGMOID3: points on 1 + 2 / (1 + 5 / x); Conc solves the fitted curve for x.
            AnalyteModel sigmoid3 = new AnalyteModel();
            for (int x = 1; x <= 20; x++)
            {
                sigmoid3.AddPoint(x, 1 + 2f / (1 + 5f / x));
            }
            sigmoid3.Type = AnalyteModel.ModelType.SIGMOID3;

            // At x = 5 the curve is 1 + 2 / (1 + 1) = 2, so Conc(2) must give back 5.
            Assert.Equal(5, sigmoid3.Conc(2), 3);

            // SIGMOID4 fits log10(x * 100), 100 bringing the smallest x, added last, to 1 or more.
            AnalyteModel sigmoid4 = new AnalyteModel();
            foreach (double x in new[] { 100, 20, 5, 1, 0.5, 0.2, 0.05 })
            {
                sigmoid4.AddPoint((float)x, (float)System.Math.Pow(10, 3 / (1 + System.Math.Pow(System.Math.Log10(x * 100) / 2, -4))));
            }
            sigmoid4.Type = AnalyteModel.ModelType.SIGMOID4;

            // At x = 0.05: log10(5) / 2 = 0.3495, the inverse of its fourth power is 67.03, 3 /
            // 68.03 = 0.0441, and 10^0.0441 = 1.1069.
            Assert.Equal(1.10687, sigmoid4.RFU(0.05f), 4);
            Assert.Equal(0.05, sigmoid4.Conc(sigmoid4.RFU(0.05f)), 4);
        }

        /// <summary>
        /// gamma(34) is 33!, checked to a relative tolerance of 1e-6.
        /// </summary>
        [Fact]
        public void SinglePrecisionGammaAboveThirtyThree()
        {
            // 33! = 8.68331761881189e36, within float range.
            Assert.Equal(8.6833176e36, gammaf.gamma(34f), 8.6833176e36 * 1e-6);
        }

        [Fact]
        public void LinearRegressionRemovesAnExactLine()
        {
            // Sum of x above the count makes the solver swap rows.
            List<float> adjusted = new NoiseFilterLib().AdjustLRR(new List<float> { 1, 2, 3, 4 },
                new List<float> { 0.25f, 0f, -0.25f, -0.5f });
            // Each list is an exact linear function of the other, first = 2 - 4 × second, so every
            // residual is 0 to 5 places.
            Assert.All(adjusted, value => Assert.Equal(0, value, 5));
        }

        [Fact]
        public void SmoothersOnShortSeries()
        {
            NoiseFilterLib lib = new NoiseFilterLib();
            Assert.Equal(new List<float> { 1, 1, 1, 1, 1, 1 }, lib.MovingAverageSmooth2(new List<float> { 1, 1, 1, 1, 1, 1 }, 3));
            // MovingAverageSmooth2 averages each value with the one before and keeps the first:
            // (1+2)/2 = 1.5, (4+5)/2 = 4.5.
            Assert.Equal(new List<float> { 1, 1.5f, 2.5f, 3.5f, 4.5f }, lib.MovingAverageSmooth2(new List<float> { 1, 2, 3, 4, 5 }, 2));
            // MovingAverageSmooth averages over neighbours on both sides, cut short at the ends:
            // (1+2)/2 = 1.5, (1+2+3)/3 = 2, (4+5)/2 = 4.5.
            Assert.Equal(new List<float> { 1.5f, 2, 3, 4, 4.5f }, lib.MovingAverageSmooth(new List<float> { 1, 2, 3, 4, 5 }, 2));
            // PercentSmooth keeps 0.8 of the previous result: 0.8 × 10 + 0.2 × 20 = 12, and the
            // NaN leaves 12 in place.
            Assert.Equal(new List<float> { 10, 12, 12 }, lib.PercentSmooth(new List<float> { 10, 20, float.NaN }, 0.8f));
        }

        [Fact]
        public void SdkGetSNPRecordIsNullOutOfRange()
        {
            SampleAndChromosomeData data = new SampleAndChromosomeData(0, "P", 1, 1, "S");
            SNPRecord2 record = new SNPRecord2("rs1");
            data.recordList.Add(record);
            ISampleAndChromosomeData view = data;

            // GetSNPRecord returns the stored object itself for index 0, and null rather than an
            // exception for -1 and for 1, which equals the count.
            Assert.Same(record, view.GetSNPRecord(0));
            Assert.Null(view.GetSNPRecord(-1));
            Assert.Null(view.GetSNPRecord(1));
        }
    }
}
