/*
 * Two-sample unequal-variance (Welch) t-test of mean(x) = mean(y) over the first n and m values.
 * The three outputs are p-values from the t distribution with Welch-Satterthwaite degrees of
 * freedom, which need not be an integer: both tails, the left tail (small when mean(x) < mean(y))
 * and the right tail (small when mean(x) > mean(y)).
 */
using System;

namespace AlgLibNET
{
    public class studentttests
    {
        /// <summary>
        /// With fewer than two values on a side all three p-values are 1.
        /// </summary>
        public static void unequalvariancettest(ref double[] x, int n, ref double[] y, int m,
            ref double bothtails, ref double lefttail, ref double righttail)
        {
            bothtails = 1;
            lefttail = 1;
            righttail = 1;
            if (n < 2 || m < 2)
            {
                return;
            }

            double xmean = 0;
            double ymean = 0;
            for (int i = 0; i < n; i++)
            {
                xmean += x[i];
            }
            for (int i = 0; i < m; i++)
            {
                ymean += y[i];
            }
            xmean /= n;
            ymean /= m;

            double xvar = 0;
            double yvar = 0;
            for (int i = 0; i < n; i++)
            {
                xvar += (x[i] - xmean) * (x[i] - xmean);
            }
            for (int i = 0; i < m; i++)
            {
                yvar += (y[i] - ymean) * (y[i] - ymean);
            }
            // Squared standard errors of the two means.
            double vx = xvar / (n - 1) / n;
            double vy = yvar / (m - 1) / m;

            if (vx + vy == 0)
            {
                // Two constant samples: equal means leave every p-value at 1, otherwise the
                // difference is certain.
                if (xmean != ymean)
                {
                    bothtails = 0;
                    lefttail = xmean < ymean ? 0 : 1;
                    righttail = 1 - lefttail;
                }
                return;
            }

            double t = (xmean - ymean) / Math.Sqrt(vx + vy);
            double df = (vx + vy) * (vx + vy) / (vx * vx / (n - 1) + vy * vy / (m - 1));
            // P(T < -|t|) = 0.5 * I(df / (df + t^2); df / 2, 1 / 2).
            double tail = 0.5 * ibetaf.incompletebeta(0.5 * df, 0.5, df / (df + t * t));
            bothtails = 2 * tail;
            lefttail = t < 0 ? tail : 1 - tail;
            righttail = 1 - lefttail;
        }

        public static void unequalvariancettest(ref float[] x, int n, ref float[] y, int m,
            ref float bothtails, ref float lefttail, ref float righttail)
        {
            double[] xd = Array.ConvertAll(x, v => (double)v);
            double[] yd = Array.ConvertAll(y, v => (double)v);
            double both = 0;
            double left = 0;
            double right = 0;
            unequalvariancettest(ref xd, n, ref yd, m, ref both, ref left, ref right);
            bothtails = (float)both;
            lefttail = (float)left;
            righttail = (float)right;
        }
    }
}
