/*
 * The regularized incomplete beta function and its inverse in x, as studenttdistr calls them. Both
 * are handed on to MathNet.Numerics.
 */
using MathNet.Numerics;
using MathNet.Numerics.Distributions;

namespace AlgLibNET
{
    public class ibetaf
    {
        /// <summary>
        /// The regularized incomplete beta function I_x(a, b), for a, b > 0 and x in [0, 1].
        /// </summary>
        public static double incompletebeta(double a, double b, double x)
        {
            return SpecialFunctions.BetaRegularized(a, b, x);
        }

        /// <summary>
        /// The x in [0, 1] for which incompletebeta(a, b, x) equals y.
        /// </summary>
        public static double invincompletebeta(double a, double b, double y)
        {
            return Beta.InvCDF(a, b, y);
        }
    }
}
