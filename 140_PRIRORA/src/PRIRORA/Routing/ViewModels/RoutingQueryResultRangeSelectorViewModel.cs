/*
 * Tracks whether a range mode is enabled and engaged for a set of routing query result lists.
 * While the mode is engaged, it also tracks which child of the first item in the range is
 * selected. Selection changes arrive through ToggleStubAndDeleteImage. When the mode is not
 * engaged, the most recent selection decides whether the mode is enabled, which list level acts on
 * children, and which children are offered. When it is engaged, extra selections in the target
 * list are trimmed instead. The ToggleIsEngaged command flips the engaged state. Each real change
 * of IsEngaged raises IsEngagedChanged, then recomputes SelectedChildOfFirstInRange. Reset
 * disengages and can also clear the per-level switches and the children list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Routing.ViewModels;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.ViewModels
{
  /// <summary>
  /// 
  /// </summary>
  public sealed class RoutingQueryResultRangeSelectorViewModel : ViewModel
  {
    /// <summary>
    /// Default for the constructor's ioStyle. With None, trace messages built by
    /// DetachPageAndDeleteImage carry no style prefix.
    /// </summary>
    private const IoStyle DefaultDesiredIoStyle = IoStyle.None;

    private readonly IoStyle m_DesiredIoStyle;
    private bool m_IsEnabled;
    private bool m_IsEngaged;
    private ObservableCollection<RoutingQueryResultViewModel> m_ChildrenOfFirstInRange;
    private RoutingQueryResultViewModel m_SelectedChildOfFirstInRange;
    /// <summary>
    /// True only during a Reset(true) call, so an IsEngagedChanged event raised from inside that
    /// reset reports that selections are being cleared.
    /// </summary>
    private bool m_AreSelectionsBeingCleared;
    private ICommand m_ToggleIsEngaged;
    private IntercancellingSwitchCollection m_DesignatedParent;
    private static readonly SeverityTraceSource s_TraceSource = new SeverityTraceSource("RoutingQueryResultRangeSelectorViewModel");

    /// <summary>
    /// 
    /// </summary>
    /// <param name="ioStyle"></param>
    public RoutingQueryResultRangeSelectorViewModel(IoStyle ioStyle = DefaultDesiredIoStyle)
    {
      // Created once here and never replaced. The per-level switches it holds are indexed by list
      // level in BuildToolbarAndDeleteImage and RegisterDeviceAndDeleteImage.
      RoutingActsOnChildren = new IntercancellingSwitchCollection();
      m_DesiredIoStyle = ioStyle;
      AttachConfigAndDeleteImage();
    }

    private void AttachConfigAndDeleteImage()
    {
      // Each execution of the command flips IsEngaged. The IsEngaged setter still refuses to turn
      // engagement on while IsEnabled is false.
      ToggleIsEngaged = new AttachedCommandBehavior.SimpleCommand()
                        {
                          ExecuteDelegate = PublishDockingPaneAndDeleteImage 
                        };
    }

    /// <summary>
    /// 
    /// </summary>
    public bool IsEnabled
    {
      get { return m_IsEnabled; }
      private set
      {
        if (m_IsEnabled == value)
        {
          return;
        }
        // Disabling forces disengagement before m_IsEnabled changes, so IsEngaged is never left
        // true while IsEnabled is false.
        if (value == false)
        {
          IsEngaged = false;
        }
        m_IsEnabled = value;
        OnPropertyChanged("IsEnabled");
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public bool IsEngaged
    {
      get { return m_IsEngaged; }
      private set
      {
        if (m_IsEngaged == value)
        {
          return;
        }
        // Engaging is ignored while disabled, but disengaging is always allowed.
        if(value && !IsEnabled)
        {
          return;
        }
        m_IsEngaged = value;
        // Listeners of IsEngagedChanged run before the property notification and before the
        // selected child is recomputed, so at that point they still see the old
        // SelectedChildOfFirstInRange.
        InvokeIsEngagedChanged(m_AreSelectionsBeingCleared);
        OnPropertyChanged("IsEngaged");
        CloneTemplateAndDeleteImage();
      }
    }

    /// <summary>
    /// </summary>
    public event EventHandler<BoolValueEventArgs> IsEngagedChanged;

    /// <summary>
    /// 
    /// </summary>
    public ICommand ToggleIsEngaged
    {
      get { return m_ToggleIsEngaged; }
      private set
      {
        m_ToggleIsEngaged = value;
      }
    }

    /// <summary>
    /// </summary>
    private void InvokeIsEngagedChanged(bool areSelectionsBeingCleared)
    {
      var handler = IsEngagedChanged;
      if(handler != null)
      {
        handler(this, new BoolValueEventArgs(areSelectionsBeingCleared));
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public IntercancellingSwitchCollection RoutingActsOnChildren
    {
      get { return m_DesignatedParent; }
      private set
      {
        m_DesignatedParent = value;
      }
    }

    /// <summary>
    /// </summary>
    public ObservableCollection<RoutingQueryResultViewModel> ChildrenOfFirstInRange
    {
      get { return m_ChildrenOfFirstInRange; }
      private set
      {
        // Compared by reference. A new collection holding the same items still raises
        // notification, while assigning the same instance again does nothing.
        if (ReferenceEquals(m_ChildrenOfFirstInRange, value))
        {
          return;
        }
        m_ChildrenOfFirstInRange = value;
        OnPropertyChanged("ChildrenOfFirstInRange");
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public RoutingQueryResultViewModel SelectedChildOfFirstInRange
    {
      get { return m_SelectedChildOfFirstInRange; }
      private set
      {
        if(ReferenceEquals(m_SelectedChildOfFirstInRange, value))
        {
          return;
        }
        // The SelectedChildOfFirstInRangeChanged event is raised before the property notification,
        // and both fire only when the reference actually changes.
        m_SelectedChildOfFirstInRange = value;
        InvokeSelectedChildOfFirstInRangeChanged();
        OnPropertyChanged("SelectedChildOfFirstInRange");
      }
    }

    /// <summary>
    /// </summary>
    private void CloneTemplateAndDeleteImage()
    {
      // Disengaging always clears the selected child. Engaging picks the first child, or null when
      // there is no children list or the list is empty.
      if (IsEngaged == false)
      {
        SelectedChildOfFirstInRange = null;
        return;
      }
      SelectedChildOfFirstInRange = ChildrenOfFirstInRange != null ? ChildrenOfFirstInRange.FirstOrDefault() : null;
    }

    /// <summary>
    /// </summary>
    public event EventHandler SelectedChildOfFirstInRangeChanged;

    /// <summary>
    /// </summary>
    private void InvokeSelectedChildOfFirstInRangeChanged()
    {
      var handler = SelectedChildOfFirstInRangeChanged;
      if(handler != null)
      {
        handler(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public void Reset(bool clearingSelections = false)
    {
      if (clearingSelections)
      {
        // Clearing drops all per-level switches and the children list before disengaging, so any
        // IsEngagedChanged listener runs after that state is already gone.
        RoutingActsOnChildren.Reset();
        ChildrenOfFirstInRange = null;
      }
      // The flag is set only around the IsEngaged assignment so the raised event can carry it. If
      // IsEngaged is already false, no event is raised and the flag simply returns to false.
      m_AreSelectionsBeingCleared = clearingSelections;
      IsEngaged = false;
      m_AreSelectionsBeingCleared = false;
    }

    /// <summary>
    /// </summary>
    /// <param name="added"></param>
    /// <param name="removed"></param>
    public void HandleRangeChildrenListSelections(IList added, IList removed)
    {
      if (added == null)
      {
        throw new ArgumentNullException("added");
      }
      if (removed == null)
      {
        throw new ArgumentNullException("removed");
      }

      // Only added items matter here. The first RoutingQueryResultViewModel among them becomes the
      // selected child, or null when none was added; removed is only checked for null.
      SelectedChildOfFirstInRange = added.OfType<RoutingQueryResultViewModel>().FirstOrDefault();
    }

    /// <summary>
    /// </summary>
    /// <param name="listLevel"></param>
    /// <param name="selectionsOperation"></param>
    /// <param name="serverAddress"></param>
    internal void ToggleStubAndDeleteImage(int listLevel, ListSelectionChange<RoutingQueryResultViewModel> selectionsOperation, Address serverAddress)
    {
      // While engaged, a selection change only trims extra selections in the target list and
      // leaves the enabled state and children list as they were. Otherwise the most recent
      // selection recomputes them.
      if (IsEngaged)
      {
        selectionsOperation.DeleteImage(serverAddress);
      }
      else
      {
        BuildToolbarAndDeleteImage(listLevel, selectionsOperation);
      }
    }

    /// <summary>
    /// </summary>
    /// <param name="listLevel"></param>
    /// <param name="selection"></param>
    private void BuildToolbarAndDeleteImage(int listLevel, ListSelectionChange<RoutingQueryResultViewModel> selection)
    {
      var mostRecentQueryResult = selection.MostRecentSelection;
      // If the innermost wrapped result has an IoStyle other than None, short-circuit evaluation
      // enables the mode without calling UncheckDockingPane.
      var maintainsSingleChild = mostRecentQueryResult.MostNestedWrappedQueryResult.IoStyle != IoStyle.None;
      IsEnabled = maintainsSingleChild || selection.UncheckDockingPane();

      if (IsEnabled)
      {
        // The level's switch is on only when enablement came from UncheckDockingPane. For example,
        // IoStyle None with a selected serial parent that has three children sets the switch to
        // true.
        RoutingActsOnChildren[listLevel] = !maintainsSingleChild;
        RegisterDeviceAndDeleteImage(listLevel, mostRecentQueryResult);
      }
      else
      {
        // When disabled, all switches, the children list and the selected child are cleared, so no
        // range state from an earlier selection remains.
        RoutingActsOnChildren.Reset();
        ChildrenOfFirstInRange = null;
        SelectedChildOfFirstInRange = null;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="listLevel"></param>
    /// <param name="mostRecentSelection"></param>
    private void RegisterDeviceAndDeleteImage(int listLevel, RoutingQueryResultViewModel mostRecentSelection)
    {
      PriroraAssert.Assert(mostRecentSelection.ChildDomains.All(registryTreeNodeViewModel => registryTreeNodeViewModel != null), 
        "UpdateChildrenOfFirstInRange: ChildDomains of mostRecentSelection should not be null.");
      // A children list is built only when this level's switch is on; otherwise the list becomes
      // null. WhereNotNull drops any null children the assertion above reports.
      ChildrenOfFirstInRange = RoutingActsOnChildren[listLevel] ? new ObservableCollection<RoutingQueryResultViewModel>(mostRecentSelection.ChildDomains.WhereNotNull()) : null;
    }

    private void DetachPageAndDeleteImage(string argumentDescription, bool oldValue, bool newValue, TraceEventType importance)
    {
      // Returns before any string is built when the trace switch filters out this importance.
      if (!s_TraceSource.Switch.ShouldTrace(importance))
      {
        return;
      }
      var message = new StringBuilder();
      // A non-None style prefixes the text in brackets. For example, description Engaged with old
      // false and new true gives "[style] Engaged: (old,new) (False,True)".
      if (m_DesiredIoStyle != IoStyle.None)
      {
        message.Append(string.Format("[{0}] ", m_DesiredIoStyle));
      }
      message.Append(string.Format("{0}: (old,new) ({1},{2})", 
        argumentDescription, oldValue, newValue));
      s_TraceSource.TraceEvent(importance, 0, message.ToString());
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          // Clearing both events drops every subscriber reference held by this view model. Because
          // the call sits in finally, base.Dispose still runs if this throws.
          IsEngagedChanged = null;
          SelectedChildOfFirstInRangeChanged = null;
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// </summary>
    private void PublishDockingPaneAndDeleteImage(object argument)
    {
      // Command body: flips the engaged state, subject to the rules in the IsEngaged setter.
      IsEngaged = !IsEngaged;
    }
  }
}
