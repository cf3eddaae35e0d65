/*
 * Computes the cumulative Student's t distribution for integer degrees of freedom, and its
 * inverse. Both call into ibetaf for part of their range. The forward routine sums a closed-form
 * series for t at or above -2 and uses the beta relation below that. The inverse picks one of two
 * beta inversions, depending on whether p lies in the central band or in a tail.
 */
using System;
using System.Linq;

namespace AlgLibNET
{
    public class studenttdistr 
    {
        /*************************************************************************
        Student's t distribution

        Computes the integral from minus infinity to t of the Student
        t distribution with integer k > 0 degrees of freedom:
                                     t
                                     -
                                    | |
                             -      |         2   -(k+1)/2
                            | (k+1)/2 |        (     x   )
                      ----------     |    ( 1 + - -----JJ )    dx
                      sqrt(k pi) | (k/2) |        (     k )
                                  | |
                                   -
                                  -inf.

        Relation to incomplete beta integral:

               1 - studenttdistribution(k,t) = 0.5*incompletebeta(k/2, 1/2, z)
        where
               z = k/(k + t^2).

        For t < -2, this is the method of computation.  For higher t, a direct
        method is derived from integration by parts.
          
        Example:
        Dim k As Integer
        Dim t As Double
        Dim p As Double
        k = 3
        t = 1.2
        p = studenttdistribution(k, t)
             
        Requirements:
            k>0
        *************************************************************************/
        public static double studenttdistribution(int k, double t)
        {
            double result = 0;
            double x = 0;
            double rk = 0;
            double z = 0;
            double f = 0;
            double tz = 0;
            double p = 0;
            double xsqk = 0;
            int j = 0;
            
            // t = 0 is the centre of a symmetric distribution, so the result is exactly one half.
            if( t==0 )
            {
                result = 0.5;
                return result;
            }
            if( t<-2 )
            {
                // Uses the documented beta relation with z = k/(k+t^2); for example, k = 3 and t =
                // -3 give z = 0.25.
                rk = k;
                z = rk/(rk+t*t);
                result = 0.5*ibetaf.incompletebeta(0.5*k, 0.5, z);
                return result;
            }
            
            //
            // compute integral from minus infinity to t
            //
            if( t<0 )
            {
                x = -t;
            }
            else
            {
                x = t;
            }
            rk = k;
            z = 1+x*x/rk;
            // Odd k gives an arctangent term plus a finite series. Example: k = 1, t = 1 gives p =
            // atan(1) = pi/4, and there is no series because k is not above 1. Then p*2/pi = 0.5,
            // so the result is 0.75.
            if( k%2!=0 )
            {
                xsqk = x/Math.Sqrt(rk);
                p = Math.Atan(xsqk);
                if( k>1 )
                {
                    f = 1;
                    tz = 1;
                    j = 3;
                    // Each pass multiplies the term by (j-1)/(j z). The loop stops once j passes
                    // k-2, which completes the sum, or once a term falls below 5e-16 of the
                    // running sum.
                    while( j<=k-2 && tz/f>5.0E-16 )
                    {
                        tz = tz*((j-1)/(z*j));
                        f = f+tz;
                        j = j+2;
                    }
                    p = p+f*xsqk/z;
                }
                p = p*2/Math.PI;
            }
            else
            {
                // Even k starts the series at j = 2 and ends with f*x/sqrt(z k). Example: k = 2, t
                // = 1 gives z = 1.5, an empty loop, p = 1/sqrt(3) = 0.577 and a result of 0.789.
                f = 1;
                tz = 1;
                j = 2;
                while( j<=k-2 && tz/f>5.0E-16 )
                {
                    tz = tz*((j-1)/(z*j));
                    f = f+tz;
                    j = j+2;
                }
                p = f*x/Math.Sqrt(z*rk);
            }
            if( t<0 )
            {
                p = -p;
            }
            // Maps the symmetric value p onto the lower-tail probability.
            result = 0.5+0.5*p;
            return result;
        }

        /*************************************************************************
        Functional inverse of Student's t distribution

        Given probability p, finds the argument t such that stdtr(k,t)
        is equal to p.

        ACCURACY:

        Tested at random 1 <= k <= 25.  The "absolute" error listed below
        is the error between the computed t value and its correct value.

                           Relative error:
        arithmetic    domain     # trials      peak         rms

        IEEE       .001,.999      25000       5.7e-15     8.0e-16
        IEEE      10^-6,.001      25000       2.0e-12     2.9e-14
        *************************************************************************/
        public static double invstudenttdistribution(int k, double p)
        {
            double result = 0;
            double t = 0;
            double rk = 0;
            double z = 0;
            int rflg = 0;

            rk = k;
            // For p strictly between 0.25 and 0.75, inverts the beta function at |1-2p| with
            // parameters 0.5 and k/2, then recovers t from t^2 = k z/(1-z).
            if( p>0.25 && p<0.75 )
            {
                // Exactly 0.5 is the median and returns 0 directly.
                if( p==0.5 )
                {
                    result = 0;
                    return result;
                }
                z = 1-2*p;
                z = ibetaf.invincompletebeta(0.5, 0.5*rk, Math.Abs(z));
                t = Math.Sqrt(rk*z/(1-z));
                // Below the median t is negative.
                if( p<0.5 )
                {
                    t = -t;
                }
                result = t;
                return result;
            }
            else
            {
                // Folds both tails onto the lower one: rflg keeps the sign (-1 below 0.5, +1 at or
                // above it) and p becomes min(p, 1-p). For example, p = 0.9 becomes 0.1 with rflg
                // = 1.
                rflg = -1;
                if( p>=0.5 )
                {
                    p = 1-p;
                    rflg = 1;
                }
                z = ibetaf.invincompletebeta(0.5*rk, 0.5, 2*p);
                // When z is so small that k/z would exceed 1e300, returns a signed 1e300 instead
                // of taking the root.
                if( 1.0E300*z<rk )
                {
                    result = rflg*1.0E300;
                    return result;
                }
                // Solves z = k/(k+t^2) for t, giving t = sqrt(k/z - k).
                t = Math.Sqrt(rk/z-rk);
                result = rflg*t;
                return result;
            }
        }
    }
}
