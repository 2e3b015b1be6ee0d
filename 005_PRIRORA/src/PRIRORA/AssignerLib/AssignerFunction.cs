/*
 * Adds the state every control is prepared with: input and output validity, display type, units,
 * base colour, legends, and the set of surfaces currently touching the function. The constructors
 * all chain into one that stores these and registers the function with the assigner unless told
 * not to. Setters change a value and, by default, refresh: the prepare data is recollated, checked
 * and sent to all controls along with the last value. Touch input updates the touched-by set and
 * refreshes before being passed on, while other input is dropped unless input validity is Enabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Base class for all objects that behave as a function that AssignerControls
    /// can subscribe to, or alternatively, be assigned to.
    /// AssignerFunctions encapsulate the behavior of some piece of device behavior.
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Global
    public abstract class AssignerFunction : AssignableFunction
    {
        /// <summary>
        /// Only Enabled lets non-touch input through ConnectAddin; CheckPrepare rejects Unknown.
        /// </summary>
        private InputValidity _inputValid;
        private OutputValidity _outputValid;
        private readonly DisplayAs _displayAs;
        private LedColourType _baseColour;
        private DisplayUnits _displayUnits;
        /// <summary>
        /// The legends copied into prepare data; null when none are set.
        /// </summary>
        private string[] _templatesToLoad;

        protected const InputValidity DefaultInputValidity = InputValidity.Enabled;
        protected const OutputValidity DefaultOutputValidity = OutputValidity.Enabled;

        /// <summary>
        /// Static, so touch-set access is serialised across all functions.
        /// </summary>
        private static readonly object TouchListLockObject = new object();
        /// <summary>
        /// Surface ids currently pressing this function. It is null rather than empty when there
        /// are none, which is what Touched tests.
        /// </summary>
        private HashSet<short> _touchList;

        private static readonly SeverityTraceSource ClassTraceSource =
            new SeverityTraceSource("AssignerFunction");

        protected AssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs,
                                   ValueEventArgs initialValue = null,
                                   InputValidity inputValid = DefaultInputValidity,
                                   OutputValidity outputValid = DefaultOutputValidity, 
                                   DisplayUnits displayUnits = DisplayUnits.Normal,
                                   LedColourType baseColour = LedColourType.None,
                                   bool addFunction = true) :
                    this(new FunctionId(name, regularity, regular, index), displayAs, initialValue, inputValid,
                    outputValid, displayUnits, baseColour, addFunction)
        {
        }

        /// <summary>
        /// A function of regular 0, index 0 that sets no DisplayAs (013's Dante Brooklyn software
        /// version line).
        /// </summary>
        protected AssignerFunction(string name, AssignerRegularity regularity) :
                    this(name, regularity, 0, 0)
        {
        }

        /// <summary>
        /// A function of regular 0, index 0 (013's 020 sound card version line and update button).
        /// </summary>
        protected AssignerFunction(string name, AssignerRegularity regularity, DisplayAs type,
                                   InputValidity inputValidity = DefaultInputValidity,
                                   OutputValidity outputValidity = DefaultOutputValidity) :
                    this(name, regularity, 0, 0, type, null, inputValidity, outputValidity)
        {
        }

        /// <summary>
        /// A function with no initial value whose validities, units and colour are all given (013's
        /// D124 and D120 card version lines and export buttons); addToControlSurfaces adds it.
        /// </summary>
        protected AssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs,
                                   InputValidity inputRange, OutputValidity outputRange, DisplayUnits units,
                                   LedColourType ledColour, bool addToControlSurfaces) :
                    this(name, regularity, regular, index, displayAs, null, inputRange, outputRange, units, ledColour,
                    addToControlSurfaces)
        {
        }

        /// <summary>
        /// A function whose input is a hardware button rather than its controls (192's TileLatchSwitchAssignerFunction,
        /// fed by a tile switch); IsAButtonInput tells it.
        /// </summary>
        protected AssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs,
                                   ValueEventArgs initialValue, InputValidity inputValid, OutputValidity outputValid,
                                   DisplayUnits displayUnits, LedColourType baseColour, bool isAButtonInput,
                                   bool addFunction = true) :
                    this(name, regularity, regular, index, displayAs, initialValue, inputValid, outputValid, displayUnits,
                    baseColour, addFunction)
        {
            // Only this constructor sets it; every other construction path leaves it false.
            IsAButtonInput = isAButtonInput;
        }

        /// <summary>
        /// True for a function fed by a hardware button rather than by its controls.
        /// </summary>
        public bool IsAButtonInput { get; }

        /// <summary>
        /// A function that sets no DisplayAs (one that carries messages rather than a value).
        /// </summary>
        protected AssignerFunction(string name, AssignerRegularity regularity, int regular, int index) :
                    this(name, regularity, regular, index, DisplayAs.DisplayAsUnknown)
        {
        }

        /// <summary>
        /// The function of an id that sets no DisplayAs (the graphics assigner's, 092, path switches).
        /// </summary>
        protected AssignerFunction(FunctionId functionId) :
                    this(functionId, DisplayAs.DisplayAsUnknown)
        {
        }

        protected AssignerFunction(FunctionId functionId, DisplayAs displayAs,
                                   ValueEventArgs initialValue = null,
                                   InputValidity inputValid = DefaultInputValidity,
                                   OutputValidity outputValid = DefaultOutputValidity, 
                                   DisplayUnits displayUnits = DisplayUnits.Normal,
                                   LedColourType baseColour = LedColourType.None,
                                   bool addFunction = true)
                    : base(functionId, initialValue)
        {
            _displayAs = displayAs;
            _inputValid = inputValid;
            _outputValid = outputValid;
            _displayUnits = displayUnits;
            _baseColour = baseColour;

            // With addFunction false, the function is not registered with the assigner.
            if (addFunction)
            {
                ((IAssignerInternals)Assigner.TheAssigner).RegisterFunction(this);
            }
        }

        /// <summary>
        /// As above; with sentToDisplaysOnAssignment false a newly assigned control is not sent the
        /// last displayed value at once.
        /// </summary>
        protected AssignerFunction(FunctionId functionId, DisplayAs displayAs, ValueEventArgs initialValue, InputValidity inputValid,
                                   OutputValidity outputValid, DisplayUnits displayUnits, LedColourType baseColour,
                                   bool sentToDisplaysOnAssignment, bool addFunction = true)
                    : this(functionId, displayAs, initialValue, inputValid, outputValid, displayUnits, baseColour, addFunction)
        {
            // Overrides the default of true that the base class sets.
            SentToDisplaysOnAssignment = sentToDisplaysOnAssignment;
        }

        protected InputValidity InputValid
        {
            get { return _inputValid; }
        }

        protected OutputValidity OutputValid
        {
            get { return _outputValid; }
        }

        protected LedColourType BaseColour
        {
            get { return _baseColour; }
        }

        public override void Show(string preamble)
        {
            base.Show(preamble);

            Console.WriteLine(@"{0}Input valid: {1}", preamble, _inputValid);
            Console.WriteLine(@"{0}Output valid: {1}", preamble, _outputValid);
            Console.WriteLine(@"{0}Display as: {1}", preamble, _displayAs);
            Console.WriteLine(@"{0}Base colour: {1}", preamble, _baseColour);
            Console.WriteLine(@"{0}Display units: {1}", preamble, _displayUnits);

            if (_templatesToLoad != null)
            {
                Console.WriteLine(@"{0}Legends: [{1}]", preamble,
                                  _templatesToLoad.AsString(false, true, " "));
            }
            else
            {
                Console.WriteLine($"{preamble}No legends.");
            }

            if (_touchList != null)
            {
                Console.WriteLine(@"{0}Touched by: [{1}]", preamble, PrepareEventArgs.TouchedByDiagString(_touchList));
            }
            else
            {
                Console.WriteLine(@"{0}Not touched.", preamble);
            }
        }

        protected virtual void OnInputValidityChanged(InputValidity newInputValidity)
        {
        }

        /// <summary>
        /// Copies into a new array one longer, so for example ["A"] plus "B" gives a new ["A", "B"]
        /// and the old array object is left unchanged. It does not refresh controls; PrepareAgain
        /// or ReplaceLegends sends the change.
        /// </summary>
        public void AddLegend(string legend)
        {
            if (_templatesToLoad == null)
            {
                _templatesToLoad = new[] { legend };
            }
            else
            {
                List<string> legendList = new List<string>(_templatesToLoad) { legend };
                _templatesToLoad = legendList.ToArray();
            }
        }

        /// <summary>
        /// Adds an array of legends.
        /// </summary>
        public void AddLegends(string[] legends)
        {
            // When no legends exist, the caller's array itself is kept, so later edits to it show
            // up at the next collation. Otherwise a new concatenated array is made. No refresh
            // happens here.
            if (_templatesToLoad == null)
            {
                _templatesToLoad = legends;
            }
            else
            {
                _templatesToLoad = _templatesToLoad.Concat(legends).ToArray();
            }
        }

        /// <summary>
        /// Replaces rather than appends; a null array clears the legends.
        /// </summary>
        public void ReplaceLegends(string[] newLegends, bool prepareAgain = true)
        {
            _templatesToLoad = newLegends;
            if (prepareAgain)
            {
                PrepareAgain();
            }
        }

        /// <summary>
        /// Sets the input validity of this function.
        /// </summary>
        /// <returns>Returns true if the validity changed, false otherwise.</returns>
        public virtual bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
        {
            // OnInputValidityChanged runs after the refresh, and only on a real change. Passing
            // prepareAgain false lets a caller batch several setters and refresh once with
            // PrepareAgain.
            var result = false;

            if (validity != _inputValid)
            {
                _inputValid = validity;
                if (prepareAgain)
                {
                    PrepareAgain();
                }
                result = true;
                OnInputValidityChanged(_inputValid);
            }
            return result;
        }

        /// <summary>
        /// Sets the output validity of this function.
        /// </summary>
        /// <returns>Returns true if the validity changed, false otherwise.</returns>
        public virtual bool SetOutputValidity(OutputValidity validity, bool prepareAgain = true)
        {
            // Works like SetInputValidity but has no change hook.
            bool result = false;
            if (validity != _outputValid)
            {
                _outputValid = validity;
                if (prepareAgain)
                {
                    PrepareAgain();
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Changes and refreshes only when the value differs, as the validity setters do, but
        /// reports nothing back.
        /// </summary>
        public void SetDisplayUnits(DisplayUnits displayUnits, bool prepareAgain = true)
        {
            if (displayUnits != _displayUnits)
            {
                _displayUnits = displayUnits;
                if (prepareAgain)
                {
                    PrepareAgain();
                }
            }
        }

        public void SetBaseColour(LedColourType baseColour, bool prepareAgain = true)
        {
            if (baseColour != _baseColour)
            {
                _baseColour = baseColour;
                if (prepareAgain)
                {
                    PrepareAgain();
                }
            }
        }

        /// <summary>
        /// Creates the prepare data on the first call and overwrites every field from the current
        /// state, so a derived override must call this base for CheckPrepare to find the validities
        /// set. The touched-by set is copied under the lock, so later touches cannot alter data
        /// already handed out. The legends array is shared by reference.
        /// </summary>
        protected override void CollatePrepareData()
        {
            if (PrepareData == null)
            {
                PrepareData = new PrepareEventArgs();
            }

            PrepareData.InputValid = _inputValid;
            PrepareData.OutputValid = _outputValid;
            PrepareData.DisplayAs = _displayAs;
            PrepareData.DisplayUnits = _displayUnits;
            PrepareData.Legends = _templatesToLoad;
            PrepareData.BaseColour = _baseColour;

            lock (TouchListLockObject)
            {
                PrepareData.TouchedBy = _touchList != null ? new HashSet<short>(_touchList) : null;
            }
        }

        /// <summary>
        /// Throws when either validity is Unknown, whether the Unknown came from a derived
        /// collation or from a constructor or setter argument.
        /// </summary>
        protected override void CheckPrepare()
        {
            if (PrepareData.InputValid == InputValidity.Unknown
                || PrepareData.OutputValid == OutputValidity.Unknown)
            {
                throw new InvalidOperationException("Prepare data has not been correctly collated! Has a derived class's CollatePrepareData not called the base class CollatePrepareData?");
            }
        }

        /// <summary>
        /// Does nothing until prepare data exists, which happens on the first OpenReference.
        /// Changes made before then are still picked up, because collation reads the current
        /// fields.
        /// </summary>
        private void RefreshPrepareData(PrepareDisplayAction displayAction)
        {
            if (PrepareData != null)
            {
                CollatePrepareData();
                CheckPrepare();
                PrepareAllControls(displayAction);
            }
        }

        /// <summary>
        /// Recollates, then sends every control a new template followed by the last displayed
        /// value.
        /// </summary>
        public void PrepareAgain()
        {
            RefreshPrepareData(PrepareDisplayAction.CallDisplay);
        }

        /// <summary>
        /// Works like PrepareAgain but does not re-send the last value.
        /// </summary>
        public void PrepareAgainNoDisplay()
        {
            RefreshPrepareData(PrepareDisplayAction.DontCallDisplay);
        }

        /// <summary>
        /// Returns true only when the set changed: a Press adds the surface id, a Release removes
        /// it, and the set goes back to null once empty. For example, presses from surfaces 3 and 5
        /// give {3, 5}; a second press from 3 returns false; releasing 3 and then 5 leaves null.
        /// Other touch values and non-touch values are logged and return false.
        /// </summary>
        private bool UpdateTouchList(ValueEventArgs value)
        {
            bool result = false;

            if (value is TouchValueEventArgs touchEntry)
            {
                if (touchEntry.TouchValue == TouchEventType.Press)
                {
                    lock (TouchListLockObject)
                    {
                        if (_touchList == null)
                        {
                            _touchList = new HashSet<short>();
                        }
                        result = _touchList.Add(touchEntry.SurfaceId);
                    }
                }
                else if (touchEntry.TouchValue == TouchEventType.Release)
                {
                    lock (TouchListLockObject)
                    {
                        if (_touchList != null)
                        {
                            result = _touchList.Remove(touchEntry.SurfaceId);
                            if (_touchList.Count == 0)
                            {
                                _touchList = null;
                            }
                        }
                    }
                }
                else
                {
                    ClassTraceSource.TraceEvent(TraceEventType.Error, 0, @"AssignerFunction: Unknown touch value {0}", touchEntry.TouchValue);
                }
            }
            else
            {
                ClassTraceSource.TraceEvent(TraceEventType.Error, 0, @"AssignerFunction: Failed to process touch.");
            }

            return result;
        }

        /// <summary>
        /// True while at least one surface is pressing, since the set is nulled when its last id is
        /// removed.
        /// </summary>
        public bool Touched
        {
            get
            {
                return _touchList != null;
            }
        }

        public bool TouchedBy(SurfaceId surfaceId)
        {
            lock (TouchListLockObject)
            {
                // The surface id is cast to short to match the stored ids.
                return _touchList != null && _touchList.Contains((short) surfaceId);
            }
        }

        // ReSharper disable once UnusedMember.Global
        public HashSet<short> TouchedBy()
        {
            // Returns a copy, or null when untouched, so callers cannot change the live set.
            lock (TouchListLockObject)
            {
                return _touchList == null ? null : new HashSet<short>(_touchList);
            }
        }

        /// <summary>
        /// Acts only on the given prepare data; the function's own touch set is left as it is.
        /// </summary>
        public static void ResetTouch(PrepareEventArgs prepareData)
        {
            prepareData.TouchedBy = null;
        }

        /// <summary>
        /// Non-touch input is dropped unless input validity is Enabled, while touches always pass,
        /// so the touched-by state stays current. A touch that changed the set refreshes the
        /// controls before the value goes to the base, which records the sender and calls or queues
        /// Input. The 20 ms warning times this whole call; with the queue active it covers only the
        /// refresh and the enqueue, not Input itself.
        /// </summary>
        internal override void ConnectAddin(AssignableControl control, ValueEventArgs value)
        {
            bool isTouch = value is TouchValueEventArgs;

            // Touch events and/or inputvalid are enabled, pass the input:
            if ((_inputValid == InputValidity.Enabled) || isTouch)
            {
                long start = Stopwatch.GetTimestamp();

                if (isTouch)
                {
                    if (UpdateTouchList(value))
                    {
                        RefreshPrepareData(PrepareDisplayAction.CallDisplay);
                    }
                }

                base.ConnectAddin(control, value);

                float elapsed = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - start);
                if (elapsed > 20)
                {
                    ClassTraceSource.TraceEvent(TraceEventType.Warning, 0, "{0} took {1} to execute Input. TOO LONG!",
                                                this, elapsed);
                }
            }
        }
    }
}
