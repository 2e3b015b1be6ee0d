/*
 * Keeps a registry of timecode ports and passes events from one current port to the rest of the
 * program. Ports are added and removed by UID, and the current port changes through Add, Remove,
 * the CurrentSource setter or the console Set command. Every change goes through the CurrentPort
 * setter, which moves the event wiring from the old port to the new one and replays the new port's
 * state. Forwarding handlers re-raise port events as the manager's own events and record that
 * valid timecode has arrived. Input-action listeners are kept in a list so that they follow the
 * current port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.TimecodeLib
{
    public sealed class TimecodePortManager : Singleton<TimecodePortManager>
    {
        /// <summary>
        /// Registers a TIMEman command group with Show and Set on the interpreter instance, so
        /// ports can be listed and the current one picked by UID from the console.
        /// </summary>
        public TimecodePortManager()
        {
            var grp = new CmdLevel("TIMEman", "Timecode port manager commands.");
            grp.AddCmd(new Cmd("Show", "Show all available timecode ports (* indicates current port)", new CmdDelegate(ShowPorts)));
            grp.AddCmd(new Cmd("Set", "Set default timecode port", new CmdArgsDelegate(SetPort),
                new MandatoryArgument("uid", "Port UID. Use \"Show\" to list available ports and see UIDs.")));
            Singleton<Interp>.Instance.AddCmd(grp);
        }


        /// <summary>
        /// A static counter shared by all instances. RequestNewPortUid returns its value and then
        /// increments it, so UIDs run 0, 1, 2 and so on.
        /// </summary>
        private static int NextPortUid;

        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("TimecodePortManager");

        /// <summary>
        /// The forwarding methods invoke these delegate fields directly, while the public events
        /// below only add handlers to them or remove handlers from them.
        /// </summary>
        private EventHandler<CFrameRate> FrameRateChangedHandler;
        private EventHandler<TimecodeValueEventArgs> TimecodeWithFrameRateChangedHandler;
        private EventHandler<TimecodeInputEventArgs> TimecodeChangedHandler;
        private EventHandler<TimecodeSourceValueEventArgs> SourceChangedHandler;
        private EventHandler<BoolValueEventArgs> LastTimecodeWasMmcLocateChangedHandler;
        private EventHandler<BoolValueEventArgs> ValidTimecodeReceivedChangedHandler;
        /// <summary>
        /// The backing field of CurrentPort, which is null when no port is selected. Assign through
        /// CurrentPort so that handler subscriptions stay matched to the selected port.
        /// </summary>
        private ITimecodePort CurrentPortValue;

        public event EventHandler<CFrameRate> FrameRateChangedEvent
        {
            add { FrameRateChangedHandler += value; }
            remove { FrameRateChangedHandler -= value; }
        }


        public event EventHandler<TimecodeValueEventArgs> TimecodeWithFrameRateChangedEvent
        {
            add { TimecodeWithFrameRateChangedHandler += value; }
            remove { TimecodeWithFrameRateChangedHandler -= value; }
        }


        public event EventHandler<TimecodeInputEventArgs> TimecodeChangedEvent
        {
            add { TimecodeChangedHandler += value; }
            remove { TimecodeChangedHandler -= value; }
        }


        public event EventHandler<TimecodeSourceValueEventArgs> SourceChangedEvent
        {
            add { SourceChangedHandler += value; }
            remove { SourceChangedHandler -= value; }
        }


        public event EventHandler<BoolValueEventArgs> LastTimecodeWasMmcLocateChanged
        {
            add { LastTimecodeWasMmcLocateChangedHandler += value; }
            remove { LastTimecodeWasMmcLocateChangedHandler -= value; }
        }


        public event EventHandler<BoolValueEventArgs> ValidTimecodeReceivedFromCurrentPortChanged
        {
            add { ValidTimecodeReceivedChangedHandler += value; }
            remove { ValidTimecodeReceivedChangedHandler -= value; }
        }


        private ITimecodePort CurrentPort
        {
            get { return CurrentPortValue; }
            set
            {
                Tracer.TraceEvent(TraceEventType.Information, 0, "CurrentPort: setting current port to {0}", value?.ToString() ?? "NULL");

                // Reassigning the same port only traces. Its state is not replayed, and the
                // valid-timecode flag is kept.
                if (value != CurrentPortValue)
                {
                    // Every handler is detached from the old port, including the input-action
                    // listeners, so that the old port can no longer raise events through the
                    // manager.
                    if (CurrentPortValue != null)
                    {
                        CurrentPortValue.FrameRateChanged -= OnPortFrameRateChanged;
                        CurrentPortValue.NewTimecodeValueWithFrameRateArrived -= OnPortTimecodeWithFrameRateArrived;
                        CurrentPortValue.TimecodeSourceChanged -= OnPortSourceChanged;
                        CurrentPortValue.NewTimecodeValueArrived -= OnPortTimecodeArrived;
                        CurrentPortValue.LastTimecodeWasMmcLocateChanged -=
                            OnPortLastTimecodeWasMmcLocateChanged;

                        foreach (var handle in InputActionListeners)
                        {
                            CurrentPortValue.NewTimecodeValueArrived -= handle;
                        }

                    }

                    CurrentPortValue = value;
                    // No timecode from the new port has been seen yet. If the flag was true, this
                    // raises the valid-timecode changed event with false.
                    ValidTimecodeReceivedFromCurrentPort = false;

                    if (CurrentPortValue != null)
                    {
                        CurrentPortValue.FrameRateChanged += OnPortFrameRateChanged;
                        CurrentPortValue.NewTimecodeValueWithFrameRateArrived +=
                            OnPortTimecodeWithFrameRateArrived;
                        CurrentPortValue.TimecodeSourceChanged += OnPortSourceChanged;
                        CurrentPortValue.NewTimecodeValueArrived += OnPortTimecodeArrived;
                        CurrentPortValue.LastTimecodeWasMmcLocateChanged += OnPortLastTimecodeWasMmcLocateChanged;

                        // Input-action listeners are subscribed straight to the port's event, not
                        // through OnPortTimecodeArrived, so they must be moved on each switch.
                        foreach (var handle in InputActionListeners)
                        {
                            CurrentPortValue.NewTimecodeValueArrived += handle;
                        }

                        // Replays the new port's source, valid frame rates, frame rate and
                        // MMC-locate state so that subscribers are in step without waiting for the
                        // port to raise events. This runs after the field is set because each
                        // forwarder drops events while CurrentPort is null.
                        OnPortSourceChanged(
                            this,
                            new TimecodeSourceValueEventArgs(CurrentPortValue.BuildTimecodeSource())
                            { ValidFrameRates = CurrentPortValue.FrameRatesAvailableInCurrentSource() }
                            );
                        OnPortFrameRateChanged(this, CurrentPortValue.CurrentFrameRate);
                        OnPortLastTimecodeWasMmcLocateChanged(
                            this,
                            new BoolValueEventArgs(CurrentPortValue.LastTimecodeWasMmcLocate));
                    }
                }
                Tracer.TraceEvent(TraceEventType.Information, 0, "CurrentPort: now set to {0}",
                    CurrentPortValue);
            }
        }


        public CFrameRate FrameRate
        {
            // With no current port the default frame rate is reported. Setting the rate while no
            // port is selected does nothing; otherwise the port is only asked to try the value.
            get { return CurrentPort != null ? CurrentPort.CurrentFrameRate : CFrameRate.DefaultFrameRate; }
            set { CurrentPort?.TrySetFrameRate(value); }
        }

        private readonly List<ITimecodePort> Ports = new List<ITimecodePort>();
        /// <summary>
        /// Kept so these handlers can be re-subscribed to whichever port becomes current.
        /// AttachInputActionListener refuses duplicates.
        /// </summary>
        private readonly List<EventHandler<TimecodeInputEventArgs>> InputActionListeners = new List<EventHandler<TimecodeInputEventArgs>>();

        public TimecodeSource CurrentSource
        {
            get
            {
                var currentPort = CurrentPort;

                return currentPort?.BuildTimecodeSource();
            }
            set
            {
                // A PortId that matches no registered port leaves no port current. A matching port
                // always becomes current, but its source changes only if the port's ValidSources
                // flags include the requested source.
                var sourcePort = Ports.Find(p => p.TimecodePortUid == value.PortId);

                CurrentPort = sourcePort;

                if (sourcePort != null)
                {
                    if (sourcePort.ValidSources.HasFlag(value.Source))
                    {
                        sourcePort.CurrentSource = value.Source;
                    }
                }
            }
        }

        private bool ValidTimecodeReceived;
        /// <summary>
        /// Becomes true on the first timecode forwarded from the current port and false on each
        /// port switch. The setter raises the changed event only when the value flips.
        /// </summary>
        public bool ValidTimecodeReceivedFromCurrentPort
        {
            get { return ValidTimecodeReceived; }
            private set
            {
                if (value != ValidTimecodeReceived)
                {
                    ValidTimecodeReceived = value;

                    RaiseValidTimecodeReceivedChanged();
                }
            }
        }

        public List<TimecodeSource> GetAllValidSources()
        {
            // Builds one TimecodeSource per registered port, in the order the ports were added,
            // from the port's UID, name and ValidSources flags.
            return Ports.Select(p => new TimecodeSource(p.TimecodePortUid, p.TimecodePortName, p.ValidSources)).ToList();
        }

        public void AttachInputActionListener(EventHandler<TimecodeInputEventArgs> handle)
        {
            // A handler already in the list is ignored, so it is never subscribed twice to the
            // same port.
            if (!InputActionListeners.Contains(handle))
            {
                InputActionListeners.Add(handle);
                if (CurrentPort != null)
                {
                    CurrentPort.NewTimecodeValueArrived += handle;
                }
            }
        }

        public void DetachInputActionListener(EventHandler<TimecodeInputEventArgs> handle)
        {
            // Only handlers found in the list are unsubscribed from the current port.
            if (InputActionListeners.Contains(handle))
            {
                InputActionListeners.Remove(handle);
                if (CurrentPort != null)
                {
                    CurrentPort.NewTimecodeValueArrived -= handle;
                }
            }
        }


        /// <summary>
        /// Each forwarder drops events while no port is current and re-raises them with the
        /// manager, not the port, as sender.
        /// </summary>
        private void OnPortFrameRateChanged(object sender, CFrameRate e)
        {
            if (CurrentPort != null)
            {
                FrameRateChangedHandler?.Invoke(this, e);
            }
        }


        private void OnPortTimecodeWithFrameRateArrived(object sender, TimecodeValueEventArgs e)
        {
            if (CurrentPort != null)
            {
                TimecodeWithFrameRateChangedHandler?.Invoke(this, e);
                // The flag is set after subscribers have the timecode, so the valid-timecode
                // changed event follows the first timecode of each port.
                ValidTimecodeReceivedFromCurrentPort = true;
            }
        }


        private void OnPortSourceChanged(object sender, TimecodeSourceValueEventArgs e)
        {
            if (CurrentPort != null)
            {
                SourceChangedHandler?.Invoke(this, e);
            }
        }

        private void OnPortTimecodeArrived(object sender, TimecodeInputEventArgs e)
        {
            if (CurrentPort != null)
            {
                TimecodeChangedHandler?.Invoke(this, e);
                ValidTimecodeReceivedFromCurrentPort = true;
            }
        }

        private void OnPortLastTimecodeWasMmcLocateChanged(object sender, BoolValueEventArgs e)
        {
            if (CurrentPort != null)
            {
                Tracer.TraceEvent(TraceEventType.Information, 0, "LastTimecodeWasMmcLocateChanged: {0}", e.BoolValue);
                LastTimecodeWasMmcLocateChangedHandler?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Reads the property after it has been updated, so the event carries the new value.
        /// </summary>
        private void RaiseValidTimecodeReceivedChanged()
        {
            ValidTimecodeReceivedChangedHandler?.Invoke(this, new BoolValueEventArgs(ValidTimecodeReceivedFromCurrentPort));
        }

        public int RequestNewPortUid()
        {
            return NextPortUid++;
        }


        public void Add(ITimecodePort port, bool makeCurrent = false)
        {
            // Null ports, and ports whose UID is already registered, are traced as errors and not
            // added.
            if (port == null)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "Add: attempt to add a NULL port!");
                return;
            }
            if (Ports.Any(p => p.TimecodePortUid == port.TimecodePortUid))
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "Add: port {0} has already been added.", port);
                return;
            }
            Ports.Add(port);

            // A new port becomes current when asked, or when none is current. For example, after
            // ports 0 and 1 are added without makeCurrent, port 0 stays current.
            if (makeCurrent)
            {
                CurrentPort = port;
            }
            else if (CurrentPort == null)
            {
                CurrentPort = port;
            }

            // SourceChanged is raised again for the current port after each add, so when the
            // CurrentPort setter has just run, subscribers see this event twice.
            if (CurrentPortValue != null)
            {
                OnPortSourceChanged(
                    this,
                    new TimecodeSourceValueEventArgs(CurrentPortValue.BuildTimecodeSource())
                    { ValidFrameRates = CurrentPortValue.FrameRatesAvailableInCurrentSource() }
                    );
            }
        }


        public void Remove(int uid)
        {
            var port = Ports.Find(p => p.TimecodePortUid == uid);

            if (port == null)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "Remove: could not find port with UID {0} to remove.", uid);
                return;
            }
            // Deselecting first detaches the manager's handlers and the listeners before the port
            // leaves the list.
            if (port == CurrentPort)
            {
                CurrentPort = null;
            }

            Ports.RemoveAll(p => p.TimecodePortUid == uid);

            // Falls back to the earliest remaining port. For example, removing current port 0 from
            // ports 0, 1 and 2 makes port 1 current; with no ports left, none is current.
            if (CurrentPort == null && Ports.Count > 0)
            {
                CurrentPort = Ports.First();
            }

            if (CurrentPortValue != null)
            {
                OnPortSourceChanged(
                    this,
                    new TimecodeSourceValueEventArgs(CurrentPortValue.BuildTimecodeSource())
                    { ValidFrameRates = CurrentPortValue.FrameRatesAvailableInCurrentSource() }
                    );
            }
        }

        private void ShowPorts()
        {
            Console.WriteLine("List of available timecode ports. A * indicates the current port.");

            foreach (var port in Ports)
            {
                // The current port is marked with *, followed by its name, UID, source, frame rate
                // and valid sources.
                Console.WriteLine("  {0}Port \"{1}\" UID:{2} Source:{3} Rate:{4} Valid sources:{5}",
                    port == CurrentPort ? "*" : " ",
                    port.TimecodePortName,
                    port.TimecodePortUid,
                    port.CurrentSource,
                    port.CurrentFrameRate,
                    port.ValidSources
                    );
            }
        }

        private void SetPort(UserArgumentValues args)
        {
            // A uid that parses but matches no port leaves no port current. If the argument does
            // not parse, the current port is unchanged.
            if (args.GetInt32ValueForArgument("uid", out var uid))
            {
                CurrentPort = Ports.Find(p => p.TimecodePortUid == uid);
            }
        }
    }
}
