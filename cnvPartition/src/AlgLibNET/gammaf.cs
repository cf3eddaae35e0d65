/*
 * Evaluates the gamma function and the logarithm of its absolute value, in double and in single
 * precision. The recurrence shifts moderate arguments into [2, 3), where a ratio of polynomials
 * applies. Reflection handles large negative arguments, and a Stirling series handles large
 * positive ones. gamma hands arguments above 33 to the private gammastirf, and lngamma calls
 * itself on -x in its reflection branch. The float overloads repeat the double ones step for step,
 * with constants rounded to float.
 */
using System;

namespace AlgLibNET
{
    public class gammaf 
    {
        /*************************************************************************
        Gamma function

        Input parameters:
            X   -   argument

        Domain:
            0 < X < 171.6
         -170 < X < 0, X is not an integer.

        Relative error:
           arithmetic   domain     # trials      peak         rms
           IEEE        -170,-33      20000       2.3e-15     3.3e-16
           IEEE         -33,  33     20000       9.4e-16     2.2e-16
           IEEE          33, 171.6   20000       2.3e-15     3.2e-16    
        *************************************************************************/
        public static double gamma(double x)
        {
            double result = 0;
            double p = 0;
            double pp = 0;
            double q  = 0;
            double qq = 0;
            double z = 0;
            int i = 0;
            double sgngam = 0;

            // sgngam stays positive except in the large negative branch.
            sgngam = 1;
            q = Math.Abs(x);
            // Beyond |x| = 33 the recurrence is not used: large positive x goes straight to
            // Stirling, and large negative x is reflected through Stirling at |x|.
            if( q>33 )
            {
                if( x<0 )
                {
                    // p is floor(|x|), and an even p means a negative result. For x in (-34, -33),
                    // p = 33 is odd and the result is positive; for x in (-35, -34), p = 34 and
                    // the result is negative.
                    p = (int)(Math.Floor(q));
                    i = (int)(Math.Round(p));
                    if( i%2==0 )
                    {
                        sgngam = -1;
                    }
                    // z starts as the fractional part. Above 0.5 it is replaced by the signed
                    // distance to the next integer, so the sine argument stays within half a
                    // period of zero; the Abs below removes any sign this leaves.
                    z = q-p;
                    if( z>0.5 )
                    {
                        p = p+1;
                        z = q-p;
                    }
                    z = q*Math.Sin(Math.PI*z);
                    z = Math.Abs(z);
                    // Reflection: |Gamma(x)| = pi / (|x sin(pi z)| * Gamma(|x|)).
                    z = Math.PI/(z*gammastirf(q));
                }
                else
                {
                    z = gammastirf(x);
                }
                result = sgngam*z;
                return result;
            }
            // z collects the factors taken out by the recurrence Gamma(x+1) = x Gamma(x).
            z = 1;
            // Steps down into [2, 3), multiplying z by each new x. For example, 5.5 goes to 4.5,
            // 3.5 and 2.5, with z = 4.5*3.5*2.5 = 39.375.
            while( x>=3 )
            {
                x = x-1;
                z = z*x;
            }
            // Negative x is stepped up toward zero while z is divided by each x, so z takes on the
            // alternating sign of gamma between the poles.
            while( x<0 )
            {
                // Within 1e-9 below zero, the small-argument form z/((1 + c x) x) is returned
                // instead of another step.
                if( x>-1.0E-9 )
                {
                    result = z/((1+0.5772156649015329*x)*x);
                    return result;
                }
                z = z/x;
                x = x+1;
            }
            // Values in [0, 2) are stepped up to 2 the same way, and the same small-argument form
            // serves any x under 1e-9.
            while( x<2 )
            {
                if( x<1.0E-9 )
                {
                    result = z/((1+0.5772156649015329*x)*x);
                    return result;
                }
                z = z/x;
                x = x+1;
            }
            // Gamma(2) is 1, so an exact 2 returns the product alone. For example, x = 4 gives z =
            // 3*2 = 6.
            if( x==2 )
            {
                result = z;
                return result;
            }
            // x becomes the offset in [0, 1), and the ratio pp/qq approximates Gamma(2 + x). For
            // 5.5 the offset 0.5 gives about 1.3293, so the result is 39.375*1.3293 = 52.34.
            x = x-2;
            pp = 1.60119522476751861407E-4;
            pp = 0.001191351470065864+x*pp;
            pp = 0.0104213797561761576995+x*pp;
            pp = 0.0476367800457137231464+x*pp;
            pp = 0.207448227648435975156+x*pp;
            pp = 0.494214826801497100753+x*pp;
            pp = 1+x*pp;
            qq = -2.31581873324120129819E-5;
            qq = 0.000539605580493303397842+x*qq;
            qq = -0.00445641913851797240494+x*qq;
            qq = 0.0118139785222060435552+x*qq;
            qq = 0.0358236398605498653373+x*qq;
            qq = -0.234591795718243348568+x*qq;
            qq = 0.0714304917030273074085+x*qq;
            qq = 1+x*qq;
            result = z*pp/qq;
            return result;
        }


        /*************************************************************************
        Gamma function (single precision)
        *************************************************************************/
        public static float gamma(float x)
        {
            // Follows the same steps as the double overload, but products and the rational
            // approximation are held in float. Results therefore carry single-precision rounding
            // and overflow at much smaller arguments.
            float result = 0;
            float p = 0;
            float pp = 0;
            float q = 0;
            float qq = 0;
            float z = 0;
            int i = 0;
            float sgngam = 0;

            sgngam = 1;
            q = Math.Abs(x);
            if( q>33 )
            {
                if( x<0 )
                {
                    p = (int)(Math.Floor(q));
                    i = (int)(Math.Round(p));
                    if( i%2==0 )
                    {
                        sgngam = -1;
                    }
                    z = q-p;
                    if( z>0.5 )
                    {
                        p = p+1;
                        z = q-p;
                    }
                    // Math.Sin works in double, and its result is narrowed to float before the
                    // multiply.
                    z = q*(float)(Math.Sin(Math.PI*z));
                    z = Math.Abs(z);
                    // 3.1415927F is Math.PI rounded to float, matching the double overload.
                    z = 3.1415927F/(z*gammastirf(q));
                }
                else
                {
                    z = gammastirf(x);
                }
                result = sgngam*z;
                return result;
            }
            z = 1;
            while( x>=3 )
            {
                x = x-1;
                z = z*x;
            }
            while( x<0 )
            {
                if( x>-1.0E-9 )
                {
                    result = z/((1+0.5772157F*x)*x);
                    return result;
                }
                z = z/x;
                x = x+1;
            }
            while( x<2 )
            {
                if( x<1.0E-9 )
                {
                    result = z/((1+0.5772157F*x)*x);
                    return result;
                }
                z = z/x;
                x = x+1;
            }
            if( x==2 )
            {
                result = z;
                return result;
            }
            x = x-2;
            pp = 1.60119522476751861407E-4F;
            pp = 0.001191351470065864F+x*pp;
            pp = 0.0104213797561761576995F+x*pp;
            pp = 0.0476367800457137231464F+x*pp;
            pp = 0.207448227648435975156F+x*pp;
            pp = 0.494214826801497100753F+x*pp;
            pp = 1+x*pp;
            qq = -2.31581873324120129819E-5F;
            qq = 0.000539605580493303397842F+x*qq;
            qq = -0.00445641913851797240494F+x*qq;
            qq = 0.0118139785222060435552F+x*qq;
            qq = 0.0358236398605498653373F+x*qq;
            qq = -0.234591795718243348568F+x*qq;
            qq = 0.0714304917030273074085F+x*qq;
            qq = 1+x*qq;
            result = z*pp/qq;
            return result;
        }


        /*************************************************************************
        Natural logarithm of gamma function

        Input parameters:
            X       -   argument

        Result:
            logarithm of the absolute value of the Gamma(X).
            SgnGam  -   sign(Gamma(X))

        Output parameters:
            SgnGam  -   sign(Gamma(X))

        Domain:
            0 < X < 2.55e+305
         -170 < X < 0, X is not an integer.

        Relative error:
           arithmetic   domain     # trials      peak         rms
           IEEE        -170,-33      20000       2.3e-15     3.31616016e-16
           IEEE         -33,  33     20000       9.3e-16     2.25588869e-16
           IEEE          33, 171.6   20000       2.3e-15     3.21015253e-16
           IEEE         171.6, 2.55e305  20000    1.4e-15     2.80685556e-16
        *************************************************************************/
        public static double lngamma(double x, ref double sgngam)
        {
            double result = 0;
            double a = 0;
            double b = 0;
            double c  = 0;
            double u = 0;
            double w = 0;
            double z = 0;
            int i = 0;
            double tmp = 0;
            double p = 0;
            double q = 0;
            double logsqrt2pi = 0;
            double lnpi = 0;

            // sgngam is a ref output that every path sets; the Stirling branch for x >= 13 leaves
            // it at 1.
            sgngam = 1;
            logsqrt2pi = 0.9189385332046728;
            lnpi = 1.1447298858494002;
            // Below -34, applies reflection in log form: ln|Gamma(x)| = lnpi - ln(q sin(pi z)) -
            // ln Gamma(q), with q = -x. The recursive call gets q above 34 and so lands in the
            // Stirling branch; its sign output goes to the unused tmp.
            if( x<-34 )
            {
                q = -x;
                w = lngamma(q, ref tmp);
                p = (int)(Math.Floor(q));
                i = (int)(Math.Round(p));
                // An even floor(q) means a negative gamma, the same parity rule gamma() uses.
                if( i%2==0 )
                {
                    sgngam = -1;
                }
                else
                {
                    sgngam = 1;
                }
                z = q-p;
                // The folded distance is taken as p - q, so z stays in [0, 0.5] and the sine stays
                // non-negative for the logarithm.
                if( z>0.5 )
                {
                    p = p+1;
                    z = p-q;
                }
                z = q*Math.Sin(Math.PI*z);
                result = lnpi-Math.Log(z)-w;
                return result;
            }
            // Below 13, p counts the shift and z holds the product of factors. The log of that
            // product is then added to a rational approximation at the shifted point.
            if( x<13 )
            {
                z = 1;
                p = 0;
                u = x;
                // Example x = 4.5: p goes to -1 then -2, u to 3.5 then 2.5, and z to 3.5*2.5 =
                // 8.75.
                while( u>=3 )
                {
                    p = p-1;
                    u = x+p;
                    z = z*u;
                }
                // Each division by a negative u flips the sign of z, which is how sgngam learns
                // the sign of gamma for negative x.
                while( u<2 )
                {
                    z = z/u;
                    p = p+1;
                    u = x+p;
                }
                // The sign moves into sgngam so that Math.Log receives a positive z.
                if( z<0 )
                {
                    sgngam = -1;
                    z = -z;
                }
                else
                {
                    sgngam = 1;
                }
                // ln Gamma(2) = 0, so only the log of the product remains.
                if( u==2 )
                {
                    result = Math.Log(z);
                    return result;
                }
                // Adding p - 2 to x gives u - 2, the offset in [0, 1). For 4.5 that offset is 0.5,
                // so the result is ln 8.75 + 0.2847 = 2.454, the log of Gamma(4.5) = 11.63.
                p = p-2;
                x = x+p;
                b = -1378.25152569120859100;
                b = -38801.6315134637840924+x*b;
                b = -331612.992738871184744+x*b;
                b = -1162370.97492762307383+x*b;
                b = -1721737.00820839662146+x*b;
                b = -853555.664245765464639+x*b;
                c = 1;
                c = -351.815701436523470549+x*c;
                c = -17064.2106651881159223+x*c;
                c = -220528.590553854454839+x*c;
                c = -1139334.44367982507207+x*c;
                c = -2532523.07177582951285+x*c;
                c = -2018891.41433532773231+x*c;
                p = x*b/c;
                result = Math.Log(z)+p;
                return result;
            }
            // From 13 up, starts from the Stirling form (x - 0.5) ln x - x + logsqrt2pi and adds a
            // correction in powers of 1/x.
            q = (x-0.5)*Math.Log(x)-x+logsqrt2pi;
            // Above 1e8 the correction, about 1/(12x), is far below the rounding step of q and is
            // left out.
            if( x>100000000 )
            {
                result = q;
                return result;
            }
            p = 1/(x*x);
            // From 1000 up, three terms of the series in p = 1/x^2 are used; below that, a
            // five-coefficient polynomial in p is used.
            if( x>=1000.0 )
            {
                q = q+((7.9365079365079365079365*0.0001*p-2.7777777777777777777778*0.001)*p+0.0833333333333333333333)/x;
            }
            else
            {
                a = 8.11614167470508450300*0.0001;
                a = -5.95061904284301438324*0.0001+p*a;
                a = 7.93650340457716943945*0.0001+p*a;
                a = -0.002777777777300996972+p*a;
                a = 0.0833333333333332+p*a;
                q = q+a/x;
            }
            result = q;
            return result;
        }


        /*************************************************************************
        Natural logarithm of gamma function (single precision)
        *************************************************************************/
        public static float lngamma(float x, ref float sgngam)
        {
            // Mirrors the double overload in float. The recursive call for x below -34 resolves to
            // this same float overload because q is a float.
            float result = 0;
            float a = 0;
            float b = 0;
            float c = 0;
            float u = 0;
            float w = 0;
            float z = 0;
            int i = 0;
            float tmp = 0;
            float p = 0;
            float q = 0;
            float logsqrt2pi = 0;
            float lnpi = 0;

            sgngam = 1;
            logsqrt2pi = 0.9189385332046728F;
            // lnpi and logsqrt2pi hold the double constants rounded to float.
            lnpi = 1.1447299f;
            if( x<-34 )
            {
                q = -x;
                w = lngamma(q, ref tmp);
                p = (int)(Math.Floor(q));
                i = (int)(Math.Round(p));
                if( i%2==0 )
                {
                    sgngam = -1;
                }
                else
                {
                    sgngam = 1;
                }
                z = q-p;
                if( z>0.5 )
                {
                    p = p+1;
                    z = p-q;
                }
                z = q*(float)(Math.Sin(Math.PI*z));
                result = lnpi-(float)(Math.Log(z))-w;
                return result;
            }
            if( x<13 )
            {
                z = 1;
                p = 0;
                u = x;
                while( u>=3 )
                {
                    p = p-1;
                    u = x+p;
                    z = z*u;
                }
                while( u<2 )
                {
                    z = z/u;
                    p = p+1;
                    u = x+p;
                }
                if( z<0 )
                {
                    sgngam = -1;
                    z = -z;
                }
                else
                {
                    sgngam = 1;
                }
                if( u==2 )
                {
                    result = (float)(Math.Log(z));
                    return result;
                }
                p = p-2;
                x = x+p;
                b = -1378.25152569120859100F;
                b = -38801.6315134637840924F+x*b;
                b = -331612.992738871184744F+x*b;
                b = -1162370.97492762307383F+x*b;
                b = -1721737.00820839662146F+x*b;
                b = -853555.664245765464639F+x*b;
                c = 1;
                c = -351.815701436523470549F+x*c;
                c = -17064.2106651881159223F+x*c;
                c = -220528.590553854454839F+x*c;
                c = -1139334.44367982507207F+x*c;
                c = -2532523.07177582951285F+x*c;
                c = -2018891.41433532773231F+x*c;
                p = x*b/c;
                result = (float)(Math.Log(z))+p;
                return result;
            }
            q = (x-0.5F)*(float)(Math.Log(x))-x+logsqrt2pi;
            if( x>100000000 )
            {
                result = q;
                return result;
            }
            p = 1/(x*x);
            if( x>=1000.0 )
            {
                q = q+((7.9365075e-4F*p-2.7777778e-3F)*p+0.0833333333333333333333F)/x;
            }
            else
            {
                a = 8.11614167470508450300E-4F;
                a = -5.95061904284301438324E-4F+p*a;
                a = 7.93650340457716943945E-4F+p*a;
                a = -0.002777777777300996972F+p*a;
                a = 0.08333333F+p*a;
                q = q+a/x;
            }
            result = q;
            return result;
        }


        /*************************************************************************
        Gamma function computed by Stirling's formula.
        The pair of results must be multiplied together to get the actual value.
        A separate routine lnogamma must be used for very large values to avoid
        overflow.
        *************************************************************************/
        private static double gammastirf(double x)
        {
            // Returns the constant times x^(x-0.5) times e^(-x) times w, where w = 1 + (1/x) times
            // a polynomial in 1/x. gamma() calls it only with arguments above 33.
            double result = 0;
            double y = 0;
            double w = 0;
            double v = 0;
            double stir = 0;

            w = 1/x;
            stir = 7.873113957930937E-4;
            stir = -2.2954996161337813E-4+w*stir;
            stir = -0.0026813261780578124+w*stir;
            stir = 0.0034722222160545866+w*stir;
            stir = 0.0833333333333482257+w*stir;
            w = 1+w*stir;
            y = Math.Exp(x);
            // Above 143.01608, x^(x-0.5) on its own would overflow a double before the division by
            // e^x. The power is therefore split into two halves, v = x^(x/2 - 1/4), and the value
            // is built as v * (v / e^x).
            if( x>143.01608 )
            {
                v = Math.Pow(x, 0.5*x-0.25);
                y = v*(v/y);
            }
            else
            {
                y = Math.Pow(x, x-0.5)/y;
            }
            result = 2.50662827463100050242*y*w;
            return result;
        }


        /*************************************************************************
        Gamma function computed by Stirling's formula (single precision)
        *************************************************************************/
        private static float gammastirf(float x)
        {
            // Float mirror of the routine above: Math.Exp and Math.Pow run in double. Below
            // 143.01608 the power is divided by e^x before it is narrowed to float, since x^(x-0.5)
            // alone overflows a float for every x above 33 that gamma hands in.
            float result = 0;
            float y = 0;
            float w = 0;
            float v = 0;
            float stir = 0;

            w = 1/x;
            stir = 7.873114E-4F;
            stir = -2.2954996E-4F+w*stir;
            stir = -0.0026813261F+w*stir;
            stir = 0.0034722222F+w*stir;
            stir = 0.0833333360f+w*stir;
            w = 1+w*stir;
            y = (float)(Math.Exp(x));
            if( x>143.01608 )
            {
                v = (float)(Math.Pow(x, 0.5F*x-0.25F));
                y = v*(v/y);
            }
            else
            {
                y = (float)(Math.Pow(x, x-0.5F)/y);
            }
            result = 2.5066283F*y*w;
            return result;
        }
    }
}
