/*
 * Mirrors the last value an assigned function sends to its displays, so code that is not a display
 * can read it and be told when it changes. The constructor registers the control with the global
 * assigner. Prepare records the output validity and clears the stored value whenever output is not
 * Valid. Display stores a value only while output is Valid. Both paths call FunctionValueChanged
 * and then ValueChanged after the lock is released, and Value falls back to the default when
 * nothing is stored.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.FunctionViewer
{
  public class FunctionViewerControl : AssignerControl
  {
    #region Events

    public event EventHandler ValueChanged;

    #endregion

    #region Members

    protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SettingControl");

    /// <summary>
    /// Guards m_isOutputValid and m_lastValue, which Prepare and Display both read and write.
    /// </summary>
    protected readonly object m_dataLock = new object();

    private OutputValidity m_isOutputValid;
    protected ValueEventArgs m_lastValue;
    private readonly ValueEventArgs m_defaultValue;

    #endregion

    #region Construction

    public FunctionViewerControl(NetworkFunctionId assignerFunctionId, ValueEventArgs defaultValue = null)
      : base(assignerFunctionId.Name + "Control", assignerFunctionId.Regularity, assignerFunctionId.Regular, assignerFunctionId.Index)
    {
      m_functionId = assignerFunctionId;
      m_defaultValue = defaultValue;

      Assigner.TheAssigner.AssignById(this, assignerFunctionId, assignerFunctionId.Location);
    }

    protected readonly NetworkFunctionId m_functionId;

    #endregion

    #region Methods

    protected void OnValueChanged(EventArgs e)
    {
      ValueChanged?.Invoke(this, e);
    }

    public override void Prepare(PrepareEventArgs e)
    {
      bool raiseValueChanged = false;

      lock (m_dataLock)
      {
        m_isOutputValid = e.OutputValid;

        if (m_isOutputValid != OutputValidity.Valid)
        {
          m_lastValue = null;
          raiseValueChanged = true;
        }
      }

      // Raised outside the lock, so handlers and the FunctionValueChanged override run without
      // m_dataLock held.
      if (raiseValueChanged)
      {
        RaiseValueChanged();
      }
    }

    public override void Display(ValueEventArgs e)
    {
      lock (m_dataLock)
      {
        // Values arriving while output is not Valid are dropped, so Value keeps returning the
        // default until a valid prepare and a new display value arrive.
        if (m_isOutputValid != OutputValidity.Valid)
        {
          return;
        }

        m_lastValue = e;
      }

      RaiseValueChanged();
    }

    private void RaiseValueChanged()
    {
      FunctionValueChanged();
      OnValueChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Override hook that runs before any ValueChanged handler.
    /// </summary>
    protected virtual void FunctionValueChanged()
    {
    }

    /// <summary>
    /// Returns the last display value, or the default one if none.
    /// </summary>
    public ValueEventArgs Value
    {
      get
      {
        return m_lastValue ?? m_defaultValue;
      }
    }

    #endregion
  }
}
