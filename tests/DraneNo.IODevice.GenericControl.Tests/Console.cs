using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.IONet.GenericControl.Grouping;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.DraneNo.IODevice.GenericControl.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();

        /// <summary>A control assigned to the function with the given id.</summary>
        public static Control Assign(FunctionId id)
        {
            var control = new Control(id.Name + id.Regular + "." + id.Index);
            Instance.AssignById(control, id, AssignerFunctionLocation.Local);
            return control;
        }
    }

    /// <summary>A control that records what its function shows and how it is prepared.</summary>
    internal sealed class Control : EventAssignerControl
    {
        public readonly List<ValueEventArgs> Displays = new List<ValueEventArgs>();
        public readonly List<PrepareEventArgs> Prepares = new List<PrepareEventArgs>();

        public Control(string name) : base(name, AssignerRegularity.Global, 0, 0)
        {
            DisplayChanged += (s, e) => Displays.Add(e);
            PrepareChanged += (s, e) => Prepares.Add(e);
        }

        public ValueEventArgs Shown => Displays[Displays.Count - 1];

        public string Legend => Prepares[Prepares.Count - 1].Legends.Last();
    }

    /// <summary>
    /// A device's value as its driver holds it: a request is recorded (the driver sends it on), and
    /// the device reports the values it takes.
    /// </summary>
    internal sealed class DeviceValue<T> : Parameter<T>.ISetsValue
    {
        public readonly List<T> Requests = new List<T>();

        public DeviceValue(T value) { FormattedValue = value; }

        public T FormattedValue { get; private set; }

        public bool RequestSet(T value)
        {
            Requests.Add(value);
            return true;
        }

        public void Report(T value)
        {
            var old = FormattedValue;
            FormattedValue = value;
            ValueUpdated?.Invoke(this, new ParameterValueUpdatedEventArgs<T>(value, old, true));
        }

        public event EventHandler<ParameterValueUpdatedEventArgs<T>> ValueUpdated;
    }

    /// <summary>The masters and slaves of grouped functions, as the console's grouping sets them.</summary>
    internal sealed class Group : IProvidesMasterSlaveGrouping
    {
        public readonly List<IMasterSlaveGroupingComponent> MastersList = new List<IMasterSlaveGroupingComponent>();
        public readonly List<IMasterSlaveGroupingComponent> SlavesList = new List<IMasterSlaveGroupingComponent>();

        public IEnumerable<IMasterSlaveGroupingComponent> Masters => MastersList;
        public IEnumerable<IMasterSlaveGroupingComponent> Slaves => SlavesList;

        public event EventHandler SlavesChanged;
    }

    /// <summary>The audio server's start-up of its Dante device functions, done once.</summary>
    internal static class Program
    {
        static Program()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            GC.KeepAlive(TestAssigner.Instance);
            DriverComposer.ComposeDriver();
        }

        public static void Start() { }
    }
}
