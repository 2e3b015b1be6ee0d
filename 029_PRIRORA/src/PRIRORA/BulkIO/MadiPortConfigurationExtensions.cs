/*
 * Turns the application layer on or off for the I/O domains of a MADI port range driver. Both
 * public methods follow the same path. They collect the MadiPortNetDomains of the range's main DSP
 * core primary port drivers and pair their input and output domains by position. They then flatten
 * the pairs back into single domains, dropping nulls, and set or clear the Application1 flag on
 * each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.BulkIO
{
    public static class MadiPortConfigurationExtensions
    {
        #region Public Methods

        /// <summary>
        /// Makes I/O available for use by all clients.
        /// </summary>
        public static void MakeIoAvailable(this MadiPortRangeDriver madiPortRangeDriver)
        {
            PriroraAssert.Assert(madiPortRangeDriver != null);

            // Pairs come out as input then output, so domains are visited as input0, output0,
            // input1, output1 and so on; domains of drivers that are not main DSP core drivers are
            // not touched here.
            foreach (Domain domain in
                    madiPortRangeDriver.GetDomainPairs().SelectMany(domainPair => domainPair.EnumerateItems())
                )
            {
                domain.EnableApplicationLayer();
            }
        }//method end

        /// <summary>
        /// Makes I/O unavailable for use.
        /// </summary>
        public static void MakeIoUnavailable(this MadiPortRangeDriver madiPortRangeDriver)
        {
            PriroraAssert.Assert(madiPortRangeDriver != null);

            foreach (Domain domain in
                     madiPortRangeDriver.GetDomainPairs().SelectMany(domainPair => domainPair.EnumerateItems())
                )
            {
                domain.DisableApplicationLayer();
            }
        }//method end

        #endregion

        #region Private Methods

        private static Tuple<Domain, Domain>[] GetDomainPairs(this MadiPortRangeDriver madiPortRangeDriver)
        {
            MadiPortNetDomains[] madiPortNetDomainsSet = madiPortRangeDriver.GetMainMadiPortNetDomains();

            PriroraAssert.Assert(madiPortNetDomainsSet != null);

            Tuple<Domain, Domain>[] portDriverSet = madiPortNetDomainsSet.PairInputAndOutputDomains();

            PriroraAssert.Assert(portDriverSet != null);

            return portDriverSet;
        }//method end

        private static MadiPortNetDomains[] GetMainMadiPortNetDomains(this MadiPortRangeDriver madiPortRangeDriver)
        {
            PriroraAssert.Assert(madiPortRangeDriver != null);

            // OfType keeps only MainDspCorePrimaryMadiPortDriver instances from
            // PrimaryMadiPortDrivers, so a range with no main drivers yields an empty array and
            // both public methods then change nothing.
            return
                (from dspCorePrimaryMadiPortDriver in madiPortRangeDriver.PrimaryMadiPortDrivers.OfType<MainDspCorePrimaryMadiPortDriver>()
                 select dspCorePrimaryMadiPortDriver.MadiPortNetDomains).
                 ToArray();
        }//method end

        private static Tuple<Domain, Domain>[] PairInputAndOutputDomains(this MadiPortNetDomains[] domainSet)
        {
            PriroraAssert.Assert(domainSet != null);

            Domain[] inputDomains =
                domainSet.SelectMany(domain => domain.InputDomains).ToArray();

            Domain[] outputDomains =
                domainSet.SelectMany(domain => domain.OutputDomains).ToArray();

            // Inputs and outputs are paired by position up to the longer list: with 3
            // inputs and 2 outputs, the third input is paired with null.
            return
                Enumerable.Range(0, Math.Max(inputDomains.Length, outputDomains.Length)).
                Select(index => Tuple.Create(
                    index < inputDomains.Length ? inputDomains[index] : null,
                    index < outputDomains.Length ? outputDomains[index] : null)).
                ToArray();
        }//method end

        private static void EnableApplicationLayer(this Domain domain)
        {
            PriroraAssert.Assert(domain != null);
            // Bitwise OR sets only the Application1 flag and leaves other layers as they were, so
            // enabling twice gives the same result as enabling once.
            domain.Layers |= Layers.Application1;
        }//method end

        private static void DisableApplicationLayer(this Domain domain)
        {
            // Clearing with AND NOT removes only Application1; a domain without that flag is left
            // unchanged.
            domain.Layers &= ~Layers.Application1;
        }//method end

        /// <summary>
        /// As an iterator method, its assert runs only when enumeration starts; it yields zero, one
        /// or two items, skipping the null slots that PairInputAndOutputDomains fills when the
        /// input and output counts differ.
        /// </summary>
        private static IEnumerable<T> EnumerateItems<T>(this Tuple<T, T> tuple)
        {
            PriroraAssert.Assert(tuple != null);
            if (tuple.Item1 != null) yield return tuple.Item1;
            if (tuple.Item2 != null) yield return tuple.Item2;
        }//method end

        #endregion
    }//class end
}//namespace end
