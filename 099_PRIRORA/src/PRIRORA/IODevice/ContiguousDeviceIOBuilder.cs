using System;
using System.Linq;
using System.Globalization;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// An implementation of <see cref="DeviceIOBuilder"/> that builds from contiguous signal addresses.
    /// </summary>
    /// <remarks>
    /// This is essentially an implementation of the Builder pattern.http://en.wikipedia.org/wiki/Builder_pattern
    /// Rather than construct a whole set of complex I/O directly (ultimately a simple operation), that I/O is produced
    /// step by step by this class. Currently, you can (either directly through the constructor or through the properties)
    /// generate I/O that are associated with the same signal, sampled at the same rate. I/O and their components are
    /// numbered contiguously starting from 1.
    /// </remarks>
    public sealed class ContiguousDeviceIOBuilder : DeviceIOBuilder
    {
        #region Public Types & Data

        /// <summary>
        /// The default summing count when opening.
        /// </summary>
        public const uint DefaultSummingCount = 1;

        /// <summary>
        /// The number of I/O to build.
        /// </summary>
        readonly ushort ioCount;

        /// <summary>
        /// The signal type of the I/O.
        /// </summary>
        readonly Signals ioSignalType;

        /// <summary>
        /// The count of samples summed when samples are collected from this signal.
        /// </summary>
        uint summingCount = DefaultSummingCount;

        /// <summary>
        /// The number of components on each signal.
        /// </summary>
        readonly ushort componentsPerIO;

        /// <summary>
        /// Optional labels for the components per I/O.
        /// </summary>
        readonly ILabelsComponents labelsComponents;

        /// <summary>
        /// Optional label for the I/O as a whole.
        /// </summary>
        readonly ILabelsDeviceIO labelsDeviceIO;

        #endregion // Public Types & Data

        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="ContiguousDeviceIOBuilder"/> class.
        /// </summary>
        /// <param name="ioCount">
        /// The number of I/O contiguous addresses with the same Type
        /// having the same signal Type (allows contiguous addresses).
        /// </param>
        /// <param name="ioSignalType">
        /// The signal Type for the I/O.
        /// </param>
        /// <param name="componentsPerIO">
        /// The number of components per signal.
        /// </param>
        /// <param name="labelsComponents">The components labels.</param>
        /// <param name="labelsDeviceIO">The I/O labels.</param>
        public ContiguousDeviceIOBuilder(ushort ioCount, Signals ioSignalType, ushort componentsPerIO, ILabelsComponents labelsComponents = null, ILabelsDeviceIO labelsDeviceIO = null)
        {
            // The constructor stores its arguments as given and checks none of them. An ioCount or
            // componentsPerIO of zero makes BuildDeviceIO return an empty array or I/O with no
            // components.
            this.ioCount = ioCount;
            this.ioSignalType = ioSignalType;
            this.componentsPerIO = componentsPerIO;
            this.labelsComponents = labelsComponents;
            this.labelsDeviceIO = labelsDeviceIO;
        }

        #endregion // Construction and Destruction

        #region ContiguousDeviceIOBuilder members

        /// <summary>
        /// Get or set the value of  <see cref="SummingCount" />.
        /// </summary>
        /// <value>
        /// Affects all signals of the <see cref="DeviceIO" />.
        /// sample data before reporting. This reduces the number of samples that will be reported available.
        /// This is a count of contiguous samples (in time) available at a time (e.g. Samples Summing Count).
        /// When this count is above 1 (one) the <see cref="ISampleRateProvider.SampleRate" /> is the rate at which the multi-sample summing occurs, not
        /// the rate at which samples are available (per-signal).
        /// </value>
        public uint SummingCount
        {
            // The value is read on every call to BuildDeviceIO and BuildComponents. A change made
            // after a build affects only I/O built later, never the I/O already returned.
            get { return this.summingCount; }
            set { this.summingCount = value; }
        }

        /// <summary>
        /// Builds and names all of the <see cref="DeviceIO" /> (and all of the Signal objects
        /// for each <see cref="DeviceIO" />).
        /// </summary>
        /// <param name="ioFamilyProfile">Specified the I/O Style of the I/O.</param>
        /// <returns>One or more <see cref="DeviceIO" />.</returns>
        /// <seealso cref="DeviceIOBuilder.BuildDeviceIO" />
        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            // Addresses run from 1 to ioCount, so an ioCount of 3 yields I/O 1, 2 and 3. When no
            // I/O labels are given, each title is the address in invariant-culture digits, for
            // example "2".
            DeviceIO[] io = Enumerable.Range(1, this.ioCount).Select(addr => new Io(ioFamilyProfile.Slot, (ushort)addr, ioFamilyProfile.IoStyle,
                this.labelsDeviceIO != null ? this.labelsDeviceIO.GetTitle(addr) : addr.ToString(CultureInfo.InvariantCulture), this.ioSignalType, this.SummingCount))
                .Select(ioAddress => new DeviceIO(ioAddress, this.BuildComponents(ioAddress))).ToArray();

            // A new array and new I/O objects are created on every call. Two calls never share
            // DeviceIO instances.
            return io;
        }

        /// <summary>
        /// Generates the <see cref="PRIRORA.IONet.Domains.Component" /> objects from the available information.
        /// </summary>
        /// <param name="ioAddress">The I/O for which to build signals.</param>
        /// <returns>An array of signals for the given <see cref="DeviceIO" />.</returns>
        Component[] BuildComponents(Io ioAddress)
        {
            // Here we use information we got at construction (we assume contiguous numbering starting with 1).
            return Enumerable.Range(1, this.componentsPerIO).Select(addr => new Component(
                ioAddress, (ushort)addr, this.labelsComponents != null ? this.labelsComponents.GetShortLabel(addr) : addr.ToString(CultureInfo.InvariantCulture),
                this.ioSignalType, this.SummingCount)).ToArray();
        }
        #endregion
    }
}
