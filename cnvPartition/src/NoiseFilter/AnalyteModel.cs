/*
 * Keeps calibration points as concentration/signal pairs and their running bounds, and fits one of
 * several curve shapes to them. FitCurve copies and transforms the points, then passes them to
 * LMModel along with data_evaluator_LM. Setting Type first fits a log-log line and remembers its
 * slope and intercept, then fits the chosen model; only SIGMOID4 switches fitting into log10
 * space. RFU and Conc evaluate the fitted parameters forward and backward, and return their input
 * unchanged while no points exist. LCL and UCL pass 20% and 80% of the log signal range through
 * the remembered log-log line.
 */
using System;
using System.Collections;
using System.Web.UI;

namespace NoiseFilter
{
    /// <summary>
    /// This is the AnalyteModel class.  It includes a significant
    /// amount of data and processing surrounding the
    /// contruction of the fmodel for analytes.  points container
    /// that allows the user to add points, thereby being able to build
    /// the curve.  until the fitcurve routine is exercised, the data
    /// is not fitted.
    /// </summary>
    public class AnalyteModel
    {
        /// <summary>
        /// Equals the lowest finite float. It is the starting maximum, so the first stored point
        /// replaces it.
        /// </summary>
        private const float smallestLog = float.MinValue;
        private const float minPowerLCL = 0.9f;
        private const float maxPowerUCL = 1.1f;
        private bool _invertXAxis;
        private bool _logSpace;
        private Pair _minValue;
        private Pair _maxValue;
        private float _norm;
        public ArrayList points = new ArrayList();
        /// <summary>
        /// Starts at 1.1. It drops to a positive minimum x below that, and FitCurve derives _scale
        /// from it.
        /// </summary>
        private float _scalingValue = maxPowerUCL;
        private float _scale = 1f;
        /// <summary>
        /// Always five slots. After a fit, the slots the model does not use hold NaN.
        /// </summary>
        private double[] _fitParameters = new double[5];

        public AnalyteModel()
        {
            // Bounds start inverted, so the first point sets both the minimum and the maximum.
            _minValue = new Pair(float.MaxValue, float.MaxValue);
            _maxValue = new Pair(smallestLog, smallestLog);
            for (var i = 0; i < _fitParameters.Length; i++) {
                _fitParameters[i] = double.NaN;
            }
        }

        public ModelType Type
        {
            get { return _type; }
            // The order matters. The log-log slope and intercept are captured from a LOGLOGLINEAR
            // fit while _type still names that model, before the requested model is fitted.
            set {
                _logSpace = false;
                _invertXAxis = false;
                _type = ModelType.LOGLOGLINEAR;
                FitCurve();
                _aParamLogLogFit = ParamA();
                _bParamLogLogFit = ParamB();
                _type = value;
                if (_type == ModelType.SIGMOID4) {
                    // SIGMOIDLOGLOG shares the SIGMOID4 formulas but is fitted on raw values.
                    _logSpace = true;
                }
                FitCurve();
            }
        }

        /// <summary>
        /// Until Type is assigned, _logSpace stays false even with this default, so fits run on raw
        /// values.
        /// </summary>
        private ModelType _type = ModelType.SIGMOID4;
        //;  '-- default is four parameter


        public float minX
        {
            get { return (float)_minValue.First; }
        }

        public float minY
        {
            get { return (float)_minValue.Second; }
        }

        public float maxX
        {
            get { return (float)_maxValue.First; }
        }

        public float maxY
        {
            get { return (float)_maxValue.Second; }
        }

        public float aParamLogLogFit
        {
            get { return _aParamLogLogFit; }
        }
        public float bParamLogLogFit
        {
            get { return _bParamLogLogFit; }
        }
        /// <summary>
        /// NaN until Type is first set. Until then calcConc, LCL and UCL yield NaN.
        /// </summary>
        private float _aParamLogLogFit = float.NaN;
        //' remembered for comparing data analyzer
        private float _bParamLogLogFit = float.NaN;
        private const double _logBase = 10;

        //;  '... used only for data analyzer conc to CC
        private float calcLogLogRFU(float conc)
        {
            // Signal is 10^(a·log10(conc)+b). With a=2, b=1 and conc 10, the log is 3, giving
            // 1000.
            var logRFU = _aParamLogLogFit * Math.Log10(conc) + _bParamLogLogFit;
            return (float)Math.Pow(_logBase, logRFU);
        }

        /// <summary>
        /// Inverts calcLogLogRFU: with a=2 and b=1, a signal of 1000 gives (3−1)/2=1, which is 10.
        /// </summary>
        private float calcLogLogConc(float rfu)
        {
            //'data analyzer converser
            var logConc = (Math.Log10(rfu) - _bParamLogLogFit) / _aParamLogLogFit;
            return (float)Math.Pow(_logBase, logConc);
        }

        /// <summary>
        /// The same line as calcLogLogRFU, but input and output both stay in log10 units.
        /// </summary>
        private float calcRFU(double logConc)
        {
            //'my converser between log-logginess
            var logRFU = _aParamLogLogFit * logConc + _bParamLogLogFit;
            return (float)logRFU;
        }

        /// <summary>
        /// Turns log10 signal into log10 concentration with the remembered line; LCL and UCL raise
        /// the result to a power of ten.
        /// </summary>
        private float calcConc(double logRfu)
        {
            //'my converser between log-logginess
            var logConc = (logRfu - _bParamLogLogFit) / _aParamLogLogFit;
            return (float)logConc;
        }
        /// <summary>
        /// AddPoint - function to add points to the graph.  if used to do
        /// curve modeling will need to call FitCurve afterwards
        /// however, the graph will show the points.
        /// </summary>
        /// <param name="x">float: points container x-coordinate</param>
        /// <param name="y">float: points container y-coordinate</param>

        public void AddPoint(float x, float y)
        {
            // NaN coordinates are ignored rather than stored.
            if (float.IsNaN(x)) {
                return;
            }
            // A zero in either coordinate also ends the call, so that point is never added to
            // points.
            if (x == 0f) {
                x = smallestLog;
                return;
            }
            if (float.IsNaN(y)) {
                return;
            }
            if (y == 0f) {
                y = smallestLog;
                return;
            }

            // Negative values are kept here; only log-space fits leave them out.
            var point = new Pair(x, y);
            points.Add(point);
            updateMinMax(point);
        }
        /// <summary>
        /// Clear - ... this function will clear the current points index.
        /// </summary>

        public void Clear()
        {
            // Fitted and remembered log-log parameters are left as they are. RFU and Conc still
            // pass input through because the list is now empty.
            points.Clear();
            _minValue = new Pair(float.MaxValue, float.MaxValue);
            _maxValue = new Pair(smallestLog, smallestLog);
            _scalingValue = maxPowerUCL;
        }

        /// <summary>
        /// updateMinMax used to keep track of min and max.  this is
        /// used to set the axis.
        /// </summary>
        /// <param name="point">Pair:  x,y int cast as float</param>
        private void updateMinMax(Pair point)
        {
            var x = (float)point.First;
            var y = (float)point.Second;
            //  begin new log logic

            var min = (float)_minValue.First;
            if (min > x) {
                _minValue.First = min = x;
            }
            if (min > 0f && min < _scalingValue) {
                _scalingValue = min;
            }
            //' if min/max
            if ((float)_minValue.Second > y) {
                _minValue.Second = y;
            }

            if ((float)_maxValue.First < x) {
                _maxValue.First = x;
            }
            if ((float)_maxValue.Second < y) {
                _maxValue.Second = y;
            }
        }

        /// <summary>
        /// RFU - calculates the RFU based on a passed CC.  will do different work
        /// depending on the model used.
        /// </summary>
        /// <param name="conc">float: sample concentration</param>
        /// <returns>rfu - float</returns>
        public float RFU(float conc)
        {
            // With no points there is nothing fitted, so the concentration passes through
            // unchanged.
            if (points.Count < 1) {
                return conc;
            }
            return (float)data_evaluator(conc, _fitParameters);
        }

        /// <summary>
        /// Conc - calculates the CC based on a passed RFU.  will do different work
        /// depending on the model used.
        /// </summary>
        /// <param name="rfu">float: rfu values for native </param>
        /// <returns>conc - float: concentration</returns>
        public float Conc(float rfu)
        {
            // Mirrors RFU: with no points, the signal passes through unchanged.
            if (points.Count < 1) {
                return rfu;
            }
            return (float)eval_inversion(rfu, _fitParameters);
        }

        public float ParamA()
        {
            // Slot 0 holds the midpoint x for the sigmoid models, the slope for LOGLOGLINEAR, and
            // the intercept for LINEAR and POLYNOMIAL.
            if (_fitParameters.Length < 1) {
                return float.NaN;
            }
            return (float)_fitParameters[0];
        }

        public float ParamB()
        {
            if (_fitParameters.Length < 2) {
                return float.NaN;
            }
            return (float)_fitParameters[1];
        }

        public float ParamC()
        {
            // SIGMOIDDOUBLESAT fits no bottom value. Its curve uses the observed minimum signal,
            // so that value is reported.
            if (_type == ModelType.SIGMOIDDOUBLESAT) {
                return minY;
            }
            if (_fitParameters.Length < 3) {
                return float.NaN;
            }
            return (float)_fitParameters[2];
        }

        public float ParamD()
        {
            // The saturating models take their fixed bounds from the observed signal range, not
            // from fitted slots.
            if (_type == ModelType.SIGMOIDSAT) {
                return minY;
            }
            if (_type == ModelType.SIGMOIDDOUBLESAT) {
                return maxY;
            }
            if (_fitParameters.Length < 4) {
                return float.NaN;
            }
            return (float)_fitParameters[3];
        }

        public float ParamE()
        {
            if (_fitParameters.Length < 5) {
                return float.NaN;
            }
            return (float)_fitParameters[4];
        }
        /// <summary>
        /// LCL return lcl based on CC and 20% of the range
        /// </summary>
        /// <returns>lcl - float: lower control limit</returns>
        public float LCL()
        {
            // Takes the point 20% of the way up the log10 signal range. Example: minY 10 and maxY
            // 1000 give 1+0.2·2=1.4; with a=2 and b=1, calcConc gives 0.2, so LCL≈1.585. Both
            // signal bounds must be positive for the logs to be finite.
            var tmpRes = 0.2f * (Math.Log10((float)_maxValue.Second) - Math.Log10((float)_minValue.Second)) + Math.Log10((float)_minValue.Second);
            return (float)Math.Pow(_logBase, calcConc(tmpRes));
        }

        /// <summary>
        /// UCL returns ucl based on CC and 20% of the range
        /// </summary>
        /// <returns> ucl - float: upper control limit</returns>
        public float UCL()
        {
            // The same as LCL at 80%: 1+0.8·2=2.6 gives (2.6−1)/2=0.8, so UCL≈6.31 in the example
            // above.
            var tmpRes = 0.8f * (Math.Log10((float)_maxValue.Second) - Math.Log10((float)_minValue.Second)) + Math.Log10((float)_minValue.Second);
            return (float)Math.Pow(_logBase, calcConc(tmpRes));
        }

        public float Norm
        {
            get { return _norm; }
            set { _norm = value; }
        }

        /// <summary>
        /// FitCurve - ... the function which looks at the points the user has
        /// added, and calculates various parameters required to establish the 
        /// type of curve the points engrain.
        /// </summary>

        public void FitCurve()
        {
            // control supplies the fitter's tolerances, and fnorm is read back from it into Norm
            // at the end.
            var control = new LMControlType();

            //' pass the data from the user to the least sqares finding algorithm

            //' we are modifying the data so cant use the user's array
            var lmPoints = new ArrayList();

            _scale = 1;
            // Multiplies by 10 until the smallest positive x times _scale is at least 1. For
            // 0.004, _scale goes 10, 100, then stops at 1000.
            while (_scale * _scalingValue < 1) {
                _scale *= 10;
            }

            int j;
            //  remove anything negative or zero in spaces that need logs
            for (j = 0; j < points.Count; j++) {
                // In log space, points with x at or below 1/_scale, or with signal at or below
                // zero, are left out so that every log is finite. Outside log space every point is
                // kept.
                if (!_logSpace || (!((float)((Pair)points[j]).First <= 1 / _scale) && !((float)((Pair)points[j]).Second <= 0))) {
                    lmPoints.Add((Pair)points[j]);
                }
            }


            //  convert double array to format LM methodology tools can digest'
            var dat = new LMData();
            dat.x = new double[lmPoints.Count];
            dat.y = new double[lmPoints.Count];
            int i;
            Pair point;

            for (i = 0; i < lmPoints.Count; i++) {
                point = lmPoints[i] as Pair;
                if (_invertXAxis) {
                    // The mirrored x equals 1.1·maxX/x; with maxX 100, x=10 maps to 11.
                    dat.x[i] = Math.Pow(_logBase, Math.Log10(maxX * 1.1) - Math.Log10((float)point.First));
                    dat.y[i] = (float)point.Second;
                } else if (_logSpace) {
                    // x is scaled before the log, so the smallest kept x maps to a log of 0 or
                    // more.
                    dat.x[i] = Math.Log10((float)point.First * _scale);
                    dat.y[i] = Math.Log10((float)point.Second);
                } else {
                    dat.x[i] = (float)point.First;
                    dat.y[i] = (float)point.Second;
                }
            }

            // LMData.fireEvent routes every model evaluation to data_evaluator_LM, which works on
            // these already transformed values.
            dat.evaluator += data_evaluator_LM;

            var lmParams = new double[5];
            // Every slot defaults to a starting guess of 1; the branches below overwrite the slots
            // each model cares about.
            for (i = 0; i < _fitParameters.Length; i++) {
                _fitParameters[i] = 1;
            }


            // The length of lmParams sets how many parameters the fit varies. It copies only that
            // many leading guesses from _fitParameters.
            if (lmPoints.Count < 1 || _type == ModelType.NONE) {
                lmParams = new double[0];
            } else if (_type == ModelType.SIGMOID3) {
                // Starting guesses: the midpoint of the x range, the observed maximum signal as
                // top, and the observed minimum as bottom.
                _fitParameters[0] = (maxX + minX) / 2;
                _fitParameters[1] = maxY;
                _fitParameters[2] = minY;
                lmParams = new double[3];
            } else if (_type == ModelType.SIGMOID4 || _type == ModelType.SIGMOIDLOGLOG) {
                if (_logSpace) {
                    // In log space the guesses are logs of the raw bounds. A negative minimum
                    // signal has no log, so the bottom starts at 0.
                    _fitParameters[0] = Math.Log10((maxX + minX) / 2d);
                    _fitParameters[1] = Math.Log10(maxY);
                    if (minY >= 0) {
                        _fitParameters[2] = Math.Log10(minY);
                    } else {
                        _fitParameters[2] = 0;
                    }
                    if (_invertXAxis) {
                        _fitParameters[3] = -1;
                    } else {
                        _fitParameters[3] = 1;
                    }
                } else {
                    _fitParameters[0] = (maxX + minX) / 2;
                    _fitParameters[1] = maxY;
                    _fitParameters[2] = minY;
                    if (_invertXAxis) {
                        _fitParameters[3] = -1;
                    } else {
                        _fitParameters[3] = 1;
                    }
                }
                _fitParameters[4] = 1;
                lmParams = new double[5];
            } else if (_type == ModelType.SIGMOIDSAT) {
                _fitParameters[0] = (maxX + minX) / 2;
                _fitParameters[1] = maxY;
                _fitParameters[2] = 1;
                lmParams = new double[3];
            } else if (_type == ModelType.LOGLOGLINEAR) {
                // The test fails only for NaN. Once Type has been set, the remembered log-log
                // values seed this fit; otherwise both start at 1.
                if (!float.IsNaN(_aParamLogLogFit)) {
                    //'nan
                    //' helps with data analyzer
                    _fitParameters[0] = _aParamLogLogFit;
                    _fitParameters[1] = _bParamLogLogFit;
                }
                lmParams = new double[2];
            } else if (_type == ModelType.POLYNOMIAL) {
                // A cubic: four coefficients, each starting at 1.
                lmParams = new double[4];
            } else if (_type == ModelType.LINEAR) {
                lmParams = new double[2];
            } else if (_type == ModelType.SIGMOIDDOUBLESAT) {
                // Only the midpoint and steepness are fitted; the bounds come from minY and maxY
                // in the evaluators.
                _fitParameters[0] = (maxX + minX) / 2;
                _fitParameters[1] = 1;
                lmParams = new double[2];
            }


            //' set the variables to the initial values, which is our first assumption as to
            //' what they are
            for (var k = 0; k < lmParams.Length; k++) {
                lmParams[k] = _fitParameters[k];
            }

            if (_fitParameters.Length > 0) {
                // lmParams is passed by ref and read back below as the fitted values.
                new LMModel(ref lmParams, ref dat, ref control);
            }

            // Slots beyond the model's count become NaN. The POLYNOMIAL branch of data_evaluator
            // skips them, and the ParamX getters report them.
            for (var k = 0; k < _fitParameters.Length; k++) {
                if (k < lmParams.Length) {
                    _fitParameters[k] = lmParams[k];
                } else {
                    _fitParameters[k] = float.NaN;
                }
            }

            // Slot 3 would otherwise be NaN after the copy above.
            if (_type == ModelType.SIGMOID3) {
                //' need to change -1 to a 1 in this case:  it makes the data_evaluator_LM work for both methods
                _fitParameters[3] = 1;
            }

            _norm = (float)control.fnorm;
        }

        /// <summary>
        /// data_evaluator - ... this function supports FitCurve() by determining
        /// given a type of function, what to evaluate it.  this is the new
        /// function where we are trying to go straight to the conc calculation
        /// in one step.
        /// </summary>
        /// <param name="xVal">double - x-axis value</param>
        /// <param name="param">double - represents the physical/virtual paramater on a given axis</param>
        /// <returns>return a calculation (object) at a given point of</returns>
        private double data_evaluator(double xVal, double[] param)
        {
            // The forward model used by RFU. Unlike data_evaluator_LM, it applies the log-space
            // transform to the input and converts the result out of log.
            var res = 0.0;
            //  The result of the computation
            var x = xVal;
            //  The value at which we want to do the computation
            if (_invertXAxis) {
                x = Math.Pow(_logBase, Math.Log10(maxX * 1.1) - Math.Log10(xVal));
            }
            if (_logSpace) {
                // In log space this replaces any inversion: x becomes log10(xVal·_scale), matching
                // how FitCurve built the fitted x values.
                x = Math.Log10(xVal * _scale);
            }

            if (param.Length < 1) {
                res = x;
                //  The computation is just the variable itself
            } else if (_type == ModelType.SIGMOID3) {
                res = param[2] + (param[1] - param[2]) / (1 + param[0] / x);
            } else if (_type == ModelType.SIGMOID4 || _type == ModelType.SIGMOIDLOGLOG) {
                // A negative ratio would raise a negative base to a fractional power, so the
                // bottom value is returned instead.
                if (x / param[0] < 0) {
                    res = param[2];
                    //  set to current minimum
                } else {
                    // Computes bottom+(top−bottom)/(1+(x/c)^−d)^e. At x=c with e=1 the denominator
                    // is 2, so the result lies halfway between bottom and top.
                    var tmpRes = 1 + Math.Pow(x / param[0], -1 * param[3]);
                    tmpRes = Math.Pow(tmpRes, param[4]);
                    res = param[2] + (param[1] - param[2]) / tmpRes;
                }
            } else if (_type == ModelType.SIGMOIDSAT) {
                // The bottom is the observed minimum signal, not a fitted slot.
                res = minY + (param[1] - minY) / (1 + Math.Pow((x / param[0]), -1 * param[2]));
            } else if (_type == ModelType.SIGMOIDDOUBLESAT) {
                res = minY + (maxY - minY) / (1 + Math.Pow((x / param[0]), -1 * param[1]));
            } else if (_type == ModelType.LOGLOGLINEAR) {
                res = param[0] * Math.Log10(x) + param[1];
                res = Math.Pow(_logBase, res);
                //' developed the data analyzer here because it is easy
            } else if (_type == ModelType.POLYNOMIAL) {
                // NaN slots left by FitCurve are skipped, so only the fitted coefficients
                // contribute.
                for (var i = 0; i < param.Length; i++) {
                    if (!double.IsNaN(param[i])) {
                        res += param[i] * Math.Pow(x, i);
                    }
                }
            } else if (_type == ModelType.LINEAR) {
                // Reads _fitParameters directly; when called from RFU this is the same array as
                // param.
                res = _fitParameters[0] + x * _fitParameters[1];
            } else {
                res = x;
            }
            // In log space the result is a log10 signal, so it is raised back: res 2 gives 100.
            // The NaN check below applies only outside log space.
            if (_logSpace) {
                return Math.Pow(_logBase, res);
            }
            //'last call to convert out of log
            if (double.IsNaN(res)) {
                return 0;
            }
            return res;
        }

        /// <summary>
        /// data_evaluator_LM - evaluator handed to the least squares fitting; it works
        /// in the fitted space and does not convert out of log.
        /// </summary>
        /// <param name="xVal">double - x-axis value</param>
        /// <param name="param">double - represents the physical/virtual paramater on a given axis</param>
        /// <returns>return a calculation (object) at a given point of</returns>
        private double data_evaluator_LM(double xVal, double[] param)
        {
            // Takes the same formulas, applied in the space FitCurve built. It does no log
            // conversion because dat.x and dat.y were transformed before fitting.
            var res = 0.0;
            //  The result of the computation
            var x = xVal;
            //  The value at which we want to do the computation
            if (_invertXAxis) {
                x = Math.Pow(_logBase, Math.Log10(maxX * 1.1) - Math.Log10(xVal));
            }

            if (param.Length < 1) {
                res = x;
                //  The computation is just the variable itself
            } else if (_type == ModelType.SIGMOID3) {
                res = param[2] + ((param[1] - param[2]) / (1 + param[0] / x));
            } else if (_type == ModelType.SIGMOID4 || _type == ModelType.SIGMOIDLOGLOG) {
                var tmpRes = 1 + Math.Pow(x / param[0], -1 * param[3]);
                tmpRes = Math.Pow(tmpRes, param[4]);
                // An infinite denominator means the curve has reached its floor, so the bottom
                // value is used.
                if (double.IsInfinity(tmpRes)) {
                    res = param[2];
                } else {
                    res = param[2] + (param[1] - param[2]) / tmpRes;
                }
            } else if (_type == ModelType.SIGMOIDSAT) {
                res = minY + ((param[1] - minY) / (1 + Math.Pow((x / param[0]), -1 * param[2])));
            } else if (_type == ModelType.SIGMOIDDOUBLESAT) {
                res = minY + (maxY - minY) / (1 + Math.Pow((x / param[0]), -1 * param[1]));
            } else if (_type == ModelType.LOGLOGLINEAR) {
                res = param[0] * Math.Log10(x) + param[1];
                res = Math.Pow(_logBase, res);
                //' developed the data analyzer here because it is easy
            } else if (_type == ModelType.POLYNOMIAL) {
                for (var i = 0; i < param.Length; i++) {
                    res += param[i] * Math.Pow(x, i);
                }
            } else if (_type == ModelType.LINEAR) {
                res = param[0] + x * param[1];
            } else {
                res = x;
            }
            // NaN results are returned as 0 so the fitter gets a finite value.
            if (double.IsNaN(res)) {
                return 0;
            }
            return res;
        }

        /// <summary>
        /// eval_inversion - I'm trying to unify calculation and inversion to keep
        /// the potential to have different note done from the calculation module.  I
        /// did it this way in case one might want to calculate different processing
        /// time for inversion from calculation with the same function.
        /// </summary>
        /// <param name="yVal">double:  y-axis point</param>
        /// <param name="param">double: for three and four parameter models some value such as EC50, EMAX, CLOW, and CHIGH</param>
        private double eval_inversion(double yVal, double[] param)
        {
            // Solves the fitted model for concentration given a signal, undoing the log and scale
            // transforms in reverse order.
            var res = 0.0;
            //  The result of the computation
            var y = yVal;
            //  The value at which we want to do the comp
            if (_logSpace) {
                // In log space the signal is compared against log10 parameters, so it is taken to
                // log10 first.
                y = Math.Log10(yVal);
            }

            if (param.Length < 1) {
                res = y;
            }
            if (_type == ModelType.SIGMOID3) {
                res = y;
                // A zero top-minus-bottom span would divide by zero, so 0 is returned.
                if (param[1] - param[2] == 0) {
                    res = 0;
                    //  if y equals min this will return weird result
                } else {
                    // Solves bottom+(top−bottom)/(1+c/x)=y for x: c·(y−bottom)/(top−y). With c=2,
                    // top 3, bottom 1 and y=2 this gives 2.
                    res = param[0] * (res - param[2]) / (param[1] - res);
                }
            } else if (_type == ModelType.SIGMOID4 || _type == ModelType.SIGMOIDLOGLOG) {
                if (param[1] - param[2] == 0) {
                    res = 0;
                    //  if Y equals min this will return a weird result
                } else {
                    // Computes x=c·(((top−bottom)/(y−bottom))^(1/e)−1)^(−1/d). With c=2, d=1, e=1,
                    // top 3, bottom 1 and y=2: 2^1−1=1, 1^−1=1, so x=2, the midpoint.
                    var tmpRes = (param[1] - param[2]) / (y - param[2]);
                    tmpRes = Math.Pow(tmpRes, 1 / param[4]);
                    res = param[0] * Math.Pow(tmpRes - 1, -1 / param[3]);
                }
            } else if (_type == ModelType.SIGMOIDSAT) {
                if (param[1] - minY == 0) {
                    res = 0;
                    //  if Y equals min this will return a weird result
                } else {
                    // Uses the same inversion with minY as bottom and an exponent e of 1.
                    res = param[0] * Math.Pow(((param[1] - minY) / (y - minY) - 1), (-1 / param[2]));
                }
            } else if (_type == ModelType.SIGMOIDDOUBLESAT) {
                if (maxY - minY == 0) {
                    res = 0;
                } else {
                    res = param[0] * Math.Pow(((maxY - minY) / (y - minY) - 1), (-1 / param[1]));
                }
            } else if (_type == ModelType.LOGLOGLINEAR) {
                //    '-- written for data analyzer 5/22/07
                res = Math.Log10(y);
                // A zero slope gives a log of 0, so the result is 1. Otherwise, with a=2, b=1 and
                // y=1000: (3−1)/2=1, giving 10.
                if (param[0] == 0) {
                    res = 0;
                } else {
                    res = (res - param[1]) / param[0];
                }
                res = Math.Pow(_logBase, res);
            } else if (_type == ModelType.POLYNOMIAL) {
                //' no inversion
                res = y;
            } else if (_type == ModelType.LINEAR) {
                // Solves intercept+x·slope=y. A zero slope returns 0 instead of dividing.
                if (param[1] == 0) {
                    res = 0;
                } else {
                    res = (y - param[0]) / param[1];
                }
            } else {
                //'data_evaluator ==
                res = y;
            }


            if (_invertXAxis) {
                // Maps the mirrored x back: 1.1·maxX/res.
                return Math.Pow(_logBase, Math.Log10(maxX * 1.1) - Math.Log10(res));
            }
            //'-- need to invert the x axis for the list method
            if (_logSpace) {
                // Undoes FitCurve's scaling: a log result of 1 with _scale 1000 gives
                // 10/1000=0.01.
                return Math.Pow(_logBase, res) / _scale;
            }
            //'--  conc logSpace
            return res;
        }

        /// <summary>
        ///
        /// ModelType - indications of the type of a model
        ///
        /// </summary>
        public enum ModelType
        {
            /// <summary>
            /// MANUAL and SIGMOID5 have no formula branch, so both evaluators and eval_inversion
            /// return their input for them.
            /// </summary>
            NONE = 0,
            LOGLOGLINEAR = 1,
            SIGMOID3 = 2,
            SIGMOID4 = 3,
            POLYNOMIAL = 4,
            LINEAR = 5,
            MANUAL = 6,
            SIGMOIDSAT = 7,
            SIGMOIDDOUBLESAT = 8,
            SIGMOIDLOGLOG = 9,
            SIGMOID5 = 10
        }
    }
}
