/*
 * Holds the tolerances and results of a least-squares run (LMControlType) and the points it fits
 * (LMData). The evaluator event lets the caller plug in the model function, which fireEvent then
 * invokes.
 */
using System.Runtime.CompilerServices;

namespace NoiseFilter {
  /// <summary>
  /// The model function a fit evaluates: the y value at x for the given parameters.
  /// </summary>
  public delegate double evalFunc(double x, double[] param);

  /// <summary>
  /// LMControlType - settings and results of the least squares fitting.
  /// </summary>
  public class LMControlType {
    public LMControlType() {
    }

    /// <summary>
    /// Tolerances default to 1e-14 and stepbound to 100. AnalyteModel.FitCurve reads fnorm after
    /// the fit.
    /// </summary>
    public double ftol = 1e-14;
    public double fnorm;
    public double xtol = 1e-14;
    public double gtol = 1e-14;
    public double epsilon = 1e-14;
    public double stepbound = 100.0;
    public int maxcall = 100;
    public int nfev;
    public int info;
    //'-- for the least squares fitting algorithm
  }

  /// <summary>
  /// LMData - the data points handed to the least squares fitting, with the
  /// evaluation function that finds the y value for a given x value.
  /// </summary>
  public class LMData {
    public LMData() {
    }

    public double[] x;
    public double[] y;
    private evalFunc c;

    /// <summary>
    /// The accessors are synchronized so that concurrent subscriptions do not lose a delegate.
    /// </summary>
    public event evalFunc evaluator {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { c += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { c -= value; }
    }

    /// <summary>
    /// Returns 0 when nothing is subscribed. With several subscribers, the multicast call returns
    /// the last one's result.
    /// </summary>
    public double fireEvent(double xVal, double[] param) {
      if (c != null) {
        return c(xVal, param);
      }
      return 0.0;
    }
  }
}
