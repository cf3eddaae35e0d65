/*
 * Levenberg-Marquardt least-squares fit, run by its constructor. It varies the parameters to
 * minimise the sum over the data points of (y - data.fireEvent(x, parameters))^2, writes the fitted
 * values back and reports the residual norm, the number of evaluations and the reason it stopped.
 * The numerical work is handed on to MathNet.Numerics' Levenberg-Marquardt minimizer.
 */
using System;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Optimization;

namespace NoiseFilter {
  public class LMModel {
    /// <summary>
    /// par holds the starting guesses and gets the fitted values; its length is the number of
    /// parameters. With no parameters, or fewer points than parameters, nothing is fitted and par
    /// stays as it came. control supplies the tolerances and maxcall and gets fnorm, nfev and info.
    /// </summary>
    public LMModel(ref double[] par, ref LMData data, ref LMControlType control) {
      if (par.Length == 0 || data.x.Length < par.Length) {
        return;
      }
      LMData dat = data;
      IObjectiveModel objective = ObjectiveFunction.NonlinearModel(
        (p, x) => dat.fireEvent(x, p.ToArray()),
        Vector<double>.Build.DenseOfArray(dat.x), Vector<double>.Build.DenseOfArray(dat.y));
      LevenbergMarquardtMinimizer minimizer = new LevenbergMarquardtMinimizer(
        1e-3, control.gtol, control.xtol, control.ftol, control.maxcall);
      NonlinearMinimizationResult result = minimizer.FindMinimum(objective, Vector<double>.Build.DenseOfArray(par));

      par = result.MinimizingPoint.ToArray();
      double sumSquares = 0;
      for (int i = 0; i < dat.x.Length; i++) {
        double residual = dat.y[i] - dat.fireEvent(dat.x[i], par);
        sumSquares += residual * residual;
      }
      control.fnorm = Math.Sqrt(sumSquares);
      control.nfev = result.ModelInfoAtMinimum.FunctionEvaluations;
      control.info = (int)result.ReasonForExit;
    }
  }
}
