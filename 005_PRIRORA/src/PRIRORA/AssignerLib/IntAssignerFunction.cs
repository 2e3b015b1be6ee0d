/*
 * Base for functions whose input is an integer held within a range: Input pins each
 * IntValueEventArgs into min..max and hands a new args object to the subclass's IntInput, and logs
 * any other type as an error. The same bounds are written into IntPrepareEventArgs as TravelMin
 * and TravelMax at collation. SetRange changes the bounds and prepares again.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
  /// <inheritdoc />
  /// <summary>
  /// An Assigner function which maintains and restricts the output to an int.
  /// </summary>
  /// <remarks>
  /// The subclass only needs to implement how this value is to be handled.
  /// </remarks>
  public abstract class IntAssignerFunction : DisableableAssignerFunction
  {

    #region Instance Fields
    static readonly SeverityTraceSource LogTraceSource = new SeverityTraceSource(nameof(IntAssignerFunction));

    /// <summary>
    /// Inclusive bounds; they default to the full int range, so nothing is clamped until the
    /// constructor or SetRange narrows them.
    /// </summary>
    int _intMin;
    int _intMax;
    #endregion Instance Fields

    #region Constructors
    /// <inheritdoc />
    protected abstract void IntInput(IntValueEventArgs e);

    protected IntAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      DisplayAs displayAs = DisplayAs.SimpleInt,
      IntValueEventArgs initVal = null,
      int min = int.MinValue,
      int max = int.MaxValue,
      InputValidity inputValid = InputValidity.InputValid,
      OutputValidity outputValid = OutputValidity.OutputValid) : base(
      name,
      regularity,
      regular,
      index,
      displayAs,
      initVal,
      inputValid,
      outputValid)
    {
      _intMin = min;
      _intMax = max;
    }

    #endregion Constructors

    #region Methods

    public void SetRange(int min, int max)
    {
      _intMin = min;
      _intMax = max;
      // Prepares again so the new bounds can reach the prepare data as TravelMin and TravelMax.
      PrepareAgain();
    }

    protected internal override void Input(ValueEventArgs e)
    {
      if (e is IntValueEventArgs intValueEventArgs)
      {
        // With min 0 and max 10: 15 becomes 10, -3 becomes 0, 7 passes unchanged. The lower bound
        // is tested first, so if min exceeds max a value below min ends up as min.
        int tmp;
        if (intValueEventArgs.IntValue < _intMin)
        {
          tmp = _intMin;
        }
        else if (intValueEventArgs.IntValue > _intMax)
        {
          tmp = _intMax;
        }
        else
        {
          tmp = intValueEventArgs.IntValue;
        }
        // A new args object carries the clamped value; the received one is left as it was.
        IntInput(new IntValueEventArgs(tmp));
      }
      else
      {
        LogTraceSource.TraceEvent(
          System.Diagnostics.TraceEventType.Error,
          0,
          "{0} Input received value of unsupported type {1}.",
          Id,
          e.GetType());
      }
    }

    /// <inheritdoc />
    protected override void CollatePrepareData()
    {
      if (PrepareData == null)
      {
        PrepareData = new IntPrepareEventArgs();
      }

      var intPrepareEventArgs = PrepareData as IntPrepareEventArgs;
      // Any prepare object set earlier must be an IntPrepareEventArgs for the bounds below to be
      // written.
      PriroraAssert.Assert(intPrepareEventArgs != null);
      intPrepareEventArgs.TravelMin = _intMin;
      intPrepareEventArgs.TravelMax = _intMax;

      base.CollatePrepareData();
    }
    #endregion Methods
  }
}
