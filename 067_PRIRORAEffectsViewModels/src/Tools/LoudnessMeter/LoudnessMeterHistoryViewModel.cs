/*
 * Shows the history of one selected meter for a loudness type. A static dictionary holds one
 * LoudnessMeterHistoryBuffersViewModel per type, shared by all instances of that type. LoadInScope
 * loads the children and then creates the MeterIndex control. Each change of that control picks
 * CurrentBuffer out of the shared buffers.
 */
namespace PRIRORA.Effects.ViewModels.Tools.LoudnessMeter
{
  using System.Collections.Generic;

  using AssignerLib;

  using NetworkTypes;

  using UIFramework;
  using UIFramework.Assigner;

  using UtilsLib;

  public class LoudnessMeterHistoryViewModel : ContainerViewModel, ILoadsInAssignerScope
  {
    /// <summary>
    /// Static and shared across instances; there is no locking around it.
    /// </summary>
    private static readonly Dictionary<LoudnessMeterHistoryBuffersViewModel.Type, LoudnessMeterHistoryBuffersViewModel> s_buffersByType = new Dictionary<LoudnessMeterHistoryBuffersViewModel.Type, LoudnessMeterHistoryBuffersViewModel>();

    private readonly LoudnessMeterHistoryBuffersViewModel.Type m_type;

    private readonly LoudnessMeterHistoryBuffersViewModel m_buffers;

    private EventAssignerControl m_meterIndexControl;

    private LoudnessMeterHistoryBuffer m_currentBuffer;

    public LoudnessMeterHistoryViewModel(LoudnessMeterHistoryBuffersViewModel.Type type)
    {
      this.m_type = type;

      // Only the first instance of a type creates the buffers, which also starts the shared timer,
      // and adds them as a child. Later instances reuse them without adding them.
      if (!s_buffersByType.TryGetValue(this.m_type, out m_buffers))
      {
        m_buffers = new LoudnessMeterHistoryBuffersViewModel(m_type);
        s_buffersByType.Add(this.m_type, m_buffers);

        AddChildren(new ViewModel[] { m_buffers });
      }
    }

    public LoudnessMeterHistoryBuffersViewModel Buffers
    {
      get
      {
        return m_buffers;
      }
    }

    public LoudnessMeterHistoryBuffer CurrentBuffer
    {
      get
      {
        return m_currentBuffer;
      }
      set
      {
        if (m_currentBuffer != value)
        {
          m_currentBuffer = value;
          OnPropertyChanged(@"CurrentBuffer");
        }
      }
    }

    /// <summary>
    /// Non-int events are ignored, and out-of-range indices such as -1 or 64 leave CurrentBuffer
    /// unchanged.
    /// </summary>
    private void OnMeterIndexChanged(object sender, ValueEventArgs e)
    {
      var propertyValue = e as IntValueEventArgs;
      if (propertyValue == null)
      {
        return;
      }

      var index = propertyValue.IntValue;
      if (index >= 0 && index < LoudnessMeterHistoryBuffersViewModel.MaxMeters && m_buffers != null)
      {
        this.CurrentBuffer = m_buffers.Buffers[index];
      }
    }

    #region Implementation of ILoadsInAssignerScope

    /// <summary>
    /// Load in the given scope of assigner controls.
    /// </summary>
    /// <param name="assignerScope">Scope of assigner controls to load in.</param>
    public void LoadInScope(AssignerScope assignerScope)
    {
      // Children load inside the extended scope, so their names carry this type's History. prefix.
      using (var subScope = assignerScope.Extend(this.m_type.ToDescription() + @"History."))
      {
        LoadAllScopedChildren(subScope);

        this.m_meterIndexControl = new EventAssignerControl(subScope.NamePrefix + @"MeterIndex", subScope.Regularity, subScope.Regular, subScope.Index);
        this.m_meterIndexControl.DisplayChanged += OnMeterIndexChanged;
      }

    }

    #endregion
  }
}
