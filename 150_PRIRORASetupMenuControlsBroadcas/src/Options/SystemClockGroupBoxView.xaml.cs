/*
 * Lets the user choose a clock sync source, plus an OCP input number or a video format, and keeps
 * that pending choice in three dependency properties. The choice goes to the ClockSetupViewModel
 * only when Apply is pressed. The view model is subscribed on load or on a data-context change,
 * and unsubscribed on unload or before a change; m_clockSetupViewModel marks the instance that is
 * currently subscribed. View-model events copy its values into the pending properties, while
 * clicks on buttons and pop-up menus overwrite them. Most changes end in
 * UpdateApplyButtonEnabledState, which compares the pending choice with the achieved values.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

#endregion

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
  /// <summary>
  /// Interaction logic for SystemClockGroupBoxView.xaml
  /// </summary>
  public partial class SystemClockGroupBoxView : GroupBox
  {
    #region Constructors

    public SystemClockGroupBoxView()
    {
      InitializeComponent();

      // Previous, Generator and Interface_SlO show their labels as button content, while Video and
      // Ocp show theirs through separate text elements.
      Previous_Button.Content = SyncSourceHelpers.ToDisplayString(SyncSource.Previous);
      Generator_Button.Content = SyncSourceHelpers.ToDisplayString(SyncSource.Generator);
      Interface_SlO_Button.Content = SyncSourceHelpers.ToDisplayString(SyncSource.InterfaceSlO);
      Video_Text.Text = SyncSourceHelpers.ToDisplayString(SyncSource.Video);
      Ocp_Text.Text = SyncSourceHelpers.ToDisplayString(SyncSource.Ocp);
      // Maps each source to its button so UpdateSyncSourceButtons can uncheck all of them and
      // check the one for RequestedSyncSource.
      m_syncButtonMap = new Dictionary<SyncSource, PriroraButton>
      {
        [SyncSource.Previous] = Previous_Button,
        [SyncSource.Generator] = Generator_Button,
        [SyncSource.InterfaceSlO] = Interface_SlO_Button,
        [SyncSource.Video] = Video_Button,
        [SyncSource.Ocp] = Ocp_Button
      };

      // The two pop-up menus are created once and reused. StaysOpen = false closes them on an
      // outside click, and the Closed handlers then detach them from their buttons.
      m_ocpContextMenu = new TouchContextMenu
      {
        StaysOpen = false
      };
      m_ocpContextMenu.Closed += OcpContextMenuClosed;

      m_videoContextMenu = new TouchContextMenu
      {
        StaysOpen = false
      };
      m_videoContextMenu.Closed += VideoContextMenuClosed;

      // Attaching or detaching the view model is driven by these three events, which all route to
      // DataContextBecameValid and DataContextBecameInvalid.
      DataContextChanged += OnDataContextChanged;
      Loaded += OnLoaded;
      Unloaded += OnUnloaded;
    }

    #endregion Constructors

    #region Static Fields and Constants

    private static readonly SeverityTraceSource s_trace = new GuiSeverityTraceSource(nameof(SystemClockGroupBoxView), SourceLevels.Error);

    #endregion Static Fields and Constants

    #region Fields

    /// <summary>
    /// The view model whose events are currently subscribed. It is null while nothing is
    /// subscribed, and that null is the guard against subscribing twice.
    /// </summary>
    private ClockSetupViewModel? m_clockSetupViewModel;
    private readonly TouchContextMenu m_ocpContextMenu;
    private readonly TouchContextMenu m_videoContextMenu;
    private readonly Dictionary<SyncSource, PriroraButton> m_syncButtonMap;

    #endregion Fields

    #region Dependency Properties

    /// <summary>
    /// Changing the requested source re-checks the source buttons, which also refreshes the Apply
    /// state.
    /// </summary>
    public static readonly DependencyProperty RequestedSyncSourceProperty = DependencyProperty.Register(nameof(RequestedSyncSource), typeof(SyncSource), typeof(SystemClockGroupBoxView), new PropertyMetadata(SyncSource.Previous, (d, _) => ((SystemClockGroupBoxView) d).UpdateSyncSourceButtons()));

    public SyncSource RequestedSyncSource
    {
      get => (SyncSource) GetValue(RequestedSyncSourceProperty);
      set => SetValue(RequestedSyncSourceProperty, value);
    }

    /// <summary>
    /// The OCP input and video format properties only refresh the Apply state when they change.
    /// </summary>
    public static readonly DependencyProperty RequestedSyncOcpInputProperty = DependencyProperty.Register(nameof(RequestedSyncOcpInput), typeof(int), typeof(SystemClockGroupBoxView), new PropertyMetadata(1, (d, _) => ((SystemClockGroupBoxView) d).UpdateApplyButtonEnabledState()));

    public int RequestedSyncOcpInput
    {
      get => (int) GetValue(RequestedSyncOcpInputProperty);
      set => SetValue(RequestedSyncOcpInputProperty, value);
    }

    public static readonly DependencyProperty RequestedSyncVideoInputProperty = DependencyProperty.Register(nameof(RequestedSyncVideoInput), typeof(VideoFormat), typeof(SystemClockGroupBoxView), new PropertyMetadata(VideoFormat.Sd525i59_94, (d, _) => ((SystemClockGroupBoxView) d).UpdateApplyButtonEnabledState()));

    public VideoFormat RequestedSyncVideoInput
    {
      get => (VideoFormat) GetValue(RequestedSyncVideoInputProperty);
      set => SetValue(RequestedSyncVideoInputProperty, value);
    }

    #endregion Dependency Properties

    #region Properties

    /// <summary>
    /// Null whenever DataContext is not a ClockSetupViewModel.
    /// </summary>
    private ClockSetupViewModel? ClockSetupViewModel => DataContext as ClockSetupViewModel;

    #endregion Properties

    #region Methods

    private void DataContextBecameValid()
    {
      // Both Loaded and DataContextChanged call this method, so the m_clockSetupViewModel == null
      // test stops the same handlers from being added a second time.
      if (ClockSetupViewModel is { } clockSetupViewModel && m_clockSetupViewModel == null)
      {
        clockSetupViewModel.SyncOcpInput.MinChanged += OnSyncOcpInputMinMaxChanged;
        clockSetupViewModel.SyncOcpInput.MaxChanged += OnSyncOcpInputMinMaxChanged;
        clockSetupViewModel.SyncOcpInput.RealAsIntValueChanged += RefreshApplyButtonEnabledState;
        clockSetupViewModel.SyncOcpInput.RealAsIntValueChanged += UpdateRequestedSyncOcpInput;
        // Seeds the pending OCP input right away instead of waiting for the first change event.
        UpdateRequestedSyncOcpInput(null, EventArgs.Empty);

        clockSetupViewModel.SyncVideoFormat.ValueChanged += UpdateRequestedSyncVideoInput;
        // The video format is seeded, and its menu built, only once the view model reports valid
        // entries. If it is skipped here, OpenVideoContextMenu builds the menu later when it finds
        // it empty.
        if (clockSetupViewModel.SyncVideoFormat.ValidEnumEntries != null)
        {
          UpdateRequestedSyncVideoInput(null, EventArgs.Empty);
        }

        clockSetupViewModel.SyncSource.ValueChanged += OnSyncSourceValueChanged;

        clockSetupViewModel.AchievedSyncSource.ValueChanged += RefreshApplyButtonEnabledState;
        clockSetupViewModel.AchievedSyncOcpInput.IntValueChanged += RefreshApplyButtonEnabledState;
        clockSetupViewModel.AchievedSyncVideoFormat.ValueChanged += RefreshApplyButtonEnabledState;

        RequestedSyncSource = clockSetupViewModel.SyncSource.Value;
        // WPF runs a property callback only when the value actually changes, so this explicit call
        // covers a view model source equal to the current value, such as the default Previous.
        UpdateSyncSourceButtons();

        m_clockSetupViewModel = clockSetupViewModel;
        UpdateOcpContextMenu();

        if (clockSetupViewModel.SyncVideoFormat.ValidEnumEntries != null)
        {
          UpdateVideoContextMenu();
        }
      }
    }

    private void DataContextBecameInvalid()
    {
      // Handlers are removed from the stored instance rather than DataContext, because during
      // DataContextChanged the DataContext already refers to the new object.
      if (m_clockSetupViewModel != null)
      {
        m_clockSetupViewModel.SyncOcpInput.MinChanged -= OnSyncOcpInputMinMaxChanged;
        m_clockSetupViewModel.SyncOcpInput.MaxChanged -= OnSyncOcpInputMinMaxChanged;
        m_clockSetupViewModel.SyncOcpInput.RealAsIntValueChanged -= RefreshApplyButtonEnabledState;
        m_clockSetupViewModel.SyncOcpInput.RealAsIntValueChanged -= UpdateRequestedSyncOcpInput;
        m_clockSetupViewModel.SyncVideoFormat.ValueChanged -= UpdateRequestedSyncVideoInput;
        m_clockSetupViewModel.SyncSource.ValueChanged -= OnSyncSourceValueChanged;
        m_clockSetupViewModel.AchievedSyncSource.ValueChanged -= RefreshApplyButtonEnabledState;
        m_clockSetupViewModel.AchievedSyncOcpInput.IntValueChanged -= RefreshApplyButtonEnabledState;
        m_clockSetupViewModel.AchievedSyncVideoFormat.ValueChanged -= RefreshApplyButtonEnabledState;
        m_clockSetupViewModel = null;
      }
    }

    #endregion Methods

    #region Event Handlers

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      // Detaching first means that swapping one view model for another leaves no handlers on the
      // old one before the new one is attached.
      DataContextBecameInvalid();
      DataContextBecameValid();
    }

    private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
      DataContextBecameValid();
    }

    private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
    {
      DataContextBecameInvalid();
    }

    private void OnSyncOcpInputMinMaxChanged(object sender, EventArgs e)
    {
      UpdateOcpContextMenu();
    }

    private void OnSyncSourceValueChanged(object sender, EventArgs? e)
    {
      // The view's request follows the view model's value. The explicit Apply refresh covers the
      // case where the value is unchanged and no property callback fires.
      if (ClockSetupViewModel is { } clockSetupViewModel)
      {
        RequestedSyncSource = clockSetupViewModel.SyncSource.Value;
        UpdateApplyButtonEnabledState();
      }
    }

    private void RefreshApplyButtonEnabledState(object sender, EventArgs e)
    {
      UpdateApplyButtonEnabledState();
    }

    private static void OpenContextMenu(ContextMenu contextMenu, FrameworkElement? parent, int currentOcpInput)
    {
      // Refreshes the check marks before showing the menu, so only the entry matching the current
      // value is ticked.
      foreach (var item in contextMenu.Items)
      {
        SelectChildMenuItem((MenuItem) item, currentOcpInput);
      }

      // An already open menu is closed first, so setting IsOpen below really reopens it next to
      // the parent.
      if (contextMenu.IsOpen)
      {
        contextMenu.IsOpen = false;
      }

      // these 3 statements must occur in this order
      parent!.ContextMenu = contextMenu;
      contextMenu.PlacementTarget = parent;
      contextMenu.Placement = PlacementMode.Right;
      parent.ContextMenu.IsOpen = true;
    }

    /// <summary>
    /// Unchecks item, then checks it if its Tag equals the value and returns the result. An item
    /// without a Tag recurses into its own ContextMenu and is checked if any child matches, but it
    /// still returns false. For example, a current format found in the SD list ticks that format
    /// and "SD", while "HD" stays unticked.
    /// </summary>
    private static bool SelectChildMenuItem(MenuItem? item, int currentOcpInput)
    {
      if (item != null)
      {
        item.IsChecked = false;
        if (item.Tag != null)
        {
          // Video items store a VideoFormat in Tag, and unboxing it as int compares its underlying
          // number with the value OpenVideoContextMenu passes in.
          return item.IsChecked = (int) item.Tag == currentOcpInput;
        }

        if (item.ContextMenu != null)
        {
          foreach (var subItem in item.ContextMenu.Items)
          {
            if (SelectChildMenuItem((MenuItem) subItem, currentOcpInput))
            {
              item.IsChecked = true;
            }
          }
        }
      }

      return false;
    }

    private void UpdateRequestedSyncOcpInput(object sender, EventArgs e)
    {
      if (ClockSetupViewModel is { } clockSetupViewModel &&
          clockSetupViewModel.SyncOcpInput is { } syncOcpInput)
      {
        RequestedSyncOcpInput = syncOcpInput.RealAsIntValue;
      }
    }

    private void UpdateRequestedSyncVideoInput(object sender, EventArgs e)
    {
      if (ClockSetupViewModel is { } clockSetupViewModel &&
          clockSetupViewModel.SyncVideoFormat is { } syncVideoFormat)
      {
        RequestedSyncVideoInput = syncVideoFormat.Value;
      }
    }

    private void UpdateOcpContextMenu()
    {
      // Rebuilds the menu from scratch, with one entry per integer from Min to Max inclusive. For
      // example, Min 1 and Max 4 give entries "1" to "4" with Tags 1 to 4, and Min greater than
      // Max gives an empty menu.
      m_ocpContextMenu?.Items.Clear();
      if (ClockSetupViewModel is not { } clockSetupViewModel)
      {
        return;
      }

      var syncOcpInput = clockSetupViewModel.SyncOcpInput;
      for (var i = syncOcpInput.Min; i <= syncOcpInput.Max; i++)
      {
        var item = new MenuItem
        {
          Header = i.ToString(CultureInfo.InvariantCulture),
          Tag = i
        };

        m_ocpContextMenu?.Items.Add(item);
        item.Click += OcpContextMenuItem_OnClick;
        item.TouchUp += OcpContextMenuItem_OnTouchUp;
      }
    }

    private void OcpContextMenuClosed(object sender, RoutedEventArgs e)
    {
      // must only set button to null on close (not in OcpButton_Click), otherwise button will flicker on/off/on on opening
      Ocp_Button.ContextMenu = null;
    }

    private void OcpContextMenuItem_OnTouchUp(object sender, TouchEventArgs e)
    {
      // A touch acts only when ProcessUtil.ShouldHandleTouchEvents is true; otherwise the item is
      // left to its Click handler.
      if (!ProcessUtil.ShouldHandleTouchEvents)
      {
        return;
      }

      UpdateRequestedSyncSource(sender as MenuItem);
    }

    private void OcpContextMenuItem_OnClick(object sender, RoutedEventArgs e)
    {
      UpdateRequestedSyncSource(sender as MenuItem);
    }

    private void UpdateRequestedSyncSource(MenuItem? item)
    {
      // Picking an OCP input both records the number and switches the pending source to Ocp, and
      // that switch re-checks the buttons through the property callback.
      RequestedSyncOcpInput = (int) item!.Tag;
      RequestedSyncSource = SyncSource.Ocp;
      m_ocpContextMenu!.IsOpen = false;
      UpdateApplyButtonEnabledState();
    }

    private void OpenOcpContextMenu()
    {
      OpenContextMenu(m_ocpContextMenu!, Ocp_Button, RequestedSyncOcpInput);
    }

    private void UpdateVideoContextMenu()
    {
      // The video menu has two headings. "SD" holds SdFormats, and "HD" holds Hd1080Formats
      // followed by Hd720Formats in one submenu.
      m_videoContextMenu!.Items.Clear();
      if (ClockSetupViewModel is not { } clockSetupViewModel)
      {
        return;
      }

      // create SD types
      var sdVideo = new MenuItem
      {
        Header = "SD",
        StaysOpenOnClick = true
      };
      SetUpTopLevelItemMenus(sdVideo);

      AddSubItemsAndHandlers(sdVideo, clockSetupViewModel.SdFormats);
      m_videoContextMenu.Items.Add(sdVideo);

      // create HD types
      var hdVideo = new MenuItem
      {
        Header = "HD",
        StaysOpenOnClick = true
      };
      SetUpTopLevelItemMenus(hdVideo);

      AddSubItemsAndHandlers(hdVideo, clockSetupViewModel.Hd1080Formats);
      AddSubItemsAndHandlers(hdVideo, clockSetupViewModel.Hd720Formats);

      m_videoContextMenu.Items.Add(hdVideo);
    }

    private void SetUpTopLevelItemMenus(MenuItem type)
    {
      // FindResource throws if the "MenuItemWithArrow" style cannot be found from this view.
      type.Style = (Style) FindResource("MenuItemWithArrow");

      var innerContextMenu = new TouchContextMenu
      {
        PlacementTarget = type,
        Placement = PlacementMode.Right
      };

      // have to form context menu's here
      type.ContextMenu = innerContextMenu;

      // The submenu stays open until TopLevelLogic toggles it again or a format is picked.
      innerContextMenu.StaysOpen = true;
      type.Click += TopLevelItem_OnClick;
      type.TouchUp += TopLevelItem_OnTouchUp;
    }

    private static void TopLevelItem_OnClick(object sender, EventArgs e)
    {
      if (sender is MenuItem menuItem)
      {
        TopLevelLogic(menuItem);
      }
    }

    private static void TopLevelItem_OnTouchUp(object sender, EventArgs e)
    {
      if (sender is not MenuItem menuItem)
      {
        return;
      }

      if (ProcessUtil.ShouldHandleTouchEvents)
      {
        TopLevelLogic(menuItem);
      }
    }

    private static void TopLevelLogic(MenuItem item)
    {
      if (item.ContextMenu != null)
      {
        // Clicking or touching a heading flips its submenu between open and closed.
        item.ContextMenu.IsOpen = !item.ContextMenu.IsOpen;
      }
    }

    private void AddSubItemsAndHandlers(MenuItem type, ObservableCollection<VideoFormat> videoFormats)
    {
      // A null heading or list adds nothing.
      if (type == null || videoFormats == null)
      {
        return;
      }

      // Any exception while reading the list is logged at Error level and ends the loop, and
      // entries already added stay in the menu.
      try
      {
        for (var i = 0; i < videoFormats.Count(); i++)
        {
          // Each entry shows the format's description and keeps the VideoFormat in Tag, which
          // RequestedVideoType reads back.
          var menuItem = new MenuItem
          {
            Header = videoFormats[i].ToDescription(),
            Tag = videoFormats[i]
          };

          type.ContextMenu?.Items.Add(menuItem);
          menuItem.Click += VideoContextMenuItem_OnClick;
          menuItem.TouchUp += VideoContextMenuItem_OnTouchUp;
        }
      }
      catch (Exception ex)
      {
        s_trace.TraceEvent(TraceEventType.Error, 0, "AddSubItemsAndHandlers: No VideoFormats to add. VM was not fully intialised.");
      }
    }

    private void VideoContextMenuItem_OnTouchUp(object sender, TouchEventArgs e)
    {
      if (!ProcessUtil.ShouldHandleTouchEvents)
      {
        return;
      }

      RequestedVideoType(sender as MenuItem);
    }

    private void VideoContextMenuItem_OnClick(object sender, RoutedEventArgs e)
    {
      RequestedVideoType(sender as MenuItem);
    }

    private void RequestedVideoType(MenuItem? item)
    {
      // Picking a format records it and switches the pending source to Video, then closes the
      // outer menu.
      RequestedSyncVideoInput = (VideoFormat) item!.Tag;
      RequestedSyncSource = SyncSource.Video;
      m_videoContextMenu!.IsOpen = false;
      UpdateApplyButtonEnabledState();
    }

    private void VideoContextMenuClosed(object sender, RoutedEventArgs e)
    {
      // must only set button to null on close (not in OcpButton_Click), otherwise button will flicker on/off/on on opening
      Video_Button.ContextMenu = null;
    }

    private void OpenVideoContextMenu()
    {
      // Builds the menu on first open if it was not built when the view model was attached.
      if (m_videoContextMenu!.Items.Count == 0)
      {
        UpdateVideoContextMenu();
      }

      OpenContextMenu(m_videoContextMenu, Video_Button, (int) RequestedSyncVideoInput);
    }

    private void ClockButton_Click(object sender, RoutedEventArgs e)
    {
      // Only controls whose Tag holds a SyncSource are handled, and every other sender is ignored.
      if (sender is not Control control ||
          !(control.Tag is SyncSource))
      {
        return;
      }

      var selectedSyncSource = (SyncSource) control.Tag;
      switch (selectedSyncSource)
      {
        case SyncSource.Ocp:
          // When the Ocp button is already checked, the click opens its input picker and returns
          // without changing the source. Otherwise the click just selects Ocp, so a second click
          // opens the picker.
          if (Ocp_Button.Checked)
          {
            OpenOcpContextMenu();
            return;
          }

          break;
        case SyncSource.Video:
          // The Video button follows the same rule: the first click selects Video, and a click
          // while it is checked opens the format picker.
          if (Video_Button.Checked)
          {
            OpenVideoContextMenu();
            return;
          }

          break;
      }

      RequestedSyncSource = selectedSyncSource;
    }

    private void ApplyButton_Click(object sender, RoutedEventArgs e)
    {
      ApplyButtonLogic();
    }

    private void ApplyButtonLogic()
    {
      if (ClockSetupViewModel is not { } clockSetupViewModel)
      {
        return;
      }

      // All three pending values are sent, whatever the selected source is.
      clockSetupViewModel.SyncSource.RequestSetValue(RequestedSyncSource);
      clockSetupViewModel.SyncOcpInput.RequestSetValue(RequestedSyncOcpInput);
      clockSetupViewModel.SyncVideoFormat.RequestSetValue(RequestedSyncVideoInput);
    }

    private void UpdateApplyButtonEnabledState()
    {
      var clockSetupViewModel = ClockSetupViewModel;

      // Enabled when there is no view model, when the view model's own requested source differs
      // from the achieved one, when the pending source differs from it, or when the pending Ocp
      // input or Video format differs from the achieved one. For example, if Ocp input 2 is
      // achieved and the user picks 3, Apply is enabled; picking 2 again disables it, provided the
      // sources all match.
      Apply_Button.IsEnabled = clockSetupViewModel == null ||
                               (clockSetupViewModel.SyncSource.Value != clockSetupViewModel.AchievedSyncSource.Value) ||
                               (RequestedSyncSource != clockSetupViewModel.AchievedSyncSource.Value) ||
                               (RequestedSyncSource == SyncSource.Ocp &&
                                RequestedSyncOcpInput != clockSetupViewModel.AchievedSyncOcpInput.IntValue) ||
                               ((RequestedSyncSource == SyncSource.Video) &&
                                (RequestedSyncVideoInput != clockSetupViewModel.AchievedSyncVideoFormat.Value));
    }

    private void UpdateSyncSourceButtons()
    {
      UpdateApplyButtonEnabledState();

      // Works like a radio group: every mapped button is unchecked first, then only the requested
      // source's button is checked.
      foreach (var button in m_syncButtonMap!.Values)
      {
        button.Checked = false;
      }

      if (m_syncButtonMap.TryGetValue(RequestedSyncSource, out var buttonToCheck))
      {
        buttonToCheck.Checked = true;
      }
    }

    #endregion Event Handlers
  }
}
