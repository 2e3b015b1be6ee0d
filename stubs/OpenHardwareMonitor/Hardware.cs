// Stand-in for the OpenHardwareMonitor sensor library, which reads the machine's mainboard, CPU, GPU and disk
// sensors through drivers that are not here. Only the members the parts call. The computer walks its hardware and
// sensors with the visitor the callers pass; it finds no hardware on this machine, so its hardware list is empty.
using System.Collections.Generic;
using System.Linq;

namespace OpenHardwareMonitor.Hardware
{
    public enum HardwareType
    {
        Mainboard,
        SuperIO,
        CPU,
        RAM,
        GpuNvidia,
        GpuAti,
        TBalancer,
        Heatmaster,
        HDD
    }

    public enum SensorType
    {
        Voltage,
        Clock,
        Temperature,
        Load,
        Fan,
        Flow,
        Control,
        Level,
        Factor,
        Power,
        Data,
        SmallData
    }

    public interface IVisitor
    {
        void VisitComputer(IComputer computer);
        void VisitHardware(IHardware hardware);
        void VisitSensor(ISensor sensor);
        void VisitParameter(IParameter parameter);
    }

    public interface IElement
    {
        /// <summary>Hands this element to the visitor.</summary>
        void Accept(IVisitor visitor);

        /// <summary>Hands each child element to the visitor.</summary>
        void Traverse(IVisitor visitor);
    }

    public interface IComputer : IElement
    {
        IHardware[] Hardware { get; }
    }

    public interface IHardware : IElement
    {
        HardwareType HardwareType { get; }
        IHardware[] SubHardware { get; }
        ISensor[] Sensors { get; }

        /// <summary>Reads the current values of this hardware's sensors.</summary>
        void Update();
    }

    public interface ISensor : IElement
    {
        IHardware Hardware { get; }
        SensorType SensorType { get; }
        string Name { get; }
        float? Value { get; }
    }

    public interface IParameter : IElement
    {
    }

    public class Computer : IComputer
    {
        private readonly List<IHardware> hardware = new List<IHardware>();
        private bool open;
        private bool hddEnabled;

        public bool MainboardEnabled { get; set; }
        public bool CPUEnabled { get; set; }
        public bool GPUEnabled { get; set; }

        /// <summary>Turning disk monitoring off drops the disks; turning it on again looks for them anew.</summary>
        public bool HDDEnabled
        {
            get { return hddEnabled; }
            set
            {
                if (open && hddEnabled && !value)
                {
                    hardware.RemoveAll(h => h.HardwareType == HardwareType.HDD);
                }
                hddEnabled = value;
            }
        }

        /// <summary>The hardware of the enabled groups that was found.</summary>
        public IHardware[] Hardware
        {
            get { return hardware.ToArray(); }
        }

        /// <summary>Looks for the enabled hardware. No sensor driver is reachable here, so none is found.</summary>
        public void Open()
        {
            open = true;
        }

        public void Accept(IVisitor visitor)
        {
            visitor.VisitComputer(this);
        }

        public void Traverse(IVisitor visitor)
        {
            foreach (IHardware h in hardware.ToList())
            {
                h.Accept(visitor);
            }
        }
    }
}
