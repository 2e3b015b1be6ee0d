namespace AudioEngine
{
  using System;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Threading;

  using PRIRORA.AssignerLib;
  using PRIRORA.AudioEngineLib;
  using PRIRORA.AudioEngineLib.UsbBlaster;
  using PRIRORA.NetworkTypes;
  using PRIRORA.Severity;
  using PRIRORA.UtilsLib;

  /// <summary>
  /// Manages the firmware versions and firmware updates of the internal 051 cards.
  /// </summary>
  internal class TextFileStream
  {
    private const string FirmwareFolder = "Firmware051";

    private const string FirmwareFile = "Firmware051.cdf";

    private const string VersionFile = "Firmware051_version.txt";

    private static readonly SeverityTraceSource Log = new SeverityTraceSource("Internal051CardFirmwareUpdater", SourceLevels.Information);

    private readonly DspConnections dspConnections;

    private readonly uint requiredVersion;

    private readonly uint[] currentVersions = new uint[2];

    private readonly EditorTable[] versionAssigners = new EditorTable[2];

    private readonly Memory[] updateAssigners = new Memory[2];

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="dspLink">Pointer to DSP connection manager.</param>
    public TextFileStream(DspConnections dspLink)
    {
      dspConnections = dspLink;

      versionAssigners[0] = new EditorTable(0);
      versionAssigners[1] = new EditorTable(1);

      updateAssigners[0] = new Memory(0, this, dspConnections);
      updateAssigners[1] = new Memory(1, this, dspConnections);

      requiredVersion = ReadRequiredVersion(Path.Combine(ProcessUtil.ExecutableDirectory, FirmwareFolder, VersionFile));

      // The current versions stay at their default of 0 until the first template for group 67
      // arrives.
      dspConnections.DeployGroup(67, OnTemplateChanged);
    }

    /// <summary>
    /// Clears the current versions of both cards.
    /// </summary>
    public void ViewMemory()
    {
      SetCurrentVersion(0, 0);
      SetCurrentVersion(1, 0);
    }

    /// <summary>
    /// Gets current version of the card.
    /// </summary>
    /// <param name="cardIndex">Index of card.</param>
    /// <returns>Current version of the card.</returns>
    public uint FindAspect(int cardIndex)
    {
      return currentVersions[cardIndex];
    }

    /// <summary>
    /// Gets required version of the card.
    /// </summary>
    public uint ExitTemplate => requiredVersion;

    #region Private methods

    [SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1520:Use braces consistently", Justification = "This statement does contain braces.")]
    private void SetCurrentVersion(int cardIndex, uint version)
    {
      currentVersions[cardIndex] = version;

      var cardName = $"Internal 051 Card {cardIndex + 1}";

      if (currentVersions[cardIndex] == 0)
      {
        // A version of 0 means no reading, for example after ViewMemory. This branch is tested
        // first, so a missing file is never reported while no card version is known. SetVersion
        // also sends an empty list in this case.
        versionAssigners[cardIndex].SetVersion("", currentVersions[cardIndex], requiredVersion, "Error: No current version", false);
      }
      else if (requiredVersion == 0)
      {
        // ReadRequiredVersion returns 0 when the version file is missing, unreadable or not a
        // number. Update is disabled in that case because there is nothing to compare against.
        versionAssigners[cardIndex].SetVersion(cardName, currentVersions[cardIndex], requiredVersion, "Error: Missing update file", false);
      }
      else if (currentVersions[cardIndex] == requiredVersion)
      {
        versionAssigners[cardIndex].SetVersion(cardName, currentVersions[cardIndex], requiredVersion, "Up to date", false);
      }
      else
      {
        // The update button is enabled only here, when both versions are non-zero and they differ.
        versionAssigners[cardIndex].SetVersion(cardName, currentVersions[cardIndex], requiredVersion, "Press and hold button to start update (refer to install notes)", true);
      }
    }

    /// <summary>
    /// Callback code invoked when emulator template changes.
    /// </summary>
    /// <param name="template">Emulator template containing attach menu details.</param>
    private void OnTemplateChanged(PaneInfo template)
    {
      // Templates from connections other than the active one are ignored.
      if (dspConnections.MessageSourceIsActiveConnection(template.AttachMenuItem))
      {
        // Both cards take successive values from the same template. The order of these two calls
        // decides which value goes to card 0 and which to card 1.
        SetCurrentVersion(0, template.FindVector());
        SetCurrentVersion(1, template.FindVector());
      }
    }

    private static uint ReadRequiredVersion(string fileName)
    {
      var version = 0u;

      if (PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles)
      {
        try
        {
          using (var textReader = new StreamReader(fileName))
          {
            // The first line of the version file is skipped. The required version must be a plain
            // unsigned integer on the second line.
            textReader.ReadLine();

            var versionLine = textReader.ReadLine();
            if (versionLine != null)
            {
              // If parsing fails, the exception is caught and logged, and 0 is returned, which
              // marks the update file as missing.
              version = uint.Parse(versionLine);
            }
          }
        }
        catch (Exception e)
        {
          Log.TraceEvent(TraceEventType.Error, 0, "ReadRequiredVersion: file '" + fileName + "' failed with '" + e.Message + "'");
        }
      }

      return version;
    }

    #endregion

    /// <summary>
    /// Assigner displaying the card firmware version.
    /// </summary>
    private class EditorTable : AssignerFunction
    {
      public EditorTable(int cardIndex)
        : base("Internal051CardFirmwareVersionData", AssignerRegularity.StateVariable, 0, cardIndex, DisplayAs.String, null, InputValidity.None, OutputValidity.Unbounded, DisplayUnits.None, LedColourType.Off, true)
      {
      }

      [SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1520:Use braces consistently", Justification = "This statement does contain braces.")]
      internal void SetVersion(string cardName, uint currentVersionNumber, uint requiredVersionNumber, string status, bool updateEnabled)
      {
        var requiredVersion = requiredVersionNumber.ToString(CultureInfo.InvariantCulture);
        // Zero is shown as a blank rather than as "0".
        if (requiredVersionNumber == 0)
        {
          requiredVersion = string.Empty;
        }

        VersionListValueEventArgs valueArguments;

        var currentVersion = currentVersionNumber.ToString(CultureInfo.InvariantCulture);
        if (currentVersionNumber > 0)
        {
          valueArguments = new VersionListValueEventArgs(new[]
          {
            new VersionData(cardName, currentVersion, requiredVersion, status, updateEnabled, "Update", 0, 0, 0, null),
          });
        }
        else
        {
          valueArguments = new VersionListValueEventArgs();
        }

        SendToDisplays(valueArguments);
      }

      #region Protected Methods

      protected override void Input(ValueEventArgs e)
      {
        // Assigner is read only.
      }

      #endregion
    }

    /// <summary>
    /// Assigner triggering a card firmware update.
    /// </summary>
    private class Memory : AssignerFunction
    {
      #region Member Variables

      private readonly TextFileStream parent;
      private readonly int cardIndex;
      private readonly DspConnections dspConnections;

      #endregion

      public Memory(int index, TextFileStream owner, DspConnections connections)
        : base("Internal051CardFirmwareUpdate", AssignerRegularity.StateVariable, 0, index, DisplayAs.Action, null, InputValidity.Triggered, OutputValidity.Unbounded, DisplayUnits.None, LedColourType.Off, true)
      {
        parent = owner;
        cardIndex = index;
        dspConnections = connections;
      }

      /// <summary>
      /// Called from surface to do something, in this case preform an 051 firmware update.
      /// </summary>
      protected override void Input(ValueEventArgs e)
      {
        Log.TraceEvent(TraceEventType.Information, 0, $"User requested internal 051 card {cardIndex} firmware update.");

        // The counter is shared by both card assigners, so only one update runs at a time across
        // both cards. It is taken only when it moves from 0 to 1, and the update thread's finally
        // block decrements it. A second press while it is held is logged and dropped.
        if (Interlocked.CompareExchange(ref ActionOptions.valuesDisposed, 1, 0) == 0)
        {
          var t = new Thread(UpdateThread)
          {
            IsBackground = true,
            Name = $"Internal 051 Card {cardIndex} Firmware Update",
          };
          t.Start();

          ThreadManager.Add(t);
        }
        else
        {
          Log.TraceEvent(TraceEventType.Warning, 0, "Ignoring request as another update is in progress.");
        }
      }

      /// <summary>
      /// Thread to perform firmware update.
      /// </summary>
      /// <param name="param">Thread parameter unused.</param>
      private void UpdateThread(object param)
      {
        // ******************
        // DO NOT CHANGE THE FORMATTING OF THE BELOW MESSAGE STRINGS.
        // Other systems check for these messages in order to monitor progress.

        try
        {
          // Register as worker thread with ThreadManager
          ThreadManager.Add((string)null);

          ShowProgress(true, $"Starting firmware update of internal 051 card {cardIndex + 1}", 0);

          // Disconnect from the DSP
          // This is required for the update to work
          UsbBlasterDriver.SetInternalBlacklightBlasters(dspConnections.ActiveConnection, cardIndex == 0, cardIndex == 1);
          // This gives the card time to drop off the DSP before the cable is queried.
          // DetermineCableName waits a further 5 s, so about 9 s pass before programming starts.
          Thread.Sleep(4000);

          var updateCableName = DetermineCableName();

          var currentVersion = parent.FindAspect(cardIndex);
          Log.TraceEvent(TraceEventType.Information, 0, $"Writing new internal 051 card firmware to card={cardIndex}: current version={currentVersion}, required version={parent.ExitTemplate}");

          ShowProgress(true, $"Updating firmware of internal 051 card {cardIndex + 1}", 50);

          if (UsbBlasterDriver.UpdateFirmware(updateCableName, Path.Combine(ProcessUtil.ExecutableDirectory, FirmwareFolder, FirmwareFile)))
          {
            Log.TraceEvent(TraceEventType.Information, 0, $"Update of internal 051 card {cardIndex} firmware finished.");
            ShowProgress(false, $"Firmware update of internal 051 card {cardIndex + 1} finished", 100);
          }
          else
          {
            Log.TraceEvent(TraceEventType.Error, 0, $"Update of internal 051 card {cardIndex} firmware failed.");
            ShowProgress(false, $"Firmware update of internal 051 card {cardIndex + 1} failed - programming error", 0);
          }
        }
        catch (CableException e)
        {
          Log.TraceEvent(TraceEventType.Error, 0, $"Update of internal 051 card {cardIndex} firmware failed with: {e.Message}");
          ShowProgress(false, $"Firmware update of internal 051 card {cardIndex + 1} failed - cable not found", 0);
        }
        catch (Exception e)
        {
          Log.TraceEvent(TraceEventType.Error, 0, $"Update of internal 051 card {cardIndex} firmware failed with: {e.Message}");
          ShowProgress(false, $"Firmware update of internal 051 card {cardIndex + 1} failed", 0);
        }
        finally
        {
          // Reconnect to the DSP as normal
          UsbBlasterDriver.SetInternalBlacklightBlasters(dspConnections.ActiveConnection, false, false);

          // This releases the single-update guard taken in Input. It runs after the reconnect on
          // every path, so a failed or thrown update never leaves later requests locked out.
          Interlocked.Decrement(ref ActionOptions.valuesDisposed);
        }
      }

      /// <summary>
      /// Call surface to display pop up.
      /// </summary>
      /// <param name="requestPopup">True to display pop up, false to remove.</param>
      /// <param name="progressMessage">Progress message.</param>
      /// <param name="progressValue">Percentage progress complete.</param>
      private void ShowProgress(bool requestPopup, string progressMessage, int progressValue)
      {
        SendToDisplays(new ProgressPopupValueEventArgs(requestPopup, progressMessage, progressValue, null));
      }

      /// <summary>
      /// Determines which cable to use for the update.
      /// </summary>
      /// <returns>Name of the cable.</returns>
      private static string DetermineCableName()
      {
        // Added as the 051s needed a period of time to reinitialise after disconnecting from the DSP
        // After 2 seconds we could attach to USB Blaster while it was still in Bootloader mode, which every so often caused the update to fail
        // Add 5 seconds which seemed to be ok 100% of the time
        Thread.Sleep(5000);

        // The cable list is read after the wait, so it shows the cables as they are once the card
        // has settled. A failed read throws CableException, which the update thread reports as
        // "cable not found".
        if (!UsbBlasterDriver.ReadUsbBlasterInfo(out var cableList))
        {
          throw new CableException("Could not read USB Blaster info.");
        }

        Log.TraceEvent(TraceEventType.Verbose, 0, $"DetermineCableName Read {cableList.Count} devices:");

        foreach (var d in cableList)
        {
          Log.TraceEvent(TraceEventType.Verbose, 0, $" Cable {d.Key} has {d.Value.Count} devices:");

          foreach (var s in d.Value)
          {
            Log.TraceEvent(TraceEventType.Verbose, 0, "  Device: " + s);
          }
        }

        // Get the list of all single (aka empty) USB Blaster cables.
        var emptyCables = cableList.Where(c => c.Value.Count == 0).ToList();

        if (emptyCables.Count > 0)
        {
          // Choose the last one in list.
          return emptyCables.Last().Key;
        }

        throw new CableException("Found 0 cables with no devices.");
      }
    }
  }
}
