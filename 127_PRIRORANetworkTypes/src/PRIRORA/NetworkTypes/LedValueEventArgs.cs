using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// An LED's state: its status and its main and alternate colours. Built through Create or the
    /// shared On, Off and Flash instances, which nobody may change.
    /// </summary>
    [DataContract, ProtoContract]
    [KnownType(typeof(CustomStringLedValueEventArgs))]
    [ProtoInclude(100, typeof(CustomStringLedValueEventArgs))]
    [KnownType(typeof(AdapterConnectionStatusLedValueEventArgs))]
    [ProtoInclude(101, typeof(AdapterConnectionStatusLedValueEventArgs))]
    public class LedValueEventArgs : ValueEventArgs
    {
        public static readonly LedValueEventArgs Off = Create(LedStatus.Off);
        public static readonly LedValueEventArgs On = Create(LedStatus.On);
        public static readonly LedValueEventArgs Flash = Create(LedStatus.Flash);

        /// <summary> Serialization constructor (empty) </summary>
        public LedValueEventArgs() { }

        protected LedValueEventArgs(LedStatus ledStatus, LedColourType mainColour, LedColourType altColour)
        {
            LedStatus = ledStatus;
            MainColour = mainColour;
            AltColour = altColour;
        }

        public static LedValueEventArgs Create(LedStatus ledStatus, LedColourType mainColour = LedColourType.None, LedColourType altColour = LedColourType.None)
        {
            return new LedValueEventArgs(ledStatus, mainColour, altColour);
        }

        [DataMember, ProtoMember(1)] public LedStatus LedStatus { get; private set; }
        [DataMember, ProtoMember(2)] public LedColourType MainColour { get; private set; }
        [DataMember, ProtoMember(3)] public LedColourType AltColour { get; private set; }

        /// <summary>Copies another LED value's status and colours into this one.</summary>
        protected void SetLedValue(LedValueEventArgs value)
        {
            LedStatus = value.LedStatus;
            MainColour = value.MainColour;
            AltColour = value.AltColour;
        }

        public override string ToString()
        {
            return base.ToString() + " " + LedStatus + " " + MainColour + " " + AltColour;
        }

        public override string ToDisplayString()
        {
            return LedStatus.ToString();
        }
    }

    /// <summary>An LED value that also carries the text to show beside it.</summary>
    [DataContract, ProtoContract]
    public class CustomStringLedValueEventArgs : LedValueEventArgs
    {
        public CustomStringLedValueEventArgs() { }

        public CustomStringLedValueEventArgs(LedStatus ledStatus, string displayString, LedColourType mainColour = LedColourType.None, LedColourType altColour = LedColourType.None)
            : base(ledStatus, mainColour, altColour)
        {
            DisplayString = displayString;
        }

        [DataMember, ProtoMember(1)] public string DisplayString { get; private set; }

        public override string ToDisplayString()
        {
            return DisplayString ?? string.Empty;
        }
    }

    /// <summary>A network adapter's connection LED, named by the adapter's identifier.</summary>
    [DataContract, ProtoContract]
    public class AdapterConnectionStatusLedValueEventArgs : LedValueEventArgs
    {
        [DataMember, ProtoMember(1)] public string AdapterIdentifier { get; private set; }

        public void SetAdapterIdentifier(string adapterIdentifier)
        {
            AdapterIdentifier = adapterIdentifier;
        }

        public void SetLedValueEventArgs(LedValueEventArgs value)
        {
            SetLedValue(value);
        }
    }

    public static class LedStatusExtensions
    {
        /// <summary>The LED value of this status, with no colours set.</summary>
        public static LedValueEventArgs ToLedValueEventArgs(this LedStatus ledStatus)
        {
            return LedValueEventArgs.Create(ledStatus);
        }
    }
}
