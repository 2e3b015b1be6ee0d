/*
 * Adapts the generic assigner function to plain text: outgoing strings are wrapped and pushed to
 * displays, and incoming text values are passed to an optional callback. The base is configured
 * for text with valid input and output and no units or LED colour.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class TextAssignerFunction : AssignerFunction
  {
    #region Constructors

    public TextAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, ValueEventArgs initialValue) : base(name, regularity, regular, index, DisplayAs.Text, initialValue, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.None, LedColourType.None, true)
    {
    }

    /// <summary>
    /// The callback may be null, in which case Input discards received text.
    /// </summary>
    public TextAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, ValueEventArgs initialValue, Action<string> newTextAction) : this(name, regularity, regular, index, initialValue)
    {
      m_newTextAction = newTextAction;
    }

    #endregion

    #region Fields

    private readonly Action<string> m_newTextAction;

    #endregion

    #region Methods

    #region Function defined

    public void SendValue(string textValue)
    {
      SendToDisplays(new TextValueEventArgs(textValue));
    }

    #endregion

    #region Function requested

    protected internal override void Input(ValueEventArgs e)
    {
      // Any value that is not text, including null, becomes null here and is ignored.
      TextValueEventArgs newText = e as TextValueEventArgs;
      if (newText != null)
      {
        // The null-conditional call covers instances built with the callback-less constructor.
        m_newTextAction?.Invoke(newText.TxtValue);
      }
    }

    #endregion

    #endregion
  }
}
